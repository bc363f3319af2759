/*
 * Handlers for UI toggles that show or hide parts of the scene by calling SetActive on static
 * GameObject references. The references are static so that other components can assign them at
 * startup, as UIRightPanel does for rightPanel. A toggle whose reference was never assigned throws
 * when it is used. OnToggleAR works differently and reaches the virtual origin through
 * CockpitLoader.instance.
 */
using UnityEngine;

public class PerformenceTest : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance, so the last assignment wins.
    /// </summary>
    public static GameObject screenFlat;
    public static GameObject leftPanel;
    public static GameObject rightPanel;
    public static GameObject buttonsLeft;
    public static GameObject cockpit;
    public static GameObject cockpitSeat;
    public static GameObject map;
    public static GameObject avatarsBase;
    public static GameObject dissonace;
    public static GameObject effectManger;
    public static GameObject twitchPanel;


    public void OnToggleScreen(bool enable)
    {
        screenFlat.SetActive(enable);
    }
    public void OnToggleLeftPanel(bool enable)
    {
        leftPanel.SetActive(enable);
    }
    public void OnToggleRightPanel(bool enable)
    {
        rightPanel.SetActive(enable);
    }
    public void OnToggleButtonsLeft(bool enable)
    {
        buttonsLeft.SetActive(enable);
    }
    public void OnToggleCockpit(bool enable)
    {
        cockpit.SetActive(enable);
    }
    public void OnToggleCockpitSeat(bool enable)
    {
        cockpitSeat.SetActive(enable);
    }
    public void OnToggleMap(bool enable)
    {
        map.SetActive(enable);
    }
    public void OnToggleAvatars(bool enable)
    {
        avatarsBase.SetActive(enable);
    }
    public void OnToggleVoice(bool enable)
    {
        dissonace.SetActive(enable);
    }
    public void OnToggleEmojis(bool enable)
    {
        effectManger.SetActive(enable);
    }
    public void OnToggleTwitch(bool enable)
    {
        twitchPanel.SetActive(enable);
    }
    public void OnToggleAR(bool enable)
    {
        CockpitLoader.instance.virtualOrigin.SetActive(enable);
    }
}
