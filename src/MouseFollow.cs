/*
 * Turns the object with the mouse as a first-person look. Yaw and pitch accumulate in stored Euler
 * angles, pitch is clamped, and the cursor is hidden and locked at start.
 */
using UnityEngine;


public class MouseFollow : MonoBehaviour
{
    [SerializeField] 
    private float mouseSensitivity = 100f;

    [SerializeField] 
    private float clampAngle = 80f;

    

    private Vector3 m_Euler;

   
    private void Start()
    {
        m_Euler = transform.localRotation.eulerAngles;
        // DeltaAngle maps pitch into -180..180, so 350 degrees becomes -10 and the symmetric clamp
        // applies correctly.
        m_Euler.x = Mathf.DeltaAngle(0f, m_Euler.x);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
        
        
        float mouseX = Input.GetAxis("Mouse X");
        float mouseY = -Input.GetAxis("Mouse Y");

        
        m_Euler.y += mouseX * mouseSensitivity * Time.deltaTime;
        m_Euler.x += mouseY * mouseSensitivity * Time.deltaTime;
        m_Euler.x = Mathf.Clamp(m_Euler.x, -clampAngle, clampAngle);

        
        Quaternion rot = Quaternion.Euler(m_Euler.x, m_Euler.y, 0f);
        transform.rotation = rot;
    }
}
