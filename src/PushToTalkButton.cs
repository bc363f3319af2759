/*
 * Push-to-talk button: holding it sets GameManager.pushToTalkFlag, and releasing or sliding off
 * clears it. The button's look and interactivity follow the shared cockpit voice permission
 * whenever UIMic raises its mic-state event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
        // Reuses an EventTrigger already on the object, and adds one only if none is attached.
        EventTrigger trigger = gameObject.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }

        UIMic.OnClickUpdateMicState += UpdateMicState;

        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, OnPushToTalkButtonDown));
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerUp, OnPushToTalkButtonUp));
        // Pointer exit counts as a release, so dragging off the button stops talking.
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerExit, OnPushToTalkButtonUp));
        // Applies the current state immediately instead of waiting for the first event.
        UpdateMicState();
    }

    private void OnDestroy()
    {
        UIMic.OnClickUpdateMicState -= UpdateMicState;
    }

    private void UpdateMicState()
    {
        if (GameManager.isCockpitVoiceEnabled)
        {
            disableObject.SetActive(false);
        }
        else
        {
            disableObject.SetActive(true);
        }

        buttonImage.sprite = GameManager.pushToTalkFlag ? micOnSprite : micOffSprite;
        GetComponent<Button>().interactable = GameManager.isCockpitVoiceEnabled;
    }

    public void OnPushToTalkButtonDown()
    {
        // Pressing does nothing while cockpit voice is off.
        if(GameManager.isCockpitVoiceEnabled)
        {
            GameManager.pushToTalkFlag = true;
            buttonImage.sprite = micOnSprite;
        }
    }

    public void OnPushToTalkButtonUp()
    {
        GameManager.pushToTalkFlag = false;
        buttonImage.sprite = micOffSprite;
    }
}
