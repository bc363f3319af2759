using UnityEngine;

/// <summary>
/// Both callbacks are empty, so this component has no effect.
/// </summary>
public class DisableFor_iOS : MonoBehaviour
{
    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
