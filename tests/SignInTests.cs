using System;
using System.IO;
using System.Linq;
using Sfs2X;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

/// <summary>Sign in with a session code against the REST backend and game server stand-ins (jobs A4, B1).</summary>
public class SignInTests : StartTest
{
    readonly BackendServer backend;

    public SignInTests()
    {
        var data = Path.Combine(dataPath, "backend");
        Directory.CreateDirectory(data);
        foreach (var f in Directory.GetFiles(BackendServer.DefaultDataFolder())) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        backend = BackendServer.Start(0, data);
        GameServer.Reset();
        // The private-server choice, as the settings popup saves it, and the terms already accepted.
        PlayerPrefs.SetInt("prs_selected", 1);
        PlayerPrefs.SetString("serverip", "127.0.0.1:" + backend.Port);
        PlayerPrefs.SetInt("pv", 1);
        PlayerPrefs.Save();
    }

    public override void Dispose() { backend.Dispose(); base.Dispose(); }

    void ReachCodeEntry()
    {
        Launch();
        RunUntilScene("Loading2d");
        Engine.Frames(2);
        Find<Button>("Close").Click();
        RunUntilScene("MenuPC");
        Assert.True(Engine.RunUntil(() => Find<GameObject>("ResourceCanvas")?.activeSelf == true), string.Join("\n", Debug.Lines.TakeLast(40)));
        Find<Button>("Done").Click();
        Find<Button>("EnterCodeButton").Click();
    }

    void Submit(string code, string password)
    {
        Find<TMP_InputField>("Passcode").text = code;
        Find<TMP_InputField>("Password").text = password;
        Engine.Frame();
        Find<Button>("Next").Click();
    }

    [Fact]
    public void AGoodSessionCodeJoinsTheRoomAndGoesOnToTheNextScene()
    {
        ReachCodeEntry();
        Submit("123456", "pw");
        Assert.True(Engine.RunUntil(() => SmartfoxManager.instance != null && SmartfoxManager.instance.myRoom != null), string.Join("\n", Debug.Lines.SkipWhile(l => !l.StartsWith("}")).Take(60)));
        Assert.True(Engine.RunUntil(() => Scene != "MenuPC", 3000), string.Join("\n", Debug.Lines.SkipWhile(l => !l.StartsWith("passcodeapi")).Skip(2).Take(60)));
    }
}
