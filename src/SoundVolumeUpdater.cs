/*
 * Keeps a volume slider, the static masterVolume and SoundManager's mixer levels in step. Server
 * volume changes and local slider moves both update the value. OnUpdateVolume also sends the new
 * level to the server, while OnUpdateSlider does not.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundVolumeUpdater : MonoBehaviour
{
    [SerializeField]
    Slider volumeSlider;

    /// <summary>
    /// Static, so the last volume carries over to the next instance's slider in Start.
    /// </summary>
    public static float masterVolume = 100;

    private void Start()
    {
        volumeSlider.value = masterVolume;
        SmartfoxManager.onSoundLevel += OnServerVolumeChanged;

        if (GameStateManager.disableMIC)
        {
            // Deactivating does not destroy the component, so the server handler stays subscribed
            // until OnDestroy.
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        SmartfoxManager.onSoundLevel -= OnServerVolumeChanged;
    }

    private void OnServerVolumeChanged(int volume)
    {
        masterVolume = volume;
        volumeSlider.value = masterVolume;
        SoundManager.instance.SetMasterVolume(masterVolume);
    }

    public void OnUpdateSlider()
    {
        masterVolume = volumeSlider.value;
        SoundManager.instance.SetMasterVolume(masterVolume);
    }

    public void OnUpdateVolume()
    {
        masterVolume = volumeSlider.value;
        SoundManager.instance.SetMasterVolume(masterVolume);

        // The cast truncates, so a slider value of 57.8 is sent as 57.
        SmartfoxManager.instance.OnSoundGame((int)masterVolume);
    }
}
