using UnityEngine;

/// <summary>
/// Has no behaviour of its own; caps lock is handled by CodeEntryInputManager.OnCapslockPressed.
/// </summary>
public class CapsLockButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
