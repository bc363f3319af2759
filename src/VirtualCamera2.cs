/*
 * Makes the camera follow base station rotation events and moves it when ApplyRemotePosition is
 * called, applying each value at once with no interpolation.
 */
using UnityEngine;

public class VirtualCamera2 : MonoBehaviour
{
    float timer;
    float timerPosition;
    Vector3 initialPos = Vector3.zero;
    Vector3 targetPos = Vector3.zero;

    Quaternion initialRot = Quaternion.identity;
    Quaternion targetRot = Quaternion.identity;

    float roll, yaw;
    // Start is called before the first frame update
    void Start()
    {
        if (SmartfoxManager.instance != null)
        {
            // Subscribes only when a SmartfoxManager instance exists, even though the event is
            // static.
            SmartfoxManager.onBasestationRotation += ApplyRemoteRotation;
        }
    }

    void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= ApplyRemoteRotation;
    }

    public void ApplyRemoteRotation(float angleX, float angleY, float angleZ, int seqNum)
    {
        timer = 0f;
        initialRot = transform.rotation;
        roll = angleX;
        yaw = angleY;

        // The x angle is negated, as in DroneTransform's target rotation.
        targetRot = Quaternion.Euler(-roll, yaw, angleZ);
        transform.localRotation = targetRot;
    }
    public void ApplyRemotePosition(Vector3 position)
    {
        timerPosition = 0f;
        initialPos = transform.localPosition;
        targetPos = position;
        // x is mirrored, as in DroneTransform.SetRelativePosition.
        targetPos.x = -position.x;
        targetPos.z = position.z;
        transform.localPosition = targetPos;
    }
}
