using UnityEngine;

/// <summary>
/// Empty behaviour; it has no effect yet.
/// </summary>
public class GunnerControl : MonoBehaviour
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
