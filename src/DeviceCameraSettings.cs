/*
 * Keeps the device camera's horizontal and vertical field of view in static fields, so any code
 * can read them. Start loads them from PlayerPrefs, and the buttons change them one degree at a
 * time and refresh the labels. The values are written back to PlayerPrefs only when SaveSettings
 * or SetFOV runs.
 */
using Mapbox.Json;
using UnityEngine;
using UnityEngine.UI;

public class DeviceCameraSettings : MonoBehaviour
{
    /// <summary>
    /// These defaults apply until Start replaces them with the stored values or the same 75 and 42
    /// fallbacks.
    /// </summary>
    public static float hFOV = 75;
    public static float vFOV = 42;

    public GameObject settingsButtonObject;
    public Text       fovHText;
    public Text       fovVText;

    private GameObject settingsMenu;

    void RefreshUI()
    {
        fovHText.text = hFOV.ToString() ?? "";
        fovVText.text = vFOV.ToString() ?? "";
    }

    /// <summary>
    /// Each click changes the static value at once, even if the settings are never saved, and the
    /// next Start reloads the stored value over it.
    /// </summary>
    public void FovHIncreseClicked()
    {
        hFOV += 1;
        RefreshUI();
    }

    public void FOVHDecreaseClicked()
    {
        hFOV -= 1;
        RefreshUI();
    }

    public void FovVIncreseClicked()
    {
        vFOV += 1;
        RefreshUI();
    }

    public void FOVVDecreaseClicked()
    {
        vFOV -= 1;
        RefreshUI();
    }

    // Start is called before the first frame update
    void Start()
    {
        // GetInt returns the fallback when no key is stored yet, and the int widens to float.
        hFOV          = PlayerPrefs.GetInt("hFOV", 75);
        vFOV = PlayerPrefs.GetInt("vFOV", 42);
        fovHText.text = hFOV.ToString() ?? "";
        fovVText.text = vFOV.ToString() ?? "";
        // The object needs at least one child, because GetChild(0) throws when there is none.
        settingsMenu  = transform.GetChild(0).gameObject;

        if (GameManager.isObserver == true)
        {
            settingsButtonObject.SetActive(false);
        }
    }

    /// <summary>
    /// On the first activation this runs before Start, so it shows the static values from before
    /// loading.
    /// </summary>
    private void OnEnable()
    {
        // synching values, if user changed from other places between its disabled state
        fovHText.text = hFOV.ToString() ?? "";
        fovVText.text = vFOV.ToString() ?? "";
    }

    public void OpenSettingMenu()
    {
        settingsMenu.SetActive(true);
    }

    public void CloseSettingMenu()
    {
        settingsMenu.SetActive(false);
    }

    public void SaveSettings()
    {
        SetFOV();
        CloseSettingMenu();
    }

    public static void SetFOV()
    {
        // The int cast drops any fraction, so 75.6 would be saved as 75.
        PlayerPrefs.SetInt( "hFOV", (int) hFOV);
        PlayerPrefs.SetInt( "vFOV", (int) vFOV);
        // Save writes the preferences to storage now, not only on application quit.
        PlayerPrefs.Save();
    }
}
