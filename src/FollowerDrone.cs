using UnityEngine;

public class FollowerDrone : DroneTransform
{
    // Start is called before the first frame update
    void Start()
    {
        // Follower fixes arrive through the follower events. Nothing is subscribed if the manager
        // does not exist yet at Start.
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onDroneRotationLocal += SetTargetRotation;
            SmartfoxManager.instance.onDroneLocal += SetTargetPosition;
            SmartfoxManager.instance.onTakeOff += OnTakeOff;

        }
    }
}
