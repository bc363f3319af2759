/*
 * Lets the player drag a window along Y and Z with an XR controller while its WindowConnerButton
 * handle is held. Pressing the handle records the window position. The first trigger press from
 * either hand then records that hand's position. Each frame the window moves by ten times the
 * hand's displacement since then. Releasing the handle saves the position as the medium view
 * position, and a circle view change moves the window back to it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class WindowMove : MonoBehaviour
{
    public WindowConnerButton moveHandle;

    Transform thisTransform;

    /// <summary>
    /// Stays set after a drag ends, so later drags reuse the last hand until a trigger press picks
    /// another.
    /// </summary>
    Transform sourceTransform;
    Vector3 targetAncker;
    Vector3 pointerAncker;
    
    float distance;

    /// <summary>
    /// Multiplyer for scaling
    /// </summary>
    float scaleFactor = 10;

    float initialScaleOffset = 0;

    bool active;

    void Awake()
    {
        thisTransform = transform;
        AnchorToDefault();

        // Subscribed here and removed in OnDestroy, so the manager stops calling into a destroyed
        // window.
        ViewPositionManager.Instance.onCircleViewChanged += AnchorToDefault;
    }

    void Start()
    {
        moveHandle.ActiveChanged += OnMoveHandleActive;
    }

    void OnDestroy()
    {
        moveHandle.ActiveChanged -= OnMoveHandleActive;

        ViewPositionManager.Instance.onCircleViewChanged -= AnchorToDefault;
    }

    void AnchorToDefault()
    {
        active = false;
        thisTransform.position = ViewPositionManager.Instance.medium;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.mainPanelHasFocus)
            return;

        if (moveHandle.isActive)
        {
            if (!active)
            {
                if (XRManager.Instance.GetButtonDown(XRManager.ControllerButton.PrimaryIndexTrigger))
                {
                    sourceTransform = XRManager.Instance.leftHand;
                }
                else if (XRManager.Instance.GetRightButtonDown(XRManager.ControllerButton.PrimaryIndexTrigger))
                {
                    sourceTransform = XRManager.Instance.rightHand;
                }

                if (sourceTransform != null)
                {
                    active = true;
                    pointerAncker = sourceTransform.position;
                    initialScaleOffset = distance = (thisTransform.position - sourceTransform.position).magnitude;
                }
            }

            if (sourceTransform == null)
                return;

            // Example: if the hand moves 0.05 up and 0.1 forward, the offset is (0,0.5,1), added
            // to the window's anchor.
            Vector3 directionVector = ((sourceTransform.position - pointerAncker) * scaleFactor);

            directionVector.x = 0; //lock X axis movement

            var target = targetAncker + directionVector;

            // Y is kept between -1 and 1.6 and Z between 0.5 and 7, whatever the hand does.
            target.y = Mathf.Clamp(target.y, -1, 1.6f);
            target.z = Mathf.Clamp(target.z, 0.5f, 7);

            thisTransform.position = target;
        }
        else
        {
            // Clearing this makes the next press capture fresh anchors.
            active = false;
        }
    }

    void OnMoveHandleActive(bool isActive)
    {
        if (GameManager.mainPanelHasFocus)
            return;

        UnityEngine.Debug.Log("OnMoveHandleActive");

        if (isActive)
        {
            targetAncker = thisTransform.position;
        }
        else
        {
            // The released position becomes the new default that AnchorToDefault returns to.
            ViewPositionManager.Instance.SetMediumPosition(thisTransform.position);
        }
    }
}
