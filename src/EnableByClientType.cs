using UnityEngine;


public class EnableByClientType : MonoBehaviour
{
    [SerializeField]
    private bool observer3d;

    [SerializeField]
    private GameObject objectToLoad;

    void Awake()
    {
        // Turns the object on only for remote-control 3D observers that are not public observers.
        if (GameStateManager.instace.isRemoteControlMode && observer3d && 
            GameStateManager.instace.observerMode != ObserverMode.PUBLIC_OBSERVER) {
            objectToLoad.SetActive(true);
        }
    }

}
