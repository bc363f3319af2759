/*
 * Holds the client's process-wide settings and session state as static fields of a partial class,
 * so every scene and component shares one set of values without an instance. DroneModelManager
 * reads activeSct, iAmLeft, numberOfVideo, currentVideopart, screen2Part, tourMode,
 * rightHandsGaming and videoMediaPlayer to choose seats, screens and input handling. Server
 * endpoints are kept as relative paths in two dictionaries. GetApiUrl joins one of them to
 * baseServerUrl, a caller suffix and currentDataServer, adding the data server id for the
 * endpoints listed in serverApiBaseUrls. The userType helpers turn the numeric tier into three
 * tests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

public partial class GameManager
{
    /// <summary>
    /// Three distinct request codes: 1 play, 2 watch, 3 practice. Being const, they are compiled
    /// into every caller, so changing a value needs those callers rebuilt.
    /// </summary>
    public const int requested_play = 1;
    public const int requested_watch = 2;
    public const int requested_practice = 3;
    public static bool practice_Sim = true;
    public static bool isClientTest = false;
    public static JSONObject loginData;
    public static RoomInfo masterPilotRoom;
    public static Texture meshTexture;
    public static int isDevelopment = -1;
    public static string GS_room_appId;
    public static int GS_room_Id;
    public static int GS_room_missionId;
    public static string missionNameMainPilot;
    public static Color highlightColor = new Color(143f, 239f, 242f, 255f);
    public static Color selectedColor = new Color(0f, 150f, 0f);
    public static int currentMenuIndex = 0;
    public static SessionInfo currentSession;

    /// <summary>
    /// Both sizes share the 16:9 aspect; 1280x720 scaled by 1.5 gives 1920x1080.
    /// </summary>
    public static int destinationWidth = 1920;
    public static int destinationHeight = 1080;

    public static int videoWidth = 1280;
    public static int videoHeight = 720;

    public static string currentUserMail;
    public static string currentPasscode;
    public static string selected_joystick;
    public static string room_mission_selected_joystick;
    public static string privateSessionPassword = "";
    public static JSONObject presetsData;
    public static string logFileName;

    public static int userType;//1-dev;2-ppd;3-prod
    public static bool rememberMe;
    public static bool fpsDrone = true;
    public static string tipsContent;
    public static bool isClientProduction = true;
    public static bool log_enabled = true;
    /// <summary>
    /// When false at Start, DroneModelManager puts the local seat on drone1Seat1 and moves the
    /// first screen to a fixed position. When true, its Update clears the shown command after one
    /// second without controller data.
    /// </summary>
    public static bool activeSct = true;
    public static bool showClosingWindow = true;
    /// <summary>
    /// Picks the screen and comment panel the local player drives. switchVideoPart loads screen 1
    /// when true and screen 2 otherwise, and SetScreen1Part/SetScreen2Part choose the left or right
    /// panel from it.
    /// </summary>
    public static bool iAmLeft = false;
    public static bool flight_completed = false;
    public static bool isMissionChanged = false;
    public static int currentSector = 0;
    public static bool joystickSelectionVisible = false;
    public static bool viewClientLogs = false;
    public static bool autoPilotSelected;
    public static int crewIndex;
    /// <summary>
    /// Indices 0..numberOfVideo-1 are video parts, and the index equal to this count means the
    /// live-comments panel. With the default 1, switchVideoPart alternates 0 and 1, and
    /// DroneModelManager.Start loads the second screen only when this is above 1.
    /// </summary>
    public static int numberOfVideo = 1;
    /// <summary>
    /// Advanced by switchVideoPart modulo numberOfVideo+1, so it stays within 0..numberOfVideo.
    /// </summary>
    public static int currentVideopart=0;
    /// <summary>
    /// Written by SetScreen2Part before it updates the display, including when the comments index
    /// is chosen.
    /// </summary>
    public static int screen2Part=0;
    public static int player_id = 0;
    public static bool liveData = false;
    public static SpatialController yawController;
    /// <summary>
    /// When true, DroneModelManager.Update returns before its idle timer, so curentCommond is not
    /// cleared on timeout.
    /// </summary>
    public static bool rightHandsGaming = false;
    public static bool oneHandController = false;
    /// <summary>
    /// DroneModelManager reacts to the R key only while this is true.
    /// </summary>
    public static bool tourMode = false;
    public static bool guiVisible = true;
    public static string version = "1.0";
    public static bool soundEnabled = false;
    public static int player_missionId = 0;
    public static string serverName = "";
    public static string serverGPS = "";
    public static string appVersion = "";
    public static int GS_room_riskLevelId;
    public static int GS_room_riskCategoryId;
    public static int GS_room_locationId;
    public static int room_mission_selected_joystick_layout;
    public static int currentPilotId;
    public static float joyStickDeadZone = 0.2f;
    public static int UPS_Priority = 2;
    public static bool useWindController = false;
    public static bool monitorLiveStream = true;
    /// <summary>
    /// The zoom pair is 0.7 of the normal pair (75 × 0.7 = 52.5, 42 × 0.7 = 29.4), and the default
    /// pair starts equal to the normal one.
    /// </summary>
    public static float fieldOfViewX = 75f;
    public static float fieldOfViewY = 42f;
    public static float zoomFieldOfViewX = 52.5f;
    public static float zoomFieldOfViewY = 29.4f;
    public static float defaultFieldOfViewX = 75f;
    public static float defaultFieldOfViewY = 42f;
    public static bool ndi2Output = false;
    public static string ndi2outputName;
    public static bool airConditioner = false;
    public static bool airRefresher;
    public static bool playFromSimulator;
    public static JSONObject currentDataServerData = null;
    public static string requredAppVersion = "";
    public static float controllerDistance = 0f;
    public static float controllerTargetDistance = 0f;
    public static int lastSceneIndex = 0;
    /// <summary>
    /// closeMessage destroys this player's GameObject whenever the reference is set.
    /// </summary>
    public static MediaPlayerCtrl videoMediaPlayer;
    public static DroneSeat currentDroneSeat;
    public static DroneSeat opponentDroneSeat;

    //Pan Tilt Video
    public static int panVideo = 0;
    public static int tiltVideo = 0;

    public static float broadCastGlobleVolume = 1;
    public static int  liveCommentNoOfMicDistribution = 150;
    public static int liveCommentMicDistributionAngel = 5;
    public static float pilotTimerPosX = 1;
    public static float pilotTimerPosY = 1;
    public static float joyStickToggleButtonOpacity = 0.5f;


    public static float joyStickInputDamper = 1;
    public static int simulatorFrom = 0;
    public static SimWind simWind;
    public static JSONObject weatherData;
    public static float simFieldOfView = 30;
    public static bool copyLeftToRight = false;

    public static float  maxCameraZoom;
    public static float minCameraZoom;
    public static float cameraZoomDirection = 30;
    public static bool useNewCameraZoom;
    public static float microPhoneLevel;
    public static int HotKeyAction1 = -2;
    public static int HotKeyAction2 = 1;
    public static bool checkVersion = true;
    public static int moventAreaRight = 1;
    public static bool isLeftOperator;
    public static bool drone1Passenger;
    public static bool androidHack = false;
    public static bool otherDroneController;
    public static bool hasLiveData;
    public static bool appVersionMatched = true;
    public static string currentDataServer;
    public static bool show_pilot_changed_popup = true;
    public static string room_missionMode = "";

    /// <summary>
    /// GetApiUrl reads only the keys of this map; an endpoint listed here also gets the data server
    /// id appended. All six keys also appear in serverApis, which supplies the path actually used.
    /// </summary>
    public static Dictionary<string, string> serverApiBaseUrls = new Dictionary<string, string>() {
        {"Map","admin/apisessions.php?action=getmaps&sfsRoomId=" },
        {"FlightPath","admin/apisessions.php?action=getFlightPositionRecords&sfsRoomId=" },
        {"ActiveMissions","admin/apisessions.php?action=getSectorActiveMissionList&sfsRoomId=" },
        {"ScanMissions","admin/apisessions.php?action=getScanMissionList&sfsRoomId=" },
        {"WeatherReport","admin/apisessions.php?action=getWeather&sfsRoomId=" },
        {"VideoStreams","admin/apisessions.php?action=getRTMPURLS&sfsRoomId=" },
    };

    /// <summary>
    /// Relative endpoint paths keyed by name, joined to baseServerUrl by GetApiUrl. Most end in =
    /// or &amp;, so the caller's suffix completes the query. Keys must stay unique: a duplicate in
    /// this initializer throws while the static fields are set up, so the first use of GameManager
    /// fails.
    /// </summary>
    public static Dictionary<string, string> serverApis = new Dictionary<string, string>() {
        {"Passcode","admin/apisessions.php?action=checkpasscodewithpassword&code=" },

        {"VersionCheck","admin/apisessions.php?action=clientversion&clientType=" },
        {"Joincrew","admin/apisessions.php?action=join_crew" },
        {"StartSimulator","admin/apisessions.php?action=start_simulator" },
        {"SimulatorCode","admin/apisessions.php?action=simulator_code&missionId=" },
        {"SimulatorCopilotCode","admin/apisessions.php?action=get_right_simulator_code&leftCodeRId=" },

        {"LastRace","admin/apisessions.php?action=getleftpilotslastrace&code=" },
        {"Map","admin/apisessions.php?action=getmaps&sfsRoomId=" },
        {"FlightPath","admin/apisessions.php?action=getFlightPositionRecords&sfsRoomId=" },
        {"WeaponSettings","admin/apisessions.php?action=weaponslevelsettings" },
        {"Presets","admin/apisessions.php?action=getpilotpresets&code=" },
        {"PresetsDefaults","admin/apisessions.php?action=getdefaultpresets" },
        {"LeaderboardPilot","admin/apisessions.php?action=getleftpilotsracehistory&code=" },
        {"Leaderboard","admin/apisessions.php?action=getleftpilotsraceleaderboard&missionId=" },
        {"PresetSave","admin/apisessions.php?action=clientupdateallpilotpresets" },
        {"Calibration","admin/apisessions.php?action=updateComposeVideoLag&compose=" },
        {"MissionMarkers","admin/apisessions_tour.php?action=getMissionMarker&mission_id=" },
        {"MarkersLoad","admin/apisessions.php?action=getPilotIdMarkerLocations&pilotId=" },
        {"LocationAddress","admin/apisessions.php?action=getLatLngAddress&" },
        {"ActiveMissions","admin/apisessions.php?action=getSectorActiveMissionList&sfsRoomId=" },
        {"ScheduleLoader","admin/apisessions.php?action=getPublicFlightsSchedule"},
        {"ScanMissions","admin/apisessions.php?action=getScanMissionList&sfsRoomId=" },
        {"Replaycode","admin/apisessions.php?action=watchReplay" },
        {"ReplayStart","admin/apisessions.php?action=replayVideoStart&flightId="},
        {"WeatherReport","admin/apisessions.php?action=getWeather&sfsRoomId=" },
        {"ImageCategory","admin/apisessions.php?action=getPilotCategories&pilotId="},
        {"ImageCatUpload","admin/apisessions.php?action=setCategoryForImage&pilotId="},
        {"VideoStreams","admin/apisessions.php?action=getRTMPURLS&sfsRoomId=" },
        {"AutoFlight","admin/apisessions.php?action=getScanMissionGroupAndStepsInfo&scan_mission_id=" },
        {"ConnectionCount","admin/apisessions.php?action=updateServerConnectionCount&ip=" },

    };

    /// <summary>
    /// Ends with a slash while the paths above start without one, so plain concatenation gives a
    /// single separator.
    /// </summary>
    public static string baseServerUrl = "https://admin.flightsim.example/";
    public static string serverLoc = "game.flightsim.example";

    /// <summary>
    /// udpPort, further down, starts with the same number as gameServer.
    /// </summary>
    public static int gameServer = 9933;
    public static int MasterServer = 8888;
    public static int dataServer = 9936;

    /// <summary>
    /// These full URLs are used as they are and do not pass through GetApiUrl, so changing
    /// baseServerUrl leaves them unchanged.
    /// </summary>
    public static string API_LastRace = "https://admin.flightsim.example/admin/api.php?action=getleftpilotslastrace&code=";
    public static string API_Clientversion = "https://admin.flightsim.example/admin/api.php?action=clientversion&clientType=";
    public static string API_PassCode = "https://admin.flightsim.example/admin/api.php?action=checkpasscode&code=";
    public static string serversLocationUrl = "https://admin.flightsim.example/admin/apisessions.php?action=getServersLocation";
    public const string login_port = "https://admin.flightsim.example/admin/apisessions.php?action=getPastSessions";

    public static string ipAddressUrl = "http://global.flightvideo.example/getipaddress.php?key=YOUR_API_KEY";

    // Session values from the sign-in reply (MainMenu) that the game-server login
    // (SmartfoxManager) and the screens read.
    public static int udpPort = 9933;
    public static int wsPort;
    public static int actualPasscode;
    public static bool isMultiplayer;
    public static bool isObserver;
    /// <summary>
    /// Starts as CrewRole.NONE; IsPublicObserver compares it with PUBLIC_OBSERVER.
    /// </summary>
    public static CrewRole playerType = CrewRole.NONE;
    public static Side seatSide = Side.BACK;
    public static string client_ip = "";
    public static double client_latitude;
    public static double client_longitude;
    public static string roomJoinAccessKey = "";
    public static string pilotName = "";
    public static int isVRPlayer;
    public static int viewpointOrientation;
    public static bool isReplay;
    public static int flightId;
    public static bool isControlRoomMode;
    public static bool isPilotActiveType;
    public static bool isEnterpriseBasicMode;
    public static bool isGimbal;
    public static bool CHEAT;
    public static bool mainmenut;
    public static bool mainmenus;
    public static int baseUrl;
    public static JSONObject allStreams;
    public static string stream1Url;
    public static string stream2Url;
    public static string teamName;
    public static bool showGetHelp;
    public static bool isVoiceOn;
    public static bool isObserverAudioConferenceOn;
    public static bool isControlClientOn;
    public static bool isChatEnabled;
    public static bool canSpeak;
    public static string groupChatChannel;
    public static bool voiceType;
    public static float thresoldValue;
    public static int thresoldValueNumeric;
    public static bool isRecordedRoom;
    public static string stereoFileName;
    public static string dissonanceRoomName;
    public static bool debugMode;
    public static int accountType;
    public static bool isMac;

    // Room state kept by SmartfoxManager.
    public static int activeMarkerMissionId;
    public static bool observerMicOn;
    public static string currentPilotNick = "";
    public static string currentPco_pilotNick = "";
    public static int avatarLeft;
    public static int avatarRight;
    public static bool ActiveStreamNormal;
    public static bool ActiveStream360;
    public static bool shareAllCommands;
    public static int ctrWidth;
    public static int ctrHeight;
    public static int observerCount;
    public static bool isMetric;
    public static int currentRound;
    public static float video_lag;
    public static int stream_delay;
    public static float berryTimer;
    public static float attack_cooldown;
    public static float FPZoomLevel;
    public static int compass_correction;
    public static int followHeading;
    public static int arAltitude;
    public static bool videoRecording;
    public static bool showUseActiveSessionWindows;
    public static bool sfsloginOnce;
    public static bool isPilotReady;
    public static int staticMyUserId;

    // Cockpit, mission and map state.
    public static MissionData curMission;
    /// <summary>
    /// HasCurrentDetail tests this reference for null.
    /// </summary>
    public static MissionDisplayInfo selectedMission;
    public static JSONObject realMissionData;
    public static bool isTouch2DMode;
    public static bool onlineFlag;
    public static bool isARMode;
    public static bool fcPushToTalk;
    public static bool pushToTalkFlag;
    public static bool isMissionRoomHost;
    public static bool isControlRoomHost;
    public static bool cockpitViewFlag;
    public static int retryCount;
    public static float magneticDeclination;
    public static float followerMagneticDeclination;
    public static bool isMissionOn;
    public static bool isFreeFlight;
    public static int groundLevel;
    public static bool bossMode;
    public static float audienceTimeCountDown;
    public static double minLongitude;
    public static double maxLongitude;
    public static double minLatitude;
    public static double maxLatitude;
    public static double southWestLongitude;
    public static double southWestLatitude;
    public static double longitudeToPixel;
    public static double latitudeToPixel;
    public static double CenterLatitude;
    public static double CenterLongitude;
    public static double CenterScaleX;
    public static double CenterScaleY;
    public static double markerHeight;
    public static double mockLon;
    public static double mockLat;
    public static bool isMock;
    public static bool mapWithLandMarks;
    public static float gpsTime = 1f;
    public static bool slerpEnabled;
    public static float droneCurrentHeight;
    public static JSONObject BuildingData;

    // Client, seat and crew flags.
    public static bool fcLocationShared;
    public static bool fcSoEnabled;
    public static bool fcNetworkError;
    public static bool isSingleObserver;
    public static bool isCrewMember;
    public static bool isObserverCrewHost;
    public static bool isCockpitVoiceEnabled;
    public static bool seatManagable;
    public static bool canMove;
    public static bool isObserverApp;
    public static bool isSingleScreen;
    public static bool isEnableVoice;
    public static bool isPilotView;
    public static bool isTakeMultiplePhoto;
    public static bool engineer;
    public static bool isVRMode;
    public static bool remoteMode;
    public static bool mobileDevice;
    public static bool fromDashboard;
    public static bool setupMode;
    public static bool isCobra;
    public static bool inRigAR;
    public static bool forceRemote;
    public static bool isInDemoMode;
    public static bool isCocPitbuttonsEnabled;
    public static int joysticMovementResult;
    public static bool isAssetCache;
    public static bool isOpenUserListRequire;
    public static int maxMarkerCount;
    public static int menuListViewCount;
    public static bool IsApplicationRunning = true;
    public static float allUpdateDelay = 1f;
    public static int selectedDrone;
    public static bool networkState;
    public static bool isForeground;
    public static float hapticManagerTimeOut;
    public static float VERTICLE;
    public static float HORIZONTAL;
    public static bool IS_ONBOARDING_COMPLETED;
    public static bool mainPanelHasFocus;
    public static bool enableUnility;
    public static float drawMultiplier = 1f;
    public static bool logintype;
    public static bool accessLevel;
    public static bool Gameloaded;
    public static bool showMissionMarkers;
    public static Color otherPlayerDrawingColor = Color.white;
    public static bool isMirror;
    public static bool useJalneliaVideo;
    public static float miniDelayTime;
    public static bool isUserDrone;
    public static bool isFlightScene;
    public static bool enableGamePlay;
    public static bool TestingMode;
    public static float groundCameraHFOV = 75f;
    public static float groundCameraVFOV = 42f;
    public static bool IsTutorial;

    // Crew cabin, avatar seats, observer view and input tuning.
    public static bool canCrewSeeThirdPerson = true;
    public static int leftHandPilot;
    public static int rightHandPilot;
    public static bool isRaceOffline;
    public static bool isTrial;
    public static bool isSuperUser;
    public static bool jcActive;
    public static bool userGameMode;
    public static bool jackpot;
    public static bool editScan;
    public static bool copyScan;
    public static bool gimbalTour;
    public static bool useSecondStickToRotate;
    /// <summary>
    /// Subtracted from a stick's 0-9 strength step, so a small shake of a held stick does not
    /// change the step sent.
    /// </summary>
    public static int joystickWobbleCorrection = 1;

    /// <summary>
    /// True when this client's role is a public observer.
    /// </summary>
    public static bool IsPublicObserver {
        get { return playerType == CrewRole.PUBLIC_OBSERVER; }
    }

    /// <summary>
    /// True once the current mission's details (selectedMission) have been loaded.
    /// </summary>
    public static bool HasCurrentDetail {
        get { return selectedMission != null; }
    }

    /// <summary>
    /// Each helper compares userType with one tier number from the comment on userType. Any other
    /// value, including the default 0, makes all three return false.
    /// </summary>
    public static bool IsDevelopmentUser() {
        return userType == 1;
    }

    public static bool IsPreProductionUser() {
        return userType == 2;
    }

    public static bool IsProductionUser() {
        return userType == 3;
    }

    /// <summary>
    /// Builds a full endpoint URL from a serverApis key and an optional suffix, which usually
    /// supplies the value of the path's trailing query parameter.
    /// </summary>
    public static string GetApiUrl(string key, string suffix = "") {
        // A missing key is only logged here; the dictionary indexer on the next statement then
        // throws KeyNotFoundException.
        if (!serverApis.ContainsKey(key)) {
            Debug.LogError("url key not defined " + key); 
        }

        // Order is base, path, suffix, then currentDataServer, and a null string adds nothing to
        // the concatenation. For example, GetApiUrl("Leaderboard", "7") gives baseServerUrl + the
        // Leaderboard path + 7 + currentDataServer.
        string url = baseServerUrl + serverApis[key] + suffix + currentDataServer;

        // Only the six keys in serverApiBaseUrls get &data_server_id= plus the integer id from
        // currentDataServerData, and only once that JSON has been set; otherwise the URL is
        // returned as built.
        if (serverApiBaseUrls.ContainsKey(key) && currentDataServerData != null)
        {
            url = url + "&data_server_id=" + currentDataServerData["id"].i.ToString();
        }
        return url;
    }
}
