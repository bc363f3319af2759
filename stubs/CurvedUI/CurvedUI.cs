// Stand-in for the CurvedUI package's core: own code written from the project's callers (src/CurvedUI holds
// the package's other pieces). Plain state: nothing is drawn or bent. The input module gives the pointer ray of
// the current input method; a canvas maps a ray to a point on its own (flat) plane.
using UnityEngine;
using UnityEngine.EventSystems;

namespace CurvedUI
{
    /// <summary>The input module: which input method points at the curved canvases, and its ray.</summary>
    public class CurvedUIInputModule : BaseInputModule
    {
        public enum CURVED_UI_INPUTMETHOD { MOUSE_OR_TOUCH, GAZE }

        public static CurvedUIInputModule Instance { get; private set; }
        public static CURVED_UI_INPUTMETHOD currentMethod = CURVED_UI_INPUTMETHOD.MOUSE_OR_TOUCH;

        /// <summary>Layers the module's raycasts may hit.</summary>
        public LayerMask eventMask = -1;
        [SerializeField] Camera activeCanvasCamera;

        /// <summary>The camera the canvases are seen through (the main camera unless set).</summary>
        public Camera ActiveCanvasCamera { get => activeCanvasCamera != null ? activeCanvasCamera : Camera.main; set => activeCanvasCamera = value; }

        void Awake() { Instance = this; }

        /// <summary>The pointer ray from the camera (the active canvas camera when null): through the mouse or
        /// touch position, or straight ahead for gaze.</summary>
        public Ray GetRay(Camera eventCamera)
        {
            var cam = eventCamera != null ? eventCamera : ActiveCanvasCamera;
            if (cam == null) return new Ray(Vector3.zero, Vector3.forward);
            return currentMethod == CURVED_UI_INPUTMETHOD.GAZE ? new Ray(cam.transform.position, cam.transform.forward) : cam.ScreenPointToRay(Input.mousePosition);
        }
    }

    /// <summary>Settings of one curved canvas.</summary>
    public class CurvedUISettings : MonoBehaviour
    {
        /// <summary>How much of the canvas's shape is filled (0..1).</summary>
        public float fillAmount = 1f;

        /// <summary>Where the ray meets the canvas, as a point in the canvas's local 2D space; false when it
        /// misses (parallel, or the canvas is behind the ray).</summary>
        public bool LocalSpaceToCurvedUIPoint(Ray ray, out Vector2 positionOnCanvas)
        {
            positionOnCanvas = Vector2.zero;
            var origin = transform.InverseTransformPoint(ray.origin);
            var direction = transform.InverseTransformDirection(ray.direction);
            if (Mathf.Abs(direction.z) < 1e-6f) return false;
            float t = -origin.z / direction.z;
            if (t < 0f) return false;
            var hit = origin + direction * t;
            positionOnCanvas = new Vector2(hit.x, hit.y);
            return true;
        }
    }

    /// <summary>The effect that bends a graphic's vertices onto its canvas.</summary>
    public class CurvedUIVertexEffect : UIBehaviour
    {
        /// <summary>Marks the vertices for rebuilding; nothing is drawn here, so there is nothing to rebuild.</summary>
        public void SetVertsDirty(bool dirty) { }
    }

    public static class CurvedUIHelper
    {
        /// <summary>Gives the object's local scale the signs of its parent's world scale, so that it shows
        /// unmirrored under a canvas scaled by negative values.</summary>
        public static void scaleToScaleOf(Transform transform)
        {
            var p = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
            var s = transform.localScale;
            transform.localScale = new Vector3(Mathf.Abs(s.x) * Mathf.Sign(p.x), Mathf.Abs(s.y) * Mathf.Sign(p.y), Mathf.Abs(s.z) * Mathf.Sign(p.z));
        }
    }
}
