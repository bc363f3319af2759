/*
 * Holds the screen transforms, camera object and left and right cameras of a video player prefab,
 * which CockpitLoader reads.
 */
using UnityEngine;

public class LiveVideoScreens : MonoBehaviour
{
    [SerializeField]
    public Transform leftScreen;
    [SerializeField]
    public Transform rightScreen;
    public GameObject cameraObject;
    public Camera leftCamera;
    public Camera rightCamera; 
}
