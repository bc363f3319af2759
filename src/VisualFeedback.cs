/*
 * Not a MonoBehaviour, so Unity never calls its empty Start or Update.
 */
using UnityEngine;

public class VisualFeedback
{
    void Start()
    {
        
    }

    private void Update()
    {
        
    }

}
