/*
 * Spawns role-based extras when the mission scene starts. Public observers outside a tutorial get
 * an observer seat. When a current detail exists, public observers and observer crew hosts get the
 * observer crew object; otherwise crew members see the help panel.
 */
using Dissonance;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

public class LoadObjectsMission3D : MonoBehaviour
{
    [SerializeField]
    GameObject publicObserverSeat;
    [SerializeField]
    GameObject observerCrewPrefab;

    [SerializeField]
    GameObject observerCrewMobilePrefab;

    [SerializeField]
    GameObject crewHelp;

    // Start is called before the first frame update
    private void Start()
    {
        if ( ! GameManager.IsTutorial && GameManager.IsPublicObserver)
        {
            Instantiate(publicObserverSeat);
        }

        if (GameManager.HasCurrentDetail)
        {
			
            if (GameManager.playerType == CrewRole.PUBLIC_OBSERVER || GameManager.isObserverCrewHost)
            {
                Instantiate(observerCrewPrefab);
            }
        }
        else
        {
            // The crewHelpB preference is set and saved at once, so the help appears only on the
            // first such visit on this device.
            if (GameManager.isCrewMember && PlayerPrefs.GetInt("crewHelpB", 0) == 0)
            {
                crewHelp.SetActive(true);
                PlayerPrefs.SetInt("crewHelpB", 1);
                PlayerPrefs.Save();
            }
        }
    }
}
