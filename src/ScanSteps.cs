/*
 * Runs a panel for one step of a scan mission list and keeps its value in line with other players.
 * Load reads the step at stepIndex from the JSON array, picks how to show its value from sub_key,
 * and shows the neighbouring steps with next and previous buttons. Value edits from the
 * hold-to-repeat buttons or the exposure dropdown go out as a "mission_step_value" public message.
 * Each such message received overwrites stepValue and redraws the value. OK and close hide the
 * panel and pass stepId to the callbacks given to Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScanSteps : MonoBehaviour
{
    [SerializeField]
     GameObject closeButton;
    [SerializeField]
    GameObject confirmButton;
    
    [SerializeField]
    GameObject nextButton;
    [SerializeField]
    GameObject prevButton;

    [SerializeField]
    TMP_Text headerText;
    [SerializeField]
    TMP_Text scanCountText;
    [SerializeField]
    TMP_Text stepNameText;
    [SerializeField]
    TMP_Text descriptionText;
    [SerializeField]
    TMP_Text valueText;

    [SerializeField]
    GameObject upButton;
    [SerializeField]
    GameObject downButton;
    [SerializeField]
    GameObject nextStepObject;
    [SerializeField]
    TMP_Text nextStepText;
    [SerializeField]
    GameObject previousStepObject;
    [SerializeField]
    TMP_Text previousStepText;
    [SerializeField]
    TMP_Dropdown dropdown;

    /// <summary>
    /// Callbacks stored by Load; both receive stepId.
    /// </summary>
    Action<int> okaction;
    Action<int> closeAction;

    
    /// <summary>
    /// sub_key of the loaded step. Load and OnMissionNextStep both branch on it to format the
    /// value.
    /// </summary>
    string stepSubKey;
    int stepValue;

    /// <summary>
    /// Second value, taken only from a message's optional "val2" and shown by SetRotateStep as the
    /// target compass.
    /// </summary>
    int stepValue2;
    string stepUnit;

    /// <summary>
    /// Turns on hold-to-repeat in Update. Load sets it only for steps whose sub_key has a unit.
    /// </summary>
    bool timePressed;
    bool upPressed;
    bool downPressed;
    float lastTime;

    int stepId;

    /// <summary>
    /// Marks a dropdown change as coming from the user. Setting dropdown.value in SetCameraExposure
    /// also fires onValueChanged, and without this flag a received value would be sent straight
    /// back out.
    /// </summary>
    bool dropdownPressed;

    // Start is called before the first frame update
    void Start()
    {
        closeButton.GetComponent<Button>().onClick.AddListener(CloseClicked);
        confirmButton.GetComponent<Button>().onClick.AddListener(OkClicked);

        nextButton.GetComponent<Button>().onClick.AddListener(OnNextClick);
        prevButton.GetComponent<Button>().onClick.AddListener(OnPrevClick);


        // On the up button, pointer down runs OnPointerUp to set upPressed, and pointer up runs
        // OnPointerDown to clear it and send the value. The down button does the same through
        // OnPointerDown2 and OnPointerUp2, so each press sends one message, on release.
        EventTrigger trigger = upButton.AddComponent<EventTrigger>();
        trigger.triggers.Add(GetEntry(EventTriggerType.PointerDown, OnPointerUp));
        trigger.triggers.Add(GetEntry(EventTriggerType.PointerUp, OnPointerDown));

        EventTrigger trigger2 = downButton.AddComponent<EventTrigger>();
        trigger2.triggers.Add(GetEntry(EventTriggerType.PointerDown, OnPointerDown2));
        trigger2.triggers.Add(GetEntry(EventTriggerType.PointerUp, OnPointerUp2));

        Network.MessageDispatcher.Instance.AddMessageListener("mission_step_value", OnMissionNextStep);

        // Submit is hooked as well, so a selection made without a pointer also counts as a user
        // change.
        EventTrigger trigger3 = dropdown.gameObject.AddComponent<EventTrigger>();
        trigger3.triggers.Add(GetEntry(EventTriggerType.PointerDown, OnPointerDownDropDown));
        trigger3.triggers.Add(GetEntry(EventTriggerType.Submit, OnPointerDownDropDown));

        dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDestroy() {
        Network.MessageDispatcher.Instance.RemoveMessageListener("mission_step_value", OnMissionNextStep);
    }

    EventTrigger.Entry GetEntry(EventTriggerType triggerType, UnityAction action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = triggerType;
        entry.callback.AddListener((e) => action());
        return entry;
    }


    private void OnPointerUp()
    {
        upPressed = true;
    }

    private void OnPointerDown()
    {
        upPressed = false;
        SetStepValue();
    }

    private void OnPointerDown2()
    {
        downPressed = true;
    }

    private void OnPointerUp2()
    {
        downPressed = false;
        SetStepValue();
    }

    /// <summary>
    /// Only stepValue is sent, under "val"; stepValue2 is never sent from here.
    /// </summary>
    private void SetStepValue() {
        ISFSObject obj = new SFSObject();
        obj.PutInt("val", stepValue);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("mission_step_value", obj);
    }


    private void OnMissionNextStep(BaseEvent evt) {
        ISFSObject data = (SFSObject)((IDictionary<string, object>)evt.Params)["data"];
        stepValue = data.GetInt("val");
        if(data.ContainsKey("val2")) {
            stepValue2 = data.GetInt("val2");
        }

        // sub_keys with no match here, including CATEGORY, fall to the plain number-plus-unit
        // display.
        if(stepSubKey == "CAMERA_EXPOSURE") {
            SetCameraExposure();
        } else if(stepSubKey == "POSITION" || stepSubKey == "WAYPOINT") {
            SetWaypointValue();
        } else if(stepSubKey == "ROTATE_POINT" || stepSubKey == "ROTATE_TO_REF_POINT") {
            SetRotateStep();
        } else if(stepSubKey == "CAMERA_SCAN_DIRECTION") { 
            SetScanStepValue();
        } else {
            UpdateStepValue();
        }
    }

    void UpdateStepValue() {
        valueText.text = stepValue.ToString() + stepUnit;
    }

    // Update is called once per frame
    void Update()
    {
        // While a button is held the value moves by one every 0.2 s, so a one-second hold changes
        // it by about 5. These changes stay local until release.
        if(timePressed) {
            if (upPressed && Time.time - lastTime > 0.2f)
            {
                stepValue++;
                UpdateStepValue();

                lastTime = Time.time;
            }

            if (downPressed && Time.time - lastTime > 0.2f)
            {
                stepValue--;
                UpdateStepValue();

                lastTime = Time.time;
            }
        }
    }

    public void OnPointerDownDropDown() {
        dropdownPressed = true;
    }


    /// <summary>
    /// Only user-driven changes are forwarded, and the chosen option's index becomes the step
    /// value.
    /// </summary>
    public void OnValueChanged(int value) {
        if(dropdownPressed) {
            dropdownPressed = false;
            stepValue = value;
            SetStepValue();
        }
    }

    void SetWaypointValue() {
        valueText.text = "Dist " + stepValue.ToString() + " ft";
    }

    void SetRotateStep() {
        valueText.text = "Angle Change " + stepValue.ToString() + " deg" + "\nTarget Compass " + stepValue2.ToString() + " deg";
    }

    void SetCameraExposure() {
        // An index past the exposure list leaves the dropdown unchanged.
        if(stepValue < ScanSettings.cameraExposure.Length) {
            dropdown.value = stepValue;
        }
    }

    void SetScanStepValue() {
        // An out-of-range index shows an empty value.
        if(stepValue < ScanSettings.cameraDirection.Length) {
            valueText.text = ScanSettings.cameraDirection[stepValue];
        } else {
            valueText.text = "";
        }
    }

    public void Load(int stepToLoad, string text, int stepIndex, JSONObject data, Action<int> okaction, Action<int> closeAction) {
        headerText.text = text;

        // stepIndex is zero-based, so index 2 of a five-step list shows "STEP 3/5".
        scanCountText.text = "STEP " + (stepIndex + 1) + "/" + data.Count;


        stepSubKey = data[stepIndex]["sub_key"].str;
        stepNameText.text = stepSubKey;

        stepUnit =  GetUnit(stepSubKey);

        stepId = (int)data[stepIndex]["id"].n;
        

        // Each load starts with an empty value and with the spinner buttons, dropdown and repeat
        // turned off. The branches below turn back on what their step needs.
        valueText.text = "";    
        timePressed = false;

        upButton.SetActive(false);
        downButton.SetActive(false);

        this.okaction = okaction;
        this.closeAction = closeAction;
        gameObject.SetActive(true);

        dropdown.gameObject.SetActive(false);

        Debug.Log("step key " + stepSubKey);


        // A stepToLoad of -1 accepts any step. A different ID marks the step "InValid" and skips
        // the value, description and navigation updates.
        if(stepToLoad != -1 && stepId != stepToLoad) {
            stepNameText.text = "InValid";
        } else {
            if(stepSubKey == "CATEGORY") {
                Debug.Log("step Category ");

                if(ExtraSettings.categoryData != null) {
                    // The sub_value number is compared as a string against each category's "id".
                    // The first match's catName is shown, and no match leaves the value empty.
                    stepValue = (int)data[stepIndex]["sub_value"].n;

                    string stepValueStr = stepValue.ToString() ?? "";

                    for(int i = 0 ; i < ExtraSettings.categoryData["info"].Count ; i++) {
                        if(stepValueStr == ExtraSettings.categoryData["info"][i]["id"].str) {
                            valueText.text = ExtraSettings.categoryData["info"][i]["catName"].str;
                            break;
                        }
                    }
                }
            } else if(stepSubKey == "CAMERA_EXPOSURE") {
                dropdown.gameObject.SetActive(true);    
                Debug.Log("step camera ev ");
                stepValue = (int)data[stepIndex]["sub_value"].n;
                SetCameraExposure();
            } else if(stepSubKey == "CAMERA_SCAN_DIRECTION") {
                Debug.Log("step camera diretion ");
                stepValue = (int)data[stepIndex]["sub_value"].n;
                SetScanStepValue();
            }  else if(stepSubKey == "POSITION" || stepSubKey == "WAYPOINT") {
                // These branches show the current stepValue and stepValue2 without reading
                // sub_value.
                SetWaypointValue();
            }  else if(stepSubKey == "ROTATE_POINT" || stepSubKey == "ROTATE_TO_REF_POINT") {
                SetRotateStep();
            } else if(stepUnit != "") { // standard input
                stepValue = (int)data[stepIndex]["sub_value"].n;
                UpdateStepValue();
                timePressed = true;
                upButton.SetActive(true);
                downButton.SetActive(true);
            } else if(ShouldHideSubValueOnMenu(stepSubKey)) {
                valueText.text = "";    
            } else { // read notes
                // Other steps show the JSON text of sub_value as a note.
                valueText.text = data[stepIndex]["sub_value"].ToString();
            }

            descriptionText.text = data[stepIndex]["sub_description"].str; 


            // Both buttons start hidden and come back only where a neighbouring step exists, so
            // the first step has no previous button and the last step has no next button.
            nextButton.SetActive(false);
            prevButton.SetActive(false);

            if(stepIndex + 1 < data.Count) {
                nextStepObject.SetActive(true);
                nextStepText.text = data[stepIndex + 1]["sub_key"].str;
                nextButton.SetActive(true);
            } else {
                nextStepObject.SetActive(false);                
            }

            if(stepIndex == 0) {
                previousStepObject.SetActive(false);
            } else {
                previousStepObject.SetActive(true);
                previousStepText.text = data[stepIndex - 1]["sub_key"].str;
                prevButton.SetActive(true);
            }

            
        }
    }

    public void OkClicked() {
        gameObject.SetActive(false);
        okaction(stepId);
    }

    public void CloseClicked() {
        gameObject.SetActive(false);
        closeAction(stepId);        
    }

    public static bool ShouldHideSubValueOnMenu(string stepName) {
        switch(stepName) {
            case "GROUP_END":
            case "ROTATE_TO_REF_POINT":
            case "ROTATE_POINT":
            case "POSITION":
            case "WAYPOINT":
            case "SET_REFERENCE_GIMBAL":
                return true;
        }

        return false;
    }

    /// <summary>
    /// Units start with a space, so 120 shows as "120 ft". Unknown names return an empty string,
    /// which Load treats as not editable.
    /// </summary>
    public static string GetUnit(string stepName) {
        switch(stepName) {
            case "VSPEED":
            case "RSPEED":
            case "FSPEED":
                return " %";

            case "SAFE_ALT":
            case "MAX_ALT":
            case "MIN_ALT":
            case "ALT":
            case "UP_ALT":
            case "DOWN_ALT":
                return " ft";

            case "TILT":
                return " deg";

            case "RAD":
                return " ft";

            case "ROTATE_DEG":
                return " deg"; 

            case "ANGULAR_RATE":
            case "MAX_SCAN_ROTATION":
            case "PHOTO_FREQ_DEG":
            case "END_PAN_ANGLE":
            case "START_PAN_ANGLE":
            case "END_TILT_ANGLE":
            case "START_TILT_ANGLE":
                return " deg";

        }

        return "";
    }

    public void OnNextClick() {
        // The button hides after sending, so it cannot send again until a later Load shows it.
        Network.MessageDispatcher.Instance.SendPublicMessage("mission_next_step");

        nextButton.SetActive(false);
    }

    public void OnPrevClick() {
        Network.MessageDispatcher.Instance.SendPublicMessage("mission_prev_step");

        prevButton.SetActive(false);
    }

}
