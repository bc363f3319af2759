using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The scenes after sign-in: the briefing rooms ("mission2d", "mission", "BriefingRoomAR"), the cockpit, the control
/// room and the AR menu. Each scene is built under inactive roots and woken at the end, as Unity wakes a loaded scene.
/// </summary>
public static partial class Scenes
{
    static void RegisterLater()
    {
        SceneManager.Register("mission2d", Briefing);
        SceneManager.Register("mission", Briefing);
        SceneManager.Register("BriefingRoomAR", Briefing);
        SceneManager.Register("cockpit", Cockpit);
        SceneManager.Register("ControlRoom", ControlRoom);
        SceneManager.Register("MenuAR", MenuAR);
    }

    /// <summary>
    /// What every later scene holds: the camera rig with the main camera, the avatar manager with its avatar prefabs
    /// (the persistent managers call its Instance), the scene's map origin
    /// (MapLocationOptions, which the markers and the mission's AR objects place themselves by), and an event system with
    /// the gamepad's input (RalveLixInputManager).
    /// </summary>
    static GameObject[] SceneManagers()
    {
        var rig = Child("CameraRig", null, false);
        rig.AddComponent<CameraController>();
        Child("Main Camera", rig.transform).AddComponent<Camera>().tag = "MainCamera";

        var avatars = Child("AvatarManager", null, false);
        var avatarPrefab = AvatarPrefab();
        avatars.AddComponent<AvatarManager>().Set("avatarRoot", Child("AvatarRoot", avatars.transform))
            .Set("remoteCustomAvatarPrefab", avatarPrefab).Set("remoteCustomAvatarPrefab2", avatarPrefab)
            .Set("remoteCustomAvatarPrefab3", avatarPrefab);

        var origin = Child("MapLocationOptions", null, false);
        origin.AddComponent<MapLocationOptions>();
        var events = Child("EventSystem", null, false);
        events.AddComponent<UnityEngine.EventSystems.EventSystem>();
        events.AddComponent<RalveLixInputManager>();
        return new[] { rig, avatars, origin, events };
    }

    /// <summary>A crew member's avatar: head, hands, model and the two pointer lines.</summary>
    static CustomAvatar AvatarPrefab()
    {
        var avatar = Engine.NewPrefab("CustomAvatar", typeof(CustomAvatar)).GetComponent<CustomAvatar>();
        avatar.Set("leftLine", Engine.NewPrefab("LeftLine", avatar.transform, typeof(LineRenderer)))
            .Set("rightLine", Engine.NewPrefab("RightLine", avatar.transform, typeof(LineRenderer)));
        return avatar.Wire();
    }

    /// <summary>Wakes the scene's roots, as Unity does once every object of a loaded scene exists.</summary>
    static void Wake(params GameObject[] roots)
    {
        foreach (var r in roots) r.SetActive(true);
    }

    // ---------------------------------------------------------------------------------------------------------
    // Briefing rooms

