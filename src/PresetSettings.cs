/*
 * Shows and edits three movement-speed presets, each holding a rotation, left-right, up-down and
 * forward-back speed kept in 0–100. At Start it loads the user's presets and the default presets
 * from API URLs built by GameManager, filling currentPreset and defaultsPreset. A non-observer
 * edits the selected preset by single clicks or by holding a button, which Update repeats every
 * 0.2 seconds. Edits, preset switches, tab changes and opening the panel are broadcast through
 * SynchronizeState as an SFS object, which observers mirror read-only in ReceiveState. Save posts
 * all three presets as JSON and marks them saved; Reset and the close warning roll unsaved edits
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Sfs2X.Entities.Data;
using UnityEngine.Networking;
using System.Text;

public class PresetSettings : MonoBehaviour
{
    /// <summary>
    /// Made non-interactable while the panel is open with a gamepad, so controller navigation stays
    /// inside the panel; ClosePresetPopup and dim make it interactable again. It may be null, and
    /// every use checks for that.
    /// </summary>
    public CanvasGroup mainCanvasGroup;
    [SerializeField]
    GameObject presetsObject;
    [SerializeField]
    Text rotationSpeedText;
    [SerializeField]
    Text leftRightSpeedText;
    [SerializeField]
    Text upDownSpeedText;
    [SerializeField]
    Text forwardBackSpeedText;

    [SerializeField]
    Text rotationSpeedTextDefault;
    [SerializeField]
    Text leftRightSpeedTextDefault;
    [SerializeField]
    Text upDownSpeedTextDefault;
    [SerializeField]
    Text forwardBackSpeedTextDefault;


    /// <summary>
    /// Background images of the three preset buttons; OnPresetChange gives the selected one
    /// presetHighlight and the others presetNormal.
    /// </summary>
    [SerializeField]
    Image p1Image;
    [SerializeField]
    Image p2Image;
    [SerializeField]
    Image p3Image;
    [SerializeField]
    Sprite presetNormal;
    [SerializeField]
    Sprite presetHighlight;

    [SerializeField]
    GameObject savePopup;
    [SerializeField]
    GameObject closeWarningPopup;

    /// <summary>
    /// Its interactable flag doubles as the unsaved-edits marker: each speed step turns it on,
    /// while Save, Reset and a successful load turn it off. ClosePresetPopup reads it to decide
    /// whether to warn before closing.
    /// </summary>
    [SerializeField]
    Button saveButton;
    [SerializeField]
    Button resetButton;
    [SerializeField]
    Button closeButton;

    /// <summary>
    /// One preset slot; id comes from the server and is sent back unchanged when saving.
    /// </summary>
    struct Preset
    {
        public int id;
        public PresetValue rotationSpeed;
        public PresetValue leftRightSpeed;
        public PresetValue forwardBackwardSpeed;
        public PresetValue upDownSpeed;
    }
    /// <summary>
    /// value is the live figure, previousValue the last loaded or saved one that Reset restores,
    /// timeStamp the Time.time of the last step, and increament the step direction of -1, 0 or +1
    /// that Update repeats while it is nonzero.
    /// </summary>
    struct PresetValue
    {
        public int value;
        public int previousValue;
        public float timeStamp;
        public int increament;

        public bool HasChanged()
        {
            return (value != previousValue);
        }
        /// <summary>
        /// Applies one step and clamps, so 99 plus 1 gives 100, and 100 plus 1 stays 100; likewise
        /// a decrease at 0 stays 0.
        /// </summary>
        public int UpdateValue()
        {
            value += increament;
            value = Mathf.Clamp(value, 0, 100);
            return value;
        }
    }

    /// <summary>
    /// Arrays of structs are edited in place through the indexer, as in
    /// currentPreset[i].rotationSpeed.value = x; copying an element into a local and changing that
    /// would leave the array untouched. Indexes 0–2 match the three preset buttons.
    /// </summary>
    Preset[] currentPreset = new Preset[3];
    Preset[] defaultsPreset = new Preset[3];

    [SerializeField] TabControl tabControl;
    [SerializeField] GameObject leftRightObject;
    [SerializeField] GameObject upDownObject;
    /// <summary>
    /// presetSelected is the preset shown and edited and must stay 0–2, since Update and every edit
    /// handler index currentPreset with it; presetNext is the requested index that OnPresetChange
    /// copies into presetSelected.
    /// </summary>
    public int presetSelected;
    public int presetNext;
    /// <summary>
    /// Last tab index from TabControl, sent so an observer's TabControl shows the same tab.
    /// </summary>
    private int tab;
    void Start()
    {
        // Observers never subscribe to the settings button and lose Save and Reset, so their panel
        // opens and changes only through ReceiveState.
        if (!GameManager.isObserver)
        {
            SettingsButton.SettingsModeChange += OpenPresetsPopup;
        }
        else
        {
            saveButton.gameObject.SetActive(false);
            resetButton.gameObject.SetActive(false);
        }
        
        // User presets are fetched only outside demo and observer sessions; otherwise
        // currentPreset keeps its zeroed struct values, which ReceiveState later overwrites for an
        // observer. Defaults are fetched in every mode.
        if(!GameManager.isInDemoMode && !GameManager.isObserver)
        {
            StartCoroutine(GetPresets(GameManager.GetApiUrl("Presets", GameManager.currentPasscode + "&missionId=" + GameManager.selectedMission.missionId.ToString())));
        }
        StartCoroutine(GetDefaultPresets(GameManager.GetApiUrl("PresetsDefaults", "")));

        if (!GameManager.isObserver)
        {
            tabControl.tabChanged += DilogIsOpen;
        }
        else
        {
            // Observers take tab and panel state from the network instead of from local tab
            // events.
            SmartfoxManager.onWindowUpdate += ReceiveState;
        }
        
        // The panel starts hidden; OpenPresetsPopup or ReceiveState shows it.
        presetsObject.SetActive(false);
        // In restricted movement the left-right and up-down controls are hidden, skipped entirely
        // when leftRightObject is unassigned.
        if (GameStateManager.isRestrictedMovement)
        {
            if(leftRightObject != null)
            {
                leftRightObject.SetActive(false);
                upDownObject.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        if (GameManager.iAmLeft)
        {
            SettingsButton.SettingsModeChange -= OpenPresetsPopup;
        }   
        if (GameManager.isObserver)
        {
            SmartfoxManager.onWindowUpdate -= ReceiveState;
        }
        StopAllCoroutines();
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Tab-change handler from TabControl: it records the new tab and broadcasts the whole state so
    /// observers follow.
    /// </summary>
    private void DilogIsOpen(int tab)
    {
        if (!GameManager.isObserver)
        {
            this.tab = tab;
            SynchronizeState();
        }
    }
    /// <summary>
    /// Observer side of SynchronizeState, reading the same keys. Speeds go into value only, so
    /// previousValue stays untouched on observers. An exception while reading the twelve bytes is
    /// swallowed, leaving the presets read so far in place. The UI is still refreshed through
    /// OnPresetChange, which also adopts the sender's selected preset.
    /// </summary>
    void ReceiveState(ISFSObject presetTab)
    {
        Debug.Log("ReceiveState");
        presetsObject.SetActive(presetTab.GetBool("state"));
        tab = presetTab.GetInt("tab");
        tabControl.NormalSwitchTo(tab);
        presetNext = presetTab.GetInt("presetSelected");
        try
        {
            for (int i = 0; i < 3; i++)
            {
                currentPreset[i].rotationSpeed.value = presetTab.GetByte("pr" + i.ToString());
                currentPreset[i].leftRightSpeed.value = presetTab.GetByte("plr" + i.ToString());
                currentPreset[i].forwardBackwardSpeed.value = presetTab.GetByte("pfb" + i.ToString());
                currentPreset[i].upDownSpeed.value = presetTab.GetByte("pud" + i.ToString());
            }
        }
        catch (Exception)
        {
        }
        OnPresetChange();
    }

    /// <summary>
    /// Sends the whole panel state rather than a delta, so each message alone lets an observer
    /// redraw: visibility, tab, selected preset and twelve speeds under keys such as pr0, plr1 or
    /// pud2. Edited values stay in 0–100 through UpdateValue's clamp, so the byte cast keeps them;
    /// 100 goes out as byte 100.
    /// </summary>
    public void SynchronizeState()
    {
        if (!GameManager.isObserver)
        {
            var presetTab = new SFSObject();
            presetTab.PutBool("state", presetsObject.activeSelf);
            presetTab.PutInt("tab", tab);
            presetTab.PutInt("presetSelected", presetSelected);
            for (int i = 0; i < 3; i++)
            {
                presetTab.PutByte("pr" + i.ToString(), (byte)currentPreset[i].rotationSpeed.value);
                presetTab.PutByte("plr" + i.ToString(), (byte)currentPreset[i].leftRightSpeed.value);
                presetTab.PutByte("pfb" + i.ToString(), (byte)currentPreset[i].forwardBackwardSpeed.value);
                presetTab.PutByte("pud" + i.ToString(), (byte)currentPreset[i].upDownSpeed.value);
            }
            Network.MessageDispatcher.Instance.SendExtensionRequest("presetTab", presetTab);
        }
    }

    /// <summary>
    /// The three preset buttons set presetNext to 0, 1 or 2, let OnPresetChange adopt and redraw
    /// it, then broadcast. Edits made in the previous preset stay in currentPreset and remain
    /// unsaved.
    /// </summary>
    public void P1Clicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        presetNext = 0;
        OnPresetChange();
        SynchronizeState();
    }
    public void P2Clicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        presetNext = 1;
        OnPresetChange();
        SynchronizeState();
    }
    public void P3Clicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        presetNext = 2;
        OnPresetChange();
        SynchronizeState();
    }


    /// <summary>
    /// Hold-to-repeat pair: Pressed sets the direction, Update applies it, and Release sets it back
    /// to 0. The timestamp is not touched here, so the first Update after a press steps at once if
    /// the last step was over 0.2 s ago. The other three speeds repeat this pattern.
    /// </summary>
    public void RotationSpeedIncresePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].rotationSpeed.increament = 1;
    }
    public void RotationSpeedIncreseRelease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].rotationSpeed.increament = 0;
    }

    public void RotationSpeedDecreasePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].rotationSpeed.increament = -1;
    }
    public void RotationSpeedDecreaseRelease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].rotationSpeed.increament = 0;
    }

    /// <summary>
    /// Single-click step: sets the direction, applies exactly one step through the shared step
    /// method, then clears the direction so Update does not keep repeating; 40 becomes 41.
    /// </summary>
    public void RotationSpeedIncrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].rotationSpeed.increament = 1;
        Decrease_Collboration_Rotationspeed();
        currentPreset[presetSelected].rotationSpeed.increament = 0;
    }
    public void RotationSpeedDecrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].rotationSpeed.increament = -1;
        Decrease_Collboration_Rotationspeed();
        currentPreset[presetSelected].rotationSpeed.increament = 0;
    }

    /// <summary>
    /// Shared rotation step used by both the click methods and Update: records Time.time for the
    /// 0.2 s repeat gap, applies the clamped step, shows it, flags unsaved edits through Save and
    /// broadcasts. The other speeds have matching methods.
    /// </summary>
    void Decrease_Collboration_Rotationspeed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].rotationSpeed.timeStamp = Time.time;
        rotationSpeedText.text = currentPreset[presetSelected].rotationSpeed.UpdateValue().ToString();
        saveButton.interactable = true;
        SynchronizeState();
    }


    //LeftRightSpeedIncrease



    public void LeftRightSpeedIncresePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].leftRightSpeed.increament = 1;
    }
    public void LeftRightSpeedIncreseRelease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].leftRightSpeed.increament = 0;
    }

    public void LeftRightSpeedDecreasePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].leftRightSpeed.increament = -1;
    }
    public void LeftRightSpeedDecreaseRelease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].leftRightSpeed.increament = 0;
    }

    public void LeftRightSpeedIncrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].leftRightSpeed.increament = 1;
        Decrease_Collboration_LeftRightSpeed();
        currentPreset[presetSelected].leftRightSpeed.increament = 0;
    }
    public void LeftRightSpeedDecrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].leftRightSpeed.increament = -1;
        Decrease_Collboration_LeftRightSpeed();
        currentPreset[presetSelected].leftRightSpeed.increament = 0;
    }

    /// <summary>
    /// Same step as for rotation, applied to the left-right speed and its label.
    /// </summary>
    void Decrease_Collboration_LeftRightSpeed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].leftRightSpeed.timeStamp = Time.time;
        leftRightSpeedText.text = currentPreset[presetSelected].leftRightSpeed.UpdateValue().ToString();
        saveButton.interactable = true;
        SynchronizeState();
    }


    // Forward Back Speed

    public void ForwardBackSpeedIncresePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].forwardBackwardSpeed.increament = 1;
    }
    public void ForwardBackSpeedIncreseRelease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].forwardBackwardSpeed.increament = 0;
    }

    public void ForwardBackSpeedDecreasePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].forwardBackwardSpeed.increament = -1;
    }
    public void ForwardBackSpeedDecreaseRlease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].forwardBackwardSpeed.increament = 0;
    }

    public void ForwardBackSpeedIncrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].forwardBackwardSpeed.increament = 1;
        Decrease_Collboration_ForwardBackSpeed();
        currentPreset[presetSelected].forwardBackwardSpeed.increament = 0;
    }
    public void ForwardBackSpeedDecrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].forwardBackwardSpeed.increament = -1;
        Decrease_Collboration_ForwardBackSpeed();
        currentPreset[presetSelected].forwardBackwardSpeed.increament = 0;
    }
    /// <summary>
    /// Same step as for rotation, applied to the forward-back speed and its label.
    /// </summary>
    void Decrease_Collboration_ForwardBackSpeed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].forwardBackwardSpeed.timeStamp = Time.time;
        forwardBackSpeedText.text = currentPreset[presetSelected].forwardBackwardSpeed.UpdateValue().ToString();
        saveButton.interactable = true;
        SynchronizeState();
    }



    // Up Down Speed
    public void UpDownSpeedIncresePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].upDownSpeed.increament = 1;
    }
    public void UpDownSpeedIncreseRelease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].upDownSpeed.increament = 0;
    }

    /// <summary>
    /// Unlike the other Pressed handlers this also enables Save at once; the step itself still
    /// happens in Update.
    /// </summary>
    public void UpDownSpeedDecreasePressed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].upDownSpeed.increament = -1;
        saveButton.interactable = true;
    }
    public void UpDownSpeedDecreaseRelease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].upDownSpeed.increament = 0;
    }

    public void UpdownSpeedIncrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].upDownSpeed.increament = 1;
        Decrease_Collboration_UpDownSpeed();
        currentPreset[presetSelected].upDownSpeed.increament = 0;
    }
    public void UpdownSpeedDecrease()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].upDownSpeed.increament = -1;
        Decrease_Collboration_UpDownSpeed();
        currentPreset[presetSelected].upDownSpeed.increament = 0;
    }


    /// <summary>
    /// Here the broadcast comes before Save is enabled; SynchronizeState does not read the button,
    /// so the order does not change what is sent.
    /// </summary>
    void Decrease_Collboration_UpDownSpeed()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        currentPreset[presetSelected].upDownSpeed.timeStamp = Time.time;
        upDownSpeedText.text = currentPreset[presetSelected].upDownSpeed.UpdateValue().ToString();
        SynchronizeState();
        saveButton.interactable = true;
    }

    /// <summary>
    /// Drives hold-to-repeat for the selected preset only: each speed with a nonzero direction
    /// takes one step once more than 0.2 s has passed since its last step. At that pace a held
    /// button takes a value from 0 to 100 in at least about 20 s.
    /// </summary>
    void Update()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        if (currentPreset[presetSelected].upDownSpeed.increament != 0 && Time.time - currentPreset[presetSelected].upDownSpeed.timeStamp > 0.2f)
        {
            Decrease_Collboration_UpDownSpeed();
        }
        if (currentPreset[presetSelected].rotationSpeed.increament != 0 && Time.time - currentPreset[presetSelected].rotationSpeed.timeStamp > 0.2f)
        {
            Decrease_Collboration_Rotationspeed();
        }
        if (currentPreset[presetSelected].leftRightSpeed.increament != 0 && Time.time - currentPreset[presetSelected].leftRightSpeed.timeStamp > 0.2f)
        {
            Decrease_Collboration_LeftRightSpeed();
        }
        if (currentPreset[presetSelected].forwardBackwardSpeed.increament != 0 && Time.time - currentPreset[presetSelected].forwardBackwardSpeed.timeStamp > 0.2f)
        {
            Decrease_Collboration_ForwardBackSpeed();
        }
    }

    /// <summary>
    /// Toggle bound to the settings button: an open panel goes through ClosePresetPopup with its
    /// unsaved-edits check; otherwise the panel is shown, the main canvas is locked for gamepad
    /// users and the state is broadcast.
    /// </summary>
    public void OpenPresetsPopup()
    {
        if (presetsObject.activeSelf)
        {
            ClosePresetPopup();
            return;
        }
        if (GameStateManager.GamepadUsed)
        {
            if(mainCanvasGroup != null)
                mainCanvasGroup.interactable = false;
        }
        presetsObject.SetActive(true);
        SynchronizeState();
    }
    /// <summary>
    /// For the left user, unsaved edits stop the close and show the warning, handled by
    /// ClosePopupCancel or ClosePopupCloseAnyWay, and the main canvas stays locked. A clean close
    /// hides the panel and broadcasts; other users just hide it. Gamepad users then get the main
    /// canvas back with focus on the settings button.
    /// </summary>
    public void ClosePresetPopup()
    {
        if (GameManager.iAmLeft)
        {
            if (saveButton.interactable)
            {
                closeWarningPopup.SetActive(true);
                return;
            }
            presetsObject.SetActive(false);
            SynchronizeState();
        }
        else
            presetsObject.SetActive(false);

        if (GameStateManager.GamepadUsed )
        {
            if (mainCanvasGroup != null)
            {
                mainCanvasGroup.interactable = true;
                GameStateManager.instace.selectButton(SettingsButton.settingsButtonObject);
            }
        }
    }

    /// <summary>
    /// Ends the modal state after ScanSettings on this object has closed its own popup, or after
    /// the presets were closed anyway: with controller navigation the main canvas takes input
    /// again and focus returns to the settings button, as at the end of ClosePresetPopup. The
    /// presets panel itself is left as it is.
    /// </summary>
    public void dim()
    {
        if (GameStateManager.GamepadUsed)
        {
            if (mainCanvasGroup != null)
            {
                mainCanvasGroup.interactable = true;
                GameStateManager.instace.selectButton(SettingsButton.settingsButtonObject);
            }
        }
    }

    /// <summary>
    /// The one place that changes presetSelected: it resets all three button sprites, highlights
    /// the one matching presetNext and redraws. presetNext must be 0–2, since no button matches
    /// anything else and UpdateValuesOnUI indexes both arrays with it.
    /// </summary>
    void OnPresetChange()
    {
        p1Image.sprite = presetNormal;
        p2Image.sprite = presetNormal;
        p3Image.sprite = presetNormal;

        presetSelected = presetNext;
        switch (presetSelected)
        {
            case 0:
                p1Image.sprite = presetHighlight;
                break;
            case 1:
                p2Image.sprite = presetHighlight;
                break;
            case 2:
                p3Image.sprite = presetHighlight;
                break;
        }
        UpdateValuesOnUI();
    }



    /// <summary>
    /// Rolls back every preset, not only the selected one, to previousValue, then redraws and
    /// clears the unsaved flag. It does not broadcast; ClosePopupCloseAnyWay calls SynchronizeState
    /// after it.
    /// </summary>
    public void ResetSelectPreset()
    {
        for (int i = 0; i < 3; i++)
        {
            currentPreset[i].forwardBackwardSpeed.value = currentPreset[i].forwardBackwardSpeed.previousValue;
            currentPreset[i].upDownSpeed.value = currentPreset[i].upDownSpeed.previousValue;
            currentPreset[i].leftRightSpeed.value = currentPreset[i].leftRightSpeed.previousValue;
            currentPreset[i].rotationSpeed.value = currentPreset[i].rotationSpeed.previousValue;

        }
        UpdateValuesOnUI();
        DeactivateSaveBUtton();
    }
    void DeactivateSaveBUtton()
    {
        saveButton.interactable = false;
    }
    /// <summary>
    /// previousValue is updated before the POST returns, so if the request fails, Reset still
    /// treats these values as saved; Save comes back on then.
    /// </summary>
    public void SaveSelectPresets()
    {
        // Builds a three-entry array in preset order, each entry holding id and the four speeds
        // under snake_case keys.
        JSONObject presetsArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < 3; i ++) 
        {
            currentPreset[i].forwardBackwardSpeed.previousValue = currentPreset[i].forwardBackwardSpeed.value;
            currentPreset[i].upDownSpeed.previousValue = currentPreset[i].upDownSpeed.value;
            currentPreset[i].leftRightSpeed.previousValue = currentPreset[i].leftRightSpeed.value;
            currentPreset[i].rotationSpeed.previousValue = currentPreset[i].rotationSpeed.value;

            JSONObject presetObject = new JSONObject();
            presetObject.AddField("id", currentPreset[i].id);
            presetObject.AddField("forward_backward_speed", currentPreset[i].forwardBackwardSpeed.value);
            presetObject.AddField("up_down_speed", currentPreset[i].upDownSpeed.value);
            presetObject.AddField("left_right_speed", currentPreset[i].leftRightSpeed.value);
            presetObject.AddField("rotation_speed", currentPreset[i].rotationSpeed.value);
            presetsArray.Add(presetObject);
        }
        // The request runs as a coroutine, so Save is disabled at once rather than after the
        // reply.
        StartCoroutine(PostRequest(GameManager.GetApiUrl("PresetSave", ""), presetsArray.ToString()));
        DeactivateSaveBUtton();
    }

    /// <summary>
    /// Sends the body as raw UTF-8 bytes with a JSON content type; the reply body is buffered but
    /// not read, and only the status code is logged.
    /// </summary>
    IEnumerator PostRequest(string url, string json)
    {
        Debug.Log(json);
        var uwr = new UnityWebRequest(url, "POST");
        byte[] jsonToSend = new UTF8Encoding().GetBytes(json);
        uwr.uploadHandler = new UploadHandlerRaw(jsonToSend);
        uwr.downloadHandler = new DownloadHandlerBuffer();
        uwr.SetRequestHeader("Content-Type", "application/json");
        //Send the request then wait here until it returns
        yield return uwr.SendWebRequest();
        Debug.Log("Status Code: " + uwr.responseCode);
        // A failed save turns Save on again, so the edits can be saved again and closing still warns.
        if (uwr.isNetworkError || uwr.isHttpError)
            saveButton.interactable = true;

    }
    /// <summary>
    /// Redraws the eight number labels for presetSelected: the four live values and the matching
    /// defaults beside them. It is called after loading, switching, resetting and receiving state,
    /// since the step methods update only their own label.
    /// </summary>
    void UpdateValuesOnUI()
    {
        leftRightSpeedText.text = currentPreset[presetSelected].leftRightSpeed.value.ToString();
        upDownSpeedText.text = currentPreset[presetSelected].upDownSpeed.value.ToString();
        forwardBackSpeedText.text = currentPreset[presetSelected].forwardBackwardSpeed.value.ToString();
        rotationSpeedText.text = currentPreset[presetSelected].rotationSpeed.value.ToString();

        leftRightSpeedTextDefault.text = defaultsPreset[presetSelected].leftRightSpeed.value.ToString();
        upDownSpeedTextDefault.text = defaultsPreset[presetSelected].upDownSpeed.value.ToString();
        forwardBackSpeedTextDefault.text = defaultsPreset[presetSelected].forwardBackwardSpeed.value.ToString();
        rotationSpeedTextDefault.text = defaultsPreset[presetSelected].rotationSpeed.value.ToString();
    }
    /// <summary>
    /// Loads defaults once at Start. The reply needs a nonzero success and reads the first three
    /// entries of info; the int cast truncates, so 42.7 becomes 42. On a network or HTTP error only
    /// a log line is written and the defaults stay 0.
    /// </summary>
    IEnumerator GetDefaultPresets(string url)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("Error loading presets defaults");
            }
            else
            {
                JSONObject data = new JSONObject(www.downloadHandler.text, -2, false, false);
                if (data["success"].n != 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        defaultsPreset[i].forwardBackwardSpeed.value = (int)data["info"][i]["forward_backward_speed"].n;
                        defaultsPreset[i].upDownSpeed.value = (int)data["info"][i]["up_down_speed"].n;
                        defaultsPreset[i].leftRightSpeed.value = (int)data["info"][i]["left_right_speed"].n;
                        defaultsPreset[i].rotationSpeed.value = (int)data["info"][i]["rotation_speed"].n;
                        defaultsPreset[i].id = (int)data["info"][i]["id"].n;

                    }
                    UpdateValuesOnUI();
                }
            }
        }
    }
    /// <summary>
    /// Loads the user's presets with the WWW API and ignores the reply when the application is no
    /// longer running or an error is set. Each figure is written to previousValue as well, so
    /// loaded values count as saved and Reset returns to them; Save is then disabled.
    /// </summary>
    IEnumerator GetPresets(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (GameManager.IsApplicationRunning && string.IsNullOrEmpty(www.error))
        {
            JSONObject data = new JSONObject(www.text, -2, false, false);
            if (data["success"].n != 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    currentPreset[i].forwardBackwardSpeed.previousValue = currentPreset[i].forwardBackwardSpeed.value = (int)data["info"][i]["forward_backward_speed"].n;
                    currentPreset[i].upDownSpeed.previousValue = currentPreset[i].upDownSpeed.value = (int)data["info"][i]["up_down_speed"].n;
                    currentPreset[i].leftRightSpeed.previousValue = currentPreset[i].leftRightSpeed.value = (int)data["info"][i]["left_right_speed"].n;
                    currentPreset[i].rotationSpeed.previousValue = currentPreset[i].rotationSpeed.value = (int)data["info"][i]["rotation_speed"].n;
                    currentPreset[i].id = (int)data["info"][i]["id"].n;
                }
                UpdateValuesOnUI();
                DeactivateSaveBUtton();
            }
        }
    }


    /// <summary>
    /// Cancel on the close warning: hides the warning, keeps the panel open and focuses the close
    /// button for controller users.
    /// </summary>
    public void ClosePopupCancel()
    {
        closeWarningPopup.SetActive(false);
        GameStateManager.instace.selectButton(closeButton.gameObject);
    }
    /// <summary>
    /// Discards edits: hides both popups, rolls every preset back to its saved values, broadcasts
    /// the closed state, then dim restores the main canvas. Reset must come before SynchronizeState
    /// so observers receive the rolled-back figures rather than the discarded ones.
    /// </summary>
    public void ClosePopupCloseAnyWay()
    {
        closeWarningPopup.SetActive(false);
        presetsObject.SetActive(false);
        ResetSelectPreset();
        SynchronizeState();
        dim();
    }
}
