/*
 * Exercises the start-up, sign-in and server-connection jobs through the program's own scenes,
 * each test starting from the fresh program state the base classes build. JobsABRoomTest adds a
 * second SmartFox client that logs into the same zone and room: it plays the other side by sending
 * public messages, extension requests and room variables, and records what it hears in order. Each
 * sending helper steps one frame, so the program has handled the traffic before a test asserts.
 * Tests that subscribe to the program's static events register an undo action, and Dispose runs
 * those before the second client disconnects and the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

// Jobs of areas A (start-up and sign-in: A2, A3, A5-A8) and B (server connection, REST and room state: B2-B9).
// A1 and A4 are in StartUpTests and SignInTests.

/// <summary>A signed-in test of areas A and B.</summary>
public abstract class JobsABSignedInTest : SignedInTest
{
}

/// <summary>
/// Signed in and in the flight room, with a second game-server client in the same room that plays the other side
/// (the drone, the server's extension, the admin or another seat). What the program sends to the room is recorded.
/// </summary>
public abstract class JobsABRoomTest : JobsABSignedInTest
{
    /// <summary>
    /// Null until JoinOther runs; Dispose checks for that before disconnecting.
    /// </summary>
    protected SmartFox other;
    /// <summary>Public messages and extension responses the second client got, in order.</summary>
    protected readonly List<(string name, ISFSObject data)> heard = new List<(string, ISFSObject)>();
    /// <summary>Undoes the test's subscriptions to the program's static events.</summary>
    protected readonly List<Action> undo = new List<Action>();

    /// <summary>
    /// A property rather than a stored field, so each use reads whichever manager instance is
    /// current.
    /// </summary>
    protected static SmartfoxManager Sfm => SmartfoxManager.instance;

    /// <summary>The second client logs in and joins room 1; "us" is its user variable, as the program's clients set it.</summary>
    protected void JoinOther(ISFSObject us = null)
    {
        // Kept in the field so Dispose can disconnect it at the end of the test.
        other = new SmartFox();
        // Listeners go on before Connect so nothing sent to this client is missed; public messages
        // are recorded by their text, extension responses by their command.
        other.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => heard.Add(((string)e.Params["message"], (ISFSObject)e.Params["data"])));
        other.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => heard.Add(((string)e.Params["cmd"], (ISFSObject)e.Params["params"])));
        other.Connect(new ConfigData { Host = "127.0.0.1", Port = 9933, Zone = "Drone" });
        // Empty user name and password in zone Drone, the same zone the connection config names.
        other.Send(new LoginRequest("", "", "Drone", new SFSObject()));
        // Set before the join, so the program already sees the variable when this user enters;
        // tests use it to give the name that finish reports and the admin query carry.
        if (us != null) other.Send(new SetUserVariablesRequest(new List<UserVariable> { new SFSUserVariable("us", us) }));
        other.Send(new JoinRoomRequest(1));
        // One frame lets the program take in the join before the test sends anything.
        Engine.Frame();
    }

    /// <summary>A public message from the second client; the program handles it in its next frame.</summary>
    protected void Say(string message, ISFSObject data = null)
    {
        // Data may be null for messages that carry only their text, such as the session-end ones.
        other.Send(new PublicMessageRequest(message, data));
        Engine.Frame();
    }

    /// <summary>An extension response from the server (the second client's request is passed on to the room).</summary>
    protected void Ext(string cmd, ISFSObject data = null)
    {
        // A null argument becomes an empty SFSObject, since the request needs a parameter object.
        other.Send(new ExtensionRequest(cmd, data ?? new SFSObject()));
        Engine.Frame();
    }

    protected void SetVars(params (string name, object value)[] vars)
    {
        // Each pair becomes an SFSRoomVariable; tests pass a null value to delete a variable from
        // the room.
        other.Send(new SetRoomVariablesRequest(vars.Select(v => (RoomVariable)new SFSRoomVariable(v.name, v.value)).ToList()));
        Engine.Frame();
    }

    /// <summary>
    /// Returns the data of the latest entry with that name; with none heard, LastOrDefault gives
    /// the default tuple, whose data is null.
    /// </summary>
    protected ISFSObject Heard(string name) => heard.LastOrDefault(h => h.name == name).data;

    protected static ISFSArray Arr(params object[] items)
    {
        // ISFSObject items are added as objects and anything else is converted to double, so an
        // int such as 7 goes in as 7.0.
        var a = new SFSArray();
        foreach (var item in items)
            if (item is ISFSObject o) a.AddSFSObject(o); else a.AddDouble(Convert.ToDouble(item));
        return a;
    }

    public override void Dispose()
    {
        // Undo runs first so the program's static events lose the test's handlers before the next
        // test starts.
        foreach (var u in undo) u();
        // Null-conditional because tests that never call JoinOther leave the field unset.
        other?.Disconnect();
        base.Dispose();
    }
}

/// <summary>Pick a video-server location (job A2): the list the private server gives at start fills the dropdown.</summary>
public class JobsABServerSelectionTests : JobsABSignedInTest
{
    [Fact]
    public void TheServerListFillsTheDropdownAndAPickSetsTheVideoServerWithItsThresholds()
    {
        // Two video servers with their thresholds; the IP check below names the second, so the
        // dropdown is expected to start on it with 8 and 3.
        File.WriteAllText(Path.Combine(data, "getServersLocation.json"), @"{ ""success"": 1, ""info"": { ""video_servers"": [
            { ""domain"": ""127.0.0.1:8085"", ""location"": ""Near"", ""threshold"": { ""normal"": 12, ""low"": 6 } },
            { ""domain"": ""127.0.0.1:8086"", ""location"": ""Far"", ""threshold"": { ""normal"": 8, ""low"": 3 } } ] } }");
        // The IP check (ipcheck.php) names this client's video server.
        File.WriteAllText(Path.Combine(data, "ipcheck.json"), @"{ ""success"": 1, ""ip"": ""127.0.0.1:8086"" }");
        ReachCodeEntry();
        // Leaving the loading screen asked the private server for the list.
        Assert.True(Engine.RunUntil(() => ServerInfo.Instance.servBalanceInfo != null && GameManager.serverName != ""));

        // The dropdown and its ServerSelection are added by the test to the menu canvas, and the
        // listener is wired by hand so a value change calls OnValueChanged.
        var dropdown = Child("ServerDropdown", Find<Canvas>("Canvas").transform).AddComponent<TMP_Dropdown>();
        var selection = dropdown.gameObject.AddComponent<ServerSelection>();
        dropdown.onValueChanged.AddListener(selection.OnValueChanged);
        // One frame lets ServerSelection fill the options from the list and select the server the
        // IP check named.
        Engine.Frame();

        Assert.Equal(new[] { "Near", "Far" }, dropdown.options.Select(o => o.text));
        // Index 1 is Far, the entry whose domain matches the IP check's reply.
        Assert.Equal(1, dropdown.value);
        Assert.Equal(8, ServerSelection.thresholdNormal);
        Assert.Equal(3, ServerSelection.thresholdLow);

        // Setting value raises onValueChanged at once, so the name and thresholds change with no
        // frame: picking Near gives 12 and 6.
        dropdown.value = 0;
        Assert.Equal("127.0.0.1:8085", GameManager.serverName);
        Assert.Equal(12, ServerSelection.thresholdNormal);
        Assert.Equal(6, ServerSelection.thresholdLow);
    }
}

/// <summary>Check the PC (job A3): the main menu shows the rating once the version check passed.</summary>
public class JobsABResourceCheckTests : JobsABSignedInTest
{
    [Fact]
    public void TheMenuRatesThisPcAndDoneClosesTheCheck()
    {
        Launch();
        RunUntilScene("Loading2d");
        // Two frames let the server popup appear before its Close button is looked up.
        Engine.Frames(2);
        Find<Button>("Close").Click();
        RunUntilScene("MenuPC");
        var canvas = Find<GameObject>("ResourceCanvas");
        // The check canvas opens some frames after MenuPC loads, so the test waits for it.
        Assert.True(Engine.RunUntil(() => canvas.activeSelf));
        var check = Find<ResourceCheck>();
        // The stand-in machine: a 3000 MHz CPU, shader level 50 with 4096 MB, 16384 MB of RAM.
        Assert.Equal(Environment.ProcessorCount >= 2 ? check.green : check.yellow, check.cpuCheckImage.color);
        Assert.Equal(check.green, check.gpuCheckImage.color);
        Assert.Equal(check.green, check.memoryCheckImage.color);
        // Bandwidth stays gray while its download runs, and the main menu stays hidden until Done
        // is pressed.
        Assert.Equal(check.gray, check.bandwidthCheckImage.color);
        Assert.False(Find<GameObject>("MainMenuPanel").activeSelf);
        // Once the download ends the mark leaves gray and the loading indicator hides.
        Assert.True(Engine.RunUntil(() => check.bandwidthCheckImage.color != check.gray));
        Assert.False(check.bandwidthLoading.activeSelf);

        Find<Button>("Done").Click();
        // Done hides the check canvas and brings the main menu back.
        Assert.False(canvas.activeSelf);
        Assert.True(Find<GameObject>("MainMenuPanel").activeSelf);
    }

    [Fact]
    public void TheBandwidthTestTimesThePrivateServersImageAndKeepsTheSavedVideoQuality()
    {
        // A saved quality of 1, which the bandwidth result is expected to leave as it is.
        PlayerPrefs.SetInt("VideoQuality", 1);
        PlayerPrefs.Save();
        Launch();
        ToMenu();
        var check = Find<ResourceCheck>();
        // The image's 125 KB give the code's figure 125 * 8 / 1000 = 1, downloaded in one frame (0.02 s): 50.
        Assert.Equal("50Mbps", check.bandwidthText.text);
        // A figure of 50 gets the green mark, and the saved VideoQuality of 1 is not overwritten
        // by it.
        Assert.Equal(check.green, check.bandwidthCheckImage.color);
        Assert.Equal(1, PlayerPrefs.GetInt("VideoQuality", -1));
    }

    [Fact]
    public void StartRunsTheBandwidthTestAgainWithOnlyCancelShowingAndCancelStopsIt()
    {
        Launch();
        RunUntilScene("Loading2d");
        Engine.Frames(2);
        Find<Button>("Close").Click();
        RunUntilScene("MenuPC");
        // Done shows only after the first automatic run has finished, so Start is pressed on a
        // finished check.
        Assert.True(Engine.RunUntil(() => Find<GameObject>("Done").activeInHierarchy));
        var check = Find<ResourceCheck>();
        // Start hides Done and itself and shows the loading indicator while the new run goes.
        Find<Button>("Start").Click();
        Assert.True(check.bandwidthLoading.activeSelf);
        Assert.False(Find<GameObject>("Done").activeSelf);
        Assert.False(Find<GameObject>("Start").activeSelf);
        // Cancel stops the run, hides the indicator and itself, and restores Done.
        Find<Button>("Cancel").Click();
        Assert.False(check.bandwidthLoading.activeSelf);
        Assert.True(Find<GameObject>("Done").activeSelf);
        Assert.False(Find<GameObject>("Cancel").activeSelf);
    }
}

/// <summary>Join a crew from the main menu (job A4): the first time the crew welcome shows, and its button asks the backend.</summary>
public class JobsABJoinCrewTests : JobsABSignedInTest
{
    /// <summary>
    /// Each case either writes a join_crew reply or leaves the file absent; absent gives a 404 and
    /// the generic status text.
    /// </summary>
    [Theory]
    [InlineData("{\"result\": 4}", "Session is full, please try again later. ")]
    [InlineData(null, "Connecting Error")]     // the backend answers 404
    public void JoinCrewWelcomesOnceThenAsksTheBackendAndShowsWhyItCannotJoin(string reply, string status)
    {
        // With null the file is not written, so the backend has no reply for the join_crew action.
        if (reply != null) File.WriteAllText(Path.Combine(data, "join_crew.json"), reply);
        Launch();
        ToMenu();
        // The first press only shows the crew welcome in place of the main menu; no request is
        // sent yet.
        Find<Button>("JoinCrew").Click();
        Assert.True(Find<GameObject>("CrewWelcome2D").activeSelf);
        Assert.False(Find<GameObject>("MainMenuPanel").activeSelf);

        // CrewNext sends the request; within 200 frames the loading menu shows the status the
        // reply produced and the welcome is gone.
        Find<Button>("CrewNext").Click();
        Assert.True(Engine.RunUntil(() => Find<GameObject>("LoadingMenu").activeSelf, 200));
        Assert.Equal(status, Find<Text>("ConnectingStatus").text);
        Assert.False(Find<GameObject>("CrewWelcome2D").activeSelf);
    }
}

/// <summary>The first sign-in in the enterprise BASIC mode (job A4) waits at the welcome panel; its next button goes on.</summary>
public class JobsABBasicWelcomeTests : JobsABSignedInTest
{
    [Fact]
    public void TheFirstBasicSignInGoesOnFromTheWelcomePanel()
    {
        // Adds the enterprise BASIC mode keys next to pilotType in the reply, which holds the
        // first sign-in at the BasicWelcome panel instead of loading the mission room.
        Reply("\"pilotType\": \"pilot\"", "\"Mode\": \"Enterprise\", \"enterprise_mode\": \"BASIC\", \"pilotType\": \"pilot\"");
        ReachCodeEntry();
        Submit("123456", "pw");
        Assert.True(Engine.RunUntil(() => Find<GameObject>("BasicWelcome").activeSelf));
        // BasicNext lets the sign-in continue on to mission2d.
        Find<Button>("BasicNext").Click();
        RunUntilScene("mission2d");
    }
}

/// <summary>Type the code and password on the on-screen keys (job A5).</summary>
public class JobsABKeypadTests : JobsABSignedInTest
{
    static TMP_InputField Passcode => Find<TMP_InputField>("Passcode");
    static TMP_InputField Password => Find<TMP_InputField>("Password");
    /// <summary>
    /// The label is the key's child TMP_Text, the text caps lock rewrites.
    /// </summary>
    static string Label(string key) => Find<Button>(key).GetComponentInChildren<TMP_Text>().text;

    void OpenKeypad()
    {
        ReachCodeEntry();
        // The keypad starts hidden; activating it and stepping a frame lets its keys set up before
        // any are pressed.
        Find<GameObject>("Keypad").SetActive(true);
        Engine.Frame();
    }

    static void Type(string keys)
    {
        // Each character is pressed on the key button named by that character.
        foreach (var key in keys) Find<Button>(key.ToString()).Click();
    }

    [Fact]
    public void CapsLockRelabelsTheKeysAndTheyTypeAsShown()
    {
        OpenKeypad();
        Assert.Equal("a", Label("a"));
        Find<Button>("CapsLockKey").Click();
        Assert.Equal("A", Label("a"));
        // With caps on, a types A and 1 stays 1; after caps off, b types b, so the passcode reads
        // A1b.
        Type("a1");
        Find<Button>("CapsLockKey").Click();
        Assert.Equal("a", Label("a"));
        Type("b");
        Assert.Equal("A1b", Passcode.text);
    }

    [Fact]
    public void BackspaceEditsOnlyTheActiveFieldAndNextHidesWhenAFieldEmpties()
    {
        OpenKeypad();
        Type("12");
        // PasswordField moves typing to the password; Next shows only while both fields hold text.
        Find<Button>("PasswordField").Click();
        Type("p");
        Engine.Frame();
        Assert.True(Find<GameObject>("Next").activeSelf);

        // Backspace removes the single password character and leaves the passcode; with the
        // password empty, Next hides after a frame.
        Find<Button>("Backspace").Click();
        Engine.Frame();
        Assert.Equal("", Password.text);
        Assert.Equal("12", Passcode.text);
        Assert.False(Find<GameObject>("Next").activeSelf);
        // A second Backspace on the empty field leaves it empty without touching the passcode.
        Find<Button>("Backspace").Click();
        Assert.Equal("", Password.text);

        // Backspace acts on whichever field is active, here the passcode: 12 becomes 1.
        Find<Button>("PasscodeField").Click();
        Find<Button>("Backspace").Click();
        Assert.Equal("1", Passcode.text);
    }

    [Fact]
    public void TabMovesTypingToTheOtherField()
    {
        OpenKeypad();
        Type("1");
        // Tab is read from the key state during a frame, so each press is held through one frame:
        // 1 went to the passcode, x goes to the password, and the second Tab turns back so 2 joins
        // the passcode.
        Input.Press(KeyCode.Tab);
        Engine.Frame();
        Input.Release(KeyCode.Tab);
        Type("x");
        Input.Press(KeyCode.Tab);
        Engine.Frame();
        Type("2");
        Assert.Equal("12", Passcode.text);
        Assert.Equal("x", Password.text);
    }

    [Fact]
    public void ThePasscodeKeyboardStopsAtSixCharacters()
    {
        OpenKeypad();
        // A PasscodeKeyboard the test builds under EnterCode, bound to the passcode field, with
        // one button per key 1 to 7 and a Delete button calling Backspace.
        var keyboard = Child("PasscodeKeyboard", Find<GameObject>("EnterCode").transform).AddComponent<PasscodeKeyboard>();
        keyboard.input = Passcode;
        foreach (var key in "1234567") Button("Key" + key, keyboard.transform, keyboard, nameof(PasscodeKeyboard.ClickKey), key.ToString());
        Button("Delete", keyboard.transform, keyboard, nameof(PasscodeKeyboard.Backspace));

        // Seven presses leave six characters, the seventh refused; Delete then removes the last,
        // 123456 becoming 12345.
        foreach (var key in "1234567") Find<Button>("Key" + key).Click();
        Assert.Equal("123456", Passcode.text);
        Find<Button>("Delete").Click();
        Assert.Equal("12345", Passcode.text);
    }
}

/// <summary>Show the customer logo and the app version (job A6), from the sign-in reply's logo_url1/logo_txt1.</summary>
public class JobsABLogoTests : JobsABSignedInTest
{
    (RawImage image, MeshRenderer mesh, TMP_Text text) AddLogos()
    {
        // Each logo object is created with no parent, its display component next to the renderer
        // or text it fills.
        var image = Child("LogoImage", null).AddComponent<RawImage>();
        image.gameObject.AddComponent<LogoImage>();
        var mesh = Child("LogoMesh", null).AddComponent<MeshRenderer>();
        mesh.gameObject.AddComponent<LogoMesh>();
        var text = Child("LogoText", null).AddComponent<TextMeshProUGUI>();
        text.gameObject.AddComponent<LogoText>();
        return (image, mesh, text);
    }

    [Fact]
    public void TheSignInLogoAndTextShowWithTheVersion()
    {
        // The reply gains logo_url1 pointing at the backend's logo action and logo_txt1; logo.json
        // gives that action a reply.
        Reply("\"ip\": \"127.0.0.1\",", "\"ip\": \"127.0.0.1\", \"logo_url1\": \"{{backend}}/admin/apisessions.php?action=logo\", \"logo_txt1\": \"Acme Flights\",");
        File.WriteAllText(Path.Combine(data, "logo.json"), "{}");
        SignIn();
        var logo = GameStateManager.instace;
        // The texture is downloaded after sign-in, so the test waits until GameStateManager holds
        // it before adding the display objects.
        Assert.True(Engine.RunUntil(() => logo.logoTexture != null));

        var (image, mesh, text) = AddLogos();
        var version = Child("Version", null).AddComponent<Text>();
        version.gameObject.AddComponent<VersionDisplay>();
        // Added after the download, each object takes the stored texture or text within its first
        // frame.
        Engine.Frame();

        // Assert.Same: the image and the mesh material hold the very texture object
        // GameStateManager keeps.
        Assert.Same(logo.logoTexture, image.texture);
        Assert.Same(logo.logoTexture, mesh.material.mainTexture);
        Assert.Equal("Acme Flights", text.text);
        Assert.True(image.gameObject.activeSelf && mesh.gameObject.activeSelf && text.gameObject.activeSelf);
        Assert.Equal(Application.version, version.text);
    }

    [Fact]
    public void WithoutALogoTheLogoObjectsHide()
    {
        // Without logo keys in the reply, the test expects each logo object inactive straight
        // after it is added, with no frame stepped.
        SignIn();
        var (image, mesh, text) = AddLogos();
        Assert.False(image.gameObject.activeSelf);
        Assert.False(mesh.gameObject.activeSelf);
        Assert.False(text.gameObject.activeSelf);
    }
}

/// <summary>See the public flight schedule (job A7), REST "ScheduleLoader".</summary>
public class JobsABScheduleTests : JobsABSignedInTest
{
    /// <summary>
    /// Two entries, Race with status SCHEDULED and Tour with LIVE; only the LIVE one is expected to
    /// get the active sprite.
    /// </summary>
    const string Schedule = @"{ ""success"": 1, ""info"": [
        { ""scheduled_mode"": ""Race"", ""scheduled_date"": ""2024-05-01"", ""scheduled_time"": ""10:00"", ""scheduled_status"": ""SCHEDULED"" },
        { ""scheduled_mode"": ""Tour"", ""scheduled_date"": ""2024-05-02"", ""scheduled_time"": ""11:30"", ""scheduled_status"": ""LIVE"" } ] }";

    string ScheduleFile => Path.Combine(data, "getPublicFlightsSchedule.json");
    /// <summary>
    /// Two distinct sprites so Assert.Same can tell which one a row's icon holds; the row prefab
    /// starts with waiting.
    /// </summary>
    readonly Sprite active = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
    readonly Sprite waiting = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);

    /// <summary>The schedule panel of the menu: a list of rows made from a row prefab, and its close button.</summary>
    GameObject AddSchedulePanel()
    {
        // Created inactive; each test activates the panel to start a load.
        var panel = Child("SchedulePanel", Find<Canvas>("Canvas").transform, false);
        var content = Child("Content", panel.transform).transform;
        // The row prefab holds a ScheduleItem whose four text and image fields point at its own
        // children; the loader gets the prefab, the content parent and the active sprite through
        // Set.
        var row = Engine.NewPrefab("ScheduleItem", typeof(ScheduleItem)).GetComponent<ScheduleItem>();
        row.modeText = Engine.NewPrefab("Mode", row.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        row.dateText = Engine.NewPrefab("Date", row.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        row.timeText = Engine.NewPrefab("Time", row.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        row.iconImage = Engine.NewPrefab("Icon", row.transform, typeof(Image)).GetComponent<Image>();
        row.iconImage.sprite = waiting;
        var loader = panel.AddComponent<ScheduleLoader>().Set("scheduleItemPrefab", row.gameObject).Set("contentParent", content)
            .Set("activeSprite", active);
        // Close is wired to OnCloseClicked, which the first test expects to deactivate the panel.
        loader.Set("closeButtonObject", Button("Close", panel.transform, loader, nameof(ScheduleLoader.OnCloseClicked)).gameObject);
        return panel;
    }

    /// <summary>
    /// Counted across the whole scene, so exactly two rows means the loader made exactly two.
    /// </summary>
    static ScheduleItem[] Rows => UnityEngine.Object.FindObjectsOfType<ScheduleItem>();

    [Fact]
    public void OpeningTheScheduleListsTheFlightsAndMarksTheActiveOnes()
    {
        File.WriteAllText(ScheduleFile, Schedule);
        ReachCodeEntry();
        var panel = AddSchedulePanel();
        panel.SetActive(true);
        // The rows arrive only after the REST reply, so the test steps frames until both exist.
        Assert.True(Engine.RunUntil(() => Rows.Length == 2));

        // Rows are picked by their mode text, so nothing depends on the order FindObjectsOfType
        // returns.
        var race = Rows.Single(r => r.modeText.text == "Race");
        var tour = Rows.Single(r => r.modeText.text == "Tour");
        Assert.Equal(("2024-05-01", "10:00"), (race.dateText.text, race.timeText.text));
        Assert.Equal(("2024-05-02", "11:30"), (tour.dateText.text, tour.timeText.text));
        Assert.Same(waiting, race.iconImage.sprite);
        Assert.Same(active, tour.iconImage.sprite);

        Find<Button>("Close").Click();
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void ReopeningReloadsTheListAndAFailedLoadLeavesItEmpty()
    {
        File.WriteAllText(ScheduleFile, Schedule);
        ReachCodeEntry();
        var panel = AddSchedulePanel();
        panel.SetActive(true);
        Assert.True(Engine.RunUntil(() => Rows.Length == 2));

        panel.SetActive(false);
        // The changed file must show Rally after reopening, so the list has to be fetched again
        // rather than kept.
        File.WriteAllText(ScheduleFile, Schedule.Replace("\"Race\"", "\"Rally\""));
        panel.SetActive(true);
        Engine.Frames(5);
        // Sorted so the check ignores find order; two rows in all show the old rows were removed,
        // not added to.
        Assert.Equal(new[] { "Rally", "Tour" }, Rows.Select(r => r.modeText.text).OrderBy(t => t));

        panel.SetActive(false);
        // With the file deleted the request fails, and the test expects no row left over from the
        // last load.
        File.Delete(ScheduleFile);
        panel.SetActive(true);
        Engine.Frames(5);
        Assert.Empty(Rows);
    }
}

/// <summary>Re-check the passcode when the app comes back (job A8).</summary>
public class JobsABResumeTests : JobsABSignedInTest
{
    [Fact]
    public void ResumingKeepsAValidSessionAndLogsOutOneTheServerNoLongerKnows()
    {
        SignIn();
        // Added after sign-in; Broadcast calls its focus and pause handlers the way the engine
        // would.
        Child("ValidatePasscode", null).AddComponent<ValidatePasscode>();
        Engine.Broadcast("OnApplicationFocus", true);
        // A valid session is seen by the log line with result 1; five more frames show the scene
        // does not change.
        Assert.True(Engine.RunUntil(() => Debug.Lines.Any(l => l.Contains("result  1")), 50));
        Engine.Frames(5);
        Assert.Equal("mission2d", Scene);

        // With the reply turned to 0 the next check rejects the code, and the pause sends the
        // client to LoadingScene within 50 frames.
        Reply("\"result\": 1", "\"result\": 0");
        Engine.Broadcast("OnApplicationPause", true);
        RunUntilScene("LoadingScene", 50);
    }
}

/// <summary>Stay connected and be told when the connection drops (job B2).</summary>
public class JobsABConnectionTests : JobsABRoomTest
{
    /// <summary>
    /// Set by AddConnectionUi; tests that never call it leave this and the badge null.
    /// </summary>
    ConnectionMessages banner;
    SmartfoxConnectionMessage badge;

    /// <summary>The network-error banner and the connection badge, as a cockpit screen holds them.</summary>
    void AddConnectionUi()
    {
        // A canvas with no parent holds the banner, whose message object starts inactive, and the
        // badge that Fill sets up.
        var canvas = Child("ConnectionCanvas", null).transform;
        banner = Child("ConnectionMessages", canvas).AddComponent<ConnectionMessages>();
        banner.messageObject = Child("Message", banner.transform, false);
        banner.messageText = Child("MessageText", banner.messageObject.transform).AddComponent<TextMeshProUGUI>();
        badge = Child("ConnectionBadge", canvas).AddComponent<SmartfoxConnectionMessage>().Fill();
        Engine.Frame();
    }

    /// <summary>
    /// Read back through Get, the badge's status text and image color.
    /// </summary>
    string Badge => ((Text)badge.Get("statusText")).text;
    Color BadgeColor => ((Image)badge.Get("statusImage")).color;

    /// <summary>
    /// What a full session reset leaves: no room, no SmartFox client, the ping flag off and no crew
    /// role.
    /// </summary>
    void AssertSessionReset()
    {
        Assert.Null(Sfm.myRoom);
        Assert.Null(Sfm.sfs);
        Assert.False(Sfm.serverPingTest);
        Assert.Equal(CrewRole.NONE, GameManager.playerType);
    }

    [Fact]
    public void ASilentServerShowsTheBannerAndTheBadgeUntilTheClientIsBackInTheRoom()
    {
        SignIn();
        AddConnectionUi();
        // Before any ping the badge reads connected in green and the banner is hidden.
        Assert.Equal("connected", Badge);
        Assert.Equal(Color.green, BadgeColor);
        Assert.False(banner.messageObject.activeSelf);
        JoinOther();
        // One $Unity.PING arms the watchdog; the second client then stays silent, so within 800
        // frames the badge turns red with Reconnecting and the banner shows its text.
        Ext("$Unity.PING");

        Assert.True(Engine.RunUntil(() => Badge == "Reconnecting", 800));
        Assert.Equal(Color.red, BadgeColor);
        Assert.True(banner.messageObject.activeSelf);
        Assert.Equal("Network error, Please Wait", banner.messageText.text);

        // Reconnection is expected soon after, within 20 frames, bringing the green badge back and
        // hiding the banner.
        Assert.True(Engine.RunUntil(() => Sfm.myRoom != null, 20));
        Assert.Equal("connected", Badge);
        Assert.Equal(Color.green, BadgeColor);
        Assert.False(banner.messageObject.activeSelf);
    }

    [Fact]
    public void AKickResetsTheSessionAndTheBannerGoesAfterSixSeconds()
    {
        SignIn();
        AddConnectionUi();
        // The client is dropped from the server side; one frame later the session has been reset.
        GameServer.Kick(Sfm.sfs.MySelf);
        Engine.Frame();

        AssertSessionReset();
        Assert.Equal("Reconnecting", Badge);
        Assert.True(banner.messageObject.activeSelf);
        Assert.Equal("Network error, Please Wait", banner.messageText.text);
        // The banner stays six seconds: still shown after 5.8 s, gone after 0.3 s more, at 6.1 s.
        Engine.Seconds(5.8f);
        Assert.True(banner.messageObject.activeSelf);
        Engine.Seconds(0.3f);
        Assert.False(banner.messageObject.activeSelf);
    }

    /// <summary>
    /// Both spellings of the message end the session the same way.
    /// </summary>
    [Theory]
    [InlineData("sessionend")]
    [InlineData("endsession")]
    public void TheServerEndingTheSessionResetsIt(string message)
    {
        SignIn();
        JoinOther();
        Say(message);
        AssertSessionReset();
    }

    [Fact]
    public void AfterTheThirdReconnectTheNextSilenceResetsTheSession()
    {
        SignIn();
        int lost = 0;
        // Held in a variable so undo removes the very delegate that was added.
        Action count = () => lost++;
        SmartfoxManager.onSenseOff += count;
        undo.Add(() => SmartfoxManager.onSenseOff -= count);
        JoinOther();
        Ext("$Unity.PING");

        // Each of three silences raises onSenseOff once and is followed by a rejoin within 20
        // frames.
        for (int i = 1; i <= 3; i++)
        {
            Assert.True(Engine.RunUntil(() => lost == i, 800));
            Assert.True(Engine.RunUntil(() => Sfm.myRoom != null, 20));
        }
        // The fourth silence is not reported again; instead the client is dropped, so lost stays
        // at 3 and the session is reset.
        Assert.True(Engine.RunUntil(() => Sfm.sfs == null, 800));
        Assert.Equal(3, lost);
        AssertSessionReset();
    }

    [Fact]
    public void TheUdpPingIsAnsweredOverUdpWithoutArmingTheWatchdog()
    {
        SignIn();
        bool lost = false;
        Action report = () => lost = true;
        SmartfoxManager.onSenseOff += report;
        undo.Add(() => SmartfoxManager.onSenseOff -= report);
        JoinOther();
        // $Udp.PING gets $Udp.PONG and no $Unity.PONG; 16 seconds of silence after it raise no
        // loss and the room stays joined, so this ping does not arm the watchdog the $Unity ping
        // does.
        Ext("$Udp.PING");
        Assert.NotNull(Heard("$Udp.PONG"));
        Assert.Null(Heard("$Unity.PONG"));
        Engine.Seconds(16f);
        Assert.False(lost);
        Assert.NotNull(Sfm.myRoom);
    }

    [Fact]
    public void QuittingShowsTheExitScreenAndQuitsAtTheEndOfTheFrame()
    {
        SignIn();
        // Quit only shows ExitScreen at once; the engine's quit flag is set at the end of the next
        // frame.
        Application.Quit();
        Assert.False(Engine.QuitRequested);
        Assert.True(Find<GameObject>("ExitScreen").activeSelf);
        Engine.Frame();
        Assert.True(Engine.QuitRequested);
    }
}

/// <summary>Receive the room state from room variables (job B3), set by another client of the room.</summary>
public class JobsABRoomStateTests : JobsABRoomTest
{
    [Fact]
    public void TheRoomVariablesSetTheSessionState()
    {
        SignIn();
        JoinOther();
        // -1 means the event has not been raised yet.
        int observers = -1;
        Action<int> countObservers = n => observers = n;
        SmartfoxManager.observerCountChanged += countObservers;
        undo.Add(() => SmartfoxManager.observerCountChanged -= countObservers);

        // All variables go out in one request, so one frame handles them together;
        // pilot_observer_count 3 reaches both the event and GameManager.observerCount, and mid 12
        // inside scan_settings becomes the selected mission id.
        SetVars(("dronefov", Obj(("fovh", 80.0), ("fovv", 45.0), ("fovhzoom", 40.0), ("fovvzoom", 22.5))),
            ("scan_settings", Obj(("cf", 3), ("pf", 1), ("av", 20), ("sp", 7), ("ais", 1), ("wpd", 4), ("pmode", "grid"), ("ev", 1), ("csd", 90), ("mid", 12))),
            ("pilot_observer_count", 3), ("isGimbal", 1), ("takeofflocationaltInFeet", 120),
            ("refpoint", Obj(("status", 1), ("lng", 2.5), ("lat", 48.1))), ("hstream_res", Obj(("w", 1920), ("h", 1080))),
            ("activestreamnormal", 1), ("activestream360", 1), ("isFullCommands", 1));

        Assert.Equal((80f, 45f, 40f, 22.5f), (GameManager.fieldOfViewX, GameManager.fieldOfViewY, GameManager.zoomFieldOfViewX, GameManager.zoomFieldOfViewY));
        Assert.Equal((3, 1, 20, 7, 1, 4, "grid", 1, 90), (ScanSettings.photofreqval, ScanSettings.photoformatindex, ScanSettings.angularspeedval,
            ScanSettings.scansettings_speed, ScanSettings.autoImageStart, ScanSettings.scansettings_wpd, ScanSettings.scansettings_pmode,
            ScanSettings.setting_ev, ScanSettings.setting_cameraHeading));
        Assert.Equal(12, MissionSelection.selectedMissionId);
        Assert.Equal(3, observers);
        Assert.Equal(3, GameManager.observerCount);
        Assert.True(GameManager.isGimbal);
        // takeofflocationaltInFeet 120 turns the ground altitude on with the value 120 as given.
        Assert.True(Sfm.groundAltitudeActive);
        Assert.Equal(120f, Sfm.groundAltitude);
        // refpoint with status 1 marks the reference point set, with its lng and lat copied.
        Assert.True(Sfm.isRefPointSet);
        Assert.Equal((2.5, 48.1), (Sfm.refLongitude, Sfm.refLatitude));
        Assert.Equal((1920, 1080), (GameManager.ctrWidth, GameManager.ctrHeight));
        Assert.True(GameManager.ActiveStreamNormal);
        Assert.True(GameManager.ActiveStream360);
        Assert.True(Sfm.isFullCommands);
    }

    [Fact]
    public void TheVideoStateSaysWhetherTheDroneVideoIsPublished()
    {
        SignIn();
        JoinOther();
        var events = new List<string>();
        Action published = () => events.Add("publish"), ended = () => events.Add("done");
        SmartfoxManager.onVideoPublish += published;
        SmartfoxManager.onVideoEnd += ended;
        undo.Add(() => { SmartfoxManager.onVideoPublish -= published; SmartfoxManager.onVideoEnd -= ended; });

        // done and then publish: the flag follows the latest state, and each state raises its own
        // event in that order.
        SetVars(("gameState", Obj(("video", "done"))));
        Assert.False(SmartfoxManager.videoPublished);
        SetVars(("gameState", Obj(("video", "publish"))));
        Assert.True(SmartfoxManager.videoPublished);
        Assert.Equal(new[] { "done", "publish" }, events);
    }

    [Theory]
    [InlineData("storagedetails", nameof(SmartfoxManager.storageSFSO), nameof(SmartfoxManager.onStorageUpdate))]
    [InlineData("boundary_settings", nameof(SmartfoxManager.boundarySFSO), nameof(SmartfoxManager.onBoundarySettings))]
    [InlineData("extra_settings", nameof(SmartfoxManager.extraSettingsSFSO), nameof(SmartfoxManager.onExtraSettings))]
    [InlineData("alertsstatus", nameof(SmartfoxManager.alertSFSO), nameof(SmartfoxManager.onAlertMessage))]
    [InlineData("preview", nameof(SmartfoxManager.previewSFSO), nameof(SmartfoxManager.onPreview))]
    public void AnObjectVariableIsKeptForItsScreenAndAnnounced(string variable, string field, string evt)
    {
        SignIn();
        JoinOther();
        int raised = 0;
        var handler = new Action(() => raised++);
        // The event is found by name for each case and handled with a null target, since these
        // events are static.
        var e = typeof(SmartfoxManager).GetEvent(evt);
        e.AddEventHandler(null, handler);
        undo.Add(() => e.RemoveEventHandler(null, handler));

        // One variable holding mark 7; one event is expected, and the kept object must carry the
        // same 7.
        SetVars((variable, Obj(("mark", 7))));

        Assert.Equal(1, raised);
        var kept = (ISFSObject)typeof(SmartfoxManager).GetField(field).GetValue(null);
        Assert.Equal(7, kept.GetInt("mark"));
    }

    // B1: the pilot's sign-in logs in as the left seat; on joining it sets the room's control and its seat's status and
    // tells the room to move on.
    [Fact]
    public void ThePilotJoinsAsTheLeftSeatAndSetsTheControlAndItsStatus()
    {
        // The other client joins first so its listener hears the sendNext the program sends on
        // joining.
        JoinOther();
        SignIn();
        // An extra frame lets the variables the program set on join come back into the local room.
        Engine.Frame();

        Assert.True(GameManager.iAmLeft);
        // control 0 names the left seat, the seat iAmLeft says this client holds.
        Assert.Equal(0, Sfm.myRoom.GetVariable("control").GetIntValue());
        Assert.Equal(1, Sfm.myRoom.GetVariable("leftpilotstatus").GetIntValue());
        Assert.Contains(heard, h => h.name == "sendNext");
    }

    [Fact]
    public void TheControlVariableGivesTheCommandsToTheSeatItNames()
    {
        SignIn();
        // This client is the left seat, so control 1 gives the commands to the other seat and
        // control 0 gives them back here.
        Assert.Equal(Side.LEFT, GameManager.seatSide);
        JoinOther();
        var changes = new List<int>();
        Action<int> record = changes.Add;
        SmartfoxManager.onControlPilotChange += record;
        undo.Add(() => SmartfoxManager.onControlPilotChange -= record);

        SetVars(("control", 1));
        Assert.Equal(1, GameManager.crewIndex);
        Assert.False(GameManager.shareAllCommands);

        // headSet is deleted first, so a non-null headSet at the end can only be one the program
        // set itself.
        SetVars(("headSet", null));
        SetVars(("control", 0));
        // One more frame for the program's headSet write to reach the room.
        Engine.Frame();
        Assert.Equal(0, GameManager.crewIndex);
        Assert.True(GameManager.shareAllCommands);
        // Each control change raises onControlPilotChange with the seat index named: 1, then 0.
        Assert.Equal(new[] { 1, 0 }, changes);
        // The seat that now holds the commands tells the room whether its headset is on.
        Assert.NotNull(Sfm.myRoom.GetVariable("headSet"));
    }

    [Fact]
    public void AnUnchangedScanSettingIsNotAnnouncedAgain()
    {
        SignIn();
        JoinOther();
        int reloads = 0;
        Action reload = () => reloads++;
        SmartfoxManager.onMapReloadSetting += reload;
        undo.Add(() => SmartfoxManager.onMapReloadSetting -= reload);
        // The same object is sent twice with only mid changed: the mission id follows to 4 but the
        // reload event fires once, so a change of mid alone is not announced.
        var settings = Obj(("cf", 5), ("pf", 2), ("av", 30), ("sp", 9), ("ais", 0), ("wpd", 6), ("pmode", "orbit"), ("ev", 2), ("csd", 45), ("mid", 3));

        SetVars(("scan_settings", settings));
        settings.PutInt("mid", 4);
        SetVars(("scan_settings", settings));

        Assert.Equal(1, reloads);
        Assert.Equal(4, MissionSelection.selectedMissionId);
    }

    [Fact]
    public void AChosenMissionAndLevelAskTheServerToSetTheMissionElseTheReadyButtonComesBack()
    {
        SignIn();
        JoinOther();
        int reactivated = 0;
        Action reactivate = () => reactivated++;
        SmartfoxManager.onReactivateMission += reactivate;
        undo.Add(() => SmartfoxManager.onReactivateMission -= reactivate);

        // missionId alone raises onReactivateMission and sends no msetready.
        SetVars(("missionId", 5));
        Assert.Equal(1, reactivated);
        Assert.Null(Heard("$Unity.msetready"));

        // Once levelId is also set, msetready goes out carrying rId 1 and no further reactivation
        // is raised.
        SetVars(("levelId", 2));
        Assert.Equal(1, reactivated);
        Assert.Equal(1, Heard("$Unity.msetready").GetInt("rId"));
    }

    [Fact]
    public void ASeatTypeChangesOnlyTheClientInThatSeat()
    {
        SignIn();
        JoinOther();
        // A right-seat type leaves this left-seat client a pilot; a left-seat type of camera makes
        // it a camera observer, which isObserver does not count.
        SetVars(("right_seat_pilot_type", "observer"));
        Assert.Equal(CrewRole.PILOT, GameManager.playerType);

        SetVars(("left_seat_pilot_type", "camera"));
        Assert.Equal(CrewRole.CAMERA_OBSERVER, GameManager.playerType);
        Assert.False(GameManager.isObserver);
    }

    [Fact]
    public void VariablesAlreadyInTheRoomAreReadOnJoin()
    {
        // Variables set before this client signs in must be read when it joins.
        JoinOther();
        // psettings with ov false gives observerVoice false and raises observerVoiceChange, though
        // nothing changes after the join.
        SetVars(("dronefov", Obj(("fovh", 70.0), ("fovv", 40.0), ("fovhzoom", 35.0), ("fovvzoom", 20.0))),
            ("psettings", Obj(("ov", false))), ("pilot_observer_count", 4));
        bool voiceChanged = false;
        Action voice = () => voiceChanged = true;
        SmartfoxManager.observerVoiceChange += voice;
        undo.Add(() => SmartfoxManager.observerVoiceChange -= voice);

        SignIn();
        Engine.Frame();

        Assert.Equal(70f, GameManager.fieldOfViewX);
        Assert.Equal(4, GameManager.observerCount);
        Assert.False(SmartfoxManager.observerVoice);
        Assert.True(voiceChanged);
    }

    // F4: a marker mission already active at the join has its markers asked for from the menu; the mission room's
    // marker map shows them when it starts.
    [Fact]
    public void TheMarkerMissionActiveAtTheJoinShowsItsMarkersInTheMissionRoom()
    {
        // The marker reply holds one marker, Bridge.
        File.WriteAllText(Path.Combine(data, "getMissionMarker.json"), "{\"success\": 1, \"info\": {\"objects\": [" +
            "{\"id\": 5, \"place_name\": \"Bridge\", \"longitude\": \"0.001\", \"latitude\": \"0.001\", \"type\": \"0\", \"place_image\": \"\"}]}}");
        JoinOther();
        SetVars(("activeMarkerMissionId", 7));

        SignIn();
        Engine.Frame();

        // The request carries mission_id 7 from the room variable, followed by further parameters.
        Assert.Contains(backend.Requests, r => r.Contains("action=getMissionMarker&mission_id=7&"));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ARMarkerMapItem>(), i => i.marker.placeName == "Bridge");
    }

    // C9, F5: a return to the menu keeps the session's one marker manager, so after a second sign-in each user's
    // gps_lla gives one marker on the mission room's map.
    [Fact]
    public void AfterAReturnToTheMenuAndASecondSignInEachUsersGpsGivesOneMarker()
    {
        SignIn();
        // Back in MenuPC the resource check runs again and has to be closed with Done before the
        // code entry.
        GameStateManager.instace.toTwitchChat();   // as MenuExit's exit does
        RunUntilScene("MenuPC");
        Assert.True(Engine.RunUntil(() => Find<GameObject>("Done")?.activeInHierarchy == true));
        Find<Button>("Done").Click();
        Find<Button>("EnterCodeButton").Click();
        Submit("123456", "pw");
        RunUntilScene("mission2d");
        JoinOther();

        // Two users, uId 2 and 3: the map should show exactly two markers and the log no
        // exception.
        Say("gps_lla", Obj(("lat", 0.001), ("lng", 0.0), ("alt", 0.0), ("uId", 2), ("type", 1), ("name", "A")));
        Say("gps_lla", Obj(("lat", 0.002), ("lng", 0.0), ("alt", 0.0), ("uId", 3), ("type", 1), ("name", "B")));

        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ARMarkerMapItem>().Length);
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }

    [Fact]
    public void ACockpitOpeningElsewhereMakesThisClientReady()
    {
        SignIn();
        JoinOther();
        int ready = 0;
        // onCommandReady is an event of the current manager instance, not a static one.
        SmartfoxManager.DroneDelegate onReady = () => ready++;
        Sfm.onCommandReady += onReady;
        // isCockpit true from another client sets IsCockpit and readyStatus here and raises
        // onCommandReady once.
        SetVars(("isCockpit", true));
        Assert.True(Sfm.IsCockpit);
        Assert.True(Sfm.readyStatus);
        Assert.Equal(1, ready);
    }
}

/// <summary>Relay mission and race game state between clients (job B4).</summary>
public class JobsABGameStateTests : JobsABRoomTest
{
    [Fact]
    public void TheServersGameStateRestoresTheMissionOfARunningRace()
    {
        SignIn();
        JoinOther();
        // rc 2 becomes the round count and the current round is one more, 3; the four speeds go to
        // the mission state, cmds and tf turn on the controls and take-off, obsd gives the
        // observed ids, and ARS restores object 7's state 2.
        Ext("gameState", Obj(("rc", 2), ("fs", 1.5f), ("bs", 0.5f), ("ls", 0.75f), ("rs", 0.25f), ("cmds", true), ("tf", true),
            ("obsd", new[] { 3, 4 }), ("ARS", Arr(Obj(("aOID", 7), ("aOSt", 2)))), ("sm", Obj(("mission", "Ring run")))));

        var state = GameStateManager.instace.droneMissionState;
        Assert.Equal(2, state.roundCount);
        Assert.Equal(3, GameManager.currentRound);
        Assert.Equal((1.5f, 0.5f, 0.75f, 0.25f), (state.forwardSpeed, state.backwardSpeed, state.leftSpeed, state.rightSpeed));
        Assert.True(Sfm.isControlsEnabled);
        Assert.True(Sfm.isTakeOff);
        Assert.Equal(new[] { 3, 4 }, state.observedIds);
        Assert.Equal(2, state.arObjectStates[7]);
        Assert.Equal("Ring run", MissionSelection.selectedObject.GetUtfString("mission"));
    }

    [Fact]
    public void InTheFirstRoundTheObjectStatesAreNotRestored()
    {
        SignIn();
        JoinOther();
        // With rc 0 the same ARS entry leaves the object-state map empty.
        Ext("gameState", Obj(("rc", 0), ("ARS", Arr(Obj(("aOID", 7), ("aOSt", 2))))));
        Assert.Empty(GameStateManager.instace.droneMissionState.arObjectStates);
    }

    [Fact]
    public void OnlyTheFirstRoomSettingsAfterJoiningApplyAndTheVideoLagHasAFloor()
    {
        SignIn();
        JoinOther();
        // vlt 0.05 is below the floor and becomes 0.1; the other values are copied as given and
        // the whole object is kept as roomSettings.
        Ext("SVS", Obj(("vlt", 0.05), ("auto_repair_shields_seconds", 7.5), ("attack_cooldown_time", 2.0), ("FPZoomLevel", 0.5)));
        Assert.Equal(0.1f, GameManager.video_lag);
        Assert.Equal((7.5f, 2f, 0.5f), (GameManager.berryTimer, GameManager.attack_cooldown, GameManager.FPZoomLevel));
        Assert.Equal(7.5, Sfm.roomSettings.GetDouble("auto_repair_shields_seconds"));

        // A second SVS changes nothing, even with vlt 0.4 above the floor.
        Ext("SVS", Obj(("vlt", 0.4), ("auto_repair_shields_seconds", 9.0)));
        Assert.Equal(0.1f, GameManager.video_lag);
        Assert.Equal(7.5f, GameManager.berryTimer);
    }

    [Fact]
    public void TheServerSaysWhetherTheTakeOffWorked()
    {
        SignIn();
        JoinOther();
        int tookOff = 0, failed = 0;
        Action up = () => tookOff++;
        SmartfoxManager.DroneDelegate down = () => failed++;
        Sfm.onTakeOff += up;
        Sfm.onTakeOffFailed += down;

        // s 0 counts as a failed take-off and clears isTakeOff; s 1 raises onTakeOff and sets it.
        Say("takeoffstatus", Obj(("s", 0), ("t", -1)));
        Assert.Equal((0, 1), (tookOff, failed));
        Assert.False(Sfm.isTakeOff);

        Say("takeoffstatus", Obj(("s", 1), ("t", 1)));
        Assert.Equal((1, 1), (tookOff, failed));
        Assert.True(Sfm.isTakeOff);
    }

    [Fact]
    public void TheCommandStatusEnablesTheControlsAndTheSeatInControlGetsThemBack()
    {
        SignIn();
        JoinOther();
        var statuses = new List<int>();
        var seats = new List<int>();
        SmartfoxManager.SFSDelegate onStatus = d => statuses.Add(d.GetInt("s"));
        Action<int> onSeat = seats.Add;
        Sfm.commandChange += onStatus;
        SmartfoxManager.onControlPilotChange += onSeat;
        undo.Add(() => SmartfoxManager.onControlPilotChange -= onSeat);
        // control 0 makes this left seat the controller; the seat list is then cleared so only
        // changes caused by cmdstatus are counted.
        SetVars(("control", 0));
        seats.Clear();

        // s 0 turns off the controls and command sharing; s 1 turns both on, each raising
        // commandChange with its status and onControlPilotChange with seat 0.
        Say("cmdstatus", Obj(("s", 0)));
        Assert.False(Sfm.isControlsEnabled);
        Assert.False(GameManager.shareAllCommands);

        Say("cmdstatus", Obj(("s", 1)));
        Assert.True(Sfm.isControlsEnabled);
        Assert.True(GameManager.shareAllCommands);
        Assert.Equal(new[] { 0, 1 }, statuses);
        Assert.Equal(new[] { 0, 0 }, seats);
    }

    [Fact]
    public void AFinishedMissionIsReportedWithThePilotsNameAndTime()
    {
        SignIn();
        // The user variable supplies the name the finish report carries.
        JoinOther(Obj(("name", "Rival"), ("ob", true)));
        var finished = new List<(int id, string name, int time, int status)>();
        Action<int, string, int, int> record = (id, name, time, status) => finished.Add((id, name, time, status));
        SmartfoxManager.SoMissionFinish += record;
        undo.Add(() => SmartfoxManager.SoMissionFinish -= record);

        // status 1 with 95 seconds, then status 2 with no missionTime, reported as 0; both carry
        // the sender's user id.
        Say("emission", Obj(("status", 1), ("missionTime", 95)));
        Say("emission", Obj(("status", 2)));

        Assert.Equal(new[] { (other.MySelf.Id, "Rival", 95, 1), (other.MySelf.Id, "Rival", 0, 2) }, finished);
    }

    [Fact]
    public void TheClientsOwnMessagesComingBackAreNotActedOn()
    {
        SignIn();
        JoinOther();
        var rings = new List<int>();
        Action<int> record = rings.Add;
        SmartfoxManager.onPassedRings += record;
        undo.Add(() => SmartfoxManager.onPassedRings -= record);

        // No race is loaded: no ring has been passed.
        Sfm.sendCommand("ring_pass", Obj(("rNum", 0)));
        // The message reaches the room, as the second client hears it, but the program's own copy
        // coming back raises nothing.
        Engine.Frame();
        Assert.NotNull(Heard("ring_pass"));
        // The same message from the other client raises onPassedRings once with ring 0.
        Say("ring_pass", Obj(("rNum", 0)));
        Assert.Equal(new[] { 0 }, rings);
    }

    [Theory]
    [InlineData("DroneState", nameof(SmartfoxManager.onDroneState))]
    [InlineData("inputDisk", nameof(SmartfoxManager.onInputDisk))]
    [InlineData("mouse", nameof(SmartfoxManager.onMouse))]
    [InlineData("crosshair", nameof(SmartfoxManager.onCrosshair))]
    [InlineData("crosshair2d", nameof(SmartfoxManager.onCrosshair2d))]
    [InlineData("move", nameof(SmartfoxManager.onMove))]
    [InlineData("preset_change", nameof(SmartfoxManager.onPresetChange))]
    [InlineData("SelectedWeapon", nameof(SmartfoxManager.onSelectedWeapon))]
    [InlineData("energyBall", nameof(SmartfoxManager.onEnergyBall))]
    [InlineData("LeaderState", nameof(SmartfoxManager.onLeaderState))]
    public void AnotherSeatsGameplayMessageReachesItsEvent(string message, string evt)
    {
        SignIn();
        JoinOther();
        ISFSObject got = null;
        // Each message name maps to an instance event; the handler keeps the data object it is
        // passed.
        typeof(SmartfoxManager).GetEvent(evt).AddEventHandler(Sfm, new SmartfoxManager.SFSDelegate(d => got = d));
        Say(message, Obj(("value", 42)));
        Assert.Equal(42, got?.GetInt("value"));
    }

    [Fact]
    public void TheServerAnnouncesTheMapAndTheSectorPanel()
    {
        SignIn();
        JoinOther();
        bool ready = false;
        Action onReady = () => ready = true;
        SmartfoxManager.onMapReady += onReady;
        undo.Add(() => SmartfoxManager.onMapReady -= onReady);

        // mapready raises onMapReady; the sectorPanel object is kept in sectorSFSO.
        Ext("mapready");
        Ext("sectorPanel", Obj(("sectors", 4)));

        Assert.True(ready);
        Assert.Equal(4, SmartfoxManager.sectorSFSO.GetInt("sectors"));
    }
}

/// <summary>The public-message protocol for markers, capture, scans, chat and weather (job B5, TSfsManager).</summary>
public class JobsABPublicMessageTests : JobsABRoomTest
{
    /// <summary>
    /// The manager's public-message helper, reached through the current instance.
    /// </summary>
    static TSfsManager Messages => SmartfoxManager.instance.sfsPublicMessages;

    [Fact]
    public void TheDronesReferencePointReachesTheScreens()
    {
        SignIn();
        JoinOther();
        var changes = new List<(bool, double, double)>();
        var set = new List<bool>();
        Action<bool, double, double> onChange = (on, lng, lat) => changes.Add((on, lng, lat));
        Action<bool> onSet = set.Add;
        TSfsManager.OnRefPointChange += onChange;
        TSfsManager.OnRefPointSetChange += onSet;
        undo.Add(() => { TSfsManager.OnRefPointChange -= onChange; TSfsManager.OnRefPointSetChange -= onSet; });

        // refPoint gives (true, lng, lat) and refPointRemoved gives (false, 0, 0); the set event
        // reports true, then false.
        Say("refPoint", Obj(("lng", 2.35), ("lat", 48.85)));
        Say("refPointRemoved");

        Assert.Equal(new[] { (true, 2.35, 48.85), (false, 0.0, 0.0) }, changes);
        Assert.Equal(new[] { true, false }, set);
    }

    [Fact]
    public void AReferencePointSetHereGoesToTheRoomAndToThisClientsOwnScreens()
    {
        SignIn();
        JoinOther();
        var changes = new List<(bool, double, double)>();
        Action<bool, double, double> onChange = (on, lng, lat) => changes.Add((on, lng, lat));
        TSfsManager.OnRefPointChange += onChange;
        undo.Add(() => TSfsManager.OnRefPointChange -= onChange);

        // A point set here is sent to the room and also raised once locally within the same frame.
        Messages.refPoint(2.0, 41.0);
        Engine.Frame();

        Assert.Equal((2.0, 41.0), (Heard("refPoint").GetDouble("lng"), Heard("refPoint").GetDouble("lat")));
        Assert.Equal(new[] { (true, 2.0, 41.0) }, changes);
    }

    [Fact]
    public void TheDronesCaptureAndScanStatusReachTheirEvents()
    {
        SignIn();
        JoinOther();
        var log = new List<string>();
        Action<int> recording = s => log.Add("recording " + s);
        Action<bool> interval = on => log.Add("interval " + on);
        Action photo = () => log.Add("photo");
        Action<bool> scan = on => log.Add("scan " + on);
        Action count = () => log.Add("count " + TSfsManager.countUpdate);
        TSfsManager.OnRecardVideo += recording;
        TSfsManager.OnMoveAnother += interval;
        TSfsManager.OnCaputurePhoto += photo;
        TSfsManager.OnScanStartStop += scan;
        TSfsManager.OnCountUpdate += count;
        undo.Add(() =>
        {
            TSfsManager.OnRecardVideo -= recording; TSfsManager.OnMoveAnother -= interval; TSfsManager.OnCaputurePhoto -= photo;
            TSfsManager.OnScanStartStop -= scan; TSfsManager.OnCountUpdate -= count;
        });

        // recording status -2 is passed on as is; camera_interval s 1 and -1 give true and false;
        // countUpdate is set before OnCountUpdate runs, so the handler reads 7.
        Say("recording_status", Obj(("s", -2)));
        Say("camera_interval", Obj(("s", 1)));
        Say("camera_interval", Obj(("s", -1)));
        Say("shoot_photo");
        Say("startscan");
        Say("stopscan");
        Say("capture_count", Obj(("count", 7)));

        Assert.Equal(new[] { "recording -2", "interval True", "interval False", "photo", "scan True", "scan False", "count 7" }, log);
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    [InlineData(-1, false)]
    [InlineData(5, null)]
    public void TheMissionLoadStatusSaysWhetherTheMissionIsLoaded(int status, bool? loaded)
    {
        // Only 1, 0 and -1 raise OnLoadMission; 5 raises nothing and leaves got null.
        SignIn();
        JoinOther();
        bool? got = null;
        Action<bool> onLoad = v => got = v;
        TSfsManager.OnLoadMission += onLoad;
        undo.Add(() => TSfsManager.OnLoadMission -= onLoad);
        Say("missionload", Obj(("s", status)));
        Assert.Equal(loaded, got);
    }

    [Fact]
    public void AutoFlightGoesToAPointOrFollowsAUserAndReportsItsState()
    {
        SignIn();
        JoinOther();
        // A normal marker is sent with type 0 and no uId; a static one with type 1 and its sfsId
        // as uId.
        Messages.sendAutoFlyPoint(new MarkerInfo { long_italuge = 2.1, lat_itatuge = 48.2, type = ARMarkerManager.TYPE_NORMAL, sfsId = 9 });
        var point = Heard("dest_points");
        Assert.Equal((2.1, 48.2, 0), (point.GetDouble("lng"), point.GetDouble("lat"), point.GetInt("type")));
        Assert.False(point.ContainsKey("uId"));
        Messages.sendAutoFlyPoint(new MarkerInfo { type = ARMarkerManager.TYPE_STATIC, sfsId = 9 });
        Assert.Equal((1, 9), (Heard("dest_points").GetInt("type"), Heard("dest_points").GetInt("uId")));

        var states = new List<int>();
        Action<int> onState = states.Add;
        TSfsManager.OnAutoFlyState += onState;
        undo.Add(() => TSfsManager.OnAutoFlyState -= onState);
        // start, reached and cancel give the states 1, 2 and 0.
        Say("dest_start");
        Say("dest_reached");
        Say("dest_cancel");
        Assert.Equal(new[] { 1, 2, 0 }, states);
    }

    [Fact]
    public void AScanMissionStartsInTheRoomItNamesOrElseInThisRoom()
    {
        SignIn();
        JoinOther();
        var starts = new List<(string, int, int)>();
        Action<string, int, int> onStart = (mode, mission, room) => starts.Add((mode, mission, room));
        TSfsManager.OnStartScanMission += onStart;
        undo.Add(() => TSfsManager.OnStartScanMission -= onStart);

        // Without roomId the start names this room, 1; with roomId 9, that room.
        Say("scanmission", Obj(("scanMode", "CIRCLE"), ("mId", 4)));
        Say("scanmission", Obj(("scanMode", "AREA"), ("mId", 6), ("roomId", 9)));

        Assert.Equal(new[] { ("CIRCLE", 4, 1), ("AREA", 6, 9) }, starts);
    }

    [Fact]
    public void ChatAndWeatherReportsTravelThroughTheRoom()
    {
        SignIn();
        JoinOther();
        var lines = new List<string>();
        Action<string> onChat = lines.Add;
        // WeatherReportData is read inside the handler, so it must be set before OnWeatherReport
        // is raised.
        Action onWeather = () => lines.Add("weather " + TSfsManager.WeatherReportData.GetUtfString("report"));
        TSfsManager.OnTextChat += onChat;
        TSfsManager.OnWeatherReport += onWeather;
        undo.Add(() => { TSfsManager.OnTextChat -= onChat; TSfsManager.OnWeatherReport -= onWeather; });

        Say("TCHAT", Obj(("msg", "hello")));
        Say("WeatherReport", Obj(("report", "calm")));
        Assert.Equal(new[] { "hello", "weather calm" }, lines);

        // Sending goes through the room to the other client under the same message names.
        Messages.sendMsg("hi");
        Messages.SendWeatherReport("windy");
        Assert.Equal("hi", Heard("TCHAT").GetUtfString("msg"));
        Assert.Equal("windy", Heard("WeatherReport").GetUtfString("report"));
    }

    [Fact]
    public void ReturningHomeTakesTheControlsAway()
    {
        SignIn();
        JoinOther();
        var statuses = new List<int>();
        Action<int> onHome = statuses.Add;
        TSfsManager.OnHomeReturnStatus += onHome;
        undo.Add(() => TSfsManager.OnHomeReturnStatus -= onHome);
        Say("cmdstatus", Obj(("s", 1)));
        Assert.True(Sfm.isControlsEnabled);

        // returnhome 0 leaves the controls on and 1 turns them off; both raise their status.
        Say("returnhome", Obj(("s", 0)));
        Assert.True(Sfm.isControlsEnabled);
        Say("returnhome", Obj(("s", 1)));
        Assert.False(Sfm.isControlsEnabled);
        Assert.Equal(new[] { 0, 1 }, statuses);
    }

    [Fact]
    public void AnotherClientsMarkersAreAddedRemovedAndReplacedBySnapshots()
    {
        SignIn();
        JoinOther();
        var markers = ARMarkerManager.Instance.GetGPSMarkers;
        // The marker is stored under its id 5 with its name, coordinates and type.
        Say("AddMarker", Obj(("id", 5), ("name", "Tower"), ("lon", 2.1), ("lat", 48.2), ("px", 1f), ("py", 0f), ("pz", 2f),
            ("type", ARMarkerManager.TYPE_NORMAL), ("sid", 0)));
        var tower = markers[5];
        Assert.Equal(("Tower", 2.1, 48.2, ARMarkerManager.TYPE_NORMAL), (tower.placeName, tower.long_italuge, tower.lat_itatuge, tower.type));

        Say("RemoveMarker", Obj(("id", 5)));
        Assert.Empty(markers);

        // AllMarkers replaces the whole set: ids 6 and 7, and then an empty array clears it.
        Say("AllMarkers", Obj(("markers", Arr(Obj(("id", 6), ("name", "Gate"), ("type", ARMarkerManager.TYPE_NORMAL)),
            Obj(("id", 7), ("name", "Pier"), ("type", ARMarkerManager.TYPE_NORMAL))))));
        Assert.Equal(new[] { 6, 7 }, markers.Keys.OrderBy(k => k));
        Say("AllMarkers", Obj(("markers", Arr())));
        Assert.Empty(markers);
    }

    [Fact]
    public void AMarkerMadeWhileDisconnectedIsSentWhenTheRoomIsJoinedAgain()
    {
        SignIn();
        JoinOther();
        // With the program's client disconnected, a marker made now is held rather than sent.
        Sfm.sfs.Disconnect();
        Engine.Frame();
        Messages.LocalPendMarker(new MarkerInfo { placeName = "Hangar", long_italuge = 2.2, lat_itatuge = 48.3, type = ARMarkerManager.TYPE_NORMAL });
        Assert.Null(Heard("AddMarker"));

        // Relogin rejoins within 20 frames, and the held marker then goes out with its name and
        // coordinates.
        Sfm.Relogin();
        Assert.True(Engine.RunUntil(() => Sfm.myRoom != null, 20));
        var sent = Heard("AddMarker");
        Assert.Equal(("Hangar", 2.2, 48.3), (sent.GetUtfString("name"), sent.GetDouble("lon"), sent.GetDouble("lat")));
    }
}

/// <summary>Route room variables and messages to handlers (job B6): Network.MessageDispatcher and Network.RoomVariableRouter.</summary>
public class JobsABRouterTests : JobsABRoomTest
{
    static Network.MessageDispatcher Dispatcher => Network.MessageDispatcher.Instance;
    static Network.RoomVariableRouter Router => Network.RoomVariableRouter.Instance;

    [Fact]
    public void AListenerGetsAnotherClientsMessagesUntilItIsRemoved()
    {
        SignIn();
        JoinOther();
        var lines = new List<int>();
        Action<BaseEvent> onLine = e => lines.Add(((ISFSObject)e.Params["data"]).GetInt("n"));
        // The removal is also registered in undo, so the listener goes even if an assertion fails
        // before the explicit removal.
        Dispatcher.AddMessageListener("line", onLine);
        undo.Add(() => Dispatcher.RemoveMessageListener("line", onLine));

        Say("line", Obj(("n", 1)));
        // A message this client sends reaches the room but not its own listener, and after removal
        // none arrive, so lines holds only 1.
        Dispatcher.SendPublicMessageWithData("line", Obj(("n", 2)));
        Engine.Frame();
        Assert.Equal(2, Heard("line").GetInt("n"));
        Dispatcher.RemoveMessageListener("line", onLine);
        Say("line", Obj(("n", 3)));

        Assert.Equal(new[] { 1 }, lines);
    }

    [Fact]
    public void ARoomVariableListenerGetsItsVariablesValuesAndRequestsReachTheRoom()
    {
        SignIn();
        JoinOther();
        var got = new List<int>();
        Action<RoomVariable> onVar = v => got.Add(v.GetIntValue());
        Dispatcher.AddRoomVarListener("torchlevel", onVar);
        undo.Add(() => Dispatcher.RemoveRoomVarListener("torchlevel", onVar));

        // torchlevel 2 is delivered, other goes to no listener, deleting torchlevel delivers
        // nothing, and 3 is delivered, giving 2 and 3.
        SetVars(("torchlevel", 2), ("other", 5));
        SetVars(("torchlevel", null));
        SetVars(("torchlevel", 3));
        // The extension request is passed on to the room, where the second client hears it.
        Dispatcher.SendExtensionRequest("$Unity.handraising", Obj(("seat", 0)));
        Dispatcher.SendRoomVariable(new SFSRoomVariable("cockpitSeatListOpened", 1));

        Assert.Equal(new[] { 2, 3 }, got);
        Assert.Equal(0, Heard("$Unity.handraising").GetInt("seat"));
        // The room variable needs a frame to come back into the local room.
        Engine.Frame();
        Assert.Equal(1, Sfm.myRoom.GetVariable("cockpitSeatListOpened").GetIntValue());
    }

    [Fact]
    public void TheControllerSessionIdIsReadFromTheRoom()
    {
        SignIn();
        JoinOther();
        // 0 while the variable is absent, 77 once it is set.
        Assert.Equal(0, Dispatcher.GetControllerSessionId());
        SetVars(("controller_session_id", 77));
        Assert.Equal(77, Dispatcher.GetControllerSessionId());
    }

    [Fact]
    public void TheSharedMenuAndScreenLayoutsFollowTheirRoomVariables()
    {
        SignIn();
        JoinOther();
        // Handlers are looked up by type from the router and cast to read their data and events.
        var menu = (Network.MenuRoomVariableHandler)Router.GetHandler<Network.MenuRoomVariableHandler>();
        var streams = (Network.VideoStreamsHandler)Router.GetHandler<Network.VideoStreamsHandler>();
        int menus = 0, layouts = 0;
        Action onMenu = () => menus++, onStreams = () => layouts++;
        menu.MenuUpdated += onMenu;
        streams.StreamsUpdated += onStreams;
        undo.Add(() => { menu.MenuUpdated -= onMenu; streams.StreamsUpdated -= onStreams; });

        // jsonMenu goes to JsonUI.Menu.menuSFSO and videostreams to the streams handler, one event
        // each.
        SetVars(("jsonMenu", Obj(("title", "Lights"))), ("videostreams", Obj(("layout", 2))));

        Assert.Equal((1, 1), (menus, layouts));
        Assert.Equal("Lights", JsonUI.Menu.menuSFSO.GetUtfString("title"));
        Assert.Equal(2, streams.StreamsObject.GetInt("layout"));
    }

    [Fact]
    public void LayoutsAlreadyInTheRoomAreLoadedOnJoin()
    {
        // Set before sign-in; the router's handlers take them up on join, with no extra frame
        // stepped.
        JoinOther();
        SetVars(("textboxes", Obj(("texts", 3))), ("arobjects", Obj(("objects", 4))));
        SignIn();
        var texts = (Network.TextboxesHandler)Router.GetHandler<Network.TextboxesHandler>();
        var objects = (Network.ArObjectsHandler)Router.GetHandler<Network.ArObjectsHandler>();
        Assert.Equal(3, texts.Textboxes.GetInt("texts"));
        Assert.Equal(4, objects.arObjects.GetInt("objects"));
    }
}

/// <summary>Build REST URLs (job B7): GameManager.GetApiUrl after the sign-in set the session key and the data server.</summary>
public class JobsABApiUrlTests : JobsABSignedInTest
{
    [Fact]
    public void UrlsCarryTheSessionKeyAndOnlyTheListedOnesTheDataServer()
    {
        SignIn();
        // The private server's address the base class saved in PlayerPrefs.
        string root = "http://127.0.0.1:" + backend.Port + "/admin/apisessions.php?action=";
        // Map puts the argument in sfsRoomId, then an empty session key and data_server_id 1;
        // Presets takes the code and gets no data server.
        Assert.Equal(root + "getmaps&sfsRoomId=1&sessionkey=&data_server_id=1", GameManager.GetApiUrl("Map", "1"));
        Assert.Equal(root + "getpilotpresets&code=123456&sessionkey=", GameManager.GetApiUrl("Presets", "123456"));
    }

    [Fact]
    public void AnUnknownKeyIsLoggedAndThrows()
    {
        SignIn();
        // An unknown key both logs its name and throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => GameManager.GetApiUrl("NoSuchKey"));
        Assert.Contains(Debug.Lines, l => l.Contains("url key not defined NoSuchKey"));
    }
}

/// <summary>Read numbers and vectors from SFS data (job B8): the lenient readers callers use on server data.</summary>
public class JobsABSfsReaderTests
{
    [Fact]
    public void RadiansBecomeEulerAnglesAndVectorsWithTheAxesReordered()
    {
        var a = new SFSArray();
        a.AddDouble(0.1);
        a.AddDouble(0.2);
        a.AddDouble(0.3);
        // For 0.1, 0.2, 0.3 radians: Euler x from the second, y from minus the third, z from minus
        // the first, compared within 0.01 degrees.
        var expected = Quaternion.Euler(0.2f * Mathf.Rad2Deg, -0.3f * Mathf.Rad2Deg, -0.1f * Mathf.Rad2Deg);
        Assert.True(Quaternion.Angle(expected, SfsArrayConverter.RotationFromArray(a)) < 0.01f);
        var v = SfsArrayConverter.VectorFromArray(a);
        // The vector is (-second, third, first), so (-0.2, 0.3, 0.1).
        Assert.Equal((-0.2f, 0.3f, 0.1f), (v.x, v.y, v.z));
    }

    [Fact]
    public void ANumberIsReadWhetherItCameAsFloatDoubleOrInt()
    {
        var o = new SFSObject();
        o.PutFloat("f", 1.5f);
        o.PutDouble("d", 2.5);
        o.PutInt("i", 3);
        // Float, double and int entries all read back as float; GetObjectFloat does the same for
        // double and int.
        Assert.Equal((1.5f, 2.5f, 3f), (SfsArrayConverter.ReadFloatFromObject(o, "f"), SfsArrayConverter.ReadFloatFromObject(o, "d"),
            SfsArrayConverter.ReadFloatFromObject(o, "i")));
        Assert.Equal((2.5f, 3f), (SfsHelpers.GetObjectFloat(o, "d"), SfsHelpers.GetObjectFloat(o, "i")));
    }
}

/// <summary>Answer an admin's client-status query (job B9).</summary>
public class JobsABAdminStatusTests : JobsABRoomTest
{
    [Fact]
    public void TheAdminsStatusQueryIsAnsweredToTheRoom()
    {
        // The left pilot of a fly-together session, ready in the briefing.
        Reply("\"is_single_player\": \"1\"", "\"is_single_player\": \"0\"");
        SignIn();
        // ReadyButton marks this seat ready, which the status answer later reports as 1.
        Find<Button>("ReadyButton").Click();
        // The admin is simply another room user with a name variable.
        JoinOther(Obj(("name", "admin"), ("ob", true)));
        Say("$Admin.clientStatus");

        var status = Heard("clientStatusResponse");
        Assert.NotNull(status);
        // Traced: client type 0, left seat 1, status 1 for ready, audio and video 0, and the
        // passcode 123456 as an int.
        Assert.Equal((0, 1, 1, 0, 0, 123456), (status.GetInt("clienttype"), status.GetInt("isleftseat"), status.GetInt("status"),
            status.GetInt("audioStatus"), status.GetInt("videoStatus"), status.GetInt("passcode")));
    }
}

/// <summary>The server's box warnings in the cockpit (job B4): "warningzone", "outofbox", "moveintobox".</summary>
public class JobsABBoxWarningTests : JobsABRoomTest
{
    [Fact]
    public void InTheCockpitTheServersBoxWarningsAreShown()
    {
        // A pilot whose configuration starts in the cockpit goes there straight from the sign-in.
        SignInToCockpit();
        // Waits until GameStateManager reports the cockpit before any warning is sent.
        Assert.True(Engine.RunUntil(() => GameStateManager.instace.IsCockpit()));
        JoinOther();
        var shown = new List<string>();
        // Null messages are skipped, so only shown texts are recorded.
        Action<WarningMessage> onShown = w => { if (w != null) shown.Add(w.Text); };
        WarningMessages.UpdateMessageUI += onShown;
        undo.Add(() => WarningMessages.UpdateMessageUI -= onShown);

        // warningzone and moveintobox come together, outofbox 3.5 s later; the texts are expected
        // in the order sent.
        Say("warningzone");
        Say("moveintobox");
        Engine.Seconds(3.5f);
        Say("outofbox");
        Engine.Seconds(3.5f);

        Assert.Equal(new[] { "Approaching Boundary", "Returning To Map", "Boundary Crossed" }, shown);
    }
}
