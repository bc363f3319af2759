/*
 * On Awake, in remote mode with observer3d set, instantiates a copy of objectToLoad as a child of
 * this transform.
 */
using UnityEngine;


public class LoadByClientType : MonoBehaviour
{
    [SerializeField]
    private bool observer3d;

    [SerializeField]
    private GameObject objectToLoad;

    private void Awake()
    {
        if (GameManager.remoteMode && observer3d)
        {
            Instantiate(objectToLoad, transform);
        }
    }
}
