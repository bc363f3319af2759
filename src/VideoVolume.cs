/*
 * Controls the WebRTC player volume from a slider and shares it through "video_volume" public
 * messages. Every slider change applies the volume locally and stores it in the static volumeval,
 * which outlives each instance. The broadcast happens only on pointer-up and carries the latest
 * stored value.
 */
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VideoVolume : MonoBehaviour
{
    public GameObject sliderObject;

    private static float volumeval = 1f;
    private bool isMouseDown = false;
    private Slider mSlider;

    void Start()
    {
        EventTrigger trigger = sliderObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, () => OnClicked()));
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.Submit, () => OnClicked()));
        // Sending on release rather than on each change means a whole drag produces one message.
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerUp, () => VolumeValueChangeMaster()));

        mSlider = sliderObject.GetComponent<Slider>();
        mSlider.value = volumeval;
        VolumeValueChange(volumeval);
        mSlider.onValueChanged.AddListener(delegate { VolumeValueChangeOnDrop(mSlider.value); });

        Network.MessageDispatcher.Instance.AddMessageListener("video_volume", OnVolumeSettingsUpdated);
    }

    void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("video_volume", OnVolumeSettingsUpdated);
    }

    public void OnClicked()
    {
        isMouseDown = true;
    }

    public void VolumeValueChangeOnDrop(float val)
    {
        isMouseDown = false;
        VolumeValueChange(val);
    }

    public void VolumeValueChangeMaster()
    {
        SFSObject sfso = new SFSObject();
        sfso.PutFloat("val", volumeval);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("video_volume", sfso);
    }

    public void VolumeValueChange(float val)
    {
        volumeval = val;
        // With no player yet, the value is only kept in volumeval, which the next Start passes to
        // the player again.
        if (CockpitLoader.webRTCPlayer != null)
            CockpitLoader.webRTCPlayer.SetVolume(val);
        else
            Debug.Log("video player not created yet");
    }

    public void VolumeValueChangeInternal(float val)
    {
        mSlider.value = val;


    }


    void OnVolumeSettingsUpdated(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        float value = data.GetFloat("val");
        VolumeValueChange(value);
        // The volume is already applied above; setting the slider triggers VolumeValueChange a
        // second time but sends nothing, since sending waits for a pointer-up.
        mSlider.value = value;
    }

}
