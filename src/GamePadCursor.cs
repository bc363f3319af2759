/*
 * Moves an on-screen cursor with the right stick while left-stick movement is off, using input
 * events from RalveLixInputManager. The latest stick value goes into stickAim, and Update applies
 * it each frame. The world position is copied to the static CursorPosition for other code to read.
 */
using UnityEngine;

public class GamePadCursor : MonoBehaviour
{
    [SerializeField] private RectTransform cursor;

    private Rect boundaryRect;
    private Vector2 stickAim = Vector2.zero;
    public static Vector3 CursorPosition = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        boundaryRect = GetComponent<RectTransform>().rect;
        Debug.Log("boundary " + boundaryRect);
        cursor.gameObject.SetActive(false);

        // These handlers are removed again in OnDestroy, so the static events keep no reference to
        // a destroyed object.
        RalveLixInputManager.RightStickFallback += OnRightStickEvent;
        RalveLixInputManager.StickModeToggled += OnCursorEnableEvent;
    }

    private void OnDestroy()
    {
        RalveLixInputManager.RightStickFallback -= OnRightStickEvent;
        RalveLixInputManager.StickModeToggled -= OnCursorEnableEvent;
    }

    private void OnCursorEnableEvent()
    {
        // The cursor is shown exactly when left-stick movement is disabled, matching the condition
        // Update checks before moving it.
        cursor.gameObject.SetActive(!RalveLixInputManager.leftStickMovementEnable);

    }

    void OnRightStickEvent(Vector2 stickAim)
    {

        // Dead zone: a stick value such as (0.1, 0.05), with magnitude about 0.11, is treated as
        // zero so the cursor does not drift.
        if (stickAim.magnitude > 0.15f)
        {
            this.stickAim = stickAim;
        }
        else
        {
            this.stickAim = Vector2.zero;
        }

        Debug.Log("right stickAim " + stickAim);
    }


    // Update is called once per frame
    void Update()
    {
        if (!RalveLixInputManager.leftStickMovementEnable)
        {
            // Speed is 1000 units per second at full deflection. For example, stick (1, 0) over a
            // 0.016 s frame moves 16 units right.
            var targetPosition = cursor.anchoredPosition +
            stickAim * Time.deltaTime * 1000;
            // A step that would leave the rect is dropped whole, not clamped, so the cursor stops
            // short of the edge.
            if (boundaryRect.Contains(targetPosition))
            {
                cursor.anchoredPosition = targetPosition;
                CursorPosition = cursor.position;
            }
        }
    }
}