    /// <summary>
    /// A briefing room: the mission briefing (MissionMenu: mission, pilots, mode header, crew-ready and exit), the
    /// mission map (MapControl) that the briefing shows, the scan-mission picker (MissionSelection with its four
    /// scan-mode tabs) and the AR marker map. "mission2d" is the 2D room, "mission" the 3D one, "BriefingRoomAR"
    /// the AR one; the three hold the same components.
    /// </summary>
    static void Briefing()
    {
        var managers = SceneManagers();
        var canvas = Child("Canvas", null, false);
        canvas.AddComponent<Canvas>();
        var c = canvas.transform;

        // The mission map, shown when the briefing configuration lists "map".
        var map = Ui<RectTransform>("Map", c).gameObject;
        var mapControl = map.AddComponent<MapControl>()
            .Set("mapImage", Ui<RawImage>("MapImage", map.transform))
            .Set("droneArrow", Ui<Image>("DroneArrow", map.transform).rectTransform)
            .Set("objectsParent", Ui<RectTransform>("Objects", map.transform))
            .Set("takeoffIcon", UiPrefab<Image>("TakeoffIcon").gameObject)
            .Set("mapDotPrefab", UiPrefab<Image>("MapDot").gameObject)
            .Set("portalIconPrefab", UiPrefab<Image>("PortalIcon").gameObject)
            .Set("defenseIconPrefab", UiPrefab<Image>("DefenseIcon").gameObject)
            .Set("diskIconPrefab", UiPrefab<Image>("DiskIcon").gameObject)
            .Set("ringIconPrefab", UiPrefab<Image>("RingIcon").gameObject)
            .Set("tourismButtonPrefab", UiPrefab<MapTourishItem>("TourismButton").gameObject)
            .Set("icons", new Texture[] { new Texture2D(2, 2) });
        mapControl.Wire();

        var briefing = Ui<RectTransform>("MissionMenu", c).gameObject.AddComponent<MissionMenu>();
        var ready = Button("ReadyButton", briefing.transform, briefing, nameof(MissionMenu.OnReadyClick)).gameObject;
        Button("ExitButton", briefing.transform, briefing, nameof(MissionMenu.OnExitClicked));
        briefing.Set("avatarSprites", Sprites(3)).Set("map", map).Set("readyButton", ready)
            .Set("root", briefing.transform).Set("placeListObject", PlaceListPrefab())
            .Set("LeftPilotImage", Ui<Image>("LeftPilotImage", briefing.transform))
            .Set("rightPilotImage", Ui<Image>("RightPilotImage", briefing.transform))
            .Wire();

        // Scan missions: a tab per scan mode, a list under each, and the ground cameras of the chosen mission.
        var picker = Ui<RectTransform>("MissionSelection", c).gameObject;
        var tabs = Ui<TabControl>("ScanModeTabs", picker.transform);
        var lists = new Transform[4];
        string[] modes = { "CIRCLE", "PANORAMA", "WAYPOINT", "AREA" };
        for (int i = 0; i < modes.Length; i++)
        {
            var page = Ui<RectTransform>(modes[i] + "List", picker.transform);
            page.gameObject.SetActive(i == 0);
            Ui<Image>(modes[i], tabs.transform).gameObject.AddComponent<Tab>().Set("pageObject", page.gameObject);
            lists[i] = page;
        }
        var selection = picker.AddComponent<MissionSelection>()
            .Set("tabControlScanMode", tabs)
            .Set("missionItemPrefab", MissionItemPrefab()).Set("missionItemNonePrefab", MissionItemPrefab())
            .Set("circleParent", lists[0]).Set("panoParent", lists[1]).Set("waypointParent", lists[2]).Set("areaParent", lists[3])
            .Set("groundCameraTab", Ui<RectTransform>("GroundCameraTab", picker.transform).gameObject);
        Button("SelectButton", picker.transform, selection, nameof(MissionSelection.SelectMission));
        selection.Set("selectButton", picker.transform.Find("SelectButton").GetComponent<Button>()).Wire();

        // The AR markers on the map: one item per marker, placed around the map centre.
        var markerMap = Ui<RectTransform>("ARMarkerMap", c).gameObject.AddComponent<ARMarkerMap>()
            .Set("ARMakerMapItemLPrefab", MarkerMapItemPrefab())
            .Set("objectsParent", Ui<RectTransform>("Markers", c.Find("ARMarkerMap")))
            .Set("referencePoint", Ui<Image>("ReferencePoint", c.Find("ARMarkerMap")).rectTransform);
        markerMap.Wire();

        Wake(managers);
        Wake(canvas);
    }

    static GameObject MissionItemPrefab()
    {
        var item = UiPrefab<MissionItem>("MissionItem");
        item.gameObject.AddComponent<Image>();
        item.gameObject.AddComponent<Button>();
        item.Set("buttonImage", item.GetComponent<Image>());
        return item.Wire().gameObject;
    }

    /// <summary>The tour's place list, with its row prefab: a button with the place's number and name.</summary>
    static GameObject PlaceListPrefab()
    {
        var row = Engine.NewPrefab("PlaceRow", typeof(RectTransform), typeof(Image), typeof(Button), typeof(PlaceListItem));
        row.GetComponent<PlaceListItem>().Wire();
        return UiPrefab<PlaceList>("PlaceList").Set("placeListItemPrefab", row).gameObject;
    }

    static GameObject MarkerMapItemPrefab()
    {
        var item = UiPrefab<Image>("ARMarkerMapItem");
        item.gameObject.AddComponent<Button>();
        item.gameObject.AddComponent<ARMarkerMapItem>().Wire();
        return item.gameObject;
    }

    // ---------------------------------------------------------------------------------------------------------
    // Cockpit

