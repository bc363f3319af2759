using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The scene set-ups: for each scene name that the code loads, the objects of that scene with the project's
/// own components and the serialized fields that matter, in the plainest form that lets the scene's jobs run.
/// </summary>
public static partial class Scenes
{
    public const string First = "SplashScreen";

    public static void Register()
    {
        SceneManager.Register(First, Splash);
        SceneManager.Register("Loading2d", Loading2d);
        SceneManager.Register("LoadingScene", LoadingScene);
        SceneManager.Register("MenuPC", MenuPC);
        RegisterLater();
    }

    /// <summary>The first scene: the splash hands on to "Loading2d" after 1 s.</summary>
    static void Splash()
    {
        Add<SplashScreen>("SplashScreen");
    }

    /// <summary>
    /// Logo, terms and privacy window, pulsing dots, and the server settings popup (opened with the I key;
    /// its component sits on the canvas, so it reads the saved private-server choice at start).
    /// </summary>
    static void Loading2d()
    {
        var canvas = Add<Canvas>("Canvas").transform;
        var popup = Child("SettingsPopup", canvas, false);
        var input = Child("IpInput", popup.transform).AddComponent<TMP_InputField>();
        var toggle = Child("PrivateToggle", popup.transform).AddComponent<Toggle>();
        var settings = canvas.gameObject.AddComponent<ServerSettingsPopup>()
            .Set("inputField", input).Set("privateToggle", toggle).Set("popupObject", popup);
        Button("Save", popup.transform, settings, nameof(ServerSettingsPopup.SaveClicked));
        Button("Close", popup.transform, settings, nameof(ServerSettingsPopup.CloseClicked));
        Button("Test", popup.transform, settings, nameof(ServerSettingsPopup.TestClicked));
        Button("Reset", popup.transform, settings, nameof(ServerSettingsPopup.ResetClicked));

        var window = Child("TC_PrivacypolicyWindow", canvas, false);
        var policy = window.AddComponent<TextMeshProUGUI>().gameObject.AddComponent<PrivayPolicyTC>()
            .Set("parent", window.transform)
            .Set("privacypolicyPrefab", Engine.NewPrefab("PrivacyPolicy"))
            .Set("termsAndConditionsPrefab", Engine.NewPrefab("TermsAndConditions"));
        var loading = Add<Loading>("Loading", canvas)
            .Set("logoObject", Child("Logo", canvas).gameObject)
            .Set("settingsPopup", popup)
            .Set("TC_PrivacypolicyWindow", window);
        Button("AgreeAndContinue", window.transform, loading, nameof(global::Loading.AgreeAndContinue));
        Button("NotAgreeAndExit", window.transform, loading, nameof(global::Loading.NotAgreeAndExit));
        Button("TermsAndConditions", window.transform, policy, nameof(PrivayPolicyTC.OpenTermsAndConditions));
        Button("PrivacyPolicy", window.transform, policy, nameof(PrivayPolicyTC.OpenPrivacyPolicy));
        Add<LoadingDots>("LoadingDots", canvas).Fill();
    }

    /// <summary>The loading screen: on to "MenuAR" or "MenuPC" by the XR type.</summary>
    static void LoadingScene()
    {
        Add<LoadingScreen>("LoadingScreen");
    }
}
