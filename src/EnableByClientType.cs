/*
 * Activates objectToLoad on Awake only in remote mode, with observer3d set and when the player is
 * not a public observer; otherwise the object's state is left as it is.
 */
using UnityEngine;


public class EnableByClientType : MonoBehaviour
{
    [SerializeField]
    private bool observer3d;

    [SerializeField]
    private GameObject objectToLoad;

    void Awake()
    {
        if (GameManager.remoteMode && observer3d && 
            GameManager.playerType != CrewRole.PUBLIC_OBSERVER) {
            objectToLoad.SetActive(true);
        }
    }

}
