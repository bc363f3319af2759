using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

/// <summary>
/// The scenes after sign-in, each reached through the program's own path against the stand-ins (jobs C1, C2:
/// GameStateManager takes the user on by the sign-in reply and the configuration; P2 briefing, N1 control room):
/// its set-up is built and its main manager starts, with no exception in the scene for a second. "mission" and
/// "BriefingRoomAR" are not reached: GameStateManager sets the 2D touch mode at start, so the mission room is always
/// "mission2d".
/// </summary>
public class SceneTests : SignedInTest
{
    public SceneTests()
    {
        // The briefing lists its crew-ready button and map (MissionMenu reads "briefing").
        Config("\"presets\": true,", "\"presets\": true,\n  \"briefing\": [ { \"key\": \"crewready\" }, { \"key\": \"map\" } ],");
    }

    void Config(string from, string to)
    {
        var file = Path.Combine(data, "uiconf.json");
        File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
    }

    /// <summary>The exceptions logged since the given line.</summary>
    static string ErrorsSince(int line) => string.Join("\n", Debug.Lines.Skip(line).Where(l => l.StartsWith("Exception:")));

    /// <summary>Runs the scene for a second and checks that nothing in it threw.</summary>
    static void RunsCleanly(string scene)
    {
        int from = Debug.Lines.ToList().FindLastIndex(l => l == "Scene loaded: " + scene);
        Assert.True(from >= 0, "no load of " + scene);
        Engine.Seconds(1f);
        Assert.Equal(scene, Scene);
        Assert.Equal("", ErrorsSince(from));
    }

    static bool Started(Behaviour b) => b != null && b.isActiveAndEnabled;

    [Fact]
    public void AGoodCodeReachesTheMissionRoomAndItsBriefingStarts()
    {
        SignIn();
        RunsCleanly("mission2d");
        var briefing = Find<MissionMenu>();
        Assert.True(Started(briefing));
        Assert.Equal("FLIGHT", Find<Text>("headerText").text);
        Assert.Equal("Free flight", Find<Text>("missionName").text);
        Assert.True(Find<GameObject>("ReadyButton").activeSelf);
        Assert.True(Find<GameObject>("Map").activeSelf);
        Assert.NotNull(MapControl.instance);
        Assert.True(Started(Find<MissionSelection>()));
        Assert.True(Started(ARMarkerManager.Instance));
    }

    [Fact]
    public void ASectorCodeReachesTheControlRoomWithItsCameras()
    {
        Reply("\"isSector\": 0", "\"isSector\": 1");
        Reply("\"info\": {", "\"info\": {\n    \"sectorInfo\": { \"sector_name\": \"Sector 1\", \"center_lng\": \"0.005\", \"center_lat\": \"0.005\", " +
              "\"top_left_lng\": \"0.00\", \"top_left_lat\": \"0.01\", \"bottom_right_lng\": \"0.01\", \"bottom_right_lat\": \"0.00\", \"zoom_level\": \"15\" },\n" +
              "    \"cameraInfo\": [ { \"camerea_name\": \"Gate\", \"camera_lat\": \"0.004\", \"camera_lng\": \"0.006\", \"camera_degrees\": \"90\", " +
              "\"camera_type\": \"0\", \"vfov\": \"60\", \"hfov\": \"90\", \"tilt\": \"10\", \"publish_url\": \"\" } ],");

        ReachCodeEntry();
        Submit("123456", "pw");
        RunUntilScene("ControlRoom");
        RunsCleanly("ControlRoom");
        Assert.True(Started(ControlRoomManager.instance));
        Assert.Equal("Sector 1", Find<TMP_Text>("sectorNameText").text);
        var camera = Find<ControlListItem>("ControlListItem(Clone)");
        Assert.Equal("Gate", camera.itemName.text);
        Assert.Equal("Gate", Find<CameraMarker>("CameraMarker(Clone)").markerName.text);

        // Choosing the camera in the list shows its data in the left window.
        camera.GetComponent<Button>().Click();
        Assert.True(Find<GameObject>("cameraPanel").activeSelf);
        Assert.Equal("60", Find<TMP_Text>("vFOVText").text);
    }

    /// <summary>With an AR headset, the loading screen goes on to the AR menu; its code entry is the PC menu's.</summary>
    void ReachARCodeEntry()
    {
        XRManager.xrType = XRType.AR;
        Launch();
        ToMenu("MenuAR");
        Find<Button>("EnterCodeButton").Click();
    }

    [Fact]
    public void AnARHeadsetStartsInTheARMenuAndSignsInFromIt()
    {
        ReachARCodeEntry();
        Assert.True(Started(Find<MainMenu>()));
        Assert.True(Find<GameObject>("EnterCode").activeSelf);
        Submit("123456", "pw");
        RunUntilScene("mission2d");
        RunsCleanly("mission2d");
    }

    [Fact]
    public void ACockpitStartModeTakesTheARPilotIntoTheCockpit()
    {
        Config("\"startmode\": \"briefing\"", "\"startmode\": \"cockpit\"");
        ReachARCodeEntry();
        Submit("123456", "pw");
        RunUntilScene("cockpit");
        RunsCleanly("cockpit");
        Assert.True(MainMenu.directCockpitflag);
        Assert.True(CockpitLoader.instance.isVideoLoaded);
        Assert.True(Started(PilotCockpitUI.instance));
        Assert.True(Started(DroneUIManager.instance));
        Assert.True(Started(WarningMessages.Instance));
        Assert.True(Started(InputCommands.instance));
        Assert.Equal("Free flight", Find<TMP_Text>("titleText").text);
    }
}