    /// <summary>
    /// The cockpit HUD: flight instruments (DroneUIManager with its ladders and radar, altitude, battery and signal,
    /// mission clock), alert icons, written and spoken warnings with their banner, the pilot's cockpit UI (power-ups,
    /// weapons, presets, race results; in a race, the race's shields, RacingController; the video screen with the seats' crosshairs
    /// and the gamepad cursor), the presets' settings (PresetSettings), the confirmation popups (PopupWindowManager), the race's weapon panel (WeaponSelection), the
    /// audience's power-ups (EffectManager), the on-screen flight disk (InputCommands) and, for the first-person cockpit,
    /// the 3D drone model (DroneModelManager).
    /// </summary>
    static void Cockpit()
    {
        var managers = SceneManagers();
        var canvas = Child("Canvas", null, false);
        canvas.AddComponent<Canvas>();
        var c = canvas.transform;

        var warnings = Ui<RectTransform>("WarningMessages", c).gameObject.AddComponent<WarningMessages>();
        Ui<Image>("MessageDisplay", c).gameObject.AddComponent<MessageDisplay>().Wire();

        // The instruments: attitude, radar, altitude and speed ladders, battery and signal.
        var hud = Ui<RectTransform>("DroneUI", c).gameObject.AddComponent<DroneUIManager>();
        foreach (var f in new[] { "altitudeLader", "speedLader", "altitudeLader2", "speedLader2" })
            hud.Set(f, Ladder(f, hud.transform));
        foreach (var f in new[] { "radarDiplay", "radarDiplay2" })
        {
            var radar = Ui<RadarDisplay>(f, hud.transform);
            radar.rightValues = Enumerable.Range(0, 4).Select(i => (TMP_Text)Ui<TextMeshProUGUI>("Right" + i, radar.transform)).ToArray();
            radar.leftValues = Enumerable.Range(0, 4).Select(i => (TMP_Text)Ui<TextMeshProUGUI>("Left" + i, radar.transform)).ToArray();
            hud.Set(f, radar);
        }
        var battery = Ui<RectTransform>("Battery", hud.transform).gameObject.AddComponent<Battery>();
        battery.fill = Enumerable.Range(0, 5).Select(i => Ui<Image>("Fill" + i, battery.transform).gameObject).ToArray();
        var wifi = Ui<SpriteRenderer>("Wifi", hud.transform).gameObject.AddComponent<WifiDisplay>();
        wifi.wifiSprites = Sprites(3);
        hud.Set("battery", battery.Wire()).Set("wifiDisplay", wifi.Wire()).Wire();

        Ui<RectTransform>("AltitudeDisplay", c).gameObject.AddComponent<AltitudeDisplay>().Wire();
        Ui<RectTransform>("BatteryWifi", c).gameObject.AddComponent<BatteryWifi>().Set("wifiSprites", Sprites(5)).Wire();
        Ui<Text>("TimeDisplay", c).gameObject.AddComponent<TimeDisplay>().Wire();
        Ui<RectTransform>("AlertIcons", c).gameObject.AddComponent<AlertIcons>().Wire();

        var pilot = Ui<RectTransform>("PilotCockpitUI", c).gameObject.AddComponent<PilotCockpitUI>();
        foreach (var f in new[] { "sheildFrontCollect", "sheildBackCollect", "sheildLeftCollect", "sheildRightCollect", "scanCollect",
                                  "powerCollect", "healthCollect", "ammoCollect", "powerCollect360", "healthCollect360", "ammoCollect360" })
        {
            var p = Ui<Image>(f, pilot.transform);
            Ui<Text>("Progress", p.transform);
            pilot.Set(f, p.gameObject.AddComponent<PowerUpCollect>().Wire());
        }
        var results = Ui<RectTransform>("RaceEndResults", pilot.transform).gameObject.AddComponent<RaceEndResults>().Wire();
        // The three preset buttons (keys 1, 2 and 3 too), the chosen one lit with the selected sprite.
        for (int i = 1; i <= 3; i++)
            pilot.Set("p" + i + "Rect", ImageButton("Preset" + i, pilot.transform, pilot, "OnPreset" + i + "Clicked").rectTransform);
        var presetSprites = Sprites(2);
        pilot.Set("presetNormal", presetSprites[0]).Set("presetSelected", presetSprites[1]);
        pilot.Set("warnigMessages", warnings).Set("raceEndResults", results).Wire();
        // The panel's video screen, over which the seats' 2D crosshairs show (CockpitController) and the right stick
        // moves the gamepad cursor once Select turns the sticks to it (GamePadCursor).
        pilot.gameObject.AddComponent<CockpitController>().videoScreen = pilot.videoScreen;
        pilot.videoScreen.gameObject.AddComponent<GamePadCursor>().Set("cursor", Ui<Image>("GamePadCursor", pilot.videoScreen).rectTransform);
        // The same bars and side glows, which a finished power-up fills and flashes (GameManager, found by EffectManager).
        var glows = pilot.gameObject.AddComponent<GameManager>();
        foreach (var f in new[] { "powerCollect", "healthCollect", "ammoCollect", "recGlowLeft", "recGlowRight",
                                  "powerCollect360", "healthCollect360", "ammoCollect360", "recGlowLeft360", "recGlowRight360" })
            glows.Set(f, pilot.Get(f));
        // The race's shields (RacingController), shown on the panel's four shield bars: in the race's cockpit only (game mode
        // "0", in which the mission's race is loaded).
        if (GameStateManager.gameMode == "0")
        {
            var race = pilot.gameObject.AddComponent<RacingController>();
            foreach (var f in new[] { "sheildFrontCollect", "sheildBackCollect", "sheildLeftCollect", "sheildRightCollect" })
                race.Set(f, pilot.Get(f));
        }

        // The confirmation popups (PopupWindowManager): a window with its message, Yes and Cancel, made from the 2D or the
        // 3D prefab by the panel's kind.
        Ui<RectTransform>("Popups", c).gameObject.AddComponent<PopupWindowManager>()
            .Set("popup2d", UiPrefab<PopupWindow>("Popup2d")).Set("popup3d", UiPrefab<PopupWindow>("Popup3d"));

        // The pilot presets' settings (PresetSettings), opened by the configured panel's settings button: the presets panel (off
        // until then) with its tab, the four speeds and their defaults, the three presets, Save, Reset and Close, and the
        // warning that closing drops unsaved changes.
        var presets = Ui<RectTransform>("PresetSettings", c).gameObject.AddComponent<PresetSettings>();
        var panel = Child("Presets", presets.transform, false);
        var tabs = Ui<TabControl>("Tabs", panel.transform);
        var page = Ui<RectTransform>("PresetsPage", panel.transform);
        Ui<Image>("PresetsTab", tabs.transform).gameObject.AddComponent<Tab>().Set("pageObject", page.gameObject);
        // Beside each value its held "+" and "-": pointer-down starts the step that PresetSettings.Update repeats every
        // 0.2 s, pointer-up stops it.
        foreach (var (f, speed) in new[] { ("rotationSpeedText", "RotationSpeed"), ("leftRightSpeedText", "LeftRightSpeed"),
                                           ("upDownSpeedText", "UpDownSpeed"), ("forwardBackSpeedText", "ForwardBackSpeed") })
        {
            presets.Set(f, Ui<Text>(f, page)).Set(f + "Default", Ui<Text>(f + "Default", page));
            HeldButton(speed + "Plus", page, presets, speed + "IncresePressed", speed + "IncreseRelease");
            HeldButton(speed + "Minus", page, presets, speed + "DecreasePressed", speed + (speed == "ForwardBackSpeed" ? "DecreaseRlease" : "DecreaseRelease"));
        }
        for (int i = 1; i <= 3; i++)
            presets.Set("p" + i + "Image", ImageButton("P" + i, page, presets, "P" + i + "Clicked"));
        var warning = Child("CloseWarning", presets.transform, false);
        Button("Cancel", warning.transform, presets, nameof(PresetSettings.ClosePopupCancel));
        Button("CloseAnyway", warning.transform, presets, nameof(PresetSettings.ClosePopupCloseAnyWay));
        presets.Set("presetsObject", panel).Set("tabControl", tabs).Set("presetNormal", presetSprites[0]).Set("presetHighlight", presetSprites[1])
            .Set("saveButton", Button("Save", panel.transform, presets, nameof(PresetSettings.SaveSelectPresets)))
            .Set("resetButton", Button("Reset", panel.transform, presets, nameof(PresetSettings.ResetSelectPreset)))
            .Set("closeButton", Button("Close", panel.transform, presets, nameof(PresetSettings.ClosePresetPopup)))
            .Set("closeWarningPopup", warning).Set("savePopup", Child("SavePopup", presets.transform, false)).Wire();

        // The race's weapon panel (WeaponSelection): the laser, missile and flare toggles, the two salvo sliders and counters,
        // and the two seats' dots.
        Ui<RectTransform>("Weapons", c).gameObject.AddComponent<WeaponSelection>().Wire();

        // The audience's power-ups (EffectManager): an icon flies along a curve to its bar, with a card of the viewer.
        var effects = Ui<RectTransform>("Effects", c).gameObject.AddComponent<EffectManager>();
        var curve = Child("Curve", effects.transform).AddComponent<BansheeGz.BGSpline.Curve.BGCurve>();
        curve.AddPoint(new BansheeGz.BGSpline.Curve.BGCurvePoint(curve, Vector3.zero));
        curve.AddPoint(new BansheeGz.BGSpline.Curve.BGCurvePoint(curve, new Vector3(300, 0, 0)));
        var math = curve.gameObject.AddComponent<BansheeGz.BGSpline.Components.BGCcMath>();
        foreach (var (f, type) in new[] { ("iconSheildFront", HudIndicator.SheildFront), ("iconSheildBack", HudIndicator.SheildBack),
                                          ("iconSheildLeft", HudIndicator.SheildLeft), ("iconSheildRight", HudIndicator.SheildRight),
                                          ("iconScan", HudIndicator.Scan), ("iconAmmo", HudIndicator.Ammo), ("iconPower", HudIndicator.Power),
                                          ("iconHealth", HudIndicator.Health), ("iconSmile", HudIndicator.Scocial),
                                          ("iconLike", HudIndicator.Scocial), ("iconHand", HudIndicator.Scocial) })
            effects.Set(f, Prefab<PowerUp>(f).Set("powerUpType", type).gameObject);
        effects.Set("twitchItemPrefab", Prefab<TwitchItem>("ViewerCard").gameObject).Set("math", math).Set("scocialMath", math)
            .Set("iconSprites", Sprites(7)).Wire();

        // Flying: the on-screen disk and keys (InputCommands), take-off and landing (InputCotrol).
        var disk = Ui<RectTransform>("InputCommands", c).gameObject.AddComponent<InputCommands>();
        var joystick = Ui<VRDraggable>("Joystick", disk.transform).Set("parentRectTrans", disk.transform);
        disk.Set("joystick", joystick.transform).Set("thumbPos", Ui<Image>("Thumb", Ui<RectTransform>("ThumbArea", disk.transform)).rectTransform).Wire();
        var control = Ui<RectTransform>("InputCotrol", c).gameObject;
        control.AddComponent<InputCotrol>().Wire();
        control.AddComponent<OVRInputDrone>().Wire();

        // The 3D cockpit's drone model (on in the first-person cockpit only; its seats come with the cockpit data): the
        // two video screens, the comment panels and the end message (hidden until the code shows them).
        var models = Child("DroneModels", null, false).AddComponent<DroneModelManager>();
        models.screenTrans = Child("Screen", models.transform).AddComponent<MeshRenderer>().transform;
        models.screen2Trans = Child("Screen2", models.transform).AddComponent<MeshRenderer>().transform;
        foreach (var f in new[] { "endMessageObject", "liveCommnentsLeft", "liveCommnentsRight" })
            models.Set(f, Child(f, models.transform, false));
        models.Wire();

        // The gamepad's haptics, which the sound manager's button sounds also pulse.
        var haptics = Child("HapticsManager", null, false);
        haptics.AddComponent<HapticsManager>();

        Wake(managers);
        Wake(haptics, canvas, models.gameObject);
    }

