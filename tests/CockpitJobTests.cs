/*
 * Xunit tests that drive the program through its real sign-in path and then check what it shows,
 * stores and sends. Most tests sign in, then a second SmartFox client (the drone) joins the same
 * room and records what the program sends: public messages in heard, extension responses in
 * extHeard, and room-variable changes in varsHeard. The drone's Say, Ext and SetRoomVar calls feed
 * the program, and the assertions read the program's state or those lists. Components are built
 * with Held, given their fields, passed through Wire and only then woken, so they start the way a
 * loaded scene starts them. Handlers added to static events are removed in finally blocks, so no
 * later test runs them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

/// <summary>
/// Jobs of areas C, D and E (app flow and shared UI, cockpit HUD and sounds, flight and camera controls), signed in
/// through the real path; a second client in the room plays the drone, the other seat or the admin.
/// </summary>
public abstract class JobsCDETest : SignedInTest
{
    /// <summary>
    /// Null until JoinDrone runs. Say, Ext and SetRoomVar all send through it, so any test that
    /// uses them must call SignInWithDrone or JoinDrone first.
    /// </summary>
    protected SmartFox drone;
    /// <summary>Public messages the drone's client heard from others (name, data).</summary>
    protected readonly List<(string name, ISFSObject data)> heard = new List<(string, ISFSObject)>();
    /// <summary>Extension requests of others that reached the drone's client.</summary>
    protected readonly List<(string cmd, ISFSObject data)> extHeard = new List<(string, ISFSObject)>();

    /// <summary>Room variables as the drone's client sees them after an update (name, room).</summary>
    protected readonly List<(string name, Room room)> varsHeard = new List<(string, Room)>();

    /// <summary>
    /// The base constructor has already run here, so the data copy exists. EditData asserts that
    /// the presets marker is present. The replacement ends with the same "presets" text and a
    /// comma, so the messages block becomes a new key after it and the JSON stays valid. Each test
    /// gets a fresh instance, so each one starts from this edited copy.
    /// </summary>
    protected JobsCDETest()
    {
        // The remote UI configuration as the server gives it, with the message settings the program reads unguarded.
        EditData("uiconf.json", "\"presets\": true,", "\"presets\": true,\n  \"messages\": { \"startmessage\": \"takeoff\", \"inputvertical\": \"motion\" },");
    }

    /// <summary>Signs in, then a second client (the drone) joins the same room.</summary>
    protected void SignInWithDrone()
    {
        // The program signs in and enters its room first. The drone then joins that room, so its
        // listeners hear what the program sends from then on.
        SignIn();
        // JoinDrone is called without a user variable, so the drone joins as a plain user. The
        // admin test passes one instead.
        JoinDrone();
    }

    /// <summary>
    /// When given, userVariable is set as the drone's user variable "us" before the join request.
    /// That way the program already sees it when the drone enters; the admin-icon test uses this.
    /// The requests go out in the order written, and the two frames at the end let the join reach
    /// both sides.
    /// </summary>
    protected void JoinDrone(ISFSObject userVariable = null)
    {
        drone = new SmartFox();
        // SmartFox echoes a public message to its sender too. This listener drops the drone's own
        // messages, so heard holds only what the program said.
        drone.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e =>
        {
            // Tests look up each entry by its message name. The data may be null when the program
            // sent a message without parameters.
            if (!((User)e.Params["sender"]).IsItMe) heard.Add(((string)e.Params["message"], (ISFSObject)e.Params["data"]));
        });
        // Nothing is filtered here. Every extension response is kept, and tests pick the command
        // they need by cmd, usually taking the last match.
        drone.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => extHeard.Add(((string)e.Params["cmd"], (ISFSObject)e.Params["params"])));
        // A single update can change several variables, so each changed name gets its own entry.
        drone.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, e =>
        {
            // Each entry keeps the Room, and tests read the variable's value through GetVariable
            // on that Room when they check it.
            foreach (var name in (List<string>)e.Params["changedVars"]) varsHeard.Add((name, (Room)e.Params["room"]));
        });
        // The config zone and the login zone are both "Drone".
        drone.Connect(new ConfigData { Host = "127.0.0.1", Port = 9933, Zone = "Drone" });
        // The login sends an empty name and password and an empty parameter object.
        drone.Send(new LoginRequest("", "", "Drone", new SFSObject()));
        // Sent after login but before the room join, so the variable is already on the user when
        // the drone enters the room.
        if (userVariable != null) drone.Send(new SetUserVariablesRequest(new List<UserVariable> { new SFSUserVariable("us", userVariable) }));
        // Room id 1 is the room the signed-in program joins in these tests.
        drone.Send(new JoinRoomRequest(1));
        // Two frames give both clients time to process the queued connect, login, variable and
        // join.
        Engine.Frames(2);
    }

    /// <summary>
    /// Signs in with a configuration whose cockpit lists the given entries, the drone joins, and the room's next step takes
    /// the program into the cockpit; its configured panel.
    /// </summary>
    protected CockpitObjectLoader ConfiguredCockpit(string entries)
    {
        // The entries go in at the front of the cockpit array, followed by a comma. They must
        // therefore be one or more complete JSON objects with no trailing comma, like the Zoom and
        // Settings constants. The assert inside EditData fails if the array marker is missing.
        EditData("uiconf.json", "\"cockpit\": [", "\"cockpit\": [\n    " + entries + ",");
        // The configuration is edited before sign-in, so the program reads the edited cockpit list
        // when it loads its configuration.
        SignInWithDrone();
        // sendNext is the room's next step. It moves a signed-in pilot from the mission room into
        // the cockpit scene.
        Say("sendNext");
        // Waits until the cockpit scene is active before any cockpit object is looked up.
        RunUntilScene("cockpit");
        // Returns the first CockpitObjectLoader under the pilot cockpit, or null if it has none.
        // Callers then read its private button fields with Get.
        return CockpitLoader.pilotcockPit.GetComponentInChildren<CockpitObjectLoader>();
    }

    /// <summary>A public message from the drone to the room; the program takes it on its next frames.</summary>
    protected void Say(string message, ISFSObject data = null)
    {
        // The data may be null, for messages such as sendNext, t1 or endmission that carry no
        // parameters.
        drone.Send(new PublicMessageRequest(message, data));
        // After two frames the message has reached the program and its handler has run, so the
        // caller can assert right away.
        Engine.Frames(2);
    }

    /// <summary>An extension response of the game server, as the drone's request reaches the room's other users.</summary>
    protected void Ext(string cmd, ISFSObject data)
    {
        // The drone sends the extension request, and the program receives it as an extension
        // response with the same command and parameters. Telemetry such as bc, xy, s_xyz and timer
        // arrives this way.
        drone.Send(new ExtensionRequest(cmd, data));
        Engine.Frames(2);
    }

    /// <summary>
    /// SFSRoomVariable takes its type from the value passed in. An int (control, torchlevel), a
    /// string (left_seat_pilot_type) or an ISFSObject (jsonMenu, alertsstatus) each becomes a room
    /// variable of that kind.
    /// </summary>
    protected void SetRoomVar(string name, object value)
    {
        // The drone's client sets the variable, so the program receives a room-variable update
        // just as it would when another user changes it.
        drone.Send(new SetRoomVariablesRequest(new List<RoomVariable> { new SFSRoomVariable(name, value) }));
        Engine.Frames(2);
    }

    /// <summary>
    /// LastOrDefault on a tuple list returns (null, null) when nothing matches, so .data is null
    /// rather than an exception. Tests rely on this: RunUntil waits for Heard("preset_change") !=
    /// null, and Heard("zoom")?.GetInt allows a missing message.
    /// </summary>
    protected ISFSObject Heard(string name) => heard.LastOrDefault(h => h.name == name).data;

    /// <summary>
    /// The texture carries the given name. The sprite covers the whole 2x2 texture, with its pivot
    /// at the corner.
    /// </summary>
    protected static Sprite NewSprite(string name) => Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), Vector2.zero);

    /// <summary>A UI object (RectTransform) holding component T.</summary>
    protected static T AddUI<T>(string name, Transform parent = null) where T : Component
    {
        // Creating the object with RectTransform puts a RectTransform in place of the plain
        // Transform, as UI objects in a scene have.
        var go = new GameObject(name, typeof(RectTransform));
        // worldPositionStays is false, so the child keeps its local layout under the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        // A second RectTransform cannot be added, so for T = RectTransform the existing transform
        // is returned. The cast goes through Component because the compiler allows no direct cast
        // from Transform to a generic T.
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>Changes the test's copy of a backend reply file.</summary>
    protected void EditData(string file, string from, string to)
    {
        // data is the test's own copy of the backend reply files, so edits never touch the shared
        // originals.
        var path = Path.Combine(data, file);
        var text = File.ReadAllText(path);
        // Fails the test if the text to replace is missing. A reply file that no longer holds the
        // marker therefore cannot silently skip the edit.
        Assert.Contains(from, text);
        // Replace changes every occurrence of the text. The markers used here appear once in each
        // file.
        File.WriteAllText(path, text.Replace(from, to));
    }

    /// <summary>
    /// Fills what Fill leaves to a set-up: every empty TMP text with a TextMeshProUGUI child, transforms with children,
    /// input action references with their own actions, sprites, sprite arrays and audio clips with ones named after the
    /// field (so a test reads which one shows); then Fill.
    /// </summary>
    protected static T Wire<T>(T target) where T : Component
    {
        // DeclaredOnly is used together with the walk up the base types below, so each class's
        // private fields are visited once, at their own level.
        const System.Reflection.BindingFlags fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        // The walk stops at MonoBehaviour, so Unity's own fields are never touched. Only the
        // classes between the component's type and MonoBehaviour are filled.
        for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(fields))
            {
                // Static and readonly fields are left alone.
                if (f.IsStatic || f.IsInitOnly) continue;
                var value = f.GetValue(target);
                // Uses UnityEngine.Object's overloaded inequality, so a destroyed object counts as
                // empty. Fields the test has already set, such as display.bg or panel's battery,
                // are kept. Arrays are not Unity objects, so they fall through to the Sprite[]
                // check.
                if (value is UnityEngine.Object o && o != null) continue;
                // Only fields declared exactly as TMP_Text are filled, each with a TextMeshProUGUI
                // child named after the field. A field declared with another text type is not
                // filled here.
                if (f.FieldType == typeof(TMP_Text)) f.SetValue(target, AddUI<TextMeshProUGUI>(f.Name, target.transform));
                else if (f.FieldType == typeof(RectTransform)) f.SetValue(target, AddUI<RectTransform>(f.Name, target.transform));
                else if (f.FieldType == typeof(Transform)) f.SetValue(target, Child(f.Name, target.transform).transform);
                else if (f.FieldType == typeof(InputActionReference)) f.SetValue(target, ScriptableObject.CreateInstance<InputActionReference>());
                else if (f.FieldType == typeof(Sprite)) f.SetValue(target, NewSprite(f.Name));
                else if (f.FieldType == typeof(Sprite[]) && (value == null || ((Sprite[])value).Length == 0))
                    f.SetValue(target, Enumerable.Range(0, 3).Select(i => NewSprite(f.Name + i)).ToArray());
                else if (f.FieldType == typeof(AudioClip)) f.SetValue(target, AudioClip.Create(f.Name, 4410, 1, 44100, false));
            }
        // Hands the filled component to Fill and returns what Fill returns, so calls can be
        // chained as in Wake(Wire(Held<T>(...))).
        return target.Fill();
    }

    /// <summary>An object that wakes only when Wake is called, so a test sets its fields first, as a scene holds them.</summary>
    protected static T Held<T>(string name, Transform parent = null) where T : Component
    {
        // The object is made inactive before the component is added. Unity runs no Awake or
        // OnEnable on an inactive object, so the test can set fields first.
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        // A null parent leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    protected static T Wake<T>(T c) where T : Component
    {
        // Activation runs Awake and OnEnable. Start follows on the next frame, which is why most
        // tests call Engine.Frame after Wake.
        c.gameObject.SetActive(true);
        return c;
    }

    /// <summary>The configuration entry that lists the zoom control (slider, zoom-in, zoom-out and reset buttons) on the cockpit's panel.</summary>
    protected const string Zoom = "{ \"key\": \"buttons\", \"elements\": [ { \"key\": \"camerazoom\" } ] }";

    /// <summary>The cockpit's sound toggle, on: its look sets the sound setting that every effect checks.</summary>
    protected static void SoundOn() => AddSoundToggle(true);

    /// <summary>The cockpit's sound toggle, on or off as the scene holds it.</summary>
    protected static SoundToggle AddSoundToggle(bool on)
    {
        // Held keeps the toggle asleep until every field below is set, so its first look follows
        // isOn.
        var toggle = Held<SoundToggle>("SoundToggle");
        // Set before waking, so when the toggle wakes it applies this state to the sound setting
        // that the effects read.
        toggle.isOn = on;
        toggle.onObject = Child("On", toggle.transform);
        // Each look object gets a MeshRenderer, and the toggle gets an AudioSource, before Wake is
        // called.
        toggle.onObject.AddComponent<MeshRenderer>();
        toggle.offObject = Child("Off", toggle.transform);
        toggle.offObject.AddComponent<MeshRenderer>();
        toggle.gameObject.AddComponent<AudioSource>();
        // The toggle is returned awake. SoundOn ignores the result, while the sound-toggle test
        // reads its buttonID and onObject.
        return Wake(toggle);
    }

    /// <summary>
    /// ExecuteEvents.Execute sends the click only to handlers on target itself, not to its parents.
    /// PointerEventData gets a null EventSystem because no EventSystem is needed for a direct call.
    /// </summary>
    protected static void Click(GameObject target) =>
        ExecuteEvents.Execute(target, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
}

/// <summary>C1: moving through the app behind the loading screen; the end of a mission.</summary>
public class JobsCDEAppFlowTests : JobsCDETest
{
    /// <summary>
    /// Both tests of the loading screen depend on the base SignIn ending with the room being
    /// opened.
    /// </summary>
    [Fact]
    public void TheMissionRoomOpensBehindALoadingScreenThatFadesOut()
    {
        SignIn();
        var group = GameStateManager.instace.loadingGroup;
        // The loading group covers the view completely at sign-in, with alpha 1.
        Assert.Equal(1f, group.alpha);
        Assert.StartsWith("Loading", LoadingFade.Instance.loading2dText.text);

        // The loading group is still fully opaque at 4.5 s and fully transparent at 6.5 s, so the
        // fade finishes somewhere between the two.
        Engine.Seconds(4.5f);
        Assert.Equal(1f, group.alpha);
        Engine.Seconds(2f);
        Assert.Equal(0f, group.alpha);
        // Loading() becomes false only once the fade is done, and by then the state is the mission
        // room.
        Assert.False(GameStateManager.instace.Loading());
        Assert.Equal(RoomView.MissionRoom, GameStateManager.instace.gameState);
    }

    // The map is asked for again while the loading screen waits, so the room opens once the backend gives it.
    [Fact]
    public void AMapTheBackendDoesNotGiveKeepsTheLoadingScreenUpUntilItGivesIt()
    {
        // With success 0, the backend's map reply counts as a failure, so the program keeps asking
        // for the map.
        EditData("getmaps.json", "\"success\": 1", "\"success\": 0");
        ReachCodeEntry();
        Submit("123456", "pw");
        // RunUntil returns whether its condition became true within its limit. Here it proves the
        // program joined its room before the map failed.
        Assert.True(Engine.RunUntil(() => SmartfoxManager.instance.myRoom != null));

        // Eight seconds is longer than the 6.5 s the normal fade needs, yet the menu scene and the
        // full loading screen both stay.
        Engine.Seconds(8f);
        Assert.Equal("MenuPC", Scene);
        Assert.True(GameStateManager.instace.Loading());
        Assert.Equal(1f, GameStateManager.instace.loadingGroup.alpha);
        Assert.False(GameStateManager.isMapLoaded);

        // Once the reply file gives success again, the next request succeeds and the mission scene
        // loads. That shows the program keeps retrying rather than giving up.
        EditData("getmaps.json", "\"success\": 0", "\"success\": 1");
        RunUntilScene("mission2d");
    }

    [Fact]
    public void TheDronesEndOfMissionCompletesTheMission()
    {
        SignInWithDrone();
        // missionCompleteReload is static, so the handler is removed in finally and no later test
        // calls into this counter.
        int reloads = 0;
        Action reload = () => reloads++;
        GameStateManager.missionCompleteReload += reload;
        try
        {
            // takeoffstatus with s 1 and t 1 reports a finished take-off and sets isTakeOff. The
            // end of the mission must then clear it.
            Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
            Assert.True(SmartfoxManager.instance.isTakeOff);

            // After endmission the mission counts as complete, the reload event has fired exactly
            // once, and take-off and control are both cleared.
            Say("endmission");
            Assert.True(GameStateManager.instace.isMissionCompleted);
            Assert.Equal(1, reloads);
            Assert.False(SmartfoxManager.instance.isTakeOff);
            Assert.False(SmartfoxManager.instance.isControlsEnabled);
        }
        finally { GameStateManager.missionCompleteReload -= reload; }
    }

    // C8: the 3D cockpit starts without the end message; the drone's flight-complete shows it with its countdown.
    [Fact]
    public void The3DCockpitShowsTheEndMessageOnlyOnceTheFlightCompletes()
    {
        // The XR type is set before sign-in so that the 3D cockpit is the one built on the way in.
        XRManager.xrType = XRType.FirstPerson;
        // SignInToCockpit goes straight to the cockpit, so the drone joins only after it is there.
        SignInToCockpit();
        JoinDrone();
        var models = DroneModelManager.instance;
        Assert.False(models.endMessageObject.activeInHierarchy);

        // fc shows the end message, with its countdown starting at 9 seconds.
        Say("fc");
        Assert.True(models.endMessageObject.activeInHierarchy);
        Assert.Equal("Flight Completed \n Session will end in 9 seconds.", models.messageTextLeft.text);
    }

    [Fact]
    public void TheRoomsNextStepTakesThePcPilotIntoTheCockpitWithItsLiveVideoAndCockpit()
    {
        // This is the normal PC pilot's path: sign in with the drone, take the room's next step,
        // and load the cockpit scene.
        SignInWithDrone();
        Say("sendNext");
        RunUntilScene("cockpit");
        // One more frame lets the cockpit's objects finish starting before they are checked.
        Engine.Frame();

        // Made before the cockpit scene loaded, they outlive the load.
        Assert.True(CockpitLoader.webRTCPlayer != null && CockpitLoader.webRTCPlayer.isActiveAndEnabled);
        // The live-video player and the pilot cockpit are both read through CockpitLoader's static
        // fields.
        Assert.True(CockpitLoader.pilotcockPit != null);
        var cockpit = CockpitLoader.currentCockpitData;
        Assert.True(cockpit != null);
        // The cockpit's left and right cameras are both active.
        Assert.True(cockpit.leftCamera.activeSelf && cockpit.rightCamera.activeSelf);
        // The engine logs exceptions as lines beginning "Exception:". None must appear on the way
        // in.
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }

    // C1: once the way into the cockpit is done, a restart (a cockpit button wired to restartCockpit) loads the cockpit
    // again behind the loading screen.
    [Fact]
    public void ARestartInTheReachedCockpitLoadsItAgain()
    {
        // The test waits for the first load to finish before counting loads, so the restart's own
        // load is the only one added afterwards.
        SignInWithDrone();
        Say("sendNext");
        RunUntilScene("cockpit");
        Assert.True(Engine.RunUntil(() => !GameStateManager.instace.Loading()));
        // Loads are counted from the log lines, so the restart must add exactly one more "Scene
        // loaded: cockpit".
        int loads = Debug.Lines.Count(l => l == "Scene loaded: cockpit");
        Assert.True(loads > 0);
        // The Button helper builds a button that calls restartCockpit on the GameStateManager, the
        // way a cockpit button wired in a scene would.
        var restart = Button("Restart", new GameObject("Panel").transform, GameStateManager.instace, nameof(GameStateManager.restartCockpit));

        restart.Click();
        // The restart shows the loading screen at full alpha before the cockpit scene is loaded
        // again.
        Assert.True(GameStateManager.instace.Loading());
        Assert.Equal(1f, GameStateManager.instace.loadingGroup.alpha);
        Assert.True(Engine.RunUntil(() => !GameStateManager.instace.Loading()));
        Assert.Equal(loads + 1, Debug.Lines.Count(l => l == "Scene loaded: cockpit"));
        Assert.Equal("cockpit", Scene);
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }

    // C1: a gunner who leaves the cockpit for the menu and signs in again flies in one 360 screen, not in a second
    // one beside the first session's.
    [Fact]
    public void AGunnerWhoSignsInAgainAfterLeavingTheCockpitHasOne360Screen()
    {
        // Reply edits the sign-in reply so this seat is a gunner.
        Reply("\"is_gunner\": \"0\"", "\"is_gunner\": \"1\"");
        SignInWithDrone();
        // The scene's avatar base, which the gunner's cockpit moves into the 360 screen.
        new GameObject("AvatarBase").AddComponent<AvatarBase>();
        Say("sendNext");
        RunUntilScene("cockpit");
        // The exit button is wired to CockpitButtons.OnExitClicked on a fresh component, as a
        // cockpit button would be.
        Button("Exit", new GameObject("Panel").transform, new GameObject("CockpitButtons").AddComponent<CockpitButtons>(), nameof(CockpitButtons.OnExitClicked)).Click();
        RunUntilScene("MenuPC");
        // The menu's Done button appears after the exit, and the test waits for it before
        // clicking.
        Assert.True(Engine.RunUntil(() => Find<GameObject>("Done")?.activeInHierarchy == true));
        Find<Button>("Done").Click();
        Find<Button>("EnterCodeButton").Click();
        // A new avatar base is made for the second session, just as the first one had.
        new GameObject("AvatarBase").AddComponent<AvatarBase>();
        // Submitting the code again signs in a second time without restarting the app.
        Submit("123456", "pw");
        // The room still has this seat in the cockpit, so the new session goes straight there.
        RunUntilScene("cockpit");

        // Assert.Single with a predicate requires exactly one root object named Screen360(Clone)
        // in the active scene. A 360 screen left over from the first session would make two.
        Assert.Single(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "Screen360(Clone)");
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }
}

/// <summary>C3: the remote UI configuration, its tiers and the cockpit widgets it lists.</summary>
public class JobsCDEConfigTests : JobsCDETest
{
    [Fact]
    public void TheRoomsAppModeSwitchesToTheProConfigurationAndKeepsTheChoice()
    {
        // The sign-in reply's pro configuration link is changed to a uiconfpro reply, and the next
        // line writes that reply.
        Reply("\"pro_uiconf\": \"{{backend}}/admin/apisessions.php?action=uiconf\"", "\"pro_uiconf\": \"{{backend}}/admin/apisessions.php?action=uiconfpro\"");
        // The pro configuration sets standard mode, turns presets off and turns the left stick
        // off, so each difference from the default configuration can be seen.
        File.WriteAllText(Path.Combine(data, "uiconfpro.json"),
            "{ \"mode\": \"standard\", \"presets\": false, \"cockpit\": [ { \"key\": \"controls\", \"leftstick\": false, \"rightstick\": true, \"xrcontroller\": false, \"xrhead\": false } ] }");
        SignInWithDrone();
        // The default configuration loads first: presets and the left stick are both on.
        Assert.True(Engine.RunUntil(() => ConfigLoader.init));
        Assert.True(ConfigLoader.presetsEnable);
        Assert.True(ConfigLoader.leftStick);

        // The appmode room variable switches the tier. The program then loads the pro
        // configuration and applies it straight away.
        SetRoomVar("appmode", ConfigLoader.CONFIG_PRO);

        Assert.False(ConfigLoader.presetsEnable);
        Assert.False(ConfigLoader.leftStick);
        Assert.True(ConfigLoader.standardMode);
        // The chosen tier is stored in PlayerPrefs under "config", so the next start can use it.
        Assert.Equal(ConfigLoader.CONFIG_PRO, PlayerPrefs.GetInt("config"));
    }

    [Fact]
    public void TheNextStartAppliesTheStoredTier()
    {
        Reply("\"pro_uiconf\": \"{{backend}}/admin/apisessions.php?action=uiconf\"", "\"pro_uiconf\": \"{{backend}}/admin/apisessions.php?action=uiconfpro\"");
        File.WriteAllText(Path.Combine(data, "uiconfpro.json"),
            "{ \"startmode\": \"briefing\", \"presets\": false, \"cockpit\": [ { \"key\": \"controls\", \"leftstick\": false, \"rightstick\": false, \"xrcontroller\": false, \"xrhead\": false } ] }");
        // The stored tier is written before sign-in. The program then starts straight on the pro
        // configuration, with no appmode from the room.
        PlayerPrefs.SetInt("config", ConfigLoader.CONFIG_PRO);
        PlayerPrefs.Save();
        SignIn();
        Assert.True(Engine.RunUntil(() => ConfigLoader.init));

        // The configuration that loads shows the stored tier: presets off and the right stick off,
        // as the pro file sets them.
        Assert.Equal(ConfigLoader.CONFIG_PRO, ConfigLoader.currentConfig);
        Assert.False(ConfigLoader.presetsEnable);
        Assert.False(ConfigLoader.rightStick);
    }

    [Fact]
    public void TheCockpitShowsTheConfiguredButtonsInstrumentsAndAMenuButtonThatTellsTheRoom()
    {
        // Three cockpit entries are inserted: tilt buttons, a left panel and a right panel. The
        // left panel's dynamic entry, with subkey lights, ties a button to the room menu item
        // whose id is lights.
        EditData("uiconf.json", "\"cockpit\": [", "\"cockpit\": [\n    { \"key\": \"buttons\", \"elements\": [ { \"key\": \"cameratilt\" } ] },\n" +
            "    { \"key\": \"left\", \"elements\": [ { \"key\": \"dynamic\", \"subkey\": \"lights\" }, { \"key\": \"compass\" }, { \"key\": \"speed\" }, { \"key\": \"altitude\" } ] },\n" +
            "    { \"key\": \"right\", \"elements\": [ { \"key\": \"refpoint\" }, { \"key\": \"scan\" }, { \"key\": \"photo\" } ] },");
        SignInWithDrone();
        // The room's JSON menu holds one button item with id lights and label Lights. It is set
        // before sendNext, so the cockpit finds it when it builds.
        var items = new SFSArray();
        items.AddSFSObject(Obj(("id", "lights"), ("type", "button"), ("text", "Lights")));
        SetRoomVar("jsonMenu", Obj(("title", "Drone"), ("items", items)));
        Say("sendNext");
        RunUntilScene("cockpit");

        var loader = CockpitLoader.pilotcockPit.GetComponentInChildren<CockpitObjectLoader>();
        Assert.True(CockpitObjectLoader.isTiltEnabled);
        // Get reads the loader's private fields, which hold the panels the configuration fills.
        var left = (Transform)loader.Get("leftParent");
        var right = (Transform)loader.Get("rightParent");
        // Unity objects convert to bool, so && is true only when all three instruments were found
        // under the left panel.
        Assert.True(left.GetComponentInChildren<CompassDisplay>() && left.GetComponentInChildren<SpeedDisplay>() && left.GetComponentInChildren<AltitudeDisplay>());
        Assert.True(right.GetComponentInChildren<ReferencePointSet>() && right.GetComponentInChildren<ScanButton>() && right.GetComponentInChildren<PhotoButton>());
        var button = left.GetComponentInChildren<JsonUI.ButtonItem>();
        // The dynamic button takes its label from the room menu item.
        Assert.Equal("Lights", ((TMP_Text)button.Get("buttonText")).text);

        // A click must lead to a jsonMenu update in which the lights item's state is "Clicked".
        // The frame lets the update reach the drone.
        button.GetComponent<Button>().Click();
        Engine.Frame();
        // The last jsonMenu update the drone saw is read through its Room.
        var menu = varsHeard.Last(v => v.name == "jsonMenu").room.GetVariable("jsonMenu").GetSFSObjectValue();
        Assert.Equal("Clicked", menu.GetSFSArray("items").GetSFSObject(0).GetUtfString("state"));
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }
}

/// <summary>C5: shared 3D cockpit buttons, mirrored on every seat.</summary>
public class JobsCDEButtonTests : JobsCDETest
{
    [Fact]
    public void PressingA3DButtonRunsItsActionAndTellsTheOtherSeats()
    {
        SignInWithDrone();
        // The 3D button is built asleep, with a renderer, an audio source holding a 0.1 s clip,
        // and button id 7. Its private m_OnClick event gets a counting listener before Wake.
        var button = Held<Button3D>("LightsButton");
        button.gameObject.AddComponent<MeshRenderer>();
        var audio = button.gameObject.AddComponent<AudioSource>();
        audio.clip = AudioClip.Create("press", 4410, 1, 44100, false);
        button.buttonID = 7;
        int pressed = 0;
        ((UnityEngine.Events.UnityEvent)button.Get("m_OnClick")).AddListener(() => pressed++);
        Wake(button);
        Engine.Frame();

        // Two clicks in the same frame lead to one action. The action has not run after 0.1 s but
        // has run once by 0.25 s, so it fires after a short delay and the second click adds
        // nothing.
        Click(button.gameObject);
        Click(button.gameObject);
        Engine.Seconds(0.1f);
        Assert.Equal(0, pressed);
        Engine.Seconds(0.15f);
        Assert.Equal(1, pressed);
        Assert.True(audio.isPlaying);
        // The press is sent to the room as a "button" message carrying the button's id, with op 0.
        var sent = Heard("button");
        Assert.Equal(7, sent.GetInt("id"));
        Assert.Equal(0, sent.GetInt("op"));
    }

    [Fact]
    public void TheOtherSeatsPressIsReplayedWithoutBeingSentBack()
    {
        SignInWithDrone();
        // The toggle's on look starts inactive and its off look active, so the replayed press
        // shows as a change.
        var toggle = Held<ButtonToggle>("SoundButton");
        toggle.gameObject.AddComponent<AudioSource>();
        toggle.onObject = Child("On", toggle.transform, false);
        toggle.onObject.AddComponent<MeshRenderer>();
        toggle.offObject = Child("Off", toggle.transform);
        toggle.offObject.AddComponent<MeshRenderer>();
        // Id 3 matches the id in the drone's button message below.
        toggle.buttonID = 3;
        Wake(toggle);
        Engine.Frame();

        // The drone replays id 3 with op 1. After 0.25 s the toggle is on and shows its on look.
        Say("button", Obj(("id", 3), ("op", 1)));
        Engine.Seconds(0.25f);

        Assert.True(toggle.isOn);
        Assert.True(toggle.onObject.activeSelf);
        Assert.False(toggle.offObject.activeSelf);
        // heard holds only the program's own messages, so this proves the replayed press was not
        // sent back to the room.
        Assert.DoesNotContain(heard, h => h.name == "button");
    }
}

/// <summary>C7: the other seat chooses what this cockpit's second screen shows (the pilot's comments panel is on its right).</summary>
public class JobsCDEScreenPartTests : JobsCDETest
{
    [Fact]
    public void TheOtherSeatsVideoPartSwitchesTheSecondScreenBetweenVideoAndComments()
    {
        // The drone model manager gets a second screen with a renderer. Wire fills its other
        // fields, including the comments panel.
        SignInWithDrone();
        var models = Held<DroneModelManager>("DroneModels");
        models.screen2Trans = Child("Screen2", models.transform).transform;
        models.screen2Trans.gameObject.AddComponent<MeshRenderer>();
        Wake(Wire(models));

        // The video part arrives as a private message to this user's id. video:1 hides the second
        // screen and shows the comments panel.
        drone.Send(new PrivateMessageRequest("video:1", SmartfoxManager.instance.sfs.MySelf.Id));
        Engine.Frames(2);
        Assert.False(models.screen2Trans.gameObject.activeSelf);
        Assert.True(models.liveCommnentsRight.activeSelf);

        // video:0 switches back to the second screen and hides the comments panel.
        drone.Send(new PrivateMessageRequest("video:0", SmartfoxManager.instance.sfs.MySelf.Id));
        Engine.Frames(2);
        Assert.True(models.screen2Trans.gameObject.activeSelf);
        Assert.False(models.liveCommnentsRight.activeSelf);
    }
}

/// <summary>C12: parts of the cockpit that a game mode does not use.</summary>
public class JobsCDEGameModeTests : JobsCDETest
{
    [Fact]
    public void ARaceHidesWhatIsMarkedForRacesOnly()
    {
        // The sign-in reply gains Mode Race, so the signed-in session runs in the race game mode.
        Reply("\"pilotType\": \"pilot\"", "\"Mode\": \"Race\",\n    \"pilotType\": \"pilot\"");
        SignIn();
        // The Set helper sets racemode before waking, so the panel marked for races only hides
        // itself when it wakes.
        var raceOnly = Held<DisableOnGameMode>("WeatherPanel").Set("racemode", true);
        var always = Held<DisableOnGameMode>("Compass");
        Wake(raceOnly);
        Wake(always);

        // The unmarked object stays active in a race.
        Assert.False(raceOnly.gameObject.activeSelf);
        Assert.True(always.gameObject.activeSelf);
    }
}

/// <summary>D1: battery and signal strength from the drone's messages.</summary>
public class JobsCDEBatteryTests : JobsCDETest
{
    BatteryWifi AddPanel()
    {
        // The panel is placed under a Canvas named HUD. Its two images are set by hand because
        // Wire fills no Image fields.
        var panel = Held<BatteryWifi>("BatteryWifi", Add<Canvas>("HUD").transform);
        panel.Set("battery", AddUI<Image>("BatteryFill", panel.transform))
            .Set("wifiSignal", AddUI<Image>("WifiIcon", panel.transform));
        // Wire adds batteryText, wifiText and the three sprites named wifiSprites0 to
        // wifiSprites2.
        Wake(Wire(panel));
        Engine.Frame();
        return panel;
    }

    /// <summary>
    /// Reads one of the panel's private TMP_Text fields by name.
    /// </summary>
    static string Shown(BatteryWifi panel, string field) => ((TMP_Text)panel.Get(field)).text;
    static Image Icon(BatteryWifi panel) => (Image)panel.Get("wifiSignal");

    [Fact]
    public void TheDronesBatteryAndSignalShowOnThePanel()
    {
        SignInWithDrone();
        var panel = AddPanel();

        // bc with p 75 gives a battery fill of 0.75 and the text "75%". rssi with v 60 gives the
        // middle icon and "60%".
        Ext("bc", Obj(("p", 75)));
        Say("rssi", Obj(("v", 60)));

        Assert.Equal(0.75f, ((Image)panel.Get("battery")).fillAmount, 3);
        Assert.Equal("75%", Shown(panel, "batteryText"));
        Assert.Equal("wifiSprites1", Icon(panel).sprite.name);
        Assert.Equal("60%", Shown(panel, "wifiText"));
    }

    [Fact]
    public void TheSignalIconTiersAreStrictAndAWeakSignalHidesTheIcon()
    {
        SignInWithDrone();
        var panel = AddPanel();

        // 81 gives the top sprite but 80 already gives the next one, so the top tier starts above
        // 80.
        Say("rssi", Obj(("v", 81)));
        Assert.Equal("wifiSprites0", Icon(panel).sprite.name);
        Say("rssi", Obj(("v", 80)));
        Assert.Equal("wifiSprites1", Icon(panel).sprite.name);
        // 11 still shows the third sprite. At 10 the icon is disabled while the text still reads
        // "10%", so the icon hides from 10 down.
        Say("rssi", Obj(("v", 11)));
        Assert.Equal("wifiSprites2", Icon(panel).sprite.name);
        Assert.True(Icon(panel).enabled);
        Say("rssi", Obj(("v", 10)));
        Assert.False(Icon(panel).enabled);
        Assert.Equal("10%", Shown(panel, "wifiText"));
    }
}

/// <summary>D2: altitude in the units the room uses.</summary>
public class JobsCDEAltitudeTests : JobsCDETest
{
    [Fact]
    public void AltitudeShowsInFeetUntilTheRoomSwitchesToMetres()
    {
        SignInWithDrone();
        // Wire fills AltitudeText and AltitudeUnits with TMP children, which the local helpers
        // read back.
        var display = Wake(Wire(Held<AltitudeDisplay>("AltitudeDisplay")));
        Engine.Frame();
        string Value() => ((TMP_Text)display.Get("AltitudeText")).text;
        string Units() => ((TMP_Text)display.Get("AltitudeUnits")).text;

        // 30.5 m shows as "100" in feet: 30.5 / 0.3048 is about 100.07.
        Ext("xy", Obj(("lng", 0.005), ("lat", 0.005), ("alt", 30.5), ("rId", 1)));
        Assert.Equal("100", Value());
        Assert.Equal("FT", Units());

        // compass_lag with units true switches the room to metres. Only the units label changes at
        // once; the value waits for the next telemetry.
        Say("compass_lag", Obj(("video_lag", 0.5), ("compass", 0), ("arAlt", 0), ("units", true)));
        Assert.Equal("M", Units());
        Ext("xy", Obj(("lng", 0.005), ("lat", 0.005), ("alt", 30.5), ("rId", 1)));
        // The same 30.5 m now shows as "30".
        Assert.Equal("30", Value());
    }

    // D2: the gunner's Wi-Fi icon follows the drone's signal percent in the battery panel's tiers.
    [Fact]
    public void TheGunnersSignalIconFollowsTheSignalPercent()
    {
        SignInWithDrone();
        // The four gunner sprites are set before Wire, which keeps a non-empty array, so index 3
        // exists here.
        var gunner = Held<UIGunner>("UIGunner").Set("wifiSprites", Enumerable.Range(0, 4).Select(i => NewSprite("wifiSprites" + i)).ToArray());
        Wake(Wire(gunner));
        Engine.Frame();
        string Icon() => ((Image)gunner.Get("wifiSignal")).sprite.name;

        // 95 gives sprite 0 and 60 gives sprite 1, as on the battery panel. 5 gives sprite 3, the
        // fourth sprite.
        Say("rssi", Obj(("v", 95)));
        Assert.Equal("wifiSprites0", Icon());
        Say("rssi", Obj(("v", 60)));
        Assert.Equal("wifiSprites1", Icon());
        Say("rssi", Obj(("v", 5)));
        Assert.Equal("wifiSprites3", Icon());
    }
}

/// <summary>D4: the drone's alert icons.</summary>
public class JobsCDEAlertIconTests : JobsCDETest
{
    static AlertIcons AddIcons()
    {
        // Each icon image is set by hand. Wire then fills the sprite fields, named after each
        // field, with arrays holding the field name plus 0, 1 or 2.
        var icons = Held<AlertIcons>("AlertIcons");
        foreach (var f in new[] { "compassImage", "gpsImage", "batteryImage", "networkImage", "collisionImage", "signalImage", "weatherImage",
                                  "diskImage", "sdcardImage", "adminImage", "phoneBatteryImage", "phoneTempImage" })
            icons.Set(f, AddUI<Image>(f, icons.transform));
        Wake(Wire(icons));
        Engine.Frame();
        return icons;
    }

    /// <summary>
    /// The ?. returns null for an image without a sprite, so a missing sprite fails the comparison
    /// rather than throwing.
    /// </summary>
    static string Sprite(AlertIcons icons, string image) => ((Image)icons.Get(image)).sprite?.name;

    [Fact]
    public void TheDronesAlertStatusSetsEachIcon()
    {
        SignInWithDrone();
        var icons = AddIcons();

        // All the alert values arrive in one room variable. The assertions below pin each key's
        // value to a sprite; for example, cp 1 gives element 0 of compassSprite and gs 0 gives
        // element 1 of gpsSprite.
        SetRoomVar("alertsstatus", Obj(("cp", 1), ("gs", 0), ("nt", 1), ("vs", 0), ("ww", 2), ("sg", 50),
            ("sdstatus", 2), ("imstatus", 1), ("pbs", 1), ("pts", 0)));

        Assert.Equal("compassSprite0", Sprite(icons, "compassImage"));
        Assert.Equal("gpsSprite1", Sprite(icons, "gpsImage"));
        Assert.Equal("networkSprite0", Sprite(icons, "networkImage"));
        Assert.Equal("collisionSprite1", Sprite(icons, "collisionImage"));
        Assert.Equal("weatherSprite1", Sprite(icons, "weatherImage"));
        Assert.Equal("signalSprite1", Sprite(icons, "signalImage"));
        Assert.Equal("sdcardOnSprite", Sprite(icons, "sdcardImage"));
        Assert.Equal("diskErrorSprite", Sprite(icons, "diskImage"));
        Assert.Equal("phoneBatteryMiddleSprite", Sprite(icons, "phoneBatteryImage"));
        Assert.Equal("phoneTempFullSprite", Sprite(icons, "phoneTempImage"));
    }

    [Fact]
    public void TheAdminIconFollowsTheAdminEnteringAndLeaving()
    {
        SignIn();
        var icons = AddIcons();
        // With no admin in the room, the admin icon starts off.
        Assert.Equal("adminOffSprite", Sprite(icons, "adminImage"));

        // The drone joins carrying the user variable "us" with name admin and ob true. That alone
        // turns the admin icon on.
        JoinDrone(Obj(("name", "admin"), ("ob", true)));
        Assert.Equal("adminOnSprite", Sprite(icons, "adminImage"));

        // Disconnecting the drone takes the admin out of the room, and two frames later the icon
        // is off again.
        drone.Disconnect();
        Engine.Frames(2);
        Assert.Equal("adminOffSprite", Sprite(icons, "adminImage"));
    }

    [Fact]
    public void TheBatteryIconTurnsYellowThenRedAsTheBatteryRunsDown()
    {
        SignInWithDrone();
        var icons = AddIcons();

        // 50 shows blue and 49 shows yellow, so yellow starts just below 50. By 29 the icon is
        // red.
        Ext("bc", Obj(("p", 50)));
        Assert.Equal("batteryBlueSprite", Sprite(icons, "batteryImage"));
        Ext("bc", Obj(("p", 49)));
        Assert.Equal("batteryYellowSprite", Sprite(icons, "batteryImage"));
        Ext("bc", Obj(("p", 29)));
        Assert.Equal("batteryRedSprite", Sprite(icons, "batteryImage"));
    }

    [Fact]
    public void AConfigurationListingAlertIconsShowsOnlyThose()
    {
        // The configuration's alerticons list names compass, battery and an unknown key. Only the
        // two known icons stay active.
        EditData("uiconf.json", "\"presets\": true,", "\"presets\": true,\n  \"alerticons\": { \"elements\": [ { \"key\": \"compass\" }, { \"key\": \"battery\" }, { \"key\": \"unknown\" } ] },");
        SignIn();
        // ConfigLoader.init is awaited so the list is loaded before the icons wake and read it.
        Assert.True(Engine.RunUntil(() => ConfigLoader.init));
        var icons = AddIcons();

        Assert.True(((Image)icons.Get("compassImage")).gameObject.activeSelf);
        Assert.True(((Image)icons.Get("batteryImage")).gameObject.activeSelf);
        Assert.False(((Image)icons.Get("gpsImage")).gameObject.activeSelf);
        Assert.False(((Image)icons.Get("adminImage")).gameObject.activeSelf);
    }
}

/// <summary>D5: written and spoken warnings, one banner at a time.</summary>
public class JobsCDEWarningTests : JobsCDETest
{
    /// <summary>
    /// The banner that the warning tests check. AddBanner sets it up.
    /// </summary>
    MessageDisplay display;

    void AddBanner()
    {
        // The sound must be on, or the warning's voice clip would not be played.
        SoundOn();
        // WarningMessages is woken before the banner so the banner has a source of warnings.
        Wake(Wire(Held<WarningMessages>("WarningMessages")));
        display = Held<MessageDisplay>("MessageDisplay");
        display.bg = AddUI<Image>("Background", display.transform);
        // The box starts inactive; it is shown only while a warning is up.
        display.box = Child("Box", display.transform, false);
        display.boxText = AddUI<TextMeshProUGUI>("BoxText", display.box.transform);
        // Wire leaves bg, box and boxText as set and fills the rest, including the sprites such as
        // green.
        Wake(Wire(display));
        Engine.Frame();
    }

    [Fact]
    public void TheDronesAutoFlightStartShowsAGreenBannerWithItsVoiceForThreeSeconds()
    {
        SignInWithDrone();
        AddBanner();

        // dest_start shows "Auto Fly Start" on the green background and plays its clip. The clip's
        // name comes from Wire, which names each audio clip after its field.
        Say("dest_start");

        Assert.True(display.box.activeSelf);
        Assert.Equal("Auto Fly Start", display.boxText.text);
        Assert.Same(display.green, display.bg.sprite);
        Assert.Equal("AutoFlyStartClip", SoundManager.instance.efxSource.clip.name);
        // The banner is still up at 2.8 s and gone at 3.1 s, so it stays up for about three
        // seconds.
        Engine.Seconds(2.8f);
        Assert.True(display.box.activeSelf);
        Engine.Seconds(0.3f);
        Assert.False(display.box.activeSelf);
    }

    [Fact]
    public void WarningsWaitTheirTurnAndARepeatOfAWaitingOneIsDropped()
    {
        SignInWithDrone();
        AddBanner();

        // dest_reached waits behind the banner on screen. Its repeat, which arrives while it is
        // still waiting, is dropped.
        Say("dest_start");
        Say("dest_reached");
        Say("dest_reached");
        Assert.Equal("Auto Fly Start", display.boxText.text);

        // At 3.1 s the waiting warning is showing. At 6.2 s it is gone, and at 6.7 s no dropped
        // repeat has appeared.
        Engine.Seconds(3.1f);
        Assert.True(display.box.activeSelf);
        Assert.Equal("Destination Reached", display.boxText.text);
        Engine.Seconds(3.1f);
        Assert.False(display.box.activeSelf);
        Engine.Seconds(0.5f);
        Assert.False(display.box.activeSelf);
    }
}

/// <summary>D6: the mission clock.</summary>
public class JobsCDEMissionClockTests : JobsCDETest
{
    TimeDisplay AddClock()
    {
        var clock = Held<TimeDisplay>("TimeDisplay");
        // The clock uses legacy UI Text fields, which Wire does not fill, so both are set by hand.
        clock.Set("timeText", AddUI<Text>("Time", clock.transform)).Set("missiontimeText", AddUI<Text>("MissionTime", clock.transform));
        Wake(clock);
        Engine.Frame();
        return clock;
    }

    [Fact]
    public void TheServerTimerShowsTheElapsedAndTheRemainingMissionTime()
    {
        // The mission objects reply gains a 600-second limit, which the remaining time is counted
        // from.
        EditData("missionobjects.json", "\"objects\": []", "\"missionTimeLimit\": 600,\n  \"objects\": []");
        SignInWithDrone();
        var clock = AddClock();

        // 130 seconds elapsed shows as "2:10". 600 - 130 = 470 seconds remaining shows as "7:50".
        Ext("timer", Obj(("seconds", 130)));

        Assert.Equal("2:10", ((Text)clock.Get("timeText")).text);
        Assert.Equal("7:50", ((Text)clock.Get("missiontimeText")).text);
        Assert.Equal(130, TimeDisplay.serverTimer);
    }

    [Fact]
    public void TheTimerRunningOutEndsTheMission()
    {
        SignInWithDrone();
        AddClock();
        int ended = 0;
        // The handler counts M_MissionEnded events and is unsubscribed in finally.
        Action<IEvent> onEnded = e => ended++;
        EventBus.Instance.Subscribe<M_MissionEnded>(onEnded);
        try
        {
            // One second left does not end the mission. A negative time ends it once and shows the
            // timer as 0.
            Ext("timer", Obj(("seconds", 1)));
            Assert.Equal(0, ended);
            Ext("timer", Obj(("seconds", -3)));
            Assert.Equal(1, ended);
            Assert.Equal(0, TimeDisplay.serverTimer);
        }
        finally { EventBus.Instance.Unsubscribe<M_MissionEnded>(onEnded); }
    }
}

/// <summary>D7: the weather report.</summary>
public class JobsCDEWeatherTests : JobsCDETest
{
    /// <summary>
    /// A backend weather reply in metric units. The tests expect 20 °C as 68.0°F, 5 m/s as 11.2 mph
    /// or 18.0 kph, and 10000 m as 6.2 mi or 10.0 km.
    /// </summary>
    const string Report = "{ \"success\": 1, \"info\": { \"temperature\": 20, \"windspeed\": 5, \"visibility\": 10000, \"clouds\": 40, " +
        "\"clouds_ceilingM\": 450, \"clouds_ceilingFT\": 1476, \"humidity\": 60, \"rain\": 10, \"wind_deg\": \"NW\" } }";

    WeatherReport AddReport()
    {
        var report = Held<WeatherReport>("WeatherReport");
        // The report object starts hidden. It is shown once a report has arrived.
        report.Set("reportObject", Child("Report", report.transform, false));
        Wake(Wire(report));
        return report;
    }

    static string Shown(WeatherReport r, string field) => ((TMP_Text)r.Get(field)).text;

    [Fact]
    public void TheWeatherReportShowsInTheRoomsUnits()
    {
        // getWeather.json is written before sign-in so that the backend's weather request gets
        // this reply.
        File.WriteAllText(Path.Combine(data, "getWeather.json"), Report);
        SignInWithDrone();
        var report = AddReport();
        // The second argument gives RunUntil a larger limit, because the weather request takes a
        // while to return.
        Assert.True(Engine.RunUntil(() => ((GameObject)report.Get("reportObject")).activeSelf, 200));

        Assert.Equal("68.0°F", Shown(report, "temparatureText"));
        Assert.Equal("11.2mph", Shown(report, "windText"));
        Assert.Equal("6.2mi", Shown(report, "visibilityText"));
        Assert.Equal("1476ft", Shown(report, "cloudsCeilingText"));
        Assert.Equal("40%", Shown(report, "cloudsText"));
        Assert.Equal("NW", Shown(report, "windDirectionText"));
        Assert.Equal("60%", Shown(report, "humidityText"));
        Assert.Equal("10%", Shown(report, "rainText"));

        // Switching to metres redraws the report already shown. Cloud ceiling switches from
        // clouds_ceilingFT to clouds_ceilingM.
        Say("compass_lag", Obj(("video_lag", 0.5), ("compass", 0), ("arAlt", 0), ("units", true)));
        Assert.Equal("20 °C", Shown(report, "temparatureText"));
        Assert.Equal("18.0kph", Shown(report, "windText"));
        Assert.Equal("10.0km", Shown(report, "visibilityText"));
        Assert.Equal("450m", Shown(report, "cloudsCeilingText"));
    }

    [Fact]
    public void NoReportFromTheBackendLeavesThePanelHidden()
    {
        // With no getWeather reply written, no report arrives and the panel stays hidden after two
        // seconds.
        SignInWithDrone();
        var report = AddReport();
        Engine.Seconds(2f);
        Assert.False(((GameObject)report.Get("reportObject")).activeSelf);
    }

    [Fact]
    public void InARaceTheReportComesFromTheOtherSeat()
    {
        // In race mode the report comes from the other seat's message, not from the backend.
        Reply("\"pilotType\": \"pilot\"", "\"Mode\": \"Race\",\n    \"pilotType\": \"pilot\"");
        SignInWithDrone();
        var report = AddReport();
        Engine.Frame();

        // The whole report JSON travels as one string under "report".
        Say("WeatherReport", Obj(("report", Report)));

        Assert.True(((GameObject)report.Get("reportObject")).activeSelf);
        Assert.Equal("68.0°F", Shown(report, "temparatureText"));
    }
}

/// <summary>D9: the mission name as the cockpit title.</summary>
public class JobsCDETitleTests : JobsCDETest
{
    [Fact]
    public void TheCockpitTitleIsTheMissionsName()
    {
        SignIn();
        var title = Held<CockpitTitleText>("Title");
        // The TextMeshProUGUI is added before waking, so the title component finds its text when
        // it wakes.
        title.gameObject.AddComponent<TextMeshProUGUI>();
        Wake(title);
        Engine.Frame();
        // "Free flight" is the mission name from the sign-in data.
        Assert.Equal("Free flight", title.GetComponent<TMP_Text>().text);
    }
}

/// <summary>D3: the attitude and altitude ladders and the radar, switched by their buttons.</summary>
public class JobsCDELadderTests : JobsCDETest
{
    [Fact]
    public void TheRadarAndAltitudeButtonsChangeTheScalesAndTheDronesTelemetryMovesTheInstruments()
    {
        SignInWithDrone();
        var hud = Held<DroneUIManager>("DroneUI");
        // The radar gets four value labels on each side. The test reads the right ones for its
        // scale.
        var radar = Held<RadarDisplay>("Radar", hud.transform);
        radar.rightValues = Enumerable.Range(0, 4).Select(i => (TMP_Text)AddUI<TextMeshProUGUI>("Right" + i, radar.transform)).ToArray();
        radar.leftValues = Enumerable.Range(0, 4).Select(i => (TMP_Text)AddUI<TextMeshProUGUI>("Left" + i, radar.transform)).ToArray();
        var ladder = Held<Lader>("AltitudeLadder", hud.transform);
        // Five ladder ticks, each with a TextMeshPro and a LaderItem, stand in the altitude
        // ladder.
        for (int i = 0; i < 5; i++)
        {
            var item = new GameObject("Tick" + i, typeof(RectTransform));
            item.transform.SetParent(ladder.transform, false);
            item.AddComponent<TextMeshPro>();
            item.AddComponent<LaderItem>();
        }
        ladder.m_ValueText = AddUI<TextMeshProUGUI>("AltitudeValue", ladder.transform);
        var speed = Held<Lader>("SpeedLadder", hud.transform);
        speed.m_ValueText = AddUI<TextMeshProUGUI>("SpeedValue", speed.transform);
        hud.radarDiplay = radar;
        hud.altitudeLader = ladder;
        hud.speedLader = speed;
        // Wire fills the HUD's remaining fields, including the radar drone and yaw transforms that
        // the telemetry moves.
        Wire(hud);
        // Button wires the HUD's SwitchDistMode and SwitchAltMode to buttons, as the scene's
        // buttons are wired.
        var distButton = Button("DistMode", hud.transform, hud, nameof(DroneUIManager.SwitchDistMode));
        var altButton = Button("AltMode", hud.transform, hud, nameof(DroneUIManager.SwitchAltMode));
        // The ladders and radar wake before the HUD, so they are ready when the HUD wakes.
        Wake(ladder);
        Wake(speed);
        Wake(radar);
        Wake(hud);
        Engine.Frame();
        // The radar starts at 5 per step: 5, 10, 15, 20.
        Assert.Equal(new[] { "5", "10", "15", "20" }, radar.rightValues.Select(t => t.text));

        // One press switches the radar to 50 per step on the right, with matching negative values
        // on the left.
        distButton.Click();
        Assert.Equal(new[] { "50", "100", "150", "200" }, radar.rightValues.Select(t => t.text));
        Assert.Equal(new[] { "-50", "-100", "-150", "-200" }, radar.leftValues.Select(t => t.text));
        // The altitude button sets the ladder scale to 100, and a tick reads "- 100".
        altButton.Click();
        Assert.Equal(100f, ladder.scale);
        Assert.Contains("- 100", ladder.GetComponentsInChildren<LaderItem>().Select(t => t.m_TmpText.text));

        // A second press of the distance button returns the radar to 5 per step.
        distButton.Click();
        Assert.Equal(new[] { "5", "10", "15", "20" }, radar.rightValues.Select(t => t.text));

        // The drone's telemetry: 30 m out on the radar (zoomed out to 25 per step), 30.48 m up, 7.5 speed, yawed 90 degrees.
        Ext("xy", Obj(("lng", 0.005), ("lat", 0.005), ("alt", 30.48), ("rId", 1), ("x", 30.0), ("y", 0.0)));
        Ext("s_xyz", Obj(("sD", 12.0), ("speed", 7.5)));
        // A yaw of pi/2 radians (90 degrees) turns the yaw marker to 270 degrees on z.
        Say("rpy", Obj(("pitch", 0.0), ("roll", 0.0), ("yaw", Math.PI / 2)));
        Engine.Seconds(1);
        Assert.Equal(new[] { "25", "50", "75", "100" }, radar.rightValues.Select(t => t.text));
        Assert.Equal(0.6f, hud.radarDroneTrans.localPosition.x, 2);
        Assert.Equal(100f, ladder.targetValue, 1);
        // A speed of 7.5 shows as "7".
        Assert.Equal("7", speed.m_ValueText.text);
        Assert.Equal(270f, hud.yawTrans.localEulerAngles.z, 0);

        // Set to 10 by hand with the drone back near the origin, the radar zooms in by fifths and stops at 1.
        distButton.Click();
        distButton.Click();
        for (int step = 0; step < 2; step++)
            Ext("xy", Obj(("lng", 0.005), ("lat", 0.005), ("alt", 30.48), ("rId", 1), ("x", 1.0), ("y", 0.0)));
        Assert.Equal(new[] { "5", "10", "15", "20" }, radar.rightValues.Select(t => t.text));
    }
}

/// <summary>D8: rotor sound and spoken input and gimbal cues.</summary>
public class JobsCDESoundTests : JobsCDETest
{
    [Fact]
    public void TheDronesGimbalAndMovementPlayTheirCuesAndSpinTheRotors()
    {
        SignInWithDrone();
        // Cues play only while the sound is on.
        SoundOn();
        // The input control and voice commands are woken. The cues in this test come from them.
        Wake(Wire(Held<InputCotrol>("InputControl")));
        Wake(Wire(Held<VoiceCommandsManager>("VoiceCommands")));
        var sounds = Held<DroneSoundManager>("DroneSound");
        var rotors = new List<AudioSource>();
        // Four rotors, each with an AudioSource and a DroneEngineSound set into the sound
        // manager's field of the same name.
        foreach (var r in new[] { "frontLeft", "frontRight", "backLeft", "backRight" })
        {
            var rotor = Child(r, sounds.transform);
            rotors.Add(rotor.AddComponent<AudioSource>());
            sounds.Set(r, rotor.AddComponent<DroneEngineSound>());
        }
        Wake(sounds);
        Engine.Seconds(0.5f);
        // Idle pitch is read after half a second, once the rotors have started.
        float idlePitch = rotors[0].pitch;

        // A tilt of 10 plays the tilt-up cue.
        Say("pt_vset", Obj(("tilt", 10), ("pan", 0)));
        Assert.Equal("tiltUpClip", SoundManager.instance.efxSource.clip.name);

        // multi with gaz -60 from a pilot plays the move-up cue and raises every rotor's pitch
        // more than 0.1 above idle within 0.5 s.
        Say("multi", Obj(("yaw", 0), ("roll", 0), ("pitch", 0), ("gaz", -60), ("ut", (int)CrewRole.PILOT)));
        Assert.Equal("move_upClip", SoundManager.instance.efxSource.clip.name);
        Engine.Seconds(0.5f);
        Assert.All(rotors, r => Assert.True(r.pitch > idlePitch + 0.1f, "rotor pitch " + r.pitch));

        // The rotors settle; the take-off command spins them up with the take-off sound.
        Engine.Seconds(3);
        Assert.All(rotors, r => Assert.True(r.pitch < idlePitch + 0.1f, "rotor pitch " + r.pitch));
        // The take-off command plays its sound and spins the rotors up again.
        Say("t1");
        Assert.Equal("takeoffClip", SoundManager.instance.efxSource.clip.name);
        Engine.Seconds(0.5f);
        Assert.All(rotors, r => Assert.True(r.pitch > idlePitch + 0.1f, "rotor pitch " + r.pitch));
    }

    // D8: a gimbal cue does not cut into the one still being spoken, and plays once that one has ended.
    [Fact]
    public void AGimbalCueWaitsForThePreviousOneToEnd()
    {
        SignInWithDrone();
        SoundOn();
        Wake(Wire(Held<VoiceCommandsManager>("VoiceCommands")));
        Engine.Frame();

        // The second tilt arrives while the 0.1 s tilt-up clip is still playing, so the tilt-up
        // clip stays.
        Say("pt_vset", Obj(("tilt", 10), ("pan", 0)));
        Say("pt_vset", Obj(("tilt", -10), ("pan", 0)));
        Assert.Equal("tiltUpClip", SoundManager.instance.efxSource.clip.name);
        // After 0.1 s the first cue has ended, and the next tilt-down plays.
        Engine.Seconds(0.1f);
        Say("pt_vset", Obj(("tilt", -10), ("pan", 0)));
        Assert.Equal("tiltDownClip", SoundManager.instance.efxSource.clip.name);
    }

    // D8: the other seat's press on the sound toggle (its button message) switches this seat's sound on, so cues play.
    [Fact]
    public void TheOtherSeatsPressOnTheSoundToggleTurnsTheSoundOn()
    {
        SignInWithDrone();
        // The toggle starts off, so without the replayed press the tilt cue would stay silent.
        var toggle = AddSoundToggle(false);
        Wake(Wire(Held<VoiceCommandsManager>("VoiceCommands")));
        Engine.Frame();

        // The drone replays a press of the toggle's own id. Within half a second this seat's sound
        // is on.
        Say("button", Obj(("id", toggle.buttonID), ("op", 1)));
        Engine.Seconds(0.5f);
        Assert.True(toggle.onObject.activeSelf);
        Say("pt_vset", Obj(("tilt", 10), ("pan", 0)));
        // The ?. keeps the check from throwing when no clip has been set.
        Assert.Equal("tiltUpClip", SoundManager.instance.efxSource.clip?.name);
    }
}

/// <summary>Builds the pilot's cockpit panel as the cockpit holds it.</summary>
public abstract class JobsCDEPilotTest : JobsCDETest
{
    protected PilotCockpitUI pilot;

    protected PilotCockpitUI AddPilotPanel()
    {
        // The warnings component is woken first. The pilot panel is given it below.
        var warnings = Wake(Wire(Held<WarningMessages>("WarningMessages")));
        pilot = Held<PilotCockpitUI>("PilotCockpitUI");
        // Eleven collection displays, each an Image with a Progress Text and a wired
        // PowerUpCollect, set into the panel's fields of the same names.
        foreach (var f in new[] { "sheildFrontCollect", "sheildBackCollect", "sheildLeftCollect", "sheildRightCollect", "scanCollect",
                                  "powerCollect", "healthCollect", "ammoCollect", "powerCollect360", "healthCollect360", "ammoCollect360" })
        {
            var p = AddUI<Image>(f, pilot.transform);
            AddUI<Text>("Progress", p.transform);
            pilot.Set(f, Wire(p.gameObject.AddComponent<PowerUpCollect>()));
        }
        // The three preset highlights are set as the RectTransforms of their Images. The preset
        // test compares these Images' sprites.
        foreach (var f in new[] { "p1Rect", "p2Rect", "p3Rect" }) pilot.Set(f, AddUI<Image>(f, pilot.transform).rectTransform);
        pilot.Set("raceEndResults", Wire(AddUI<RaceEndResults>("RaceEndResults", pilot.transform)));
        pilot.joystick = AddUI<RectTransform>("Joystick", pilot.transform);
        // The controls start hidden, so a test can see them appear once control is on.
        pilot.controlObject = Child("Controls", pilot.transform, false);
        pilot.warnigMessages = warnings;
        Wake(Wire(pilot));
        Engine.Frame();
        return pilot;
    }

    /// <summary>The drone reports the take-off done and the server turns the controls on.</summary>
    protected void TakeOffAndEnableControls()
    {
        // takeoffstatus reports the take-off done, then cmdstatus with s 1 turns the controls on.
        // Flying by hand needs both.
        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Say("cmdstatus", Obj(("s", 1)));
    }

    /// <summary>
    /// Every multi payload the program sent, in order. Tests read the last one for the current
    /// stick values.
    /// </summary>
    protected List<ISFSObject> Multi() => heard.Where(h => h.name == "multi").Select(h => h.data).ToList();
}

/// <summary>E1, E9: flying by hand with the keyboard and the gamepad, and the disk mirrored on the partner's panel.</summary>
public class JobsCDEFlyTests : JobsCDEPilotTest
{
    [Fact]
    public void AfterTakeOffTheKeysFlyTheDroneAndTheDiskIsSharedWithTheRoom()
    {
        SignInWithDrone();
        // This seat is set as the left-seat pilot before the panel wakes.
        SetRoomVar("left_seat_pilot_type", "pilot");
        AddPilotPanel();
        Assert.False(pilot.controlObject.activeSelf);

        TakeOffAndEnableControls();
        Assert.True(pilot.controlObject.activeSelf);
        // W and F give roll -100 and gaz -100, with yaw 0 and the pilot's role in ut.
        Input.Press(KeyCode.W);
        Input.Press(KeyCode.F);
        Engine.Seconds(0.3f);

        var move = Multi().Last();
        Assert.Equal(-100, move.GetInt("roll"));
        Assert.Equal(-100, move.GetInt("gaz"));
        Assert.Equal(0, move.GetInt("yaw"));
        Assert.Equal((int)CrewRole.PILOT, move.GetInt("ut"));
        // The disk position is sent to the room as well. W gives ty 1.
        Assert.Equal(1f, Heard("inputDisk").GetFloat("ty"));

        // Releasing the keys sends a multi with zero roll and gaz, so the drone stops.
        Input.Release(KeyCode.W);
        Input.Release(KeyCode.F);
        Engine.Seconds(0.3f);
        Assert.Equal(0, Multi().Last().GetInt("roll"));
        Assert.Equal(0, Multi().Last().GetInt("gaz"));
    }

    [Fact]
    public void BeforeTakeOffTheKeysSendNothing()
    {
        SignInWithDrone();
        SetRoomVar("left_seat_pilot_type", "pilot");
        AddPilotPanel();
        // The controls are on but no take-off was reported, so W sends no multi at all.
        Say("cmdstatus", Obj(("s", 1)));

        Input.Press(KeyCode.W);
        Engine.Seconds(0.5f);
        Assert.Empty(Multi());
    }

    [Fact]
    public void ThePartnersDiskMovesOnThisPanelWhileTheOtherSeatHasControl()
    {
        SignInWithDrone();
        AddPilotPanel();
        // control 1 hands control to the other seat, which stops this seat from sharing commands.
        SetRoomVar("control", 1);
        TakeOffAndEnableControls();
        Assert.False(GameManager.shareAllCommands);

        // The partner's disk is drawn on this panel. The joystick moves to (40, -20) within one
        // second.
        Say("inputDisk", Obj(("x", 40f), ("y", -20f), ("tx", 1f), ("ty", 0f)));
        Engine.Seconds(1f);

        Assert.Equal(40f, pilot.joystick.localPosition.x, 1);
        Assert.Equal(-20f, pilot.joystick.localPosition.y, 1);
        Assert.Equal(31f, ((RectTransform)pilot.Get("thumbPos")).localPosition.x, 1);
        // Keys send nothing while the other seat has control.
        Input.Press(KeyCode.W);
        Engine.Seconds(0.3f);
        Assert.Empty(Multi());
    }

    [Fact]
    public void TheGamepadsStickMovesTheHighlightAndButtonOneZoomsOnTheFocusedZoomButton()
    {
        // ConfiguredCockpit lists the zoom control, so its button exists in the cockpit.
        var zoom = ((GameObject)ConfiguredCockpit(Zoom).Get("camerazoomButton")).GetComponent<ZoomControl>();
        var menu = Held<SwipeThroughButtons>("Menu");
        var first = AddUI<Button>("First", menu.transform).gameObject.AddComponent<SelectableCustom>();
        var second = AddUI<Button>("Second", menu.transform).gameObject.AddComponent<SelectableCustom>();
        // Placing the second button to the right of the first, with first.selectOnRight set to it,
        // makes a rightward stick move select it.
        second.transform.position = new Vector3(100, 0, 0);
        first.selectOnRight = second;
        var frame = AddUI<RectTransform>("Frame", menu.transform);
        Wake(menu.Set("selectionTransform", frame).Set("currentSelectable", first));
        var gamepad = Find<RalveLixInputManager>();
        Engine.Frame();

        // A mostly rightward left stick moves the highlight frame onto the second button.
        gamepad.input.Drone.LeftStick.Set(new Vector2(0.9f, 0.2f));
        Engine.Frame();
        Assert.Equal(second.transform.position, frame.position);

        // The zoom-in button is selected first, so ButtonOne zooms in by 10 and the room hears it.
        ExecuteEvents.Execute(zoom.zoomInObject, new BaseEventData(null), ExecuteEvents.selectHandler);
        gamepad.input.Drone.ButtonOne.Set(1f);
        Assert.Equal(10, Heard("zoom")?.GetInt("val"));
    }

    [Fact]
    public void ThePilotsSelectButtonTurnsTheSticksToTheCameraAndBack()
    {
        SignInWithDrone();
        var gamepad = Find<RalveLixInputManager>();
        Engine.Frame();
        var toCamera = new List<Vector2>();
        // RightStickFallback is static, and the list gets what the right stick sends to the
        // camera.
        RalveLixInputManager.RightStickFallback += toCamera.Add;

        // A press and release of Select turns the sticks to the camera, so the right stick's value
        // goes to the camera.
        gamepad.input.Drone.Select.Set(1f);
        gamepad.input.Drone.Select.Set(0f);
        gamepad.input.Drone.RightStick.Set(new Vector2(0.5f, 0f));
        Assert.Equal(new[] { new Vector2(0.5f, 0f) }, toCamera);

        // Pressing Select again turns the sticks back. The camera gets one zero vector, and the
        // later stick movement is not passed on.
        gamepad.input.Drone.Select.Set(1f);
        gamepad.input.Drone.RightStick.Set(new Vector2(0f, 0.5f));
        Assert.Equal(new[] { new Vector2(0.5f, 0f), Vector2.zero }, toCamera);
    }

    [Fact]
    public void InTheFlatCockpitTheGamepadFliesStopsOnReleaseIgnoresSmallDriftAndSelectTurnsTheSticksToTheCamera()
    {
        SignInToCockpit();
        JoinDrone();
        var gamepad = Find<RalveLixInputManager>();
        TakeOffAndEnableControls();

        // Full left on the left stick sends yaw -100, and releasing it sends 0.
        gamepad.input.Drone.LeftStick.Set(new Vector2(-1f, 0f));
        Engine.Seconds(0.3f);
        Assert.Equal(-100, Multi().Last().GetInt("yaw"));
        gamepad.input.Drone.LeftStick.Set(Vector2.zero);
        Engine.Seconds(0.3f);
        Assert.Equal(0, Multi().Last().GetInt("yaw"));
        // -0.1 is drift, so yaw stays 0.
        gamepad.input.Drone.LeftStick.Set(new Vector2(-0.1f, 0f));
        Engine.Seconds(0.3f);
        Assert.Equal(0, Multi().Last().GetInt("yaw"));

        var toCamera = new List<Vector2>();
        RalveLixInputManager.RightStickFallback += toCamera.Add;
        // Select turns the sticks to the camera in the flat cockpit as well.
        gamepad.input.Drone.Select.Set(1f);
        gamepad.input.Drone.RightStick.Set(new Vector2(0.5f, 0f));
        Assert.Equal(new[] { new Vector2(0.5f, 0f) }, toCamera);
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }
}

/// <summary>E2: take off, return home and land with the one button, and with the pilot panel's take-off button.</summary>
public class JobsCDETakeoffTests : JobsCDEPilotTest
{
    TakeoffLanding button;

    void AddButton()
    {
        SoundOn();
        Wake(Wire(Held<WarningMessages>("WarningMessages")));
        button = Held<TakeoffLanding>("TakeoffLanding");
        button.gameObject.AddComponent<Image>();
        var b = button.gameObject.AddComponent<Button>();
        // AddPersistentListener wires the button's click to OnClicked, as the scene's button is
        // wired.
        b.onClick.AddPersistentListener(button, nameof(TakeoffLanding.OnClicked));
        Wake(Wire(button));
        Engine.Frame();
    }

    /// <summary>
    /// Press clicks the Button, and Look names the sprite the button shows.
    /// </summary>
    void Press() => button.GetComponent<Button>().Click();
    string Look() => button.GetComponent<Image>().sprite.name;

    [Fact]
    public void TakeOffThenReturnHome()
    {
        SignInWithDrone();
        AddButton();

        // Before take-off a press sends t1. A second press while waiting sends no second t1.
        Press();
        Assert.Contains(heard, h => h.name == "t1");
        Press();
        Assert.Equal(1, heard.Count(h => h.name == "t1"));

        // After the take-off report the button shows home, and a press sends emission with status
        // 2.
        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Assert.Equal("homeSprite", Look());
        Press();
        Assert.Equal(2, Heard("emission").GetInt("status"));
    }

    [Fact]
    public void TheServersLandingStepsCancelOrConfirmTheLanding()
    {
        // The landing steps are checked inside the cockpit scene.
        SignInWithDrone();
        Say("sendNext");
        RunUntilScene("cockpit");
        AddButton();
        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Say("cmdstatus", Obj(("s", 1)));

        // In the cockpit the return's sound also pulses the gamepad.
        Say("returnhome", Obj(("s", 1)));
        Assert.Equal("cancelLandSprite", Look());
        Assert.False(SmartfoxManager.instance.isControlsEnabled);
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
        Press();
        Assert.Contains(heard, h => h.name == "cancelReturnHome");

        // confirm_landing shows the land look, and a press sends confirmland with status 1.
        Say("confirm_landing");
        Assert.Equal("landSprite", Look());
        Press();
        Assert.Equal(1, Heard("confirmland").GetInt("status"));
    }

    [Fact]
    public void AFailedTakeOffWarnsAndOffersTakeOffAgain()
    {
        SignInWithDrone();
        AddButton();
        WarningMessage shown = null;
        // The handler keeps the last non-null warning, because a null passed later would otherwise
        // clear it.
        Action<WarningMessage> onShown = w => shown = w ?? shown;
        WarningMessages.UpdateMessageUI += onShown;
        try
        {
            Press();
            // A take-off status with s 0 and t -1 is a failure: the button offers take-off again
            // and a "Takeoff Error" warning is raised.
            Say("takeoffstatus", Obj(("s", 0), ("t", -1)));
            Assert.Equal("takeoffSprite", Look());
            Assert.Equal("Takeoff Error", shown?.Text);
            // The second press sends another t1, so two in all.
            Press();
            Assert.Equal(2, heard.Count(h => h.name == "t1"));
        }
        finally { WarningMessages.UpdateMessageUI -= onShown; }
    }

    // Outside a race the cockpit holds no race controller: Home sends the return alone (the race's own path, with its figures,
    // is the race cockpit's: see the race tests).
    [Fact]
    public void InFreeFlightTheConfiguredButtonsHomeSendsTheReturnAlone()
    {
        // The configured buttons list takeoffland. Its button's TakeoffLanding is then pressed in
        // the cockpit.
        var loader = ConfiguredCockpit("{ \"key\": \"buttons\", \"elements\": [ { \"key\": \"takeoffland\" } ] }");
        button = ((GameObject)loader.Get("takeofflandButton")).GetComponent<TakeoffLanding>();
        Engine.Frame();
        Press();
        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Press();
        // The JSON comparison requires the emission to hold only status 2, with nothing else.
        Assert.Equal(Obj(("status", 2)).ToJson(), Heard("emission").ToJson());
        // A return home in free flight does not complete the mission.
        Assert.False(GameStateManager.instace.isMissionCompleted);
    }

    [Fact]
    public void InARaceTheButtonDoesNothing()
    {
        // In race mode the button sends neither t1 nor emission, before or after take-off.
        Reply("\"pilotType\": \"pilot\"", "\"Mode\": \"Race\",\n    \"pilotType\": \"pilot\"");
        SignInWithDrone();
        AddButton();
        Press();
        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Press();
        Assert.DoesNotContain(heard, h => h.name == "t1" || h.name == "emission");
    }

    [Fact]
    public void ThePilotPanelsTakeOffButtonTakesOffThenLandsHoldingInputTwoSecondsAndTakesOffAgainAfterTheDroneLands()
    {
        SignInWithDrone();
        SetRoomVar("left_seat_pilot_type", "pilot");
        SoundOn();
        // The input control is kept, so the input lock after landing can be checked.
        var control = Wake(Wire(Held<InputCotrol>("InputControl")));
        AddPilotPanel();
        var takeOff = Button("TakeOff", pilot.transform, pilot, nameof(PilotCockpitUI.OnTakeOffClick));

        // The first click takes off: t1 and the take-off clip.
        takeOff.Click();
        Assert.Contains(heard, h => h.name == "t1");
        Assert.Equal("takeoffClip", SoundManager.instance.efxSource.clip.name);

        // The second click lands: t0, the land clip, and input off.
        takeOff.Click();
        Assert.Contains(heard, h => h.name == "t0");
        Assert.Equal("landClip", SoundManager.instance.efxSource.clip.name);
        Assert.False(control.isInputActive);
        // Input is still off at 1.9 s and back on at 2.1 s, so landing holds input for about two
        // seconds.
        Engine.Seconds(1.9f);
        Assert.False(control.isInputActive);
        Engine.Seconds(0.2f);
        Assert.True(control.isInputActive);

        // Once the drone reports it has landed, the button takes off again.
        Say("t0");
        Assert.False(SmartfoxManager.instance.isTakeOff);
        takeOff.Click();
        Assert.Equal(2, heard.Count(h => h.name == "t1"));
    }
}

/// <summary>Q3, Q4: the pilot panel's presets and the presets' settings that the configured settings button opens, in the cockpit.</summary>
public class JobsCDEPresetTests : JobsCDETest
{
    /// <summary>A cockpit configuration listing the settings button, which opens the presets' settings.</summary>
    const string Settings = "{ \"key\": \"buttons\", \"elements\": [ { \"key\": \"settings\" } ] }";

    // Q3: with the shipped presets, key 2 sends the second preset (its sideways and forward speeds crossed) and lights it;
    // the other seat's choice moves the light.
    [Fact]
    public void Key2SendsTheSecondPresetAndTheOtherSeatsChoiceMovesTheHighlight()
    {
        SignInWithDrone();
        Say("sendNext");
        RunUntilScene("cockpit");
        // The pilot panel of the loaded cockpit, whose highlights show the chosen preset.
        var pilot = Find<PilotCockpitUI>();
        // Builds three characters, x where the preset rect's image shows the selected sprite and .
        // elsewhere. "x.." means the first preset is lit.
        string Lit() => string.Concat(new[] { "p1Rect", "p2Rect", "p3Rect" }.Select(f => ((RectTransform)pilot.Get(f)).GetComponent<Image>().sprite == pilot.Get("presetSelected") ? "x" : "."));
        // Once the shipped presets are loaded, the program sends a preset_change, which the test
        // waits for.
        Assert.True(Engine.RunUntil(() => Heard("preset_change") != null, 300));
        Assert.Equal("x..", Lit());

        // Key 2 is pressed and released one frame later.
        Input.Press(KeyCode.Alpha2);
        Engine.Frame();
        Input.Release(KeyCode.Alpha2);
        var sent = Heard("preset_change");
        // The second preset, index 1 named Normal, goes to the room with all its speeds.
        Assert.Equal(("Normal", 1, 50, 45, 40, 55, 10), (sent.GetUtfString("pilot_preset_name"), sent.GetInt("index"), sent.GetInt("left_right_speed"),
            sent.GetInt("forward_backward_speed"), sent.GetInt("up_down_speed"), sent.GetInt("rotation_speed"), sent.GetInt("drone_max_speeds")));
        Assert.Equal(".x.", Lit());

        // The other seat's preset_change with index 2 moves the light to the third preset. Nothing
        // is sent back.
        Say("preset_change", Obj(("index", 2)));
        Assert.Equal("..x", Lit());
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }

    // Q4, C3: the listed settings button opens the presets' settings with the shipped presets and sends the panel's state.
    [Fact]
    public void TheListedSettingsButtonOpensThePresetsAndSendsTheirState()
    {
        var loader = ConfiguredCockpit(Settings);
        var presets = Find<PresetSettings>();
        var panel = (GameObject)presets.Get("presetsObject");
        // Loading the shipped presets shows a rotation speed of 35. The test waits for that before
        // opening the panel.
        Assert.True(Engine.RunUntil(() => ((Text)presets.Get("rotationSpeedText")).text == "35", 300));
        Assert.False(panel.activeSelf);

        ((GameObject)loader.Get("settingsButton")).GetComponent<Button>().Click();
        Engine.Frames(2);
        Assert.True(panel.activeSelf);
        // The panel's state goes out as presetTab. It reaches the drone as an extension response
        // with state true and pr1 55.
        var state = extHeard.Last(e => e.cmd == "presetTab").data;
        Assert.True(state.GetBool("state"));
        Assert.Equal((byte)55, state.GetByte("pr1"));
    }

    // Q4: on the shipped presets, the panel's held forward/back "+" raises the value by one, sends it and turns Save on;
    // Close then warns and keeps the panel open until the warning's Cancel, and after Save posts the value the next Close
    // closes the panel and sends that state.
    [Fact]
    public void TheHeldPlusRaisesAValueThatCloseWarnsOfUntilSavePostsIt()
    {
        var loader = ConfiguredCockpit(Settings);
        var presets = Find<PresetSettings>();
        var panel = (GameObject)presets.Get("presetsObject");
        var value = (Text)presets.Get("forwardBackSpeedText");
        // The Save and Close buttons are read from the panel's private fields.
        var (save, close) = ((Button)presets.Get("saveButton"), (Button)presets.Get("closeButton"));
        // The forward/back speed starts at 30 from the shipped presets.
        Assert.True(Engine.RunUntil(() => value.text == "30", 300));
        ((GameObject)loader.Get("settingsButton")).GetComponent<Button>().Click();

        var plus = Find<EventTrigger>("ForwardBackSpeedPlus");
        // A press held for one frame, then released, raises the value once, to 31. The new value
        // is sent as pfb0 and Save becomes clickable.
        plus.OnPointerDown(new PointerEventData(null));
        Engine.Frame();
        plus.OnPointerUp(new PointerEventData(null));
        Engine.Seconds(0.5f);
        Assert.Equal("31", value.text);
        Assert.Equal((byte)31, extHeard.Last(e => e.cmd == "presetTab").data.GetByte("pfb0"));
        Assert.True(save.interactable);

        // With an unsaved change, Close keeps the panel open and shows the warning.
        close.Click();
        Assert.True(panel.activeSelf);
        var warning = (GameObject)presets.Get("closeWarningPopup");
        Assert.True(warning.activeSelf);
        // The warning's first button is Cancel, which closes only the warning.
        warning.GetComponentInChildren<Button>().Click();
        Assert.False(warning.activeSelf);
        // Save turns itself off and posts the presets. The backend answers 200 and logs the posted
        // JSON with 31.
        save.Click();
        Assert.False(save.interactable);
        Assert.True(Engine.RunUntil(() => Debug.Lines.Any(l => l.Contains("Status Code: 200")), 300));
        Assert.Contains(backend.Requests, r => r.Contains("action=clientupdateallpilotpresets"));
        Assert.Contains(Debug.Lines, l => l.Contains("\"forward_backward_speed\":31"));
        // After Save, Close closes the panel and sends presetTab with state false.
        close.Click();
        Assert.False(panel.activeSelf);
        Assert.False(extHeard.Last(e => e.cmd == "presetTab").data.GetBool("state"));
    }
}

/// <summary>E3: the virtual live camera of the cockpit.</summary>
public class JobsCDELiveCameraTests : JobsCDETest
{
    [Fact]
    public void TheLiveButtonShowsAndHidesTheVirtualCamera()
    {
        SignIn();
        var control = Held<InputCotrol>("InputControl");
        // The virtual camera starts inactive, with its render texture and target renderer set.
        control.virtualCamera = Child("VirtualCamera", control.transform, false).AddComponent<Camera>();
        control.targetRenderer = Child("Screen", control.transform).AddComponent<MeshRenderer>();
        control.virtualTexture = new RenderTexture(16, 16, 0);
        Wake(Wire(control));
        var live = Button("Live", control.transform, control, nameof(InputCotrol.OnLiveButtonClicked));

        // The live button shows the virtual camera and puts its texture on the screen material. A
        // second click hides it.
        live.Click();
        Assert.True(control.virtualCamera.gameObject.activeSelf);
        Assert.Same(control.virtualTexture, control.targetRenderer.material.mainTexture);
        live.Click();
        Assert.False(control.virtualCamera.gameObject.activeSelf);
    }
}

/// <summary>E3: the gamepad's sticks move the cockpit's stick models and send the stick commands.</summary>
public class JobsCDECockpitStickTests : JobsCDEPilotTest
{
    [Fact]
    public void AfterTheTakeOffHoldTheSticksTiltTheModelsAndSendTheirCommands()
    {
        SignInWithDrone();
        SetRoomVar("left_seat_pilot_type", "pilot");
        SoundOn();
        var control = Wake(Wire(Held<InputCotrol>("InputControl")));
        // The seat has two glows and two stick transforms, and the model manager is given this
        // seat as the current one.
        var seat = Held<DroneSeat>("Seat");
        seat.joystick1Glow = Child("Glow1", seat.transform);
        seat.joystick1Glow.AddComponent<MeshRenderer>();
        seat.joystick2Glow = Child("Glow2", seat.transform);
        seat.joystick2Glow.AddComponent<MeshRenderer>();
        seat.joystick1Trans = Child("Stick1", seat.transform).transform;
        seat.joystick2Trans = Child("Stick2", seat.transform).transform;
        var models = Held<DroneModelManager>("DroneModels");
        models.currentSeat = Wake(seat);
        Wake(models);
        AddPilotPanel();
        var gamepad = Find<RalveLixInputManager>();
        Engine.Frame();

        // After the take-off click, input stays held for a while, so the stick commands are not
        // sent yet.
        Button("TakeOff", pilot.transform, pilot, nameof(PilotCockpitUI.OnTakeOffClick)).Click();
        gamepad.input.Drone.LeftStick.Set(new Vector2(-1f, 0f));
        Assert.DoesNotContain(heard, h => h.name == "er1");

        // Once input is active, -0.9 on x tilts the first stick model to 360 - 45 * 0.9 = 319.5
        // degrees, a full stick being 45 degrees.
        Assert.True(Engine.RunUntil(() => control.isInputActive));
        gamepad.input.Drone.LeftStick.Set(new Vector2(-0.9f, 0f));
        Assert.Equal(360f - 45f * 0.9f, seat.joystick1Trans.localEulerAngles.z, 1);
        // The right stick's move sends er1 and em1.
        gamepad.input.Drone.RightStick.Set(new Vector2(0.1f, 0.8f));
        Engine.Frames(2);
        Assert.Contains(heard, h => h.name == "er1");
        Assert.Contains(heard, h => h.name == "em1");

        // A small left stick value sends er0 as the last message, apart from mouse messages.
        gamepad.input.Drone.LeftStick.Set(new Vector2(0.1f, 0f));
        Engine.Frames(2);
        Assert.Equal("er0", heard.Last(h => h.name != "mouse").name);
    }

    [Fact]
    public void InThe3DCockpitTheRoomsMultiPacketsMoveThisSeatsAndTheOtherPilotsStickModels()
    {
        XRManager.xrType = XRType.FirstPerson;
        SignInToCockpit();
        JoinDrone();
        // The 3D cockpit's scene holds both seats, so they are found by name.
        var thisSeat = Find<DroneSeat>("SeatLeft");
        var otherSeat = Find<DroneSeat>("SeatRight");
        TakeOffAndEnableControls();

        // The other pilot's multi with yaw 100 tilts the other seat's stick to 40 degrees. This
        // seat's stick stays at 0.
        Say("multi", Obj(("yaw", 100), ("pitch", 0), ("roll", 0), ("gaz", 0), ("ut", (int)CrewRole.PILOT)));
        Engine.Seconds(0.5f);
        Assert.Equal(40f, otherSeat.joystick1Trans.localEulerAngles.z, 0);
        Assert.Equal(0f, thisSeat.joystick1Trans.localEulerAngles.z, 0);

        // This seat's W tilts its own stick to 320 on x.
        Input.Press(KeyCode.W);
        Engine.Seconds(0.5f);
        Assert.Equal(360f - 40f, thisSeat.joystick1Trans.localEulerAngles.x, 0);
    }
}

/// <summary>E4: handing control to the other pilot seat.</summary>
public class JobsCDEControlHandoverTests : JobsCDEPilotTest
{
    /// <summary>Signs in as the left-seat pilot with the handover toggle (a button wired to its OnClicked).</summary>
    Button SignInWithHandover()
    {
        SignInWithDrone();
        SetRoomVar("left_seat_pilot_type", "pilot");
        var handover = Held<PilotControlUserChange>("ControlChange");
        handover.gameObject.AddComponent<Image>();
        var button = handover.gameObject.AddComponent<Button>();
        // The click is wired to OnClicked, as in the scene.
        button.onClick.AddPersistentListener(handover, nameof(PilotControlUserChange.OnClicked));
        Wake(Wire(handover));
        return button;
    }

    [Fact]
    public void AfterTakeOffThePilotHandsControlToTheOtherSeatAndTheDiskIconFollows()
    {
        var button = SignInWithHandover();
        var disk = Held<DroneDiskControl>("DiskControl");
        disk.Set("joyStickControlImage", AddUI<Image>("Control", disk.transform)).Set("joyStickImage", AddUI<Image>("Stick", disk.transform));
        Wake(Wire(disk));
        Engine.Frame();
        // Before take-off the handover toggle is not clickable.
        Assert.False(button.interactable);

        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Assert.True(button.interactable);
        // The click sets the room's control to 1, stops this seat sharing commands, and shows the
        // right disk icon and the off look.
        button.Click();
        Engine.Frames(2);

        Assert.Equal(1, varsHeard.Last(v => v.name == "control").room.GetVariable("control").GetIntValue());
        Assert.False(GameManager.shareAllCommands);
        Assert.Equal("rightSprite", ((Image)disk.Get("joyStickImage")).sprite.name);
        Assert.Equal("imageOff", button.GetComponent<Image>().sprite.name);

        // The room's control 0 gives control back: commands are shared again, with the left disk
        // icon and the on look.
        SetRoomVar("control", 0);
        Assert.True(GameManager.shareAllCommands);
        Assert.Equal("leftSprite", ((Image)disk.Get("joyStickImage")).sprite.name);
        Assert.Equal("imageOn", button.GetComponent<Image>().sprite.name);
    }

    // E4: after the server turns the controls off (which takes the control from this seat), the pilot's click takes
    // control back, and the toggle shows it at once.
    [Fact]
    public void AClickAfterTheServerTurnedTheControlsOffShowsTheControlTakenBack()
    {
        var button = SignInWithHandover();
        AddPilotPanel();
        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        // cmdstatus with s 0 turns the controls off, which also takes control from this seat.
        Say("cmdstatus", Obj(("s", 0)));
        Assert.False(GameManager.shareAllCommands);
        int sent = varsHeard.Count(v => v.name == "control");

        // The click shows the on look at once, and two frames later exactly one more control
        // update, with value 0, has gone out.
        button.Click();
        Assert.Equal("imageOn", button.GetComponent<Image>().sprite.name);
        Engine.Frames(2);
        Assert.Equal(sent + 1, varsHeard.Count(v => v.name == "control"));
        Assert.Equal(0, varsHeard.Last(v => v.name == "control").room.GetVariable("control").GetIntValue());
        Assert.Equal("imageOn", button.GetComponent<Image>().sprite.name);
    }
}

/// <summary>E5, C3: aiming the camera gimbal with the tilt buttons that the configuration lists.</summary>
public class JobsCDEGimbalTests : JobsCDETest
{
    [Fact]
    public void TheListedTiltButtonShowsAndHoldingTiltUpTiltsTheGimbalUntilReleasedAndTheElevationShows()
    {
        // Only tilt and zoom are listed. Of the eight configurable buttons, only these two are
        // active.
        var loader = ConfiguredCockpit("{ \"key\": \"buttons\", \"elements\": [ { \"key\": \"cameratilt\" }, { \"key\": \"camerazoom\" } ] }");
        Engine.Frame();
        var shown = new[] { "settingsButton", "takeofflandButton", "cameratiltButton", "camerazoomButton", "fpvcockpitButton",
            "changecontrolButton", "mobilecameraButton", "mobilecamerafovsettingButton" }.Where(f => ((GameObject)loader.Get(f)).activeSelf);
        Assert.Equal(new[] { "cameratiltButton", "camerazoomButton" }, shown);
        var tilt = ((GameObject)loader.Get("cameratiltButton")).GetComponent<CameraTiltControl>();
        var up = (GameObject)tilt.Get("tiltUp");
        var reset = (GameObject)tilt.Get("tiltReset");
        List<int> Tilts() => heard.Where(h => h.name == "pt_vset").Select(h => h.data.GetInt("tilt")).ToList();

        // Holding tilt-up repeats tilt 10, three to six times in half a second.
        ExecuteEvents.Execute(up, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        Engine.Seconds(0.5f);
        Assert.InRange(Tilts().Count(t => t == 10), 3, 6);
        // The release sends tilt 0, and no tilt 10 follows in the next two seconds.
        ExecuteEvents.Execute(up, new PointerEventData(null), ExecuteEvents.pointerUpHandler);
        Assert.Equal(0, Tilts().Last());
        int sent = Tilts().Count;
        Engine.Seconds(2f);
        Assert.DoesNotContain(10, Tilts().Skip(sent));

        // The reset button sends pt_reset.
        reset.GetComponent<Button>().Click();
        Assert.Contains(heard, h => h.name == "pt_reset");

        // A gimbal tilt of -12.9 shows as "-12".
        Say("pt_cur", Obj(("p", 10.0), ("t", -12.9), ("r", 0.0)));
        Assert.Equal("-12", ((TMP_Text)tilt.Get("tiltText")).text);
    }
}

/// <summary>E6: camera zoom shared with the room, from the zoom button that the cockpit's configuration lists.</summary>
public class JobsCDEZoomTests : JobsCDETest
{
    [Fact]
    public void ZoomingInIsSharedAndTheOtherSeatsZoomMovesTheSliderAndTheCamera()
    {
        // The zoom control comes from the button that the configuration lists.
        var zoom = ((GameObject)ConfiguredCockpit(Zoom).Get("camerazoomButton")).GetComponent<ZoomControl>();
        var slider = (Slider)zoom.Get("zoomSlider");
        Engine.Frame();
        Assert.True(zoom.zoomParent.activeSelf);

        // A click on zoom-in sends val 10 with s 0, and shows "10%".
        Click(zoom.zoomInObject);
        var sent = Heard("zoom");
        Assert.Equal(10, sent.GetInt("val"));
        Assert.Equal(0, sent.GetInt("s"));
        Assert.Equal("10%", zoom.zoomText.text);

        // The other seat's zoom of 40 moves the slider and the text without being sent back, so
        // only one zoom is heard.
        Say("zoom", Obj(("val", 40)));
        Assert.Equal(40f, slider.value);
        Assert.Equal("40%", zoom.zoomText.text);
        Assert.Single(heard, h => h.name == "zoom");

        Engine.Seconds(1.2f);
        // After 1.2 s the camera's horizontal view is 40 percent of the way from normal to fully
        // zoomed. The vertical view is that angle converted for 16:9.
        float fovH = Mathf.Lerp(GameManager.fieldOfViewX, GameManager.zoomFieldOfViewX, 0.4f);
        Assert.Equal(Camera.HorizontalToVerticalFieldOfView(fovH, 16f / 9f), Find<CameraProjection>("VirtualCamera").GetComponent<Camera>().fieldOfView, 2);
    }

    // E6: a mouse wheel notch up adds half a percent, so two notches zoom in by one.
    [Fact]
    public void TwoWheelNotchesUpZoomInByOnePercent()
    {
        var zoom = ((GameObject)ConfiguredCockpit(Zoom).Get("camerazoomButton")).GetComponent<ZoomControl>();
        for (int notch = 0; notch < 2; notch++)
        {
            // Each notch is 0.1 on the wheel axis for one frame. Two notches make 1.
            Input.SetAxis("Mouse ScrollWheel", 0.1f);
            Engine.Frame();
            Input.SetAxis("Mouse ScrollWheel", 0f);
            Engine.Frame();
        }

        Assert.Equal(1, Heard("zoom").GetInt("val"));
        Assert.Equal("1%", zoom.zoomText.text);
    }

    // E6: in the gimbal mode (game mode 6) the zoom control takes the gamepad; once the cockpit is left for the menu,
    // the gamepad's select and button one no longer reach it.
    [Fact]
    public void AfterTheGimbalCockpitIsLeftTheGamepadNoLongerReachesTheZoom()
    {
        // Mode Gimbal makes game mode 6, where the zoom takes the gamepad.
        Reply("\"pilotType\": \"pilot\"", "\"Mode\": \"Gimbal\",\n    \"pilotType\": \"pilot\"");
        var zoom = ((GameObject)ConfiguredCockpit(Zoom).Get("camerazoomButton")).GetComponent<ZoomControl>();
        Engine.Frame();
        Assert.Equal("6", GameStateManager.gameMode);
        Assert.True(zoom.zoomParent.activeSelf);
        var gamepad = Find<RalveLixInputManager>();
        var exit = Held<MenuExit>("MenuExit");
        exit.exitObject = Child("ExitMenu", exit.transform);
        var leave = Button("Exit", exit.exitObject.transform, exit, nameof(MenuExit.OnExitClick));
        Wake(exit);
        Engine.Frame();

        // Escape opens the exit menu, and the exit button leaves for the menu.
        Input.Press(KeyCode.Escape);
        Engine.Frame();
        Input.Release(KeyCode.Escape);
        Engine.Frames(2);
        leave.Click();
        RunUntilScene("MenuPC");
        Engine.Frame();
        // Unity's null check is true once the zoom's object is destroyed with the cockpit.
        Assert.True(zoom == null);

        // The gamepad's select and button one are pressed after the zoom is gone. No exception is
        // logged.
        gamepad.input.Drone.Select.Set(1f);
        gamepad.input.Drone.ButtonOne.Set(1f);
        Engine.Frame();
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }
}

/// <summary>E7: the drone camera's torch level.</summary>
public class JobsCDETorchTests : JobsCDETest
{
    [Fact]
    public void TheTorchButtonAsksForTheNextLevelAndTheIconFollowsTheRoom()
    {
        SignInWithDrone();
        var torch = Held<VideoBrightnessControl>("Torch");
        torch.gameObject.AddComponent<Image>();
        torch.gameObject.AddComponent<Button>();
        Wake(Wire(torch));
        Engine.Frame();

        // The torch button asks for level 30 and shows that sprite.
        torch.GetComponent<Button>().Click();
        Assert.Equal(30, Heard("changeTorch").GetInt("level"));
        Assert.Equal("torchSprite30", torch.GetComponent<Image>().sprite.name);

        // The room's level 100 sets the icon, and the next click asks for level 0.
        SetRoomVar("torchlevel", 100);
        Assert.Equal("torchSprite100", torch.GetComponent<Image>().sprite.name);
        torch.GetComponent<Button>().Click();
        Assert.Equal(0, Heard("changeTorch").GetInt("level"));
    }
}

/// <summary>C6: the shared in-cockpit JSON menu.</summary>
public class JobsCDEJsonMenuTests : JobsCDETest
{
    JsonUI.Menu menu;

    void AddMenu()
    {
        var xr = Held<XRManager>("XRManager");
        // XRManager is given both hands, each with a line visual and a ray interactor.
        foreach (var hand in new[] { "leftHand", "rightHand" })
        {
            var h = Child(hand, xr.transform);
            h.AddComponent<UnityEngine.XR.Interaction.Toolkit.XRInteractorLineVisual>();
            h.AddComponent<UnityEngine.XR.Interaction.Toolkit.XRRayInteractor>();
            xr.Set(hand, h.transform);
        }
        Wake(Wire(xr));

        // The menu's prefabs are made: a button with its label and a selection with one option and
        // a title.
        var button = Engine.NewPrefab("MenuButton", typeof(RectTransform), typeof(Image), typeof(Button), typeof(JsonUI.ButtonItem)).GetComponent<JsonUI.ButtonItem>();
        button.Set("buttonImage", button.GetComponent<Image>())
            .Set("buttonText", Engine.NewPrefab("Label", button.transform, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        // The button's click is wired to the item's OnClicked.
        button.GetComponent<Button>().onClick.AddPersistentListener(button, nameof(JsonUI.ButtonItem.OnClicked));
        var select = Engine.NewPrefab("MenuSelect", typeof(RectTransform), typeof(JsonUI.SelectionItem)).GetComponent<JsonUI.SelectionItem>();
        var option = Engine.NewPrefab("Option", select.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
        Engine.NewPrefab("Label", option.transform, typeof(RectTransform), typeof(TextMeshProUGUI));
        select.Set("toggleItem", option)
            .Set("selectItemText", Engine.NewPrefab("Title", select.transform, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());

        menu = Held<JsonUI.Menu>("JsonMenu");
        menu.Set("menuObject", Child("MenuPanel", menu.transform, false))
            .Set("buttonPrefab", button).Set("singelSelectionPrefab", select).Set("multiSelectionPrefab", select);
        Wake(Wire(menu));
        Engine.Frame();
    }

    void ShareMenu()
    {
        // The menu has a Lights button and a Speed list of Low, Mid and High, with Mid chosen.
        var options = new SFSArray();
        foreach (var o in new[] { "Low", "Mid", "High" }) options.AddUtfString(o);
        var state = new SFSArray();
        state.AddUtfString("Mid");
        var items = new SFSArray();
        items.AddSFSObject(Obj(("id", "lights"), ("type", "button"), ("text", "Lights")));
        items.AddSFSObject(Obj(("id", "speed"), ("type", "select"), ("text", "Speed"), ("options", options), ("state", state)));
        SetRoomVar("jsonMenu", Obj(("title", "Drone"), ("items", items)));
    }

    ISFSObject SharedItem(string id)
    {
        // The items of the last jsonMenu update the drone saw.
        var shared = varsHeard.Last(v => v.name == "jsonMenu").room.GetVariable("jsonMenu").GetSFSObjectValue().GetSFSArray("items");
        for (int i = 0; i < shared.Count; i++)
            if (shared.GetSFSObject(i).GetUtfString("id") == id) return shared.GetSFSObject(i);
        // null when the id is not listed.
        return null;
    }

    [Fact]
    public void TheRoomsMenuOpensOnTheMenuButtonAndAClickIsSharedWithTheRoom()
    {
        SignInWithDrone();
        AddMenu();
        ShareMenu();
        var panel = (GameObject)menu.Get("menuObject");

        // The menu button's action opens the menu panel.
        menu.activateButton.action.Set(1f);
        Assert.True(panel.activeSelf);
        var lights = (JsonUI.ButtonItem)menu.GetMenuItem("lights");
        Assert.Equal("Lights", ((TMP_Text)lights.Get("buttonText")).text);
        var speed = (JsonUI.SelectionItem)menu.GetMenuItem("speed");
        // The speed list shows Mid as chosen.
        Assert.Equal(new[] { "Mid" }, Enumerable.Range(0, speed.GetCurrentOption().Count).Select(i => speed.GetCurrentOption().GetUtfString(i)));
        int updates = varsHeard.Count;

        // A click updates jsonMenu, marks the lights item Clicked and sets isClicked.
        lights.GetComponent<Button>().Click();
        Engine.Frame();
        Assert.True(varsHeard.Count > updates);
        Assert.Equal("Clicked", SharedItem("lights").GetUtfString("state"));
        Assert.True(lights.isClicked);
    }

    [Fact]
    public void APersonsChoiceInAListIsSharedButTheRoomsOwnChangeIsNotSentBack()
    {
        SignInWithDrone();
        AddMenu();
        ShareMenu();
        var speed = (JsonUI.SelectionItem)menu.GetMenuItem("speed");
        var high = speed.GetComponentsInChildren<Toggle>().First(t => t.GetComponentInChildren<TMP_Text>().text == "High");
        int updates = varsHeard.Count(v => v.name == "jsonMenu");

        // A person's click: press, release, click.
        var pointer = new PointerEventData(null);
        ExecuteEvents.Execute(high.gameObject, pointer, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(high.gameObject, pointer, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(high.gameObject, pointer, ExecuteEvents.pointerClickHandler);
        Engine.Frame();

        // One update goes out, and the chosen state is now Mid and High.
        Assert.Equal(updates + 1, varsHeard.Count(v => v.name == "jsonMenu"));
        var state = SharedItem("speed").GetSFSArray("state");
        Assert.Equal(new[] { "Mid", "High" }, Enumerable.Range(0, state.Count).Select(i => state.GetUtfString(i)));
        // The room's update comes back to this menu, which applies it without sending it again.
        Engine.Frames(3);
        Assert.True(high.isOn);
        Assert.Equal(updates + 1, varsHeard.Count(v => v.name == "jsonMenu"));
    }

    // C6: the room drops the lights from the same menu; its button stays until the title changes, and a click on it
    // leaves the listed entries as they are.
    [Fact]
    public void AClickOnAButtonTheRoomNoLongerListsChangesNoListedItem()
    {
        SignInWithDrone();
        AddMenu();
        ShareMenu();
        var lights = (JsonUI.ButtonItem)menu.GetMenuItem("lights");
        var options = new SFSArray();
        foreach (var o in new[] { "Low", "Mid", "High" }) options.AddUtfString(o);
        var state = new SFSArray();
        state.AddUtfString("Mid");
        var items = new SFSArray();
        items.AddSFSObject(Obj(("id", "speed"), ("type", "select"), ("text", "Speed"), ("options", options), ("state", state)));
        // The room's new menu keeps the title but no longer lists the lights, yet the same lights
        // button stays.
        SetRoomVar("jsonMenu", Obj(("title", "Drone"), ("items", items)));
        Assert.Same(lights, menu.GetMenuItem("lights"));
        int updates = varsHeard.Count(v => v.name == "jsonMenu");

        // The click sends one update, with lights still absent and speed still at Mid.
        lights.GetComponent<Button>().Click();
        Engine.Frame();
        Assert.Equal(updates + 1, varsHeard.Count(v => v.name == "jsonMenu"));
        Assert.Null(SharedItem("lights"));
        var shared = SharedItem("speed").GetSFSArray("state");
        Assert.Equal(new[] { "Mid" }, Enumerable.Range(0, shared.Count).Select(i => shared.GetUtfString(i)));
    }
}

/// <summary>C9: leaving the cockpit through the exit menu.</summary>
public class JobsCDEExitMenuTests : JobsCDETest
{
    [Fact]
    public void EscapeShowsTheExitMenuAndExitGoesBackToTheMainMenu()
    {
        SignIn();
        // The 2D chat panel that the managers hide on the way back to the menu.
        var chat = Child("TwitchChat2dClient", GameStateManager.instace.transform).AddComponent<TwitchChat.TwitchChatManager>();
        GameStateManager.instace.Set("twitchChatClient2d", chat);
        var exit = Held<MenuExit>("MenuExit");
        exit.exitObject = Child("ExitMenu", exit.transform);
        // The cockpit collider is turned off while the exit menu is open.
        exit.cockpitCollider = Child("Cockpit", exit.transform).AddComponent<BoxCollider>();
        var leave = Button("Exit", exit.exitObject.transform, exit, nameof(MenuExit.OnExitClick));
        Wake(exit);
        Engine.Frame();
        Assert.False(exit.exitObject.activeSelf);

        // Escape, held for a frame, opens the exit menu.
        Input.Press(KeyCode.Escape);
        Engine.Frame();
        Input.Release(KeyCode.Escape);
        Engine.Frames(2);
        Assert.True(exit.exitObject.activeSelf);
        Assert.False(exit.cockpitCollider.enabled);

        // Exit hides the menu and the chat, loads the menu scene and returns to code entry.
        leave.Click();
        Assert.False(exit.exitObject.activeSelf);
        Assert.False(chat.gameObject.activeSelf);
        RunUntilScene("MenuPC");
        Assert.Equal(RoomView.CodeEntry, GameStateManager.instace.gameState);
    }
}

/// <summary>C10: the shared help panel.</summary>
public class JobsCDEHelpTests : JobsCDETest
{
    [Fact]
    public void TheHelpPanelOpensFromTheRoomAndTheHKeyClosesItForEveryone()
    {
        SignInWithDrone();
        var help = Held<HelpControl>("Help");
        // The help panel starts hidden. Wire fills the help image's sprite for the free-flight
        // mode.
        help.Set("helpPanel", Child("HelpPanel", help.transform, false)).Set("helpImage", AddUI<Image>("HelpImage", help.transform));
        help.helpButton = AddUI<Button>("HelpButton", help.transform);
        Wake(Wire(help));
        Engine.Frame();
        var panel = (GameObject)help.Get("helpPanel");
        Assert.Equal("freeFlightSprite", ((Image)help.Get("helpImage")).sprite.name);

        // The room's help with active 1 opens the panel.
        Say("help", Obj(("active", 1)));
        Assert.True(panel.activeSelf);

        // The H key closes it and sends help with active 0 to the room.
        Input.Press(KeyCode.H);
        Engine.Frame();
        Assert.False(panel.activeSelf);
        Assert.Equal(0, Heard("help").GetInt("active"));
    }

    [Fact]
    public void TheBasicModesHelpScreenShowsOnTheFirstStartInTheEnterpriseBasicMode()
    {
        // The sign-in reply gains Enterprise mode with enterprise_mode BASIC.
        EditData("checkpasscodewithpassword.json", "\"pilotType\": \"pilot\"", "\"Mode\": \"Enterprise\", \"enterprise_mode\": \"BASIC\", \"pilotType\": \"pilot\"");
        ReachCodeEntry();
        Submit("123456", "pw");
        var menu = Find<MainMenu>();
        // The basic welcome shows first, and BasicNext goes on to the mission.
        Assert.True(Engine.RunUntil(() => menu.basicWelocme.activeSelf));
        Find<Button>("BasicNext").Click();
        RunUntilScene("mission2d");
        var help = Held<BasicModeHelp>("BasicModeHelp");
        var screen = Child("HelpScreen", help.transform, false);
        // helpId names the PlayerPrefs key that marks this screen as seen.
        help.Set("helpId", "basicHelp").Set("helpScreen", screen);

        Wake(help);
        Engine.Frame();

        // On the first start the screen shows, and basicHelp is set to 1.
        Assert.True(screen.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("basicHelp"));
    }
}

/// <summary>C11, C13: a confirmation popup for the scan button; the record button's toggle look.</summary>
public class JobsCDEPopupAndToggleTests : JobsCDETest
{
    // C11, Q6: the configured scan button in the cockpit asks first, through the cockpit's confirmation popup; only Yes
    // starts the scan.
    [Fact]
    public void StartingAScanAsksFirstAndOnlyYesStartsIt()
    {
        var scan = ConfiguredCockpit("{ \"key\": \"right\", \"elements\": [ { \"key\": \"scan\" } ] }").GetComponentInChildren<ScanButton>();
        var button = scan.GetComponent<Button>();
        var look = scan.GetComponent<ToggleButtonColor>();
        var popups = Find<PopupWindowManager>();
        Assert.False(button.interactable);

        Say("refPoint", Obj(("lng", 0.005), ("lat", 0.005)));
        Assert.True(button.interactable);

        button.Click();
        var window = popups.GetComponentInChildren<PopupWindow>();
        Assert.Equal("Start Scan ?", ((TMP_Text)window.Get("messageText")).text);
        ((Button)window.Get("cancelButton")).Click();
        Engine.Frame();
        Assert.Null(popups.GetComponentInChildren<PopupWindow>());
        Assert.DoesNotContain(heard, h => h.name == "scan");
        Assert.False(look.IsOn);

        button.Click();
        ((Button)popups.GetComponentInChildren<PopupWindow>().Get("yesButton")).Click();
        Engine.Frame();
        Assert.Null(popups.GetComponentInChildren<PopupWindow>());
        Assert.Contains(heard, h => h.name == "scan");
        Assert.True(look.IsOn);
    }

    [Fact]
    public void TheRecordButtonShowsStopWhilePressedAndFollowsTheDronesAnswer()
    {
        SignInWithDrone();
        var record = Held<RecordVideoButton>("RecordButton");
        record.gameObject.AddComponent<Image>();
        var button = record.gameObject.AddComponent<Button>();
        Wake(record);
        Engine.Frames(2);
        var image = record.GetComponent<Image>();

        button.Click();
        Assert.Equal("stop_recording_button.png", image.sprite.name);
        Assert.Contains(heard, h => h.name == "record_video");

        Say("recording_status", Obj(("s", -1)));
        Assert.Equal("start_recording_button.png", image.sprite.name);
        Say("recording_status", Obj(("s", 1)));
        Assert.Equal("stop_recording_button.png", image.sprite.name);
    }

    // K8: a photo panel with only its media counter (both photo buttons are optional) still follows the drone's
    // interval shooting and photos.
    [Fact]
    public void APhotoPanelWithoutItsPhotoButtonsFollowsTheDronesIntervalShooting()
    {
        SignInWithDrone();
        var photo = Held<PhotoButton>("Photo");
        AddUI<TextMeshProUGUI>("MediaCountText", photo.transform);
        Wake(photo);
        Engine.Frame();

        Say("camera_interval", Obj(("s", 1)));
        Assert.True(GameManager.isTakeMultiplePhoto);
        Say("shoot_photo");
        Say("camera_interval", Obj(("s", 0)));
        Assert.False(GameManager.isTakeMultiplePhoto);
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }
}

/// <summary>E8: the video-focus tool: a click on the video tells the drone where to focus.</summary>
public class JobsCDEVideoFocusTests : JobsCDETest
{
    [Fact]
    public void WithTheFocusToolAClickOnTheVideoSendsItsPlaceToTheDrone()
    {
        EditData("uiconf.json", "\"cockpit\": [", "\"cockpit\": [\n    { \"key\": \"settings\", \"elements\": [ { \"key\": \"general\", \"elements\": [ { \"key\": \"videofocus\" } ] } ] },");
        SignInWithDrone();
        Assert.True(Engine.RunUntil(() => ConfigLoader.init));
        var tools = Held<MouseFuntionSelection>("MouseFunctions");
        tools.Set("MouseButton", AddUI<Button>("MouseButton", tools.transform));
        foreach (var f in new[] { "noneButton", "drawingButton", "locationButton", "addmarkerButton", "removeMarkerButton", "videoFocusButton" })
        {
            var b = AddUI<Image>(f, tools.transform);
            b.gameObject.AddComponent<Button>();
            tools.Set(f, Wire(b.gameObject.AddComponent<ToggleButtonImage>()));
        }
        Wake(Wire(tools));
        var screen = Held<VideoScreenRect>("VideoScreen");
        screen.panel = AddUI<RectTransform>("Panel", screen.transform);
        screen.panel.sizeDelta = new Vector2(800, 450);
        screen.videoScreen = AddUI<RectTransform>("Video", screen.panel);
        Wake(screen);
        Wake(Wire(Held<PlaceARObject>("PlaceARObject")));
        Engine.Frame();
        var focus = (ToggleButtonImage)tools.Get("videoFocusButton");
        Assert.True(focus.gameObject.activeSelf);

        focus.GetComponent<Button>().Click();
        Assert.True(MouseFuntionSelection.isVideofocusEnabled());
        Assert.Equal("onSprite", focus.GetComponent<Image>().sprite.name);
        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Input.mousePosition = new Vector3(200, 90, 0);
        Input.Press(KeyCode.Mouse0);
        Engine.Frames(2);
        Input.Release(KeyCode.Mouse0);

        var click = extHeard.Last(e => e.cmd == "ScreenClick").data;
        Assert.Equal(0.5f, click.GetFloat("x"), 3);
        Assert.Equal(0.4f, click.GetFloat("y"), 3);
    }
}

/// <summary>C10: first-run help screens, each shown once, in order.</summary>
public class JobsCDEFirstRunHelpTests : StartTest
{
    static GameObject AddScreen(int id)
    {
        // Each screen has a close button, and helpId is the screen's place in the order.
        var help = Held<CrewHelpScreen>("CrewHelp" + id);
        var screen = Child("HelpScreen" + id, help.transform, false);
        help.Set("helpId", id).Set("helpScreen", screen).Set("closeButton", Child("Close" + id, screen.transform).AddComponent<Button>());
        help.gameObject.SetActive(true);
        return screen;
    }

    /// <summary>
    /// A plain GameObject made inactive, so fields are set before the object wakes. This class does
    /// not derive from JobsCDETest, so it has its own Held.
    /// </summary>
    static T Held<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void AClosedHelpScreenStaysClosedAndTheNextOneShowsOnTheNextStart()
    {
        // Launch starts the program without signing in.
        Launch();
        var first = AddScreen(1);
        var second = AddScreen(2);
        Engine.Frame();
        // Only the first screen shows.
        Assert.True(first.activeSelf);
        Assert.False(second.activeSelf);

        // Closing the first screen stores 2 under crewhelp, the next screen to show.
        first.GetComponentInChildren<Button>().Click();
        Assert.False(first.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("crewhelp"));

        // Restart starts the program again, and this time the second screen shows while the first
        // stays hidden.
        Restart();
        first = AddScreen(1);
        second = AddScreen(2);
        Engine.Frame();
        Assert.False(first.activeSelf);
        Assert.True(second.activeSelf);
    }
}

/// <summary>C13: tab pages and the hold-to-repeat number stepper.</summary>
public class JobsCDEWidgetTests : JobsCDETest
{
    [Fact]
    public void ClickingATabShowsItsPageAndHighlightsIt()
    {
        SignIn();
        var control = Held<TabControl>("Tabs");
        var pages = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            // Each tab has an Image and a page. Only page 0 starts active.
            var tab = AddUI<Image>("Tab" + i, control.transform).gameObject.AddComponent<Tab>();
            var page = Child("Page" + i, control.transform, i == 0);
            tab.Set("pageObject", page);
            pages.Add(page);
        }
        Wake(Wire(control));
        int changed = -1;
        // tabChanged gives the new tab's index.
        control.tabChanged += id => changed = id;
        Engine.Frame();

        // A click on tab 2 shows only its page, highlights it, and sets selectedTab and changed to
        // 2.
        Click(control.tabs[2].gameObject);
        Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
        Assert.Equal("tabHighlightSprite", control.tabs[2].GetComponent<Image>().sprite.name);
        Assert.Equal("tabNormalSprite", control.tabs[0].GetComponent<Image>().sprite.name);
        Assert.Equal(2, changed);
        Assert.Equal(2, control.selectedTab);

        changed = -1;
        // A second click on the selected tab does not fire tabChanged.
        Click(control.tabs[2].gameObject);
        Assert.Equal(-1, changed);
    }

    [Fact]
    public void HoldingTheStepperRepeatsEveryFifthOfASecondUpToItsMaximum()
    {
        SignIn();
        var stepper = Held<ValueChange>("Stepper");
        stepper.ValueText = AddUI<Text>("Value", stepper.transform);
        stepper.ValueRangeText = AddUI<Text>("Range", stepper.transform);
        stepper.suffix = "m";
        Wake(stepper);
        // The stepper starts at 2 and can reach 6, stepping by 1.
        stepper.SetMinMaxValue(2, 0, 6, 1);
        int changes = 0;
        stepper.OnValueChanged += () => changes++;

        // The press steps once at once, to 3, and again by 0.3 s, to 4.
        stepper.ValueIncresePressed();
        Engine.Frame();
        Assert.Equal(3, stepper.value);
        Engine.Seconds(0.3f);
        Assert.Equal(4, stepper.value);
        // Held for a further second, it stops at 6 and shows "6m".
        Engine.Seconds(1f);
        Assert.Equal(6, stepper.value);
        Assert.Equal("6m", stepper.ValueText.text);
        // After release, no further changes come.
        stepper.ValueIncreseRelease();
        int steps = changes;
        Engine.Seconds(0.5f);
        Assert.Equal(steps, changes);
    }
}

/// <summary>D7: the wind level icon.</summary>
public class JobsCDEWindTests : JobsCDETest
{
    [Fact]
    public void TheDronesWindWarningShowsItsLevel()
    {
        SignInWithDrone();
        var wind = Held<WindWarning>("WindWarning");
        wind.gameObject.AddComponent<Image>();
        Wake(Wire(wind));
        Engine.Frame();
        // The wind image starts disabled.
        Assert.False(wind.GetComponent<Image>().enabled);

        // A warning at level 2 shows the image with levelSprites2, the third of the three sprites
        // Wire gave it.
        Say("windwarning", Obj(("l", 2)));
        Assert.True(wind.GetComponent<Image>().enabled);
        Assert.Equal("levelSprites2", wind.GetComponent<Image>().sprite.name);
    }
}
