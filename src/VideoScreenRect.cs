/*
 * Holds a static instance and tracks screen presses through an EventTrigger added in Awake. It
 * reshapes the panel to the aspect ratio of the WebRTC player's video, once in Awake and again
 * whenever the player reports a size change. The scale captured in Awake is the base for every
 * later resize.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VideoScreenRect : MonoBehaviour
{
    public static VideoScreenRect Instance;

    public bool isVideoScreenHit;

    public RectTransform panel;
    public RectTransform videoScreen;
    public RectTransform debugposition;

    private Vector3 panelScale;

    public float fRatio = 0.57f;

    private void Awake()
    {
        Instance = this;
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, OnScreenPointerDown));
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerUp, OnScreenPointerUp));

        // Without a player, no subscription is made and the panel keeps its scale and the default
        // ratio.
        if (CockpitLoader.webRTCPlayer != null)
        {
            fRatio = CockpitLoader.webRTCPlayer.fRatio;
            // Captured before the first reshape, so later resizes start from the original scale
            // rather than a modified one.
            panelScale = panel.localScale;

            // Unsubscribed in OnDestroy.
            CockpitLoader.webRTCPlayer.OnScreenSizeChange += ChangeFromPlayer;
            // Above 0.57 the height is kept and the width becomes height / ratio; otherwise the
            // width is kept and the height becomes width * ratio. For example, a ratio of 0.75
            // with scale (1, 1, 1) gives (1.333, 1, 1).
            if (fRatio > 0.57f)
            {
                panel.localScale = new Vector3(panel.localScale.y / fRatio, panel.localScale.y, panel.localScale.z);
            }
            else
            {
                panel.localScale = new Vector3(panel.localScale.x, panel.localScale.x * fRatio, panel.localScale.z);
            }
        }
    }

    void OnDestroy()
    {
        if (CockpitLoader.webRTCPlayer != null)
        {
            CockpitLoader.webRTCPlayer.OnScreenSizeChange -= ChangeFromPlayer;
        }
    }

    void ChangeFromPlayer()
    {
        float f1 = CockpitLoader.webRTCPlayer.fRatio;
        // This uses the same threshold and formulas as Awake, but applies them to panelScale, so
        // repeated size changes do not build on each other.
        if (f1 > 0.57f)
        {
            panel.localScale = new Vector3(panelScale.y / f1, panelScale.y, panelScale.z);
        }
        else
        {
            panel.localScale = new Vector3(panelScale.x, panelScale.x * f1, panelScale.z);
        }
    }

    public void OnScreenPointerDown()
    {
        isVideoScreenHit = true;
    }

    public void OnScreenPointerUp()
    {
        isVideoScreenHit = false;
    }

    public void ChangeDebugPosition(Vector2 position)
    {
        debugposition.anchoredPosition = position;
    }
}
