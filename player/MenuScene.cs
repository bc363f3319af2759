using Dissonance;
using Dissonance.Integrations.Smartfox;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static partial class Scenes
{
    /// <summary>
    /// The PC menu: version check, resource check, main menu, code entry with its keypad, the simulator menu, and the
    /// managers that sign in (SmartfoxManager), change scenes (GameStateManager with LoadingFade, and the seats' mouse
    /// pointers it turns on), keep the AR markers (ARMarkerManager, one for the session) and the shared buttons
    /// (ButtonManager), carry the voice (DissonanceComms) and play sounds, with what they keep for later scenes
    /// (PersistentPieces).
    /// </summary>
    static void MenuPC()
    {
        Add<SoundManager>("SoundManager").Fill();
        // The managers that outlive the menu: GameStateManager keeps its object (and so SmartfoxManager, the
        // loading overlays and the cockpit loader on it) across scene loads.
        var managers = Child("Managers", null, false).transform;
        var fade = managers.gameObject.AddComponent<LoadingFade>();
        fade.loadingGroup2d = Child("Loading2d", managers).AddComponent<CanvasGroup>();
        fade.loadingGroup3d = Child("Loading3d", managers).AddComponent<CanvasGroup>();
        fade.loading2dText = Child("Loading2dText", managers).AddComponent<Text>();
        managers.gameObject.AddComponent<SmartfoxManager>().Set("exitScreen", Child("ExitScreen", managers, false));
        var states = managers.gameObject.AddComponent<GameStateManager>();
        // The two seats' pointers and this seat's own: the other seat's follow its "mouse" and "crosshair2d" messages.
        var icons = Child("MouseIcons", managers).AddComponent<MouseIcons>().Set("crosshair", Sprites(1)[0]);
        icons.leftPointer = Ui<Image>("LeftPointer", icons.transform).rectTransform;
        icons.rightPointer = Ui<Image>("RightPointer", icons.transform).rectTransform;
        states.mouseIcons = icons.Set("localMousePointer", Ui<Image>("LocalPointer", icons.transform).rectTransform).gameObject;
        states.loadingText = Child("LoadingText", managers).AddComponent<Text>();
        states.twitchTrans2d = Child("TwitchChat2d", managers).AddComponent<Image>().rectTransform;
        states.cockpitLoader = Child("CockpitLoader", managers).AddComponent<CockpitLoader>().Fill();
        // The chat panels make a line from their text prefab for each chat message.
        var chatLine = Engine.NewPrefab("ChatLine", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        states.Set("twitchChatClient", Child("TwitchChat", managers).AddComponent<TwitchChat.TwitchChatManager>().Set("textPrefab", chatLine).Fill())
            .Set("twitchChatClient2d", Child("TwitchChat2dClient", managers).AddComponent<TwitchChat.TwitchChatManager>().Set("textPrefab", chatLine).Fill());
        // The AR markers, which the room's join and messages reach while still in the menu; the later scenes' maps
        // draw the markers it has loaded. One for the session: a return to the menu keeps the first.
        if (ARMarkerManager.Instance == null) Child("ARMarkerManager", managers).AddComponent<ARMarkerManager>();
        // The shared buttons' registry, to which the room's "button" presses go.
        Child("ButtonManager", managers).AddComponent<ButtonManager>();
        // Voice: the comms object over its network, through which SmartfoxManager sends and hands on the voice frames.
        var voice = Child("DissonanceSetup", managers);
        managers.GetComponent<SmartfoxManager>().Set("voipNetwork", voice.AddComponent<SmartfoxDissonanceNetwork>());
        voice.AddComponent<DissonanceComms>();
        states.Fill().gameObject.SetActive(true);
        // The camera rig with the main camera, which a gunner's cockpit, loaded from here, turns to its layers.
        Child("Main Camera", Add<CameraController>("CameraRig").transform).AddComponent<Camera>().tag = "MainCamera";
        Add<AvatarManager>("AvatarManager").Fill();
        // The map origin that the AR objects place themselves by when a session starts in the cockpit from here.
        Add<MapLocationOptions>("MapLocationOptions");
        var canvas = Add<Canvas>("Canvas").transform;
        var menu = Child("MainMenu", canvas, false).AddComponent<MainMenu>();
        // The resource check shows and hides its own Done, Start and Cancel buttons on its canvas.
        var check = Child("ResourceCheck", canvas, false);
        var resourceCanvas = Child("ResourceCanvas", check.transform, false).transform;
        var resources = check.AddComponent<ResourceCheck>();
        resources.DoneButton = Button("Done", resourceCanvas, menu, nameof(MainMenu.ResourceTestDoneClicked)).gameObject;
        resources.startButton = Button("Start", resourceCanvas, resources, nameof(ResourceCheck.CheckResource)).gameObject;
        resources.cancelButton = Button("Cancel", resourceCanvas, resources, nameof(ResourceCheck.CancelTest)).gameObject;
        resources.Fill().bandwidthText = Child("BandwidthText", check.transform).AddComponent<TextMeshProUGUI>();
        check.SetActive(true);
        menu.mainmenuObject = Child("MainMenuPanel", canvas);
        menu.EnterCodeObject = Child("EnterCode", canvas, false);
        menu.versionCheckObject = Child("VersionCheck", canvas);
        // The simulator menu lists the backend's locations, then (Next) a location's courses and a course's missions, as
        // buttons made from its prefabs; the selected one gets the selected sprite.
        var simulator = Child("SimulatorMenu", canvas, false).AddComponent<SimulatorMenu>();
        simulator.courseMenuTrans = Child("Courses", simulator.transform, false).transform;
        simulator.missionMenuTrans = Child("Missions", simulator.transform, false).transform;
        var sprites = Sprites(6);
        simulator.Set("locationButtonPrefab", SimulatorButton<LocationButton>("LocationButton")).Set("courseButtonPrefab", SimulatorButton<CourseButton>("CourseButton"))
            .Set("missionButtonPrefab", SimulatorButton<MissionButton>("MissionButton")).Set("locationSpriteNormal", sprites[0])
            .Set("locationSpriteSelected", sprites[1]).Set("courseSpriteNormal", sprites[2]).Set("courseSpriteSelected", sprites[3])
            .Set("missionSpriteNormal", sprites[4]).Set("missionSpriteSelected", sprites[5]).Set("mainMenu", menu).Wire();
        Button("SimulatorBack", simulator.transform, simulator, nameof(SimulatorMenu.BackButtonClicked));
        Button("SimulatorNext", simulator.transform, simulator, nameof(SimulatorMenu.NextButtonClicked));
        menu.simulatorMenuObject = simulator.gameObject;
        menu.loadingMenuObject = Child("LoadingMenu", canvas, false);
        menu.loadingObject = Child("Loading", canvas, false);
        menu.loadingText = Child("LoadingText", menu.loadingObject.transform).AddComponent<Text>();
        menu.connectingStatus = Child("ConnectingStatus", canvas).AddComponent<Text>();
        menu.settings = ScriptableObject.CreateInstance<RalveLixSettings>();
        menu.resourceCheck = resources;
        menu.JoinCrew = Button("JoinCrew", menu.mainmenuObject.transform, menu, nameof(MainMenu.JoinCrewClicked));
        menu.replayButton = Child("Replay", menu.mainmenuObject.transform);
        menu.cheatDot = Child("CheatDot", canvas, false);
        // Six quick clicks on the cheat spot turn on CHEAT, which shows the simulator button.
        Button("Cheat", canvas, menu, nameof(MainMenu.CheatButtonCliecked));
        menu.crewWelocme = Child("CrewWelcome", canvas, false);
        menu.crewWelocme2D = Child("CrewWelcome2D", canvas, false);
        menu.basicWelocme = Child("BasicWelcome", canvas, false);
        Button("BasicNext", menu.basicWelocme.transform, menu, nameof(MainMenu.OnBasicNextClicked));
        // The crew welcome shows once in place of the main menu; its button is the next click that joins.
        Button("CrewNext", menu.crewWelocme2D.transform, menu, nameof(MainMenu.JoinCrewClicked));
        Button("EnterCodeButton", menu.mainmenuObject.transform, menu, nameof(MainMenu.EnterCodeClicked));
        menu.SimulatorButton = Button("Simulator", menu.mainmenuObject.transform, menu, nameof(MainMenu.SimulatorStartClicked)).gameObject;
        Button("Exit", menu.mainmenuObject.transform, menu, nameof(MainMenu.OnExitClicked));

        // Code entry: the two fields and the next button; the on-screen keypad shows again after a failed sign-in.
        var entry = menu.EnterCodeObject.transform;
        menu.passcodeInput = Child("Passcode", entry).AddComponent<TMP_InputField>();
        menu.passcodeInput.gameObject.AddComponent<Image>();
        menu.passwordInput = Child("Password", entry).AddComponent<TMP_InputField>();
        menu.passwordInput.gameObject.AddComponent<Image>();
        menu.passcodeKeyboard = Child("Keypad", entry);
        var keys = Child("Keys", menu.passcodeKeyboard.transform);
        foreach (var key in "0123456789abcdefghijklmnopqrstuvwxyz")
        {
            var k = Child(key.ToString(), keys.transform);
            k.AddComponent<Button>();
            Child("Label", k.transform).AddComponent<TextMeshProUGUI>();
            k.AddComponent<KeyValue>();
        }
        var input = entry.gameObject.AddComponent<CodeEntryInputManager>();
        input.passCodeInput = menu.passcodeInput;
        input.passwordInput = menu.passwordInput;
        input.capsLockImage = Child("CapsLock", entry).AddComponent<Image>();
        input.alphabetObject = keys;
        input.nextButton = Button("Next", entry, menu, nameof(MainMenu.OnSubmitClicked)).gameObject;
        Button("PasscodeField", entry, input, nameof(CodeEntryInputManager.OnPasscodeClicked));
        Button("PasswordField", entry, input, nameof(CodeEntryInputManager.OnPasswordClicked));
        Button("Backspace", menu.passcodeKeyboard.transform, input, nameof(CodeEntryInputManager.OnBackSpacePressed));
        Button("CapsLockKey", menu.passcodeKeyboard.transform, input, nameof(CodeEntryInputManager.OnCapslockPressed));
        menu.gameObject.SetActive(true);
        PersistentPieces(SoundManager.instance, states);
    }

    /// <summary>A simulator menu row: the button with its image and the texts that T names.</summary>
    static GameObject SimulatorButton<T>(string name) where T : Component =>
        Engine.NewPrefab(name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(T)).GetComponent<T>().Wire().gameObject;
}
