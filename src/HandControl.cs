using UnityEngine;
// the hands open and close according to this script. 
// this script is used for the pilot local avatar and the remote custom avatar
public class HandControl: MonoBehaviour
{

    /// <summary>
    /// Thumb bend inputs, set by HandTrigger and applied every frame.
    /// </summary>
    float horizontal;
    float vertical;
    // rotation factor of the hands
    [SerializeField]
    float horizontalFactor = 15;
    [SerializeField]
    float verticalFactor= 15;

    [SerializeField]
    float verticalP;
    // thumb bones
    [SerializeField]
    Transform thumbProximal;
    [SerializeField]
    Transform thumbDistal;
    // local or remot cuatom avatar
    [SerializeField]
    bool isAvatar ;
    // initial rotation of the thumb bones
    Quaternion thumbProximalRotation;
    Quaternion thumbDistalRotation;

    void Start()
    {

        thumbProximalRotation = thumbProximal.localRotation;
        thumbDistalRotation = thumbDistal.localRotation;
    }

    void Update()
    {
         if (isAvatar)
        {
            // The offsets are multiplied onto the rotation taken in Start, so the thumb pose is
            // always relative to its starting pose.
            thumbProximal.localRotation = thumbProximalRotation * Quaternion.Euler(0, horizontal * horizontalFactor, verticalP);
            thumbDistal.localRotation = thumbDistalRotation * Quaternion.Euler(0, 0, -vertical * verticalFactor);
        }
        else
        {
            // Without avatar input the thumb stays in its rest pose plus the verticalP offset.
            Vector2 bookmark=Vector2.zero ;
           
            thumbProximal.localRotation = thumbProximalRotation * Quaternion.Euler(0, bookmark.x * horizontalFactor, verticalP);
            thumbDistal.localRotation = thumbDistalRotation * Quaternion.Euler(0, 0, -bookmark.y * verticalFactor);
        }
    }
    // sets the hand vertical and horizontal movement according to the trigger
    public void HandTrigger(float a, float b)
    {
        horizontal = a;
        vertical = b;
    }
}
