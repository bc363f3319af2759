// Stand-in for the Joystick Pack: own code written from the project's callers. An on-screen stick: a press or
// drag on it sets the input from the pointer's offset to the centre of the background, over the background's
// radius (held within the unit circle, zero inside the dead zone); the handle follows; release recentres it.
// A run moves it by sending the pointer events (ExecuteEvents or the handlers directly).
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField] float handleRange = 1f;
    [SerializeField] float deadZone;
    [SerializeField] protected RectTransform background;
    [SerializeField] RectTransform handle;
    Vector2 input;

    public float Horizontal => input.x;
    public float Vertical => input.y;
    public Vector2 Direction => input;
    /// <summary>How far the handle moves, in background radii.</summary>
    public float HandleRange { get => handleRange; set => handleRange = Mathf.Abs(value); }
    /// <summary>Input below this magnitude counts as none.</summary>
    public float DeadZone { get => deadZone; set => deadZone = Mathf.Abs(value); }

    public virtual void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

    public void OnDrag(PointerEventData eventData)
    {
        var area = background != null ? background : transform as RectTransform;
        if (area == null) return;
        var canvas = GetComponentInParent<Canvas>();
        var cam = canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
        var centre = RectTransformUtility.WorldToScreenPoint(cam, area.position);
        var radius = area.rect.size / 2f;
        float scale = canvas != null ? canvas.scaleFactor : 1f;
        var offset = eventData.position - centre;
        input = new Vector2(radius.x > 0f ? offset.x / (radius.x * scale) : 0f, radius.y > 0f ? offset.y / (radius.y * scale) : 0f);
        float magnitude = input.magnitude;
        if (magnitude > 1f) input /= magnitude;
        else if (magnitude < deadZone) input = Vector2.zero;
        if (handle != null) handle.anchoredPosition = Vector2.Scale(input, radius) * handleRange;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
        if (handle != null) handle.anchoredPosition = Vector2.zero;
    }
}
