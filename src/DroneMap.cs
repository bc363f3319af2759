/*
 * Draws the drone on a radar map. UpdateMap turns a world position into a target arrow position
 * and an auto-zoom scale, Update eases the arrow toward that target each frame, and base-station
 * rotation events turn the arrow by the negated yaw. OnToggleMap switches between the radar and
 * image maps.
 */
using UnityEngine;

public class DroneMap : MonoBehaviour
{
    [SerializeField] Transform droneArrow;
    [SerializeField] GameObject radarMap;
    [SerializeField] GameObject imageMap;

    [SerializeField] public RadarDisplay radarDiplay;

    public Vector3 position;
    public float yaw;
    private int scaleFactor = 1;

    private float newX;
    private float newZ;

    // Start is called before the first frame update
    void Start()
    {
        // Rotation updates are only wired when a SmartfoxManager instance exists; without one the
        // arrow keeps its rotation.
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation += OnTelemetryUpdated;
        }
    }

    void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= OnTelemetryUpdated;
    }

    // Update is called once per frame
    void Update()
    {
        droneArrow.localPosition = Vector3.Lerp(droneArrow.localPosition, new Vector3(newX, newZ, 0), 0.2f);
    }

    public void OnTelemetryUpdated(float heading, float yaw, float pitch, int statusCode)
    {
        droneArrow.localRotation = Quaternion.Euler(0, 0, -yaw);
    }

    public void UpdateMap(Vector3 position)
    {
        Vector2 closestPoint = new Vector2(position.x, position.z);

        // Zoom steps by powers of five, one step per call: past 20 units at scale 1 the scale
        // becomes 5 (range 100). It steps back down only once distance drops under a fifth of the
        // range, e.g. under 20 at scale 5, which keeps it from flickering at a boundary.
        if ((closestPoint).magnitude > scaleFactor * 20)
        {
            scaleFactor *= 5;
            radarDiplay.SetScale(scaleFactor);
        }
        else if (scaleFactor > 1 && closestPoint.magnitude < scaleFactor * 20 / 5)
        {
            scaleFactor /= 5;
            radarDiplay.SetScale(scaleFactor);
        }


        // x is negated and both axes are multiplied by 0.1 divided by the scale, e.g. x=30 at
        // scale 5 gives -0.6.
        newX = (-position.x) * 0.1f / scaleFactor;
        newZ = position.z * 0.1f / scaleFactor;
    }

    public void OnToggleMap(bool value)
    {
        if(value)
        {
            radarMap.SetActive(false);
            imageMap.SetActive(true);
        }
        else
        {
            radarMap.SetActive(true);
            imageMap.SetActive(false);
        }
    }
}
