using UnityEngine;

public class LookAtMainCamera : MonoBehaviour
{
    Transform mainCamTransform;
    void Start()
    {
        // The camera is looked up once. A later change of main camera is not followed.
        mainCamTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(mainCamTransform);
    }
}
