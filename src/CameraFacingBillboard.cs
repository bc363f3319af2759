/*
 * Each late frame, turns the object to match the virtual camera's orientation and scales it with
 * camera distance, so its on-screen size stays about the same.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    private Transform Cam;
    public float scaleFactor = 0.05f;
    void Start()
    {
        Cam = GameStateManager.instace.virtualCamera.transform;
        Debug.Log("scale multiplier " + scaleFactor.ToString());
    }

    void LateUpdate()
    {

        transform.LookAt(transform.position + Cam.rotation * Vector3.forward, Cam.rotation * Vector3.up);

        // Scale grows linearly with distance: at 20 units with factor 0.05 the scale is 1.
        transform.localScale = (Vector3.one * Vector3.Distance(transform.position, Cam.position) * scaleFactor);
    }
}
