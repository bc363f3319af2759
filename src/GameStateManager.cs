/*
 * Moves the client between the code-entry menu, the mission room, the control room and the
 * cockpit, and holds the session's mode flags and map data. A caller asks for a room through
 * toControlRoom, toCockpit, restartCockpit or toTwitchChat, and changeState records the target,
 * sets the music, hides avatars, covers the screen and starts the map fetch until a map has
 * loaded. Update then steps a small state machine each frame: Intro waits about a second,
 * SceneLoading retries LoadScene until the scene starts, Waiting pauses, SceneSetting places the
 * camera and seat controls, and Outro fades the loading screen out and, for the cockpit, raises
 * GameStartedEvent. The map coroutine copies the server's corner coordinates, scales and first
 * mission into GameManager and downloads the mission objects and two map images. The class also
 * relays stick and voice values to listeners and shows or sends chat messages through the 2D or 3D
 * chat client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using TwitchChat;

public class GameStateManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the object that woke; DontDestroyOnLoad keeps it alive through the scene
    /// loads this class starts.
    /// </summary>
    public static GameStateManager instace;
    public DroneManager droneManager;

    /// <summary>
    /// The chat panel's 3D transform and 2D rect; LoadScene moves and resizes them for the cockpit
    /// or the mission room, and swaps the 2D panel between the two background sprites below.
    /// </summary>
    public Transform twitchTrans;
    public RectTransform twitchTrans2d;
    public Sprite twitchMissionBG;
    public Sprite twitchCockpitBG;
    public GameObject twitchChatTitle;


    // ---------------------       Game Progress Status         -----------------
    public RoomView gameState = RoomView.CodeEntry;
    /// <summary>
    /// nextState is the room last requested through changeState; gameState takes that value when
    /// LoadScene first runs for it, so the two differ only between a request and its first load
    /// attempt.
    /// </summary>
    public RoomView nextState = RoomView.CodeEntry;
    /// <summary>
    /// Mode codes are strings compared against gameMode; the Is* properties below each test one of
    /// them.
    /// </summary>
    public const string MissionMode = "0";
    public const string FreeFlightMode = "1";
    public const string CollectionMode = "2";
    public const string TourismMode = "3";
    public const string DiscoveryMode = "6";
    public const string RobotMode = "9";

    /// <summary>
    /// Static, so it keeps its value across scenes; it starts as free flight.
    /// </summary>
    public static string gameMode = FreeFlightMode;

    public static bool IsRvr = false;

    /// <summary>
    /// Set only at the end of a successful _Load_MapInfo and cleared by resetLevelLoadStatus; while
    /// false, the cockpit and mission room cannot load and each changeState starts another fetch.
    /// </summary>
    public static bool isMapLoaded;

    public static bool IsFreeFlight
    {
        get
        {
            return gameMode == FreeFlightMode;
        }
    }

    public static bool IsDiscovery
    {
        get
        {
            return gameMode == DiscoveryMode;
        }
    }

    public static bool IsMission
    {
        get
        {

            return gameMode == MissionMode;
        }
    }

    public static bool IsTourism
    {
        get
        {
            return gameMode == TourismMode;
        }
    }

    public static bool IsRobot
    {
        get
        {
            return gameMode == RobotMode;
        }
    }

    /// <summary>
    /// Gamepad.current is the Input System's most recently used or added gamepad, so this is true
    /// once any gamepad is present, not only while one is being pressed.
    /// </summary>
    public static bool GamepadUsed
    {
        get
        {
            return Gamepad.current != null;
        }
    }

    /// <summary>
    /// One float per call; used for the roll, pitch and yaw stick values and for the voice levels.
    /// </summary>
    public delegate void VoiceUpdate(float val);
    public event VoiceUpdate updateRollValue;
    public event VoiceUpdate updatePitchValue;
    public event VoiceUpdate updateYawValue;

    /// <summary>
    /// Filled by LoadLogo on a successful download; stays null until then.
    /// </summary>
    public Texture2D logoTexture = null;
    public static string logoStr;



    /// <summary>
    /// Each static event starts with an empty delegate so it can be raised without a null test:
    /// missionComplete raises missionCompleteReload, a map reload raises loadMap, and a loaded sky
    /// image raises getLogo.
    /// </summary>
    public static event Action missionCompleteReload = delegate { };
    public static event Action loadMap = delegate { };
    public static event Action getLogo = delegate { };

    /// <summary>
    /// Loading-screen phases; None means no transition is running, Loading() reports any other
    /// value, and the loading dots animate in every other state.
    /// </summary>
    enum states { None, Intro, SceneLoading, SceneSetting, Outro, Waiting }
    states curState = states.None;
    /// <summary>
    /// Counts up in Intro and down in Waiting and Outro; in Outro it is also the loading screen's
    /// alpha.
    /// </summary>
    float timeCount;
    [SerializeField] GameObject debug;
    /// <summary>
    /// Every chat call in this class uses twitchChatClient2d when GameManager.isTouch2DMode is set,
    /// as Awake sets it, and twitchChatClient otherwise.
    /// </summary>
    [SerializeField] TwitchChat.TwitchChatManager twitchChatClient;
    [SerializeField] TwitchChat.TwitchChatManager twitchChatClient2d;
    [SerializeField] GameObject twitchTextObject;
    [SerializeField] GameObject twitchTextObject2d;
    /// <summary>
    /// Replaced in Awake by LoadingFade's 2D group, so every fade acts on that group.
    /// </summary>
    public CanvasGroup loadingGroup;
    public GameObject mouseIcons;
    public GameObject virtualObject;
    public GameObject droneSound;
    public CockpitLoader cockpitLoader;
    public ClientARObjectManager arObjectManager;
    public Renderer laserBeamRender;
    /// <summary>
    /// The message last shown by showMessageResponse; it is sent to chat when a newer one replaces
    /// it or when toTwitchChat runs, then cleared there.
    /// </summary>
    private string messageString;
    /// <summary>
    /// loadingTextTimer and characterCounter drive the "Loading" dots in Update.
    /// </summary>
    private float loadingTextTimer;
    private int characterCounter = 0;
    public UnityEngine.UI.Text loadingText;
    public GameObject followerDrone;
    public GameObject virtualCamera;
    public Transform mainDrone;

    // game state
    public bool isMissionCompleted = false;
    /// <summary>
    /// Cleared by each changeState, so the cockpit's object loading runs once per transition even
    /// though LoadScene is retried every frame.
    /// </summary>
    public bool ARObjectsLoaded;

    public Dictionary<string, string> messagesTypes = new Dictionary<string, string>();
    /// <summary>
    /// Replaced with a new instance whenever toControlRoom starts a move to the control or mission
    /// room.
    /// </summary>
    public DroneMissionState droneMissionState = new DroneMissionState();

    /// <summary>
    /// Ids of the mission objects in the map's "objectID" field, as ClientARObjectManager builds
    /// them: 3 portal, 4 bunker (oil tank), 5 defence (flame thrower), 6 disk (chakram), 7 ring,
    /// 8 sky defence (missile launcher).
    /// </summary>
    public enum ObjectTypes
    {
        Portal = 3,
        OilTank = 4,
        FlameThrower = 5,
        chakram = 6,
        Ring = 7,
        MissileLauncher = 8
    }

    /// <summary>
    /// Raised once the cockpit has been reached and its loading screen has faded out.
    /// </summary>
    public static event Action GameStartedEvent = delegate { };
    // Listeners redraw when the map centre or scale changes (raised when the server's map-update
    // notice reloads the map), and leave the AR view state (nothing of this edition raises it).
    public static event Action GeoCoordinateUpdated = delegate { };
    public static event Action OnGoToARViewState = delegate { };

    /// <summary>
    /// Voice levels (about 0 to 0.05) of the local microphone and of the left and right pilots,
    /// for the voice indicators.
    /// </summary>
    public event VoiceUpdate LocalPlayerVoiceFloatUpdate;
    public event VoiceUpdate LeftVoiceFloatUpdate;
    public event VoiceUpdate RightVoiceFloatUpdate;

    /// <summary>
    /// True when the sign-in reply marked the session as single player (is_single_player).
    /// </summary>
    public static bool isSinglePlayerMode
    {
        get
        {
            return !GameManager.isMultiplayer;
        }
    }

    // Session flags that callers test; the sign-in and configuration of this edition set none of
    // them, so they keep these values, except droneConfig, set when the room carries extra_settings,
    // isConnectedToDrone, set by the drone's first position ("xy"), and enabbleStaticObjects, set
    // when a race loads its AR objects.
    public static bool IsQuest;
    public static bool IsBeThere;
    public static bool IsPerformanceTracking;   // set by a race sign-in (MainMenu)
    public static bool isFlightPreview;
    public static bool isFreeMode;
    public static bool isFreemodeTour;
    public static bool isPhotoSphere;
    public static bool isConnectedToDrone;
    public static bool iSSiteIgnited;
    public static bool enabbleStaticObjects;
    public static bool disableMIC;
    public static bool droneConfig;
    /// <summary>
    /// When true, warning messages are shown without their voice clip.
    /// </summary>
    public static bool bdfg;
    public static bool isFromWebService;
    public static bool isResource;
    public static bool isVlog;
    public static bool isRestrictedMovement;
    /// <summary>
    /// When true, a reset of the connection also starts a fresh DroneMissionState.
    /// </summary>
    public static bool isSynced;
    public static bool isARMarkerDetected;

    /// <summary>
    /// Geofence progress: the AR objects show once currentGeoFenceState passes
    /// arActivationGeoFenceState; previousGeoFenceState is the sequence of the next ring to collect.
    /// </summary>
    public static int currentGeoFenceState;
    public static int arActivationGeoFenceState;
    public static int previousGeoFenceState;

    /// <summary>
    /// Scale given to fired energy balls and missiles under the AR parent.
    /// </summary>
    public static float defenceObjectsScaleFactor = 1f;



    /// <summary>
    /// Registers the shared instance, keeps it across scene loads, puts the game in 2D touch mode
    /// and shows only the 2D loading canvas, then starts exe.
    /// </summary>
    void Awake()
    {
        instace = this;
        DontDestroyOnLoad(this);

        GameManager.isTouch2DMode = true; 

        loadingGroup = LoadingFade.Instance.loadingGroup2d;
        LoadingFade.Instance.loadingGroup2d.gameObject.SetActive(true);
        LoadingFade.Instance.loadingGroup3d.gameObject.SetActive(false);
        mouseIcons.SetActive (true);

        StartCoroutine (exe());
    }

    // init
    IEnumerator exe()
    {
        // LoadingUtility is told loading is done one second after Awake.
        yield return new WaitForSeconds(1f);
        LoadingUtility.SetLoadDone();   

    }

    /// <summary>
    /// Each move method passes its value to one event only when it has listeners: moveLeft feeds
    /// updateRollValue, moveForward updateYawValue and moveUp updatePitchValue.
    /// </summary>
    public void moveLeft(float a)
    {
        if (updateRollValue != null)
        {
            updateRollValue(a);
        }
    }

    public void moveForward(float a)
    {
        if (updateYawValue != null)
        {
            updateYawValue(a);
        }
    }

    public void moveUp(float a)
    {
        if (updatePitchValue != null)
        {
            updatePitchValue(a);
        }
    }

    /// <summary>
    /// Marks the mission completed, tells the server the pilot left the cockpit when this client is
    /// a control-room host or online, then raises missionCompleteReload. The flag is cleared again
    /// when the cockpit is next entered.
    /// </summary>
    public void missionComplete()
    {
        isMissionCompleted = true;
        if (GameManager.isControlRoomHost || GameManager.onlineFlag)
        {
            SmartfoxManager.instance.SendIsCockpit(false);
        }
        missionCompleteReload();
    }

    /// <summary>
    /// Runs push-to-talk on Left Control and the loading state machine each frame.
    /// </summary>
    void Update()
    {
        // With push-to-talk on, pressing Left Control sets pushToTalkFlag, refreshes the mic UI
        // and notifies the server; releasing clears the flag and refreshes the UI but sends
        // nothing.
        if (GameManager.fcPushToTalk)
        {
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                GameManager.pushToTalkFlag = true;
                UIMic.SendUpdateMicStateEvent();
                SmartfoxManager.instance.SendPushToTalk();
                Debug.Log("push to talk checking mic enabled");
            }
            if (Input.GetKeyUp(KeyCode.LeftControl))
            {
                GameManager.pushToTalkFlag = false;
                UIMic.SendUpdateMicStateEvent();
            }
        }

        // Every 0.5 s characterCounter steps 1, 2, 3, 0, so the text cycles through zero to three
        // dots, two seconds per full cycle; for example, two ticks after "Loading " it reads
        // "Loading ..".
        if (curState != states.None)
        {
            loadingTextTimer += Time.deltaTime;
            if (loadingTextTimer > 0.5f)
            {
                loadingTextTimer = 0f;
                characterCounter++;
                if (characterCounter > 3)
                {
                    characterCounter = 0;
                }

                switch (characterCounter)
                {
                    case 0:
                        LoadingFade.Instance.loading2dText.text = "Loading ";
                        break;
                    case 1:
                        LoadingFade.Instance.loading2dText.text = "Loading .";
                        break;
                    case 2:
                        LoadingFade.Instance.loading2dText.text = "Loading ..";
                        break;
                    case 3:
                        LoadingFade.Instance.loading2dText.text = "Loading ...";
                        break;
                }
            }
        }
        
        switch (curState)
        {
            case states.None:
                break;
            // changeState does not reset timeCount, so Intro counts up from whatever the last
            // phase left: 0 on the first load and just at or below 0 after a finished Outro, which
            // gives about one second.
            case states.Intro:

                timeCount += Time.deltaTime;
                if (timeCount > 1f)
                {                  
                    curState = states.SceneLoading;                    
                }
                break;
            // LoadScene is called every frame until it returns true; then the mission room waits 5
            // s and every other room 1 s in Waiting before SceneSetting.
            case states.SceneLoading:

                if (LoadScene())
                {
                    if (gameState == RoomView.MissionRoom)
                    {
                        curState = states.Waiting;
                        timeCount = 5f;
                    }
                    else
                    {
                        timeCount = 1f;
                        curState = states.Waiting;
                    }
                }
                
                break;
            // Runs for a single frame: frees unused assets, keeps the screen covered, arms Outro
            // with one second, then places the camera. The early returns below skip only the seat
            // buttons; Outro is already set.
            case states.SceneSetting:

                Resources.UnloadUnusedAssets();

                loadingGroup.alpha = 1f;
                timeCount = 1f;
                curState = states.Outro;               

                // changeState parked this rig at x -2000; only the control room and AR mode bring
                // it back to the origin here.
                Transform camT = CameraController.Instance.transform;

                // The control room puts the main camera 200 units up, looking straight down at the
                // ground.
                if (gameState == RoomView.ControlRoom)
                {
                    camT.localPosition = Vector3.zero;
                    camT.rotation = Quaternion.identity;
                    
                    Camera.main.transform.localPosition = new Vector3(0f, 200f, 0f);
                    Camera.main.transform.rotation = Quaternion.Euler(90f, 0f, 0f);// look to ground
                    Debug.Log("camera set");

                    return;
                }

                if (gameState == RoomView.CodeEntry)
                {                  
                    CameraController.Instance.SetControlSettingButton();
                    return;
                }

                if (GameManager.isARMode)
                {
                    camT.localPosition = Vector3.zero;
                }

                // The seat side picks the button set: left gets pilot controls, right screen
                // rotation, back questions and answers.
                switch (GameManager.seatSide)
                {
                    case Side.LEFT:
                        CameraController.Instance.SetPilotControlButton();
                        break;
                    case Side.RIGHT:
                        CameraController.Instance.SetScreenRotationButton();
                        break;
                    case Side.BACK:
                        CameraController.Instance.SetQuestionAndAnswerButton();
                        break;
                }


                break;
            // Counts down from 5 or 1 set by SceneLoading; the 1 written here is replaced by
            // SceneSetting before Outro uses it.
            case states.Waiting:

                timeCount-= Time.deltaTime;
                if(timeCount < 0f)
                {
                    curState = states.SceneSetting;
                    timeCount = 1f;
                }
                break;
            // Alpha equals the time left, so the screen fades from 1 to 0 over one second; 0.25 s
            // in, alpha is about 0.75.
            case states.Outro:

                timeCount -= Time.deltaTime;

                loadingGroup.alpha = timeCount;

                if (timeCount <= 0f)
                {
                    curState = states.None;
                    loadingGroup.alpha = 0f;

                    Debug.Log("enable avatars");
                    AvatarManager.Instance.SetVisible(true);

                    // Only a cockpit arrival enables the left stick and drone sound, clears the
                    // completion flag and, unless this client is the mission-room host, seats the
                    // local avatar: LEFT for a left seat, RIGHT for any other side.
                    if (gameState == RoomView.Cockpit)
                    {
                        RalveLixInputManager.leftStickMovementEnable = true;
                        droneSound.SetActive(true);

                        isMissionCompleted = false;
                        // The way into the cockpit is done: the race's silos may fire from now on.
                        GameManager.IS_ONBOARDING_COMPLETED = true;

                        if(!GameManager.isMissionRoomHost)
                        {
                        if (GameManager.seatSide == Side.LEFT)
                        {
                            AvatarManager.Instance.avatarSeat = "LEFT";
                        }
                        else
                        {
                            AvatarManager.Instance.avatarSeat = "RIGHT";
                        }

                        AvatarManager.Instance.AddLocalCustomAvatar();
                        }

                        GameStartedEvent();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// In control-room mode the target is ControlRoom, otherwise MissionRoom; either move is
    /// skipped when already there or on the way, and only a started move resets the mission state
    /// and the Smartfox game state. The robot-mode notice below is sent even when no move starts.
    /// </summary>
    public void toControlRoom()
    {
        if(GameManager.isControlRoomMode)
        {
            if (nextState != RoomView.ControlRoom && gameState != RoomView.ControlRoom)
            {
                changeState(RoomView.ControlRoom);
                droneMissionState = new DroneMissionState();
                SmartfoxManager.instance.gameState = null;
            }
        }
        else if (nextState != RoomView.MissionRoom && gameState != RoomView.MissionRoom)
        {
            changeState(RoomView.MissionRoom);
            droneMissionState = new DroneMissionState();
            SmartfoxManager.instance.gameState = null;
        }

        if (GameManager.isControlRoomHost && IsRobot)
        {
            SmartfoxManager.instance.SendIsCockpit(false);
        }
    }

    /// <summary>
    /// Always asks for the cockpit; changeState drops a repeat while that load is running. Online
    /// clients tell the server they are in the cockpit.
    /// </summary>
    public void toCockpit()
    {
        changeState(RoomView.Cockpit);
        if (GameManager.onlineFlag)
        {
            SmartfoxManager.instance.SendIsCockpit(true);
        }
    }

    /// <summary>
    /// Sends the pending message, if any, through the active chat client, hides that client, clears
    /// the message and returns to code entry.
    /// </summary>
    public void toTwitchChat()
    {
        if (messageString != null)
        {
            if (GameManager.isTouch2DMode)
            {
                twitchChatClient2d.SendMessageToChat(messageString);
            }
            else
            {
                twitchChatClient.SendMessageToChat(messageString);
            }

            
        }

        if (GameManager.isTouch2DMode)
        {
            twitchChatClient2d.gameObject.SetActive(false);
        }
        else
        {
            twitchChatClient.gameObject.SetActive(false);
        }
        messageString = null;
        Debug.Log("change to code entry");
        changeState(RoomView.CodeEntry);
    }

    /// <summary>
    /// Resets the retry count and reloads the cockpit; the cockpit notice is skipped only for an
    /// offline mission-room host.
    /// </summary>
    public void restartCockpit()
    {
        GameManager.retryCount = 0;
        changeState(RoomView.Cockpit);
        if (!GameManager.isMissionRoomHost || GameManager.onlineFlag)
        {
            SmartfoxManager.instance.SendIsCockpit(true);
        }
    }

    /// <summary>
    /// Only prepares a transition; the scene itself is loaded later by Update through LoadScene. It
    /// sets the music for the target, hides avatars, starts the map fetch if needed, enters Intro,
    /// parks the camera, covers the screen and clears ARObjectsLoaded.
    /// </summary>
    void changeState(RoomView tg)
    {
        Debug.Log("Change State" + tg.ToString());

        // A second request for a transition already under way is ignored, including its sound,
        // camera and loading-screen changes. Once it is done, the same state is loaded again.
        if (tg == nextState && Loading()) return; // already on the way there

        // The debug object follows GameManager.debugMode at every transition.
        debug.SetActive(GameManager.debugMode);

        nextState = tg;

        // Code entry fades music to 0.1; mission room and cockpit fade it to 0 outside mission
        // mode and play their own music at 0.1 in it; the control room leaves music unchanged.
        if(nextState == RoomView.CodeEntry)
        {
            SoundManager.instance.FadeBgMusic(0.1f);
        }
        else if (nextState == RoomView.MissionRoom)
        {
            if (!IsMission)
            {
                SoundManager.instance.FadeBgMusic(0f);
            }
            else
            {
                SoundManager.instance.PlayMissionMusic(0.1f);
            }
        }
        else if (nextState == RoomView.Cockpit)
        {
            if (!IsMission)
            {
                SoundManager.instance.FadeBgMusic(0f);
                SoundManager.instance.FadeBgMusic(0f);
            }
            else
            {
                SoundManager.instance.PlayCockpitMusic(0.1f);
            }
        }

        AvatarManager.Instance.SetVisible(false);

        // The map is fetched on the first transition only. isMapLoaded is set at the end of a
        // successful load, so every transition before that starts another fetch, and a failed
        // fetch is made again while the transition waits.
        if (!isMapLoaded)
            StartCoroutine(_Load_MapInfo());

        //turn screen black
        curState = states.Intro;


        // Set CM camera at the ControlRoom.
        Transform camT = CameraController.Instance.transform;

        // The rig waits here during loading; SceneSetting moves it back to the origin only for the
        // control room and in AR mode.
        camT.localPosition = new Vector3(-2000f, 0.168f, 0.07f);

        camT.rotation = Quaternion.identity;

        loadingGroup.alpha = 0f;

        // The loading screen ends fully opaque; Outro fades it out.
        loadingGroup.alpha = 1f;

        ARObjectsLoaded = false;

        // Virtual objects and drone sound are turned off on the way to the menu or mission room;
        // the cockpit load turns the objects back on.
        if (nextState == RoomView.MissionRoom || nextState == RoomView.CodeEntry)
        {
            virtualObject.SetActive(false);
            droneSound.SetActive(false);
        }
    }

    /// <summary>
    /// True for every room but code entry; it reads gameState, so during a load it reports the room
    /// LoadScene is working on.
    /// </summary>
    public bool IsScene3D()
    {
        if (gameState != RoomView.CodeEntry)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsCockpit()
    {
        return gameState == RoomView.Cockpit;
    }

    /// <summary>
    /// True both while heading to the cockpit and once there.
    /// </summary>
    public bool IsChangingToCockpit()
    {
        return (nextState == RoomView.Cockpit || gameState == RoomView.Cockpit);
    }

    /// <summary>
    /// True from changeState until Outro finishes.
    /// </summary>
    public bool Loading()
    {
        if (curState != states.None) return true;
        else return false;
    }

    public bool GoToOutro()
    {
        if (curState == states.Outro) return true;
        else return false;
    }

    // return true - loaded
    bool LoadScene()
    {
        // Assigned on every attempt, so IsCockpit and IsScene3D report the new room while the
        // cockpit still waits for the map or video. A false return makes Update try again next
        // frame.
        gameState = nextState;

        switch (gameState)
        {
            // Code entry always succeeds: cockpit objects are released, MenuAR loads at once in
            // AR, MenuPC loads asynchronously otherwise, and the chat client is hidden.
            case RoomView.CodeEntry:
                HapticsManager.isInsideCockpit = false;
                Debug.Log("loading code entry ");
                cockpitLoader.ReleaseObjects();

                if (XRManager.xrType == XRType.AR)
                {
                    SceneManager.LoadScene("MenuAR");
                }
                else
                {
                    SceneManager.LoadSceneAsync("MenuPC");
                }

                

                if (GameManager.isTouch2DMode)
                {
                    twitchChatClient2d.gameObject.SetActive(false);
                }
                else
                {
                    twitchChatClient.gameObject.SetActive(false);
                }

                return true;
            // The cockpit passes three gates: map loaded with ConfigLoader.bcxy set, a one-time
            // object load, then the cockpit video. Until isVideoLoaded it falls through to false,
            // showing the error code on loadingText if the video failed.
            case RoomView.Cockpit:

                if (!isMapLoaded || !ConfigLoader.bcxy)
                    return false;

                if (!ARObjectsLoaded)
                {
                    virtualObject.SetActive(true);
                    arObjectManager.Load();
                    // Cockpit objects load always offline, and online only when
                    // GameManager.isMissionOn.
                    if (!GameManager.onlineFlag)
                    {
                        cockpitLoader.Load();
                    }
                    else
                    {
                        if (GameManager.isMissionOn)
                        {
                            cockpitLoader.Load();
                        }
                    }
                    
                    ARObjectsLoaded = true;
                }

                if (CockpitLoader.instance.isVideoLoaded)
                {
                    // The chat panel is made smaller, its background and title hidden (2D), or
                    // placed beside the cockpit (3D).
                    if (GameManager.isTouch2DMode)
                    {
                        twitchTrans2d.anchoredPosition = new Vector2(-767f, -430f);
                        twitchTrans2d.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                        twitchTrans2d.GetComponent<Image>().sprite = twitchCockpitBG;
                        twitchTrans2d.GetComponent<Image>().enabled = false;
                        twitchChatTitle.SetActive(false);
                        twitchTrans2d.sizeDelta = new Vector2(636.5f, 359f);
                    }
                    else
                    {
                        twitchTrans.position = new Vector3(2.68f, 0.2396859f, 0.067f);
                        twitchTrans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        twitchTrans.rotation = Quaternion.Euler(0, 88.6f, 0);
                    }

                    SceneManager.LoadScene("cockpit");

                    GameManager.cockpitViewFlag = true;

                    HapticsManager.isInsideCockpit = true;

                    isMissionCompleted = false;

                    return true;
                }
                else
                {
                    if (CockpitLoader.instance.isVideoLoadError)
                    {
                        loadingText.text = "Video loading Error " + CockpitLoader.instance.videoErrorCode.ToString();
                    }
                }

                break;
            // The mission room also waits for the map and ConfigLoader.bcxy, then releases cockpit
            // objects. In 2D mode the panel gets the mission background and title, and boss mode
            // loads the 3D "mission" scene with the 3D panel placed, otherwise "mission2d";
            // outside 2D, AR loads BriefingRoomAR and the rest "mission".
            case RoomView.MissionRoom:
                HapticsManager.isInsideCockpit = false;

                if (!isMapLoaded || !ConfigLoader.bcxy)
                    return false;

                cockpitLoader.ReleaseObjects();

                GameManager.cockpitViewFlag = false;

                if (GameManager.isTouch2DMode)
                {
                    twitchTrans2d.anchoredPosition = new Vector2(654f, -339f);
                    twitchTrans2d.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    twitchTrans2d.GetComponent<Image>().sprite = twitchMissionBG;
                    twitchTrans2d.GetComponent<Image>().enabled = true;
                    twitchChatTitle.SetActive(true);
                    twitchTrans2d.sizeDelta = new Vector2(594f, 403f);
                    if (GameManager.bossMode)
                    {
                        twitchTrans.position = new Vector3(2.79f, 0.363f, 1.77f);
                        twitchTrans.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                        twitchTrans.rotation = Quaternion.Euler(0, 65f, 0);
                        SceneManager.LoadScene("mission");
                    }
                    else
                    {
                        SceneManager.LoadScene("mission2d");
                    }
                }
                else
                {
                    twitchTrans.position = new Vector3(2.79f, 0.363f, 1.77f);
                    twitchTrans.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    twitchTrans.rotation = Quaternion.Euler(0, 65f, 0);

                    if (XRManager.xrType == XRType.AR)
                    {
                        SceneManager.LoadScene("BriefingRoomAR");
                    }
                    else
                    {
                        SceneManager.LoadScene("mission");
                    }
                }


                return true;
            // The control room loads without waiting for the map.
            case RoomView.ControlRoom:
                HapticsManager.isInsideCockpit = false;

                cockpitLoader.ReleaseObjects();

                SceneManager.LoadScene("ControlRoom");

                return true;
        }


        


        // Reached when the cockpit still waits for its video, or for a RoomView value not handled
        // above.
        return false;
    }

    /// <summary>
    /// Asks the map service for this room; the time appended to the query makes every request URL
    /// different.
    /// </summary>
    IEnumerator _Load_MapInfo()
    {

        UnityEngine.Debug.Log("loading Map data");
        string requestUrl = GameManager.GetApiUrl("Map", GameManager.GS_room_Id.ToString() + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
        UnityEngine.Debug.Log("loading Map data " + requestUrl);
        WWW www = new WWW(requestUrl);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string jsonString = www.text;

            JSONObject newMap = new JSONObject(jsonString);

            UnityEngine.Debug.Log(jsonString);

            UnityEngine.Debug.Log("loading Map result  " + newMap["success"].n.ToString());

            // Every later step, including the mset command and isMapLoaded, depends on success
            // being 1. On any other value or an HTTP error, nothing is stored and the map is
            // fetched again while a transition waits for it, or at the next transition.
            if ((int)newMap["success"].n == 1)
            {
                // The new MissionData becomes GameManager.curMission first, so the image downloads
                // below write into it.
                MissionData missionData = new MissionData();
                GameManager.curMission = missionData;
                missionData.mapData = newMap;

                // sound
                if (!IsMission)
                {
                    SoundManager.instance.FadeBgMusic(0f);
                }
                if(gameMode == FreeFlightMode)
                {
                    GameManager.isFreeFlight = true;
                    SoundManager.instance.FadeBgMusic(0f);
                    SoundManager.instance.FadeBgMusic(0f);
                }

                // tl and bl hold the top-left longitude and latitude, tr and br the top-right
                // ones, and t_b_lon and t_b_lat the bottom-right ones. TryParse leaves 0 for a
                // missing or unreadable value.
                double tl, bl, tr, br;
                tl = tr = bl = br = 0;


                double.TryParse(newMap["info"][0]["top_left"]["longitude"].str, out tl);
                double.TryParse(newMap["info"][0]["top_left"]["latitude"].str, out bl);
                double.TryParse(newMap["info"][0]["top_right"]["longitude"].str, out tr);
                double.TryParse(newMap["info"][0]["top_right"]["latitude"].str, out br);

                double t_b_lat, t_b_lon;
                double.TryParse(newMap["info"][0]["bottom_right"]["longitude"].str, out t_b_lon);
                double.TryParse(newMap["info"][0]["bottom_right"]["latitude"].str, out t_b_lat);

                // The centre is the midpoint of the top-left and bottom-right corners: longitudes
                // 10.00 and 10.02 give 10.01, latitudes 50.01 and 50.00 give 50.005.
                GameManager.CenterLongitude = missionData.center_lon = (float)((t_b_lon + tl) / 2); // longitude
                GameManager.CenterLatitude = missionData.center_lat = (float)((t_b_lat + bl) / 2); // latitude

                UnityEngine.Debug.Log("center lat" + missionData.center_lat.ToString() + " lon " + missionData.center_lon.ToString());

                // Minimum longitude and maximum latitude come from the top-left corner, maximum
                // longitude and minimum latitude from the bottom-right; the south-west values
                // repeat the minimums.
                GameManager.minLongitude = GameManager.southWestLongitude = missionData.topLeftLon = tl;
                GameManager.maxLatitude = missionData.topLeftLat = bl;
                GameManager.maxLongitude = missionData.bottomRightLon = t_b_lon;
                GameManager.minLatitude = GameManager.southWestLatitude = missionData.bottomRightLat = t_b_lat;

                double.TryParse(newMap["info"][0]["takeoff_lat"].str, out missionData.takeoff_lat);
                double.TryParse(newMap["info"][0]["takeoff_lng"].str, out missionData.takeoff_lon);

                // Width is measured from the top-left to the top-right corner and height from the
                // top-right to the bottom-right corner, in the units exchangeRatePopUp returns.
                float mapWidth = exchangeRatePopUp((float)tl, (float)bl, (float)tr, (float)br);
                float mapHeight = exchangeRatePopUp((float)tr, (float)br, (float)t_b_lon, (float)t_b_lat);

                // Scale is map size over coordinate span, with X negated: a width of 1000 over a
                // longitude span of 0.01 gives -100000, and a height of 1000 over a latitude span
                // of -0.01 gives -100000. Equal corners give a zero span and an infinite scale.
                GameManager.CenterScaleX = GameManager.longitudeToPixel = missionData.exchangeRate_X_TL = (float)-(mapWidth / (t_b_lon - tl));
                GameManager.CenterScaleY = GameManager.latitudeToPixel = missionData.exchangeRate_Y_TL = (float)(mapHeight / (t_b_lat - bl));

                // These rates use MissionData's static mapWidth and mapHeight rather than the
                // measured sizes above.
                missionData.exchangeRate_X_BR = (float)-(MissionData.mapWidth / (missionData.bottomRightLon - missionData.topLeftLon));
                missionData.exchangeRate_Y_BR = (float)(MissionData.mapHeight / (missionData.bottomRightLat - missionData.topLeftLat));

                UnityEngine.Debug.Log("length breadth " + mapWidth.ToString() + "   " + mapHeight.ToString());


                // Both declinations and the ground level stay 0 when missing or unreadable; the
                // ground level is truncated to an int, so 12.7 becomes 12.
                float f_magneticDeclination = 0;
                float f_magneticDeclination_follower = 0;

                float.TryParse(newMap["info"][0]["magnetic_declination"].str, out f_magneticDeclination);
                UnityEngine.Debug.Log("magnetic_declination " + f_magneticDeclination.ToString());
                float.TryParse(newMap["info"][0]["magnetic_declination_follower"].str, out f_magneticDeclination_follower);

                GameManager.magneticDeclination = f_magneticDeclination;

                float f_groundLevel = 0f;
                float.TryParse(newMap["info"][0]["ground_level"].str, out f_groundLevel);

                GameManager.groundLevel = (int)f_groundLevel;

                GameManager.followerMagneticDeclination = f_magneticDeclination_follower;


                // Only the first mission in the list is used; with an empty list, selectedMission
                // keeps whatever value it had.
                if (newMap["info"][0]["missions"].Count > 0)

                {
                    // The objects file is downloaded to completion before the map images, since
                    // yielding an IEnumerator inside a coroutine runs it as a nested coroutine. An
                    // unreadable missionID leaves 0.
                    MissionDisplayInfo info = new MissionDisplayInfo();

                    GameManager.selectedMission = info;

                    info.missionName = newMap["info"][0]["missions"][0]["mission_name"].str;
                    info.missionDescription = newMap["info"][0]["missions"][0]["mission_description"].str;
                    int.TryParse(newMap["info"][0]["missions"][0]["missionID"].str, out info.missionId);

                    // download objects
                    yield return Load_RealMissionObject(newMap["info"][0]["missions"][0]["json_link"].str);

                    UnityEngine.Debug.Log("mission ID" + info.missionName);

                }

                // The sky image, then the ground image, is awaited; a failed image download still
                // lets isMapLoaded be set.
                yield return LoadSkyNode(newMap["info"][0]["map_satellite_download_link"].str);
                yield return LoadGroundNode(newMap["info"][0]["map_download_link"].str);

                isMapLoaded = true;
                // The map's corners fence the flight area; once they are known, the drone is inside
                // it and the mission's AR objects pass their activation state (0).
                currentGeoFenceState = 1;

                // Each successful load adds ReloadMapInfo to the reload notice once more.
                SmartfoxManager.onMapReloadSetting += ReloadMapInfo;

                // Online clients report the mission id, lId 1 and the room id with the mset
                // command.
                if (GameManager.onlineFlag)
                {
                    ISFSObject sfso = new SFSObject();

                    sfso.PutInt("mId", GameManager.selectedMission.missionId);
                    sfso.PutInt("lId", 1);
                    sfso.PutInt("rId", GameManager.GS_room_Id);

                    SmartfoxManager.instance.sendExtensionCommand("$Unity.mset", sfso, false);
                }

                // For both being hosts.
                if (MainMenu.directCockpitflag && GameManager.seatSide == Side.LEFT)
                {
                    // A left-seat client entering the cockpit directly sends mset too and
                    // announces CrewReady; when also online, mset goes out twice.
                    ISFSObject sfso = new SFSObject();

                    sfso.PutInt("mId", GameManager.selectedMission.missionId);
                    sfso.PutInt("lId", 1);
                    sfso.PutInt("rId", GameManager.GS_room_Id);

                    SmartfoxManager.instance.sendExtensionCommand("$Unity.mset", sfso, false);
                    SmartfoxManager.instance.sendPublicCommand("CrewReady");
                }
            }

            newMap = null;
        }
        else
        {
            UnityEngine.Debug.Log("loading Map failed");
        }
        // A failed or unsuccessful fetch is made again a second later while a transition still
        // waits for the map.
        if (!isMapLoaded && Loading())
        {
            yield return new WaitForSeconds(1f);
            StartCoroutine(_Load_MapInfo());
        }
    }

    public void ReloadMapInfo()
    {
        StartCoroutine(_Reload_MapInfo());
    }

    /// <summary>
    /// Repeats the fetch and corner maths of _Load_MapInfo but does not wait for the images, keeps
    /// the mission, declinations and ground level, leaves isMapLoaded alone and does not retry on
    /// failure; on success it raises GeoCoordinateUpdated and loadMap.
    /// </summary>
    IEnumerator _Reload_MapInfo()
    {
        UnityEngine.Debug.Log("Reloading map data");
        WWW www = new WWW(GameManager.GetApiUrl("Map", GameManager.GS_room_Id.ToString() + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")));
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            string jsonString = www.text;
            JSONObject newMap = new JSONObject(jsonString);
            UnityEngine.Debug.Log(jsonString);
            UnityEngine.Debug.Log("result  " + newMap["success"].n.ToString());
            if ((int)newMap["success"].n == 1)
            {
                // Each image coroutine waits for its download before writing, so the texture lands
                // in the MissionData assigned just below.
                StartCoroutine(LoadSkyNode(newMap["info"][0]["map_satellite_download_link"].str));
                StartCoroutine(LoadGroundNode(newMap["info"][0]["map_download_link"].str));

                MissionData missionData = new MissionData();
                GameManager.curMission = missionData;
                missionData.mapData = newMap;

                double tl, bl, tr, br;
                tl = tr = bl = br = 0;


                double.TryParse(newMap["info"][0]["top_left"]["longitude"].str, out tl);
                double.TryParse(newMap["info"][0]["top_left"]["latitude"].str, out bl);
                double.TryParse(newMap["info"][0]["top_right"]["longitude"].str, out tr);
                double.TryParse(newMap["info"][0]["top_right"]["latitude"].str, out br);

                double t_b_lat, t_b_lon;
                double.TryParse(newMap["info"][0]["bottom_right"]["longitude"].str, out t_b_lon);
                double.TryParse(newMap["info"][0]["bottom_right"]["latitude"].str, out t_b_lat);

                GameManager.CenterLongitude = missionData.center_lon = (float)((t_b_lon + tl) / 2); // longitude
                GameManager.CenterLatitude = missionData.center_lat = (float)((t_b_lat + bl) / 2); // latitude

                GameManager.minLongitude = GameManager.southWestLongitude = missionData.topLeftLon = tl;
                GameManager.maxLatitude = missionData.topLeftLat = bl;
                GameManager.maxLongitude = missionData.bottomRightLon = t_b_lon;
                GameManager.minLatitude = GameManager.southWestLatitude = missionData.bottomRightLat = t_b_lat;

                double.TryParse(newMap["info"][0]["takeoff_lat"].str, out missionData.takeoff_lat);
                double.TryParse(newMap["info"][0]["takeoff_lng"].str, out missionData.takeoff_lon);

                float mapWidth = exchangeRatePopUp((float)tl, (float)bl, (float)tr, (float)br);
                float mapHeight = exchangeRatePopUp((float)tr, (float)br, (float)t_b_lon, (float)t_b_lat);

                GameManager.CenterScaleX = GameManager.longitudeToPixel = missionData.exchangeRate_X_TL = (float)-(mapWidth / (t_b_lon - tl));
                GameManager.CenterScaleY = GameManager.latitudeToPixel = missionData.exchangeRate_Y_TL = (float)(mapHeight / (t_b_lat - bl));

                missionData.exchangeRate_X_BR = (float)-(MissionData.mapWidth / (missionData.bottomRightLon - missionData.topLeftLon));
                missionData.exchangeRate_Y_BR = (float)(MissionData.mapHeight / (missionData.bottomRightLat - missionData.topLeftLat));

                GeoCoordinateUpdated();
                loadMap();
            }
        }
    }

    /// <summary>
    /// Takes two points as (longitude, latitude), the order callers use. The longitude difference
    /// is scaled by the cosine of the first latitude before the straight-line distance is taken:
    /// from (10.00, 60) to (10.01, 60), cos 60 is 0.5, so 0.01 × 0.5 = 0.005, times 364173 is about
    /// 1820.9.
    /// </summary>
    float exchangeRatePopUp(float lat_from, float lon_from, float lat_to, float lon_to)
    {
        float l = Mathf.Cos(lon_from * Mathf.PI / 180);
        float lon_dif = (lat_to - lat_from) * l;
        float lat_dif = lon_to - lon_from;
        // length of [from-to] on the earth
        return (float)(Mathf.Sqrt((lon_dif * lon_dif) + (lat_dif * lat_dif)) * 364173f);
    }

    /// <summary>
    /// On success stores the whole file as GameManager.realMissionData and its "objects" on the
    /// selected mission; the time limit changes only when the file has missionTimeLimit. On an HTTP
    /// error nothing changes.
    /// </summary>
    IEnumerator Load_RealMissionObject(string dataLink)
    {
        UnityEngine.Debug.Log("load objects " + dataLink);

        WWW www = new WWW(dataLink);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string jsonString = www.text;

            UnityEngine.Debug.Log("load objects " + jsonString);

            JSONObject missionObjectData = new JSONObject(jsonString);

            GameManager.realMissionData =  missionObjectData;

            if( missionObjectData.HasField("missionTimeLimit"))
            {
                GameManager.selectedMission.missionTimeLimit = (int)missionObjectData["missionTimeLimit"].i;
            }
            GameManager.selectedMission.missionObjects = missionObjectData["objects"];

            if(DebugText.instance!=null)
                DebugText.instance.UpdateText(jsonString);

        }


    }

    /// <summary>
    /// Stores the sky image on the current mission and raises getLogo, only when the download
    /// succeeds.
    /// </summary>
    IEnumerator LoadSkyNode(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            GameManager.curMission.img_sky = www.texture;

            getLogo();
        }
    }

    /// <summary>
    /// Stores the ground image on the current mission when the download succeeds; a failure leaves
    /// the old value.
    /// </summary>
    IEnumerator LoadGroundNode(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
            GameManager.curMission.img_ground = www.texture;
    }

    public void DownloadLogo(string url)
    {
        StartCoroutine(LoadLogo(url));
    }

    /// <summary>
    /// On a failed download logoTexture keeps its previous value.
    /// </summary>
    IEnumerator LoadLogo(string url)
    {
        WWW www = new WWW(url);

        yield return www;
        if (string.IsNullOrEmpty(www.error))
            logoTexture = www.texture;
    }

    /// <summary>
    /// Outside AR, shows the active chat client and hides its text object.
    /// </summary>
    public void showMessageText()
    {
        if (GameManager.isARMode) return;

        if (GameManager.isTouch2DMode)
        {
            twitchChatClient2d.gameObject.SetActive(true);
            twitchTextObject2d.SetActive(false);
        }
        else
        {
            twitchChatClient.gameObject.SetActive(true);
            twitchTextObject.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the active chat client but leaves its text object as it is.
    /// </summary>
    public void refuseMessage()
    {
        if (GameManager.isTouch2DMode)
        {
            twitchChatClient2d.gameObject.SetActive(true);
        }
        else
        {
            twitchChatClient.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Outside AR, sends the still-pending message before showing the new one, so each message goes
    /// to chat when it is replaced: show A, then B, and A is sent while B is shown and pending.
    /// </summary>
    public void showMessageResponse(string message )
    {
        if (GameManager.isARMode) return;

        if (messageString != null)
        {
            if (GameManager.isTouch2DMode)
            {
                twitchChatClient2d.SendMessageToChat(messageString);
            }
            else
            {
                twitchChatClient.SendMessageToChat(messageString);
            }
            
        }

        if (GameManager.isTouch2DMode)
        {
            twitchChatClient2d.gameObject.SetActive(true);
            twitchChatClient2d.SetMessageText(message);
        }
        else
        {
            twitchChatClient.gameObject.SetActive(true);
            twitchChatClient.SetMessageText(message);
        }
        messageString = message;
    }

    /// <summary>
    /// Clears the level load status, so the next transition fetches the map again (as MainMenu
    /// does for a new session).
    /// </summary>
    public void resetLevelLoadStatus()
    {
        isMapLoaded = false;
    }

    /// <summary>
    /// Hand controllers count as on while either XR controller is connected; the avatar packet
    /// reports the pilot as flying otherwise.
    /// </summary>
    public bool IsHandControllerOn()
    {
        if (XRManager.Instance == null)
        {
            return false;
        }
        return XRManager.Instance.leftControllerLoaded || XRManager.Instance.rightControllerLoaded;
    }

    /// <summary>
    /// The local microphone level, sent with every avatar packet.
    /// </summary>
    public void SetMicAmplitude(float amplitude)
    {
        if (LocalPlayerVoiceFloatUpdate != null)
        {
            LocalPlayerVoiceFloatUpdate(amplitude);
        }
    }

    /// <summary>
    /// The left or right pilot's microphone level, as received in that pilot's avatar packet.
    /// </summary>
    public void UpdateLeftSnlRpm(float level)
    {
        if (LeftVoiceFloatUpdate != null)
        {
            LeftVoiceFloatUpdate(level);
        }
    }

    public void UpdateRightSnlRpm(float level)
    {
        if (RightVoiceFloatUpdate != null)
        {
            RightVoiceFloatUpdate(level);
        }
    }

    /// <summary>
    /// The chat of the channel the server names is read by the chat client in use, 2D or 3D, as in
    /// toTwitchChat.
    /// </summary>
    public void setTwitchChannel(string channel)
    {
        if (GameManager.isTouch2DMode)
        {
            twitchChatClient2d.JoinChannel(channel);
        }
        else
        {
            twitchChatClient.JoinChannel(channel);
        }
    }

    /// <summary>
    /// Opens the session's voice room (the sign-in reply's channel_name) on the voice comms, when
    /// they are in the scene.
    /// </summary>
    public void Createchannel(string channel)
    {
        Dissonance.DissonanceComms comms = FindObjectOfType<Dissonance.DissonanceComms>();
        if (comms != null)
        {
            comms.RoomChannels.Open(channel);
        }
    }

    /// <summary>
    /// The selection is made one frame after the call, and only when a gamepad is present.
    /// </summary>
    public void selectButton(GameObject btnObj)
    {
        StartCoroutine(_selectButton(btnObj));
    }

    IEnumerator _selectButton(GameObject btnObj)
    {
        yield return null;

        if (GamepadUsed)
        {
            // Clearing first matters because the EventSystem ignores a request to select the
            // object already selected.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(btnObj);
        }
    }
}
