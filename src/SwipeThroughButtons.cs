/*
 * Moves a highlight rectangle between linked SelectableCustom neighbours in response to left-stick
 * input. Start snaps the highlight to the current item and subscribes to the static
 * LeftStickMovement event, whose handler stores only the latest stick vector. Each frame Update
 * passes that vector to PerformSwipe with a 0.5 threshold. PerformSwipe picks the dominant axis
 * and moves to the neighbour in that direction when it exists and its button is interactable, then
 * re-snaps the highlight. Accepted moves restart a 0.5 s cooldown, so a held stick steps about
 * twice a second. Other components can jump the focus through SetCurrentSelectable.
 */
using UnityEngine;

public class SwipeThroughButtons : MonoBehaviour
{
    /// <summary>
    /// Highlight that is placed on the current selectable's world position each time the selection
    /// is refreshed.
    /// </summary>
    [SerializeField]
    private UnityEngine.RectTransform selectionTransform;

    /// <summary>
    /// Must be assigned, in the inspector or through SetCurrentSelectable, by the time Start runs,
    /// because UpdateSelectionTransform reads its transform.
    /// </summary>
    [SerializeField]
    private SelectableCustom currentSelectable;
    /// <summary>
    /// PerformCumulativeSwipe sets this to the pointer position after each accepted move.
    /// </summary>
    Vector2 pointA = Vector2.zero;
    Vector2 pointB = Vector2.zero;

    //joystick
    Vector2 joystick;
    float joystickDelay;
    /// <summary>
    /// Time.time of the last accepted move; PerformSwipe ignores input until more than 0.5 s have
    /// passed since then.
    /// </summary>
    float lastTimeJoystickUsed;
    bool m_gamePadDown = false;

    void Start()
    {
        UpdateSelectionTransform();
        // The event is static, so the subscription outlives this component unless OnDestroy
        // removes it.
        RalveLixInputManager.LeftStickMovement += OnLeftStick;
    }

    void OnDestroy()
    {
        // Without this, the static event would keep calling OnLeftStick on a destroyed component.
        RalveLixInputManager.LeftStickMovement -= OnLeftStick;
    }

    void OnLeftStick(Vector2 direction)
    {
        // The value persists until the next event, so a stick held in place keeps being read every
        // frame.
        joystick = direction;
    }

    // Update is called once per frame
    void Update()
    {
        // A held stick steps again each time the 0.5 s cooldown has passed.
        PerformSwipe(joystick, 0.5f);
    }


    /// <summary>
    /// The cooldown below is fixed at 0.5 s, while threshold only sets how far the stick must be
    /// pushed on the dominant axis.
    /// </summary>
    void PerformSwipe(Vector2 swipeDirection, float threshold)
    {
        // Example: the stick at (0.3, 0.8) one second after the last move passes this check.
        // Because |0.8| > |0.3| the vertical branch runs, and 0.8 > 0.5 tries the up neighbour.
        if (swipeDirection.magnitude > 0 && (Time.time - lastTimeJoystickUsed > 0.5f))
        {
            // A tie such as (0.6, 0.6) falls to the horizontal branch, so x = 0.6 tries the right
            // neighbour.
            if (Mathf.Abs(swipeDirection.y) > Mathf.Abs(swipeDirection.x))
            {
                if (swipeDirection.y > threshold)
                {
                    // The button field is filled in SelectableCustom.Start. If there is no
                    // neighbour or it is not interactable, the selection stays put and the
                    // cooldown is not restarted.
                    if (currentSelectable.selectOnUp != null && currentSelectable.selectOnUp.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnUp;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();
                    }
                }

                if (swipeDirection.y < -threshold)
                {
                    if (currentSelectable.selectOnDown != null && currentSelectable.selectOnDown.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnDown;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();


                    }

                }
            }
            else
            {
                if (swipeDirection.x > threshold)
                {
                    if (currentSelectable.selectOnRight != null && currentSelectable.selectOnRight.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnRight;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();

                    }
                }

                if (swipeDirection.x < -threshold)
                {
                    if (currentSelectable.selectOnLeft != null && currentSelectable.selectOnLeft.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnLeft;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();

                    }
                }
            }


            // This runs whenever the stick is off centre and the cooldown has passed, even if no
            // move was accepted, so the highlight re-snaps every frame in that case.
            UpdateSelectionTransform();
        }

    }


    /// <summary>
    /// Applies the same axis, threshold and interactable rules as PerformSwipe, but with no time
    /// cooldown. Each accepted move still stamps lastTimeJoystickUsed, which delays the next
    /// PerformSwipe step, and stores currentMousePosition in pointA.
    /// </summary>
    void PerformCumulativeSwipe(Vector2 swipeDirection, Vector2 currentMousePosition, float threshold)
    {
        if (swipeDirection.magnitude > 0)
        {
            if (Mathf.Abs(swipeDirection.y) > Mathf.Abs(swipeDirection.x))
            {
                if (swipeDirection.y > threshold)
                {
                    if (currentSelectable.selectOnUp != null && currentSelectable.selectOnUp.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnUp;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();
                        pointA = currentMousePosition;
                    }
                }

                if (swipeDirection.y < -threshold)
                {
                    if (currentSelectable.selectOnDown != null && currentSelectable.selectOnDown.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnDown;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();
                        pointA = currentMousePosition;


                    }

                }
            }
            else
            {
                if (swipeDirection.x > threshold)
                {
                    if (currentSelectable.selectOnRight != null && currentSelectable.selectOnRight.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnRight;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();
                        pointA = currentMousePosition;

                    }
                }

                if (swipeDirection.x < -threshold)
                {
                    if (currentSelectable.selectOnLeft != null && currentSelectable.selectOnLeft.button.interactable)
                    {
                        currentSelectable = currentSelectable.selectOnLeft;
                        lastTimeJoystickUsed = Time.time;
                        SoundManager.instance.PlaySwipe();
                        pointA = currentMousePosition;

                    }
                }
            }


            UpdateSelectionTransform();
        }

    }


    /// <summary>
    /// Copies the world position, so the highlight may sit under a different parent from the item
    /// it marks.
    /// </summary>
    void UpdateSelectionTransform()
    {
        selectionTransform.position = currentSelectable.transform.position;
    }

    /// <summary>
    /// TourInteractiveEvents uses this to jump focus. The highlight moves at once, and the stick
    /// cooldown is left unchanged.
    /// </summary>
    public void SetCurrentSelectable(SelectableCustom select)
    {
        currentSelectable = select;
        UpdateSelectionTransform();
    }
}
