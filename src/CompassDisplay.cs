using UnityEngine;

public class CompassDisplay : MonoBehaviour
{
    [SerializeField] Transform yawCircle;
    Quaternion moveTowards = Quaternion.identity;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.onBasestationRotation += OnDroneHeading;
    }

    void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= OnDroneHeading;
    }

    // Update is called once per frame
    void Update()
    {
        // Eases 20% of the remaining angle each frame, so the dial settles over several frames
        // rather than jumping.
        yawCircle.localRotation = Quaternion.Slerp(yawCircle.localRotation, moveTowards, 0.2f);
    }

    public void OnDroneHeading(float tilt, float heading, float roll, int roomId)
    {
        // Only the heading is used, applied as Z rotation of the dial.
        moveTowards = Quaternion.Euler(0, 0, heading);
    }
}
