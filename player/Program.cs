using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: registers the scene set-ups, loads the first scene and runs frames until the program quits
/// (or, with --seconds N, for N seconds of game time).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = float.MaxValue;
        int i = Array.IndexOf(args, "--seconds");
        if (i >= 0 && i + 1 < args.Length) seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
        Scenes.Register();
        SceneManager.LoadNow(Scenes.First);
        while (!Engine.QuitRequested && Time.time < seconds) Engine.Frame();
        return 0;
    }
}
