/*
 * Gives a UI button on/off and pressed looks, using sprites loaded asynchronously through
 * Addressables. UpdateLook picks the sprite from isOn and isPressed, but only while the button is
 * interactable; otherwise SetInteractable puts in the disabled sprite. PressButton shows the on
 * state for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class ToggleButton : MonoBehaviour
{
    bool isPressed;
    Image image;
    bool isOn;
    Button button;

    Sprite onSprite;
    Sprite offSprite;
    Sprite onPressedSprite;
    Sprite offPressedSprite;
    Sprite disabledSprite;

    public bool IsOn
    {
        get { return isOn; }
        set { isOn = value; UpdateLook(); }
    }
    void Awake()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        // Selection rather than pointer down drives the pressed look, so focus from keyboard or
        // controller also shows it; deselection and pointer exit both release it.
        EventTrigger evenTrigger = gameObject.AddComponent<EventTrigger>();
        evenTrigger.triggers.Add(TriggerEventGenerator(EventTriggerType.Select, OnPointerDown));
        evenTrigger.triggers.Add(TriggerEventGenerator(EventTriggerType.Deselect, OnPointerUp));
        evenTrigger.triggers.Add(TriggerEventGenerator(EventTriggerType.PointerExit, OnPointerUp));
    }

    public void LoadSprites(string offSpriteKey, string onSpriteKey, string offPressedSpriteKey, string onPressedSpriteKey)
    {
        // The four loads can complete in any order, and only the on and off handlers refresh the
        // look, so the pressed sprites appear at the next press or release.
        Addressables.LoadAssetAsync<Sprite>(onSpriteKey).Completed += LoadOn;
        Addressables.LoadAssetAsync<Sprite>(offSpriteKey).Completed += LoadOff;
        Addressables.LoadAssetAsync<Sprite>(onPressedSpriteKey).Completed += LoadOnP;
        Addressables.LoadAssetAsync<Sprite>(offPressedSpriteKey).Completed += LoadOffP;
    }

    public void LoadDisabledSprite(string disabledSpriteKey, bool _isOn)
    {
        // The caller's state is held until the sprite arrives, then applied through
        // SetInteractable.
        Addressables.LoadAssetAsync<Sprite>(disabledSpriteKey).Completed += (x) =>
        {
            disabledSprite = x.Result;
            SetInteractable(_isOn);
        };
    }

    public void SetInteractable(bool _isOn)
    {
        // Components are looked up again if missing, so this works when called before Awake has
        // run.
        if (image == null)
            image = GetComponent<Image>();
        if (button == null)
            button = GetComponent<Button>();
        button.interactable = _isOn;
        if (_isOn)
        {
            UpdateLook();
        }
        else
        {
            image.sprite = disabledSprite;
        }
    }

    EventTrigger.Entry TriggerEventGenerator(EventTriggerType type, UnityAction callback)
    {
        // Wraps a parameterless callback in an EventTrigger entry and discards the event data.
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(new UnityAction<BaseEventData>(delegate { callback(); }));
        return entry;
    }

    void OnPointerDown()
    {
        isPressed = true;
        UpdateLook();
    }

    void OnPointerUp()
    {
        isPressed = false;
        UpdateLook();
    }

    void UpdateLook()
    {
        // While not interactable the sprite is left alone, so the disabled sprite set by
        // SetInteractable stays.
        if (button.interactable)
        {
            if (isPressed)
                image.sprite = isOn ? onPressedSprite : offPressedSprite;
            else
                image.sprite = isOn ? onSprite : offSprite;
        }
    }

    public void PressButton()
    {
        StartCoroutine(PressButtonCoroutine());
    }

    IEnumerator PressButtonCoroutine()
    {
        // Setting IsOn goes through UpdateLook, so the on sprite shows for one second; a second
        // call starts another coroutine, and the earlier one still turns it off at its own time.
        IsOn = true;
        yield return new WaitForSeconds(1.0f);
        IsOn = false;
    }



    #region ADDRESSABLES
    private void LoadOn (AsyncOperationHandle<Sprite> obj)
    {
        onSprite = obj.Result;
        UpdateLook();
    }

    private void LoadOff(AsyncOperationHandle<Sprite> obj)
    {
        offSprite = obj.Result;
        UpdateLook();
    }

    private void LoadOnP(AsyncOperationHandle<Sprite> obj)
    {
        onPressedSprite = obj.Result;
    }

    private void LoadOffP(AsyncOperationHandle<Sprite> obj)
    {
        offPressedSprite = obj.Result;
    }
    #endregion
}
