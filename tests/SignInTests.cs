/*
 * Drives code-entry sign-in end to end against a local REST backend and game server. Each test
 * edits the backend's passcode reply or data files, reaches the keypad, submits a code and
 * password, then steps frames until the status text, the keypad or a scene change shows the
 * outcome. Failures are judged by the status line and the keypad coming back; successes by the
 * joined room and the next scene. The ping test plays the game server itself with a second
 * SmartFox client.
 */
using System.IO;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

/// <summary>Sign in with a session code against the REST backend and game server stand-ins (jobs A4, A5, B1, B2).</summary>
public class SignInTests : SignedInTest
{
    /// <summary>
    /// A property, so each wait loop reads the label as it stands after the latest frame rather
    /// than a value captured earlier.
    /// </summary>
    static string Status => Find<Text>("ConnectingStatus").text;

    [Fact]
    public void AGoodSessionCodeJoinsTheRoomAndGoesOnToTheMissionRoom()
    {
        ReachCodeEntry();
        Submit("123456", "pw");
        // The room is joined asynchronously; RunUntil steps frames until the manager exists and
        // holds a room, and returns false if its frame limit passes first.
        Assert.True(Engine.RunUntil(() => SmartfoxManager.instance != null && SmartfoxManager.instance.myRoom != null));
        Assert.Equal(1, SmartfoxManager.instance.myRoom.Id);
        Assert.Equal("Pilot", GameManager.pilotName);
        RunUntilScene("mission2d");
        // The same room must still be held after the change to the mission room.
        Assert.NotNull(SmartfoxManager.instance.myRoom);
    }

    // A password typed on a hardware keyboard may hold the query's own characters; the backend still reads it whole.
    [Fact]
    public void ThePasswordReachesTheBackendAsTypedEvenWithTheQuerysOwnCharacters()
    {
        ReachCodeEntry();
        // Set straight into the field rather than typed, so characters with no on-screen key can
        // be used; Submit then adds nothing because its password argument is empty.
        Find<TMP_InputField>("Password").text = "p&w=1 +#";
        Submit("123456", "");
        Assert.True(Engine.RunUntil(() => backend.Requests.Any(r => r.Contains("checkpasscodewithpassword"))));
        // The recorded request is a path and query only, so a dummy host makes it a full URI;
        // ParseQueryString decodes the escapes, so the password only comes back whole if the
        // client escaped &, =, + and # before sending.
        var query = System.Web.HttpUtility.ParseQueryString(new System.Uri("http://host" + backend.Requests.First(r => r.Contains("checkpasscodewithpassword"))).Query);
        Assert.Equal("123456", query["code"]);
        Assert.Equal("p&w=1 +#", query["pwd"]);
    }

    [Fact]
    public void ARejectedCodeShowsTheServersMessageAndBringsTheKeypadBack()
    {
        // Both edits are made before the code is sent, so the backend serves the rejecting result
        // together with its message.
        Reply("\"result\": 1", "\"result\": 0");
        Reply("\"message\": \"\"", "\"message\": \"Invalid session code\"");
        ReachCodeEntry();
        Submit("999999", "pw");
        Assert.True(Engine.RunUntil(() => Status == "Invalid session code"));
        Assert.True(Find<GameObject>("Keypad").activeSelf);
        Assert.False(Find<GameObject>("Loading").activeSelf);
        // The test expects no game-server connection to be made for a rejected code.
        Assert.Null(SmartfoxManager.instance.sfs);
    }

    [Fact]
    public void ACodeInUseIsRefused()
    {
        // A status of 1 in the reply is the only difference from a good sign-in; the refusal text
        // checked below comes from the client.
        Reply("\"status\": 0", "\"status\": 1");
        ReachCodeEntry();
        Submit("123456", "pw");
        Assert.True(Engine.RunUntil(() => Status == "Sorry, your session code is currently in use."));
        Assert.True(Find<GameObject>("Keypad").activeSelf);
    }

    [Fact]
    public void ASectorCodeGoesToTheControlRoom()
    {
        Reply("\"isSector\": 0", "\"isSector\": 1");
        Reply("\"info\": {", "\"info\": { \"sectorInfo\": { \"sector_name\": \"North\", \"center_lng\": \"0.005\", \"center_lat\": \"0.005\", " +
            "\"top_left_lng\": \"0\", \"top_left_lat\": \"0.01\", \"bottom_right_lng\": \"0.01\", \"bottom_right_lat\": \"0\", \"zoom_level\": \"12\" }, \"cameraInfo\": [],");
        ReachCodeEntry();
        Submit("123456", "pw");
        RunUntilScene("ControlRoom");
        Assert.True(GameManager.isControlRoomMode);
        Assert.Equal("North", ControlRoomManager.sectorName);
        Assert.NotNull(SmartfoxManager.instance.myRoom);
    }

    [Fact]
    public void AnUnreachableBackendShowsTheErrorAndBringsTheKeypadBack()
    {
        ReachCodeEntry();
        // Disposing the backend before Submit makes the request fail to connect, and the
        // transport's error text becomes the status.
        backend.Dispose();
        Submit("123456", "pw");
        Assert.True(Engine.RunUntil(() => Status == "Cannot connect to destination host"));
        Assert.True(Find<GameObject>("Keypad").activeSelf);
    }

    [Fact]
    public void AnUnknownActionReachesTheErrorPath()
    {
        // With the action's reply file gone the backend answers 404, and the client shows the HTTP
        // status line as its message.
        File.Delete(Path.Combine(data, "checkpasscodewithpassword.json"));
        ReachCodeEntry();
        Submit("123456", "pw");
        Assert.True(Engine.RunUntil(() => Status == "HTTP/1.1 404 Not Found"));
        Assert.True(Find<GameObject>("Keypad").activeSelf);
    }

    [Fact]
    public void ALostServerPingIsReportedAndTheClientLogsInAgain()
    {
        ReachCodeEntry();
        Submit("123456", "pw");
        RunUntilScene("mission2d");
        var sfm = SmartfoxManager.instance;
        bool reported = false;
        // Subscribed only after the mission room loads, so the flag reflects a loss after the ping
        // and nothing earlier.
        SmartfoxManager.onSenseOff += () => reported = true;

        // The game server's ping, played by a second client in the room; after it, the server goes quiet.
        var server = new SmartFox();
        // A second client on the program's host, port and zone joins room 1, so its extension
        // request reaches the program as the server's ping would.
        server.Connect(new ConfigData { Host = "127.0.0.1", Port = 9933, Zone = "Drone" });
        server.Send(new LoginRequest("", "", "Drone", new SFSObject()));
        server.Send(new JoinRoomRequest(1));
        string answer = null;
        server.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => answer = (string)e.Params["cmd"]);
        server.Send(new ExtensionRequest("$Unity.PING", new SFSObject()));
        // The PONG answer shows the ping handler ran; serverPingTest being set shows the watchdog
        // is armed.
        Assert.True(Engine.RunUntil(() => answer != null));
        Assert.Equal("$Unity.PONG", answer);
        Assert.True(sfm.serverPingTest);

        // Fourteen seconds of silence are not yet a loss; the report must then come within a
        // further 200 frames.
        Engine.Seconds(14f);
        Assert.False(reported);
        Assert.True(Engine.RunUntil(() => reported, 200));
        // After the report the client reconnects by itself and rejoins room 1.
        Assert.True(Engine.RunUntil(() => sfm.myRoom != null && sfm.sfs.IsConnected));
        Assert.Equal(1, sfm.myRoom.Id);
    }
}
