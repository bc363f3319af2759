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
    public static GameStateManager instace;
    public DroneManager droneManager;

    public Transform twitchTrans;
    public RectTransform twitchTrans2d;
    public Sprite twitchMissionBG;
    public Sprite twitchCockpitBG;
    public GameObject twitchChatTitle;


    // ---------------------       Game Progress Status         -----------------
    public RoomView gameState = RoomView.CodeEntry;
    public RoomView nextState = RoomView.CodeEntry;
    /// <summary>
    /// Mode IDs are compared as strings against gameMode.
    /// </summary>
    public const string MissionMode = "0";
    public const string FreeFlightMode = "1";
    public const string CollectionMode = "2";
    public const string TourismMode = "3";
    public const string DiscoveryMode = "6";
    public const string RobotMode = "9";

    public static string gameMode = FreeFlightMode;

    public static bool IsRvr = false;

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

    public static bool GamepadUsed
    {
        get
        {
            // This is true whenever any gamepad is connected, whether or not it has been pressed.
            return Gamepad.current != null;
        }
    }

    public delegate void VoiceUpdate(float val);
    public event VoiceUpdate updateRollValue;
    public event VoiceUpdate updatePitchValue;
    public event VoiceUpdate updateYawValue;

    public Texture2D logoTexture = null;
    public static string logoStr;



    public static event Action missionCompleteReload = delegate { };
    public static event Action loadMap = delegate { };
    public static event Action getLogo = delegate { };

    enum states { None, Intro, SceneLoading, SceneSetting, Outro, Waiting }
    states curState = states.None;
    float timeCount;
    [SerializeField] GameObject debug;
    [SerializeField] TwitchChat.TwitchChatManager twitchChatClient;
    [SerializeField] TwitchChat.TwitchChatManager twitchChatClient2d;
    [SerializeField] GameObject twitchTextObject;
    [SerializeField] GameObject twitchTextObject2d;
    public CanvasGroup loadingGroup;
    public GameObject mouseIcons;
    public GameObject virtualObject;
    public GameObject droneSound;
    public CockpitLoader cockpitLoader;
    public ClientARObjectManager arObjectManager;
    public Renderer laserBeamRender;
    private string messageString;
    private float loadingTextTimer;
    private int characterCounter = 0;
    public UnityEngine.UI.Text loadingText;
    public GameObject followerDrone;
    public GameObject virtualCamera;
    public Transform mainDrone;

    // game state
    public bool isMissionCompleted = false;
    public bool ARObjectsLoaded;

    public Dictionary<string, string> messagesTypes = new Dictionary<string, string>();
    public DroneMissionState droneMissionState = new DroneMissionState();



    void Awake()
    {
        // instace is a single static reference. It is assigned on every Awake, so a later instance
        // replaces an earlier one.
        instace = this;
        // The manager persists across all the scene loads it performs.
        DontDestroyOnLoad(this);

        CockpitModeManager.isTouch2DMode = true; 

        loadingGroup = LoadingFade.Instance.loadingGroup2d;
        LoadingFade.Instance.loadingGroup2d.gameObject.SetActive(true);
        LoadingFade.Instance.loadingGroup3d.gameObject.SetActive(false);
        mouseIcons.SetActive (true);

        // After a 1 s delay, the initial load is reported as done.
        StartCoroutine (exe());
    }

    // init
    IEnumerator exe()
    {
        yield return new WaitForSeconds(1f);
        LoadingUtility.SetLoadDone();   

    }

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
    /// Sets the flag, then notifies the server only for a control room host or online play, and
    /// then fires the reload event.
    /// </summary>
    public void missionComplete()
    {
        isMissionCompleted = true;
        if (CockpitModeManager.isControlRoomHost || CockpitModeManager.onlineFlag)
        {
            SmartfoxManager.instance.SendIsCockpit(false);
        }
        missionCompleteReload();
    }

    void Update()
    {
        // Holding LeftControl turns push-to-talk on and stops incoming audio, and releasing it
        // turns push-to-talk off. Incoming audio is not turned back on here.
        if (CockpitModeManager.isSequentialPushToTalk)
        {
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                CockpitModeManager.pushToTalkFlag = true;
                UIMic.SendUpdateMicStateEvent();
                SmartfoxManager.instance.SendPushToTalk();
                Debug.Log("push to talk checking mic enabled");
            }
            if (Input.GetKeyUp(KeyCode.LeftControl))
            {
                CockpitModeManager.pushToTalkFlag = false;
                UIMic.SendUpdateMicStateEvent();
            }
        }

        if (curState != states.None)
        {
            // Animates the dots every 0.5 s while any transition is running. The counter cycles
            // 0..3, so the full pattern repeats every 2 s.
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
        
        // Transition sequence: Intro waits 1 s with the screen black, SceneLoading retries
        // LoadScene each frame, Waiting holds 5 s for MissionRoom or 1 s otherwise, SceneSetting
        // places the camera in one frame, and Outro fades the loading screen out over 1 s.
        switch (curState)
        {
            case states.None:
                break;
            case states.Intro:

                timeCount += Time.deltaTime;
                if (timeCount > 1f)
                {                  
                    curState = states.SceneLoading;                    
                }
                break;
            case states.SceneLoading:

                if (LoadScene())
                {
                    if (gameState == RoomView.MissionRoom)
                    {
                        curState = states.Waiting;
                        // MissionRoom waits 5 s after loading, and every other scene waits 1 s.
                        timeCount = 5f;
                    }
                    else
                    {
                        timeCount = 1f;
                        curState = states.Waiting;
                    }
                }
                
                break;
            case states.SceneSetting:

                // Runs once, just after the new scene has had its waiting time, so assets from the
                // previous scene can be released.
                Resources.UnloadUnusedAssets();

                loadingGroup.alpha = 1f;
                timeCount = 1f;
                curState = states.Outro;               

                Transform camT = CameraController.Instance.transform;

                if (gameState == RoomView.ControlRoom)
                {
                    camT.localPosition = Vector3.zero;
                    camT.rotation = Quaternion.identity;
                    
                    Camera.main.transform.localPosition = new Vector3(0f, 200f, 0f);
                    Camera.main.transform.rotation = Quaternion.Euler(90f, 0f, 0f);// look to ground
                    Debug.Log("camera set");

                    // Returning leaves Update for this frame. Outro has already been set above, so
                    // the fade still starts next frame.
                    return;
                }

                if (gameState == RoomView.CodeEntry)
                {                  
                    CameraController.Instance.foceCameraDefault();
                    return;
                }

                // In AR the rig is centred before the seat camera is applied.
                if (CockpitModeManager.isAR)
                {
                    camT.localPosition = Vector3.zero;
                }

                switch (CockpitModeManager.seatSide)
                {
                    case Side.LEFT:
                        CameraController.Instance.foceCameraLeftSeat();
                        break;
                    case Side.RIGHT:
                        CameraController.Instance.foceCameraRightSeat();
                        break;
                    case Side.BACK:
                        CameraController.Instance.foceCameraBackSeat();
                        break;
                }


                break;
            case states.Waiting:

                timeCount-= Time.deltaTime;
                if(timeCount < 0f)
                {
                    curState = states.SceneSetting;
                    timeCount = 1f;
                }
                break;
            case states.Outro:

                timeCount -= Time.deltaTime;

                // timeCount starts at 1 and counts down, so alpha goes from 1 to 0 over about one
                // second. Example: 0.25 s after Outro starts, alpha is 0.75.
                loadingGroup.alpha = timeCount;

                if (timeCount <= 0f)
                {
                    curState = states.None;
                    loadingGroup.alpha = 0f;

                    Debug.Log("enable avatars");
                    // Avatars are hidden in changeState and only shown again once the fade has
                    // fully finished.
                    AvatarManager.Instance.SetAvatars(true);

                    if (gameState == RoomView.Cockpit)
                    {
                        RalveLixInputManager.leftStickMovementEnable = true;
                        droneSound.SetActive(true);

                        isMissionCompleted = false;

                        // The mission room host's avatar seat is left unchanged. Any seat other
                        // than LEFT is treated as RIGHT.
                        if(!CockpitModeManager.isMissionRoomHost)
                        {
                        if (CockpitModeManager.seatSide == Side.LEFT)
                        {
                            AvatarManager.Instance.avatarSeat = "LEFT";
                        }
                        else
                        {
                            AvatarManager.Instance.avatarSeat = "RIGHT";
                        }

                        AvatarManager.Instance.SetAvatarSeat();
                        }
                    }
                }
                break;
        }
    }

    public void toControlRoom()
    {
        if(CockpitModeManager.isControlRoomMode)
        {
            // Checks both fields, so nothing happens while a change to the room is already queued
            // or once it is reached.
            if (nextState != RoomView.ControlRoom && gameState != RoomView.ControlRoom)
            {
                changeState(RoomView.ControlRoom);
                // A fresh MissionState and a cleared server state are only set when a change is
                // actually requested.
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

        // This runs even when no change was requested above.
        if (CockpitModeManager.isControlRoomHost && IsRobot)
        {
            SmartfoxManager.instance.SendIsCockpit(false);
        }
    }

    public void toCockpit()
    {
        changeState(RoomView.Cockpit);
        if (CockpitModeManager.onlineFlag)
        {
            SmartfoxManager.instance.SendIsCockpit(true);
        }
    }

    public void toTwitchChat()
    {
        // A pending message is posted to the chat before the chat is hidden and cleared.
        if (messageString != null)
        {
            if (CockpitModeManager.isTouch2DMode)
            {
                twitchChatClient2d.SendMessageToChat(messageString);
            }
            else
            {
                twitchChatClient.SendMessageToChat(messageString);
            }

            
        }

        if (CockpitModeManager.isTouch2DMode)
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

    public void restartCockpit()
    {
        CockpitModeManager.retryCount = 0;
        // If a change to Cockpit is already queued, changeState does nothing, but the server
        // notification below is still sent.
        changeState(RoomView.Cockpit);
        if (!CockpitModeManager.isMissionRoomHost || CockpitModeManager.onlineFlag)
        {
            SmartfoxManager.instance.SendIsCockpit(true);
        }
    }

    void changeState(RoomView tg)
    {
        Debug.Log("Change State" + tg.ToString());

        // Compares against nextState, not gameState. A second request for a transition already
        // under way is ignored, including its sound, camera and loading-screen changes.
        if (tg == nextState) return; // avoid change to same state

        debug.SetActive(CockpitModeManager.debugTextFlag);

        nextState = tg;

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

        AvatarManager.Instance.SetAvatars(false);

        // The map is fetched on the first transition only. isMapLoaded is set at the end of a
        // successful load, so every transition before that starts another fetch.
        if (!isMapLoaded)
            StartCoroutine(_Load_MapInfo());

        //turn screen black
        curState = states.Intro;


        // Set CM camera at the ControlRoom.
        Transform camT = CameraController.Instance.transform;

        // Moves the camera rig far along X so the old view is not seen while the scene changes.
        camT.localPosition = new Vector3(-2000f, 0.168f, 0.07f);

        camT.rotation = Quaternion.identity;

        // Forces the loading screen fully opaque for the Intro phase.
        loadingGroup.alpha = 0f;

        loadingGroup.alpha = 1f;

        ARObjectsLoaded = false;

        // The virtual objects and drone sound are switched off when leaving for the mission room
        // or code entry. Entering the cockpit turns the sound back on after the fade.
        if (nextState == RoomView.MissionRoom || nextState == RoomView.CodeEntry)
        {
            virtualObject.SetActive(false);
            droneSound.SetActive(false);
        }
    }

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

    public bool IsChangingToCockpit()
    {
        return (nextState == RoomView.Cockpit || gameState == RoomView.Cockpit);
    }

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
        gameState = nextState;

        switch (gameState)
        {
            case RoomView.CodeEntry:
                HapticsManager.isInsideCockpit = false;
                Debug.Log("loading code entry ");
                cockpitLoader.FlushResources();

                // AR loads the menu synchronously, while PC loads it asynchronously. Both return
                // true at once.
                if (XRManager.xrType == XRType.AR)
                {
                    SceneManager.LoadScene("MenuAR");
                }
                else
                {
                    SceneManager.LoadSceneAsync("MenuPC");
                }

                

                if (CockpitModeManager.isTouch2DMode)
                {
                    twitchChatClient2d.gameObject.SetActive(false);
                }
                else
                {
                    twitchChatClient.gameObject.SetActive(false);
                }

                return true;
            case RoomView.Cockpit:

                // The cockpit waits for both the map download and the config. Until both are ready
                // this returns false, and the loading screen stays up.
                if (!isMapLoaded || !ConfigLoader.IsLoaded)
                    return false;

                // ARObjectsLoaded makes the object and cockpit loads run only once across the many
                // frames spent waiting for the video. changeState clears it for each new
                // transition.
                if (!ARObjectsLoaded)
                {
                    virtualObject.SetActive(true);
                    arObjectManager.Load();
                    if (!CockpitModeManager.onlineFlag)
                    {
                        cockpitLoader.Load();
                    }
                    else
                    {
                        if (CockpitModeManager.isMissionOn)
                        {
                            cockpitLoader.Load();
                        }
                    }
                    
                    ARObjectsLoaded = true;
                }

                // The cockpit scene is only entered after the cockpit video is ready. Otherwise
                // the switch breaks and returns false, and the next frame tries again.
                if (CockpitLoader.instance.isVideoLoaded)
                {
                    if (CockpitModeManager.isTouch2DMode)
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

                    CockpitModeManager.cockpitViewFlag = true;

                    HapticsManager.isInsideCockpit = true;

                    isMissionCompleted = false;

                    return true;
                }
                else
                {
                    // A video error is shown but does not stop the retries, so the loading screen
                    // stays up with the error text.
                    if (CockpitLoader.instance.isVideoLoadError)
                    {
                        loadingText.text = "Video loading Error " + CockpitLoader.instance.videoErrorCode.ToString();
                    }
                }

                break;
            case RoomView.MissionRoom:
                HapticsManager.isInsideCockpit = false;

                if (!isMapLoaded || !ConfigLoader.IsLoaded)
                    return false;

                cockpitLoader.FlushResources();

                CockpitModeManager.cockpitViewFlag = false;

                // In 2D touch mode, bossMode switches to the 3D mission scene and the 3D chat
                // placement.
                if (CockpitModeManager.isTouch2DMode)
                {
                    twitchTrans2d.anchoredPosition = new Vector2(654f, -339f);
                    twitchTrans2d.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    twitchTrans2d.GetComponent<Image>().sprite = twitchMissionBG;
                    twitchTrans2d.GetComponent<Image>().enabled = true;
                    twitchChatTitle.SetActive(true);
                    twitchTrans2d.sizeDelta = new Vector2(594f, 403f);
                    if (CockpitModeManager.bossMode)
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
            case RoomView.ControlRoom:
                HapticsManager.isInsideCockpit = false;

                // Cockpit resources are released before every non-cockpit scene.
                cockpitLoader.FlushResources();

                SceneManager.LoadScene("ControlRoom");

                return true;
        }


        


        return false;
    }

    IEnumerator _Load_MapInfo()
    {

        UnityEngine.Debug.Log("loading Map data");
        // The timestamp makes the URL differ each second, so a cached earlier response is not
        // reused.
        string requestUrl = CockpitModeManager.GetRequestString("Map", CockpitModeManager.missionRoomId.ToString() + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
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
            // being 1. On any other value or an HTTP error, nothing is stored and the next
            // transition fetches again.
            if ((int)newMap["success"].n == 1)
            {
                MissionData missionData = new MissionData();
                CockpitModeManager.curMission = missionData;
                missionData.mapData = newMap;

                // sound
                if (!IsMission)
                {
                    SoundManager.instance.FadeBgMusic(0f);
                }
                if(gameMode == FreeFlightMode)
                {
                    CockpitModeManager.isFreeFlight = true;
                    SoundManager.instance.FadeBgMusic(0f);
                    SoundManager.instance.FadeBgMusic(0f);
                }

                double tl, bl, tr, br;
                tl = tr = bl = br = 0;


                // A TryParse that fails leaves the value at 0, so a missing corner reads as 0
                // degrees.
                double.TryParse(newMap["info"][0]["top_left"]["longitude"].str, out tl);
                double.TryParse(newMap["info"][0]["top_left"]["latitude"].str, out bl);
                double.TryParse(newMap["info"][0]["top_right"]["longitude"].str, out tr);
                double.TryParse(newMap["info"][0]["top_right"]["latitude"].str, out br);

                double t_b_lat, t_b_lon;
                double.TryParse(newMap["info"][0]["bottom_right"]["longitude"].str, out t_b_lon);
                double.TryParse(newMap["info"][0]["bottom_right"]["latitude"].str, out t_b_lat);

                // The centre is the midpoint of the top-left and bottom-right corners. Example:
                // longitudes 10 and 12 give 11.
                missionData.center_lon = (float)((t_b_lon + tl) / 2); // longitude
                missionData.center_lat = (float)((t_b_lat + bl) / 2); // latitude

                UnityEngine.Debug.Log("center lat" + missionData.center_lat.ToString() + " lon " + missionData.center_lon.ToString());

                missionData.topLeftLon = tl;
                missionData.topLeftLat = bl;
                missionData.bottomRightLon = t_b_lon;
                missionData.bottomRightLat = t_b_lat;

                double.TryParse(newMap["info"][0]["takeoff_lat"].str, out missionData.takeoff_lat);
                double.TryParse(newMap["info"][0]["takeoff_lng"].str, out missionData.takeoff_lon);

                float mapWidth = exchangeRatePopUp((float)tl, (float)bl, (float)tr, (float)br);
                float mapHeight = exchangeRatePopUp((float)tr, (float)br, (float)t_b_lon, (float)t_b_lat);

                // Map units per degree of longitude, negated to flip the X direction. Example: a
                // width of 2000 over a span of 0.02 degrees gives -100000. Equal corner longitudes
                // make this a division by zero.
                missionData.exchangeRate_X_TL = (float)-(mapWidth / (t_b_lon - tl));
                missionData.exchangeRate_Y_TL = (float)(mapHeight / (t_b_lat - bl));

                // The same ratio, but using the fixed MissionData.mapWidth and mapHeight instead
                // of the distances measured from the corners.
                missionData.exchangeRate_X_BR = (float)-(MissionData.mapWidth / (missionData.bottomRightLon - missionData.topLeftLon));
                missionData.exchangeRate_Y_BR = (float)(MissionData.mapHeight / (missionData.bottomRightLat - missionData.topLeftLat));

                UnityEngine.Debug.Log("length breadth " + mapWidth.ToString() + "   " + mapHeight.ToString());


                float f_magneticDeclination = 0;
                float f_magneticDeclination_follower = 0;

                float.TryParse(newMap["info"][0]["magnetic_declination"].str, out f_magneticDeclination);
                UnityEngine.Debug.Log("magnetic_declination " + f_magneticDeclination.ToString());
                float.TryParse(newMap["info"][0]["magnetic_declination_follower"].str, out f_magneticDeclination_follower);

                CockpitModeManager.magneticDeclination = f_magneticDeclination;

                float f_groundLevel = 0f;
                float.TryParse(newMap["info"][0]["ground_level"].str, out f_groundLevel);

                CockpitModeManager.groundLevel = (int)f_groundLevel;

                CockpitModeManager.followerMagneticDeclination = f_magneticDeclination_follower;


                // The mission info and objects are only filled when at least one mission is
                // listed, and only the first one is used.
                if (newMap["info"][0]["missions"].Count > 0)

                {
                    MissionDisplayInfo info = new MissionDisplayInfo();

                    CockpitModeManager.missionInfo = info;

                    info.missionName = newMap["info"][0]["missions"][0]["mission_name"].str;
                    info.missionDescription = newMap["info"][0]["missions"][0]["mission_description"].str;
                    int.TryParse(newMap["info"][0]["missions"][0]["missionID"].str, out info.missionId);

                    // download objects
                    yield return Load_RealMissionObject(newMap["info"][0]["missions"][0]["json_link"].str);

                    UnityEngine.Debug.Log("mission ID" + info.missionName);

                }

                // The sky and ground images load one after the other here. isMapLoaded is only set
                // after both requests have finished.
                yield return LoadSkyNode(newMap["info"][0]["map_satellite_download_link"].str);
                yield return LoadGroundNode(newMap["info"][0]["map_download_link"].str);

                isMapLoaded = true;

                // Future map-update notices from the server trigger _Reload_MapInfo.
                SmartfoxManager.onMapReloadSetting += ReloadMapInfo;

                if (CockpitModeManager.onlineFlag)
                {
                    ISFSObject sfso = new SFSObject();

                    sfso.PutInt("mId", CockpitModeManager.missionInfo.missionId);
                    sfso.PutInt("lId", 1);
                    sfso.PutInt("rId", CockpitModeManager.missionRoomId);

                    SmartfoxManager.instance.sendExtensionCommand("$Unity.mset", sfso, false);
                }

                // For both being hosts.
                if (MainMenu.directCockpitflag && CockpitModeManager.seatSide == Side.LEFT)
                {
                    ISFSObject sfso = new SFSObject();

                    sfso.PutInt("mId", CockpitModeManager.missionInfo.missionId);
                    sfso.PutInt("lId", 1);
                    sfso.PutInt("rId", CockpitModeManager.missionRoomId);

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
    }

    public void ReloadMapInfo()
    {
        StartCoroutine(_Reload_MapInfo());
    }

    IEnumerator _Reload_MapInfo()
    {
        UnityEngine.Debug.Log("Reloading map data");
        WWW www = new WWW(CockpitModeManager.GetRequestString("Map", CockpitModeManager.missionRoomId.ToString() + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")));
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            string jsonString = www.text;
            JSONObject newMap = new JSONObject(jsonString);
            UnityEngine.Debug.Log(jsonString);
            UnityEngine.Debug.Log("result  " + newMap["success"].n.ToString());
            if ((int)newMap["success"].n == 1)
            {
                // Unlike the first load, the images start in parallel here and are not waited for.
                // loadMap fires before they arrive, and they are written into whatever curMission
                // holds when each download completes.
                StartCoroutine(LoadSkyNode(newMap["info"][0]["map_satellite_download_link"].str));
                StartCoroutine(LoadGroundNode(newMap["info"][0]["map_download_link"].str));

                MissionData missionData = new MissionData();
                CockpitModeManager.curMission = missionData;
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

                missionData.center_lon = (float)((t_b_lon + tl) / 2); // longitude
                missionData.center_lat = (float)((t_b_lat + bl) / 2); // latitude

                missionData.topLeftLon = tl;
                missionData.topLeftLat = bl;
                missionData.bottomRightLon = t_b_lon;
                missionData.bottomRightLat = t_b_lat;

                double.TryParse(newMap["info"][0]["takeoff_lat"].str, out missionData.takeoff_lat);
                double.TryParse(newMap["info"][0]["takeoff_lng"].str, out missionData.takeoff_lon);

                float mapWidth = exchangeRatePopUp((float)tl, (float)bl, (float)tr, (float)br);
                float mapHeight = exchangeRatePopUp((float)tr, (float)br, (float)t_b_lon, (float)t_b_lat);

                missionData.exchangeRate_X_TL = (float)-(mapWidth / (t_b_lon - tl));
                missionData.exchangeRate_Y_TL = (float)(mapHeight / (t_b_lat - bl));

                missionData.exchangeRate_X_BR = (float)-(MissionData.mapWidth / (missionData.bottomRightLon - missionData.topLeftLon));
                missionData.exchangeRate_Y_BR = (float)(MissionData.mapHeight / (missionData.bottomRightLat - missionData.topLeftLat));

                loadMap();
            }
        }
    }

    /// <summary>
    /// Approximate ground length between two points. The first-argument difference is scaled by the
    /// cosine of the second argument in degrees, combined with the fourth-minus-second difference
    /// by Pythagoras, and multiplied by a fixed factor.
    /// </summary>
    float exchangeRatePopUp(float lat_from, float lon_from, float lat_to, float lon_to)
    {
        float l = Mathf.Cos(lon_from * Mathf.PI / 180);
        float lon_dif = (lat_to - lat_from) * l;
        float lat_dif = lon_to - lon_from;
        // length of [from-to] on the earth
        return (float)(Mathf.Sqrt((lon_dif * lon_dif) + (lat_dif * lat_dif)) * 364173f);
    }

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

            CockpitModeManager.realMissionData =  missionObjectData;

            if( missionObjectData.HasField("missionTimeLimit"))
            {
                // The time limit is only overwritten when the field is present, so otherwise the
                // existing value is kept.
                CockpitModeManager.missionInfo.missionTimeLimit = (int)missionObjectData["missionTimeLimit"].i;
            }
            CockpitModeManager.missionInfo.missionObjects = missionObjectData["objects"];

            if(DebugText.instance!=null)
                DebugText.instance.DebugTextShow(jsonString);

        }


    }

    IEnumerator LoadSkyNode(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // getLogo fires only when the sky image downloaded without error.
            CockpitModeManager.curMission.img_sky = www.texture;

            getLogo();
        }
    }

    IEnumerator LoadGroundNode(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
            CockpitModeManager.curMission.img_ground = www.texture;
    }

    public void DownloadLogo(string url)
    {
        StartCoroutine(LoadLogo(url));
    }

    IEnumerator LoadLogo(string url)
    {
        WWW www = new WWW(url);

        yield return www;
        if (string.IsNullOrEmpty(www.error))
            logoTexture = www.texture;
    }

    public void showMessageText()
    {
        if (CockpitModeManager.isAR) return;

        if (CockpitModeManager.isTouch2DMode)
        {
            twitchChatClient2d.gameObject.SetActive(true);
            // The chat panel is shown while its separate text object is hidden.
            twitchTextObject2d.SetActive(false);
        }
        else
        {
            twitchChatClient.gameObject.SetActive(true);
            twitchTextObject.SetActive(false);
        }
    }
    public void refuseMessage()
    {
        if (CockpitModeManager.isTouch2DMode)
        {
            twitchChatClient2d.gameObject.SetActive(true);
        }
        else
        {
            twitchChatClient.gameObject.SetActive(true);
        }
    }

    public void showMessageResponse(string message )
    {
        if (CockpitModeManager.isAR) return;

        // A message still on screen is posted to the chat before it is replaced, so earlier
        // responses are not lost.
        if (messageString != null)
        {
            if (CockpitModeManager.isTouch2DMode)
            {
                twitchChatClient2d.SendMessageToChat(messageString);
            }
            else
            {
                twitchChatClient.SendMessageToChat(messageString);
            }
            
        }

        if (CockpitModeManager.isTouch2DMode)
        {
            twitchChatClient2d.gameObject.SetActive(true);
            twitchChatClient2d.SetMessageText(message);
        }
        else
        {
            twitchChatClient.gameObject.SetActive(true);
            twitchChatClient.SetMessageText(message);
        }
        // The message is kept so that it can be posted when it is replaced or when the game
        // returns to code entry.
        messageString = message;
    }

    public void selectButton(GameObject btnObj)
    {
        StartCoroutine(_selectButton(btnObj));
    }

    IEnumerator _selectButton(GameObject btnObj)
    {
        // Waits one frame so the button exists and is active before it is selected.
        yield return null;

        if (GamepadUsed)
        {
            // Clearing first makes the EventSystem register a fresh selection even when the same
            // button was already selected.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(btnObj);
        }
    }
}
