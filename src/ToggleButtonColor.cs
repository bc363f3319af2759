/*
 * Styles a UI button and its icon mainly by tinting. UpdateLook picks the background sprite,
 * background color and icon color from whether the button is interactable, pressed and on. Awake
 * caches the Image and Button and, unless GameManager.remoteMode is set, adds triggers that treat
 * selection as pressed and deselection or pointer exit as released. PressButton shows the on state
 * for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class ToggleButtonColor : MonoBehaviour
{
    /// <summary>
    /// These defaults apply unless set in the inspector; bgOnColor starts equal to normalColor, so
    /// the on and off backgrounds look the same until one is changed.
    /// </summary>
    [SerializeField] Color normalColor = new Color32(0, 67, 101, 255);
    [SerializeField] Color selectedColor = new Color32(237, 186, 45, 255);
    [SerializeField] Color disabledColor = new Color32(26, 129, 172, 255);
    [SerializeField] Color bgOnColor = new Color32(0, 67, 101, 255);

    [SerializeField] Color iconOnColor = Color.white;
    [SerializeField] Color iconNormalColor = new Color32(24, 202, 240, 255);
    [SerializeField] Color iconSelectedColor = new Color32(254, 207, 80, 255);
    [SerializeField] Color icondisabledColor = new Color32(15, 107, 145, 255);

    [SerializeField] Image iconImage;

    bool isPressed;
    Image image;
    bool isOn;
    Button button;

    [SerializeField] Sprite normalSprite;
    [SerializeField] Sprite selectedSprite;

    public bool IsOn
    {
        get { return isOn; }
        set { isOn = value; UpdateLook(); }
    }
    void Awake()
    {
        Load();
        // On the GameManager.remoteMode path no focus triggers are added, so the pressed look never
        // appears.
        if (GameManager.remoteMode)
            return;

        EventTrigger evenTrigger = gameObject.AddComponent<EventTrigger>();
        evenTrigger.triggers.Add(TriggerEventGenerator(EventTriggerType.Select, OnPointerDown));
        evenTrigger.triggers.Add(TriggerEventGenerator(EventTriggerType.Deselect, OnPointerUp));
        evenTrigger.triggers.Add(TriggerEventGenerator(EventTriggerType.PointerExit, OnPointerUp));
    }

    /// <summary>
    /// Called from each entry point so that SetInteractable or IsOn work even when used before
    /// Awake.
    /// </summary>
    void Load()
    {
        if (image == null)
            image = GetComponent<Image>();
        if (button == null)
            button = GetComponent<Button>();
    }
   

    public void SetInteractable(bool _isOn)
    {
        Load();
        // The disabled look comes from UpdateLook itself, so no separate disabled sprite has to be
        // loaded.
        button.interactable = _isOn;
        UpdateLook();
    }

    EventTrigger.Entry TriggerEventGenerator(EventTriggerType type, UnityAction callback)
    {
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
        Load();
        if (button.interactable)
        {
            // When pressed, the background is the same for on and off; only the icon color tells
            // them apart, white when on by default.
            if (isPressed)
            {
                image.sprite = selectedSprite;
                image.color = selectedColor;
                iconImage.color = isOn ? iconOnColor : iconSelectedColor;
            }
            else
            {
                image.sprite = normalSprite;
                image.color = isOn ? bgOnColor : normalColor;
                iconImage.color = isOn ? iconOnColor : iconNormalColor;
            }
        }
        else
        {
            // The disabled look ignores isOn and isPressed.
            image.sprite = normalSprite;
            image.color = disabledColor;
            iconImage.color = icondisabledColor;
        }
    }

    public void PressButton()
    {
        StartCoroutine(PressButtonCoroutine());
    }

    IEnumerator PressButtonCoroutine()
    {
        // Setting IsOn refreshes the look at once, and the look reverts after one second.
        IsOn = true;
        yield return new WaitForSeconds(1.0f);
        IsOn = false;
    }
}
