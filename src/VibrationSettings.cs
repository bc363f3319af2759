/*
 * Holds the vibration strength in the static vibrationStrenth, edited through a slider and shared
 * through "vibration_setting" public messages. A value is stored and broadcast only when a slider
 * change follows a pointer-down or submit. Changes made in code, such as from an incoming message,
 * are therefore not sent back out.
 */
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VibrationSettings : MonoBehaviour
{
    public GameObject sliderObject;

    public static float vibrationStrenth = 1f;
    private bool isMouseDown = false;
    private Slider mSlider;



    void Start()
    {
        EventTrigger trigger = sliderObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, () => OnClicked()));
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.Submit, () => OnClicked()));


        mSlider = sliderObject.GetComponent<Slider>();
        mSlider.value = vibrationStrenth;
        vibrateValueChange(vibrationStrenth);
        mSlider.onValueChanged.AddListener(delegate { VibrateValueChangeOnDrop(mSlider.value); });

        Network.MessageDispatcher.Instance.AddMessageListener("vibration_setting", OnVibrateSettingsUpdate);

    }

    void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("vibration_setting", OnVibrateSettingsUpdate);
    }

    public void OnClicked()
    {
        isMouseDown = true;
    }


    public void VibrateValueChangeOnDrop(float val)
    {
        // The flag is cleared on the first change after a press, so later changes in the same drag
        // are neither stored nor sent.
        if (isMouseDown)
        {
            isMouseDown = false;

            vibrateValueChange(val);
            SFSObject sfso = new SFSObject();
            sfso.PutFloat("val", val);
            Network.MessageDispatcher.Instance.SendPublicMessageWithData("vibration_setting", sfso);
        }

    }





    void vibrateValueChange(float val)
    {
        vibrationStrenth = val;

    }

    void OnVibrateSettingsUpdate(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        float value = data.GetFloat("val");
        vibrateValueChange(value);
        // Setting the slider fires onValueChanged, but isMouseDown is false here, so nothing is
        // rebroadcast.
        mSlider.value = value;
    }
}
