using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: registers the scene set-ups, loads the first scene and runs frames until the program quits
/// (or, with --seconds N, for N seconds of game time).
/// --backend starts the REST backend stand-in on this machine and saves it as the private server, as the
/// settings popup does, then closes the popup when it shows; --agree accepts the terms when they show.
/// --xr NAME (one of the XRType names) is the device's kind of display, set before the first scene.
/// MainMenu itself reads --passcode CODE PASSWORD and --mute.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = float.MaxValue;
        int i = Array.IndexOf(args, "--seconds");
        if (i >= 0 && i + 1 < args.Length) seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
        bool agree = Array.IndexOf(args, "--agree") >= 0;
        BackendServer backend = null;
        if (Array.IndexOf(args, "--backend") >= 0)
        {
            backend = BackendServer.Start(0, BackendServer.DefaultDataFolder());
            PlayerPrefs.SetInt("prs_selected", 1);
            PlayerPrefs.SetString("serverip", "127.0.0.1:" + backend.Port);
            PlayerPrefs.Save();
        }
        int xr = Array.IndexOf(args, "--xr");
        if (xr >= 0 && xr + 1 < args.Length) XRManager.xrType = Enum.Parse<XRType>(args[xr + 1]);
        Scenes.Register();
        SceneManager.LoadNow(Scenes.First);
        while (!Engine.QuitRequested && Time.time < seconds)
        {
            Engine.Frame();
            if (SceneManager.GetActiveScene().name != "Loading2d") continue;
            if (agree) Press("AgreeAndContinue");
            if (backend != null) Press("Close");
        }
        backend?.Dispose();
        return 0;
    }

    /// <summary>Clicks the named button once it shows, as a person would.</summary>
    static void Press(string name)
    {
        var button = SceneBuilder.Find<Button>(name);
        if (button != null && button.isActiveAndEnabled) SceneBuilder.Click(button);
    }
}
