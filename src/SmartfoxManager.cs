/*
 * Connects the Unity client to a SmartFoxServer, logs in, joins the game room, and turns every
 * incoming server event into C# events and shared GameManager state that the rest of the game
 * subscribes to. Awake fills three string-keyed dispatch tables for room variables, extension
 * responses and public messages. Relogin then starts the chain OnConnection → Login → OnLogin →
 * loadstream → JoinRoomRequest → OnRoomJoin, and OnRoomJoin pulls the room's current state into
 * the client. Update pumps the client's queued events every frame and runs a ping watchdog that
 * reconnects up to three times before ResetAll ends the session. The outgoing helpers send public
 * messages, extension requests and voice packets, and most of them do nothing while myRoom is
 * null.
 */
using System;
using System.Collections;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities;
using Network;
using UnityEngine.Networking;
using Dissonance;
using Dissonance.Integrations.Smartfox;

/// <summary>
/// Scene component reached through the static instance; it owns the SmartFox client and fans its
/// traffic out through the events below, so a subscriber only hears messages processed after it
/// registered.
/// </summary>
public class SmartfoxManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if two of these components exist, the last one to wake becomes the
    /// instance.
    /// </summary>
    public static SmartfoxManager instance;

    /// <summary>
    /// Signatures for the instance events below; SFSDelegate handlers get the message's data object
    /// as it arrived, not a copy made here.
    /// </summary>
    public delegate void DroneAltitude(float altitude);
    public delegate void DroneDelegate();
    public delegate void DroneIntDelegate(int val);
    public delegate void DroneRotation(float x,float y, float z);
    public delegate void ExtensionDelegate(BaseEvent evt);
    public delegate void PublicMessageDelegate(BaseEvent evt);
    public delegate void RoomVarsDelegate();
    public delegate void SFSDelegate(ISFSObject sfso);
    public delegate void TwitchPowerUp(ISFSObject sfso);
    public delegate void UpdateMapPosition(double lon, double lat, double alt, int roomId);
    public delegate void UpdateTime(int timeInSec);

    /// <summary>
    /// Instance events without an initialiser are null while nobody subscribes, which is why every
    /// raise site below checks them against null first.
    /// </summary>
    public event DroneAltitude onDroneAltitude;
    public event DroneRotation onDroneRotation;
    /// <summary>
    /// Raised by the "s_xyz" extension response with the "sD" distance and the room id, which falls
    /// back to GameManager.GS_room_Id when the packet carries none.
    /// </summary>
    public static event Action<float, int> onDroneCommandLocal;
    /// <summary>
    /// Receives the same "sD" distance as onDroneCommandLocal, but cast to int, so 12.7 arrives as
    /// 12; the empty delegate lets it be invoked with no subscribers.
    /// </summary>
    public static event Action<int, int> speedUpdateEvent = delegate { };
    /// <summary>
    /// Raised from "xy" with the altitude already converted to feet.
    /// </summary>
    public static event Action<float, int> altitudeUpdateEvent = delegate { };
    public event UpdateTime onTimerUpdation;
    public event UpdateMapPosition onBasestationLocal;
    public event UpdateMapPosition onDroneLocal;
    public event TwitchPowerUp onTwitchPowerUp;
    public event DroneIntDelegate onTimeMap;

    public event SFSDelegate onShoot;
    public event SFSDelegate onARHealth;
    public event SFSDelegate onSelectedWeapon;
    public event SFSDelegate onEnergyBall;
    public event SFSDelegate onDroneState;
    public event SFSDelegate onPresetChange;
    public event SFSDelegate onInputDisk;
    public event SFSDelegate onMove;
    public event SFSDelegate commandChange;
    public event SFSDelegate onLeaderState;
    public event SFSDelegate onEnergySense;
    public event SFSDelegate onChangeMap;
    public event SFSDelegate onMouse;
    public event SFSDelegate onCrosshair;
    public event SFSDelegate onCrosshair2d;
    public event SFSDelegate onfilterEvent;
    public event SFSDelegate ontourcocktimer;
    public event SFSDelegate onVoteEnded;
    public event SFSDelegate onStopTime;
    public static event SFSDelegate onChangeMapSize;

    public event DroneDelegate onSendNext;
    public event DroneDelegate onTakeOffFailed;
    public event DroneDelegate onCommandReady;
    public event DroneDelegate isFullCommandsChange;
    public event DroneDelegate onPilotPositionRefresh;
    public event DroneDelegate onAudienceStart;
    public event DroneDelegate onPlaceClose;
    public event DroneDelegate ToggleScreen;

    public event Action onTakeOff = delegate { };

    /// <summary>
    /// The static events in this block start as empty delegates, so raise sites call them directly
    /// without a null check.
    /// </summary>
    public static event Action<float, float, float, int> onBasestationRotation = delegate { };
    public static event Action<float, float, float> onHeadTranslation = delegate { };
    public static event Action<float, float, float, int> onDroneRotationLocal = delegate { };
    public static event Action<float, float, float> onBasestationCommand = delegate { };

    public static event Action<int, int> droneBattery = delegate { };
    public static event Action<int, int> rssiBattery = delegate { };

    public static event Action<ISFSObject> onDroneLocation = delegate { };

    /// <summary>
    /// Carries (user id, name, avatar id, avatar type). An empty name with avatar 0 means that seat
    /// was vacated, as OnUserExitRoom raises it.
    /// </summary>
    public static event Action<int, string, int, int> onAddPilot = delegate { };
    public static event Action<int, string, int, int> onAddPlane = delegate { };
    public static event Action onPilotLeaveLeft = delegate { };
    public static event Action<int, string, int, int> SoMissionFinish = delegate { };
    public static event Action<bool> remoteModeChanged = delegate { };
    public static event Action<int> remoteModeUpdated = delegate { };

    public static event Action onSenseOff = delegate { };
    public static event Action OnRelogin = delegate { };
    public static event Action onLoginSuccess = delegate { };
    public static event Action<int> onHelpActive = delegate { };
    public static event Action<int> onSoundLevel = delegate { };
    public static event Action<int> onControlPilotChange = delegate { };
    public static event Action<int> observerCountChanged = delegate { };
    public static event Action onReactivateMission = delegate { };

    /// <summary>
    /// These are public static delegate fields rather than events, so any class can invoke or
    /// reassign them, not just this one.
    /// </summary>
    public static Action onVideoEnd = delegate { };
    public static Action onVideoPublish = delegate { };
    public static Action<ISFSObject> HandleUIStateUpdate = delegate { };

    public static event Action<User> onUserExitRoom = delegate { };
    public static event Action<User> onUserEnterRoom = delegate { };
    public static event Action<bool> onAdminChange = delegate { };
    public static event Action<ISFSObject> onHaptics = delegate { };

    /// <summary>
    /// Shown by CloseAndExitApp while the app shuts down.
    /// </summary>
    [SerializeField] private GameObject exitScreen;
    /// <summary>
    /// Supplies the local codec settings and receives decoded voice frames; loadstream,
    /// HandleAudioPacket and the "$Unity.au" path check it for null, but the "audio" and "audiop"
    /// paths do not.
    /// </summary>
    [SerializeField] private SmartfoxDissonanceNetwork voipNetwork;
    /// <summary>
    /// Set once by CloseAndExitApp; after that OnConnectionLost ignores drops and
    /// player_WantsToQuit no longer starts another shutdown.
    /// </summary>
    private bool player_can_quit;
    /// <summary>
    /// Set by ResetAll and WaitCloseApp. player_WantsToQuit returns it to decide whether a quit
    /// proceeds, and OnDestroy uses it to clear the seat status before disconnecting.
    /// </summary>
    private bool doNotCleanDestroy;
    /// <summary>
    /// Ensures only the first "SVS" settings message after each room join is applied; OnRoomJoin
    /// clears it again.
    /// </summary>
    private bool roomCheckLock;
    /// <summary>
    /// Tracks the last "aguc" (true) or "atc" (false) public message, mirroring the enabled state
    /// set on InputCotrol.
    /// </summary>
    private bool isInputControlEnabled = true;
    /// <summary>
    /// Zone used for the connection config when the user is not a production user.
    /// </summary>
    private string zone = "Drone";

    /// <summary>
    /// The three dispatch tables must exist before any server event arrives, because the handlers
    /// index them directly. Registering the wantsToQuit callback lets this component veto or delay
    /// application quit.
    /// </summary>
    private void Awake()
    {
        instance = this;
        roomFunctions();
        extensionCommands();
        commandFunctions();
        // Unity cancels the quit when any wantsToQuit handler returns false; player_WantsToQuit
        // uses that to run its own shutdown first.
        Application.wantsToQuit += player_WantsToQuit;
    }
    void Start()
    {
    }
    /// <summary>
    /// Instance wrapper so callers holding the component can raise the static onAddPlane event.
    /// </summary>
    public void OnAddPlane(int userId, string playerName, int avatarId, int avatarType)
    {
        onAddPlane(userId, playerName, avatarId, avatarType);
    }
    public void OnAddPilot(int userId, string playerName, int avatarId, int avatarType)
    {
        onAddPilot(userId,  playerName,  avatarId,  avatarType);
    }
    /// <summary>
    /// Only this call sets loginClicked, so later reconnects started by Update stay inert until the
    /// user has logged in once.
    /// </summary>
    public void OnLoginButtonClick()
    {
        loginClicked = true;
        Relogin();
    }
    /// <summary>
    /// Builds a fresh SmartFox client for every attempt instead of reusing the old one; handlers
    /// from the replaced client are detached first so its late events cannot reach this component.
    /// </summary>
    public void Relogin()
    {
        // Guard used by the watchdog path in Update, which calls Relogin without checking whether
        // a login ever happened.
        if(!loginClicked)
        {
            return;
        }
        // Clearing the room makes every room-gated send helper a no-op and pauses roomJoinTime
        // until OnRoomJoin sets it again.
        myRoom = null;
        Debug.Log("Relogin");
        if (sfs != null)
        {
            sfs.RemoveAllEventListeners();
        }
        sfs = new SmartFox();
        Debug.Log("smartfox version" + sfs.Version);
        // With ThreadSafeMode the client queues events until ProcessEvents is called, which Update
        // does, so every handler below runs on Unity's main thread.
        sfs.ThreadSafeMode = true;
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.UDP_INIT, OnUDPInit);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
        sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
        // Host and port come from GameManager; production users connect to the "Simulator" zone
        // and everyone else to the zone field.
        var cfg = new ConfigData();
        cfg.Host = GameManager.serverLoc;
        cfg.Port = GameManager.gameServer;
        if (GameManager.IsProductionUser())
        {
            cfg.Zone = "Simulator";
        }
        else
        {
            cfg.Zone = zone;
        }
        Debug.Log("host " + cfg.Host);
        Debug.Log("zone " + cfg.Zone);
        Debug.Log("port " + cfg.Port);
        // Connect returns immediately; the outcome arrives later as a CONNECTION event handled by
        // OnConnection.
        sfs.Connect(cfg);
    }

    /// <summary>
    /// On success it logs in at once. A failure is only logged, and nothing here retries, because
    /// the watchdog in Update is only armed after a room join.
    /// </summary>
    void OnConnection(BaseEvent evt)
    {
        Debug.Log("OnConnection ");
        if ((bool)evt.Params["success"])
        {
            Debug.Log("SFS2X API version: " + sfs.Version);
            Debug.Log("Connection mode is: " + sfs.ConnectionMode);

            Login();
        }
        else
        {
            Debug.Log("Connection failed; is the server running at all?");
        }
    }

    /// <summary>
    /// Login sends an empty user name and password and passes all identity through the parameters
    /// object; the server presumably authenticates with the passcode and room join access key it
    /// carries.
    /// </summary>
    private void Login()
    {
        var sfsObject = new SFSObject();
        sfsObject.PutUtfString("passcode", GameManager.currentPasscode);
        // Flags are sent as 0/1 ints, and two are inverted: is_single_player is 1 when
        // GameManager.isMultiplayer is false, and is_right_seat is 1 when iAmLeft is false.
        sfsObject.PutInt("is_single_player", GameManager.isMultiplayer ? 0 : 1);
        sfsObject.PutInt("is_right_seat", GameManager.iAmLeft ? 0 : 1);
        sfsObject.PutInt("is_observer", GameManager.isObserver ? 1 : 0);
        sfsObject.PutInt("audio", 1);
        sfsObject.PutInt("avatar", 1); 
        sfsObject.PutInt("controls", 1);
        sfsObject.PutInt("telemetry", 1);
        sfsObject.PutUtfString("client_ip", GameManager.client_ip);
        sfsObject.PutUtfString("region_ip", GameManager.serverName);
        sfsObject.PutDouble("lat", (GameManager.client_latitude));
        sfsObject.PutDouble("lng", (GameManager.client_longitude));
        sfsObject.PutUtfString("rjak", GameManager.roomJoinAccessKey);

        // The zone named in the login request depends only on GameManager.userType being 3,
        // independently of the zone chosen for cfg in Relogin.
        if(GameManager.userType == 3)
        {
            sfs.Send(new LoginRequest("", "", "Simulator",sfsObject));
        }
        else
        {
            sfs.Send(new LoginRequest("", "", "Drone", sfsObject));
        }

    }
    /// <summary>
    /// Runs one frame after login. It publishes this client's "us" user variable, which the other
    /// clients read to place its avatar, name it and position its voice, and only then sends the
    /// room join request.
    /// </summary>
    private IEnumerator loadstream()
    {
        yield return new WaitForEndOfFrame();
        SFSObject sfso = new SFSObject();
        sfso.PutInt("sid", sfs.MySelf.Id);
        sfso.PutBool("ob", GameManager.isObserver);
        sfso.PutBool("isLeft", GameManager.seatSide == Side.LEFT);
        // The tiltVideo value is published under the "avatarId" key, which other clients read as
        // this user's avatar.
        sfso.PutInt("avatarId", GameManager.tiltVideo);

        sfso.PutInt("pilotId", GameManager.player_id);
        sfso.PutUtfString("name", GameManager.pilotName);
        sfso.PutInt("pfType", GameManager.isVRPlayer);
        // Without a voice network, fixed values of 1 stand in for the codec fields so the "us"
        // object always has the same keys.
        if( voipNetwork != null)
        {
            var settings = voipNetwork.Codec;
            sfso.PutByte("Codec", (byte)settings.Codec);
            sfso.PutInt("FrameSize", (int)settings.FrameSize);
            sfso.PutInt("SampleRate", settings.SampleRate);
        }
        else
        {
            sfso.PutByte("Codec", 1);
            sfso.PutInt("FrameSize", 1);
            sfso.PutInt("SampleRate", 1);
        }
        UserVariable newUserVariable = new SFSUserVariable("us", sfso);
        sfs.MySelf.SetVariable(newUserVariable);

        // Observers never publish a "vp" viewpoint variable.
        if(!GameManager.isObserver)
        {
            UserVariable viewpointvar = new SFSUserVariable("vp", GameManager.viewpointOrientation);
            sfs.MySelf.SetVariable(viewpointvar);
        }

        // The user-variables request is sent before the join request, so both go out in that order
        // on the same connection.
        sfs.Send(new SetUserVariablesRequest(sfs.MySelf.GetVariables()));
        sfs.Send(new JoinRoomRequest(GameManager.GS_room_Id));
        Debug.Log("Room join request");
    }
    /// <summary>
    /// Records this user's id, starts loadstream to join the room on the next frame, starts UDP
    /// initialisation on the configured port, and then raises onLoginSuccess. All of this happens
    /// before the room join completes.
    /// </summary>
    void OnLogin(BaseEvent evt)
    {
        Debug.Log("property count  " + sfs.MySelf.Properties.Count);
        GameManager.staticMyUserId = sfs.MySelf.Id;
        GameManager.logintype = true;
        myID= sfs.MySelf.Id;
        Debug.Log("OnLogin ");
        StartCoroutine(loadstream());
        Debug.Log(GameManager.serverLoc + "udp port " + GameManager.udpPort);
        sfs.InitUDP(GameManager.serverLoc, GameManager.udpPort);
        onLoginSuccess();
    }

    /// <summary>
    /// Only a successful UDP init sets udpIntialized; a failure is logged and the flag stays false.
    /// </summary>
    void OnUDPInit(BaseEvent evt)
    {
        Debug.Log("udp success  "+ evt.Params["success"]);

        if ((bool)evt.Params["success"])
        {
            udpIntialized = true;
            return;
        }
        else
        {
            Debug.Log("UDP init failed!");
        }
    }

    /// <summary>
    /// Replaced by every Relogin and set to null by ResetAll and WaitCloseApp; many send helpers
    /// dereference it without a null check.
    /// </summary>
    public SmartFox sfs;
    public bool IsConneted => sfs != null && sfs.IsConnected;
    /// <summary>
    /// Set on the clean-destroy path in OnDestroy so that OnConnectionLost ignores the disconnect
    /// that follows.
    /// </summary>
    private bool disconnectByuser;
    /// <summary>
    /// Set in OnRoomJoin and cleared by Relogin, ResetAll, WaitCloseApp and this user's own room
    /// exit; most handlers and senders test it first.
    /// </summary>
    public Room myRoom;
    public int myID;
    public bool udpIntialized;
    public bool recordingObserver;
    /// <summary>
    /// Turned on by the first "$Unity.PING" extension response, which arms the reconnect watchdog
    /// in Update.
    /// </summary>
    public bool serverPingTest;
    /// <summary>
    /// Time.time of the last server ping or room join; the watchdog fires once it is more than 15
    /// seconds old.
    /// </summary>
    public float lastServerPing;
    private float last_compass_count;
    /// <summary>
    /// Counts watchdog reconnect attempts; the fourth attempt calls ResetAll instead and resets the
    /// counter to 0.
    /// </summary>
    private int reloginCount;
    /// <summary>
    /// Set by OnRoomJoin and cleared by ResetAll; the watchdog only runs while it is set.
    /// </summary>
    private bool getserverpin;
    /// <summary>
    /// A second or later room join in the same session raises OnRelogin from OnRoomJoin.
    /// </summary>
    private int roomJoinCount;
    public bool loginClicked;

    /// <summary>
    /// Last position reported by the "xy" extension response; current_altitude holds feet after
    /// conversion from the metres the server sends.
    /// </summary>
    public double current_longitude;
    public double current_latitude;
    public float current_altitude;
    public float current_tilt;
    public float current_yaw;
    public bool isTakeOff;
    public bool isControlsEnabled;

    /// <summary>
    /// This client's role as the take-off controls see it: the seat pilot drives (PILOT_PREVIEW);
    /// every other role only watches.
    /// </summary>
    public UserType userType
    {
        get
        {
            if (GameManager.playerType == CrewRole.PILOT)
            {
                return UserType.PILOT_PREVIEW;
            }
            return UserType.CAMERA_OBSERVER;
        }
    }

    /// <summary>
    /// Previous unwrapped angles used by pt_cur to keep successive angles continuous; they are
    /// updated only when a packet carries head_translation.
    /// </summary>
    private float lastTilt;
    private float lastYaw;
    private float lastRoll;
    private Vector3 lastRotation;

    /// <summary>
    /// Set from the "daUID" extension response.
    /// </summary>
    private int dataBaseUid = -1;
    /// <summary>
    /// Ids of remote users for whom RaiseSpeechStarted has been called. It ensures speech setup
    /// happens once per speaker, and it is cleared via RaiseSpeechStopped on exit and in ResetAll.
    /// </summary>
    public List<int> voiceUsers = new List<int>();
    public Vector3 droneEditorPosition = Vector3.zero;
    public Vector3 droneEditorRotation = Vector3.zero;

    /// <summary>
    /// Room-variable handlers take no arguments and re-read their variable from myRoom themselves,
    /// so the same methods can also be called directly from OnRoomJoin and LoadRoomVariables.
    /// </summary>
    private Dictionary<string, RoomVarsDelegate> roomvarsDict;
    private Dictionary<string, ExtensionDelegate> extensionFunctions;
    private Dictionary<string, PublicMessageDelegate> publicMessageDict;

    /// <summary>
    /// Holds the parameters of the last "sectorPanel" extension response, which OnRoomJoin requests
    /// in control room mode.
    /// </summary>
    public static ISFSObject sectorSFSO;

    /// <summary>
    /// Maps a room variable name to its handler. "missionId" and "levelId" share checkmissionid
    /// because it needs both values at once.
    /// </summary>
    private void roomFunctions()
    {
        roomvarsDict = new Dictionary<string, RoomVarsDelegate>();
        roomvarsDict["isCockpit"] = UpdateCockpit;
        roomvarsDict["control"] = UpdateControl;
        roomvarsDict["ctrRtmpUrl"] = UpdateCenterVideo;
        roomvarsDict["pilot_observer_count"] = UpdateObserver;
        roomvarsDict["missionId"] = checkmissionid;
        roomvarsDict["levelId"] = checkmissionid;
        roomvarsDict["refpoint"] = readrefpoint;
        roomvarsDict["takeofflocationaltInFeet"] = readgroundaltitude;
        roomvarsDict["gameState"] = readgamestate;
        roomvarsDict["dronefov"] = dronefov;
        roomvarsDict["scan_settings"] = scan_settings;
        roomvarsDict["boundary_settings"] = boundary_settings;
        roomvarsDict["extra_settings"] = extra_settings;
        roomvarsDict["activestreamsterio"] = ActiveStreamSteio;
        roomvarsDict["activestreamnormal"] = ActiveStreamNormal;
        roomvarsDict["activestream360"] = Activestream360;
        roomvarsDict["preview"] = preview;
        roomvarsDict["pilotsLeftAv"] = pilotsLeftAv;
        roomvarsDict["pilotsRightAv"] = pilotsRightAv;
        roomvarsDict["alertsstatus"] = alertsstatus;
        roomvarsDict["storagedetails"] = storagedetails;
        roomvarsDict["leftpilotavatar"] = leftpilotavatar;
        roomvarsDict["psettings"] = PilotSettings;
        roomvarsDict["isGimbal"] = gimbalstatus;
        roomvarsDict["left_seat_pilot_type"] = pilotLeftType;
        roomvarsDict["right_seat_pilot_type"] = pilotRightType;
        roomvarsDict["activeMarkerMissionId"] = activeMarkerMissionId;
        roomvarsDict["appmode"] = appmode;
    }
    /// <summary>
    /// Passes the integer "appmode" value to ConfigLoader.cta; nothing happens if the variable is
    /// absent.
    /// </summary>
    private void appmode()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("appmode");
        if (roomVar == null)
        {
            return;
        }
        ConfigLoader.cta(roomVar.GetIntValue());

    }
    /// <summary>
    /// Reloads the AR markers only when the id differs from the one GameManager already holds, so a
    /// repeated update with the same id does not trigger a reload.
    /// </summary>
    private void activeMarkerMissionId()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("activeMarkerMissionId");
        if (roomVar != null)
        {
            int active =roomVar.GetIntValue();
            Debug.Log(active+ " mission markers " + GameManager.activeMarkerMissionId);
            if (active != GameManager.activeMarkerMissionId)
            {
                GameManager.activeMarkerMissionId = active;
                ARMarkerManager.Instance.Load();
            }
        }
    }
    /// <summary>
    /// Only the value 1 turns the gimbal on; any other integer turns it off.
    /// </summary>
    private void gimbalstatus()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("isGimbal");
        if (roomVar == null)
        {
            return;
        }
        GameManager.isGimbal = roomVar.GetIntValue()==1;
        Debug.Log("isGimbal "+ GameManager.isGimbal);
    }
    /// <summary>
    /// Set when a room user named "admin" is found on join or when one enters.
    /// </summary>
    public static bool adminUser;

    public static event Action observerVoiceChange = delegate { };
    /// <summary>
    /// Last known "ov" flag from the "psettings" room variable; it starts true.
    /// </summary>
    public static bool observerVoice = true;
    /// <summary>
    /// Acts only when "ov" differs from the cached value. Public observers get their microphone
    /// state switched to match and a mic UI update, and observerVoiceChange is raised for every
    /// role.
    /// </summary>
    private void PilotSettings()
    {
        Debug.Log("PilotSettings");
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("psettings");
        if (roomVar == null)
        {
            return;
        }
        ISFSObject ob = roomVar.GetSFSObjectValue();
        bool oVoice = ob.GetBool("ov");
       Debug.Log("PilotSettings observer voice"+oVoice);
        if(observerVoice != oVoice)
        {
            observerVoice = oVoice;
            if(GameManager.playerType == CrewRole.PUBLIC_OBSERVER)
            {
                GameManager.observerMicOn = observerVoice;
                UIMic.SendUpdateMicStateEvent();
            }
            observerVoiceChange();
        }
    }
    /// <summary>
    /// Writes the "psettings" room variable; clients react through PilotSettings when the update
    /// reaches them.
    /// </summary>
    public void SetPilotSettings(bool ov)
    {
        var sfsObject = new SFSObject();
        sfsObject.PutBool("ov", ov);
        var roomVar = new SFSRoomVariable("psettings", sfsObject);
        sfs.Send(new SetRoomVariablesRequest(new[] { roomVar }));
    }
    /// <summary>
    /// The null-conditional read means an absent variable, or one without an object value, is
    /// simply skipped.
    /// </summary>
    private void pilotsLeftAv()
    {
        Debug.Log("pilotsLeftAv");
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("pilotsLeftAv");
        ISFSObject data = roomVar?.GetSFSObjectValue();
        if (data != null)
        {
            Debug.Log("pilotsLeftAv ok");
            UpdateAvatar(data);
        }

    }
    /// <summary>
    /// Same as pilotsLeftAv; UpdateAvatar decides the seat from the object's "isLeft" flag, not
    /// from which variable changed.
    /// </summary>
    private void pilotsRightAv()
    {
        Debug.Log("pilotsRightAv");
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("pilotsRightAv");
        ISFSObject data = roomVar?.GetSFSObjectValue();
        
        if (data != null)
        {
            Debug.Log("pilotsRightAv "+ data.ToJson());
            UpdateAvatar(data);
        }

    }
    /// <summary>
    /// 1 shows a placeholder left pilot with user id -1; any other value removes that placeholder.
    /// </summary>
    public static int LeftPilotDummy;
    /// <summary>
    /// Only observers react; seated players ignore the placeholder pilot.
    /// </summary>
    private void leftpilotavatar()
    {
        if(!GameManager.isObserver)
        {
            return;
        }
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("leftpilotavatar");
        if (roomVar == null)
        {
            return;
        }
        LeftPilotDummy = roomVar.GetIntValue();
        showLeftPilotDummy();
    }
    /// <summary>
    /// With LeftPilotDummy == 1, it sets the nick to "pilot" and raises onAddPilot(-1, "pilot", 0,
    /// isVRPlayer). Otherwise it removes the custom avatar with id -1.
    /// </summary>
    private void showLeftPilotDummy()
    {
        if (LeftPilotDummy == 1)
        {
            GameManager.currentPilotNick = "pilot";
            onAddPilot(-1, GameManager.currentPilotNick,0,GameManager.isVRPlayer);
            return;
        }
        AvatarManager.Instance.RemoveCustomAvatar(-1);
    }
    /// <summary>
    /// Hides the placeholder pilot (id -1) once a crew member takes the pilot seat.
    /// </summary>
    public void hideplayer()
    {
        AvatarManager.Instance.RemoveCustomAvatar(-1);
    }
    public static ISFSObject storageSFSO;

    public static event Action onFeetChanged = delegate { };
    public static event Action onStorageUpdate = delegate { };
    public static event Action onExtraSettings = delegate { };
    public static event Action onBoundarySettings = delegate { };
    public static event Action onAlertMessage = delegate { };
    public static event Action onPreview = delegate { };
    public static event Action onMapReloadSetting = delegate { };
    /// <summary>
    /// The cast happens before the null check, so an absent variable leaves storageSFSO null and
    /// raises no event.
    /// </summary>
    private void storagedetails()
    {
        storageSFSO = (ISFSObject)myRoom.GetVariable("storagedetails")?.GetSFSObjectValue();
        if( storageSFSO != null)
        {
            onStorageUpdate();
        }
    }
    public static  ISFSObject extraSettingsSFSO;
    /// <summary>
    /// Besides caching the object, this marks GameStateManager.droneConfig as received before
    /// listeners are notified.
    /// </summary>
    private void extra_settings()
    {
        Debug.Log("Room variable extra_settings updated");
        SFSRoomVariable extra = (SFSRoomVariable)myRoom.GetVariable("extra_settings");
        if (extra != null)
        {
            extraSettingsSFSO = extra.GetSFSObjectValue();
            GameStateManager.droneConfig = true;
            onExtraSettings();
            Debug.Log("boundary_settings " + extraSettingsSFSO.ToJson());
        }
    }
    public static ISFSObject boundarySFSO;
    /// <summary>
    /// Caches the boundary object for listeners of onBoundarySettings; an absent variable keeps the
    /// previous cached value.
    /// </summary>
    private void boundary_settings()
    {
        Debug.Log("Room variable boundary_settings updated");
        SFSRoomVariable box = (SFSRoomVariable)myRoom.GetVariable("boundary_settings");
        if (box != null)
        {
            boundarySFSO = box.GetSFSObjectValue();
            onBoundarySettings();
        }
    }
    public static ISFSObject alertSFSO;
    /// <summary>
    /// Caches the alert object and raises onAlertMessage on each update.
    /// </summary>
    private void alertsstatus()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("alertsstatus");
        if (roomVar == null)
        {
            return;
        }
        alertSFSO = roomVar.GetSFSObjectValue();
        onAlertMessage();
    }
    public static ISFSObject previewSFSO;
    /// <summary>
    /// Caches the preview object and raises onPreview on each update.
    /// </summary>
    private void preview()
    {
        Debug.Log("preview");
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("preview");
        if (roomVar == null)
        {
            return;
        }
        previewSFSO = roomVar.GetSFSObjectValue();
        onPreview();
    }

    /// <summary>
    /// Only logs; no state is kept for the stereo stream.
    /// </summary>
    private void ActiveStreamSteio()
    {
        Debug.Log("check stereo");
    }
    public static event Action onTakeOFFNormal = delegate { };
    /// <summary>
    /// A value of 1 means the normal stream is active; every update then re-evaluates the replay
    /// auto take-off.
    /// </summary>
    private void ActiveStreamNormal()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("activestreamnormal");
        if (roomVar == null)
        {
            return;
        }
        GameManager.ActiveStreamNormal = roomVar.GetIntValue() == 1;
        Debug.Log("ActiveStreamNormal " + GameManager.ActiveStreamNormal);
        CheckAutoTakeOff();
    }

    /// <summary>
    /// Triggers only during a replay with the normal stream active. It broadcasts "t1" to the room
    /// and loads the cockpit if the AR objects are ready. ActiveStreamNormal and NowReadyCheck both
    /// call it, so either can start it.
    /// </summary>
    private void CheckAutoTakeOff()
    {
        Debug.Log(readyStatus + "  CheckAutoTakeOff  "+GameManager.ActiveStreamNormal.ToString());
        if(GameManager.isReplay && GameManager.ActiveStreamNormal)
        {
            sendGameCommand("t1");

            if(GameStateManager.instace.ARObjectsLoaded)
            {
                GameStateManager.instace.cockpitLoader.Load();
            }
            Debug.Log("Replay takeoff Steam :" + UnityEngine.Time.time);
        }
    }

    /// <summary>
    /// A value of 1 marks the 360 stream active; any other value clears it.
    /// </summary>
    private void Activestream360()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("activestream360");
        if (roomVar != null)
            GameManager.ActiveStream360 = roomVar.GetIntValue() == 1;
    }
    /// <summary>
    /// The nine scan fields are copied into ScanSettings and onMapReloadSetting is raised only when
    /// at least one differs. For example, a speed change from 5 to 7 copies all nine and raises one
    /// event. The selected mission id is taken before the pmode check, so it updates even when
    /// pmode is absent.
    /// </summary>
    private void scan_settings()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("scan_settings");
        if (roomVar == null)
        {
            return;
        }
        var sfso = roomVar.GetSFSObjectValue();
        if (sfso == null)
        {
            return;
        }
        var freq = sfso.GetInt("cf");
        var format = sfso.GetInt("pf");
        var angularspeed = sfso.GetInt("av");
        var speed = sfso.GetInt("sp");
        var autostart = sfso.GetInt("ais");
        var wpd = sfso.GetInt("wpd");
        var pmode = sfso.GetUtfString("pmode");
        var ev = sfso.GetInt("ev");
        var csd = sfso.GetInt("csd");
        MissionSelection.selectedMissionId = sfso.GetInt("mid");
        Debug.Log("Room variable scan_settings updated "+ MissionSelection.selectedMissionId);
        // Without "pmode" the comparison is skipped and the stored scan settings stay unchanged.
        if (pmode == null)
        {
            return;
        }
        if (ScanSettings.photoformatindex != format ||
        ScanSettings.photofreqval != freq ||
        ScanSettings.angularspeedval != angularspeed ||
        ScanSettings.scansettings_speed != speed ||
        ScanSettings.autoImageStart != autostart ||
        ScanSettings.scansettings_wpd != wpd ||
        ScanSettings.scansettings_pmode != pmode ||
        ScanSettings.setting_ev != ev ||
         ScanSettings.setting_cameraHeading != csd)
        {
            ScanSettings.photoformatindex = format;
            ScanSettings.photofreqval = freq;
            ScanSettings.angularspeedval = angularspeed;
            ScanSettings.scansettings_speed = speed;
            ScanSettings.autoImageStart = autostart;
            ScanSettings.scansettings_wpd = wpd;
            ScanSettings.scansettings_pmode = pmode;
            ScanSettings.setting_ev = ev;
            ScanSettings.setting_cameraHeading = csd;
            onMapReloadSetting();
        }
    }

    /// <summary>
    /// Becomes true on the first "takeofflocationaltInFeet" read and is not cleared anywhere in
    /// this class.
    /// </summary>
    public bool groundAltitudeActive = false;
    public float groundAltitude;
    public void readgroundaltitude()
    {
        SFSRoomVariable groundvar = (SFSRoomVariable)myRoom.GetVariable("takeofflocationaltInFeet");
        if(groundvar != null)
        {
            // The variable's integer value is stored as a float, in feet as the variable name
            // states.
            groundAltitude = groundvar.GetIntValue();
            groundAltitudeActive = true;
        }
    }
    /// <summary>
    /// Copies the four field-of-view angles, stored as doubles on the server, into GameManager as
    /// floats.
    /// </summary>
    private void dronefov()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("dronefov");
        if (roomVar == null)
        {
            return;
        }
        var sfso = roomVar.GetSFSObjectValue();
        if (sfso == null)
        {
            return;
        }
        GameManager.fieldOfViewX = (float)sfso.GetDouble("fovh");
        GameManager.fieldOfViewY = (float)sfso.GetDouble("fovv");
        GameManager.zoomFieldOfViewX = (float)sfso.GetDouble("fovhzoom");
        GameManager.zoomFieldOfViewY = (float)sfso.GetDouble("fovvzoom");
        Debug.Log("FOV "+ GameManager.fieldOfViewX+ "  "+ GameManager.fieldOfViewY + " zoom "+ GameManager.zoomFieldOfViewX + " "+ GameManager.zoomFieldOfViewY);
    }
    /// <summary>
    /// The parameters of the "gameState" extension response, requested by OnRoomJoin; this is
    /// separate from the "gameState" room variable that readgamestate handles.
    /// </summary>
    public ISFSObject gameState;
    /// <summary>
    /// Tracks whether the centre video stream is live; "publish" sets it and "done" clears it.
    /// </summary>
    public static bool videoPublished = true;
    /// <summary>
    /// Reads the "video" field: "publish" raises onVideoPublish before setting the flag, and "done"
    /// clears the flag before raising onVideoEnd. Any other value is ignored.
    /// </summary>
    void readgamestate()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("gameState");
        if (roomVar == null)
        {
            return;
        }
        var data = roomVar.GetSFSObjectValue();
        if(data == null)
        { return; }
        String stream = data.GetUtfString("video");
        Debug.Log("stream " + stream);
        if(stream == "publish")
        {
            onVideoPublish.Invoke();
            videoPublished = true;
        }else if( stream == "done")
        {
            videoPublished = false;
            onVideoEnd.Invoke();
        }
    }
    /// <summary>
    /// A status of 1 marks the reference point as set and takes its coordinates. Any other status
    /// clears the flag but leaves the previous coordinates in place.
    /// </summary>
    void readrefpoint()
    {
        Debug.Log("ref Point");
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("refpoint");
        if (roomVar != null)
        {
            var sfso = roomVar.GetSFSObjectValue();
            isRefPointSet = sfso.GetInt("status") == 1;
            if (isRefPointSet)
            {
                refLongitude = sfso.GetDouble("lng");
                refLatitude = sfso.GetDouble("lat");
                Debug.Log("lng " + refLongitude + " lat " + refLatitude);
            }
        }
    }
    public bool isRefPointSet;
    public double refLongitude;
    public double refLatitude;
    /// <summary>
    /// The mission counts as on only when both ids are positive. For example, missionId 4 with
    /// levelId 0 turns it off and raises onReactivateMission. With both positive, the server is
    /// sent "$Unity.msetready" with the room id.
    /// </summary>
    void checkmissionid()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("missionId");
        SFSRoomVariable levelvar = (SFSRoomVariable)myRoom.GetVariable("levelId");
        int levelId = 0;
        int missionvar = 0;
        if (roomVar != null)
        {
            missionvar = roomVar.GetIntValue();
        }
        if (levelvar != null)
        {
            levelId = levelvar.GetIntValue();
        }
        GameManager.isMissionOn = levelId > 0 && missionvar > 0;
        if(levelId >0 &&missionvar >0)
        {
            SFSObject sendObject = new SFSObject();
            sendObject.PutInt("rId", GameManager.GS_room_Id);
            sendExtensionCommand(c_unityMsetready, sendObject, false);
            Debug.Log("msetready sending");
        }
        else
        {
            Debug.Log("mset reactivate");
            onReactivateMission();
        }
    }
    /// <summary>
    /// Updates that arrive before a room is joined are dropped. The routers see the event first,
    /// then each changed name found in roomvarsDict runs its handler. "hstream_res" and
    /// "isFullCommands" are handled separately below.
    /// </summary>
    private void OnRoomVariablesUpdate(BaseEvent evt)
    {
        if (myRoom == null)
        {
            return;
        }
        RoomVariableRouter.Instance.DispatchRoomVarChanges(evt);
        MessageDispatcher.Instance.DispatchRoomVarChanges(evt);
        var changedVars = (List<string>)evt.Params["changedVars"];

        foreach (var item in changedVars)
        {
            if (roomvarsDict.ContainsKey(item))
            {
                roomvarsDict[item]();
            }
        }
        if (changedVars.Contains("hstream_res"))
        {
            readstreamres();
        }
        if (changedVars.Contains("isFullCommands"))
        {
            SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("isFullCommands");
            if (roomVar != null)
            {
                isFullCommands = roomVar.GetIntValue() == 1;
                // isFullCommandsChange is raised only when the variable exists; a removed variable
                // leaves isFullCommands as it was.
                if (isFullCommandsChange != null)
                {
                    isFullCommandsChange();
                }
            }
        }
    }
    /// <summary>
    /// Only the client in the left seat reacts, reading the value through MessageDispatcher rather
    /// than myRoom.
    /// </summary>
    private void pilotLeftType()
    {
        if(GameManager.seatSide == Side.LEFT)
        {
            var type = MessageDispatcher.Instance.GetRoomVariable("left_seat_pilot_type");
            if(type != null)
            {
                string now_pilot_type = type.GetStringValue();
                UpdateCurrentSeatInfo(now_pilot_type);
                Debug.Log("left pilot type "+ now_pilot_type);
            }
        }
    }
    /// <summary>
    /// For the right seat, "pilot" is rewritten to "copilot", so this path can never make the
    /// right-seat client the PILOT.
    /// </summary>
    private void pilotRightType()
    {
        if (GameManager.seatSide == Side.RIGHT)
        {
            var type = MessageDispatcher.Instance.GetRoomVariable("right_seat_pilot_type");
            if (type != null)
            {
                string now_pilot_type = type.GetStringValue();
                if (now_pilot_type == "pilot")
                {
                    now_pilot_type = "copilot";
                }
                UpdateCurrentSeatInfo(now_pilot_type);
                Debug.Log("right pilot type " + now_pilot_type);
            }
        }
    }
    /// <summary>
    /// "pilot" also forces the left seat and turns shareAllCommands on; "copilot" forces the right
    /// seat. "camera" and "observer" only set the role and observer flag, and any other string
    /// changes nothing.
    /// </summary>
    void UpdateCurrentSeatInfo(string now_pilot_type)
    {
        Debug.Log("pilot type "+ now_pilot_type);
        switch (now_pilot_type)
        {
            case "pilot":
                
                GameManager.playerType = CrewRole.PILOT;
                GameManager.iAmLeft = true;
                GameManager.shareAllCommands = true;
                GameManager.isObserver = false;
                GameManager.seatSide = Side.LEFT;
                break;
            case "copilot":
                
                GameManager.playerType = CrewRole.COPILOT;
                GameManager.isObserver = false;
                GameManager.seatSide = Side.RIGHT;
                break;

            case "camera":

                GameManager.playerType = CrewRole.CAMERA_OBSERVER;
                GameManager.isObserver = false;
                break;

            case "observer":

                GameManager.playerType = CrewRole.OBSERVER;
                GameManager.isObserver = true;
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Copies the centre stream's width and height into GameManager; an absent variable leaves them
    /// unchanged.
    /// </summary>
    void readstreamres()
    {
        ISFSObject streamresObj = (ISFSObject)myRoom.GetVariable("hstream_res")?.GetSFSObjectValue();

        if (streamresObj != null)
        {
            GameManager.ctrWidth = streamresObj.GetInt("w");
            GameManager.ctrHeight = streamresObj.GetInt("h");
            Debug.Log("ReadStreamRes " + GameManager.ctrWidth+"  "+GameManager.ctrHeight);
        }
    }

    /// <summary>
    /// The event is raised before GameManager.observerCount is updated, so a subscriber reading
    /// GameManager during the call still sees the old count.
    /// </summary>
    void UpdateObserver()
    {
        var roomVar = myRoom.GetVariable("pilot_observer_count");
        if (roomVar != null)
        {
            var observerCount = roomVar.GetIntValue();
            observerCountChanged(observerCount);
            GameManager.observerCount = observerCount;
        }
    }
    /// <summary>
    /// Same publish/done handling as readgamestate, but driven by the plain string value of
    /// "ctrRtmpUrl".
    /// </summary>
    void UpdateCenterVideo()
    {
        var roomVar = (SFSRoomVariable)myRoom.GetVariable("ctrRtmpUrl");
        if (roomVar != null)
        {
            String stream = roomVar.GetStringValue();
            Debug.Log("stream " + stream);
            if (stream == "publish")
            {
                onVideoPublish.Invoke();
                videoPublished = true;
            }
            else if (stream == "done")
            {
                videoPublished = false;
                onVideoEnd.Invoke();
            }
        }
    }
    /// <summary>
    /// Only the left-seat client writes "control": 0 when pilotReady is true, otherwise 1.
    /// UpdateControl on every client then maps 0 to the left seat and 1 to the right seat.
    /// </summary>
    public void SetPilotStatus(bool pilotReady)
    {
        if (GameManager.iAmLeft)
        {
            GameManager.crewIndex = pilotReady ? 0 : 1;
            var roomVar = new SFSRoomVariable("control", GameManager.crewIndex);

            sfs.Send(new SetRoomVariablesRequest(new[] { roomVar }));
        }
    }
    public void UpdateLeftPilotStatus(int status)
    {
        SFSRoomVariable roomVar = new SFSRoomVariable("leftpilotstatus", status);
        sfs.Send(new SetRoomVariablesRequest(new[] { roomVar }));
    }
    public void UpdateRightPilotStatus(int status)
    {
        SFSRoomVariable roomVar = new SFSRoomVariable("rightpilotstatus", status);
        sfs.Send(new SetRoomVariablesRequest(new[] { roomVar }));
    }
    /// <summary>
    /// crewIndex picks the seat that holds the commands. For example, crewIndex 1 turns
    /// shareAllCommands on only for the right-seat client. An absent variable keeps the previous
    /// crewIndex but still recomputes.
    /// </summary>
    public void UpdateControl()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("control");
        if (roomVar != null)
        {
            GameManager.crewIndex = roomVar.GetIntValue();

        }
        GameManager.shareAllCommands = false;
        if (GameManager.crewIndex == 0 && GameManager.seatSide == Side.LEFT)
        {
            GameManager.shareAllCommands = true;
        }
        if (GameManager.crewIndex == 1 && GameManager.seatSide == Side.RIGHT)
        {
            GameManager.shareAllCommands = true;
        }
        
        onControlPilotChange(GameManager.crewIndex);
        // Only the client now holding the commands publishes whether a headset is present.
        if (GameManager.shareAllCommands)
        {
            var roomvar = new SFSRoomVariable("headSet", OVRTemp.isHmdPresent);
            MessageDispatcher.Instance.SendRoomVariable(roomvar);
        }

    }
    /// <summary>
    /// When the room switches to cockpit mode before the local game state has reached the cockpit,
    /// the ready sequence runs as if the server had sent "READY".
    /// </summary>
    private void UpdateCockpit()
    {
        SFSRoomVariable roomVar = (SFSRoomVariable)myRoom.GetVariable("isCockpit");
        IsCockpit = roomVar.GetBoolValue();
        Debug.Log("UpdateCockpit IsCockpit" + IsCockpit);
        if (IsCockpit && !GameStateManager.instace.IsCockpit())
        {
            NowReadyCheck();
        }
    }
    public bool IsCockpit;
    
    /// <summary>
    /// Sets the local PrivilegeId to 2 before sending, and makes the room variable persistent.
    /// </summary>
    public void SendIsCockpit(bool isCockpit)
    {
        Debug.Log("send  IsCockpit "+ isCockpit);
        sfs.MySelf.PrivilegeId = 2;
        var roomVar = new SFSRoomVariable("isCockpit", isCockpit);
        roomVar.IsPersistent = true;
        sfs.Send(new SetRoomVariablesRequest(new[] { roomVar }));
    }
    private void OnUserVariablesUpdate(BaseEvent evt)
    {
    }
    /// <summary>
    /// Disconnects at once, then logs the error message and every parameter key for diagnosis.
    /// </summary>
    void OnLoginError(BaseEvent evt)
    {
        sfs.Disconnect();
        Debug.Log("OnLoginError " + (string)evt.Params["errorMessage"]);
        foreach (string vString in evt.Params.Keys)
        {
            Debug.Log("key " + vString);
        }
    }
    /// <summary>
    /// Sends a "sghaptics" message with all-zero arrays and one-second durations through
    /// sendCommand, so it only goes out while the room is joined.
    /// </summary>
    public void test()
    {
        SFSObject sfSObject = new SFSObject();
        sfSObject.PutBool("isLeftHand", false);
        int[] array1 = new int[5] { 0,0,0,0,0 };
        sfSObject.PutIntArray("ffb", array1);
        sfSObject.PutDouble("ffbDuration", 1.000);
        int[] array = new int[5] { 0, 0, 0, 0, 0 };
        sfSObject.PutIntArray("buzz", array);
        sfSObject.PutDouble("buzzDuration", 1.000);
        instance.sendCommand("sghaptics", sfSObject);
    }
    /// <summary>
    /// The watchdog fires when pings are on, a room has been joined, and more than 15 seconds
    /// passed since the last ping. For example, a last ping at 100 s fires at 115.1 s.
    /// lastServerPing is then reset, so each later attempt waits another 15 s, and the fourth
    /// attempt calls ResetAll instead of Relogin.
    /// </summary>
    void Update()
    {
        if (serverPingTest)
        {
            if(getserverpin&&Time.time-lastServerPing>15)
            {
                reloginCount++;
                if(reloginCount>3)
                {
                    Debug.Log("failed connect to server");
                    reloginCount = 0;
                    ResetAll();
                    return;
                }
                lastServerPing = Time.time;
                Debug.Log("dissconnect detect");
                onSenseOff();
                // Both branches only log; the disconnect and relogin below run either way.
                if (sfs != null && sfs.IsConnected)
                {
                    Debug.Log("dissconnect login");
                }
                else
                {
                    Debug.Log("dissconnect connect");
                }
                if (sfs != null)
                {
                    sfs.Disconnect();
                }
                // Relogin only builds a new client if the user has clicked login.
                Relogin();
            }
            
            else
            {
                last_compass_count = 0;
            }
        }
        // Required every frame because ThreadSafeMode queues all events until this call; after
        // ResetAll nulls sfs, the old client's queue is never drained.
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }
        if (myRoom == null)
        {
            return;
        }
        // Time spent in the current room; SendAudioCommand sends nothing until it reaches one
        // second.
        roomJoinTime += Time.deltaTime;
    }
    private void OnApplicationQuit()
    {
        Debug.Log("OnApplication Quit smartfox"+Time.time);
    }
    public float roomJoinTime;
    /// <summary>
    /// play is sent as "video_lag" and lag, truncated to int, as "compass". Other clients read them
    /// back in compass_lag into GameManager.video_lag and compass_correction.
    /// </summary>
    public void ReportObserverServers(float lag,float play,int arAlt)
    {
        if(myRoom != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutDouble("video_lag", play);
            sfso.PutInt("compass", (int)lag);
            sfso.PutInt("arAlt", arAlt);
            sfso.PutBool("units", GameManager.isMetric);
            sfs.Send(new PublicMessageRequest("compass_lag", sfso));
        }
    }
    /// <summary>
    /// Sends the tilt with the pan always 0 under "pt_vset"; receivers pass it to
    /// VoiceCommandsManager through panTiltSet.
    /// </summary>
    public void UpdtePT(int tilt)
    {
        if(myRoom != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("tilt", tilt);
            sfso.PutInt("pan", 0);
            sfs.Send(new PublicMessageRequest("pt_vset",sfso));
        }
    }
    /// <summary>
    /// Sends the pan alone under "pt_hset", which receivers handle the same way as "pt_vset".
    /// </summary>
    public void UpdtePan(int pan)
    {
        if(myRoom != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("pan", pan);
            sfs.Send(new PublicMessageRequest("pt_hset", sfso));
        }
    }
    public void resetpanTilt()
    {
        if (myRoom != null)
        {
            sfs.Send(new PublicMessageRequest("pt_reset"));
        }
    }
    public void resetZoom()
    {
        if(myRoom != null)
        {
            sfs.Send(new PublicMessageRequest("reset_zoom")); 
        }
    }
    public void SendZoomIn(int step)
    {
        if (myRoom != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("s", step);
            sfs.Send(new PublicMessageRequest("ZOOM_IN", sfso));
        }
    }
    public void SendZoomOut(int step)
    {
        if (myRoom != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("s", step);
            sfs.Send(new PublicMessageRequest("ZOOM_OUT", sfso));
        }
    }
    /// <summary>
    /// Not gated on the room. Receivers other than the sender, or everyone during a replay, pass id
    /// and op to ButtonManager.OnButtonNotify.
    /// </summary>
    public void triggerButton(int id,int op)
    {
        SFSObject sfso = new SFSObject();
        sfso.PutInt("id", id);
        sfso.PutInt("op", op);
        sfs.Send(new PublicMessageRequest("button", sfso));
    }

    public bool isFullCommands;
    /// <summary>
    /// Sends notifications to all users in the room.
    /// </summary>
    public void sendGameCommand(string commandtype)
    {
        if(myRoom != null)
        {
            sfs.Send(new PublicMessageRequest(commandtype));
        }
    }
    /// <summary>
    /// Clamps to -100..100; for example 150 becomes 100, -130 becomes -100 and 42 stays 42.
    /// </summary>
    int cropInputLevels(int val)
    {
        if (val < -100)
        {
            val = -100;
        }
        else if (val > 100)
        {
            val = 100;
        }
        return val;
    }
    /// <summary>
    /// Camera observers cannot send pitch or throttle, so z and gaz are zeroed. y is negated into
    /// roll. For example, x=30, y=20, z=150 from a pilot sends yaw 30, roll -20 and pitch 100 after
    /// clamping.
    /// </summary>
    public void SendMouseInputs(int x, int y, int z, int gaz)
    {
        if(GameManager.playerType == CrewRole.CAMERA_OBSERVER)
        {
            z = 0;
            gaz = 0;
        }
        if (myRoom != null)
        {
            var sfo = new SFSObject();
            sfo.PutInt("yaw", cropInputLevels(x));
            sfo.PutInt("pitch", cropInputLevels(z));
            sfo.PutInt("roll", cropInputLevels(-y));
            sfo.PutInt("gaz", cropInputLevels(gaz));
            sfo.PutInt("ut", (int)GameManager.playerType);
            sendCommand("multi", sfo);
        }
    }
    /// <summary>
    /// Notifies the server through an extension request and tells the room through "audienceStart",
    /// which raises onAudienceStart on the other clients.
    /// </summary>
    public void SendAudience_feedback(int room_id, int id)
    {
        if (myRoom != null)
        {
            var sfo = new SFSObject();
            sfo.PutInt("rId", room_id);
            sfo.PutInt("id", id);
            sendExtensionCommand(c_Unity_start_audience_feedback, sfo, false);
            sfs.Send(new PublicMessageRequest("audienceStart"));
        }
    }
    /// <summary>
    /// Sends the bunch number as "bId"; receivers raise onTimeMap with it.
    /// </summary>
    public void SendTimeMapCommand(int bunchNo)
    {
        if (myRoom != null)
        {
            var sfso = new SFSObject();
            sfso.PutInt("bId", bunchNo);
            sfs.Send(new PublicMessageRequest("tmap", sfso));
        }
    }

    public void SendOrb()
    {
        if (myRoom != null)
        {
            sfs.Send(new PublicMessageRequest("orb"));
        }
    }

    public void sendPlaceClose()
    {

        if (myRoom != null)
        {
            sfs.Send(new PublicMessageRequest("placeClose"));
        }
    }
    public void OnHelpGame(int active)
    {
        if(myRoom != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("active", active);
            sfs.Send(new PublicMessageRequest("help", sfso));
        }
    }
    public void OnSoundGame(int level)
    {
        if (myRoom != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("level", level);
            sfs.Send(new PublicMessageRequest("sound", sfso));
        }

    }

    /// <summary>
    /// The message text itself carries the data, built as language + ":" + level, so "en" with
    /// level 2 becomes "en:2". It is sent without checking the room.
    /// </summary>
    public void OnLanguageGame(String language, int level)
    {
        sfs.Send(new PublicMessageRequest(language + ":" + level.ToString()));
    }
    public void resetAudio()
    {
        sfs.Send(new PublicMessageRequest("AudioReset"));
    }
    /// <summary>
    /// "t0" makes receiving clients clear isTakeOff and toggle the take-off input state.
    /// </summary>
    public void ResetLanding()
    {
        Debug.Log("landing ");
        sfs.Send(new PublicMessageRequest("t0"));
    }

    /// <summary>
    /// Sends "nh_start" without checking the room.
    /// </summary>
    public void ResetNoHandsLanding()
    {
        Debug.Log("landing ");
        sfs.Send(new PublicMessageRequest("nh_start"));
    }

    /// <summary>
    /// Both recording helpers send their message without checking the room.
    /// </summary>
    public void recordBtn()
    {
        Debug.Log("record ");
        sfs.Send(new PublicMessageRequest("record"));
    }
    public void stopRecordBtn()
    {
        Debug.Log("stoprecord ");
        sfs.Send(new PublicMessageRequest("stoprecord"));
    }

    /// <summary>
    /// Perform logout on button click
    /// </summary>
    public void OnLogoutButtonClick()
    {
        if (sfs != null)
        {
            sfs.Disconnect();
        }
    }
    /// <summary>
    /// On the clean-destroy path, seated players first mark their seat status 0, then the client is
    /// disconnected and dropped. Setting disconnectByuser keeps the resulting connection-lost event
    /// from reporting a drop. Otherwise any remaining client is still disconnected.
    /// </summary>
    void OnDestroy()
    {
        if (doNotCleanDestroy)
        {
            if (sfs != null)
            {
                if (!GameManager.isObserver) //only for player not observer.
                {
                    if (GameManager.seatSide == Side.LEFT)
                    {
                        UpdateLeftPilotStatus(0);
                    }
                    else if (GameManager.seatSide == Side.RIGHT)
                    {
                        UpdateRightPilotStatus(0);
                    }
                }
                sfs.Disconnect();
                sfs = null;
            }
            disconnectByuser = true;
            Debug.Log("Smartfox dissconnect "+Time.time);
        }
        if (sfs != null)
        {
            sfs.Disconnect();
        }
        Debug.Log("Destroy " + Time.time);
    }
    /// <summary>
    /// Returns "" when no room is joined, the id is not in the room, or the user has no "us"
    /// variable.
    /// </summary>
    public string getUserName(int userId)
    {
        if (myRoom != null)
        {
            UserVariable myVar = myRoom.GetUserById(userId)?.GetVariable("us");
            if (myVar != null)
            {
                return myVar.GetSFSObjectValue().GetUtfString("name");
            }
        }
        return "";
    }
    /// <summary>
    /// Messages starting with "video" carry a number after a colon; "video:3" selects part 3, and a
    /// non-number leaves 0. Non-observers always update screen 2. Observers update screen 1 for a
    /// left-seat sender and screen 2 for a right-seat sender.
    /// </summary>
    void HandlePublicMessage(User sender, String text)
    {
        if (text.StartsWith("video"))
        {
            int part = 0;
            Int32.TryParse(text.Split(':')[1], out part);
            if (!GameManager.isObserver || ((UserVariable)sender.GetVariable("us")).GetSFSObjectValue().GetBool("isLeft") == false)
            {
                DroneModelManager.instance.SetScreen2Part(part);
            }
            else
            {
                DroneModelManager.instance.SetScreen1Part(part);
            }
        }
    }
    /// <summary>
    /// Dissconnected from server
    /// </summary>
    /// <param name="evt">Even's parameter contains the reason of the disconnection</param>
    private void OnConnectionLost(BaseEvent evt)
    {
        Debug.Log("OnConnectionLost");
        // Drops caused by quitting or a user-initiated disconnect are not reported.
        if (disconnectByuser || player_can_quit)
        {
            return;
        }
        onSenseOff();
        string reason = (string)evt.Params["reason"];
        Debug.Log("OnConnectionLost reason " + reason);

        // Only a kick ends the session. Other reasons raise onSenseOff and leave reconnection to
        // the ping watchdog in Update, which is still armed if pings were received.
        if (reason == "kick")
        {
            ResetAll();
        }
    }

    /// <summary>
    /// Re-runs the handlers for variables that were already set before this client joined, because
    /// the update event only reports later changes. The centre video check waits three seconds
    /// after the rest.
    /// </summary>
    IEnumerator LoadRoomVariables()
    {
        readgamestate();
        storagedetails();
        boundary_settings();
        extra_settings();
        leftpilotavatar();
        PilotSettings();
        pilotLeftType();
        pilotRightType();
        activeMarkerMissionId();
        appmode();
        yield return new WaitForSeconds(3f);
        UpdateCenterVideo();
    }

    /// <summary>
    /// Tells the web API a replay started for the current flight id; the response is not inspected.
    /// </summary>
    IEnumerator replayStater()
    {
        Debug.Log("Replay video Start:" + Time.time);
        using (UnityWebRequest www = UnityWebRequest.Get(GameManager.GetApiUrl("ReplayStart", GameManager.flightId.ToString())))
        {
            yield return www.SendWebRequest();
        }
    }

    /// <summary>
    /// Wraps the single event object in an "events" array and sends it as a public message, so
    /// nothing is sent until the room is joined.
    /// </summary>
    public void SendEventData(ISFSObject d)
    {
        ISFSObject ev = new SFSObject();
        ISFSArray events = new SFSArray();
        events.AddSFSObject(d);
        ev.PutSFSArray("events", events);
        SmartfoxManager.instance.sendCommand("events", ev);
    }

    /// <summary>
    /// Runs on every join, including rejoins after a reconnect. It arms the watchdog, announces
    /// this client's seat, requests the server state, replays current room variables into local
    /// state, and adds avatars for users already present.
    /// </summary>
    void OnRoomJoin(BaseEvent evt)
    {
        Debug.Log("OnRoomjoin");
        
        // Resetting the ping time stops the watchdog from firing straight after a reconnect;
        // clearing roomCheckLock lets the next "SVS" apply.
        lastServerPing = Time.time;
        roomJoinCount++;
        getserverpin = true;
        roomCheckLock = false;
        Room joinedRoom = (Room)evt.Params["room"];
        myRoom = joinedRoom;
        List<RoomVariable> vars = joinedRoom.GetVariables();
        RoomVariable SFSvar = (RoomVariable)myRoom.GetVariable("isCockpit");
        if (SFSvar != null)
        {
            IsCockpit = SFSvar.GetBoolValue();
            Debug.Log("Room IsCockpit" + IsCockpit);
        }

        // The full game state is only requested in cockpit mode or during a replay; the reply
        // lands in readGameStateResponse.
        if (IsCockpit || GameManager.isReplay)
        {
            ISFSObject sendObject = new SFSObject();
            sendObject.PutInt("rId", GameManager.GS_room_Id);
            sendExtensionCommand(c_unityGamestate, sendObject, false);
            Debug.Log("gamestate req sent");
        }
        else
        {
            Debug.Log("IsCockpit no value  " + vars.Count);
        }
        // Asks the room for the current UI state; the empty "state" field marks this as a request.
        ISFSObject message = new SFSObject();
        message.PutUtfString("id", "get_ui_state");
        message.PutUtfString("type", "update");
        message.PutUtfString("state", "");
        SendEventData(message);

        // Only the left-seat client acts here, turning its current shareAllCommands flag into the
        // shared "control" variable.
        SetPilotStatus(GameManager.shareAllCommands);
        
         if(GameManager.isControlRoomMode)
        {
            ISFSObject sendObject = new SFSObject();
            sendObject.PutInt("rId", GameManager.GS_room_Id);
            sendExtensionCommand(c_unity_sectorpanellist, sendObject, false);
        }

        // Seated players announce status 1 for their side; OnDestroy resets it to 0 on a clean
        // shutdown.
        if (!GameManager.isObserver)
        {
            if (GameManager.seatSide == Side.LEFT)
            {
                UpdateLeftPilotStatus(1);
            }else if (GameManager.seatSide == Side.RIGHT)
            {
                UpdateRightPilotStatus(1);
            }
        }

        // These handlers run immediately; the ones in LoadRoomVariables run from a coroutine, with
        // the centre video check delayed.
        readstreamres();
        scan_settings();
        UpdateControl();
        dronefov();
        readgroundaltitude();
        UpdateObserver();
        readrefpoint();
        ActiveStreamSteio();
        preview();
        alertsstatus();
        gimbalstatus();
        StartCoroutine(LoadRoomVariables());
        // Unlike the update path, commandChange here fires only when full commands are on, with
        // the value wrapped under "s".
        var roomVar = myRoom.GetVariable("isFullCommands");
        if(roomVar != null)
        {
            ISFSObject sfso1 = new SFSObject();
            sfso1.PutInt("s", roomVar.GetIntValue());
            isFullCommands = roomVar.GetIntValue() == 1;
            if(isFullCommands && commandChange!= null)
            {
                commandChange(sfso1);
            }
            Debug.Log(" Room full commadnds  " + roomVar.GetIntValue());
        }
        // A replay announces its flight id, loads both seats' avatars from room variables, assumes
        // take-off has happened, and re-evaluates the auto take-off.
        if(GameManager.isReplay)
        {
            ISFSObject replay = new SFSObject();
            replay.PutInt("flightID", GameManager.flightId);
            sfs.Send(new PublicMessageRequest("replayFlight", replay));
            Debug.Log("replayFlight");
            pilotsLeftAv();
            pilotsRightAv();
            isTakeOff = true;
            ActiveStreamNormal();
        }

        Debug.Log(" my id "+ sfs.MySelf.Id);

        Debug.Log(" room users list ");
        // Existing users with an "us" variable are sorted: an "admin" name raises onAdminChange,
        // observers are skipped, and pilots become the left pilot or right co-pilot avatar
        // depending on "isLeft".
        foreach (var userI in myRoom.UserList)
        {
            if (!userI.IsItMe)
            {
                SFSUserVariable SFSvarUser = (SFSUserVariable)userI.GetVariable("us");
                if (SFSvarUser == null)
                {
                    continue;
                }
                ISFSObject iSFSobjUser = SFSvarUser.GetSFSObjectValue();
                bool ob = iSFSobjUser.GetBool("ob");
                String e_name = iSFSobjUser.GetUtfString("name");
                Debug.Log(userI.Id+" userName " + e_name);
                Debug.Log(userI.Id + " sfso " + iSFSobjUser.ToJson());
                if (e_name == "admin")
                {
                    adminUser = true;
                    onAdminChange(true);
                }
                else if (!ob)
                {
                    int av = iSFSobjUser.GetInt("avatarId");
                    int avtype =0;
                    // "pfType" may be absent, in which case the avatar type defaults to 0.
                    if (iSFSobjUser.ContainsKey("pfType"))
                    {
                        avtype = iSFSobjUser.GetInt("pfType");
                    }
                    if (iSFSobjUser.GetBool("isLeft"))
                    {
                        GameManager.currentPilotNick = iSFSobjUser.GetUtfString("name");
                        GameManager.avatarLeft = av;
                        GameManager.currentPilotId = iSFSobjUser.GetInt("pilotId");
                        if (onAddPilot != null)
                        {
                            onAddPilot(userI.Id, GameManager.currentPilotNick, av,avtype);
                        }
                    }
                    else
                    {
                        GameManager.currentPco_pilotNick = iSFSobjUser.GetUtfString("name");
                        GameManager.avatarRight = av;
                        if (onAddPlane != null)
                        {
                            onAddPlane(userI.Id, GameManager.currentPco_pilotNick, av,avtype);
                        }
                    }
                    if (onPilotPositionRefresh != null)
                    {
                        onPilotPositionRefresh();
                    }
                }
            }
        }

        // Asks the room for its settings once the local state is loaded; the pending marker send
        // follows.
        sfs.Send(new PublicMessageRequest("settings_request"));
        sfsPublicMessages.SendPendingMarkers();
        RoomVariableRouter.Instance.InvokeAllRoomVarHandlers();

        // Only the left-seat client sends "next", here and on every user entry.
        if (GameManager.iAmLeft)
        {
            sfsPublicMessages.sendNext();
        }
        // roomJoinCount reaches 2 on the first rejoin after a reconnect.
        if (roomJoinCount >1)
        {
            OnRelogin();
        }
        // Status 1 reports this connection to the web API; CloseAndExitApp reports status 0 on
        // exit.
        StartCoroutine(getObserverCount(1));
    }
    /// <summary>
    /// Network and HTTP errors are only logged; the coroutine ends either way.
    /// </summary>
    IEnumerator getObserverCount(int st)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(GameManager.GetApiUrl("ConnectionCount", GameManager.serverName + "&type=1" + "&status=" + st)))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("Error");
            }
        }
    }

    void OnRoomJoinError(BaseEvent evt)
    {
        Debug.Log("Room join failed: " + (string)evt.Params["errorMessage"]);
    }
    /// <summary>
    /// Same seat routing as the room-join loop, but the user id comes from the object's "sid" field
    /// rather than a User, because the data arrives in a room variable.
    /// </summary>
    void UpdateAvatar(ISFSObject data ) {

        int av = data.GetInt("avatarId");
        int avtype = 0;
        if (data.ContainsKey("pfType"))
        {
            avtype = data.GetInt("pfType");
        }
        if (data.GetBool("isLeft"))
        {
            GameManager.currentPilotNick = data.GetUtfString("name");
            GameManager.avatarLeft = av;
            if (onAddPilot != null)
            {
                onAddPilot(data.GetInt("sid"), GameManager.currentPilotNick, av,avtype);
            }
        }
        else
        {
            GameManager.currentPco_pilotNick = data.GetUtfString("name");
            GameManager.avatarRight = av;
            if (onAddPlane != null)
            {
                onAddPlane(data.GetInt("sid"), GameManager.currentPco_pilotNick, av,avtype);
            }
        }

        if (onPilotPositionRefresh != null)
        {
            onPilotPositionRefresh();
        }
    }
    /// <summary>
    /// Voice packets ("audiop") are decoded before the sender check, so they are handled whatever
    /// their sender. Every other message from another user goes to HandlePublicMessage.
    /// </summary>
    void OnPrivateMessage(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];

        if(message == "audiop")
        {
            var data = (SFSObject)evt.Params["data"];
            ByteArray bytedata = data.GetByteArray("da");
            int frameNumber = data.GetInt("code");
            int id2 = data.GetInt("sfsUserId");
            voipNetwork.ReceiveVoiceData(frameNumber, bytedata.Bytes, id2);
        }
        if (sender.Id == sfs.MySelf.Id)
        {
            return;
        }
        HandlePublicMessage(sender, message);
    }

    /// <summary>
    /// Extension commands with a handler here return straight after it runs; all others fall
    /// through to the chain in OnExtensionResponse.
    /// </summary>
    void extensionCommands()
    {
        extensionFunctions = new Dictionary<string, ExtensionDelegate>();
        extensionFunctions["mapready"] = mapready;
        extensionFunctions["gameState"] = readGameStateResponse;
        extensionFunctions["sectorPanel"] = sectorPanel;
    }
    /// <summary>
    /// Caches the sector panel list requested in control room mode.
    /// </summary>
    private void sectorPanel(BaseEvent evt)
    {
        sectorSFSO = (SFSObject)evt.Params["params"];
    }

    public static event Action onMapReady = delegate { };
    private void mapready(BaseEvent evt)
    {
        onMapReady();
    }
    /// <summary>
    /// currentRound is the server's round count plus one, so "rc" 0 means round 1. Observed ids are
    /// appended to the existing list. AR object states are only restored when at least one round
    /// has been played.
    /// </summary>
    private void readGameStateResponse(BaseEvent evt)
    {
        gameState = (SFSObject)evt.Params["params"];
        if (gameState == null)
        {
            return;
        }
        DroneMissionState missionState = GameStateManager.instace.droneMissionState;
        if (gameState.ContainsKey("sm"))
        {
            MissionSelection.selectedObject = gameState.GetSFSObject("sm");
        }
        missionState.roundCount = gameState.GetInt("rc");
        GameManager.currentRound = missionState.roundCount + 1;
        missionState.forwardSpeed = gameState.GetFloat("fs");
        missionState.backwardSpeed = gameState.GetFloat("bs");
        missionState.leftSpeed = gameState.GetFloat("ls");
        missionState.rightSpeed = gameState.GetFloat("rs");
        isControlsEnabled = gameState.GetBool("cmds");
        isTakeOff = gameState.GetBool("tf");
        int[] observed = gameState.GetIntArray("obsd");
        if (observed != null)
        {
            missionState.observedIds.AddRange(observed);
        }
        ISFSArray arStates = gameState.GetSFSArray("ARS");
        if (arStates != null && missionState.roundCount != 0)
        {
            for (int i = 0; i < arStates.Size(); i++)
            {
                ISFSObject arObject = arStates.GetSFSObject(i);
                missionState.arObjectStates.Add(arObject.GetInt("aOID"), arObject.GetInt("aOSt"));
            }
        }
    }

    public void SendPushToTalk()
    {
        sendPublicCommand("pushtotalk");
    }
    /// <summary>
    /// When GameManager.userType is 3 the message names myRoom explicitly; for others it is sent
    /// without a room argument.
    /// </summary>
    public void sendPublicCommand(string command)
    {
        if (myRoom == null)
        {
            return;
        }
        if (GameManager.userType == 3)
        {
            sfs.Send(new PublicMessageRequest(command, null, myRoom));
            return;
        }
        sfs.Send(new PublicMessageRequest(command));
    }
    /// <summary>
    /// Unlike sendPublicCommand, this also requires the room to be joined, not just set.
    /// </summary>
    public void sendCommand(string command, ISFSObject data)
    {
        if (myRoom != null && myRoom.IsJoined)
        {
            if (GameManager.userType == 3)
            {
                sfs.Send(new PublicMessageRequest(command, data, myRoom));
                return;
            }
            sfs.Send(new PublicMessageRequest(command, data));
        }
    }
    /// <summary>
    /// When GameManager.userType is 3 the request is scoped to myRoom; otherwise it goes with a
    /// null room. Either way it is dropped before a room is set.
    /// </summary>
    public void sendExtensionCommand(string command, ISFSObject data, bool useUDP)
    {
        if (myRoom == null)
        {
            return;
        }
        if (GameManager.userType == 3)
        {
            instance.sfs.Send(new ExtensionRequest(command, data, myRoom, useUDP));
            return;
        }
        instance.sfs.Send(new ExtensionRequest(command, data, null, useUDP));
    }

    public ISFSObject roomSettings;
    public bool readyStatus = false;
    /// <summary>
    /// Keepalive pings are answered before the room check, because they arrive before and between
    /// joins. Every other command is dropped with an error until a room is joined. Commands found
    /// in extensionFunctions return after their handler; the rest go through the chain below.
    /// </summary>
    void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        // The first ping also switches on the watchdog in Update; every ping moves lastServerPing
        // forward.
        if (cmd == c_unityPING)
        {
            SFSObject tslg = new SFSObject();
            sendExtensionCommand(c_unityPONG, tslg, false);
            serverPingTest = true;
            lastServerPing = Time.time;
            return;
        }
        else if (cmd == "$Udp.PING")
        {
            SFSObject tslg = new SFSObject();
            sendExtensionCommand(c_unity_udpPONG, tslg,true);
            return;
        }
        else if (myRoom == null)
        {
            UnityEngine.Debug.LogError("OnExtensionResponse" + cmd);
            return;
        }
        if (cmd == "startreplayvideo")
        {
            StartCoroutine(replayStater());
        }

        // Every command in a joined room also reaches MessageDispatcher, even those handled below.
        MessageDispatcher.Instance.DispatchCommand(evt);

        if (extensionFunctions.ContainsKey(cmd))
        {
            extensionFunctions[cmd](evt);
            return;
        }
        else if (cmd == "bc"|| cmd == "bc_hh")
        {
            var data = (SFSObject)evt.Params["params"];
            var v = data.GetInt("p");
            var roomId = GameManager.GS_room_Id;
            if(data.ContainsKey("roomId"))
            {
                roomId = data.GetInt("roomId");
            }
            droneBattery(v,roomId);
            return;
        }
        else if (cmd == "$Unity.au")
        {
            var data = (SFSObject)evt.Params["params"];
            var frameNumber = data.GetInt("co");
            var id2 = data.GetInt("uId");
            Vector3 	pos = Vector3.zero;
            if (sfs.MySelf.Id == id2)
            {
                Debug.Log("au not required");
                return;
            }

            if (voipNetwork == null)
            {
                return;
            }
            if (!voiceUsers.Contains(id2))
            {
                User aur = myRoom.GetUserById(id2);
                if (aur == null)
                {
                    return;
                }
                UserVariable myVar = aur.GetVariable("us");
                if (myVar != null)
                {
                    var sfso = myVar.GetSFSObjectValue();
                    bool ob = sfso.GetBool("ob");
                    String e_name = data.GetUtfString("name");
                    if (e_name == "admin" || ob)
                    {
                        pos = new Vector3(0f, 0f, -1f);
                    }
                    else if (sfso.GetBool("isLeft"))
                    {
                        pos = new Vector3(-1f, 0f, 0f);
                    }
                    else
                    {
                        pos = new Vector3(1f, 0f, 0f);
                    }
                }
                byte code = 1;
                if(data.ContainsKey("c"))
                {
                    code = data.GetByte("c");
                }
                CodecSettings s = new CodecSettings((Dissonance.Audio.Codecs.Codec)code, voipNetwork.Codec.FrameSize, voipNetwork.Codec.SampleRate);
                voipNetwork.RaiseSpeechStarted(id2.ToString(), s ,pos);
                voiceUsers.Add(id2);
            }
            voipNetwork.ReceiveVoiceData(frameNumber, data.GetByteArray("da").Bytes, id2);
            return;
        }
        else if(cmd == "$Udp.av")
        {
            
            var data = (SFSObject)evt.Params["params"];
            if (AvatarDataSender.Instance.p2pManager != null)
            {
                AvatarDataSender.Instance.p2pManager.OnUserUdpUpdateAvatar(data);
            }
            return;
        }
        else if (cmd == "daUID")
        {
            var dataUDP = (SFSObject)evt.Params["params"];
            int uid = dataUDP.GetInt("droneAppUserId");
            dataBaseUid = uid;
            Debug.Log(" daUID " + uid);
        }
        else if (cmd == "CMT")
        {
            Debug.Log("ex CMT");
            SFSObject data = (SFSObject)evt.Params["params"];
            if (LiveCommentsManager.instance != null)
            {

                LiveCommentsManager.instance.ShowComment(data.GetUtfString("from"), data.GetUtfString("message"));
            }
        }
        else if (cmd == "TRET")
        {
            SFSObject data = (SFSObject)evt.Params["params"];
            onTwitchPowerUp?.Invoke(data);
        }
        else if(cmd == "AUDFB")
        {
            Debug.Log("AUDFB facebook");
            SFSObject data = (SFSObject)evt.Params["params"];
            onfilterEvent?.Invoke(data);
            onVoteEnded?.Invoke(data);
        }
        else if (cmd == "tourcocktimer")
        {
            SFSObject data = (SFSObject)evt.Params["params"];
            Debug.Log("tourcocktimer");
            ontourcocktimer?.Invoke(data);
        }
        else if (cmd == "RET")
        {
            SFSObject data = (SFSObject)evt.Params["params"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.ShowReaction(data);
            }
            Debug.Log(" angry  "+ data.GetInt("reactions_angry"));
        }
        else if (cmd == "xy")
        {
            var data = (SFSObject)evt.Params["params"];
            current_longitude = data.GetDouble("lng");
            current_latitude = data.GetDouble("lat");
            double cur_feet = data.GetDouble("alt");
            int roomID = data.GetInt("rId");
            // A NaN coordinate drops the whole packet before any state is raised.
            if (double.IsNaN(current_longitude) || double.IsNaN(current_latitude))
            {
                return;
            }
            // The drone's position has reached this client.
            GameStateManager.isConnectedToDrone = true;

            // The server sends metres and this converts to feet; for example 10 m becomes about
            // 32.8 ft. SendUtfCommand sends the inverse.
            current_altitude = (float)cur_feet * 3.28084f;//meter to feet
            if (onBasestationLocal != null)
            {
                onBasestationLocal(current_longitude, current_latitude, current_altitude,roomID);
            }
            altitudeUpdateEvent(current_altitude, roomID);
            if (DroneUIManager.instance != null)
            {
                DroneUIManager.instance.UpdateDronePosition((float)data.GetDouble("x"), (float)data.GetDouble("y"));
                DroneUIManager.instance.UpdateCurrentAltitude(current_altitude);
            }
            // Robot game modes do not receive the altitude callback.
            if (!GameStateManager.IsRobot && onDroneAltitude != null)
           {
                onDroneAltitude((float)current_altitude);
            }

        }
        else if (cmd == "p_xy")
        {
            var data = (SFSObject)evt.Params["params"];
            var bsData = data.GetSFSArray("pilot_xy");
            if ( onDroneLocation != null)
            {

                // Each entry in "pilot_xy" is raised as a separate onDroneLocation call.
                for (int i = 0; i < bsData.Size(); i++)
                {
                    onDroneLocation(bsData.GetSFSObject(i));
                }
            }
        }
        else if (cmd == "s_xyz")
        {
            var data = (SFSObject)evt.Params["params"];
            var distaWithBasestation = (float)data.GetDouble("sD");
            var roomId = GameManager.GS_room_Id;
            if (data.ContainsKey("roomId"))
            {
                roomId = data.GetInt("roomId");
            }
            if (onDroneCommandLocal != null)
            {
                onDroneCommandLocal(distaWithBasestation,roomId);
            }
            speedUpdateEvent((int)distaWithBasestation, roomId);
            if (DroneUIManager.instance != null)
            {
                DroneUIManager.instance.UpdateCurrentSpeed((float)data.GetDouble("speed"));
            }
        }
        // A separate chain, so these checks also run for commands already handled above. Negative
        // seconds are clamped to 0 before listeners see them.
        if (cmd == "timer")
        {
            var data = (SFSObject)evt.Params["params"];
            var seconds = data.GetInt("seconds");
            if (seconds <= 0)
            {
                seconds = 0;
            }
            if (onTimerUpdation != null)
            {
                onTimerUpdation(seconds);
            }
        }
        else if (cmd == "SVS")
        {
            // Only the first "SVS" per room join is applied; later ones are ignored until
            // OnRoomJoin clears the lock.
            if(roomCheckLock)
            {
                return;
            }
            roomCheckLock = true;
            Debug.Log("SVS  ");
            var data = (SFSObject)evt.Params["params"];
            roomSettings = data;

            Debug.Log("AR Light: " + roomSettings.GetDouble("brightness_level") + "    " + roomSettings.GetDouble("angle_above_horizon") + "   " + roomSettings.GetDouble("angle_from_north"));
            // "vlt" and "video_lag_time" both set the video lag, and the latter wins when both are
            // present. Values below 0.1 are raised to 0.1, so 0.05 becomes 0.1.
            if (data.ContainsKey("vlt"))
            {
                GameManager.video_lag = (float)data.GetDouble("vlt");
                if (GameManager.video_lag < 0.1f)
                {
                    GameManager.video_lag = 0.1f;
                }
            }
            if (data.ContainsKey("video_lag_time"))
            {
                GameManager.video_lag = (float)data.GetDouble("video_lag_time");
                if (GameManager.video_lag < 0.1f)
                {
                    GameManager.video_lag = 0.1f;
                }
            }
            if (data.ContainsKey("stream_delay"))
            {
                GameManager.stream_delay =  data.GetInt("stream_delay");
            }
            if (data.ContainsKey("auto_repair_shields_seconds"))
            {
                GameManager.berryTimer = (float)data.GetDouble("auto_repair_shields_seconds");
                Debug.Log("auto_repair_shields_seconds "+ GameManager.berryTimer);
            }
            if(data.ContainsKey("attack_cooldown_time"))
            {
                GameManager.attack_cooldown = (float)data.GetDouble("attack_cooldown_time");
                Debug.Log("attack_cooldown_time " + GameManager.attack_cooldown);
            }
            if(data.ContainsKey("FPZoomLevel"))
            {
                GameManager.FPZoomLevel = (float)data.GetDouble("FPZoomLevel");
                Debug.Log("FPZoomLevel " + GameManager.FPZoomLevel);
            }
        }
        else if (cmd == "NOTREADY")
        {
            readyStatus = false;
        }
        else if (cmd == "READY")
        {
            Debug.Log("ready now");                
            NowReadyCheck();
        }
    }

    /// <summary>
    /// Marks the server ready, re-checks the replay auto take-off, then notifies onCommandReady.
    /// Both "READY" and the cockpit flag in UpdateCockpit lead here.
    /// </summary>
    private void NowReadyCheck()
    {
        readyStatus = true;
        Debug.Log("sending to cokpit");
        CheckAutoTakeOff();
        if (onCommandReady != null)
        {
            onCommandReady();
        }
    }

    /// <summary>
    /// Handlers here run only for messages from other users, or for all messages during a replay,
    /// because OnPublicMessage drops self-sent messages before consulting this table.
    /// </summary>
    void commandFunctions()
    {
        publicMessageDict = new Dictionary<string, PublicMessageDelegate>();

        // "endsession" and "sessionend" both end the session through ResetAll.
        publicMessageDict["endsession"] = sessionend;
        publicMessageDict["sessionstart"] = sessionstart;
        publicMessageDict["sessionend"] = sessionend;
        publicMessageDict["chatchannel"] = chatchannel;
        publicMessageDict["emission"] = emission;
        publicMessageDict["mixer_chat"] = mixer_chat;
        publicMessageDict["ring_pass"] = ring_pass;
        publicMessageDict["compass_lag"] = compass_lag;
        publicMessageDict["follower_compass"] = follower_compass;
        publicMessageDict["presetTab"] = PresetTab;
        publicMessageDict["pt_cur"] = pt_cur;
        publicMessageDict["pt_cur_hh"] = pt_cur;
        publicMessageDict["bc"] = battery;
        publicMessageDict["bc_hh"] = battery;
        publicMessageDict["AddMarker"] = sfsPublicMessages.addMarker;
        publicMessageDict["RemoveMarker"] = sfsPublicMessages.RemoveMarker;
        publicMessageDict["AddMarkerRequest"] = sfsPublicMessages.addDest;
        publicMessageDict["RemoveMarkerRequest"] = sfsPublicMessages.RemoveDest;
        publicMessageDict["MarkerSelect"] = sfsPublicMessages.newSelect;
        publicMessageDict["dest_reached"] = sfsPublicMessages.AutoFlyDestReached;
        publicMessageDict["dest_start"] = sfsPublicMessages.AutoFlyStart;
        publicMessageDict["AllMarkers"] = sfsPublicMessages.OnGetAllMarkers;
        publicMessageDict["recording_status"] = sfsPublicMessages.record_Video;
        publicMessageDict["camera_interval"] = sfsPublicMessages.cameraInterval;
        publicMessageDict["media_card"] =sfsPublicMessages.media_card;
        publicMessageDict["missionload"] = sfsPublicMessages.MissionLoaded;
        publicMessageDict["circle_radius"] = sfsPublicMessages.RadiusData;
        publicMessageDict["locAdres"] = sfsPublicMessages.LocAdres;
        publicMessageDict["ScreenLock"] = sfsPublicMessages.ScreenLock;
        publicMessageDict["scansetsync"] = sfsPublicMessages.scanSetReceive;
        publicMessageDict["settsubsyc"] = sfsPublicMessages.setTimeSub;
        publicMessageDict["capture_count"] = sfsPublicMessages.CountUpdate;
        publicMessageDict["scanmission"] = sfsPublicMessages.scanMission;
        publicMessageDict["scanmissionsync"] = sfsPublicMessages.scanMissionSynk;
        publicMessageDict["droneconnect"] = sfsPublicMessages.registerStream;
        publicMessageDict["multi_dronestatus"] = sfsPublicMessages.streamStartStatus;
        publicMessageDict["multi_missionstatus"] = sfsPublicMessages.MissionStatus;
        publicMessageDict["multi_autopilot"] = sfsPublicMessages.multi_auoipilot;
        publicMessageDict["media_preview"] = sfsPublicMessages.MDRespond;
        publicMessageDict["windwarning"] = sfsPublicMessages.windwarning;
        publicMessageDict["media_stop"] = sfsPublicMessages.streamStopStatus;
        publicMessageDict["media_request_sync"] = sfsPublicMessages.MediaRequestStatus;
        publicMessageDict["TCHAT"] = sfsPublicMessages.TCHAT;
        publicMessageDict["WeatherReport"] = sfsPublicMessages.WeatherReport;
        publicMessageDict["confirm_landing"] = sfsPublicMessages.ConfirmLanding;
        publicMessageDict["returnhome"] = sfsPublicMessages.HomeReturnStatus;
        publicMessageDict["boundarysettingsSync"] = sfsPublicMessages.boundarysettingsSync;
        publicMessageDict["extrasettingsSync"] = sfsPublicMessages.extrasettingsSync;
        publicMessageDict["CrewReady"] = sfsPublicMessages.CrewReady;
    }

    /// <summary>
    /// Created by a field initialiser, which runs before Awake, so commandFunctions can bind its
    /// methods.
    /// </summary>
    public TSfsManager sfsPublicMessages = new TSfsManager();

    public void OnExit()
    {
        Application.Quit();
    }
    /// <summary>
    /// Public-message form of the battery report; it reads the same "p" and optional "roomId" from
    /// "data" and raises the same event as the "bc" extension response.
    /// </summary>
    private void battery(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        var v = data.GetInt("p");
        var roomId = GameManager.GS_room_Id;
        if (data.ContainsKey("roomId"))
        {
            roomId = data.GetInt("roomId");
        }
        droneBattery(v,roomId);
    }

    /// <summary>
    /// When the jump from a to b exceeds 270 degrees, b is shifted by a full turn to stay near a.
    /// For example, a=350, b=10 gives 370, and a=10, b=350 gives -10; smaller jumps return b
    /// unchanged.
    /// </summary>
    float lerpAngles(float a, float b)
    {
        float angDiff = b - a;
        float angle = b;
        if (Mathf.Abs(angDiff) > 270)
        {
            if (angDiff > 0)
            {
                angle = angle - 360;
            }
            else
            {
                angle = angle + 360;
            }
        }
        return angle;
    }

    /// <summary>
    /// Rotation listeners receive the raw tilt, the pitch plus the compass correction, and the
    /// roll. The yaw defaults to 0 and is only taken, and onBasestationCommand only raised, when
    /// "y" is present.
    /// </summary>
    void pt_cur(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        float yaw = 0;
        float pitch = (float)data.GetDouble("p");
        float tilt = (float)data.GetDouble("t");
        float roll = (float)data.GetDouble("r");
        var roomId = GameManager.GS_room_Id;
        if (data.ContainsKey("roomId"))
        {
            roomId = data.GetInt("roomId");
        }
        onBasestationRotation(tilt, pitch + GameManager.compass_correction, roll, roomId);
        if (data.ContainsKey("y"))
        {
            yaw = (float)data.GetDouble("y");
            onBasestationCommand(tilt, yaw, roll);
        }
        // The unwrapped angles are kept as the new reference only when the packet also carries a
        // head translation.
        yaw = lerpAngles(lastYaw, yaw);
        tilt = lerpAngles(lastTilt, tilt);
        roll = lerpAngles(lastRoll, roll);
        if (data.ContainsKey("head_translation"))
        {
            ISFSArray translation = data.GetSFSArray("head_translation");
            float x = GetFloat(translation, 0);
            float y = GetFloat(translation, 1);
            float z = GetFloat(translation, 2);
            // The head translation axes are reordered and one is negated: array entries (x, y, z)
            // are raised as (-y, z, x).
            onHeadTranslation(-y, z, x);
            lastTilt = tilt;
            lastYaw = yaw;
            lastRoll = roll;
            lastRotation = new Vector3(tilt, yaw, roll);
        }
    }

    void panTiltSet(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        if (VoiceCommandsManager.instance != null)
        {
            VoiceCommandsManager.instance.OnPilotGimbalAngleChanged(data);
        }
    }

    void simulationNext(BaseEvent evt)
    {
        if (GameManager.iAmLeft && CockpitLoader.simulationManager != null)
        {
            CockpitLoader.simulationManager.NextStep();
        }
    }

    /// <summary>
    /// Longitude, latitude and altitude go to onBasestationLocal unchanged, while the altitude is
    /// multiplied by 3.28084 for onDroneAltitude; the rotation is raised with roll 0.
    /// </summary>
    void gps_xy(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        double lng = data.GetDouble("lng");
        double lat = data.GetDouble("lat");
        float alt = data.GetFloat("alt");
        float yaw = data.GetFloat("yaw");
        float pitch = data.GetFloat("tilt");
        if (onBasestationLocal != null)
        {
            onBasestationLocal(lng,lat,alt, GameManager.GS_room_Id);
        }
        if (onDroneAltitude != null)
        {
            onDroneAltitude((float)alt * 3.28084f);
        }
        onBasestationRotation(pitch, yaw, 0, GameManager.GS_room_Id);
    }

    public static event Action<ISFSObject> onWindowUpdate = delegate { };
    void PresetTab(BaseEvent evt)
    {
        onWindowUpdate((ISFSObject)evt.Params["data"]);
    }

    public static event Action observerServerCount = delegate { };
    public static event Action unitChangeCompleteEvent = delegate { };
    /// <summary>
    /// Stores the heading the follower view should use.
    /// </summary>
    void follower_compass(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        GameManager.followHeading = data.GetInt("follower_compass");
    }

    /// <summary>
    /// Ignores its own report. It copies video lag, compass correction and AR altitude, raises
    /// unitChangeCompleteEvent only when the unit system actually flips, and always raises
    /// observerServerCount.
    /// </summary>
    void compass_lag(BaseEvent evt)
    {
        if (((User)evt.Params["sender"]).Id == sfs.MySelf.Id)
        {
            return;
        }
        var fData = (SFSObject)evt.Params["data"];
        GameManager.video_lag = (float)fData.GetDouble("video_lag");
        GameManager.compass_correction = fData.GetInt("compass");
        GameManager.arAltitude = fData.GetInt("arAlt");
        var isMetric = fData.GetBool("units");
        if (GameManager.isMetric != isMetric)
        {
            GameManager.isMetric = isMetric;
            unitChangeCompleteEvent();
        }
        observerServerCount();
    }

    /// <summary>
    /// Drone sound logs are played except in game mode "6". The cockpit stick models receive the
    /// packet together with whether it came from this client.
    /// </summary>
    void multiInput(BaseEvent evt)
    {
        ISFSObject data = (SFSObject)evt.Params["data"];
        if (GameStateManager.gameMode != "6" && DroneSoundManager.instace != null)
        {
            DroneSoundManager.instace.PlayLog(data);
        }
        // The 3D cockpit's stick models: own packets to this seat, the other pilot's to the opponent seat.
        if (DroneModelManager.instance != null && DroneModelManager.instance.enabled)
        {
            DroneModelManager.instance.SetControllerDataLive(data, ((User)evt.Params["sender"]).IsItMe);
        }
    }

    public static event Action<ISFSArray, float> ffbLeftEvent = delegate { };
    public static event Action<ISFSArray, float> ffbRightEvent = delegate { };
    public static event Action<ISFSArray, float> buzzLeftEvent = delegate { };
    public static event Action<ISFSArray, float> buzzRightEvent = delegate { };

    public static event Action<ISFSObject> onMixerChat = delegate { };
    public static event Action<int> onPassedRings = delegate { };
    void mixer_chat(BaseEvent evt)
    {
        var data = (SFSObject)evt.Params["data"];
        onMixerChat(data);
    }

    /// <summary>
    /// The sender's own ring passes are ignored except during a replay; everyone else raises
    /// onPassedRings with the ring number.
    /// </summary>
    void ring_pass(BaseEvent evt)
    {
        if( ((User)evt.Params["sender"]).Id == sfs.MySelf.Id)
        {
            if( !GameManager.isReplay )
            {
                return;
            }
        }
        var data = (SFSObject)evt.Params["data"];
        onPassedRings(data.GetInt("rNum"));
         Debug.Log("ring pass");
    }

    void sessionstart(BaseEvent evt)
    {
    }

    /// <summary>
    /// When GameManager.userType is 3, this client's own finish message ends the simulation mission
    /// instead. Otherwise listeners get the data, and SoMissionFinish receives the finisher's id,
    /// name, time (0 when absent) and status. A replay then ends the session.
    /// </summary>
    void emission(BaseEvent evt)
    {
        Debug.Log("emission");
        if ( ((User)evt.Params["sender"]).Id == sfs.MySelf.Id && GameManager.userType == 3)
        {
            CockpitLoader.simulationManager.EndMission();
            return;
        }
        var data = (SFSObject)evt.Params["data"];
        var status = data.GetInt("status");
        RacingController.instance?.OnAddMissionComplete(data);
        onStopTime?.Invoke(data);
        User finisher = (User)evt.Params["sender"];
        SoMissionFinish(finisher.Id, getUserName(finisher.Id), data.ContainsKey("missionTime") ? data.GetInt("missionTime") : 0, status);
        if(GameManager.isReplay)
        {
            ResetAll();
        }
    }
    void sessionend(BaseEvent evt)
    {
        Debug.Log("sessionend");
        ResetAll();
    }

    /// <summary>
    /// Tears the whole session down. doNotCleanDestroy is set before the client is disconnected and
    /// nulled; with sfs null, Update stops processing the old client's queued events. The watchdog
    /// is disarmed, shared game, role and avatar state is cleared, and every active speaker is
    /// stopped before the list is emptied.
    /// </summary>
    private void ResetAll()
    {
        Debug.Log("Reset All");
        GameManager.isReplay = false;
        GameManager.videoRecording = false;
        myRoom = null;
        ARMarkerManager.Instance.ResetMarkers();
        doNotCleanDestroy = true;
        if (sfs!= null)
        {
            sfs.Disconnect();
        }
        sfs = null;
        getserverpin = false;
        serverPingTest = false;
        GameStateManager.instace.resetLevelLoadStatus();
        isTakeOff = false;
        isControlsEnabled = false;
        GameManager.playerType = CrewRole.NONE;
        GameManager.showUseActiveSessionWindows = false;
        GameManager.isObserver = false;
        GameManager.sfsloginOnce = false;
        serverPingTest = false;
        GameManager.ActiveStreamNormal = false;
        AvatarManager.Instance.ClearAvatarData();

        if(GameStateManager.isSynced)
        {
            GameStateManager.instace.droneMissionState = new DroneMissionState();
        }
        GameManager.currentPco_pilotNick = "";
        if(CockpitLoader.instance != null)
        {
            CockpitLoader.instance.isVideoLoaded = false;
        }
        foreach (var item in voiceUsers)
        {
            voipNetwork.RaiseSpeechStopped(item.ToString());
        }
        voiceUsers.Clear();
        ConfigLoader.Reset();
    }

    /// <summary>
    /// The first quit request starts CloseAndExitApp, and the quit is blocked while
    /// doNotCleanDestroy is false. WaitCloseApp then sets it true and calls Application.Quit again,
    /// which this handler then allows.
    /// </summary>
    private bool player_WantsToQuit()
    {
        Debug.Log("Player prevented from quitting."+Time.time);
        if (!player_can_quit)
        {
            CloseAndExitApp();
        }
         return doNotCleanDestroy;
    }

    /// <summary>
    /// Shows the exit screen, reports status 0 to the web API, and quits after the frame ends.
    /// </summary>
    public void CloseAndExitApp()
    {
        Debug.Log("CloseAndExitApp"+Time.time);
        player_can_quit = true;
        exitScreen.SetActive(true);
        Debug.Log("CloseAndExitApp 1" + Time.time);
        StartCoroutine(getObserverCount(0));
        StartCoroutine(WaitCloseApp());
        Debug.Log("CloseAndExitApp 2" + Time.time);
    }

    /// <summary>
    /// Waits for the end of the frame so the exit screen can render before the client reference is
    /// dropped and the quit is repeated.
    /// </summary>
    IEnumerator WaitCloseApp()
    {
        Debug.Log("CloseAPP 1 " + UnityEngine.Time.time);
        yield return new WaitForEndOfFrame();
        doNotCleanDestroy = true;
        sfs = null;
        myRoom = null;
        Application.Quit();
        Debug.Log("CloseAPP 4" + Time.time);
        yield break;
    }

    /// <summary>
    /// Passes the "twitchchannelname" value to GameStateManager.
    /// </summary>
    void chatchannel(BaseEvent evt)
    {

        var data = (SFSObject)evt.Params["data"];
        var pilot_type = data;

        string twitchChannel = pilot_type.GetUtfString("twitchchannelname");
        GameStateManager.instace.setTwitchChannel(twitchChannel);
    }

    /// <summary>
    /// Writes isCockpit as false to the room.
    /// </summary>
    void sessionstartstop(BaseEvent evt)
    {
        Debug.Log("End session");
        SendIsCockpit(false);
    }

    /// <summary>
    /// Messages in the first chain run for every sender, this client included. After that,
    /// self-sent messages are dropped unless replaying, then they go to the dispatchers, the
    /// special cases, the router and publicMessageDict before the long chain below.
    /// </summary>
    void OnPublicMessage(BaseEvent evt)
    {
        if (myRoom == null || sfs.MySelf == null)
        {
            return;
        }
        User sender = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];
        // Ping messages stop here and reach no dispatcher.
        if (message == "UPING")
        {
            return;
        }
        if (message == "multi")
        {
            multiInput(evt);
        }
        else if (message == "pt_vset" || message == "pt_hset")
        {
            panTiltSet(evt);
        }
        else if (message == "startscan")
        {
            sfsPublicMessages.StartScan(evt);
        }
        else if (message == "stopscan")
        {
            sfsPublicMessages.StopScan(evt);
        }
        else if (message == "shoot_photo")
        {
            sfsPublicMessages.shoot_Photo(evt);
        }
        else if (message == "refPoint")
        {
            sfsPublicMessages.RefPoint(evt);
        }
        else if (message == "refPointRemoved")
        {
            sfsPublicMessages.RefPointRemoved(evt);
        }
        else if (message == "dest_cancel")
        {
            sfsPublicMessages.AutoFlyStop(evt);
        }
        else if (message == "gps_lla" || message == "gps_lla_hh")
        {
            ARMarkerManager.Instance.AddPlayerMarker(evt);
        }
        else if (message == "t1" && DroneSoundManager.instace != null)
        {
            DroneSoundManager.instace.PlayLifeLog(message);
        }
        // Self-sent messages would otherwise reapply this client's own commands; during a replay
        // they are processed so recorded traffic plays back.
        if (sender.IsItMe && !GameManager.isReplay)
        {
            return;
        }
        MessageDispatcher.Instance.DispatchMessage(evt);
        // Voice packets return here, so the router and the tables below never see them.
        if (message == "au")
        {
            HandleAudioPacket((SFSObject)evt.Params["data"]);
            return;
        }
        if (message == "haptics")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            onHaptics(data);
        }
        if (message == "sghaptics")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            // "ffb" and "buzz" are independent; each defaults to a one-second duration and uses
            // "isLeftHand" to choose the left or right event.
            if (data.ContainsKey("ffb"))
            {
                ISFSArray ffb = data.GetSFSArray("ffb");
                float duration = 1f;
                if (data.ContainsKey("ffbDuration"))
                {
                    duration = SfsHelpers.GetObjectFloat(data, "ffbDuration");
                }
                if (data.GetBool("isLeftHand"))
                {
                    ffbLeftEvent(ffb, duration);
                }
                else
                {
                    ffbRightEvent(ffb, duration);
                }
            }
            if (data.ContainsKey("buzz"))
            {
                ISFSArray buzz = data.GetSFSArray("buzz");
                float duration = 1f;
                if (data.ContainsKey("buzzDuration"))
                {
                    duration = SfsHelpers.GetObjectFloat(data, "buzzDuration");
                }
                if (data.GetBool("isLeftHand"))
                {
                    buzzLeftEvent(buzz, duration);
                }
                else
                {
                    buzzRightEvent(buzz, duration);
                }
            }
        }
        MessageRouter.Instance.DispatchMessage(evt);
        if (publicMessageDict.ContainsKey(message))
        {
            publicMessageDict[message](evt);
        }
        // Landing or ending the mission completes it locally, clears take-off and controls, stops
        // all sounds, and ends a replay session.
        if (message == "dronelanded" || message == "endmission")
        {
            Debug.Log("End mission");
            GameStateManager.instace.missionComplete();
            isTakeOff = false;
            isControlsEnabled = false;
            SoundManager.instance.StopAll();
            if (GameManager.isReplay)
            {
                ResetAll();
            }
        }
        else if (message == "changeMap")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            if (onChangeMap != null)
            {
                onChangeMap(data);
            }
            return;
        }
        else if (message == "changeMapSize")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            if (onChangeMapSize != null)
            {
                onChangeMapSize(data);
            }
            return;
        }
        else if (message == "audienceStart")
        {
            Debug.Log("audienceStart ");
            if (onAudienceStart != null)
            {
                onAudienceStart();
            }
        }
        else if (message == "tmap")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            if (onTimeMap != null)
            {
                onTimeMap(data.GetInt("bId"));
            }
        }
        else if (message == "help")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            // Help toggles from other users are applied; this client's own are skipped even during
            // a replay.
            if (sender.Id != sfs.MySelf.Id)
            {
                onHelpActive(data.GetInt("active"));
            }
        }
        else if (message == "sound")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            onSoundLevel(data.GetInt("level"));
        }
        else if (message == "placeClose")
        {
            if (onPlaceClose != null)
            {
                onPlaceClose();
            }
        }
        else if (message == "LeaderState")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            if (onLeaderState != null)
            {
                onLeaderState(data);
            }
        }
        else if (message == "shieldsrestore")
        {
            if (RacingController.instance != null)
            {
                RacingController.instance.ResetSheilds();
            }
        }
        else if (message == "warningzone")
        {
            if (GameStateManager.instace.gameState == RoomView.Cockpit)
            {
                WarningMessages.Instance?.showWarningMessage(DroneEvent.BoundaryWarning);
            }
        }
        else if (message == "outofbox")
        {
            if (GameStateManager.instace.gameState == RoomView.Cockpit)
            {
                WarningMessages.Instance?.showWarningMessage(DroneEvent.BoundaryCrossed);
            }
        }
        else if (message == "moveintobox")
        {
            if (GameStateManager.instace.gameState == RoomView.Cockpit)
            {
                WarningMessages.Instance?.showWarningMessage(DroneEvent.MoveintoBox);
            }
        }
        else if (message == "cmdstatus")
        {
            Debug.Log(sender.Id + " public  " + message);
            ISFSObject data = (SFSObject)evt.Params["data"];
            int status = data.GetInt("s");
            isControlsEnabled = status == 1;
            if (commandChange != null)
            {
                commandChange(data);
                if (isControlsEnabled)
                {
                    UpdateControl();
                    return;
                }
                GameManager.shareAllCommands = false;
                onControlPilotChange(GameManager.crewIndex);
            }
            return;
        }
        // Take-off succeeds only with a non-zero "s" and "t" equal to 1; anything else raises
        // onTakeOffFailed. For example, s=1 with t=-1 fails and logs the out-of-initial-distance
        // case. The warning is shown only before the first login completes and while the pilot is
        // ready.
        if (message == "takeoffstatus")
        {
            var data = (SFSObject)evt.Params["data"];
            Debug.Log("takeoff status");
            int status = data.GetInt("s");
            int type = data.GetInt("t");
            if (status != 0 && type == 1)
            {
                isTakeOff = true;
                if (onTakeOff != null)
                {
                    onTakeOff();
                }
                if (!GameManager.sfsloginOnce && GameManager.isPilotReady)
                {
                    WarningMessages.Instance?.showWarningMessage(DroneEvent.Takeoff);
                }
            }
            else
            {
                Debug.Log("takeoff not enabled ");
                if (onTakeOffFailed != null)
                {
                    onTakeOffFailed();
                }
            }
            if (type == -2)
            {
                Debug.Log("takeoff not enabled ");
            }
            else if (type == -1)
            {
                Debug.Log("out of initial distance ");
            }
            else if (type == -3)
            {
                Debug.Log("take off Error ");
            }
        }
        if (message == "avatar")
        {
            return;
        }
        if (message == "sendNext")
        {
            if (onSendNext != null)
            {
                onSendNext();
            }
            return;
        }
        if (message == "DroneState")
        {
            if (onDroneState != null)
            {
                onDroneState((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "inputDisk")
        {
            if (onInputDisk != null)
            {
                onInputDisk((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "mouse")
        {
            if (onMouse != null)
            {
                onMouse((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "crosshair")
        {
            if (onCrosshair != null)
            {
                onCrosshair((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "crosshair2d")
        {
            if (onCrosshair2d != null)
            {
                onCrosshair2d((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "move")
        {
            if (onMove != null)
            {
                onMove((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "preset_change")
        {
            if (onPresetChange != null)
            {
                onPresetChange((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "SelectedWeapon")
        {
            if (onSelectedWeapon != null)
            {
                onSelectedWeapon((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "ARHealth")
        {
            if (onARHealth != null)
            {
                onARHealth((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "energyBall")
        {
            if (onEnergyBall != null)
            {
                onEnergyBall((SFSObject)evt.Params["data"]);
            }
            return;
        }
        if (message == "shoot")
        {
            Debug.Log("shoot");
            if (onShoot != null)
            {
                onShoot((SFSObject)evt.Params["data"]);
            }
            return;
        }
        // Answers an admin status query with this client's role, seat, readiness and passcode.
        // Audio status is always reported as 0, and videoStatus is left out when there is no
        // CockpitLoader.
        if (message == "$Admin.clientStatus")
        {
            bool audioStatus = false;
            ISFSObject response = new SFSObject();
            response.PutInt("clienttype", GameManager.isObserver ? 1 : 0);
            response.PutInt("isleftseat", GameManager.iAmLeft ? 1 : 0);
            response.PutInt("status", GameManager.isPilotReady ? 1 : 0);
            response.PutInt("audioStatus", audioStatus ? 1 : 0);
            if (CockpitLoader.instance != null)
            {
                response.PutInt("videoStatus", CockpitLoader.instance.isVideoLoaded ? 1 : 0);
            }
            response.PutInt("passcode", GameManager.actualPasscode);
            sfs.Send(new PublicMessageRequest("clientStatusResponse", response));
            return;
        }
        // The older voice path identifies the speaker by the message sender and reads the frame
        // from "code", unlike "au", which uses "co" and "uId".
        if (message == "audio")
        {
            var data = (SFSObject)evt.Params["data"];
            ByteArray bytedata = data.GetByteArray("da");
            int frameNumber = data.GetInt("code");
            voipNetwork.ReceiveVoiceData(frameNumber, bytedata.Bytes, sender.Id);
            return;
        }
        // The optional "roomId" overrides the current room id, as in the battery handlers.
        if (message == "rssi")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            int value = data.GetInt("v");
            int roomId = GameManager.GS_room_Id;
            if (data.ContainsKey("roomId"))
            {
                roomId = data.GetInt("roomId");
            }
            rssiBattery(value, roomId);
            Debug.Log("rssi wifi " + value);
            return;
        }
        if (message == "button")
        {
            var data = (SFSObject)evt.Params["data"];
            ButtonManager.instance.OnButtonNotify(data.GetInt("id"), data.GetInt("op"));
            return;
        }
        // The drone sends radians; for example a pitch of 0.5 rad becomes about 28.6 degrees.
        // onDroneRotation receives them in pitch, yaw, roll order.
        if (message == "rpy")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            float pitch = (float)data.GetDouble("pitch") * Mathf.Rad2Deg;
            float roll = (float)data.GetDouble("roll") * Mathf.Rad2Deg;
            float yaw = (float)data.GetDouble("yaw") * Mathf.Rad2Deg;
            if (DroneUIManager.instance != null)
            {
                DroneUIManager.instance.UpdateRollPitch(pitch, roll, yaw);
            }
            if (onDroneRotation != null)
            {
                onDroneRotation(pitch, yaw, roll);
            }
            return;
        }
        if (message == "fc")
        {
            if (DroneModelManager.instance != null)
            {
                DroneModelManager.instance.showEndMessage();
            }
            return;
        }
        if (message == "CMT")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.ShowComment(data.GetUtfString("from"), data.GetUtfString("message"));
            }
            return;
        }
        if (message == "RET")
        {
            ISFSObject data = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.ShowReaction(data);
            }
            return;
        }
        // "t0" continues past this block, but no later check matches it.
        if (message == "t0")
        {
            isTakeOff = false;
            InputCotrol.instance.OntakeOffToggle();
        }
        // "aguc" re-enables the InputCotrol component and "atc" disables it; the flag mirrors the
        // choice even when no InputCotrol exists.
        if (message == "aguc")
        {
            if (InputCotrol.instance != null)
            {
                InputCotrol.instance.enabled = true;
            }
            isInputControlEnabled = true;
            return;
        }
        if (message == "atc")
        {
            if (InputCotrol.instance != null)
            {
                InputCotrol.instance.enabled = false;
            }
            isInputControlEnabled = false;
            return;
        }
    }

    /// <summary>
    /// The first packet from a speaker starts its speech stream at a fixed spatial position:
    /// observers or a sender named "admin" behind at (0,0,-1), the left pilot at (-1,0,0), the
    /// right pilot at (1,0,0). Without a "us" variable the position stays at zero. The codec comes
    /// from "c" (default 1), while frame size and sample rate are taken from the local network.
    /// </summary>
    private void HandleAudioPacket(ISFSObject data)
    {
        ByteArray bytedata = data.GetByteArray("da");
        int frameNumber = data.GetInt("co");
        int userId = data.GetInt("uId");
        Vector3 pos = Vector3.zero;
        if (sfs.MySelf.Id == userId)
        {
            Debug.Log("au not required");
            return;
        }
        if (voipNetwork == null)
        {
            return;
        }
        if (!voiceUsers.Contains(userId))
        {
            User audioUser = myRoom.GetUserById(userId);
            if (audioUser == null)
            {
                return;
            }
            UserVariable userVar = audioUser.GetVariable("us");
            if (userVar != null)
            {
                ISFSObject userData = userVar.GetSFSObjectValue();
                bool ob = userData.GetBool("ob");
                if (data.GetUtfString("name") == "admin" || ob)
                {
                    pos = new Vector3(0f, 0f, -1f);
                }
                else if (userData.GetBool("isLeft"))
                {
                    pos = new Vector3(-1f, 0f, 0f);
                }
                else
                {
                    pos = new Vector3(1f, 0f, 0f);
                }
            }
            byte code = 1;
            if (data.ContainsKey("c"))
            {
                code = data.GetByte("c");
            }
            CodecSettings settings = new CodecSettings((Dissonance.Audio.Codecs.Codec)code, voipNetwork.Codec.FrameSize, voipNetwork.Codec.SampleRate);
            voipNetwork.RaiseSpeechStarted(userId.ToString(), settings, pos);
            voiceUsers.Add(userId);
        }
        voipNetwork.ReceiveVoiceData(frameNumber, bytedata.Bytes, userId);
    }

    /// <summary>
    /// Raises onUserEnterRoom for everyone, then registers other users' avatars by seat just like
    /// the room-join loop. An entering "admin" returns early, so the left-seat resend below is
    /// skipped for that user.
    /// </summary>
    void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        onUserEnterRoom(user);
        if (!user.IsItMe)
        {
            UserVariable userVar = user.GetVariable("us");
            if (userVar != null)
            {
                ISFSObject data = userVar.GetSFSObjectValue();
                bool ob = data.GetBool("ob");
                Debug.Log(user.Id + " enter " + data.ToJson());
                if (data.GetUtfString("name") == "admin")
                {
                    adminUser = true;
                    onAdminChange(true);
                    return;
                }
                if (!ob)
                {
                    int av = data.GetInt("avatarId");
                    int avtype = 0;
                    if (data.ContainsKey("pfType"))
                    {
                        avtype = data.GetInt("pfType");
                    }
                    if (data.GetBool("isLeft"))
                    {
                        GameManager.currentPilotNick = data.GetUtfString("name");
                        GameManager.avatarLeft = av;
                        GameManager.currentPilotId = data.GetInt("pilotId");
                        if (onAddPilot != null)
                        {
                            onAddPilot(user.Id, GameManager.currentPilotNick, av, avtype);
                        }
                    }
                    else
                    {
                        GameManager.currentPco_pilotNick = data.GetUtfString("name");
                        GameManager.avatarRight = av;
                        if (onAddPlane != null)
                        {
                            onAddPlane(user.Id, GameManager.currentPco_pilotNick, av, avtype);
                        }
                    }
                    if (onPilotPositionRefresh != null)
                    {
                        onPilotPositionRefresh();
                    }
                }
            }
        }
        // The left-seat client resends "next" and, once the cockpit exists, the pilot panel state
        // so the newcomer catches up.
        if (GameManager.iAmLeft)
        {
            sfsPublicMessages.sendNext();
            // The shield state lives on the cockpit's pilot panel; before the cockpit there is none to resend.
            PilotCockpitUI.instance?.SendState();
        }
        Debug.Log("User " + user.Name + " entered the room");
    }

    /// <summary>
    /// Does nothing after ResetAll has dropped the client. When this user is the one leaving, only
    /// myRoom is cleared. For another user, the avatar is removed and a pilot's seat is announced
    /// empty, with a departing left pilot also clearing the markers.
    /// </summary>
    void OnUserExitRoom(BaseEvent evt)
    {
        if (sfs == null)
        {
            return;
        }
        User user = (User)evt.Params["user"];
        onUserExitRoom(user);
        Debug.Log(user.Id + "User " + user.Name + " left the room");
        if (user != sfs.MySelf)
        {
            AvatarManager.Instance.RemoveCustomAvatar(user.Id);
            UserVariable userVar = user.GetVariable("us");
            if (userVar != null)
            {
                ISFSObject data = userVar.GetSFSObjectValue();
                bool ob = data.GetBool("ob");
                if (data.GetUtfString("name") == "admin")
                {
                    onAdminChange(false);
                    return;
                }
                if (!ob)
                {
                    int avtype = 0;
                    if (data.ContainsKey("pfType"))
                    {
                        avtype = data.GetInt("pfType");
                    }
                    // Raising onAddPilot with an empty name and avatar 0 tells listeners the left
                    // seat is now vacant.
                    if (data.GetBool("isLeft"))
                    {
                        GameManager.currentPilotNick = "";
                        if (onAddPilot != null)
                        {
                            onAddPilot(user.Id, "", 0, avtype);
                        }
                        onPilotLeaveLeft();
                        ARMarkerManager.Instance.ResetMarkers();
                    }
                    else
                    {
                        GameManager.currentPco_pilotNick = "";
                        if (onAddPlane != null)
                        {
                            onAddPlane(user.Id, "", 0, avtype);
                        }
                    }
                }
            }
        }
        else
        {
            myRoom = null;
        }
        // Stops the speech stream that HandleAudioPacket started for this user, so a later rejoin
        // sets it up again.
        if (voiceUsers.Contains(user.Id))
        {
            voipNetwork.RaiseSpeechStopped(user.Id.ToString());
            voiceUsers.Remove(user.Id);
        }
    }

    /// <summary>
    /// Reports the pass twice: to the server extension for timing, and to the room as "ring_pass"
    /// for the other clients. The pass time is truncated to whole units.
    /// </summary>
    public void SendRingPass(float passtime,int ringNo)
    {
        if (myRoom == null || sfs.MySelf == null)
        {
            return;
        }
        SFSObject sfso = new SFSObject();
        sfso.PutInt("rId", GameManager.GS_room_Id);
        sfso.PutInt("rNum", ringNo);
        sfso.PutInt("tm", (int)passtime);
        sendExtensionCommand(c_Unity_ring_pass_time, sfso, false);
        sfs.Send(new PublicMessageRequest("ring_pass",sfso));
    }

    /// <summary>
    /// Voice sent in the first second after joining is dropped. Each packet carries the frame
    /// number, the sender id and the local codec byte, which receivers use to set up the speaker in
    /// HandleAudioPacket.
    /// </summary>
    public void SendAudioCommand(int frameco,byte[] buffer,bool isUDP)
    {
        if (myRoom == null || sfs.MySelf == null)
        {
            return;
        }
        if(roomJoinTime<1)
        {
            return;
        }
        ISFSObject d = new SFSObject();
        ByteArray byteArrayData = new ByteArray(buffer);
        d.PutByteArray("da", byteArrayData);
        d.PutInt("co", frameco);
        d.PutInt("uId", sfs.MySelf.Id);
        d.PutInt("ut", 1);//audio

        d.PutByte("c", (byte)voipNetwork.Codec.Codec);

        sendCommand("au", d);
    }

    /// <summary>
    /// Sends one voice frame privately to a single user; it arrives in OnPrivateMessage as
    /// "audiop". Nothing here checks the room or the client.
    /// </summary>
    public void SendPrivateAudio(int recipientId, int frameCode, byte[] buffer, bool isUDP)
    {
        ISFSObject d = new SFSObject();
        ByteArray byteArrayData = new ByteArray(buffer);
        d.PutByteArray("da", byteArrayData);
        d.PutInt("code", frameCode);
        d.PutInt("sfsUserId", sfs.MySelf.Id);
        sfs.Send(new PrivateMessageRequest("audiop", recipientId, d));
    }

    /// <summary>
    /// Sends a recorded position (longitude, latitude, altitude in feet) to the room as the drone's "xy", in metres.
    /// </summary>
    public void SendUtfCommand(Vector3 position)
    {
        ISFSObject data = new SFSObject();
        data.PutDouble("lng", position.x);
        data.PutDouble("lat", position.y);
        // Feet are divided by 3.28084 to give metres; for example 328.084 ft becomes 100 m. The
        // "xy" handler multiplies by the same factor on receipt.
        data.PutDouble("alt", position.z / 3.28084f);
        data.PutInt("rId", GameManager.GS_room_Id);
        sendExtensionCommand("xy", data, false);
    }
    /// <summary>
    /// Sends a recorded rotation (tilt, heading, roll) to the room as the drone's "pt_cur".
    /// </summary>
    public void SendRotUtfCommand(Vector3 rotation)
    {
        ISFSObject data = new SFSObject();
        data.PutDouble("t", rotation.x);
        data.PutDouble("p", rotation.y);
        data.PutDouble("r", rotation.z);
        // Uses the "t", "p" and "r" keys that the pt_cur handler reads, so receiving clients apply
        // it as a base station rotation.
        sendCommand("pt_cur", data);
    }
    /// <summary>
    /// These setters raise the local position and rotation events directly, without any server
    /// round trip.
    /// </summary>
    public void SetBasestationPosition(Vector3 position, int roomId)
    {
        if (onBasestationLocal != null)
        {
            onBasestationLocal(position.x, position.y, position.z, roomId);
        }
    }
    public void SetBasestationRotation(Vector3 rotation)
    {
        if (onBasestationRotation != null)
        {
            onBasestationRotation(rotation.x, rotation.y, rotation.z, GameManager.GS_room_Id);
        }
    }
    public void SetDronePosition(Vector3 position, int roomId)
    {
        if (onDroneLocal != null)
        {
            onDroneLocal(position.x, position.y, position.z, roomId);
        }
    }
    public void SetDroneRotation(Vector3 rotation)
    {
        if (onDroneRotationLocal != null)
        {
            onDroneRotationLocal(rotation.x, rotation.y, rotation.z, GameManager.GS_room_Id);
        }
    }

    /// <summary>
    /// Tries float first, then double narrowed to float, then int, each tried after a cast failure
    /// of the previous read. For example, an int 5 stored in the array returns 5f. A failure of the
    /// int read propagates to the caller.
    /// </summary>
    public static float GetFloat(ISFSArray array, int index)
    {
        try
        {
            return array.GetFloat(index);
        }
        catch (InvalidCastException)
        {
            try
            {
                return (float)array.GetDouble(index);
            }
            catch (InvalidCastException)
            {
                return array.GetInt(index);
            }
        }
    }
    /// <summary>
    /// Same fallback order as the array overload, applied to a keyed value.
    /// </summary>
    public static float GetFloat(ISFSObject data, string key)
    {
        try
        {
            return data.GetFloat(key);
        }
        catch (InvalidCastException)
        {
            try
            {
                return (float)data.GetDouble(key);
            }
            catch (InvalidCastException)
            {
                return data.GetInt(key);
            }
        }
    }

    /// <summary>
    /// Extension command names: the server's "$Unity.PING" is answered with "$Unity.PONG", and its
    /// UDP ping with "$Udp.PONG"; the rest name requests sent from this class.
    /// </summary>
    const string c_unityPING = "$Unity.PING";
    const string c_unityPONG = "$Unity.PONG";
    const string c_unity_udpPONG = "$Udp.PONG";
    const string c_unityMsetready = "$Unity.msetready";
    const string c_unityGamestate = "$Unity.gamestate";
    const string c_unity_sectorpanellist = "$Unity.sectorpanellist";
    const string c_Unity_start_audience_feedback = "$Unity.start_audience_feedback";
    const string c_Unity_ring_pass_time = "$Unity.ring_pass_time";
}
