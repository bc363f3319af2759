using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Routes button presses to the server and incoming notifications to the registered button with
/// that ID.
/// </summary>
public class ButtonManager : MonoBehaviour
{
    public static ButtonManager instance;

    /// <summary>
    /// Ids of buttons registered from code rather than set on the object.
    /// </summary>
    public enum ButtonId
    {
        OnToggleMap
    }

    /// <summary>
    /// Option values sent with the map toggle's press: 1 when the toggle is on and 0 when off,
    /// like the other toggles.
    /// </summary>
    public enum ButtonParamter
    {
        MapOnSatelite = 0,
        MapOnTerrain = 1
    }

    Dictionary<int, IRemoteButton> buttons;

    void Awake()
    {
        instance = this;
        buttons = new Dictionary<int, IRemoteButton>();
        // DontDestroyOnLoad keeps the registry across scenes; a second instance replaces the
        // static reference.
        DontDestroyOnLoad(this);
    }

    public void RegisterButton(int buttonID, IRemoteButton myButton)
    {
        Debug.Log("registering button"+ buttonID);
        if (buttons.ContainsKey(buttonID))
        {
            Debug.Log("error registering button" + buttonID +" "+ Environment.StackTrace);
            // A duplicate ID is logged with a stack trace, and the newer button replaces the older
            // one.
            buttons[buttonID] = myButton;
            return;
        }
        buttons.Add(buttonID, myButton);
    }

    public void RemoveButton(int buttonID)
    {
        if (buttons.ContainsKey(buttonID))
        {
            buttons.Remove(buttonID);
        }
    }

    public void SendButtonClicked(int buttonID, int value)
    {
        SmartfoxManager.instance.triggerButton(buttonID, value);
    }

    public void OnButtonNotify(int buttonID, int value)
    {
        Debug.Log("button recevied " + buttonID+"  "+value);
        IRemoteButton myButton;
        // An unknown ID leaves myButton null, so the notification is only logged.
        buttons.TryGetValue(buttonID, out myButton);
        if (myButton != null)
        {
            myButton.OnRemoteClick(value);
        }
        else
        {
            Debug.Log("button not found ");
        }
    }




}
