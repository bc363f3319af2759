/*
 * Lets a UI element be dragged with the mouse and returns it to its parent's origin when the drag
 * stops. OnBeginDrag records the offset between the element and the mouse point in parent space.
 * LateUpdate then places the element at mouse plus offset each frame, since OnDrag does nothing. A
 * drag ends through OnEndDrag, mouse release, Escape, disabling or ForceStopDrag. Each of these
 * resets the position to zero and raises the static DraggingChanged event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VRDraggable : MonoBehaviour, IBeginDragHandler,IEndDragHandler,IDragHandler
{
    /// <summary>
    /// Static and shared by every instance; the empty delegate lets it be invoked without a null
    /// check.
    /// </summary>
    public static event System.Action<bool> DraggingChanged = delegate {};

    [SerializeField]
    private RectTransform parentRectTrans;

    private RectTransform myRect;
    private Vector2 clickLocalOffset;
    private bool isDragging = false;

    bool lastGripdown = false;
    public bool IsDragging {
        get{ return isDragging;}
    }
    void Awake()
    {
        myRect = gameObject.GetComponent<RectTransform>();
    }


    public void OnBeginDrag(PointerEventData data)
    {
        Vector2 localPoint = Vector2.zero;
        GetLocalPoint(out localPoint);
        // Example: the element at local (10, 0) with the mouse at (40, 20) gives an offset of
        // (-30, -20), which keeps the grabbed point under the cursor.
        clickLocalOffset = new Vector2(transform.localPosition.x,transform.localPosition.y) - localPoint;
        isDragging = true;
        DraggingChanged(isDragging);
    }

    public void OnDrag(PointerEventData data)
    {

    }

    public void OnEndDrag(PointerEventData data)
    {
        isDragging = false;
        myRect.localPosition =  Vector2.zero;
        DraggingChanged(isDragging);
    }

    void OnDisable()
    {
        isDragging = false;
        transform.localPosition = Vector2.zero;
        DraggingChanged(isDragging);
    }

    public void ForceStopDrag()
    {
        OnDisable();
    }

    void LateUpdate()
    {
        if (!isDragging)
        {
            return;
        }

        if(Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
        {
            OnDisable();
        }

        // Uses the same parent-space conversion as GetLocalPoint, so the offset stays consistent.
        Vector2 localPoint = transform.parent.InverseTransformPoint(Input.mousePosition);
        myRect.localPosition = localPoint + clickLocalOffset;

    }

    void GetLocalPoint(out Vector2 localPoint)
    {
        localPoint = transform.parent.InverseTransformPoint(Input.mousePosition);
    }
}
