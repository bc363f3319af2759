/*
 * Once, in Awake, deactivates the object when any enabled flag matches the current mode:
 * freeFlight with IsTourism, the others with the gameMode strings "6", "3" and "0". Mode changes
 * after Awake are not seen.
 */
using UnityEngine;

public class DisableOnGameMode : MonoBehaviour
{
    [SerializeField]
    bool freeFlight = true;
    [SerializeField]
    bool discoverymode = true;
    [SerializeField]
    bool tourism = false;
    [SerializeField]
    bool racemode = false;

    void Awake()
    {
        if(freeFlight && GameStateManager.IsTourism)
        {
            gameObject.SetActive(false);
        }

        if (discoverymode && GameStateManager.gameMode == "6")
        {
            gameObject.SetActive(false);
        }

        if (tourism && GameStateManager.gameMode == "3")
        {
            gameObject.SetActive(false);
        }

        if(racemode && GameStateManager.gameMode == "0")
        {
            gameObject.SetActive(false);
        }
    }

}