    /// <summary>A HUD ladder with its value text and the items that scroll past it.</summary>
    static Lader Ladder(string name, Transform parent)
    {
        var ladder = Ui<Lader>(name, parent);
        for (int i = 0; i < 5; i++) Ui<TextMeshPro>("Item" + i, ladder.transform).gameObject.AddComponent<LaderItem>();
        return ladder.Wire();
    }

    // ---------------------------------------------------------------------------------------------------------
    // Control room

    /// <summary>
    /// The control room of a sector: the Mapbox map with the drone and camera markers and mission lines
    /// (MapMarkersMapbox), the list of cameras and drones (ControlRoomManager), the left window with the selected
    /// drone's or camera's data and video (SectorRoomLeftWindow), and the 3D view of the selected drone (ARSystem, with the drone model ARDrone
    /// and the flight plan's numbered markers).
    /// </summary>
    static void ControlRoom()
    {
        var managers = SceneManagers();

        var world = Child("Map", null, false);
        var map = world.AddComponent<Mapbox.Unity.Map.AbstractMap>();
        var markers = Child("Markers", world.transform).AddComponent<MapMarkersMapbox>()
            .Set("map", map)
            .Set("droneMarkerPrefab", MarkerPrefab<DroneMarker>("DroneMarker"))
            .Set("cameraMarkerPrefab", MarkerPrefab<CameraMarker>("CameraMarker"))
            .Set("mapLinePrefab", Engine.NewPrefab("MapLine", typeof(LineRenderer)));

        // The flight plan's markers: one ARMarker3DItem with its text per marker.
        var marker3D = Prefab<ARMarker3DItem>("ARMarker3D");
        marker3D.descriptionText = new TMP_Text[] { Engine.NewPrefab("Label", marker3D.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>() };
        var plan = Engine.NewPrefab("ARObjects3DList", typeof(ARObjects3DList)).GetComponent<ARObjects3DList>().Set("arMakerPrefab", marker3D.gameObject);
        var ar = Child("ARSystem", world.transform).AddComponent<ARSystem>()
            .Set("ARObjects3DListPrefab", plan.gameObject)
            .Set("droneMaker3Dprefab", Prefab<DroneMarker3D>("DroneMarker3D").gameObject)
            .Set("markersParentTrans", Child("Markers3D", world.transform).transform);
        ar.droneCameraTranform = Child("DroneCamera", ar.transform).transform;
        Child("ARDrone", ar.transform).AddComponent<ARDrone>();

        var canvas = Child("Canvas", null, false);
        canvas.AddComponent<Canvas>();
        var c = canvas.transform;
        Ui<RectTransform>("ControlRoomManager", c).gameObject.AddComponent<ControlRoomManager>()
            .Set("_mapManager", map).Set("markerManager", markers)
            .Set("controlListRoot", Ui<RectTransform>("ControlList", c.Find("ControlRoomManager")))
            .Set("listItemPrefab", ListItemPrefab())
            .Wire();

        var left = Ui<RectTransform>("SectorRoomLeftWindow", c).gameObject.AddComponent<SectorRoomLeftWindow>()
            .Set("videoPlayerPrefab", Engine.NewPrefab("VideoPlayer", typeof(MediaPlayerCtrl)))
            .Set("cameraTypeSprite", Sprites(2));
        // The texts of the drone panel sit in rows that hide as a whole for a gimbal.
        foreach (var f in new[] { "speedText", "signalText", "altitudeText", "observerCodeText" })
            left.Set(f, Ui<TextMeshProUGUI>(f, Ui<RectTransform>(f + "Row", left.transform)));
        left.Wire();

        Wake(managers);
        Wake(world, canvas);
    }

    static GameObject ListItemPrefab()
    {
        var item = UiPrefab<ControlListItem>("ControlListItem");
        item.Set("bg", new[] { item.gameObject.AddComponent<Image>() });
        item.gameObject.AddComponent<Button>();
        return item.Wire().gameObject;
    }

    static GameObject MarkerPrefab<T>(string name) where T : MapMarker => Prefab<T>(name).gameObject;

    // ---------------------------------------------------------------------------------------------------------
    // AR menu

    /// <summary>
    /// The AR menu: the sign-in of the PC menu (main menu, code entry, and the persistent managers that sign in,
    /// change scenes and take the pilot on into the cockpit).
    /// </summary>
    static void MenuAR()
    {
        MenuPC();
    }

    /// <summary>
    /// What the persistent managers use later in the session and keep across scenes: the explosion sound sources
    /// (SoundManager plays and stops them), and what GameStateManager and its CockpitLoader use when they go into
    /// the cockpit.
    /// </summary>
    static void PersistentPieces(SoundManager sounds, GameStateManager states)
    {
        sounds.efxExplosionSource = Enumerable.Range(0, 3).Select(i => Child("Explosion" + i, sounds.transform).AddComponent<AudioSource>()).ToArray();
        CockpitPieces(states);
    }

    /// <summary>
    /// What GameStateManager and its CockpitLoader use when they go into the cockpit, kept with them across scenes:
    /// the AR objects of the mission (ClientARObjectManager: the tour's places, the race's objects and shots), the racers'
    /// labels (DroneManager), the camera that renders the cockpit over the video (its field of view following the zoom,
    /// CameraProjection), and the prefabs of the live video player, the flat and 360 cockpit screens (the flat ones with
    /// their configured panel), the ground-camera player and the simulator.
    /// </summary>
    static void CockpitPieces(GameStateManager states)
    {
        var keep = states.transform;
        var objects = Child("ClientARObjectManager", keep, false).AddComponent<ClientARObjectManager>();
        objects.arParent = Child("ARParent", objects.transform).transform;
        objects.Set("tourismObjectPrefab", TourismObjectPrefab());
        // The race's objects: rings (type 1, counted) and disks to fly through, defences (glowing in a colour per tenth of
        // health), portals and bunkers, the defences' energy balls (on any layer they hit) and the shots fired at them, with their sounds.
        var ring = Engine.NewPrefab("Ring", typeof(Collectable));
        ring.GetComponent<Collectable>().type = 1;
        var ball = Engine.NewPrefab("EnergyBall", typeof(Weapon), typeof(OnCollisionEnergyBall));
        ball.GetComponent<OnCollisionEnergyBall>().CollisionLayers = ~0;
        objects.Set("ringPrefab", ring).Set("diskPrefab", Engine.NewPrefab("Disk", typeof(Collectable)))
            .Set("defensePrefab", DefencePrefab()).Set("skyDefensePrefab", DefencePrefab())
            .Set("portalPrefab", Engine.NewPrefab("Portal")).Set("bunkerPrefab", Engine.NewPrefab("Bunker")).Set("energyBallPrefab", ball)
            .Set("missilePrefab", ShotPrefab("Missile")).Set("laserPrefab", ShotPrefab("Laser")).Set("flarePrefab", ShotPrefab("Flare"));
        objects.colors = Enumerable.Range(0, 10).Select(i => new Color(1 - i / 10f, i / 10f, 0)).ToArray();
        objects.missileClip = new AudioClip(); objects.laserClip = new AudioClip(); objects.flareClip = new AudioClip();
        states.arObjectManager = objects.Fill();
        objects.gameObject.SetActive(true);

        // The racers' labels, which the race cockpit ranks.
        var drones = Child("DroneManager", keep, false).AddComponent<DroneManager>();
        drones.dronePrefab = Prefab<VirtualDroneControl>("RacerLabel").gameObject;
        drones.droneLocalPrefab = Prefab<VirtualDroneControl>("LocalLabel").gameObject;
        states.droneManager = drones.Fill();
        drones.gameObject.SetActive(true);

        var loader = states.cockpitLoader;
        loader.virtualCamera = Child("VirtualCamera", loader.transform);
        loader.virtualCamera.AddComponent<Camera>().gameObject.AddComponent<CameraProjection>();
        states.virtualCamera = loader.virtualCamera;
        loader.virtualCameraRight = Child("VirtualCameraRight", loader.transform);
        loader.virtualCameraRight.AddComponent<Camera>();
        loader.webRTCPlayerPrefab = VideoPlayerPrefab<WebRTCPlayer>("WebRTCPlayer");
        loader.webRTCPlayerStereoPrefab = VideoPlayerPrefab<WebRTCPlayer>("WebRTCPlayerStereo");
        loader.videoObject = VideoPlayerPrefab<MediaPlayerCtrl>("GroundCameraPlayer");
        loader.simulatorPrefab = Prefab<SimulationManager>("Simulator").gameObject;
        // What the loader makes before it loads the cockpit scene outlives that load (DontDestroyOnLoad on the prefab);
        // the simulator is made under the persistent managers.
        var flat = Engine.NewPrefab("ScreenFlat2d", typeof(DontDestroyOnLoad));
        PanelLoader(flat.transform);
        var crew = Engine.NewPrefab("Cockpit2dCrew", typeof(DontDestroyOnLoad));
        PanelLoader(crew.transform);
        loader.Set("screenFlat2dPrefab", flat).Set("cockpit2dCrewPrefab", crew)
            .Set("screen360Prefab", Engine.NewPrefab("Screen360", typeof(GunnerData), typeof(DontDestroyOnLoad)).GetComponent<GunnerData>().Wire().gameObject);
    }

    /// <summary>
    /// The flat cockpit's panel that the configuration fills (CockpitObjectLoader): a button for each menu item it names,
    /// the compass, speed, altitude, reference-point, scan and photo pieces that its left and right lists name, and the
    /// fixed buttons, off until its button list names them: settings, take-off and landing, the camera's tilt (up, down,
    /// reset and the elevation) and zoom (slider, in, out, reset and the percentage); the others are empty.
    /// </summary>
    static void PanelLoader(Transform cockpit)
    {
        var button = Engine.NewPrefab("MenuButton", typeof(RectTransform), typeof(Image), typeof(Button), typeof(JsonUI.ButtonItem)).GetComponent<JsonUI.ButtonItem>();
        button.GetComponent<Button>().onClick.AddPersistentListener(button, nameof(JsonUI.ButtonItem.OnClicked));
        var reference = Engine.NewPrefab("ReferencePoint", typeof(RectTransform), typeof(Image), typeof(Button), typeof(ReferencePointSet));
        Engine.NewPrefab("RadiusfText", reference.transform, typeof(RectTransform), typeof(TextMeshProUGUI));
        var scan = Engine.NewPrefab("Scan", typeof(RectTransform), typeof(Image), typeof(Button), typeof(ToggleButtonColor), typeof(ScanButton));
        scan.GetComponent<ToggleButtonColor>().Wire();
        var photo = Engine.NewPrefab("Photo", typeof(RectTransform), typeof(PhotoButton));
        foreach (var b in new[] { "TakePhoto", "TakePhotoMulti" }) Engine.NewPrefab(b, photo.transform, typeof(RectTransform), typeof(Image), typeof(Button));
        Engine.NewPrefab("MediaCountText", photo.transform, typeof(RectTransform), typeof(TextMeshProUGUI));
        var loader = Engine.NewPrefab("CockpitObjectLoader", cockpit, typeof(CockpitObjectLoader)).GetComponent<CockpitObjectLoader>();
        GameObject Off(string name, params System.Type[] components)
        {
            var b = Engine.NewPrefab(name, loader.transform, components);
            b.SetActive(false);
            return b;
        }
        T Looks<T>(T c, params string[] sprites) where T : Component
        {
            foreach (var f in sprites) c.Set(f, Sprites(1)[0]);
            return c;
        }
        foreach (var f in new[] { "fpvcockpitButton", "changecontrolButton", "mobilecameraButton", "mobilecamerafovsettingButton" })
            loader.Set(f, Off(f));
        loader.Set("settingsButton", Off("Settings", typeof(Button), typeof(SettingsButton)));
        var takeoff = Off("TakeoffLanding", typeof(Image), typeof(Button), typeof(TakeoffLanding)).GetComponent<TakeoffLanding>();
        takeoff.GetComponent<Button>().onClick.AddPersistentListener(takeoff, nameof(TakeoffLanding.OnClicked));
        loader.Set("takeofflandButton", Looks(takeoff, "takeoffSprite", "homeSprite", "landSprite", "cancelLandSprite").Set("landClip", new AudioClip())
            .Set("takeoffClip", new AudioClip()).Set("normalColor", Color.white).Set("highLightColor", Color.cyan).Set("disableColor", Color.gray).gameObject);
        var tilt = Off("CameraTilt", typeof(RectTransform), typeof(CameraTiltControl)).GetComponent<CameraTiltControl>();
        foreach (var f in new[] { "tiltUp", "tiltDown", "tiltReset" }) tilt.Set(f, Engine.NewPrefab(f, tilt.transform, typeof(Image), typeof(Button)));
        loader.Set("cameratiltButton", Looks(tilt, "tiltUpSprite", "tiltUpGamepadSprite", "tiltDownSprite", "tiltDownGamepadSprite",
            "tiltResetSprite", "tiltResetGamepadSprite").Wire().gameObject);
        var zoom = Off("CameraZoom", typeof(RectTransform), typeof(ZoomControl)).GetComponent<ZoomControl>();
        var slider = Engine.NewPrefab("ZoomSlider", zoom.transform, typeof(Slider)).GetComponent<Slider>();
        slider.maxValue = 100;
        slider.onValueChanged.AddPersistentListener(zoom, nameof(ZoomControl.OnSliderValueChange));
        zoom.zoomParent = Engine.NewPrefab("ZoomButtons", zoom.transform, typeof(RectTransform));
        foreach (var f in new[] { "zoomInObject", "zoomOutObject", "resetObject" }) zoom.Set(f, Engine.NewPrefab(f, zoom.zoomParent.transform, typeof(Image), typeof(Button)));
        loader.Set("camerazoomButton", Looks(zoom.Set("zoomSlider", slider), "ZoomInSprite", "ZoomInGamepadSprite", "ZoomOutSprite", "ZoomOutGamepadSprite",
            "ZoomResetSprite", "ZoomResetGamepadSprite").Wire().gameObject);
        loader.Set("buttonPrefab", button.Set("buttonImage", button.GetComponent<Image>()).Wire())
            .Set("compassPrefab", UiPrefab<CompassDisplay>("Compass").gameObject).Set("speedPrefab", UiPrefab<SpeedDisplay>("Speed").gameObject)
            .Set("altitudePrefab", UiPrefab<AltitudeDisplay>("Altitude").gameObject).Set("referencePointPrefab", reference)
            .Set("scanButtonPrefab", scan).Set("photoButtonPrefab", photo).Wire();
    }

    /// <summary>A tour place in AR: its title, its picture and the body that glows when the place is picked.</summary>
    static GameObject TourismObjectPrefab()
    {
        var place = Engine.NewPrefab("TourismObject", typeof(TourismARItem)).GetComponent<TourismARItem>();
        place.descriptionText = new TMP_Text[] { Engine.NewPrefab("Title", place.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>() };
        place.imageRenderer = Engine.NewPrefab("Picture", place.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        place.objectRender = Engine.NewPrefab("Body", place.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        place.emisiveColor = Color.white;
        return place.gameObject;
    }

    /// <summary>A defence: a silo that fires energy balls from its muzzle, its body glowing by its health.</summary>
    static GameObject DefencePrefab()
    {
        var defence = Engine.NewPrefab("Defence", typeof(ARObject), typeof(ARObjectSilo));
        defence.GetComponent<ARObject>().targetObject = Engine.NewPrefab("Body", defence.transform, typeof(MeshRenderer));
        defence.GetComponent<ARObjectSilo>().Set("startPosition", Engine.NewPrefab("Muzzle", defence.transform).transform);
        return defence;
    }

    /// <summary>A missile, laser or flare: it flies (MissileController) with its body's mass and drag, for a lifetime.</summary>
    static GameObject ShotPrefab(string name) =>
        Engine.NewPrefab(name, typeof(Rigidbody), typeof(MissileBehaviours.Controller.MissileController), typeof(MissileBehaviours.Misc.DestroyAfterTime));

    /// <summary>A video player prefab: the player, its screens and the camera that shows them, kept across scene loads.</summary>
    static GameObject VideoPlayerPrefab<T>(string name) where T : Component
    {
        var player = Engine.NewPrefab(name, typeof(T), typeof(LiveVideoScreens), typeof(DontDestroyOnLoad));
        var camera = Engine.NewPrefab("Camera", player.transform, typeof(Camera)).GetComponent<Camera>();
        var screen = Engine.NewPrefab("Screen", player.transform);
        player.GetComponent<T>().Set("m_TargetMaterial", new[] { screen }).Wire();
        player.GetComponent<LiveVideoScreens>().Set("leftCamera", camera).Set("cameraObject", camera.gameObject).Wire();
        return player;
    }

    // ---------------------------------------------------------------------------------------------------------
    // Helpers

    /// <summary>A UI object (with a RectTransform) holding T under parent.</summary>
    static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>A UI button with its Image under parent, whose click calls the given method of a component.</summary>
    static Image ImageButton(string name, Transform parent, Component target, string method)
    {
        var image = Ui<Image>(name, parent);
        image.gameObject.AddComponent<Button>().onClick.AddPersistentListener(target, method);
        return image;
    }

    /// <summary>A held UI button with its Image under parent: its EventTrigger calls one method of a component on pointer-down
    /// and another on pointer-up.</summary>
    static void HeldButton(string name, Transform parent, Component target, string pressed, string released)
    {
        var trigger = Ui<Image>(name, parent).gameObject.AddComponent<EventTrigger>();
        foreach (var (type, method) in new[] { (EventTriggerType.PointerDown, pressed), (EventTriggerType.PointerUp, released) })
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(target, method);
            trigger.triggers.Add(entry);
        }
    }

    /// <summary>A prefab holding T, its references wired.</summary>
    static T Prefab<T>(string name) where T : Component => Engine.NewPrefab(name, typeof(T)).GetComponent<T>().Wire();

    /// <summary>A UI prefab (with a RectTransform) holding T, its references wired.</summary>
    static T UiPrefab<T>(string name) where T : Component =>
        Engine.NewPrefab(name, typeof(RectTransform), typeof(T)).GetComponent<T>().Wire();

    static Sprite[] Sprites(int count) =>
        Enumerable.Range(0, count).Select(i => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero)).ToArray();

    /// <summary>
    /// Fills the empty serialized references that Fill leaves to the set-up: transforms as real children (UI ones
    /// under a UI parent), TMP texts as TextMeshProUGUI children; then the rest with Fill.
    /// </summary>
    static T Wire<T>(this T target) where T : Component
    {
        const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        bool ui = target.transform is RectTransform;
        for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(fields))
            {
                if (f.IsStatic || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                if (f.GetValue(target) is UnityEngine.Object o && o != null) continue;
                if (f.FieldType == typeof(RectTransform) || (f.FieldType == typeof(Transform) && ui))
                    f.SetValue(target, Ui<RectTransform>(f.Name, target.transform));
                else if (f.FieldType == typeof(Transform))
                    f.SetValue(target, Child(f.Name, target.transform).transform);
                else if (f.FieldType == typeof(TMP_Text))
                    f.SetValue(target, Ui<TextMeshProUGUI>(f.Name, target.transform));
            }
        return target.Fill();
    }
}
