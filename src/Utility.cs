using UnityEngine;

/// <summary>
/// Checks of the device the client runs on. The input tuning values InputCotrol also reads
/// (dead zone, wobble correction) are settings and live in GameManager.
/// </summary>
public static class Utility
{
    public static bool IsiOS()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    /// <summary>
    /// True on an AR headset (XRType.AR), where the cockpit is a hologram over the real view and
    /// has no cockpit seat model with stick glows.
    /// </summary>
    public static bool isHolographic()
    {
        return XRManager.xrType == XRType.AR;
    }
}
