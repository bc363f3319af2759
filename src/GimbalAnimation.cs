using UnityEngine;

public class GimbalAnimation : MonoBehaviour
{
    [SerializeField]
    Transform gimbalPivot;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Turns the pivot 10 degrees per second about its local Y axis, independent of frame rate.
        gimbalPivot.Rotate(0f, Time.deltaTime * 10f, 0f);
    }
}
