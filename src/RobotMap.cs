using UnityEngine;

public class RobotMap : MonoBehaviour
{
    public Vector3 targetPosition = Vector3.zero;
    public float scaleX = 50;
    public float scaleY = 50;
    public Transform arrow;
    // Start is called before the first frame update
    void Start()
    {
        RemoteObjectEvents.MapPositionChanged += UpdateMap;
    }

    void OnDestroy()
    {
        RemoteObjectEvents.MapPositionChanged -= UpdateMap;
    }

    // Update is called once per frame
    void Update()
    {
        // Eases 20% of the remaining distance per frame.
        arrow.localPosition = Vector3.Lerp(arrow.localPosition, targetPosition, 0.2f);
    }

    void UpdateMap(float[] vals)
    {
        // Server position is scaled into map units: (0.4, -0.2) at scale 50 gives (20, -10). Needs
        // at least two entries.
        targetPosition.Set(vals[0] * scaleX, vals[1] * scaleY, 0);
    }
}
