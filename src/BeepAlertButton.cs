/*
 * Adds no behavior: its Start and Update methods are empty.
 */
using UnityEngine;

public class BeepAlertButton : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
