/*
 * On Awake, shows or hides the auto-mission tab to match the config's autoflight flag. When
 * autoflight is false, the markers page is shown in place of the auto-mission page. When the field
 * is absent, nothing is changed.
 */
using UnityEngine;

namespace ixdebex_connect.Communication.Models.VR.Config
{
    public class BottomCenterPanel : MonoBehaviour
    {

        [SerializeField]
        private GameObject autoMissionTab;

        [SerializeField]
        private GameObject autoMissionPage;

        [SerializeField]
        private GameObject markersPage;


        private void Awake()
        {

            if (ConfigLoader.configData.HasField("autoflight"))
            {
                bool autoFlight = ConfigLoader.configData["autoflight"].b;
                autoMissionTab.SetActive(autoFlight);
                if (!autoFlight)
                {
                    markersPage.SetActive(true);
                    autoMissionPage.SetActive(false);
                }
            }

        }

    }
}
