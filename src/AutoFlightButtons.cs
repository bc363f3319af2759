/*
 * Runs the in-game fly button, the group-list button and three step labels (current, next and the
 * one after). Awake wires the clicks except in VR mode or for a camera observer, makes sure the
 * fly button has a ToggleButton and sets its sprites, and subscribes UpdateStep to
 * AutoFlight.OnStepUpdate. Clicks are passed on as static events that AutoFlight handles, with a
 * click sound. The static flyButtonToggle lets AutoFlight set the fly state without a reference to
 * this component. Each step label's text comes from FormatStep.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AutoFlightButtons : MonoBehaviour
{
    [SerializeField] private GameObject startButtonObject;
    [SerializeField] private GameObject listButtonObject;
    [SerializeField] private TMP_Text currentStepText;
    [SerializeField] private TMP_Text nextStepText;
    [SerializeField] private GameObject nextStepArrow;

    [SerializeField] private TMP_Text nextStepText2;
    [SerializeField] private GameObject nextStepArrow2;

    public static event Action OnFlyButtonClicked = () => { };
    public static event Action OnGroupListButtonClicked = () => { };

    /// <summary>
    /// Static, so the latest Awake wins if several instances exist; AutoFlight.Process reads it.
    /// </summary>
    public static ToggleButton flyButtonToggle;

    void Awake()
    {
        // this part belongs to the controller
        if (!GameManager.isVRMode && GameManager.playerType != CrewRole.CAMERA_OBSERVER)
            startButtonObject.GetComponent<Button>().onClick.AddListener(FlyClicked);

        flyButtonToggle = startButtonObject.GetComponent<ToggleButton>();

        // Adds a ToggleButton when the start button object has none, so flyButtonToggle is set
        // after Awake.
        if (flyButtonToggle == null)
        {
            flyButtonToggle = startButtonObject.AddComponent<ToggleButton>();
        }

        flyButtonToggle.LoadSprites("autofly_start_button", "autofly_stop_button", "autofly_start_gp", "autofly_stop_gp");
        flyButtonToggle.LoadDisabledSprite("autofly_start_disabled.png",true);

        // this part belongs to the controller
        if (!GameManager.isVRMode && GameManager.playerType != CrewRole.CAMERA_OBSERVER)
            listButtonObject.GetComponent<Button>().onClick.AddListener(OnGroupListClicked);

        AutoFlight.OnStepUpdate += UpdateStep;
    }

    private void OnDestroy()
    {
        AutoFlight.OnStepUpdate -= UpdateStep;
    }

    public void FlyClicked()
    {
        OnFlyButtonClicked.Invoke();
        SoundManager.instance.PlayButtonClick();
    }

    public void OnGroupListClicked()
    {
        OnGroupListButtonClicked.Invoke();
        SoundManager.instance.PlayButtonClick();
    }

    public void UpdateStep(JSONObject steps, int stepId)
    {
        Debug.Log("UpdateStep"+stepId.ToString());
        // -1 means auto flight is off: all three labels are cleared and both arrows hidden.
        if (stepId == -1)
        {
            currentStepText.text = "";
            nextStepText.text = "";
            nextStepArrow.SetActive(false);

            nextStepText2.text = "";
            nextStepArrow2.SetActive(false);
            return;
        }

        currentStepText.text = FormatStep(steps, stepId);

        // set current step active and next
        int nextStepPos = stepId + 1;

        // Example: with 5 steps and stepId 3, position 4 fills the next label. Position 5 is not
        // less than 5, so the second label is cleared.
        if (nextStepPos < steps.Count)
        {
            int subAuto = (int)steps[nextStepPos]["sub_isauto"].i;
            nextStepText.text = FormatStep(steps, nextStepPos);
            // The arrow shows only when that step's "sub_isauto" is 1.
            nextStepArrow.SetActive(subAuto == 1);
        }
        else
        {
            // scaning complete or page 2 selection
            nextStepText.text = "";
            nextStepArrow.SetActive(false);
        }

        int nextStepPos2 = stepId + 2;

        if (nextStepPos2 < steps.Count)
        {
            int subAuto = (int)steps[nextStepPos2]["sub_isauto"].i;
            nextStepText2.text = FormatStep(steps, nextStepPos2);
            nextStepArrow2.SetActive(subAuto == 1);
        }
        else
        {
            // scaning complete or page 2 selection
            nextStepText2.text = "";
            nextStepArrow2.SetActive(false);
        }

    }

    /// <summary>
    /// Returns the step's "sub_key" followed by a value text picked by key. Example: if GetUnit
    /// gave "m" and "sub_value" were 10, the result would be the key followed by "10m". Position
    /// and rotate-point keys return the key alone.
    /// </summary>
    public string FormatStep(JSONObject steps, int stepId)
    {
        int index;
        string txt = "";

        string key = steps[stepId]["sub_key"].str;
        string unit = ScanSteps.GetUnit(key);

        if (key == "CATEGORY")
        {
            Debug.Log("step Category ");
            // Finds the category name whose "id" string equals the value as text. Missing category
            // data or no match leaves the text empty.
            if (ExtraSettings.categoryData != null)
            {
                index = (int)steps[stepId]["sub_value"].i;
                string catId = index.ToString() ?? "";

                for (int i = 0; i < ExtraSettings.categoryData["info"].Count; i++)
                {
                    if (catId == ExtraSettings.categoryData["info"][i]["id"].str)
                    {
                        txt = ExtraSettings.categoryData["info"][i]["catName"].str;
                        break;
                    }
                }
            }
        }
        else if (key == "CAMERA_EXPOSURE")
        {
            index = (int)steps[stepId]["sub_value"].i;
            // A value past the end of the option array leaves the text empty.
            if (index < ScanSettings.cameraExposure.Length)
            {
                txt = ScanSettings.cameraExposure[index];
            }
        }
        else if (key == "CAMERA_SCAN_DIRECTION")
        {
            Debug.Log("step camera diretion ");

            index = (int)steps[stepId]["sub_value"].i;
            if (index < ScanSettings.cameraDirection.Length)
            {
                txt = ScanSettings.cameraDirection[index];
            }
        }
        else if (key == "POSITION" || key == "WAYPOINT" || key=="ROTATE_POINT"|| key=="ROTATE_TO_REF_POINT")
        {
            // no value don't show on UI
        }
        else
        {
            // A key with a unit shows the value as an integer plus unit; otherwise a hidden key
            // shows nothing, and any other key shows the value's raw JSON text.
            if (unit != "")
            {
                index = (int)steps[stepId]["sub_value"].i;
                txt = index.ToString() + unit;
            }
            // forward/back/gimble tilt/ if yaw entered use entered value
            else if (ScanSteps.ShouldHideSubValueOnMenu(key))
            {
                txt = "";
            }
            else
            {
                txt = steps[stepId]["sub_value"].ToString();
            }

        }

        return key + txt;
    }
}
