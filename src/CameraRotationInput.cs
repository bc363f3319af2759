using UnityEngine;

/// <summary>
/// Rotates in world space from the input axes at up to 15 degrees per second.
/// </summary>
public class CameraRotationInput : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");
        transform.Rotate(v * Time.deltaTime * 15, h * Time.deltaTime * 15, 0, Space.World);
    }
}
