/*
 * Shows or hides the screen-mode and size-slider objects as cockpit mode changes. The exit button
 * either quits the application or hands over to GameStateManager's twitch-chat state, depending on
 * GameManager.remoteMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class CockpitButtons : MonoBehaviour
{
    [SerializeField] GameObject sizeSlider;
    [SerializeField] GameObject screenModeObject;

    void Start()
    {
        CockpitChangeButton.CockpitModeChange += OnCockpitChange;
        // Applies the current state at start, so the objects match before any change event fires.
        OnCockpitChange(CockpitChangeButton.isOn);
    }

    private void OnDestroy()
    {
        CockpitChangeButton.CockpitModeChange -= OnCockpitChange;
    }

    void OnCockpitChange(bool isNotCockpit)
    {
        if (isNotCockpit)
        {
            screenModeObject?.SetActive(false);
            sizeSlider?.SetActive(false);
        }
        else
        {
            screenModeObject?.SetActive(true);
            sizeSlider?.SetActive(true);
        }
    }

    public void OnExitClicked()
    {
        if (GameManager.remoteMode)
            Application.Quit();
        else
            GameStateManager.instace.toTwitchChat();
    }

}
