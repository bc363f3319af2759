using UnityEngine;

/// <summary>
/// Draws a pointer line from the controller toward whatever the mouse points at, and turns the
/// controller to face that point.
/// </summary>
public class PCPointerVisualize : MonoBehaviour
{
    LineRenderer _lineRenderer;

    [SerializeField] Transform controllerTransform;
    [SerializeField] LayerMask layerMask;


    // Start is called before the first frame update
    void Start()
    {
        _lineRenderer = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        // Only colliders in layerMask within 100 units count as hits; otherwise the line ends 10
        // units out along the ray direction from the controller.
        if (Physics.Raycast(ray, out hitInfo, 100, layerMask))
        {
            // we hit something
            _lineRenderer.SetPosition(1, hitInfo.point);
        }
        else
        {
            _lineRenderer.SetPosition(1, controllerTransform.position + (ray.direction * 10f));
        }

        _lineRenderer.SetPosition(0, controllerTransform.position);
        // The controller is aimed at the line's end point, so it follows the mouse even when
        // nothing is hit.
        controllerTransform.LookAt(_lineRenderer.GetPosition(1));
    }
}
