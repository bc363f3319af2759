/*
 * Lets the user resize a window by dragging its bottom-right corner with a controller ray, and
 * keeps the window's scale in step with the shared XRScreen value. While the corner is active,
 * LateUpdate intersects the pointing ray with a plane through the window. The distance from the
 * corner to the hit point is then added to, or taken from, the scale captured at press time.
 * Releasing the corner publishes the scale through XRScreen, and scale changes received from other
 * users come back in through Resize.
 */
using UnityEngine;

public class WindowResize : MonoBehaviour
{

    Transform windowTransform;

    public WindowConnerButton bottomRightCorner;
    Vector3 initialScale;

    float minScale = 0.4f;
    float maxScale = 2.5f;

    public float currentScale = 1;
    float pressedScale = 1;
    Vector2 uiOffset;
    Vector2 startUIOffset;

    private Plane dragPlane;
    private Transform pointer;
    private bool isPointing;
    private float scaleDirection;

    private Vector3 targetScale;

    void Awake()
    {
        windowTransform = gameObject.transform;

        initialScale = windowTransform.localScale;

        Resize();

        // define a plane on which the movement of the corner is used to determine the scaling of the window
        dragPlane = new Plane(Vector3.forward, windowTransform.position);

        bottomRightCorner.ActiveChanged += Recalibrate;

        // XRScreen raises this event when another user's screen data arrives, so the local scale
        // follows theirs.
        XRScreen.Instance.reciveData += Resize;

    }
    private void OnDestroy()
    {
        bottomRightCorner.ActiveChanged -= Recalibrate;
        XRScreen.Instance.reciveData -= Resize;
    }


    void Resize()
    {
        if (windowTransform != null)
        {
            // Also resets the press-time baseline, so a following drag starts from the received
            // scale.
            pressedScale = currentScale = XRScreen.Instance.scale;
            targetScale = initialScale * currentScale;
            windowTransform.localScale = initialScale * currentScale;
        }


    }

    void Recalibrate(bool a)
    {
        if (GameManager.isObserver)//  is in lesson
        {
            return;
        }

        // A press captures a fresh plane and the scale baseline. A release hands the final scale
        // to XRScreen, which sends it to others.
        if (a)//pressed
        {
            dragPlane = new Plane(Vector3.forward, windowTransform.position);
            pressedScale = currentScale;
        }
        else
        {
            XRScreen.Instance.SetScale(currentScale);
        }
      
    }

    // Update is called once per frame
    void LateUpdate()
    {


        if (GameManager.isObserver)//  is in lesson
        {
            return;
        }

        //XR

        if (XRManager.Instance.GetButtonPressed(XRManager.ControllerButton.PrimaryIndexTrigger))
        {
            // The left trigger is checked first, so when both triggers are held the left hand's
            // ray drives the resize.
            isPointing = true;
            pointer = XRManager.Instance.leftHand;

        }
        else if (XRManager.Instance.GetRightButtonPressed(XRManager.ControllerButton.PrimaryIndexTrigger))
        {
            isPointing = true;
            pointer = XRManager.Instance.rightHand;
        }
        else
        {
            isPointing = false;
        }

        if (bottomRightCorner.isActive)
        {



            Vector3 rayStart = pointer.position;
            Vector3 rayDir = pointer.forward;
            Ray ray = new Ray(rayStart, rayDir);

            float enter = 0.0f;

            if (dragPlane.Raycast(ray, out enter))
            {
                //Get the point that is clicked
                Vector3 hitPoint = ray.GetPoint(enter);

                

                Vector3 dirNorm = (bottomRightCorner.anckerPosition - windowTransform.position).normalized;

                
                Vector3 difPosition = (hitPoint - bottomRightCorner.anckerPosition) ;
                
                // The sign of the offset along the centre-to-corner direction decides whether the
                // window grows or shrinks, and the offset's length sets the amount. With a press
                // scale of 1, a hit 0.3 units outward gives 1.3, while a hit 0.8 units inward
                // gives 0.2, which the clamp raises to 0.4.
                scaleDirection = Vector3.Dot(difPosition, dirNorm);

                float scale = difPosition.magnitude;

                if (scaleDirection > 0)
                {
                    currentScale = pressedScale + scale;
                }
                else if (scaleDirection < 0)
                {
                    currentScale = pressedScale - scale;
                }
                currentScale = Mathf.Clamp(currentScale, minScale, maxScale);
               
                targetScale = initialScale * currentScale;
            }

            // Closes 20 percent of the remaining gap each frame, so the window keeps settling even
            // on frames where the ray misses the plane.
            windowTransform.localScale = Vector3.Lerp(windowTransform.localScale, targetScale, 0.2f);
            

        }
    }
}
