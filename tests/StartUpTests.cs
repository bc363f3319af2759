/*
 * Tests the app's start sequence: the splash hands on to Loading2d, the terms window shows on
 * first start and blocks until answered, acceptance is kept in PlayerPrefs under "pv", and the
 * server settings popup stores or keeps a private server choice. Each test advances time with
 * Engine.Seconds, Frames or RunUntilScene, then checks the active scene, object states and saved
 * prefs; Restart checks what a later start does with the stored prefs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

/// <summary>Start the app and accept the terms; use a private server (jobs A1, A2).</summary>
public class StartUpTests : StartTest
{
    [Fact]
    public void SplashHandsOnToLoadingAfterOneSecond()
    {
        Launch();
        // Waiting 0.9 s and then 0.2 s brackets the one-second hand-off: the first scene is still
        // shown at 0.9 s and Loading2d is active by 1.1 s.
        Engine.Seconds(0.9f);
        Assert.Equal(Scenes.First, Scene);
        Engine.Seconds(0.2f);
        Assert.Equal("Loading2d", Scene);
    }

    [Fact]
    public void FirstStartShowsTheTermsUntilAcceptedAndTheNextStartSkipsThem()
    {
        Launch();
        RunUntilScene("Loading2d");
        var window = Find<GameObject>("TC_PrivacypolicyWindow");
        Assert.False(window.activeSelf);
        // The window is active 2.1 s into Loading2d with the logo hidden; the extra 3 s show the
        // unanswered terms keep the start in Loading2d.
        Engine.Seconds(2.1f);
        Assert.True(window.activeSelf);
        Assert.False(Find<GameObject>("Logo").activeSelf);
        Engine.Seconds(3f);
        Assert.Equal("Loading2d", Scene);

        Find<Button>("AgreeAndContinue").Click();
        Assert.False(window.activeSelf);
        // Accepting stores pv as 1, and the restart below relies on that to skip the window.
        Assert.Equal(1, PlayerPrefs.GetInt("pv"));
        RunUntilScene("LoadingScene");

        Restart();
        RunUntilScene("Loading2d");
        float start = Time.time;
        // With pv set, the window is still off at 1.9 s and LoadingScene follows between 2 and 2.2
        // s after Loading2d.
        Engine.Seconds(1.9f);
        Assert.False(Find<GameObject>("TC_PrivacypolicyWindow").activeSelf);
        RunUntilScene("LoadingScene");
        Assert.InRange(Time.time - start, 2f, 2.2f);
    }

    [Fact]
    public void NotAgreeingQuits()
    {
        Launch();
        RunUntilScene("Loading2d");
        Engine.Seconds(2.1f);
        Find<Button>("NotAgreeAndExit").Click();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void LoadingScreenGoesOnToThePcMenu()
    {
        // Setting pv before Launch skips the terms, so loading runs through; the result is read
        // from the debug log, which may name MenuPC in either form.
        PlayerPrefs.SetInt("pv", 1);
        Launch();
        Assert.True(Engine.RunUntil(() => Debug.Lines.Any(l => l.Contains("'MenuPC'") || l.Contains("Scene loaded: MenuPC"))));
    }

    [Fact]
    public void TheStartsXrOptionLeadsToTheArMenu()
    {
        // The options reach the assembly's entry point as command-line arguments instead of going
        // through Launch, and the run is expected to end in MenuAR.
        typeof(Scenes).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--agree", "--xr", "AR", "--seconds", "5" } });
        Assert.Equal("MenuAR", Scene);
    }
}

/// <summary>Use a private server (job A2): the settings popup opens with the I key and keeps the choice.</summary>
public class ServerSettingsTests : StartTest
{
    [Fact]
    public void SaveStoresThePrivateServerAndTheNextStartOpensThePopupWithIt()
    {
        Launch();
        RunUntilScene("Loading2d");
        var settings = Find<ServerSettingsPopup>();
        var popup = (GameObject)settings.Get("popupObject");
        popup.SetActive(true);
        ((TMPro.TMP_InputField)settings.Get("inputField")).text = "127.0.0.1:8085";
        ((Toggle)settings.Get("privateToggle")).isOn = true;
        Find<Button>("Save").Click();
        Engine.Seconds(0.4f);

        Assert.False(popup.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("prs_selected"));
        Assert.Equal("127.0.0.1:8085", PlayerPrefs.GetString("serverip"));

        // pv is set so the restart skips the terms and only the popup holds the start.
        PlayerPrefs.SetInt("pv", 1);
        PlayerPrefs.Save();
        Restart();
        RunUntilScene("Loading2d");
        // Two frames pass so the popup has loaded the saved choice into its static fields before
        // they are checked.
        Engine.Frames(2);
        settings = Find<ServerSettingsPopup>();
        Assert.Equal(1, ServerSettingsPopup.privateServerSelected);
        Assert.Equal("127.0.0.1:8085", ServerSettingsPopup.serverip);
        Assert.True(((GameObject)settings.Get("popupObject")).activeSelf);
        Assert.True(((Toggle)settings.Get("privateToggle")).isOn);

        // The popup holds the start until it is closed; then Loading hands the choice on.
        Engine.Seconds(3f);
        Assert.Equal("Loading2d", Scene);
        Find<Button>("Close").Click();
        RunUntilScene("LoadingScene");
        // The stored address becomes the base URL with an http scheme and a trailing slash.
        Assert.Equal("http://127.0.0.1:8085/", GameManager.baseServerUrl);
        Assert.Equal("127.0.0.1:8085", GameManager.serverLoc);
    }

    [Fact]
    public void IOnTheSplashOpensThePopupOnTheLoadingScreen()
    {
        Launch();
        Engine.Frame();
        Input.Press(KeyCode.I);
        RunUntilScene("Loading2d");
        Engine.Frame();
        Assert.True(((GameObject)Find<ServerSettingsPopup>().Get("popupObject")).activeSelf);
    }

    [Fact]
    public void CloseKeepsTheChoiceForThisRunOnly()
    {
        Launch();
        RunUntilScene("Loading2d");
        var settings = Find<ServerSettingsPopup>();
        ((TMPro.TMP_InputField)settings.Get("inputField")).text = "127.0.0.1:9000";
        ((Toggle)settings.Get("privateToggle")).isOn = true;
        // Closing sets the static choice without writing prs_selected, so it is not kept for a
        // later start.
        settings.CloseClicked();

        Assert.Equal(1, ServerSettingsPopup.privateServerSelected);
        Assert.Equal("127.0.0.1:9000", ServerSettingsPopup.serverip);
        Assert.False(PlayerPrefs.HasKey("prs_selected"));
    }
}
