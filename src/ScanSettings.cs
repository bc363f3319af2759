/*
 * Scan-settings panel that edits capture frequency, angular rate, speed, waypoint photo distance,
 * auto image start, panorama mode, exposure and camera heading, and shares them through the
 * SmartFox message layer. UpdateSettings loads the static defaults into the ValueChange widgets
 * and dropdowns. Each user edit goes through ValuesChanged, which broadcasts the live values and
 * enables Save; SaveClicked sends a sync message and disables Save again. Settings and the tab
 * index that arrive from other clients are applied by OnObserverSettingsChanged and SetSettingTab.
 * Speed and distance are shown in metres when GameManager.isMetric is set, but the static defaults
 * are treated as feet and both send paths convert to feet.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScanSettings : MonoBehaviour
{
    public TabControl settingTabControl;
    public GameObject popUpObject;
    public GameObject closeWarningPopup;
    public ValueChange imageCapturefrequency;
    public ValueChange angularRate;
    public ValueChange speed;
    public Text autoImageStartText;
    public ValueChange waypointPhotoDistance;
    public Dropdown panoDropdown;
    /// <summary>
    /// Dropdown index of the current panoramaMode; it is compared first so that repeated or echoed
    /// changes return early.
    /// </summary>
    public int prevPanoValue = 0;
    /// <summary>
    /// Set by the click handler; a value change is broadcast only after it, so values written by
    /// code are not resent.
    /// </summary>
    public bool panoValueClicked = false;
    public string panoramaMode = "180";
    /// <summary>
    /// Dropdown indexes map to these strings in order; a received mode that is not in this list
    /// leaves the dropdown untouched.
    /// </summary>
    public string[] panoModes = new string[] { "180", "SPHERE", "1X3", "3X1", "3X3", "SR" };
    /// <summary>
    /// Index into cameraExposure, not the exposure value itself: index 2 is "0".
    /// </summary>
    public int ev = 0;
    public bool evValueClicked = false;
    public int cameraHeading = 0;
    public bool cameraHeadingClicked = false;
    public Dropdown cameraHeadingDropdown;
    public Dropdown evDropdown;
    public Button saveButton;
    /// <summary>
    /// Static defaults that UpdateSettings loads into the widgets; speed and waypoint distance are
    /// held in feet.
    /// </summary>
    public static int photofreqval = 2;

    public static int photoformatindex = 0;
    public static int angularspeedval = 10;
    public static int scansettings_speed = 15;
    public static int scansettings_wpd = 10;
    public static int autoImageStart = 0;
    /// <summary>
    /// Empty by default, which matches no entry in panoModes, so UpdateSettings then leaves the
    /// panorama dropdown as it is.
    /// </summary>
    public static string scansettings_pmode = "";
    public static int setting_ev = 2;
    public static int setting_cameraHeading = 0;

    public static string[] cameraExposure = new string[] { "-2", "-1", "0", "+1", "+2", "+3", "+4", "+5" };
    public static string[] cameraDirection = new string[] { "TOWARDS POINT", "AWAY" };
    public static ScanSettings instance;

    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // The suffixes must be set before UpdateSettings, because SetValue appends the suffix when
        // it writes the text.
        if (GameManager.isMetric)
        {
            speed.suffix = " m/s";
        }
        else
        {
            speed.suffix = " ft/s";
        }

        if (GameManager.isMetric)
        {
            waypointPhotoDistance.suffix = " m";
        }
        else
        {
            waypointPhotoDistance.suffix = " ft";
        }

        imageCapturefrequency.suffix = " s";

        // SetValue does not raise OnValueChanged, so loading the defaults neither broadcasts nor
        // enables Save; the listeners are attached only after this.
        UpdateSettings();

        SmartfoxManager.onMapReloadSetting += UpdateSettings;

        imageCapturefrequency.OnValueChanged += ValuesChanged;
        angularRate.OnValueChanged += ValuesChanged;
        speed.OnValueChanged += ValuesChanged;
        waypointPhotoDistance.OnValueChanged += ValuesChanged;
        saveButton.interactable = false;

        // Each subscription made in Start is removed in OnDestroy, so static events do not reach a
        // destroyed panel.
        TSfsManager.OnSyncSettings += OnObserverSettingsChanged;
        settingTabControl.tabChanged += onSettingTabChangeClicked;
        TSfsManager.OnSetTimeSub += SetSettingTab;
    }
    void SettingsChanged()
    {
        UpdateSettings();
    }

    void OnDestroy()
    {
        SmartfoxManager.onMapReloadSetting -= UpdateSettings;

        imageCapturefrequency.OnValueChanged -= ValuesChanged;
        angularRate.OnValueChanged -= ValuesChanged;
        speed.OnValueChanged -= ValuesChanged;
        waypointPhotoDistance.OnValueChanged -= ValuesChanged;
        TSfsManager.OnSyncSettings -= OnObserverSettingsChanged;
        settingTabControl.tabChanged -= onSettingTabChangeClicked;
        TSfsManager.OnSetTimeSub -= SetSettingTab;
    }

    private void onSettingTabChangeClicked(int index)
    {
        // Outside a mission the chosen tab is sent to the other clients, which switch to it
        // through SetSettingTab.
        if (GameStateManager.IsMission == false)
        {
            SmartfoxManager.instance.sfsPublicMessages.setTimeSub(index);
        }
    }

    void SetSettingTab(int index)
    {
        settingTabControl.NormalSwitchTo(index);
    }

    public void OnAutoImageStart()
    {
        // Toggles between 1 and 0 and sends the new state straight away.
        autoImageStart = autoImageStart == 1 ? 0 : 1;
        autoImageStartText.text = autoImageStart == 1 ? "ON" : "OFF";

        ValuesChanged();
    }

    void ValuesChanged()
    {
        // Marks unsaved changes; CloseClicked reads this flag to decide whether to warn.
        saveButton.interactable = true;
        // Converts metres to feet with truncation, e.g. 4 m/s becomes (int)13.12 = 13. Together
        // with the truncating 0.3048 factor in UpdateSettings, 15 ft/s shows as 4 m/s, so values
        // do not round-trip exactly.
        int angularspeedValue = GameManager.isMetric ? (int)(speed.value * 3.28084f) : speed.value;
        int wypointDistance = GameManager.isMetric ? (int)(waypointPhotoDistance.value * 3.28084f) : waypointPhotoDistance.value;


        // Every field is broadcast on each change, not only the one that was edited.
        SmartfoxManager.instance.sfsPublicMessages.scanSettings(imageCapturefrequency.value,
            angularRate.value, angularspeedValue, autoImageStart, wypointDistance, panoramaMode, ev, cameraHeading);
    }

    public void OnPanoramaValueClicked()
    {
        panoValueClicked = true;
    }

    public void OnPanoramaValueChanged(int value)
    {
        // The early return skips echoes of values already applied by UpdateSettings or
        // OnObserverSettingsChanged, which both set prevPanoValue before they set the dropdown.
        if (prevPanoValue == value)
        {
            return;
        }
        if (value < panoModes.Length)
        {
            panoramaMode = panoModes[value];
            prevPanoValue = value;
            if (panoValueClicked)
            {
                panoValueClicked = false;
                ValuesChanged();
            }
        }
    }

    public void OnEVValueClicked()
    {
        evValueClicked = true;
    }

    public void OnEVValueChanged(int value)
    {
        if (ev == value)
        {
            return;
        }
        // Only indexes 0 to 7 are accepted, one for each cameraExposure entry.
        if (value < cameraExposure.Length)
        {
            ev = value;
            if (evValueClicked)
            {
                evValueClicked = false;
                ValuesChanged();
            }
        }
    }

    public void OnCameraHeadingClicked()
    {
        cameraHeadingClicked = true;
    }

    public void OnCameraHeadingChanged(int value)
    {
        if (cameraHeading == value)
        {
            return;
        }
        
        // cameraDirection has two entries: 0 is towards the point and 1 is away.
        cameraHeading = value;
        if (cameraHeadingClicked)
        {
            cameraHeadingClicked = false;
            ValuesChanged();
        }
    }

    /// <summary>
    /// Applies settings received from another client. SetValue, the equality guards and the unset
    /// click flags keep these updates from being broadcast back or enabling Save.
    /// </summary>
    public void OnObserverSettingsChanged(int _imageCaptureFrequency, int _angularRate, int _speed, int _autoImageStart, int _waypointPhotoDistance, string _panoramaMode, int _ev, int _cameraHeading)
    {
        angularRate.SetValue(_angularRate);
        imageCapturefrequency.SetValue(_imageCaptureFrequency);
        speed.SetValue(_speed);
        autoImageStart = _autoImageStart;
        autoImageStartText.text = autoImageStart == 1 ? "ON" : "OFF";
        waypointPhotoDistance.SetValue(_waypointPhotoDistance);

        panoramaMode = _panoramaMode;

        int modeIndex;
        // Linear search for the mode. If nothing matches, modeIndex ends at panoModes.Length, and
        // the dropdown keeps its index while panoramaMode still takes the received string.
        for (modeIndex = 0; modeIndex < panoModes.Length; modeIndex++)
        {
            if (_panoramaMode.Equals(panoModes[modeIndex]))
            {
                break;
            }
        }
        if (modeIndex < panoModes.Length)
        {
            if (prevPanoValue != modeIndex)
            {
                prevPanoValue = modeIndex;
                panoDropdown.value = modeIndex;
            }
        }

        //EV
        ev = _ev;
        // ev is assigned first, so if the dropdown reports this change through OnEVValueChanged,
        // that handler sees an equal value and returns.
        evDropdown.value = _ev;

        cameraHeading = _cameraHeading;
        cameraHeadingDropdown.value = _cameraHeading;
    }

    void UpdateSettings()
    {
        // Angular rate is clamped to 1..25. The step argument is only shown in the range text,
        // because ValueChange moves by one per tick.
        angularRate.SetMinMaxValue(angularspeedval, 1, 25, 2);
        // The minimum capture interval depends on the photo format; SetMinMaxValue raises
        // photofreqval to that minimum if it is lower.
        if (photoformatindex == 0)
        {
            imageCapturefrequency.SetMinMaxValue(photofreqval, CockpitSettingConfig.photofreqformat0min, 25, CockpitSettingConfig.photofreqformat0min);
        }
        else
        {
            imageCapturefrequency.SetMinMaxValue(photofreqval, CockpitSettingConfig.photofreqformat1min, 25, CockpitSettingConfig.photofreqformat1min);
        }

        // In metric the feet values are shown converted and truncated, e.g. 10 ft becomes
        // (int)3.048 = 3 m.
        if (GameManager.isMetric)
        {
            speed.SetValue((int)(scansettings_speed * 0.3048f));
            waypointPhotoDistance.SetValue((int)(scansettings_wpd* 0.3048f));
        }
        else
        {
            speed.SetValue(scansettings_speed);
            waypointPhotoDistance.SetValue(scansettings_wpd);
        }
        autoImageStartText.text = autoImageStart == 1 ? "ON" : "OFF";

        for (int i = 0; i < panoModes.Length; i++)
        {
            if (panoModes[i].Equals(scansettings_pmode))
            {
                prevPanoValue = i;
                panoramaMode = panoModes[i];
                panoDropdown.value = i;
            }
        }

        //EV
        ev = setting_ev;
        evDropdown.value = setting_ev;

        cameraHeading = setting_cameraHeading;
        cameraHeadingDropdown.value = cameraHeading;
    }

    public void SaveClicked()
    {
        int angularspeedValue = GameManager.isMetric ? (int)(speed.value * 3.28084f) : speed.value;
        int wypointDistance = GameManager.isMetric ? (int)(waypointPhotoDistance.value * 3.28084f) : waypointPhotoDistance.value;

        // Uses the same unit conversion as ValuesChanged but sends scanSetSync; disabling Save
        // afterwards clears the unsaved-changes flag.
        SmartfoxManager.instance.sfsPublicMessages.scanSetSync(imageCapturefrequency.value,
            angularRate.value, angularspeedValue, autoImageStart, wypointDistance, panoramaMode, ev, cameraHeading);
        saveButton.interactable = false;
    }
    public void CloseClicked()
    {
        // Unsaved changes block closing only during a mission. Otherwise the panel closes at once
        // and the PresetSettings component on this same object is dimmed.
        if (GameStateManager.IsMission)
        {
            if (saveButton.interactable)
            {
                //Show warning popup
                closeWarningPopup.SetActive(true);
            }
            else
            {
                popUpObject.SetActive(false);
                PresetSettings presetSettings = gameObject.GetComponent<PresetSettings>();
                presetSettings.dim();
            }
        }
        else
        {
            popUpObject.SetActive(false);
            PresetSettings presetSettings = gameObject.GetComponent<PresetSettings>();
            presetSettings.dim();
        }
    }

    public void ClosePopupCancel()
    {
        closeWarningPopup.SetActive(false);
    }

    /// <summary>
    /// Hides both the warning and the panel without sending the pending values; Save stays enabled.
    /// </summary>
    public void ClosePopupCloseAnyWay()
    {
        closeWarningPopup.SetActive(false);
        popUpObject.SetActive(false);
    }

}
