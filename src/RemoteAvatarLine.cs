/*
 * Eases the end point (index 1) of a LineRenderer toward a target over about a quarter second,
 * leaving the start point alone; Reset jumps there instead.
 */
using UnityEngine;

public class RemoteAvatarLine : MonoBehaviour
{
    
    public LineRenderer lineRenderer;

    public Vector3 targetEndPoint;
    public Vector3 startPoint;

    /// <summary>
    /// Starts at 1, so the line stays still until UpdateMovement resets it.
    /// </summary>
    private float lerpTime = 1;

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    /// <summary>
    /// Sets start, target and the drawn end to the same point, so no easing follows.
    /// </summary>
    public void Reset(Vector3 endPoint) {
        targetEndPoint = startPoint = endPoint;
        lineRenderer.SetPosition(1, endPoint);
    }

    /// <summary>
    /// Starting from the end point currently drawn means a new target mid-ease continues from where
    /// the line is and does not jump.
    /// </summary>
    public void UpdateMovement(Vector3 endPoint) {
        targetEndPoint = endPoint;
        lerpTime = 0;

        startPoint = lineRenderer.GetPosition(1);
    }

    /// <summary>
    /// Time.deltaTime * 4 reaches 1 in 0.25 seconds; Lerp clamps, so the last step lands exactly on
    /// the target.
    /// </summary>
    private void Update()
    {
        if(lerpTime < 1) {
            lerpTime += Time.deltaTime * 4;
            var point1 = Vector3.Lerp(startPoint, targetEndPoint, lerpTime);
            lineRenderer.SetPosition(1, point1);
        }
    }
}
