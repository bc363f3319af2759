/*
 * When ConfigLoader.presetsEnable is false, hides the presets panel and tab and shows the settings
 * panel in Awake, before any Start runs.
 */
using UnityEngine;

public class BriefingRoomSettings : MonoBehaviour
{
    public GameObject presetsDetails;
    public GameObject presetTab;
    public GameObject settingsDetails;

    void Awake()
    {
        if (!ConfigLoader.presetsEnable)
        {
            presetsDetails.SetActive(false);
            presetTab.SetActive(false);
            settingsDetails.SetActive(true);
        }
    }



}
