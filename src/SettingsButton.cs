/*
 * Publishes its GameObject through a static field and raises SettingsModeChange on each click; it
 * is non-interactable on mobile outside setup mode, and hidden when isCobra.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour
{
    public static event System.Action SettingsModeChange = delegate { };
    public static GameObject settingsButtonObject;

    void Start()
    {
        settingsButtonObject = gameObject;
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(()=>SettingsModeChange());
        
        if (!GameManager.setupMode && GameManager.mobileDevice)
        {
            GetComponent<UnityEngine.UI.Button>().interactable = false;
        }

        if (GameManager.isCobra)
        {
            gameObject.SetActive(false);
        }
    }
}
