using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows its help screen once per helpId, on the first plain start in the enterprise basic mode.
/// </summary>
public class BasicModeHelp : MonoBehaviour
{
    [SerializeField]
    string helpId;

    [SerializeField]
    GameObject helpScreen;

    void Start()
    {
        if(!GameManager.isEnterpriseBasicMode) {
            return;
        }

        if(GameManager.editScan) {
            return;
        }

        if(GameManager.copyScan) {
            return;
        }

        // The flag is written even when the screen was already seen, so each helpId is shown at
        // most once per device.
        if(PlayerPrefs.GetInt(helpId, 0) != 1) {
            helpScreen.SetActive(true);
        }

        PlayerPrefs.SetInt(helpId, 1);
        PlayerPrefs.Save();
    }
}
