/*
 * Wraps a Unity Dropdown on the same object and raises OnCurrentDropDownValueChanged only for
 * value changes that follow a pointer press or submit on it, so changes made from code through
 * Value or SetValue stay silent. Awake adds the value listener and an EventTrigger whose click
 * flag is consumed by the next value change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoundaryDropDown : MonoBehaviour
{
    Dropdown dropdown;
    bool isClicking;

    public event Action OnCurrentDropDownValueChanged = delegate { };


    /// <summary>
    /// Value and SetValue look the Dropdown up lazily, so they work even when called before Awake
    /// has run.
    /// </summary>
    public int Value
    {
        get
        {
            if (dropdown == null)
            {
                dropdown = GetComponent<Dropdown>();
            }
            return dropdown.value;
        }
        set
        {
            if (dropdown == null)
            {
                dropdown = GetComponent<Dropdown>();
            }
            dropdown.value = value;
        }
    }

    void Awake()
    {
        dropdown = GetComponent<Dropdown>();
        dropdown.onValueChanged.AddListener(OnValueChanged);

        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, OnClicked));
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.Submit, OnClicked));
    }

    public void OnClicked()
    {
        isClicking = true;
    }
    /// <summary>
    /// A click that reselects the current option produces no change, so the flag stays set and the
    /// next change from any source raises the event.
    /// </summary>
    public void OnValueChanged(int value)
    {
        if (isClicking == true)
        {
            isClicking = false;

            OnCurrentDropDownValueChanged();
        }
    }


    public void SetValue(int value)
    {
        if (dropdown == null)
        {
            dropdown = GetComponent<Dropdown>();
        }
        dropdown.value = value;
    }
    /// <summary>
    /// Clears and then adds, so the options shown are exactly the given strings in order.
    /// </summary>
    public void SetSourcesList(List<string> list)
    {
        if (dropdown == null)
        {
            dropdown = GetComponent<Dropdown>();
        }
        dropdown.ClearOptions();
        dropdown.AddOptions(list);
    }


}
