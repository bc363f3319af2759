using UnityEngine;

/// <summary>
/// Three pulsing dots that form a loading indicator.
/// </summary>
public class LoadingDots : MonoBehaviour
{
    public GameObject dot1, dot2, dot3;
    // Start is called before the first frame update
    void Start()
    {
        LeanTween.scale(dot1, Vector3.zero, .8f).setLoopPingPong(); 
        // The staggered delays of 0, 0.5 and 1 seconds make the dots pulse one after another.
        LeanTween.scale(dot2, Vector3.zero, .8f).setLoopPingPong().setDelay(.5f); 
        LeanTween.scale(dot3, Vector3.zero, .8f).setLoopPingPong().setDelay(1f); 
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
