// Stand-in for Unity's UI package (UnityEngine.UI) and EventSystems: the state of texts, images, buttons,
// toggles, sliders, input fields, dropdowns, scroll views and canvas groups, with their events fired as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting, pixelPerfect;
        public float planeDistance = 100f, scaleFactor = 1f, referencePixelsPerUnit = 100f;
        public Canvas rootCanvas => GetComponentsInParent<Canvas>().LastOrDefault() ?? this;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        /// <summary>
        /// Does nothing here; Unity rebuilds the layout and graphics of all canvases when this is
        /// called.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
    /// <summary>
    /// SetAlpha is ignored and GetAlpha always gives 1, unlike Unity, where the renderer stores the
    /// alpha it is given.
    /// </summary>
    public class CanvasRenderer : Component { public void SetAlpha(float a) { } public float GetAlpha() => 1f; public bool cull; }
    public class CanvasGroup : Behaviour { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true, ignoreParentGroups; }
    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and the screen point is taken as a world point, which in Unity
        /// holds only for an overlay canvas with no camera. This always returns true, where Unity
        /// returns false when the screen ray misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            rect.rect.Contains((Vector2)rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)));
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 p) => cam != null ? (Vector2)cam.WorldToScreenPoint(p) : (Vector2)p;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public enum PointerEventDataButton { Left, Right, Middle }
    public class BaseEventData
    {
        public EventSystem currentInputModule => EventSystem.current;
        public GameObject selectedObject { get => EventSystem.current?.currentSelectedGameObject; set => EventSystem.current?.SetSelectedGameObject(value); }
        public bool used { get; private set; }
        public BaseEventData(EventSystem es) { }
        public void Use() { used = true; }
    }
    public class AxisEventData : BaseEventData { public Vector2 moveVector; public MoveDirection moveDir; public AxisEventData(EventSystem es) : base(es) { } }
    public enum MoveDirection { Left, Up, Right, Down, None }
    public struct RaycastResult { public GameObject gameObject; public float distance; public int index; public Vector3 worldPosition, worldNormal; public Vector2 screenPosition; public BaseRaycaster module; public bool isValid => gameObject != null; }
    public class BaseRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
        public virtual Camera eventCamera => null;
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
    }
    public class PhysicsRaycaster : BaseRaycaster { }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }
        public Vector2 position, delta, pressPosition, scrollDelta;
        public InputButton button;
        public int clickCount, pointerId;
        public float clickTime;
        public bool dragging, eligibleForClick, useDragThreshold;
        public GameObject pointerEnter, pointerPress, rawPointerPress, pointerDrag, pointerClick;
        public GameObject lastPress;
        public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
        public Camera enterEventCamera, pressEventCamera;
        public List<GameObject> hovered = new List<GameObject>();
        public PointerEventData(EventSystem es) : base(es) { }
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IPointerMoveHandler : IEventSystemHandler { void OnPointerMove(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData e); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData e); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData e); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData e); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData e); }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        public static EventSystem current { get => currentSystem != null ? currentSystem : FindObjectOfType<EventSystem>(); set => currentSystem = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();
        public bool alreadySelecting => false;
        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));
        /// <summary>
        /// The selection is changed before the deselect handlers run, so they already see the new
        /// object as current. Unity raises OnDeselect while the old object is still selected and
        /// changes the selection afterwards.
        /// </summary>
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            if (currentSelectedGameObject == go) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = go;
            if (old != null) ExecuteEvents.Execute<IDeselectHandler>(old, data, (h, d) => h.OnDeselect(d));
            if (go != null) ExecuteEvents.Execute<ISelectHandler>(go, data, (h, d) => h.OnSelect(d));
        }
        /// <summary>
        /// Always false here; Unity reports whether the pointer is over an object hit by its
        /// raycasters.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int id) => false;
        /// <summary>
        /// Only clears the list; Unity fills it with the sorted hits from every active raycaster.
        /// </summary>
        public void RaycastAll(PointerEventData data, List<RaycastResult> results) => results.Clear();
        public void UpdateModules() { }
    }
    public abstract class BaseInputModule : UIBehaviour { public virtual void Process() { } public virtual void ActivateModule() { } public virtual void DeactivateModule() { } public virtual bool IsModuleSupported() => true; }
    public class PointerInputModule : BaseInputModule { }
    public class StandaloneInputModule : PointerInputModule { }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }
    /// <summary>
    /// Only ten of the trigger types are handled, so entries for Drop, Scroll, Submit, Cancel,
    /// Move, UpdateSelected and InitializePotentialDrag never fire. Unity's EventTrigger implements
    /// every one of them.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        public List<Entry> delegates { get => triggers; set => triggers = value; }
        void Fire(EventTriggerType id, BaseEventData e) { foreach (var t in triggers.ToArray()) if (t.eventID == id) t.callback.Invoke(e); }
        public virtual void OnPointerEnter(PointerEventData e) => Fire(EventTriggerType.PointerEnter, e);
        public virtual void OnPointerExit(PointerEventData e) => Fire(EventTriggerType.PointerExit, e);
        public virtual void OnPointerDown(PointerEventData e) => Fire(EventTriggerType.PointerDown, e);
        public virtual void OnPointerUp(PointerEventData e) => Fire(EventTriggerType.PointerUp, e);
        public virtual void OnPointerClick(PointerEventData e) => Fire(EventTriggerType.PointerClick, e);
        public virtual void OnBeginDrag(PointerEventData e) => Fire(EventTriggerType.BeginDrag, e);
        public virtual void OnDrag(PointerEventData e) => Fire(EventTriggerType.Drag, e);
        public virtual void OnEndDrag(PointerEventData e) => Fire(EventTriggerType.EndDrag, e);
        public virtual void OnSelect(BaseEventData e) => Fire(EventTriggerType.Select, e);
        public virtual void OnDeselect(BaseEventData e) => Fire(EventTriggerType.Deselect, e);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);
        public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag((PointerEventData)d);
        public static bool Execute<T>(GameObject target, BaseEventData data, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in handlers) functor(h, data);
            return handlers.Count > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData data, EventFunction<T> functor) where T : IEventSystemHandler
        {
            for (var t = root?.transform; t != null; t = t.parent) if (Execute(t.gameObject, data, functor)) return t.gameObject;
            return null;
        }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root?.transform; t != null; t = t.parent) if (t.GetComponent<T>() != null) return t.gameObject;
            return null;
        }
    }
}
