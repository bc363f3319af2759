using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Mic is on only while pressed; leaving the button counts as release so the mic cannot stay on.
/// </summary>
public class PushToTalkButton : MonoBehaviour
{
    [SerializeField] private GameObject disableObject;

    [SerializeField] private Sprite micOnSprite;

    [SerializeField] private Sprite micOffSprite;

    private Image buttonImage;
    // Start is called before the first frame update
    void Start()
    {
        buttonImage = GetComponent<Image>();
        EventTrigger trigger = gameObject.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }

        // Subscribed before UpdateMicState runs, since that reads buttonImage set above.
        UIMic.OnClickUpdateMicState += UpdateMicState;

        trigger.triggers.Add(EventTriggerHelper.CreateTrigger(EventTriggerType.PointerDown, OnPushToTalkButtonDown));
        trigger.triggers.Add(EventTriggerHelper.CreateTrigger(EventTriggerType.PointerUp, OnPushToTalkButtonUp));
        trigger.triggers.Add(EventTriggerHelper.CreateTrigger(EventTriggerType.PointerExit, OnPushToTalkButtonUp));
        UpdateMicState();
    }

    private void OnDestroy()
    {
        UIMic.OnClickUpdateMicState -= UpdateMicState;
    }

    private void UpdateMicState()
    {
        if (DroneSettings.isCockpitVoiceEnabled)
        {
            disableObject.SetActive(false);
        }
        else
        {
            disableObject.SetActive(true);
        }

        buttonImage.sprite = DroneSettings.micEnable ? micOnSprite : micOffSprite;
        GetComponent<Button>().interactable = DroneSettings.isCockpitVoiceEnabled;
    }

    public void OnPushToTalkButtonDown()
    {
        // Press is ignored while crew voice is off.
        if(DroneSettings.isCockpitVoiceEnabled)
        {
            DroneSettings.micEnable = true;
            buttonImage.sprite = micOnSprite;
        }
    }

    /// <summary>
    /// Always clears the mic, even when voice is off.
    /// </summary>
    public void OnPushToTalkButtonUp()
    {
        DroneSettings.micEnable = false;
        buttonImage.sprite = micOffSprite;
    }
}
