/*
 * End-to-end tests that sign the program in, then drive its marker map, minimap, race, control
 * room, tour and mission features while a second SmartFox client joined to the same room plays the
 * other side. The shared base class does several jobs. It rewrites the data folder's configuration
 * and backend replies before sign-in, and connects that client with Peer. It records everything
 * the program sends to the room in heard and commands, and sends public messages, extension
 * requests and room variables back. UI pieces a test needs beyond the loaded scenes are built on
 * the fly with Ui, Wire and Prefab, and private fields are set by name. Most tests keep the order:
 * serve data, sign in, join the peer, build extra UI, act, assert.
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
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

/// <summary>
/// Signed in as the pilot, with a second game-server client in the room that plays the drone, the other seat or
/// the server: it sends public messages and extension requests and keeps what the program sends to the room.
/// </summary>
public abstract class JobsFGTest : SignedInTest
{
    /// <summary>
    /// The other side's client, set by Peer. It stays null in tests that never call Peer, which is
    /// why Dispose uses a null-conditional call.
    /// </summary>
    protected SmartFox peer;
    /// <summary>Public messages and extension requests the program sent to the room, as the other side received them.</summary>
    protected readonly List<(string name, ISFSObject data)> heard = new List<(string, ISFSObject)>();
    /// <summary>
    /// Extension responses the peer received, as command name and parameters. Tests look here for
    /// the server-side reports the program triggers, such as the mission set-up and the
    /// end-of-mission report.
    /// </summary>
    protected readonly List<(string cmd, ISFSObject data)> commands = new List<(string, ISFSObject)>();

    /// <summary>
    /// Each test here signs in with its own configuration, whose briefing shows the mission map and the crew-ready
    /// button.
    /// </summary>
    protected JobsFGTest()
    {
        // A configuration that already lists a briefing is kept as it is. Otherwise the map and
        // crew-ready entries are inserted, so every test in the derived classes starts with both
        // briefing elements on screen.
        if (!File.ReadAllText(Path.Combine(data, "uiconf.json")).Contains("\"briefing\""))
            Config("\"briefing\": [{\"key\": \"map\"}, {\"key\": \"crewready\"}]");
    }

    /// <summary>Adds entries to the configuration the backend serves.</summary>
    protected void Config(string entries)
    {
        // Edits the data folder's copy of the configuration in place, so the change holds for the
        // sign-in that follows and for every later read of the file in the same test.
        var file = Path.Combine(data, "uiconf.json");
        // The entries go right after the presets flag by plain text replacement. A file without
        // the exact text "presets": true is left unchanged. Entries from a later call land before
        // those of an earlier one, and each entry must bring its own JSON syntax, without a
        // trailing comma.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"presets\": true", "\"presets\": true, " + entries));
    }

    /// <summary>Signs in with the sign-in reply naming the session mode ("Race", "Tour", ...) and the seat's pilot type.</summary>
    protected void SignInIn(string mode, string pilotType = "pilot")
    {
        // Both the text replaced and its replacement carry a pilotType entry, so the seat keeps
        // its type while the Mode entry is added. With the default argument, "Race" yields "Mode":
        // "Race" followed by "pilotType": "pilot".
        Reply("\"pilotType\": \"pilot\"", "\"Mode\": \"" + mode + "\",\n    \"pilotType\": \"" + pilotType + "\"");
        SignIn();
    }

    /// <summary>The other side: a second client joined to the program's room (in the zone the program logs in to).</summary>
    protected SmartFox Peer(string zone = "Drone")
    {
        // A fresh client each call. Calling Peer twice would leave the first client connected and
        // only the second disconnected in Dispose.
        peer = new SmartFox();
        // The game server on this machine at its usual port, in the zone passed in. The simulator
        // test passes "Simulator", all others take "Drone".
        peer.Connect(new ConfigData { Host = "127.0.0.1", Port = 9933, Zone = zone });
        // Logs in under the user name Drone with an empty password and no extra parameters, then
        // joins room id 1.
        peer.Send(new LoginRequest("Drone", "", zone, new SFSObject()));
        peer.Send(new JoinRoomRequest(1));
        peer.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e =>
        {
            // The room echoes the peer's own public messages back to it. Skipping them keeps heard
            // limited to what the program said, so tests that check "nothing was sent back" are
            // not fooled by their own Say calls.
            if (((Sfs2X.Entities.User)e.Params["sender"]).IsItMe) return;
            // The data entry is optional on a public message, so a message sent without parameters
            // is recorded with null data. Tests that only need the name use heard directly rather
            // than Heard(...).
            heard.Add(((string)e.Params["message"], e.Params.ContainsKey("data") ? (ISFSObject)e.Params["data"] : null));
        });
        // Every extension response is kept, with no filter on the sender, because the peer never
        // sends responses itself.
        peer.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => commands.Add(((string)e.Params["cmd"], (ISFSObject)e.Params["params"])));
        // Two frames give the connection, login and join a chance to complete before the test
        // sends anything or the program is expected to react to the new user.
        Engine.Frames(2);
        return peer;
    }

    /// <summary>
    /// Each send is followed by two frames, so the program has received and handled the message
    /// before the caller's assertions run. Both helpers rely on Peer having been called first.
    /// </summary>
    protected void Say(string message, ISFSObject data = null) { peer.Send(new PublicMessageRequest(message, data)); Engine.Frames(2); }

    protected void Command(string cmd, ISFSObject data) { peer.Send(new ExtensionRequest(cmd, data)); Engine.Frames(2); }

    /// <summary>
    /// Builds an SFSObject from key and value pairs. The put method follows each value's runtime
    /// type: 1 is stored as an int, 10.0 as a double, 0f as a float. The program's GetInt,
    /// GetDouble or GetFloat then find the type they expect. A value of any other type, such as a
    /// long or a null, matches no case and is silently left out.
    /// </summary>
    protected static SFSObject Data(params (string key, object value)[] values)
    {
        var o = new SFSObject();
        foreach (var (key, value) in values)
            switch (value)
            {
                case int i: o.PutInt(key, i); break;
                case double d: o.PutDouble(key, d); break;
                case float f: o.PutFloat(key, f); break;
                case bool b: o.PutBool(key, b); break;
                case string s: o.PutUtfString(key, s); break;
                case ISFSArray a: o.PutSFSArray(key, a); break;
                case ISFSObject so: o.PutSFSObject(key, so); break;
            }
        return o;
    }

    /// <summary>
    /// Looks up the most recent message with that name. When none was heard, LastOrDefault gives
    /// the default tuple, whose data is null. That is how tests assert that the program sent
    /// nothing.
    /// </summary>
    protected ISFSObject Heard(string name) => heard.LastOrDefault(h => h.name == name).data;

    /// <summary>A backend reply for action X, as the test's own copy of the data folder serves it.</summary>
    protected void Serve(string action, string json) => File.WriteAllText(Path.Combine(data, action + ".json"), json);

    /// <summary>The backend's mission map moved to span 9.99..10.01°E and 49.99..50.01°N: its centre is 10°E, 50°N.</summary>
    protected void MapAround10E50N()
    {
        // Reads the data folder's getmaps.json as a JSON tree and changes the first map entry
        // only.
        var map = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(data, "getmaps.json")));
        var info = map["info"][0];
        // Coordinates are written as strings, as the backend's own reply holds them. The
        // bottom-left corner is not touched and keeps whatever the file had.
        info["top_left"] = new System.Text.Json.Nodes.JsonObject { ["longitude"] = "9.99", ["latitude"] = "50.01" };
        info["top_right"] = new System.Text.Json.Nodes.JsonObject { ["longitude"] = "10.01", ["latitude"] = "50.01" };
        info["bottom_right"] = new System.Text.Json.Nodes.JsonObject { ["longitude"] = "10.01", ["latitude"] = "49.99" };
        // Served back under the same action name, so the map the sign-in loads spans 0.02° each
        // way around 10°E, 50°N.
        Serve("getmaps", map.ToJsonString());
    }

    /// <summary>Map units a degree east at 50.01°N, as the map load measures the map above (a degree north is 364173).</summary>
    protected static readonly double EastUnits = Math.Cos(50.01 * Math.PI / 180) * 364173;

    /// <summary>
    /// A 2×2 sprite used only as a distinct reference. Tests compare sprites by identity to see
    /// which one a component picked, never by content.
    /// </summary>
    protected static Sprite NewSprite() => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);

    /// <summary>A UI object holding T under parent.</summary>
    protected static T Ui<T>(string name, Transform parent) where T : Component
    {
        // The object is created with a RectTransform, which puts it in UI layout space under a
        // canvas.
        var go = new GameObject(name, typeof(RectTransform));
        // The false argument keeps the child's local position, rotation and scale as created,
        // instead of preserving its world placement under the new parent.
        go.transform.SetParent(parent, false);
        // A RectTransform request returns the transform the object already has, since a second one
        // can't be added. Any other component is added fresh.
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>
    /// Fills a component's empty references as a scene holds them: UI transforms and TMP texts as children, then
    /// engine components and objects (SceneBuilder.Fill).
    /// </summary>
    protected static T Wire<T>(T target) where T : Component
    {
        // DeclaredOnly returns each class's own fields once. The loop below then walks up the
        // class chain by hand, so private serialized fields of base classes are included too.
        const System.Reflection.BindingFlags fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        // Stops at MonoBehaviour, so Unity's own fields are never touched.
        for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(fields))
            {
                // Only fields a scene could hold are filled: public or [SerializeField], not
                // static, not readonly.
                if (f.IsStatic || f.IsInitOnly || (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField)))) continue;
                // A field already set is left alone. The comparison uses Unity's null check, so a
                // reference to a destroyed object also counts as set.
                if (f.GetValue(target) is UnityEngine.Object o && o != null) continue;
                // Transform and RectTransform fields each get a new UI child named after the
                // field. TMP_Text fields get a TextMeshProUGUI child. Fields of other types are
                // left for Fill.
                if (f.FieldType == typeof(RectTransform) || f.FieldType == typeof(Transform)) f.SetValue(target, Ui<RectTransform>(f.Name, target.transform));
                else if (f.FieldType == typeof(TMP_Text)) f.SetValue(target, Ui<TextMeshProUGUI>(f.Name, target.transform));
            }
        return target.Fill();
    }

    /// <summary>A prefab holding the given components, its references wired.</summary>
    protected static GameObject Prefab(string name, params Type[] components)
    {
        // Every prefab starts with a RectTransform ahead of the requested components, so its
        // instances can sit under a canvas.
        var p = Engine.NewPrefab(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        // Each MonoBehaviour is wired separately, so components on the same prefab get their own
        // children for their fields.
        foreach (var c in p.GetComponents<MonoBehaviour>()) Wire(c);
        return p;
    }

    /// <summary>The mouse tool bar with its tools; the one named is chosen with a click.</summary>
    protected static void ChooseTool(string tool)
    {
        // Adds a fresh tool bar under the scene's canvas on each call, so a test should choose its
        // tool once.
        var bar = Add<MouseFuntionSelection>("MouseTools", Find<Canvas>().transform);
        // The six tool fields the bar reads. Each gets a child with an Image, a Button and a
        // ToggleButtonImage, and that ToggleButtonImage is set into the field of the same name.
        foreach (var f in new[] { "noneButton", "drawingButton", "locationButton", "addmarkerButton", "removeMarkerButton", "videoFocusButton" })
        {
            var b = Child(f, bar.transform);
            b.AddComponent<Image>(); b.AddComponent<Button>();
            bar.Set(f, b.AddComponent<ToggleButtonImage>());
        }
        // Fill comes after the six buttons are set, so it completes only what is still missing.
        bar.Fill();
        // One frame lets the bar start up and hook its buttons before the click; clicking first
        // could reach a button nobody listens to yet.
        Engine.Frame();
        ((ToggleButtonImage)bar.Get(tool)).GetComponent<Button>().Click();
    }

    /// <summary>The cockpit's warning banner: the written warnings and the box that shows the current one.</summary>
    protected static TMP_Text Banner()
    {
        // Both objects go directly under the canvas: the written warnings component first, then
        // the display box. Banner returns the box's text so tests can read which warning is shown.
        var canvas = Find<Canvas>().transform;
        Ui<RectTransform>("WarningMessages", canvas).gameObject.AddComponent<WarningMessages>();
        // Wire creates the display's text children, including boxText, which is what the caller
        // reads.
        var display = Wire(Ui<Image>("MessageDisplay", canvas).gameObject.AddComponent<MessageDisplay>());
        return display.boxText;
    }

    /// <summary>The room's seat variable that makes this client the left pilot, the race master.</summary>
    protected void MakeMaster()
    {
        // The peer sets the room variable, as another seat or the server would. The two frames let
        // the program see the change before the assertion.
        peer.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("left_seat_pilot_type", "pilot") }));
        Engine.Frames(2);
        // Fails early if the variable did not make this client the left seat, so the master-only
        // checks that follow are meaningful.
        Assert.True(GameManager.iAmLeft);
    }

    public override void Dispose()
    {
        // Disconnects the other side before the base class tears down the signed-in session. Tests
        // without a peer skip this.
        peer?.Disconnect();
        base.Dispose();
    }
}

/// <summary>F. AR view, markers and maps: markers placed, listed, selected and removed in step with the room.</summary>
public class JobsFGMarkerTests : JobsFGTest
{
    /// <summary>
    /// One sprite shared by the map item prefab and every list row prefab as their selected look.
    /// RowSelected and the map checks tell selection apart only by comparing against this instance.
    /// </summary>
    static Sprite selected = NewSprite();

    /// <summary>The map origin of the AR scene (10°E, 50°N, the centre of the map the sign-in loads).</summary>
    static MapLocationOptions Origin()
    {
        // The singleton the AR scene reads its origin from, set before any marker arrives. The
        // altitude of 3 is what the fixed-marker test later finds as its markers' height.
        var o = MapLocationOptions.Instance;
        o.longitude = 10; o.latitude = 50; o.altitude = 3; o.roomName = "Room 1"; o.courseId = 4;
        // The map's marker icon shows a highlight sprite when selected.
        ((GameObject)Find<ARMarkerMap>().Get("ARMakerMapItemLPrefab")).GetComponent<ARMarkerMapItem>().Set("_buttonSelected", selected);
        // Returned so a test could adjust the origin further, though the tests here only need the
        // side effects.
        return o;
    }

    static GameObject RowPrefab(string name)
    {
        // Rows are full prefabs with an image, a button and the row component; Fill completes the
        // row's remaining references.
        var p = Engine.NewPrefab(name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ARMarkerMenuItem));
        // All three row kinds share the same selected sprite, so RowSelected works for normal,
        // ground and admin rows alike.
        p.GetComponent<ARMarkerMenuItem>().Set("selectSprite", selected).Fill();
        return p;
    }

    /// <summary>The marker list beside the map: rows six to a page, paging buttons, the page counter and (unless left out) the auto-fly box.</summary>
    static ARMakerListMenu MarkerList(bool autoFly = true)
    {
        // The menu is kept inactive while its component and references are added. Its Awake and
        // OnEnable, which only run on activation, then see the wired fields rather than empty
        // ones.
        var menu = Ui<RectTransform>("MarkerList", Find<Canvas>().transform).gameObject;
        menu.SetActive(false);
        // The auto-fly box is found by path, AutoFly/FlyButton, so leaving it out tests the menu's
        // behaviour without one.
        if (autoFly)
        {
            var fly = Child("FlyButton", Child("AutoFly", menu.transform).transform);
            fly.AddComponent<Image>(); fly.AddComponent<Button>();
        }
        // Three separate row prefabs for normal, ground and admin markers, all built the same way.
        var list = menu.AddComponent<ARMakerListMenu>()
            .Set("placeListParent", Ui<RectTransform>("Rows", menu.transform))
            .Set("ARMakerMenuItemLPrefab", RowPrefab("MarkerRow")).Set("ARMakerMenuItemGroundPrefab", RowPrefab("GroundRow"))
            .Set("AdminItemPrefab", RowPrefab("AdminRow"))
            .Set("NextButton", Ui<Button>("Next", menu.transform).gameObject).Set("PrevButton", Ui<Button>("Prev", menu.transform).gameObject)
            .Set("pageText", Ui<Text>("Page", menu.transform));
        // Activation runs the menu's start-up with every reference in place. The frame that
        // follows lets Start-time set-up finish before markers arrive.
        menu.SetActive(true);
        Engine.Frame();
        return list;
    }

    /// <summary>
    /// Reads rows only under the Rows child, the list's placeListParent. Components elsewhere in
    /// the scene are not counted.
    /// </summary>
    static ARMarkerMenuItem[] Rows => Find<ARMakerListMenu>().transform.Find("Rows").GetComponentsInChildren<ARMarkerMenuItem>();
    /// <summary>
    /// The row's name label and its button image, read by field name through Get. A row counts as
    /// selected when its image shows the shared selected sprite.
    /// </summary>
    static string RowName(ARMarkerMenuItem row) => ((Text)row.Get("placeName")).text;
    static bool RowSelected(ARMarkerMenuItem row) => ((Image)row.Get("buttonImage")).sprite == selected;
    /// <summary>
    /// Map items are identified by the number on their icon, which the tests expect to equal the
    /// marker id: 1 for the first marker, 7 for the seventh.
    /// </summary>
    static ARMarkerMapItem MapItem(string number) => UnityEngine.Object.FindObjectsOfType<ARMarkerMapItem>().FirstOrDefault(i => i.numberText.text == number);
    static string Page => ((Text)Find<ARMakerListMenu>().Get("pageText")).text;

    /// <summary>
    /// Calls the map's click handler directly, with no raycast. The position comes back unchanged
    /// as the new item's anchored position, so (−100, 50) reads as 100 units west and 50 north of
    /// the map's centre.
    /// </summary>
    static void ClickMap(Vector2 at) =>
        Find<ARMarkerMap>().OnPointerClick(new PointerEventData(null) { position = at });

    /// <summary>A marker another crew member placed, as the room passes it on.</summary>
    void RemoteMarker(int id, string name, int type = ARMarkerManager.TYPE_NORMAL) =>
        Say("AddMarker", Data(("id", id), ("name", name), ("lon", 10.0 + id / 1000.0), ("lat", 50.0), ("type", type), ("sid", 0)));

    /// <summary>
    /// Mode Race is needed for map clicks to add markers; the next test signs in without it and
    /// expects nothing. The map is moved to 10°E, 50°N first, so the origin and the map's centre
    /// coincide.
    /// </summary>
    [Fact]
    public void ClickingTheMapWithTheMarkerToolAddsANumberedMarkerThereAndTellsTheRoom()
    {
        MapAround10E50N();
        SignInIn("Race");
        Peer();
        Origin();
        ChooseTool("addmarkerButton");

        ClickMap(new Vector2(-100, 50));   // left of and above the map's centre: west and north of it

        var item = MapItem("1");
        Assert.NotNull(item);
        // The item's anchored position equals the click position to two decimals, so the click is
        // placed without scaling.
        Assert.Equal(-100f, item.GetComponent<RectTransform>().anchoredPosition.x, 2);
        Assert.Equal(50f, item.GetComponent<RectTransform>().anchoredPosition.y, 2);
        var sent = Heard("AddMarker");
        // The first marker the program creates gets id 1, with no earlier marker in the room.
        Assert.Equal(1, sent.GetInt("id"));
        // Worked through: EastUnits is cos(50.01°) × 364173 ≈ 234,037 map units a degree. The
        // click at x = −100 is therefore about 0.000427° west, giving a longitude of about
        // 9.999573°. The latitude check is 50/364173 ≈ 0.000137° north, about 50.000137°.
        Assert.Equal(10 - 100 / EastUnits, sent.GetDouble("lon"), 6);
        Assert.Equal(50 + 50 / 364173.0, sent.GetDouble("lat"), 6);
        // The name sent with the marker is the origin's room name, not a typed label.
        Assert.Equal("Room 1", sent.GetUtfString("name"));
    }

    /// <summary>
    /// Plain SignIn leaves the mode unset, so the program is outside a mission or flight preview.
    /// The same click must add neither a map item nor a room message.
    /// </summary>
    [Fact]
    public void OutsideAMissionOrFlightPreviewAMapClickAddsNothing()
    {
        SignIn();
        Peer();
        Origin();
        ChooseTool("addmarkerButton");

        ClickMap(new Vector2(-100, 50));

        Assert.Null(Find<ARMarkerMapItem>());
        Assert.Null(Heard("AddMarker"));
    }

    /// <summary>The spinning 3D markers in the AR content: one per marker, with a selection ring.</summary>
    static void Markers3D()
    {
        // The AR object manager with its own AR parent child, which the 3D markers are placed
        // under.
        var objects = Add<ClientARObjectManager>("ClientARObjectManager");
        objects.arParent = Child("AR", objects.transform).transform;
        // A marker prefab with one TextMeshPro label and a selection child, enough for the 3D list
        // to show a number and toggle a highlight.
        var marker = Engine.NewPrefab("Marker3D", typeof(ARMarker3DItem)).GetComponent<ARMarker3DItem>();
        marker.descriptionText = new TMP_Text[] { Engine.NewPrefab("Label", marker.transform, typeof(TextMeshPro)).GetComponent<TMP_Text>() };
        marker.selectObject = Engine.NewPrefab("Selected", marker.transform);
        Add<ARMakerList3DObjects>("Markers3D").Set("arMakerPrefab", marker.gameObject);
        // One frame lets the 3D marker list start and subscribe before markers arrive.
        Engine.Frame();
    }

    /// <summary>
    /// The label begins with a size tag, then the number, then another tag. Requiring the "&lt;"
    /// right after the number keeps "1" from matching marker 10 or 12.
    /// </summary>
    static ARMarker3DItem Marker3D(string number) =>
        UnityEngine.Object.FindObjectsOfType<ARMarker3DItem>().FirstOrDefault(m => m.descriptionText[0].text.StartsWith("<size=200>" + number + "<"));

    /// <summary>
    /// Two markers from the room, then a click on the second row. The selection must show on the
    /// list, the 2D map and the 3D marker, and go to the room with isFixed false, since the marker
    /// came from the room rather than a mission.
    /// </summary>
    [Fact]
    public void ClickingAListRowSelectsTheMarkerOnListAndMapAndTellsTheRoom()
    {
        MapAround10E50N();
        SignInIn("Race");
        Peer();
        Origin();
        MarkerList();
        Markers3D();
        // RemoteMarker puts marker id at longitude 10 + id/1000: North gate at 10.001°, Tower at
        // 10.002°, both at 50°N.
        RemoteMarker(1, "North gate");
        RemoteMarker(2, "Tower");

        var tower = Rows.Single(r => RowName(r) == "Tower");
        tower.GetComponent<Button>().Click();

        Assert.True(RowSelected(tower));
        Assert.False(RowSelected(Rows.Single(r => RowName(r) == "North gate")));
        Assert.Equal(selected, MapItem("2").GetComponent<Image>().sprite);
        Assert.NotEqual(selected, MapItem("1").GetComponent<Image>().sprite);
        Assert.True(Marker3D("2").selectObject.activeSelf);
        Assert.False(Marker3D("1").selectObject.activeSelf);
        // Worked through: 0.002° east at 50°N is 0.002 × cos 50° × 364173 ≈ 0.002 × 0.6428 ×
        // 364173 ≈ 468.2 units along x. The latitude equals the origin's, so z is 0. The 3D scene
        // uses cos 50°, the origin's latitude, while the 2D map uses EastUnits at 50.01°.
        Assert.Equal(0.002f * Mathf.Cos(50 * Mathf.Deg2Rad) * 364173f, Marker3D("2").transform.localPosition.x, 1);   // 0.002° east of the map's centre
        Assert.Equal(0f, Marker3D("2").transform.localPosition.z, 1);
        var sent = Heard("MarkerSelect");
        Assert.Equal(2, sent.GetInt("id"));
        Assert.False(sent.GetBool("isFixed"));
    }

    /// <summary>
    /// Seven markers and six rows a page give two pages. A selection from the room jumps the list
    /// to the marker's page and must not be sent back.
    /// </summary>
    [Fact]
    public void SevenMarkersMakeTwoPagesAndARemoteSelectionJumpsToTheSecond()
    {
        SignInIn("Race");
        Peer();
        Origin();
        var list = MarkerList();
        for (int id = 1; id <= 7; id++) RemoteMarker(id, "M" + id);
        // Page text reads current/total. On the first page only Next is shown.
        Assert.Equal("1/2", Page);
        var next = (GameObject)list.Get("NextButton");
        var prev = (GameObject)list.Get("PrevButton");
        Assert.True(next.activeSelf);
        Assert.False(prev.activeSelf);

        Say("MarkerSelect", Data(("id", 7), ("isFixed", false)));

        Assert.Equal("2/2", Page);
        // The second page shows when the row parent is shifted left by one page, −463 units, as
        // the list lays its pages out side by side.
        Assert.Equal(new Vector2(-463, 0), ((RectTransform)list.Get("placeListParent")).anchoredPosition);
        Assert.True(RowSelected(Rows.Single(r => RowName(r) == "M7")));
        Assert.Equal(selected, MapItem("7").GetComponent<Image>().sprite);
        Assert.False(next.activeSelf);
        // Paging back needs no room message; only selections are shared, and the final Null check
        // shows the remote selection was not echoed either.
        prev.GetComponent<Button>().Click();
        Assert.Equal("1/2", Page);
        Assert.Null(Heard("MarkerSelect"));
    }

    /// <summary>
    /// With the remove tool chosen, clicking a marker's map icon deletes it on the map and in the
    /// list and tells the room. No selection message is sent along with it.
    /// </summary>
    [Fact]
    public void TheRemoveToolTakesAClickedMarkerOffMapAndListAndTellsTheRoom()
    {
        SignInIn("Race");
        Peer();
        Origin();
        MarkerList();
        RemoteMarker(1, "North gate");
        RemoteMarker(2, "Tower");
        ChooseTool("removeMarkerButton");

        MapItem("2").GetComponent<Button>().Click();
        // One frame is needed because Unity destroys objects at the end of a frame. Until then the
        // removed icon would still be found.
        Engine.Frame();

        Assert.Null(MapItem("2"));
        Assert.Equal(new[] { "North gate" }, Rows.Select(RowName));
        Assert.Equal(2, Heard("RemoveMarker").GetInt("id"));
        Assert.Null(Heard("MarkerSelect"));
    }

    /// <summary>
    /// The autoflight configuration entry is what makes the AutoFly box appear once a marker
    /// exists.
    /// </summary>
    [Fact]
    public void ARemovalFromTheRoomIsNotSentBackAndTheLastOneHidesAutoFly()
    {
        Config("\"autoflight\": true");
        SignInIn("Race");
        Peer();
        Origin();
        var list = MarkerList();
        RemoteMarker(1, "North gate");
        var autoFly = list.transform.Find("AutoFly").gameObject;
        Assert.True(autoFly.activeSelf);

        // A removal that comes from the room is applied locally only. Sending it back would make
        // the peer hear its own removal.
        Say("RemoveMarker", Data(("id", 1)));
        Engine.Frame();

        Assert.Null(MapItem("1"));
        Assert.Empty(Rows);
        // With the last marker gone, nothing is left to fly to, so the AutoFly box is hidden.
        Assert.False(autoFly.activeSelf);
        Assert.Null(Heard("RemoveMarker"));
    }

    /// <summary>
    /// Same paging and removal flow as above, but the list has no AutoFly child, so any code path
    /// that looks that box up must cope with its absence.
    /// </summary>
    [Fact]
    public void AListWithoutTheAutoFlyBoxStillFollowsSelectionsAndRemovals()
    {
        SignInIn("Race");
        Peer();
        Origin();
        MarkerList(autoFly: false);
        for (int id = 1; id <= 7; id++) RemoteMarker(id, "M" + id);

        Say("MarkerSelect", Data(("id", 7), ("isFixed", false)));
        Assert.Equal("2/2", Page);
        Assert.True(RowSelected(Rows.Single(r => RowName(r) == "M7")));

        Say("RemoveMarker", Data(("id", 7)));
        Engine.Frame();
        // After marker 7 is removed, six markers remain, exactly one page, so the counter drops
        // from 2/2 to 1/1.
        Assert.Equal("1/1", Page);
        Assert.Null(MapItem("7"));
        // The marker is also gone from the manager's dictionary keyed by id, not only from the UI.
        Assert.False(ARMarkerManager.Instance.GetGPSMarkers.ContainsKey(7));
        // dest_start makes the program touch the auto-fly parts. The check on Debug.Lines asserts
        // no exception was logged with the box missing.
        Say("dest_start", Data());
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }

    /// <summary>
    /// A room variable naming the active mission makes the program fetch that mission's fixed
    /// markers and place them on the map, in the list and in the manager's fixedMarkers.
    /// </summary>
    [Fact]
    public void TheMissionsFixedMarkersLoadWhenTheRoomNamesTheActiveMission()
    {
        MapAround10E50N();
        SignInIn("Race");
        Peer();
        Origin();
        MarkerList();
        // Two fixed markers. Id 5 is a plain one with type "0" and an empty image. Id 6 has type
        // "1" and an image served from the backend.
        Serve("getMissionMarker", "{\"success\": 1, \"info\": {\"objects\": [" +
            "{\"id\": 5, \"place_name\": \"Bridge\", \"longitude\": \"10.001\", \"latitude\": \"50.001\", \"type\": \"0\", \"place_image\": \"\"}," +
            "{\"id\": 6, \"place_name\": \"Camera 1\", \"longitude\": \"9.999\", \"latitude\": \"50.002\", \"type\": \"1\", \"place_image\": \"" + backend.BaseUrl + "/cam.png\"}]}}");

        // Set by the peer, as the server or another seat would. RunUntil waits up to 200 frames
        // for the backend round-trip that follows.
        peer.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("activeMarkerMissionId", 7) }));
        Assert.True(Engine.RunUntil(() => MapItem("6") != null, 200));

        // Worked through: 10.001° is 0.001 × EastUnits ≈ 234.0 units east, and 50.001° is 364.173
        // units north. Marker 6 at 9.999°, 50.002° lands at about −234.0 and 728.346.
        Assert.Equal((float)(0.001 * EastUnits), MapItem("5").GetComponent<RectTransform>().anchoredPosition.x, 0);
        Assert.Equal(364.173f, MapItem("5").GetComponent<RectTransform>().anchoredPosition.y, 0);
        Assert.Equal((float)(-0.001 * EastUnits), MapItem("6").GetComponent<RectTransform>().anchoredPosition.x, 0);
        Assert.Equal(728.346f, MapItem("6").GetComponent<RectTransform>().anchoredPosition.y, 0);
        Assert.Equal(new[] { "Bridge", "Camera 1" }, Rows.Select(RowName));
        var fixedMarkers = ARMarkerManager.Instance.fixedMarkers;
        // The string type from the backend maps to TYPE_STATIC for "0" and to TYPE_STATIC_IMAGE
        // for "1"; the image URL is kept for the latter.
        Assert.Equal(ARMarkerManager.TYPE_STATIC, fixedMarkers[5].type);
        Assert.Equal(ARMarkerManager.TYPE_STATIC_IMAGE, fixedMarkers[6].type);
        Assert.Equal(backend.BaseUrl + "/cam.png", fixedMarkers[6].image);
        // In the 3D position, east uses cos 50° of the AR origin: 364.173 × 0.6428 ≈ 234.1. North
        // goes to z. The height is the origin's altitude of 3, since the marker data carries none.
        Assert.Equal(364.173f * Mathf.Cos(50 * Mathf.Deg2Rad), fixedMarkers[5].pos.x, 2);
        Assert.Equal(364.173f, fixedMarkers[5].pos.z, 2);
        Assert.Equal(3f, fixedMarkers[5].pos.y);
    }

    /// <summary>
    /// Only the request is checked, so no marker data needs serving. The trailing "&amp;" in the
    /// expected text keeps mission 14 from matching an id such as 140.
    /// </summary>
    [Fact]
    public void TheMarkerRequestAsksForTheMissionTheRoomNames()
    {
        SignIn();
        Peer();
        peer.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("activeMarkerMissionId", 14) }));
        Assert.True(Engine.RunUntil(() => backend.Requests.Any(r => r.Contains("getMissionMarker")), 200));
        Assert.Contains(backend.Requests, r => r.Contains("action=getMissionMarker&mission_id=14&"));
    }

    /// <summary>
    /// A marker with id 1 comes from the room first. The onsite user's GPS then needs a new marker,
    /// and the program must pick id 2 rather than reuse 1.
    /// </summary>
    [Fact]
    public void AnOnsiteUsersMarkerTakesAnIdAfterTheOnesTheRoomAnnounced()
    {
        SignInIn("Race");
        Peer();
        Origin();
        Say("AddMarker", Data(("id", 1), ("name", "Tower"), ("lon", 10.0), ("lat", 50.0), ("px", 0f), ("py", 0f), ("pz", 0f),
            ("type", ARMarkerManager.TYPE_NORMAL), ("sid", 0)));

        Say("gps_lla", Data(("lat", 50.001), ("lng", 10.0), ("alt", 12.0), ("uId", 2), ("type", 1), ("name", "Admin")));

        Assert.Equal(new[] { 1, 2 }, ARMarkerManager.Instance.GetGPSMarkers.Keys.OrderBy(k => k));
        // The new marker is announced to the room under its id, so other seats stay in step.
        Assert.Equal(2, Heard("AddMarker").GetInt("id"));
    }

    /// <summary>
    /// An onsite user's gps_lla creates one marker, a later fix with gps_lla_hh moves the same
    /// marker, and the marker is removed once five seconds pass without a fix.
    /// </summary>
    [Fact]
    public void AnOnsiteUsersGpsShowsAsTheirMarkerFollowsThemAndGoesAfterFiveSilentSeconds()
    {
        SignInIn("Race");
        Peer();
        Origin();
        MarkerList();
        var gps = Data(("lat", 50.001), ("lng", 10.0), ("alt", 12.0), ("uId", 2), ("type", 1), ("name", "Admin"));

        Say("gps_lla", gps);
        // The row is labelled Onsite rather than with the name the message carries.
        Assert.Equal(new[] { "Onsite" }, Rows.Select(RowName));
        var marker = ARMarkerManager.Instance.GetGPSMarkers.Values.Single();
        // 50.001°N is 0.001° north of the origin: 364.173 units along z. The reported altitude of
        // 12 is taken as the height directly.
        Assert.Equal(364.173f, marker.pos.z, 2);
        Assert.Equal(12f, marker.pos.y);
        Assert.Equal(1, Heard("AddMarker").GetInt("id"));

        // After three seconds the second fix arrives, 0.002° north, 728.346 units. It is still a
        // single marker, so the update moves the existing one.
        Engine.Seconds(3);
        gps.PutDouble("lat", 50.002);
        Say("gps_lla_hh", gps);
        Assert.Single(ARMarkerManager.Instance.GetGPSMarkers);
        Assert.Equal(728.346f, marker.pos.z, 2);
        // Four seconds after the last fix, the marker is still listed. Another 1.5 s makes 5.5 s
        // of silence, past the five-second limit, and the marker is removed and the removal
        // announced.
        Engine.Seconds(4);
        Assert.Single(Rows);

        Engine.Seconds(1.5f);
        Assert.Empty(Rows);
        Assert.Null(MapItem("1"));
        Assert.Equal(1, Heard("RemoveMarker").GetInt("id"));
    }

    /// <summary>
    /// The device already has a fix before sharing is switched on, and nothing is sent for it.
    /// After the click, the next fix with a new timestamp is sent with its own coordinates.
    /// </summary>
    [Fact]
    public void WithSharingClickedOnEachNewFixOfTheDevicesGpsGoesToTheRoom()
    {
        SignInIn("Race");
        Peer();
        var share = Add<ShareGPSButton>("ShareGPS", Find<Canvas>().transform).Fill();
        // The Share button calls Toggle on the share component, as the scene's button would.
        var button = Button("Share", share.transform, share, nameof(ShareGPSButton.Toggle));
        Add<MobileGroundUnits>("MobileGroundUnits").Fill();
        // Input.location here is the test engine's settable location service, so the test decides
        // the status and each fix.
        Input.location.status = LocationServiceStatus.Running;   // the device's location service, with a first fix
        Input.location.lastData = new LocationInfo { latitude = 50.001f, longitude = 10.002f, timestamp = 1 };
        Engine.Frames(3);
        Assert.Null(Heard("gps_lla"));

        button.Click();
        // The timestamp changes from 1 to 2, which marks this as a new fix; only fixes after
        // sharing starts are expected in the room.
        Input.location.lastData = new LocationInfo { latitude = 50.003f, longitude = 10.004f, timestamp = 2 };

        Assert.True(Engine.RunUntil(() => Heard("gps_lla") != null, 100));
        var sent = Heard("gps_lla");
        Assert.Equal(50.003, sent.GetDouble("lat"), 4);
        Assert.Equal(10.004, sent.GetDouble("lng"), 4);
        Assert.Equal(1, sent.GetInt("type"));
        // The sharing choice is remembered in PlayerPrefs under "location" as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("location"));
    }

    /// <summary>
    /// The fly button stays disabled until a marker is selected. Pressing it then asks for a flight
    /// to the selected marker, and pressing it again cancels the flight.
    /// </summary>
    [Fact]
    public void AutoFlyRequestsAFlightToTheSelectedMarkerAndASecondClickCancelsIt()
    {
        Config("\"autoflight\": true");
        SignInIn("Race");
        Peer();
        Origin();
        var list = MarkerList();
        RemoteMarker(1, "North gate");
        RemoteMarker(2, "Tower");
        var fly = list.transform.Find("AutoFly/FlyButton").GetComponent<Button>();
        Assert.False(fly.interactable);

        Rows.Single(r => RowName(r) == "Tower").GetComponent<Button>().Click();
        fly.Click();

        // Tower is marker 2, at 10.002°E, 50°N, so the destination carries exactly those
        // coordinates with type 0.
        var dest = Heard("dest_points");
        Assert.Equal(10.002, dest.GetDouble("lng"), 6);
        Assert.Equal(50.0, dest.GetDouble("lat"), 6);
        Assert.Equal(0, dest.GetInt("type"));
        Assert.True(fly.GetComponent<ToggleButton>().IsOn);

        fly.Click();
        Assert.Contains(heard, h => h.name == "dest_cancel");
        Assert.False(fly.GetComponent<ToggleButton>().IsOn);
    }
}

/// <summary>F. The minimap, its imagery and size, and the 3D drone at the real drone's pose.</summary>
public class JobsFGMapTests : JobsFGTest
{
    // The stand-in's map (getmaps.json) spans 0..0.01° both ways over 3641.73 map units: 364173 units a degree,
    // measured from the top-left corner (0°E, 0.01°N), x growing east and y growing north.
    const float UnitsPerDegree = 364173f;

    /// <summary>
    /// Three mission objects. Id 11, objectID 7, is a ring with sequence 1 at 0.008°N, 0.002°E. Id
    /// 12, objectID 5, is a defence at the map's centre. Id 13, objectID 0, is an object the
    /// minimap draws no icon for.
    /// </summary>
    void ServeMissionObjects() => Serve("missionobjects", "{\"objects\": [" +
        "{\"id\": 11, \"objectID\": 7, \"sequence\": \"1\", \"latitude\": \"0.008\", \"longitude\": \"0.002\", \"altitude\": \"10\", \"rotation\": \"0\"}," +
        "{\"id\": 12, \"objectID\": 5, \"latitude\": \"0.005\", \"longitude\": \"0.005\", \"altitude\": \"0\", \"rotation\": \"0\"}," +
        "{\"id\": 13, \"objectID\": 0, \"latitude\": \"0.001\", \"longitude\": \"0.001\", \"altitude\": \"0\", \"rotation\": \"0\"}]}");

    /// <summary>
    /// The minimap's parent for object icons, read from MapControl's private field.
    /// </summary>
    static Transform MapObjects => ((Transform)Find<MapControl>().Get("objectsRoot"));
    /// <summary>
    /// Icons are found by name prefix, since an instantiated prefab is named after the prefab with
    /// a suffix added.
    /// </summary>
    static RectTransform Icon(string prefabName) =>
        MapObjects.Cast<Transform>().Select(t => (RectTransform)t).FirstOrDefault(t => t.name.StartsWith(prefabName));

    /// <summary>
    /// The minimap places the mission's icons from the map's top-left corner. The arrow then
    /// follows the room's own drone and leaves a trail dot behind it.
    /// </summary>
    [Fact]
    public void TheMinimapShowsTheMissionObjectsAndFollowsTheDroneWithAnArrowAndATrail()
    {
        ServeMissionObjects();
        SignInIn("Race");
        Peer();

        var ring = Icon("RingIcon");
        var defence = Icon("DefenseIcon");
        // Worked through: the ring is 0.002° east of the left edge, 0.002 × 364173 = 728.346 units
        // to the right, and 0.002° below the top edge, 728.346 units down. The expressions
        // multiply by −UnitsPerDegree twice, giving +728.346 for x and −728.346 for y.
        Assert.Equal(-0.002f * -UnitsPerDegree, ring.anchoredPosition.x, 1);
        Assert.Equal(0.002f * -UnitsPerDegree, ring.anchoredPosition.y, 1);
        Assert.Equal(-0.005f * -UnitsPerDegree, defence.anchoredPosition.x, 1);
        Assert.Equal(3, MapObjects.childCount);   // ring, defence and the take-off spot; object 0 has no icon

        // rId 1 marks the fix as this room's drone. 0.005° both ways is the map's centre.
        Command("xy", Data(("lng", 0.005), ("lat", 0.005), ("alt", 30.0), ("rId", 1)));
        var arrow = (RectTransform)Find<MapControl>().Get("droneArrow");
        // Sixty frames give the arrow time to move to the new position.
        Engine.Frames(60);

        // 0.005 × 364173 = 1820.865 units right of and below the top-left corner.
        Assert.Equal(1820.865f, arrow.anchoredPosition.x, 0);
        Assert.Equal(-1820.865f, arrow.anchoredPosition.y, 0);
        var dot = Icon("MapDot");
        Assert.NotNull(dot);
        // The trail dot is dropped where the arrow now stands.
        Assert.Equal(arrow.anchoredPosition.x, dot.anchoredPosition.x, 0);
    }

    /// <summary>
    /// The cockpit's 3D minimap on a mesh, placing icons and the arrow relative to the map's centre
    /// rather than its corner.
    /// </summary>
    [Fact]
    public void TheCockpitMinimapPlacesTheMissionObjectsAndTheArrowWithinTheMapsBounds()
    {
        ServeMissionObjects();
        SignInIn("Race");
        Peer();
        var map = Add<MeshRenderer>("DroneMap");
        // A material with no shader, enough for the map component to set textures on.
        map.material = new Material((Shader)null);
        var dots = Add<ParticleSystem>("MapDots", map.transform).gameObject.AddComponent<MapParticlePool>();
        var minimap = map.gameObject.AddComponent<DroneMapGoogle>().Set("mapDotPool", dots)
            .Set("ringIconPrefab", Engine.NewPrefab("RingIcon", typeof(SpriteRenderer))).Fill();
        Engine.Frame();

        // The map's 0.01° span is 2.47 units wide (east to -x) and 1.68487 deep, measured from its centre (0.005°, 0.005°).
        var ring = ((Transform)minimap.Get("iconParent")).GetChild(0);
        // Worked through: the ring is 0.003° from the centre each way, 0.3 of the 0.01° span. That
        // gives 0.3 × 2.47 = 0.741 across and 0.3 × 1.68487 ≈ 0.505 deep, with the signs as the
        // map's axes give them.
        Assert.Equal(-0.741f, ring.localPosition.x, 3);
        Assert.Equal(-0.505f, ring.localPosition.y, 3);
        // Waits for the cockpit map's own map request to fill in the centre. Until then the arrow
        // has nothing to be placed against.
        Assert.True(Engine.RunUntil(() => DroneMapGoogle.centerLongitude != 0, 100));   // its own request for the map
        Command("xy", Data(("lng", 0.0075), ("lat", 0.0025), ("alt", 30.0), ("rId", 1)));
        Engine.Frames(60);
        var arrow = ((Transform)minimap.Get("droneArrow")).localPosition;
        // The fix at 0.0075°E, 0.0025°N is 0.0025° from the centre each way. That is 0.25 × 2.47 =
        // 0.6175 along x and 0.25 × 1.68487 ≈ 0.4212 along z.
        Assert.Equal(0.6175f, arrow.x, 2);
        Assert.Equal(0.4212f, arrow.z, 2);
    }

    /// <summary>
    /// Two cases share one test. A fix for another room's drone (rId 2) must not move the arrow. A
    /// move of 0.00001° for this drone moves the arrow but is too small to leave a trail dot.
    /// </summary>
    [Fact]
    public void AnotherDronesPositionAndASmallMoveLeaveNoTrailDot()
    {
        SignInIn("Race");
        Peer();
        var arrow = (RectTransform)Find<MapControl>().Get("droneArrow");

        Command("xy", Data(("lng", 0.005), ("lat", 0.005), ("alt", 30.0), ("rId", 2)));
        Engine.Frames(30);
        Assert.Equal(Vector2.zero, arrow.anchoredPosition);

        // A move from the origin to 0.00001°E is about 3.6 map units east, small enough that no
        // trail dot is expected.
        Command("xy", Data(("lng", 0.00001), ("lat", 0.01), ("alt", 30.0), ("rId", 1)));
        Engine.Frames(30);
        Assert.NotEqual(Vector2.zero, arrow.anchoredPosition);
        Assert.Null(Icon("MapDot"));
    }

    /// <summary>
    /// The arrow's z rotation is 90 minus the reported heading at both checked points: a heading of
    /// 90° gives 0 and a heading of 0 gives 90.
    /// </summary>
    [Fact]
    public void ThePilotArrowTurnsWithTheDronesHeading()
    {
        SignInIn("Race");
        Peer();
        Say("pt_cur", Data(("p", 90.0), ("t", 0.0), ("r", 0.0)));
        var arrow = (RectTransform)Find<MapControl>().Get("droneArrow");
        // DeltaAngle folds 360 and 0 together, so an angle reported as 360 also passes.
        Assert.Equal(0f, Mathf.DeltaAngle(0, arrow.localEulerAngles.z), 3);

        Say("pt_cur", Data(("p", 0.0), ("t", 0.0), ("r", 0.0)));
        Assert.Equal(90f, arrow.localEulerAngles.z, 3);
    }

    /// <summary>
    /// A heading message carrying another roomId must leave both arrows, the cockpit map's and the
    /// 2D minimap's, as the pilot's own heading set them.
    /// </summary>
    [Fact]
    public void AnotherDronesHeadingLeavesThePilotsArrowsOnBothMaps()
    {
        SignInIn("Race");
        Peer();
        var map = Add<MeshRenderer>("DroneMap");
        map.material = new Material((Shader)null);
        var dots = Add<ParticleSystem>("MapDots", map.transform).gameObject.AddComponent<MapParticlePool>();
        var minimap = map.gameObject.AddComponent<DroneMapGoogle>().Set("mapDotPool", dots).Fill();
        Engine.Frame();
        var cockpitArrow = (Transform)minimap.Get("droneArrow");
        var arrow = (RectTransform)Find<MapControl>().Get("droneArrow");

        Say("pt_cur", Data(("p", 90.0), ("t", 0.0), ("r", 0.0)));
        // The two rotations after this room's heading message, kept to compare against after the
        // other room's message.
        var pilots = (cockpitArrow.localRotation, arrow.localRotation);
        Say("pt_cur", Data(("p", 0.0), ("t", 0.0), ("r", 0.0), ("roomId", 2)));

        Assert.Equal(0f, Quaternion.Angle(pilots.Item1, cockpitArrow.localRotation), 3);
        Assert.Equal(0f, Quaternion.Angle(pilots.Item2, arrow.localRotation), 3);
    }

    /// <summary>
    /// The size button doubles the minimap's scale and halves its icons so they keep their
    /// on-screen size, and tells the room with bs 1. A bs 0 from the room shrinks the map back
    /// without an echo.
    /// </summary>
    [Fact]
    public void TheMapSizeButtonDoublesTheMapHalvesItsIconsAndTellsTheRoom()
    {
        ServeMissionObjects();
        SignInIn("Race");
        Peer();
        var map = Find<MapControl>().transform;
        // The button sits next to the map under the map's parent. The controller is given the
        // map's transform and the button's image by field name.
        var size = Ui<Image>("MapSizeButton", map.parent).gameObject.AddComponent<Button>().gameObject
            .AddComponent<MapSizeController>().Set("mapTransform", map).Set("buttonImage", map.parent.Find("MapSizeButton").GetComponent<Image>());
        // One frame lets the controller start and hook the button before the click.
        Engine.Frame();

        size.GetComponent<Button>().Click();

        // The map's scale goes from 0.293 to 0.586, twice its normal size.
        Assert.Equal(0.586f, map.localScale.x, 4);
        Assert.Equal(0.5f, Icon("RingIcon").localScale.x);
        Assert.Equal(1, Heard("changeMapSize").GetInt("bs"));

        Say("changeMapSize", Data(("bs", 0)));
        Assert.Equal(0.293f, map.localScale.x, 4);
        Assert.Equal(1f, Icon("RingIcon").localScale.x);
        // Only the program's own change was sent; the change that came from the room is not
        // echoed.
        Assert.Single(heard, h => h.name == "changeMapSize");
    }

    /// <summary>
    /// The gamepad's map-size action toggles the map like the on-screen button and also tells the
    /// room.
    /// </summary>
    [Fact]
    public void TheGamepadsMapSizeButtonTogglesTheMapForTheRoom()
    {
        SignInIn("Race");
        Peer();
        var map = Find<MapControl>().transform;
        Ui<Image>("MapSizeButton", map.parent).gameObject.AddComponent<Button>().gameObject
            .AddComponent<MapSizeController>().Set("mapTransform", map).Set("buttonImage", map.parent.Find("MapSizeButton").GetComponent<Image>());
        var pad = Find<RalveLixInputManager>();
        Engine.Frame();

        // Setting the input action to 1 simulates the gamepad button being pressed.
        pad.input.Drone.MapSizeToggle.Set(1f);

        Assert.Equal(0.586f, map.localScale.x, 4);
        Assert.Equal(1, Heard("changeMapSize")?.GetInt("bs"));
    }

    /// <summary>
    /// Another seat's changeMap with mapid 0 swaps the minimap to the sky image and hides the
    /// object icons. The local ChangeMap switches back, shows the icons and announces mapid 1.
    /// </summary>
    [Fact]
    public void AnotherSeatsMapSwitchToTheIslandMapHidesTheIconsAndTheSecondSwitchBringsThemBack()
    {
        ServeMissionObjects();
        SignInIn("Race");
        Peer();

        Say("changeMap", Data(("mapid", 0)));
        Assert.False(MapObjects.gameObject.activeSelf);
        Assert.NotNull(GameManager.curMission.img_sky);
        // The minimap shows the very texture the mission holds as its sky image.
        Assert.Same(GameManager.curMission.img_sky, ((RawImage)Find<MapControl>().Get("mapImage")).texture);

        Find<MapControl>().ChangeMap();
        Assert.True(MapObjects.gameObject.activeSelf);
        Assert.Equal(1, Heard("changeMap").GetInt("mapid"));
    }

    /// <summary>
    /// The drone model plays the fixes one GPS interval late. The first fix is taken as the
    /// starting point, and each later fix is reached over about a second.
    /// </summary>
    [Fact]
    public void TheDroneModelEasesToEachFixOneGpsIntervalBehind()
    {
        MapAround10E50N();
        SignInIn("Race");
        Peer();
        var drone = Add<MainDrone>("MainDrone").Fill();
        Engine.Frame();
        // 0.001° east at 50°N: 0.001 × cos 50° × 364173 ≈ 234.1 units.
        float east = 0.001f * Mathf.Cos(50 * Mathf.Deg2Rad) * UnitsPerDegree;

        Command("xy", Data(("lng", 10.001), ("lat", 50.0), ("alt", 30.48), ("rId", 1)));
        Engine.Seconds(1.1f);
        Assert.Equal(Vector3.zero, drone.transform.localPosition);
        // 30.48 m × 3.28084 = 100 ft. The height is reported in feet, and the model stays at its
        // start after the first fix.
        Assert.Equal(100f, GameManager.droneCurrentHeight, 2);

        Command("xy", Data(("lng", 10.002), ("lat", 50.0), ("alt", 30.48), ("rId", 1)));
        Engine.Seconds(0.5f);
        // Half a second into the second interval, the model is about halfway: between 0.4 and 0.6
        // of the 234 units east, and between 40 and 60 of the 100 ft up.
        Assert.InRange(drone.transform.localPosition.x, 0.4f * east, 0.6f * east);
        Assert.InRange(drone.transform.localPosition.y, 40f, 60f);
        Engine.Seconds(0.6f);
        // After 1.1 s in all, the model stands at the second fix: 234.1 east, 100 up, and 0 north
        // since the latitude is unchanged.
        Assert.Equal(east, drone.transform.localPosition.x, 1);
        Assert.Equal(100f, drone.transform.localPosition.y, 1);
        Assert.Equal(0f, drone.transform.localPosition.z, 1);
    }

    /// <summary>
    /// A pan of 90 and a tilt of 10 become a yaw of 90° and a pitch of −10°, which Euler angles
    /// report as 350°, once one interval has passed.
    /// </summary>
    [Fact]
    public void TheDroneModelTurnsToTheReportedAttitudeOverOneGpsInterval()
    {
        SignInIn("Race");
        Peer();
        var drone = Add<MainDrone>("MainDrone").Fill();
        Engine.Frame();

        Say("pt_cur", Data(("p", 90.0), ("t", 10.0), ("r", 0.0)));
        Engine.Seconds(1.1f);
        Assert.Equal(90f, drone.transform.eulerAngles.y, 1);
        Assert.Equal(350f, drone.transform.eulerAngles.x, 1);
    }

    /// <summary>Signed in for a race with the drone's side in the room: the AR camera, with the AR content it shows or hides.</summary>
    VirtualCameraControl ARCamera()
    {
        // The AR camera tests sign in to a race, join the peer and build only the AR parent and
        // the camera. One frame lets both start.
        SignInIn("Race");
        Peer();
        var objects = Add<ClientARObjectManager>("ClientARObjectManager");
        objects.arParent = Child("AR", objects.transform).transform;
        var camera = Add<VirtualCameraControl>("VirtualCamera").Fill();
        Engine.Frame();
        return camera;
    }

    [Fact]
    public void TheARCameraRisesToTheDronesHeightInFeet()
    {
        var camera = ARCamera();
        // Three fixes a second apart at the same spot and height give the camera one full interval
        // to reach the height after the first.
        for (int i = 0; i < 3; i++)   // a fix a second at 12 m; the camera plays them one interval behind
        {
            Command("xy", Data(("lng", 0.005), ("lat", 0.005), ("alt", 12.0), ("rId", 1)));
            Engine.Seconds(1);
        }

        // 12 m × 3.28084 ≈ 39.37 ft, the camera's height in scene units.
        Assert.Equal(12 * 3.28084f, camera.transform.localPosition.y, 1);
    }

    /// <summary>
    /// A single fix followed by three silent seconds must still bring the camera to that fix rather
    /// than stopping short.
    /// </summary>
    [Fact]
    public void WhenFixesPauseTheARCameraEasesOnToTheLastFix()
    {
        var camera = ARCamera();
        Command("xy", Data(("lng", 0.005), ("lat", 0.005), ("alt", 12.0), ("rId", 1)));
        Engine.Seconds(3);
        Assert.Equal(12 * 3.28084f, camera.transform.localPosition.y, 1);
    }

    /// <summary>
    /// With an MGI configuration, signs in, has the drone report its position (0.005°E, 0.005°N) and adds the address
    /// look-up with its label.
    /// </summary>
    AddressLabel MgiAddress()
    {
        // MgiAddress waits for no address before returning; callers send the address message or
        // trigger the look-up themselves.
        Config("\"is_mgi\": true");
        SignIn();
        Peer();
        // The drone's fix at 0.005°E, 0.005°N, 30.5 m, which the address look-up needs before it
        // shows anything.
        Command("xy", Data(("lng", 0.005), ("lat", 0.005), ("alt", 30.5), ("rId", 1)));
        var label = Ui<RectTransform>("AddressLabel", Find<Canvas>().transform).gameObject.AddComponent<AddressLabel>();
        label.addressText = Ui<TextMeshProUGUI>("Address", label.transform);
        // The look-up component is given the label directly, since it isn't part of the scene.
        Add<LocationAddress>("LocationAddress").addressLabel = label;
        Engine.Frame();
        return label;
    }

    [Fact]
    public void OnceTheDroneReportsItsPositionAnMgiConfigurationShowsAnotherSeatsAddressForFiveSeconds()
    {
        var label = MgiAddress();

        // Another seat's address arrives with the label's position in the scene and its text.
        Say("locAdres", Data(("x", 1f), ("y", 2f), ("z", 3f), ("add", "1 Main St")));

        Assert.Equal("1 Main St", label.addressText.text);
        Assert.Equal(new Vector3(1, 2, 3), label.transform.localPosition);
        // 5.1 s is just past the five seconds the address stays up, after which the label is
        // hidden.
        Engine.Seconds(5.1f);
        Assert.False(label.gameObject.activeSelf);
    }

    /// <summary>
    /// Under a culture that writes decimal commas, the address request must still use decimal
    /// points, or the backend would read 0,005.
    /// </summary>
    [Fact]
    public void OnACommaDecimalDeviceTheGoToToolAsksTheAddressWithDecimalPoints()
    {
        MgiAddress();
        ChooseTool("locationButton");
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The culture is switched only around the look-up and restored in finally, so the change
        // can't leak into later tests if an assertion or call throws.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            // The ground point under the drone, as PlaceARObject reports a click on the video (the stand-in's physics has no ground to hit).
            var groundPoint = (Action<Vector3, Vector3>)typeof(PlaceARObject).GetField(nameof(PlaceARObject.PlaceARObjectPoint),
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            // Reads the private static delegate the video-click handler uses and calls it as a
            // click at the drone's position would, with the ground point right under the drone.
            groundPoint(Vector3.zero, GameStateManager.instace.mainDrone.localPosition);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

        Assert.True(Engine.RunUntil(() => backend.Requests.Any(r => r.Contains("getLatLngAddress")), 100));
        // The trailing "&" makes sure the whole value is 0.005, not a longer number beginning with
        // it.
        Assert.Contains(backend.Requests, r => r.Contains("getLatLngAddress&lat=0.005&lng=0.005&"));
    }

    // F: the address look-up joined under an MGI configuration; after the room switches to one without it and the map
    // is left, another seat's address reaches no old label.
    [Fact]
    public void AfterTheRoomSwitchesToAConfigurationWithoutMgiTheLeftMapsLabelHearsNoMoreAddresses()
    {
        // Points the pro configuration at a separate action so it can be served with is_mgi turned
        // off, while the normal configuration keeps it on.
        Reply("\"pro_uiconf\": \"{{backend}}/admin/apisessions.php?action=uiconf\"", "\"pro_uiconf\": \"{{backend}}/admin/apisessions.php?action=uiconfpro\"");
        Serve("uiconfpro", File.ReadAllText(Path.Combine(data, "uiconf.json")).Replace("\"presets\": true", "\"presets\": true, \"is_mgi\": false"));
        var label = MgiAddress();
        // The appmode room variable switches the program to the pro configuration. RunUntil waits
        // for the reload to clear is_mgi.
        peer.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("appmode", ConfigLoader.CONFIG_PRO) }));
        Assert.True(Engine.RunUntil(() => !ConfigLoader.is_mgi, 100));
        // sendNext leaves the map for the cockpit, so the label built in MgiAddress belongs to a
        // scene that has been left.
        Say("sendNext");
        RunUntilScene("cockpit");

        Say("locAdres", Data(("x", 1f), ("y", 2f), ("z", 3f), ("add", "1 Main St")));

        // The old label must not receive the new address. Its text stays whatever it was before.
        Assert.NotEqual("1 Main St", label.addressText.text);
    }
}

/// <summary>G. Race, weapons and power-ups.</summary>
public class JobsFGRaceTests : JobsFGTest
{
    /// <summary>
    /// Two rings and a defence. The rings are listed with sequence 2 before sequence 1, so the
    /// ordering check below shows the program sorts by sequence, not by list order. Ring 21,
    /// sequence 1, stands at 50.001°N and faces 90°. The defence, objectID 5, is 0.001° east with a
    /// detection distance of 150 and a fire rate of 2.
    /// </summary>
    const string RaceObjects = "[" +
        "{\"id\": 20, \"objectID\": 7, \"sequence\": \"2\", \"latitude\": \"50.002\", \"longitude\": \"10\", \"altitude\": \"20\", \"rotation\": \"0\", \"detection_distance\": \"0\", \"fire_rate\": \"0\"}," +
        "{\"id\": 21, \"objectID\": 7, \"sequence\": \"1\", \"latitude\": \"50.001\", \"longitude\": \"10\", \"altitude\": \"20\", \"rotation\": \"90\", \"detection_distance\": \"0\", \"fire_rate\": \"0\"}," +
        "{\"id\": 30, \"objectID\": 5, \"latitude\": \"50\", \"longitude\": \"10.001\", \"altitude\": \"0\", \"rotation\": \"0\", \"detection_distance\": \"150\", \"fire_rate\": \"2\"}]";

    /// <summary>
    /// Settings for three weapons at level 1. The missile has launch force 40, lifetime 3, mass
    /// 1.5, drag 0.25, a salvo of 3 and 3 s of loading. The flare has a salvo of 2.
    /// </summary>
    const string WeaponSettings = "{\"info\": [" +
        "{\"name\": \"Missile\", \"levels\": [{\"weapon_setting_id\": 1, \"weapons_id\": 2, \"levels_id\": 1, \"launch_force\": 40, \"lifetime_seconds\": 3, \"max_damage_points\": 30, \"initial_health_level_points\": 100, \"max_damage_distance\": 10, \"no_of_shots_per_salvo\": 3, \"salvo_loading_time\": 3, \"level_name\": 1, \"gravity_on_off\": 0, \"object_mass\": 1.5, \"drag_force\": 0.25}]}," +
        "{\"name\": \"Flare\", \"levels\": [{\"weapon_setting_id\": 2, \"weapons_id\": 3, \"levels_id\": 1, \"launch_force\": 20, \"lifetime_seconds\": 2, \"max_damage_points\": 0, \"initial_health_level_points\": 100, \"max_damage_distance\": 0, \"no_of_shots_per_salvo\": 2, \"salvo_loading_time\": 1, \"level_name\": 1, \"gravity_on_off\": 1, \"object_mass\": 0.5, \"drag_force\": 0.5}]}," +
        "{\"name\": \"Lazer\", \"levels\": [{\"weapon_setting_id\": 3, \"weapons_id\": 1, \"levels_id\": 1, \"launch_force\": 90, \"lifetime_seconds\": 1, \"max_damage_points\": 5, \"initial_health_level_points\": 100, \"max_damage_distance\": 50, \"no_of_shots_per_salvo\": 0, \"salvo_loading_time\": 0, \"level_name\": 1, \"gravity_on_off\": 0, \"object_mass\": 0.1, \"drag_force\": 0}]}]}";

    /// <summary>
    /// Only the origin's position is set here; the race tests need no room name or altitude.
    /// </summary>
    static void Origin()
    {
        var o = MapLocationOptions.Instance;
        o.longitude = 10; o.latitude = 50;
    }

    /// <summary>
    /// A weapon prefab with a rigidbody, the missile controller and a self-destroy timer, used for
    /// all three weapon slots.
    /// </summary>
    static GameObject Missile(string name) => Engine.NewPrefab(name, typeof(Rigidbody), typeof(MissileBehaviours.Controller.MissileController), typeof(MissileBehaviours.Misc.DestroyAfterTime));

    /// <summary>The AR objects of the mission, kept with GameStateManager with the race's prefabs, the defences' colours and the shots' sounds.</summary>
    static ClientARObjectManager ARObjects() => GameStateManager.instace.arObjectManager;

    /// <summary>Signs in to a race and loads its AR objects around 10°E, 50°N, as the way to the cockpit does.</summary>
    ClientARObjectManager Race(string pilotType = "pilot")
    {
        // Race loads the AR objects in the current scene without going to the cockpit. One frame
        // lets the manager start before Load.
        Serve("missionobjects", "{\"objects\": " + RaceObjects + "}");
        SignInIn("Race", pilotType);
        Peer();
        Origin();
        var m = ARObjects();
        Engine.Frame();
        m.Load();
        return m;
    }

    /// <summary>
    /// Signs in to a race whose AR objects stand around 10°E, 50°N (and, with weapons, whose weapon settings the backend
    /// gives) and runs on into its cockpit, as the room's next step takes it.
    /// </summary>
    ClientARObjectManager RaceCockpit(string pilotType = "pilot", bool weapons = false)
    {
        // Weapon settings are served only when asked, so tests without weapons see the backend's
        // default reply.
        if (weapons) Serve("weaponslevelsettings", WeaponSettings);
        Serve("missionobjects", "{\"objects\": " + RaceObjects + "}");
        SignInIn("Race", pilotType);
        Peer();
        Origin();
        // The room's sendNext moves the program to the cockpit. RunUntilScene waits for that
        // scene.
        Say("sendNext");
        RunUntilScene("cockpit");
        return ARObjects();
    }

    /// <summary>The cockpit's race controller, which fills the pilot panel's four shield bars ("NN%").</summary>
    static RacingController Shields() => Find<RacingController>();

    /// <summary>
    /// The minimap icons are searched from the last one backwards, so a replaced icon added later
    /// is found first.
    /// </summary>
    static Image MinimapIcon(string prefab)
    {
        var root = (Transform)Find<MapControl>().Get("objectsRoot");
        return root.Cast<Transform>().Last(t => t.name.StartsWith(prefab)).GetComponent<Image>();
    }

    /// <summary>
    /// The shield bars are fields named sheild plus the side; the percentage shows in the bar's
    /// text child.
    /// </summary>
    static string Bar(RacingController rc, string side) => ((PowerUpCollect)rc.Get("sheild" + side + "Collect")).GetComponentInChildren<Text>().text;

    /// <summary>
    /// Reports a take-off with status 1 and type 1, which the race logic waits for before shooting,
    /// firing silos and ending the race.
    /// </summary>
    void TakeOff() => Say("takeoffstatus", Data(("s", 1), ("t", 1)));

    /// <summary>
    /// The race objects stand at their GPS spots around the origin, and rings count only in
    /// sequence order. The geofence state starts at 1 and rises by one for each ring passed.
    /// </summary>
    [Fact]
    public void TheRaceObjectsStandAtTheirGpsSpotsAndTheRingsCountOnlyInOrder()
    {
        var m = RaceCockpit();
        MakeMaster();

        Assert.True(m.arParent.gameObject.activeSelf);
        Assert.Equal(new[] { 1, 2 }, m.ringCollection.Select(r => r.sequence));
        Assert.Equal((2, 1), (m.totalRingCount, m.totalDefenceCount));
        var first = m.ringCollection[0].transform;
        // Ring 1 at 50.001°N, 10°E is 364.173 units north of the origin, 0 east, at its altitude
        // of 20.
        Assert.Equal(new Vector3(0, 20, 364.173f), first.localPosition);
        Assert.Equal(90f, first.localEulerAngles.y, 3);
        var defence = m.arParent.GetComponentInChildren<ARObject>(true);
        // The defence 0.001° east at 50°N lies 0.001 × cos 50° × 364173 ≈ 234.1 units along x.
        Assert.Equal(0.001f * Mathf.Cos(50 * Mathf.Deg2Rad) * 364173f, defence.transform.localPosition.x, 1);
        Assert.Equal(150f, defence.detection_distance);
        Assert.Equal(1, GameStateManager.previousGeoFenceState);

        // A collider tagged Player stands in for the drone, since rings react to entering objects
        // by their tag.
        var player = new GameObject("Drone") { tag = "Player" }.AddComponent<SphereCollider>();
        // Entering ring 2 before ring 1 leaves it active. Only the next ring in sequence counts.
        m.ringCollection[1].SendMessage("OnTriggerEnter", player);
        Assert.True(m.ringCollection[1].gameObject.activeSelf);
        m.ringCollection[0].SendMessage("OnTriggerEnter", player);
        Assert.False(m.ringCollection[0].gameObject.activeSelf);
        Assert.Equal(2, GameStateManager.previousGeoFenceState);
        Assert.Equal(1, GameStateManager.instace.droneMissionState.ringsCollected);
        // Passing a ring in this seat is told to the room with its sequence number as rNum.
        Assert.Equal(1, Heard("ring_pass").GetInt("rNum"));
        m.ringCollection[1].SendMessage("OnTriggerEnter", player);
        Assert.False(m.ringCollection[1].gameObject.activeSelf);
        // Ring 2, passed after ring 1, now counts, and the geofence state reaches 3.
        Assert.Equal(3, GameStateManager.previousGeoFenceState);
    }

    /// <summary>
    /// A ring_pass from the room applies the other seat's progress here: ring 1 is hidden and
    /// counted, ring 2 stays.
    /// </summary>
    [Fact]
    public void TheOtherSeatsRingPassHidesTheRingsPassedAndCountsThem()
    {
        var m = RaceCockpit();

        Say("ring_pass", Data(("rNum", 1), ("rId", 1), ("tm", 30)));

        Assert.False(m.ringCollection[0].gameObject.activeSelf);
        Assert.True(m.ringCollection[1].gameObject.activeSelf);
        Assert.Equal(2, GameStateManager.previousGeoFenceState);
        Assert.Equal(1, GameStateManager.instace.droneMissionState.ringsCollected);
    }

    /// <summary>
    /// The health the room reports sets the defence's health and glow. A health below zero destroys
    /// it, counts it and swaps its minimap icon. None of this is sent back.
    /// </summary>
    [Fact]
    public void ADefenceTakesTheHealthTheRoomReportsAndGoesBelowZero()
    {
        var m = Race();
        // Two frames let the minimap place the mission's icons before the sprite is swapped in.
        Engine.Frames(2);
        var destroyed = NewSprite();
        Find<MapControl>().Set("defenseDestroyedSprite", destroyed);
        var defence = m.arParent.GetComponentInChildren<ARObject>(true);
        // The glow colour is read from the target's material, which the health updates recolour
        // from the manager's colour table.
        var glow = defence.targetObject.GetComponent<Renderer>().material;

        Say("ARHealth", Data(("health", 45), ("objectID", 30)));
        Assert.Equal(45, defence.health);
        // A health of 45 selects colour 4 from the table.
        Assert.Equal(ARObjects().colors[4], glow.GetColor("_EmissionColor"));

        Say("ARHealth", Data(("health", 0), ("objectID", 30)));
        // A health of 0 shows colour 0 but leaves the defence standing. Only a value below zero
        // removes it.
        Assert.True(defence != null);
        Assert.Equal(ARObjects().colors[0], glow.GetColor("_EmissionColor"));

        Say("ARHealth", Data(("health", -1), ("objectID", 30)));
        // One frame for Unity's deferred destroy. The destroyed object then compares equal to null
        // through Unity's overloaded check.
        Engine.Frame();
        Assert.True(defence == null);
        Assert.Equal(1, m.defenceObjectsDestroyed);
        Assert.Same(destroyed, MinimapIcon("DefenseIcon").sprite);
        Assert.Null(Heard("ARHealth"));
    }

    /// <summary>
    /// A shoot message from the room spawns the missile locally with the weapon settings downloaded
    /// at the cockpit's start, and plays the missile sound.
    /// </summary>
    [Fact]
    public void AnotherPilotsMissileFliesWithTheDownloadedSettingsAndSound()
    {
        var m = RaceCockpit(weapons: true);
        // Three frames let the weapon settings reply arrive before the shot.
        Engine.Frames(3);

        // Shot from (1, 2, 3) with a velocity of 5 along z and no target, weapon type Missile.
        Say("shoot", Data(("px", 1f), ("py", 2f), ("pz", 3f), ("vx", 0f), ("vy", 0f), ("vz", 5f), ("targetobjectId", -1), ("weaponType", (int)WeaponType.Missile)));

        var missile = UnityEngine.Object.FindObjectsOfType<MissileBehaviours.Controller.MissileController>().Single();
        Assert.StartsWith("Missile", missile.name);
        // Thrust 40, lifetime 3, mass 1.5 and drag 0.25 are the Missile row of the served
        // settings.
        Assert.Equal(40f, missile.Thrust);
        Assert.Equal(3f, missile.GetComponent<MissileBehaviours.Misc.DestroyAfterTime>().time);
        Assert.Equal(1.5f, missile.GetComponent<Rigidbody>().mass);
        Assert.Equal(0.25f, missile.GetComponent<Rigidbody>().drag);
        // Subtracting the part of the offset along z leaves the start point. The missile has moved
        // only along the z axis from (1, 2, 3), whatever distance it has travelled.
        Assert.Equal(new Vector3(1, 2, 3), missile.transform.position - Vector3.Project(missile.transform.position - new Vector3(1, 2, 3), Vector3.forward));
        Assert.Equal(Vector3.forward, missile.transform.forward);
        var shot = (AudioSource)SoundManager.instance.Get("efxShootSource");
        Assert.Same(m.missileClip, shot.clip);
    }

    /// <summary>
    /// As master, this seat adds to each shield once a second and sends the new values to the room.
    /// </summary>
    [Fact]
    public void TheMasterRefillsTheShieldsEachSecondAndSharesThem()
    {
        RaceCockpit();
        MakeMaster();
        var rc = Shields();

        // Shields of 0.5, 1.0, 1.0 and 0.25 from the room show as 50%, 100%, 100% and 25%.
        Say("DroneState", Data(("fs", 0.5), ("bs", 1.0), ("ls", 1.0), ("rs", 0.25)));
        Assert.Equal("50%", Bar(rc, "Front"));
        Assert.Equal("25%", Bar(rc, "Right"));
        heard.Clear();

        // At the next tick, within a second, the race controller and the pilot panel (PilotCockpitUI) each add a percent.
        Assert.True(Engine.RunUntil(() => Heard("DroneState") != null, 51));
        // Two additions of one percent: 50% becomes 52% and 0.25 becomes 0.27. The back shield
        // stays at 100%.
        Assert.Equal("52%", Bar(rc, "Front"));
        Assert.Equal("100%", Bar(rc, "Back"));
        var shared = Heard("DroneState");
        Assert.Equal(0.52, shared.GetDouble("fs"), 3);
        Assert.Equal(0.27, shared.GetDouble("rs"), 3);
        // Another 0.9 s is still within the same second, so no further refill has happened.
        Engine.Seconds(0.9f);
        Assert.Equal("52%", Bar(rc, "Front"));
    }

    [Fact]
    public void ALowShieldInFlightWarnsAndLocksTheSticksUntilTheShieldsAreRestored()
    {
        // The copilot seat is not master, so it doesn't share shield values.
        RaceCockpit("copilot");
        Engine.RunUntil(() => Time.time > 5);   // the shield alarm sounds at most once in 5 s of the run
        var banner = Find<MessageDisplay>().boxText;
        var rc = Shields();
        bool? controls = null;
        // Records the last flag the event bus publishes for the sticks; null means nothing was
        // published.
        Action<IEvent> sticks = e => controls = ((BoolEvent)e).flag;
        // Subscribed for this test only and removed in finally, so a failing assertion can't leave
        // the handler on the shared event bus.
        EventBus.Instance.Subscribe<BoolEvent>(sticks);
        try
        {
            TakeOff();

            // A back shield of 0.05 while flying is low enough to raise the damage flag and lock
            // the sticks.
            Say("DroneState", Data(("fs", 1.0), ("bs", 0.05), ("ls", 1.0), ("rs", 1.0)));
            Engine.Frame();

            Assert.True(RacingController.isSheildDamaged);
            Assert.False(controls);
            // The warning reaches the banner only after the cockpit's own start-up messages, so
            // the test waits for it.
            Assert.True(Engine.RunUntil(() => banner.text == "Check Shields"));   // after the cockpit's first messages

            // Local damage of 0.3 on the full left shield shows 70%. Being copilot, this seat
            // sends no DroneState for it.
            rc.SheildDamaged("left", 0.3f);
            Assert.Equal("70%", Bar(rc, "Left"));
            Assert.Null(Heard("DroneState"));

            Say("shieldsrestore");
            Assert.False(RacingController.isSheildDamaged);
            // On restore, the sticks go back to whatever the manager's control setting is, rather
            // than being forced on.
            Assert.Equal(SmartfoxManager.instance.isControlsEnabled, controls);
            Assert.Equal("100%", Bar(rc, "Back"));
        }
        finally { EventBus.Instance.Unsubscribe<BoolEvent>(sticks); }
    }

    [Fact]
    public void AnotherSilosEnergyBallThatHitsTheDronesFrontShieldTakesAFifthOfIt()
    {
        var m = RaceCockpit();
        var rc = Shields();

        // The energy ball is spawned from the room's position and rotation.
        Say("energyBall", Data(("x", 0.0), ("y", 20.0), ("z", 50.0), ("qx", 0.0), ("qy", 0.0), ("qz", 0.0), ("qw", 1.0)));
        var front = new GameObject("front").AddComponent<BoxCollider>();
        // A collision with an object named front is the hit on the front shield.
        m.arParent.GetComponentInChildren<OnCollisionEnergyBall>(true).SendMessage("OnCollisionEnter", new Collision { gameObject = front.gameObject, collider = front });

        // One fifth of a full shield: 100% becomes 80%. The other shields are unchanged.
        Assert.Equal("80%", Bar(rc, "Front"));
        Assert.Equal("100%", Bar(rc, "Back"));
    }

    // A silo within its detection distance of the drone's camera fires energy balls at it once the cockpit has
    // started and the drone has taken off, one each fire_rate (plus up to a second), and tells the room. A ring not yet
    // passed keeps the race from ending at the take-off.
    [Fact]
    public void ASiloNearTheDroneFiresEnergyBallsOnceItHasTakenOff()
    {
        // The silo stands at the origin with detection 100 and a fire rate of 1. The ring at
        // 0.01°N stays unpassed.
        Serve("missionobjects", "{\"objects\": [{\"id\": 40, \"objectID\": 5, \"latitude\": \"0\", \"longitude\": \"0\", \"altitude\": \"0\", \"rotation\": \"0\", \"detection_distance\": \"100\", \"fire_rate\": \"1\"}," +
            "{\"id\": 41, \"objectID\": 7, \"sequence\": \"1\", \"latitude\": \"0.01\", \"longitude\": \"0\", \"altitude\": \"20\", \"rotation\": \"0\", \"detection_distance\": \"0\", \"fire_rate\": \"0\"}]}");
        SignInIn("Race");
        Peer();
        Say("sendNext");
        RunUntilScene("cockpit");
        Assert.True(Engine.RunUntil(() => GameManager.IS_ONBOARDING_COMPLETED));
        // A second after onboarding, with no take-off yet, the silo must not have fired.
        Engine.Seconds(1);
        Assert.Null(Heard("energyBall"));

        TakeOff();
        Engine.Seconds(4);
        // Over four seconds after take-off, between three and five balls are accepted as the
        // window for the firing interval.
        Assert.InRange(heard.Count(h => h.name == "energyBall"), 3, 5);
    }

    /// <summary>The pilot panel's race results, hidden until the race ends.</summary>
    static RaceEndResults ResultsPanel() => Find<RaceEndResults>();

    /// <summary>
    /// The four result fields in display order: status, time, shield score and attack score.
    /// </summary>
    static string[] Results(RaceEndResults r) => new[] { r.status.text, r.time.text, r.shieldScore.text, r.attackScore.text };

    /// <summary>
    /// With MakeMaster, this seat is the one that ends the race: passing the last ring shows the
    /// results, announces them with emission and reports to the server once.
    /// </summary>
    [Fact]
    public void PassingTheLastRingEndsTheRaceWithTheResultsForEveryoneAndTheServer()
    {
        RaceCockpit();
        MakeMaster();
        var banner = Find<MessageDisplay>().boxText;
        var results = ResultsPanel();
        TakeOff();
        Assert.False(results.gameObject.activeSelf);

        // rNum 2 is the last of the two rings, which ends the race.
        Say("ring_pass", Data(("rNum", 2), ("rId", 1), ("tm", 80)));
        Engine.Frame();

        Assert.True(results.gameObject.activeSelf);
        // With no defence destroyed, the attack score reads 0/1, the destroyed count out of the
        // mission's one defence.
        Assert.Equal(new[] { "COMPLETED", "0:00", "400", "0/1" }, Results(results));
        Assert.True(Engine.RunUntil(() => banner.text == "Race Completed"));
        Assert.True(GameStateManager.instace.isMissionCompleted);
        var emission = Heard("emission");
        Assert.Equal((1, 400, 1), (emission.GetInt("status"), emission.GetInt("shieldScore"), emission.GetInt("defenceCount")));
        // The end-of-mission report arrives as an extension response, with mission id, mission
        // score and score fields, and one pilot.
        var report = commands.Single(c => c.cmd == "$Unity.endofmission").data;
        Assert.Equal((1, 1, 400), (report.GetInt("mID"), report.GetInt("mSc"), report.GetInt("sco")));
        Assert.Equal(1, report.GetSFSArray("pilots").Size());
        Engine.Frames(5);
        // Five more frames without a second report, so the end of the race is reported once.
        Assert.Single(commands, c => c.cmd == "$Unity.endofmission");
    }

    [Fact]
    public void TheOtherSeatShowsTheMastersResults()
    {
        RaceCockpit();
        var results = ResultsPanel();

        // The master's results: status 2 reads as a timeout failure, 125 s is shown as 2:05, and 1
        // of 3 defences were destroyed.
        Say("emission", Data(("status", 2), ("missionTime", 125), ("shieldScore", 275), ("defenceDes", 1), ("defenceCount", 3)));

        Assert.True(results.gameObject.activeSelf);
        Assert.Equal(new[] { "FAILED - TIMEOUT", "2:05", "275", "1/3" }, Results(results));
        Assert.True(GameStateManager.instace.isMissionCompleted);
        // The other seat shows the master's results but doesn't send them on.
        Assert.Null(Heard("emission"));
    }

    [Fact]
    public void AViewersShieldPowerUpFliesInWithTheirCardAndFillsThatShield()
    {
        // A viewer's shield power-up arrives as a TRET command with sl 1, shown with the viewer's
        // card while it flies in.
        RaceCockpit("copilot");
        var rc = Shields();
        Say("DroneState", Data(("fs", 0.5), ("bs", 0.5), ("ls", 0.5), ("rs", 0.5)));

        // The av value names the viewer's avatar kind as the command carries it.
        Command("TRET", Data(("sl", 1), ("nn", "Ann"), ("av", "PublicObserver")));

        var card = Find<TwitchItem>();
        Assert.Equal("Ann", card.nameText.text);
        Assert.NotNull(Find<PowerUp>());
        // At 2.5 s the power-up is still in flight and the left shield stays at 50%. By 3.1 s it
        // has arrived, added 5% to the left shield only, and the power-up and card are gone.
        Engine.Seconds(2.5f);
        Assert.Equal("50%", Bar(rc, "Left"));
        Engine.Seconds(0.6f);
        Assert.Equal("55%", Bar(rc, "Left"));
        Assert.Equal("50%", Bar(rc, "Front"));
        Assert.Null(Find<PowerUp>());
        Assert.True(card == null);
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }

    [Fact]
    public void AViewersPowerUpFillsThePowerBarAndLightsTheGlow()
    {
        RaceCockpit();
        var bars = Find<GameManager>().Set("colorPower", Color.red);

        // po 1 is a power power-up: it adds 5% to the power bar and colours the right glow with
        // the configured power colour.
        Command("TRET", Data(("po", 1), ("nn", "Ann"), ("av", "PublicObserver")));
        Engine.Seconds(3.1f);

        Assert.Equal("5%", ((PowerUpCollect)bars.Get("powerCollect")).GetComponentInChildren<Text>().text);
        Assert.Equal(Color.red, ((SpriteRenderer)bars.Get("recGlowRight")).color);
        Assert.Null(Find<PowerUp>());
    }

    [Fact]
    public void ABatchOfPowerUpsShowsEachAndMessagesAfterTheMissionEndAreDropped()
    {
        RaceCockpit();
        var batch = new SFSArray();
        batch.AddSFSObject(Data(("sf", 1), ("nn", "Ann"), ("av", "PublicObserver")));
        batch.AddSFSObject(Data(("sb", 1), ("nn", "Bo"), ("av", "PublicObserver")));

        // Two power-ups in one BATCH array each show a card.
        Command("TRET", Data(("BATCH", batch)));
        Assert.Equal(new[] { "Ann", "Bo" }, UnityEngine.Object.FindObjectsOfType<TwitchItem>().Select(c => c.nameText.text).OrderBy(n => n));
        Engine.Seconds(3.1f);

        // After the mission ends, a new TRET must show no card.
        GameStateManager.instace.missionComplete();
        Command("TRET", Data(("sf", 1), ("nn", "Cy"), ("av", "PublicObserver")));
        Assert.Null(Find<TwitchItem>());
    }

    /// <summary>The race cockpit's weapon panel: the three weapon toggles, the two seat dots and the salvo counters.</summary>
    static WeaponSelection Weapons() => Find<WeaponSelection>();

    /// <summary>
    /// Weapon toggles are private fields read by name: missileSelect, flareSelect and laserSelect.
    /// </summary>
    static Toggle WeaponToggle(WeaponSelection w, string name) => (Toggle)w.Get(name);

    // G3, G4: the weapons-settings reply at the race cockpit's start loads the panel's salvos; a press on a weapon chooses it
    // for this seat and tells the room, and the other seat's choice shows beside it.
    [Fact]
    public void PressingAWeaponChoosesItForThisSeatAndTheOtherSeatsChoiceShowsBesideIt()
    {
        // The copilot seat is the right seat, so its choices are sent with isLeft false and shown
        // by the right dot.
        RaceCockpit("copilot", weapons: true);
        var w = Weapons();
        // 3.1 s covers the loading, so the salvo counters show the served salvo sizes: 3 missiles
        // and 2 flares.
        Engine.Seconds(3.1f);
        Assert.Equal("3", ((Text)w.Get("missileSalvoText")).text);
        Assert.Equal("2", ((Text)w.Get("flareSalvoText")).text);

        // The toggles react to pointer down, not a click, so the press is sent as a pointer-down
        // event.
        ExecuteEvents.Execute(WeaponToggle(w, "missileSelect").gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);

        var sent = Heard("SelectedWeapon");
        Assert.Equal((int)WeaponType.Missile, sent.GetInt("Selected"));
        Assert.False(sent.GetBool("isLeft"));
        Assert.True(WeaponToggle(w, "missileSelect").isOn);
        // The right dot moves next to the missile toggle.
        Assert.Equal(new Vector2(37, 19), w.rightDot.anchoredPosition);

        Say("SelectedWeapon", Data(("Selected", (int)WeaponType.Flare), ("isLeft", true)));
        // The left seat's flare choice moves the left dot to the flare toggle. Both seats' toggles
        // stay on, and the laser stays off.
        Assert.Equal(new Vector2(-37, -67), w.leftDot.anchoredPosition);
        Assert.True(WeaponToggle(w, "flareSelect").isOn);
        Assert.True(WeaponToggle(w, "missileSelect").isOn);
        Assert.False(WeaponToggle(w, "laserSelect").isOn);
        // Only this seat's own choice was sent; the choice from the room is not echoed.
        Assert.Single(heard, h => h.name == "SelectedWeapon");
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception:"));
    }

    [Fact]
    public void GamepadButtonEightFiresALoadedMissileAndTellsTheRoomUntilTheSalvoIsSpent()
    {
        RaceCockpit(weapons: true);
        var w = Weapons();
        Add<ShootTargets>("ShootTargets").Set("bulletPrefab", Missile("Missile")).Set("flarePrefab", Missile("Flare")).Set("lazer", Missile("Laser")).Fill();
        var pad = Find<RalveLixInputManager>();
        TakeOff();
        Engine.Seconds(3.1f);
        Assert.Equal("3", ((Text)w.Get("missileSalvoText")).text);
        // A press and release of button eight, with two frames for the shot to be handled.
        void Press() { pad.input.Drone.ButtonEight.Set(1f); pad.input.Drone.ButtonEight.Set(0f); Engine.Frames(2); }

        Press();

        var shot = Heard("shoot");
        Assert.Equal((int)WeaponType.Missile, shot.GetInt("weaponType"));
        Assert.Equal(-1, shot.GetInt("targetobjectId"));
        // The shot's direction is the drone's forward vector.
        Assert.Equal(GameStateManager.instace.mainDrone.forward.z, shot.GetFloat("vz"));
        // Firing a missile with nothing chosen also chooses the missile and tells the room.
        Assert.Equal((int)WeaponType.Missile, Heard("SelectedWeapon").GetInt("Selected"));
        var missile = UnityEngine.Object.FindObjectsOfType<MissileBehaviours.Controller.MissileController>().Single();
        Assert.Equal(40f, missile.Speed);
        Assert.Equal(3f, missile.GetComponent<MissileBehaviours.Misc.DestroyAfterTime>().time);
        // The salvo of 3 drops to 2 after one shot.
        Assert.Equal("2", ((Text)w.Get("missileSalvoText")).text);

        // Two more shots spend the salvo. A fourth press fires nothing and sends nothing.
        Press(); Press();
        Assert.Equal("0", ((Text)w.Get("missileSalvoText")).text);
        heard.Clear();
        Press();
        Assert.Null(Heard("shoot"));
        // The 3 s loading time runs from the last shot: at 1.1 s the counter still reads 0, and by
        // 3.1 s the salvo of 3 is back.
        Engine.Seconds(1.1f);
        Assert.Equal("0", ((Text)w.Get("missileSalvoText")).text);
        Engine.Seconds(2f);
        Assert.Equal("3", ((Text)w.Get("missileSalvoText")).text);
    }

    [Fact]
    public void BeforeTakeOffTheGamepadFiresNothing()
    {
        RaceCockpit(weapons: true);
        Add<ShootTargets>("ShootTargets").Set("bulletPrefab", Missile("Missile")).Fill();
        var pad = Find<RalveLixInputManager>();
        Engine.Seconds(3.1f);

        // Before take-off the button is ignored, so no missile and no shoot message.
        pad.input.Drone.ButtonEight.Set(1f);
        Engine.Frames(2);

        Assert.Null(Heard("shoot"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MissileBehaviours.Controller.MissileController>());
    }

    [Fact]
    public void AfterTakeOffAClickOnTheVideoFiresTheChosenMissileAlongTheClickedRay()
    {
        RaceCockpit(weapons: true);
        var w = Weapons();
        var screen = Add<VideoScreenRect>("VideoScreen").Fill();
        // An 800 by 450 video area, so the click at (100, 50) lands inside it.
        screen.videoScreen.sizeDelta = new Vector2(800, 450);
        Add<ShootTargets>("ShootTargets").Set("bulletPrefab", Missile("Missile")).Set("flarePrefab", Missile("Flare")).Set("lazer", Missile("Laser")).Fill();
        TakeOff();
        Engine.Seconds(3.1f);
        ExecuteEvents.Execute(WeaponToggle(w, "missileSelect").gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        Assert.True(Find<ShootTargets>().isActiveAndEnabled);

        // Pointer down on the video makes it the target of the following mouse click.
        ExecuteEvents.Execute(screen.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        Input.mousePosition = new Vector3(100, 50, 0);
        Input.Press(KeyCode.Mouse0);
        Engine.Frames(2);
        Input.Release(KeyCode.Mouse0);

        var shot = Heard("shoot");
        Assert.Equal((int)WeaponType.Missile, shot.GetInt("weaponType"));
        // The shot's direction should match the virtual camera's ray through the clicked point.
        var ray = GameStateManager.instace.virtualCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(100, 50, 0)).direction;
        Assert.Equal(ray.x, shot.GetFloat("vx"), 3);
        Assert.Equal(40f, UnityEngine.Object.FindObjectsOfType<MissileBehaviours.Controller.MissileController>().Single().Speed);
        Assert.Equal("2", ((Text)w.Get("missileSalvoText")).text);
    }

    /// <summary>The other racers' labels: one per drone, the local one included.</summary>
    static DroneManager Drones() => GameStateManager.instace.droneManager;

    /// <summary>
    /// A racer at 10°E, 50.0005°N, 20 m, with seq as the number of rings passed, wrapped in
    /// pilot_xy as the server sends it.
    /// </summary>
    static ISFSObject Racer(string nn, int id, int seq)
    {
        var list = new SFSArray();
        list.AddSFSObject(Data(("nn", nn), ("id", id), ("lng", 10.0), ("lat", 50.0005), ("alt", 20.0), ("rot", 0.0), ("seq", seq)));
        return Data(("pilot_xy", list));
    }

    [Fact]
    public void AnotherRacerAppearsWithTheirNameAndPassingRanksThemAhead()
    {
        Race();
        // Setting missionId and levelId starts the race ranking in the program.
        peer.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("missionId", 1), new SFSRoomVariable("levelId", 1) }));
        var banner = Banner();
        var place = Ui<Text>("Place", Find<Canvas>().transform);
        place.gameObject.AddComponent<PositionUI>().positionText = place;
        var drones = Drones();
        Engine.Frame();

        Command("p_xy", Racer("Bob", 5, 0));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<VirtualDroneControl>(true), v => v.droneNameText.text == "Bob");
        // The total includes this drone, so one other racer makes two.
        Assert.Equal(2, DroneManager.totalDrones);

        // seq 1 puts the other racer one ring ahead of this drone's zero, which ranks them first
        // and this drone second.
        Command("p_xy", Racer("Bob", 5, 1));
        Engine.Frame();

        // The place reads 2 of 2, with the total shown in a smaller size.
        Assert.Equal("2/<size=30>2</size>", place.text);
        Assert.Equal(2, DroneManager.dronePos);
        Assert.Equal("Bob Passed You", banner.text);
        Assert.Equal(1, drones.drones[5].sequence);
    }

    [Fact]
    public void ARacerInTheServersSnapshotStartsWithTheRingsTheyHavePassed()
    {
        Race();
        var racers = new SFSArray();
        racers.AddSFSObject(Data(("id", 7), ("seq", 2), ("nn", "Cy")));
        // A gameState snapshot sent before the race ids are set must still give the racer their
        // passed rings, so they rank ahead from the start.
        Command("gameState", Data(("drones", racers)));
        peer.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("missionId", 1), new SFSRoomVariable("levelId", 1) }));
        Engine.Frames(2);

        Assert.Equal(2, Drones().drones[7].sequence);
        Assert.Equal(2, DroneManager.dronePos);
    }

    [Fact]
    public void TheOwnRacerCarriesThePilotsName()
    {
        Race();
        // The local racer's label carries the pilot's name from the sign-in reply.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<VirtualDroneControl>(true), v => v.droneNameText.text == "Pilot");
    }

    /// <summary>The leaderboard panel with its three boards, their all/recent lists and the row prefabs.</summary>
    static LoadLeaderBoard Leaderboard()
    {
        var go = Ui<RectTransform>("LeaderBoard", Find<Canvas>().transform).gameObject;
        // Inactive while the board's prefabs and fields are set, so its start-up sees them all.
        go.SetActive(false);
        var board = go.AddComponent<LoadLeaderBoard>();
        board.leaderBoardItemPrefab = Prefab("LeaderBoardItem", typeof(LeaderBoardItem));
        board.leaderBoardItemCollectionPrefab = Prefab("LeaderBoardCollectionItem", typeof(LeaderBoardItem));
        board.leaderBoardPilotItemPrefab = Prefab("LeaderBoardPilotItem", typeof(LeaderBoardPilotItem));
        // Three avatar sprites; the leaderboard reply's avatar value indexes into them.
        board.AvatarSprites = Enumerable.Range(0, 3).Select(_ => NewSprite()).ToArray();
        // Wire fills the board's remaining UI fields, such as the lists and toggles the tests
        // read.
        Wire(board);
        go.SetActive(true);
        return board;
    }

    [Fact]
    public void TheRaceLeaderboardAndThePilotsHistoryLoadAfterASecond()
    {
        // Two leaderboard rows and two history rows. Durations of 125 and 61 s and a failed race
        // of 0 s are enough to see the time format.
        Serve("getleftpilotsraceleaderboard", "{\"success\": 1, \"info\": [" +
            "{\"date\": \"2024-05-01\", \"rank\": 1, \"nickName\": \"Ann\", \"avatar\": 2, \"duration\": 125, \"shield_score\": 380}," +
            "{\"date\": \"2024-05-02\", \"rank\": 2, \"nickName\": \"Bob\", \"avatar\": 0, \"duration\": 61, \"shield_score\": 200}]}");
        Serve("getleftpilotsracehistory", "{\"success\": 1, \"info\": [" +
            "{\"date\": \"2024-05-01\", \"duration\": 125, \"raceSuccess\": 1, \"raceName\": \"Harbour\", \"shieldScore\": 380}," +
            "{\"date\": \"2024-04-30\", \"duration\": 0, \"raceSuccess\": 2, \"raceName\": \"Harbour\", \"shieldScore\": 0}]}");
        SignInIn("Race");
        var board = Leaderboard();
        // At 0.9 s nothing has loaded: the boards are requested only after a full second.
        Engine.Seconds(0.9f);
        Assert.Equal(0, board.leaderBoardParent.childCount);

        Assert.True(Engine.RunUntil(() => board.leaderBoardParent.childCount == 2 && board.leaderBoardPilotParent.childCount == 2, 100));
        var first = board.leaderBoardParent.GetChild(0).GetComponent<LeaderBoardItem>();
        // 125 s shows as 2:05, and avatar 2 picks the third sprite.
        Assert.Equal(("1", "Ann", "2:05", "380"), (first.rank.text, first.nickName.text, first.time.text, first.score.text));
        Assert.Same(board.AvatarSprites[2], first.avatar.sprite);
        Assert.True(board.headerLeaderboard.activeSelf);
        var history = board.leaderBoardPilotParent.Cast<Transform>().Select(t => t.GetComponent<LeaderBoardPilotItem>()).ToList();
        // A duration of 0 shows as -:--, not as 0:00.
        Assert.Equal(new[] { "2:05", "-:--" }, history.Select(h => h.time.text));
        Assert.Equal("Harbour", history[0].race.text);
        Assert.True(board.lastRaceToggle.isOn);
    }

    [Fact]
    public void TheBoardChosenOnOneScreenIsShownOnTheOthers()
    {
        SignInIn("Race");
        Peer();
        var board = Leaderboard();
        Engine.Frame();

        // State 3 from another screen opens the pilot board's recent list and hides the others.
        Say("LeaderState", Data(("state", 3)));
        Assert.True(board.leaderBoardPilot.activeSelf);
        Assert.False(board.leaderBoard.activeSelf);
        Assert.False(board.LastRaceObject.activeSelf);
        Assert.True(board.leaderBoardPilotRecentParent.gameObject.activeSelf);
        Assert.False(board.leaderBoardPilotParent.gameObject.activeSelf);

        // The race-board tab chosen here: the tab group switches the toggles, then calls the change handler.
        board.lastRaceToggle.isOn = false;
        board.leaderBoardToggle.isOn = true;
        board.leaderBoardAll.isOn = true;
        board.OnBoardChange();
        // The board picked here goes to the room as state 0.
        Assert.Equal(0, Heard("LeaderState").GetInt("state"));
        Assert.True(board.leaderBoard.activeSelf);
    }
}

/// <summary>N. The control room of a sector: its cameras and drones on the list and the map, one inspected at a time.</summary>
public class JobsFGControlRoomTests : JobsFGTest
{
    /// <summary>
    /// One sector centred at 50°N, 10°E, and one camera, Gate cam, 0.001° northeast of the centre,
    /// with a 70° by 40° field of view, a tilt of 10 and a heading of 90.
    /// </summary>
    const string Sector = "\"sectorInfo\": {\"sector_name\": \"North\", \"center_lat\": \"50\", \"center_lng\": \"10\", \"zoom_level\": \"14\", " +
        "\"top_left_lat\": \"50.01\", \"top_left_lng\": \"9.99\", \"bottom_right_lat\": \"49.99\", \"bottom_right_lng\": \"10.01\"},\n" +
        "    \"cameraInfo\": [{\"camerea_name\": \"Gate cam\", \"camera_lat\": \"50.001\", \"camera_lng\": \"10.001\", \"camera_degrees\": \"90\", " +
        "\"camera_type\": \"1\", \"vfov\": \"40\", \"hfov\": \"70\", \"tilt\": \"10\", \"publish_url\": \"rtmp://127.0.0.1/live/gate\"}],\n    ";

    /// <summary>Signs in with a sector code: the control room of the sector opens.</summary>
    void SignInToSector()
    {
        // A sector sign-in: the reply is changed to mark the code as a sector and carry the sector
        // information before pilotInfo.
        Reply("\"isSector\": 0", "\"isSector\": 1");
        Reply("\"pilotInfo\": {", Sector + "\"pilotInfo\": {");
        ReachCodeEntry();
        Submit("123456", "pw");
        RunUntilScene("ControlRoom");
        // Waits for the program's own room join before the peer joins, so the peer's messages
        // reach a program that is in the room.
        Assert.True(Engine.RunUntil(() => SmartfoxManager.instance.myRoom != null));
        Peer();
    }

    static ControlListItem Row(string name) =>
        UnityEngine.Object.FindObjectsOfType<ControlListItem>().FirstOrDefault(r => r.itemName.text == name);

    /// <summary>
    /// A drone joining the sector with its stream, its left and observer codes, and user id 3.
    /// </summary>
    void Connect(int roomId, string name) => Say("droneconnect", Data(("roomId", roomId), ("roomName", name),
        ("streamurl", "rtmp://127.0.0.1/live/" + roomId), ("lcode", 111), ("ocode", 222), ("uId", 3), ("t", 0)));

    /// <summary>
    /// Map markers are searched among inactive objects too, since a drone's marker is hidden until
    /// its first fix.
    /// </summary>
    static DroneMarker MapMarker(string name) =>
        UnityEngine.Object.FindObjectsOfType<DroneMarker>(true).FirstOrDefault(m => m.markerName.text == name);

    [Fact]
    public void TheSectorsCamerasAndConnectingDronesAreListedAndMappedWithTheirState()
    {
        SignInToSector();
        var sprites = Enumerable.Range(0, 3).Select(_ => NewSprite()).ToArray();
        // Three sprites stand for the drone states: in flight, waiting and on the ground.
        Find<ControlRoomManager>().Set("droneInFlight", sprites[0]).Set("droneInWaiting", sprites[1]).Set("droneOnGround", sprites[2]);

        var camera = Row("Gate cam");
        // Rows are numbered in order: the camera is 1 and the first drone 2.
        Assert.Equal("1", camera.snText.text);
        Assert.Equal("North", ((TMP_Text)Find<ControlRoomManager>().Get("sectorNameText")).text);
        Assert.Equal("Gate cam", Find<CameraMarker>().markerName.text);

        Connect(7, "Drone 7");
        var drone = Row("Drone 7");
        Assert.Equal("2", drone.snText.text);
        // A drone with no fix yet is listed but not shown on the map.
        Assert.False(MapMarker("Drone 7").gameObject.activeSelf);

        Command("xy", Data(("lng", 10.002), ("lat", 50.002), ("alt", 10.0), ("rId", 7)));
        Assert.True(MapMarker("Drone 7").gameObject.activeSelf);
        // The first fix shows the marker, with its location held as latitude then longitude.
        Assert.Equal(new Mapbox.Utils.Vector2d(50.002, 10.002), MapMarker("Drone 7").geoLoaction);

        // A battery of 25% shows red on the row and the percentage on the marker.
        Say("bc", Data(("p", 25), ("roomId", 7)));
        Assert.Equal(Color.red, drone.status3.color);
        Assert.Equal("25%", MapMarker("Drone 7").batteryText.text);
        // Drone status 0 shows the in-flight sprite, and mission status 1 shows yellow.
        Say("multi_dronestatus", Data(("s", 0), ("roomId", 7)));
        Assert.Same(sprites[0], drone.status1.sprite);
        Say("multi_missionstatus", Data(("s", 1), ("roomId", 7)));
        Assert.Equal(Color.yellow, drone.status2.color);

        // A droneconnect with s 0 is the drone leaving. Its row and marker go, but the camera
        // stays.
        Say("droneconnect", Data(("roomId", 7), ("s", 0)));
        Engine.Frame();
        Assert.Null(Row("Drone 7"));
        Assert.Null(MapMarker("Drone 7"));
        Assert.NotNull(Row("Gate cam"));
    }

    [Fact]
    public void ADronesBatteryColourFollowsItsLevelAndOtherRoomsAreIgnored()
    {
        SignInToSector();
        Connect(7, "Drone 7");
        var drone = Row("Drone 7");

        // 71% shows green, 70% yellow and 30% red, so the green-yellow boundary lies between 70
        // and 71.
        Say("bc", Data(("p", 71), ("roomId", 7)));
        Assert.Equal(Color.green, drone.status3.color);
        Say("bc", Data(("p", 70), ("roomId", 7)));
        Assert.Equal(Color.yellow, drone.status3.color);
        Say("bc", Data(("p", 30), ("roomId", 7)));
        Assert.Equal(Color.red, drone.status3.color);
        // A battery message for room 8 must not change drone 7's marker.
        Say("bc", Data(("p", 90), ("roomId", 8)));
        Assert.Equal("30%", MapMarker("Drone 7").batteryText.text);
    }

    [Fact]
    public void ClickingADroneShowsItsTelemetryAndStreamAndACameraShowsItsDetails()
    {
        SignInToSector();
        Connect(7, "Drone 7");
        Say("bc", Data(("p", 64), ("roomId", 7)));
        var window = Find<SectorRoomLeftWindow>();

        Row("Drone 7").GetComponent<Button>().Click();

        // Reads a TMP text field of the left window by name.
        string Text(string f) => ((TMP_Text)window.Get(f)).text;
        Assert.True(((GameObject)window.Get("dronePanel")).activeSelf);
        Assert.Equal(("64%", "Drone 7", "111", "222"), (Text("battaryText"), Text("userText"), Text("leftCodeText"), Text("observerCodeText")));
        // The drone's stream URL is what the window's player is given.
        Assert.Equal("rtmp://127.0.0.1/live/7", ((MediaPlayerCtrl)window.Get("_mediaPlayerClient1")).m_strFileName);

        Command("xy", Data(("lng", 10.002), ("lat", 50.002), ("alt", 30.48), ("rId", 7)));
        Say("rssi", Data(("v", 80), ("roomId", 7)));
        // 30.48 m shows as 100 ft; the signal value shows as a percentage.
        Assert.Equal(("100 ft", "80%"), (Text("altitudeText"), Text("signalText")));

        Row("Gate cam").GetComponent<Button>().Click();
        Assert.False(((GameObject)window.Get("dronePanel")).activeSelf);
        Assert.True(((GameObject)window.Get("cameraPanel")).activeSelf);
        // The camera's details, in the order horizontal view, vertical view, tilt and heading: 70,
        // 40, 10 and 90.
        Assert.Equal(("Gate cam", "70", "40", "10", "90"), (Text("cameraNameText"), Text("hFOVText"), Text("vFOVText"), Text("cameraTiltText"), Text("cameraAngleText")));
        Assert.Equal("rtmp://127.0.0.1/live/gate", ((MediaPlayerCtrl)window.Get("_mediaPlayerClient1")).m_strFileName);
    }

    [Fact]
    public void TheSelectedDronesMissionRouteIsDrawnOnTheMapAndIn3D()
    {
        // A CIRCLE mission with two route points and one marker, T1, at 50.001°N, 10°E.
        Serve("getScanMissionList", "{\"success\": 1, \"info\": {\"CIRCLE\": [{\"missionId\": \"5\", \"mission_name\": \"Tower\", " +
            "\"sequence_points\": [{\"latitude\": \"50.001\", \"longitude\": \"10\"}, {\"latitude\": \"50.002\", \"longitude\": \"10.001\"}], " +
            "\"markers\": [{\"latitude\": \"50.001\", \"longitude\": \"10\", \"short_name\": \"T1\", \"sequence_number\": \"1\"}]}]}}");
        SignInToSector();
        Connect(7, "Drone 7");
        Row("Drone 7").GetComponent<Button>().Click();
        // The 3D model of drone 7 stays hidden until a mission route is chosen.
        var model = ControlRoomManager.instance.roomMarkers[7].vps;
        Assert.False(model.gameObject.activeSelf);

        // The room's scanmission for room 7 loads mission 5 for that drone.
        Say("scanmission", Data(("scanMode", "CIRCLE"), ("mId", 5), ("roomId", 7)));
        Assert.True(Engine.RunUntil(() => Find<ARObjects3DList>() != null, 100));

        Assert.Equal("5", Row("Drone 7").id.text);
        var line = Find<MapMarkersMapbox>().GetComponentInChildren<LineRenderer>();
        // The route line has one point per sequence point.
        Assert.Equal(2, line.positionCount);
        var waypoint = Find<ARObjects3DList>().GetComponentInChildren<ARMarker3DItem>();
        Assert.Equal("<size=200>1</size>\nT1", waypoint.descriptionText[0].text);
        // T1 is 0.001° north of the sector's centre, 364.173 units along z, and 0 east.
        Assert.Equal(new Vector3(0, 0, 364.173f), waypoint.transform.localPosition);   // 0.001° north of the sector's centre
    }

    // The 3D view's drone model plays the selected drone's fixes back one fix behind, placed around the sector's centre.
    [Fact]
    public void TheSelectedDronesModelIn3DStandsAtItsFixAroundTheSectorsCentre()
    {
        SignInToSector();
        var model = Find<ARDrone>();
        Connect(7, "Drone 7");
        Row("Drone 7").GetComponent<Button>().Click();

        // Two fixes 1.1 s apart. The model plays one fix behind, so it stands at the first fix: 40
        // m.
        Command("xy", Data(("lng", 10.002), ("lat", 50.002), ("alt", 40.0), ("rId", 7)));
        Engine.Seconds(1.1f);
        Command("xy", Data(("lng", 10.002), ("lat", 50.002), ("alt", 41.0), ("rId", 7)));
        Engine.Seconds(1.1f);

        // Worked through: 0.002° east at 50°N ≈ 468.2, 0.002° north = 728.3, and 40 m × 3.28084 ≈
        // 131.2 ft. The model sits at the first fix, not the second's 41 m.
        Assert.True(Vector3.Distance(new Vector3(468.2f, 131.2f, 728.3f), model.transform.localPosition) < 0.5f, model.transform.localPosition.ToString());
    }
}

/// <summary>O. Tourism: the places of a tour on the map, in the list and in AR, picked by anyone in the room.</summary>
public class JobsFGTourTests : JobsFGTest
{
    static readonly Sprite picked = NewSprite();

    /// <summary>
    /// Three tour places. Castle has a settable id and stands at 0.008°N, 0.002°E, 5 high, turned
    /// 45°. Harbour is id 2. Hidden, with objectID 0, appears neither in the list nor on the map.
    /// </summary>
    void ServePlaces(int castleId = 1) => Serve("missionobjects", "{\"audienceCountDown\": 60, \"objects\": [" +
        "{\"id\": " + castleId + ", \"objectID\": 3, \"place_name\": \"Castle\", \"place_description\": \"Old castle\", \"place_image\": \"{{backend}}/castle.png\", \"latitude\": \"0.008\", \"longitude\": \"0.002\", \"altitude\": \"5\", \"rotation\": \"45\"}," +
        "{\"id\": 2, \"objectID\": 3, \"place_name\": \"Harbour\", \"place_description\": \"The old harbour\", \"place_image\": \"{{backend}}/harbour.png\", \"latitude\": \"0.002\", \"longitude\": \"0.005\", \"altitude\": \"0\", \"rotation\": \"0\"}," +
        "{\"id\": 3, \"objectID\": 0, \"place_name\": \"Hidden\", \"place_description\": \"\", \"place_image\": \"\", \"latitude\": \"0\", \"longitude\": \"0\", \"altitude\": \"0\", \"rotation\": \"0\"}]}");

    /// <summary>
    /// Signs in to a tour. The briefing room is set up as it is shown: the map's place icons and the place list's
    /// rows (their prefabs and sprites) before the room starts, the tour's places as the list's data.
    /// </summary>
    void SignInToTour(int castleId = 1)
    {
        ServePlaces(castleId);
        // Signed in in Tour mode, the briefing room is built. The map's place prefab and the
        // list's row prefab get the shared picked sprite before the peer joins.
        SignInIn("Tour");
        ((GameObject)Find<MapControl>().Get("tourismButtonPrefab")).GetComponent<MapTourishItem>().Set("_buttonSelected", picked);
        var list = ((GameObject)Find<MissionMenu>().Get("placeListObject")).GetComponent<PlaceList>();
        ((GameObject)list.Get("placeListItemPrefab")).GetComponent<PlaceListItem>().Set("selectSprite", picked);
        Peer();
    }

    /// <summary>
    /// Rows are matched by their place name label.
    /// </summary>
    static PlaceListItem Row(string name) =>
        UnityEngine.Object.FindObjectsOfType<PlaceListItem>().FirstOrDefault(r => ((Text)r.Get("placeName")).text == name);
    static bool Picked(PlaceListItem row) => ((Image)row.Get("buttonImage")).sprite == picked;
    /// <summary>
    /// Map buttons are matched by the number shown on them, which follows each place's id.
    /// </summary>
    static MapTourishItem MapButton(string number) => ((Transform)Find<MapControl>().Get("objectsRoot")).Cast<Transform>()
        .Select(t => t.GetComponent<MapTourishItem>()).FirstOrDefault(i => i != null && i.numberText.text == number);
    static string Panel(string field) => ((Text)Find<MapControl>().Get(field)).text;
    static GameObject PanelObject => (GameObject)Find<MapControl>().Get("displayObject");

    [Fact]
    public void PickingAPlaceFromTheListFliesTheMapToItShowsItsDetailsAndTellsTheRoom()
    {
        SignInToTour();
        // Tour mode labels the briefing's header TOUR.
        Assert.Equal("TOUR", ((Text)Find<MissionMenu>().Get("headerText")).text);
        Assert.NotNull(Row("Castle"));
        Assert.Null(Row("Hidden"));

        Row("Harbour").GetComponent<Button>().Click();

        Assert.True(PanelObject.activeSelf);
        Assert.Equal(("Harbour", "The old harbour", "2"), (Panel("displayHeaderText"), Panel("displayText"), Panel("displayNumText")));
        Assert.True(Picked(Row("Harbour")));
        Assert.False(Picked(Row("Castle")));
        Assert.Same(picked, ((Image)MapButton("2").Get("_image")).sprite);
        // The pick goes to the room with the place id as bId.
        Assert.Equal(2, Heard("tmap").GetInt("bId"));
    }

    [Fact]
    public void APlacePickedOrClosedByAnotherScreenIsShownAndClosedHereWithoutEcho()
    {
        SignInToTour();

        // A place picked on another screen opens its details and marks its row here.
        Say("tmap", Data(("bId", 2)));
        Assert.Equal("Harbour", Panel("displayHeaderText"));
        Assert.True(Picked(Row("Harbour")));

        Say("placeClose");
        Assert.False(PanelObject.activeSelf);

        MapButton("1").mapButton.Click();
        Assert.Equal("Castle", Panel("displayHeaderText"));
        Assert.False(Picked(Row("Harbour")));
        Find<MapControl>().CloseDiplayImage();
        Assert.False(PanelObject.activeSelf);
        // Only this screen's own map pick and close were sent. The remote pick and close were not
        // echoed, and unrelated sendNext and mouse messages are ignored.
        Assert.Equal(new[] { "tmap", "placeClose" }, heard.Select(h => h.name).Where(n => n != "sendNext" && n != "mouse"));
    }

    [Fact]
    public void WithoutAPlaceNumberOneTheFirstPickOnTheMapShowsThePlace()
    {
        // With the castle given id 4, the tour has no place number one. The first pick must still
        // show the place.
        SignInToTour(castleId: 4);

        MapButton("4").mapButton.Click();

        Assert.Equal("Castle", Panel("displayHeaderText"));
        Assert.Same(picked, ((Image)MapButton("4").Get("_image")).sprite);
        Assert.True(Picked(Row("Castle")));
    }

    [Fact]
    public void TheTourPlacesStandInARWithTheirDescriptionAndThePickedOneGlows()
    {
        SignInToTour();
        var m = GameStateManager.instace.arObjectManager;
        Engine.Frame();

        // Load places the tour's AR items under the manager's parent.
        m.Load();

        var places = m.arParent.GetComponentsInChildren<TourismARItem>(true);
        Assert.Equal(new[] { "Old castle", "The old harbour" }, places.Select(p => p.descriptionText[0].text));
        var castle = places[0].transform;
        // At the equator the cosine is about 1, so the castle stands 0.002 × 364173 = 728.3 east
        // and 0.008 × 364173 = 2913.4 north, at its altitude of 5.
        Assert.Equal(new Vector3(0.002f * 364173f, 5, 0.008f * 364173f), castle.localPosition);
        Assert.Equal(45f, castle.localEulerAngles.y, 3);
        Engine.Frames(2);
        Assert.True(m.arParent.gameObject.activeSelf);

        Say("tmap", Data(("bId", 2)));
        // The picked place glows white, the others black.
        Assert.Equal(Color.white, places[1].objectRender.material.GetColor("_EmissionColor"));
        Assert.Equal(Color.black, places[0].objectRender.material.GetColor("_EmissionColor"));
    }

    [Fact]
    public void APlaceWithAnEmptySourceIsLeftOutOfARAndTheNextStillStands()
    {
        // The castle has an empty source, and only the harbour, which has none, is expected in AR.
        Serve("missionobjects", "{\"objects\": [" +
            "{\"id\": 1, \"objectID\": 3, \"source\": \"\", \"place_name\": \"Castle\", \"place_description\": \"Old castle\", \"place_image\": \"\", \"latitude\": \"0.008\", \"longitude\": \"0.002\", \"altitude\": \"5\", \"rotation\": \"45\"}," +
            "{\"id\": 2, \"objectID\": 3, \"place_name\": \"Harbour\", \"place_description\": \"The old harbour\", \"place_image\": \"\", \"latitude\": \"0.002\", \"longitude\": \"0.005\", \"altitude\": \"0\", \"rotation\": \"0\"}]}");
        SignInIn("Tour");
        var m = GameStateManager.instace.arObjectManager;
        Engine.Frame();

        m.Load();

        Assert.Equal(new[] { "The old harbour" }, m.arParent.GetComponentsInChildren<TourismARItem>(true).Select(p => p.descriptionText[0].text));
    }

    [Fact]
    public void ATourWhoseConfigurationStartsInTheCockpitReachesItWithItsPlaces()
    {
        ServePlaces();
        Reply("\"pilotType\": \"pilot\"", "\"Mode\": \"Tour\",\n    \"pilotType\": \"pilot\"");
        SignInToCockpit();
        // Two of the three places stand in AR; Hidden, with objectID 0, is not placed.
        Assert.Equal(2, GameStateManager.instace.arObjectManager.arParent.GetComponentsInChildren<TourismARItem>(true).Length);
    }
}

/// <summary>P. Simulator and missions: the simulator menu, the briefing, scan missions and their auto-flight steps.</summary>
public class JobsFGMissionTests : JobsFGTest
{
    /// <summary>
    /// A simulator location with its city and state and an optional environment resource.
    /// </summary>
    static string Location(string name, string courses, string resource = "") => "{\"locationName\": \"" + name + "\", \"locationCity\": \"Kiel\", " +
        "\"locationState\": \"SH\", \"locationResource\": \"" + resource + "\", \"courses\": [" + courses + "]}";

    /// <summary>A course of the backend's simulator locations, its missions numbered from 9 in room 4.</summary>
    static string Course(string name, params string[] missions) => "{\"courseName\": \"" + name + "\", \"missions\": [" +
        string.Join(", ", missions.Select((m, i) => "{\"missionName\": \"" + m + "\", \"missionId\": " + (9 + i) + ", \"roomDBId\": 4}")) + "]}";

    /// <summary>Opens the simulator menu (seven clicks on the hidden cheat, then Simulator) on the backend's locations.</summary>
    SimulatorMenu SimulatorMenuOf(string locations)
    {
        // The simulator menu only appears after seven clicks on the cheat, and the locations load
        // after Simulator is clicked.
        Serve("start_simulator", "{\"status\": 1, \"info\": [" + locations + "]}");
        Launch();
        ToMenu();
        var sim = Find<SimulatorMenu>();
        Assert.False(Find<GameObject>("Simulator").activeSelf);
        // A frame after each click lets the cheat count every click separately.
        for (int i = 0; i < 7; i++) { Find<Button>("Cheat").Click(); Engine.Frame(); }
        Assert.True(Find<GameObject>("CheatDot").activeSelf);
        Find<Button>("Simulator").Click();
        Assert.True(Engine.RunUntil(() => sim.locationMenuTrans.childCount > 0, 100));
        return sim;
    }

    /// <summary>Picks the one location (with the given environment), its course and the second mission in the simulator menu, and runs on to the mission room.</summary>
    void StartSimulatorSession(string locationResource)
    {
        // The simulator code's reply is the sign-in reply with rid 77 added after the passcode.
        var reply = File.ReadAllText(Path.Combine(data, "checkpasscodewithpassword.json")).Replace("\"passcode\": \"123456\",", "\"passcode\": \"123456\",\n    \"rid\": \"77\",");
        Serve("simulator_code", reply);
        var sim = SimulatorMenuOf(Location("Harbour", Course("Loop", "Rings", "Gates"), locationResource));
        var next = Find<Button>("SimulatorNext");
        Assert.Equal(1, sim.locationMenuTrans.childCount);
        var location = sim.locationMenuTrans.GetComponentInChildren<LocationButton>();
        Assert.Equal(("Harbour", "Kiel , SH"), (location.locationText.text, location.cityandStateText.text));
        next.Click();
        Assert.Equal("Loop", sim.courseMenuTrans.GetComponentInChildren<CourseButton>().courseNameText.text);
        next.Click();
        var missions = sim.missionMenuTrans.GetComponentsInChildren<MissionButton>();
        Assert.Equal(new[] { "Rings", "Gates" }, missions.Select(b => b.missionNameText.text));
        // The second mission is chosen, Gates, mission id 10 in room 4.
        missions[1].GetComponent<Button>().Click();
        next.Click();
        RunUntilScene("mission2d");
    }

    [Fact]
    public void ChoosingALocationCourseAndMissionStartsTheSimulatorSession()
    {
        StartSimulatorSession("");
        // A simulator session sets user type 3 and keeps the rid from the reply.
        Assert.Equal(3, GameManager.userType);
        Assert.Equal("77", SimulatorMenu.leftCodeRID);
        Assert.True(Engine.RunUntil(() => SmartfoxManager.instance.myRoom != null));
    }

    [Fact]
    public void AfterALongerListAShorterOneOfCoursesOrMissionsShowsOnlyItsOwnButtons()
    {
        // Two locations; the first has two courses of two and one missions, the second has one
        // course.
        var sim = SimulatorMenuOf(Location("Harbour", Course("Loop", "Rings", "Gates") + ", " + Course("Bay", "Buoys")) + ", " + Location("Lake", Course("Shore", "Reeds")));
        var next = Find<Button>("SimulatorNext");
        var back = Find<Button>("SimulatorBack");
        next.Click();
        next.Click();

        back.Click();
        // After Back, the second course, Bay, is chosen; its one mission must replace the two
        // buttons shown before.
        sim.courseMenuTrans.GetComponentsInChildren<CourseButton>()[1].GetComponent<Button>().Click();
        next.Click();
        Assert.Equal(new[] { "Buoys" }, sim.missionMenuTrans.GetComponentsInChildren<MissionButton>().Select(b => b.missionNameText.text));

        back.Click();
        back.Click();
        sim.locationMenuTrans.GetComponentsInChildren<LocationButton>()[1].GetComponent<Button>().Click();
        next.Click();
        // The Lake location's one course must replace the two course buttons from Harbour.
        Assert.Equal(new[] { "Shore" }, sim.courseMenuTrans.GetComponentsInChildren<CourseButton>().Select(b => b.courseNameText.text));
    }

    [Theory]
    [InlineData(null)]                  // the backend answers 404
    [InlineData("{\"status\": 0}")]     // the backend refuses
    public void AFailedLocationRequestTakesTheLoadingOverlayAwayAgain(string reply)
    {
        // With no reply file the backend answers 404; otherwise the refusal is served.
        File.Delete(Path.Combine(data, "start_simulator.json"));
        if (reply != null) Serve("start_simulator", reply);
        Launch();
        ToMenu();
        var sim = Find<SimulatorMenu>();
        for (int i = 0; i < 7; i++) { Find<Button>("Cheat").Click(); Engine.Frame(); }
        Find<Button>("Simulator").Click();
        // The loading overlay shows while the request is open.
        Assert.True(sim.loadingObject.activeSelf);

        Assert.True(Engine.RunUntil(() => backend.Requests.Any(r => r.Contains("action=start_simulator")), 100));
        // Ten frames for the failed reply to be handled.
        Engine.Frames(10);

        Assert.False(sim.loadingObject.activeSelf);
        Assert.Equal(0, sim.locationMenuTrans.childCount);
    }

    [Fact]
    public void TheSimulatorLoadsItsEnvironmentAndTakeOffIsAnnouncedToTheRoom()
    {
        StartSimulatorSession("Harbour_environment.prefab");
        // The peer logs in to the Simulator zone, where the simulator session's room is.
        Peer("Simulator");
        var sim = Add<SimulationManager>("Simulation");
        // Three frames for the environment prefab named in the location to load.
        Engine.Frames(3);
        Assert.NotNull(sim.environmentObject);
        Assert.StartsWith("Harbour_environment", sim.environmentObject.name);

        sim.StartButtonClicked();

        var takeoff = Heard("takeoffstatus");
        Assert.Equal((1, 1), (takeoff.GetInt("s"), takeoff.GetInt("t")));
    }

    [Fact]
    public void TheBriefingShowsTheMissionAndTheLeftPilotsReadyTellsTheServerAndTheCrew()
    {
        // Flying together: the reply marks the session as not single player, which enables the
        // ready button.
        Reply("\"is_single_player\": \"1\"", "\"is_single_player\": \"0\"");
        SignIn();
        Peer();
        var briefing = Find<MissionMenu>();
        Assert.Equal("Free flight", ((Text)briefing.Get("missionName")).text);
        Assert.Equal("FLIGHT", ((Text)briefing.Get("headerText")).text);
        var ready = Find<Button>("ReadyButton");
        Assert.True(ready.gameObject.activeSelf);

        ready.Click();

        var mset = commands.Single(c => c.cmd == "$Unity.mset").data;
        // Mission, level and room ids of 1 go to the server with mset.
        Assert.Equal((1, 1, 1), (mset.GetInt("mId"), mset.GetInt("lId"), mset.GetInt("rId")));
        Assert.Contains(heard, h => h.name == "CrewReady");
        Assert.False(ready.gameObject.activeSelf);
        // The button is hidden after the first press, so a second click sends nothing more.
        ready.Click();
        Assert.Single(commands, c => c.cmd == "$Unity.mset");
    }

    [Fact]
    public void OutsideFlyingTogetherTheReadyButtonCannotBePressed()
    {
        SignIn();
        Peer();
        var ready = Find<Button>("ReadyButton");
        Assert.True(ready.gameObject.activeSelf);
        // In a single-player session the button shows but can't be pressed.
        Assert.False(ready.interactable);

        ready.Click();

        Assert.DoesNotContain(commands, c => c.cmd == "$Unity.mset");
    }

    /// <summary>
    /// Two CIRCLE missions, Tower 5 and Mast 6, and one PANORAMA, Bay 8.
    /// </summary>
    const string ScanMissions = "{\"success\": 1, \"info\": {" +
        "\"CIRCLE\": [{\"missionId\": \"5\", \"mission_name\": \"Tower\", \"markers\": [], \"cameraInfo\": []}, {\"missionId\": \"6\", \"mission_name\": \"Mast\", \"markers\": [], \"cameraInfo\": []}]," +
        "\"PANORAMA\": [{\"missionId\": \"8\", \"mission_name\": \"Bay\", \"markers\": [], \"cameraInfo\": []}], \"WAYPOINT\": [], \"AREA\": []}}";

    /// <summary>
    /// Each scan mode's list is a child named after the mode plus List; inactive items count too.
    /// </summary>
    static MissionItem[] Missions(string mode) => Find<MissionSelection>().transform.Find(mode + "List").GetComponentsInChildren<MissionItem>(true);

    // On the shipped data alone, the picker lists its scan missions and the briefing's map has the map's pictures.
    [Fact]
    public void TheShippedDataListsItsScanMissionsAndLoadsTheMapsPictures()
    {
        SignIn();
        Assert.True(Engine.RunUntil(() => Missions("AREA").Length == 1, 100));
        Assert.Equal(("Bridge scan", "Field survey"), (Missions("CIRCLE").Single().missionNameText.text, Missions("AREA")[0].missionNameText.text));
        Assert.NotNull(GameManager.curMission.img_sky);
        Assert.NotNull(GameManager.curMission.img_ground);
        Assert.Same(GameManager.curMission.img_ground, ((RawImage)Find<MapControl>().Get("mapImage")).texture);
    }

    [Fact]
    public void ChoosingAScanMissionListsItByModeAndSendsTheChoiceToTheRoom()
    {
        Serve("getScanMissionList", ScanMissions);
        SignIn();
        Peer();
        int chosen = -1;
        // Subscribed to the static event for this test only and removed in finally, so other tests
        // don't see the handler.
        MissionSelection.MissionIndexChanged += Chosen;
        // Encodes mode and index as one number: mode 0, index 1 gives 1.
        void Chosen(int mode, int index) => chosen = mode * 10 + index;
        try
        {
            Assert.True(Engine.RunUntil(() => Missions("CIRCLE").Length == 2, 100));
            Assert.Equal(new[] { "Tower", "Mast" }, Missions("CIRCLE").Select(m => m.missionNameText.text));
            Assert.Equal("Bay", Missions("PANORAMA").Single().missionNameText.text);
            var select = Find<Button>("SelectButton");
            // Select is disabled until a mission is picked.
            Assert.False(select.interactable);

            Missions("CIRCLE")[1].GetComponent<Button>().Click();
            var sync = Heard("scanmissionsync");
            // The sync message carries the mode and list index, while the scanmission message
            // carries the mode name and mission id.
            Assert.Equal((0, 1), (sync.GetInt("scanMode"), sync.GetInt("mId")));
            select.Click();

            var request = Heard("scanmission");
            Assert.Equal(("CIRCLE", 6), (request.GetUtfString("scanMode"), request.GetInt("mId")));
            Assert.Equal("Mast", MissionSelection.missionData["mission_name"].str);
            Assert.Equal(1, chosen);
        }
        finally { MissionSelection.MissionIndexChanged -= Chosen; }
    }

    [Fact]
    public void TheChosenScanMissionsWaypointsArePlacedOnTheMap()
    {
        // The map spans 0.02° around 10°E, 50°N, so its top-left corner is 9.99°E, 50.01°N.
        MapAround10E50N();
        // Gives Tower two route points: 50°N, 10°E and 50.001°N, 10°E.
        Serve("getScanMissionList", ScanMissions.Replace("\"Tower\", ", "\"Tower\", \"sequence_points\": [{\"latitude\": \"50\", \"longitude\": \"10\"}, {\"latitude\": \"50.001\", \"longitude\": \"10\"}], "));
        SignIn();
        Peer();
        var waypoints = Ui<MapWaypoints>("Waypoints", Find<Canvas>().transform).Set("wayPointPrefab", Prefab("Dot", typeof(Image))).Set("LinePrefab", Prefab("Bar", typeof(Image)));
        Assert.True(Engine.RunUntil(() => Missions("CIRCLE").Length == 2, 100));

        Say("scanmission", Data(("scanMode", "CIRCLE"), ("mId", 5)));

        var dots = waypoints.GetComponentsInChildren<RectTransform>().Where(t => t.name.StartsWith("Dot")).Select(t => t.anchoredPosition).ToArray();
        // The first point is 0.01° east of the left edge, 0.01 × EastUnits ≈ 2340.4, and 0.01°
        // from the top, 3641.73. The second point is 364.173 higher.
        Assert.Equal(0.01 * EastUnits, dots[0].x, 1.0);
        Assert.Equal(3641.73, dots[0].y, 1.0);
        Assert.Equal(364.173, dots[1].y - dots[0].y, 1.0);
    }

    [Fact]
    public void AMissionChosenOnAnotherScreenIsSelectedHereByItsId()
    {
        Serve("getScanMissionList", ScanMissions);
        SignIn();
        Peer();
        Assert.True(Engine.RunUntil(() => Missions("CIRCLE").Length == 2, 100));

        Say("scanmission", Data(("scanMode", "PANORAMA"), ("mId", 8)));
        Assert.Equal("Bay", MissionSelection.missionData["mission_name"].str);
        // Mission 99 isn't in the CIRCLE list, and Tower, the first, ends up chosen.
        Say("scanmission", Data(("scanMode", "CIRCLE"), ("mId", 99)));
        Assert.Equal("Tower", MissionSelection.missionData["mission_name"].str);
    }

    /// <summary>With the configuration's markers, signs in with the backend's scan missions: the given CIRCLE and PANORAMA ones.</summary>
    void SignInWithMarkedMissions(string circle, string panorama = "")
    {
        var config = Path.Combine(data, "uiconf.json");
        // Adds markers to the cockpit list in the configuration, which makes chosen missions add
        // their markers.
        File.WriteAllText(config, File.ReadAllText(config).Replace("\"cockpit\": [", "\"cockpit\": [{\"key\": \"markers\"}, "));
        Serve("getScanMissionList", "{\"success\": 1, \"info\": {\"CIRCLE\": [" + circle + "], \"PANORAMA\": [" + panorama + "], \"WAYPOINT\": [], \"AREA\": []}}");
        SignIn();
        Peer();
        Assert.True(Engine.RunUntil(() => Missions("CIRCLE").Length > 0, 100));
    }

    static string Mission(int id, string name, string markers, string cameras = "") =>
        "{\"missionId\": \"" + id + "\", \"mission_name\": \"" + name + "\", \"markers\": [" + markers + "], \"cameraInfo\": [" + cameras + "]}";

    /// <summary>
    /// Every marker shares one spot, 0.006°N, 0.005°E, so only the names set them apart.
    /// </summary>
    static string Markers(params string[] names) =>
        string.Join(", ", names.Select(n => "{\"latitude\": \"0.006\", \"longitude\": \"0.005\", \"short_name\": \"" + n + "\"}"));

    /// <summary>Chooses a mission as the user does: its scan mode's tab, its item and the Select button.</summary>
    static void Choose(string mode, int index)
    {
        // The mode's tab is clicked as a pointer click, then the mission and Select are clicked.
        ExecuteEvents.Execute(Find<MissionSelection>().tabControlScanMode.transform.Find(mode).gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        Missions(mode)[index].GetComponent<Button>().Click();
        Find<Button>("SelectButton").Click();
    }

    /// <summary>The names of the markers the program added, as the room heard them.</summary>
    IEnumerable<string> MarkersAdded => heard.Where(h => h.name == "AddMarker").Select(h => h.data.GetUtfString("name"));

    /// <summary>Chooses the backend's one scan mission, "Tower", with the given markers and a ground camera "Gate" of the
    /// given horizontal field of view.</summary>
    void ChooseTowerWithGate(string markers, string hfov)
    {
        // The ground camera with the given horizontal view and a vertical view of 40.
        SignInWithMarkedMissions(Mission(5, "Tower", markers, "{\"camerea_name\": \"Gate\", \"publish_url\": \"rtsp://127.0.0.1:8554/gate\", \"hfov\": \"" + hfov + "\", \"vfov\": \"40\"}"));
        Choose("CIRCLE", 0);
    }

    [Fact]
    public void WithTheConfigsMarkersTheChosenScanMissionsMarkersAndGroundCamerasShow()
    {
        ChooseTowerWithGate(Markers("T1", "T2"), "60");
        // 0.6 s is enough for both markers of the mission.
        Engine.Seconds(0.6f);

        Assert.Equal(new[] { "T1", "T2" }, MarkersAdded);
        var selection = Find<MissionSelection>();
        Assert.True(selection.groundCameraTab.activeSelf);
        Assert.Equal("Gate", selection.groundCamerasParent.GetComponentInChildren<MissionItem>().missionNameText.text);
    }

    [Fact]
    public void AMissionChosenWhileTheLastOnesMarkersLoadShowsOnlyItsOwn()
    {
        SignInWithMarkedMissions(Mission(5, "Tower", Markers("T1", "T2", "T3")) + ", " + Mission(6, "Mast", Markers("M1")));
        // Mast is chosen right after Tower, so only Tower's first marker is added before the
        // switch.
        Choose("CIRCLE", 0);
        Choose("CIRCLE", 1);
        Engine.Seconds(1.6f);

        Assert.Equal(new[] { "T1", "M1" }, MarkersAdded);
    }

    [Fact]
    public void AMissionAtTheSameIndexInAnotherScanModeShowsItsOwnMarkers()
    {
        SignInWithMarkedMissions(Mission(5, "Tower", Markers("T1")), Mission(8, "Bay", Markers("B1")));
        Choose("CIRCLE", 0);
        Choose("PANORAMA", 0);
        // Index 0 in two modes picks different missions, and each adds its own marker.
        Engine.Seconds(0.1f);

        Assert.Equal(new[] { "T1", "B1" }, MarkersAdded);
    }

    [Fact]
    public void AGroundCameraWithoutAFieldOfViewKeepsTheDefaultOne()
    {
        ChooseTowerWithGate("", "");

        Find<MissionSelection>().groundCamerasParent.GetComponentInChildren<MissionItem>().GetComponent<Button>().Click();

        // An empty horizontal view keeps the default of 75, while the vertical view takes the
        // given 40.
        Assert.Equal((75f, 40f), (GameManager.groundCameraHFOV, GameManager.groundCameraVFOV));
    }

    /// <summary>
    /// Two groups. Approach has an automatic ALT of 120 and a manual TILT of −30. Orbit has an
    /// automatic RAD of 50.
    /// </summary>
    const string Steps = "{\"success\": 1, \"info\": [" +
        "{\"id\": 31, \"scan_step_name\": \"Approach\", \"scan_step_description\": \"Climb and face the tower\", \"scan_step_status\": 0, \"steps\": [" +
        "{\"id\": 301, \"sub_key\": \"ALT\", \"sub_value\": 120, \"sub_description\": \"Climb\", \"sub_isauto\": 1}," +
        "{\"id\": 302, \"sub_key\": \"TILT\", \"sub_value\": -30, \"sub_description\": \"Camera down\", \"sub_isauto\": 0}]}," +
        "{\"id\": 32, \"scan_step_name\": \"Orbit\", \"scan_step_description\": \"Circle it\", \"scan_step_status\": 0, \"steps\": [" +
        "{\"id\": 303, \"sub_key\": \"RAD\", \"sub_value\": 50, \"sub_description\": \"Radius\", \"sub_isauto\": 1}]}]}";

    /// <summary>The server's state of the auto-flight mission, as the room variable "missionsteps" holds it.</summary>
    void MissionSteps(int on, int group, int groupState, int stepPosition, int stepsShown, int stepId = -1)
    {
        // The state fields in order: on flag, group, group state, step state 0, step position,
        // mission flag equal to on, steps shown, and 0.
        var state = Data(("is", on), ("gp", group), ("gs", groupState), ("ss", 0), ("sp", stepPosition), ("mi", on), ("sd", stepsShown), ("gd", 0));
        // The step id is sent only when given.
        if (stepId != -1) state.PutInt("stepid", stepId);
        peer.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("missionsteps", state) }));
        Engine.Frames(2);
    }

    /// <summary>The auto-flight controls of the cockpit: fly and list buttons, the group list, the group dialog and the step panel.</summary>
    static AutoFlight AutoFlightPanel()
    {
        var canvas = Find<Canvas>().transform;
        var root = Ui<RectTransform>("AutoFlight", canvas).gameObject;
        // Inactive while the auto-flight parts are wired, so their start-up sees them all.
        root.SetActive(false);
        var buttons = root.AddComponent<AutoFlightButtons>();
        buttons.Set("startButtonObject", Ui<Button>("FlyButton", root.transform).gameObject).Set("listButtonObject", Ui<Button>("ListButton", root.transform).gameObject);
        ((GameObject)buttons.Get("startButtonObject")).AddComponent<Image>();
        Wire(buttons);
        var item = Prefab("GroupItem", typeof(StepGroupMenuItem)).GetComponent<StepGroupMenuItem>();
        item.Set("startButton", Ui<Button>("Start", item.transform));
        var groups = Ui<RectTransform>("Groups", root.transform).gameObject.AddComponent<ScanGroups>().Set("itemPrefab", item);
        // The group list starts empty; loaded groups are added to it.
        groups.groupItems = new System.Collections.Generic.List<StepGroupMenuItem>();
        groups.Set("closeButton", Ui<Button>("Close", groups.transform).gameObject);
        Wire(groups);
        var dialog = Wire(Ui<RectTransform>("GroupDialog", root.transform).gameObject.AddComponent<ScanGroupDialog>());
        var steps = Ui<RectTransform>("Steps", root.transform).gameObject.AddComponent<ScanSteps>();
        foreach (var f in new[] { "closeButton", "confirmButton", "nextButton", "prevButton", "upButton", "downButton" })
            steps.Set(f, Ui<Button>(f, steps.transform).gameObject);
        Wire(steps);
        // The auto-flight component is given the group list, the dialog and the step panel, then
        // wired.
        var flight = Wire(root.AddComponent<AutoFlight>().Set("scanGroups", groups).Set("scanGroupDialog", dialog).Set("steps", steps));
        root.SetActive(true);
        Engine.Frame();
        return flight;
    }

    /// <summary>Signs in, opens the auto-flight controls and has the room choose scan mission 5, whose groups load.</summary>
    ScanGroups ScanMissionWithGroups()
    {
        Serve("getScanMissionList", ScanMissions);
        Serve("getScanMissionGroupAndStepsInfo", Steps);
        SignIn();
        Peer();
        Assert.True(Engine.RunUntil(() => Missions("CIRCLE").Length == 2, 100));
        // An off state first, before the auto-flight controls start.
        MissionSteps(0, -1, 0, 0, 0);
        var groups = (ScanGroups)AutoFlightPanel().Get("scanGroups");
        Say("scanmission", Data(("scanMode", "CIRCLE"), ("mId", 5)));
        // Mission 5's steps load as two groups.
        Assert.True(Engine.RunUntil(() => groups.groupItems.Count == 2, 100));
        return groups;
    }

    static string Label(Component c, string field) => ((TMP_Text)c.Get(field)).text;

    [Fact]
    public void AScanMissionsGroupsAreListedAndStartingOneTellsTheRoom()
    {
        var groups = ScanMissionWithGroups();
        Assert.Equal(new[] { "Approach", "Orbit" }, groups.groupItems.Select(g => Label(g, "itemText")));
        // The second group's number reads 2.
        Assert.Equal("2", Label(groups.groupItems[1], "serialNoText"));

        ((Button)groups.groupItems[1].Get("startButton")).Click();

        Assert.Equal("STOP", Label(groups.groupItems[1], "buttonText"));
        Assert.False(groups.gameObject.activeSelf);
        var sent = Heard("mission_steps");
        // Starting group 1 sends group 1 with state 1, and the list closes.
        Assert.Equal((1, 1), (sent.GetInt("gp"), sent.GetInt("gs")));

        Find<AutoFlightButtons>().FlyClicked();
        // The fly button stops the flight with is 0.
        Assert.Equal(0, Heard("mission_steps").GetInt("is"));
    }

    [Fact]
    public void AFailedStepsReplyKeepsTheLoadedGroupsAndTheRoomsStepStateStillShows()
    {
        var groups = ScanMissionWithGroups();
        // A failed reply for mission 6 must keep mission 5's groups.
        Serve("getScanMissionGroupAndStepsInfo", "{\"success\": 0}");

        Say("scanmission", Data(("scanMode", "CIRCLE"), ("mId", 6)));
        Assert.True(Engine.RunUntil(() => backend.Requests.Any(r => r.Contains("scan_mission_id=6&")), 100));
        Engine.Frames(10);
        // The room's step state opens group 0's step 302, which still shows with the loaded
        // groups.
        MissionSteps(1, 0, 1, 1, 1, 302);

        Assert.Equal("STOP", Label(groups.groupItems[0], "buttonText"));
        var steps = Find<ScanSteps>();
        Assert.True(steps.gameObject.activeSelf);
        Assert.Equal(("Approach", "STEP 2/2"), (Label(steps, "headerText"), Label(steps, "scanCountText")));
    }

    [Fact]
    public void TheRoomsStepStateOpensTheStepPanelAndItsValueFollowsTheServer()
    {
        var groups = ScanMissionWithGroups();

        // Group 0, on, step position 1 of one shown step: TILT, the second of two steps.
        MissionSteps(1, 0, 1, 1, 1, 302);

        Assert.Equal("STOP", Label(groups.groupItems[0], "buttonText"));
        Assert.True(AutoFlightButtons.flyButtonToggle.IsOn);
        var steps = Find<ScanSteps>();
        Assert.True(steps.gameObject.activeSelf);
        Assert.Equal(("Approach", "STEP 2/2", "TILT", "-30 deg", "Camera down"),
            (Label(steps, "headerText"), Label(steps, "scanCountText"), Label(steps, "stepNameText"), Label(steps, "valueText"), Label(steps, "descriptionText")));
        // The previous step is ALT; as TILT is the last step, the Next button is hidden.
        Assert.Equal("ALT", Label(steps, "previousStepText"));
        Assert.False(((GameObject)steps.Get("nextButton")).activeSelf);
        // The fly buttons show the current step's name and value.
        Assert.Equal("TILT-30 deg", Label(Find<AutoFlightButtons>(), "currentStepText"));
        Engine.Frame();

        // A value from the server replaces the step's value.
        Say("mission_step_value", Data(("val", -45)));
        Assert.Equal("-45 deg", Label(steps, "valueText"));

        ((GameObject)steps.Get("confirmButton")).GetComponent<Button>().Click();
        var sent = Heard("mission_steps");
        // Confirm sends the step state 1 with the step's id, and the panel closes.
        Assert.Equal((1, 302), (sent.GetInt("ss"), sent.GetInt("stepid")));
        Assert.False(steps.gameObject.activeSelf);
    }
}
