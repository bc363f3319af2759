using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

/// <summary>
/// Main menu controller: runs the update check, signs in by session code and password, fills
/// ApplicationConfig from the server reply and hands off to the control room or cockpit.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public GameObject EnterCodeObject;
	public GameObject mainmenuObject;
	public GameObject versionCheckObject;
	public GameObject simulatorMenuObject;
	public GameObject loadingMenuObject;
	public static bool directCockpitflag = false;

	private enum MenuState
	{
		VersionCheck=0,
		MainMenu,
		CodeEntrty,
		JoinCrew,
		Simulator,
	}
	MenuState currentMenuState=MenuState.VersionCheck;
	
    
	public RalveLixSettings settings;
	public Text connectingStatus;
	public string passcode;
	public GameObject loadingObject;
	public Text loadingText;
	public GameObject passcodeKeyboard;
	public ResourceCheck resourceCheck;
    bool versionChecked = false;
    public TMP_InputField passcodeInput;
    public TMP_InputField passwordInput;
    bool passcodereqFlag = false;
    public Button JoinCrew;
    public GameObject SimulatorButton;
    public GameObject replayButton;
    public GameObject cheatDot;
    public GameObject crewWelocme;
    public GameObject crewWelocme2D;
    public GameObject basicWelocme;
    void Awake()
    {
        JoinCrew.interactable = true;
        Application.runInBackground = true;
        Application.targetFrameRate = 90;
        mainmenuObject.SetActive(false);
        passcodeKeyboard.SetActive(false);

        check_Ignore_Simulator();
        replayButton.SetActive(false);
	}
    void Start()
	{
        ApplicationConfig.baseUrl = 0;
        StartCoroutine(VersionCheck());
        // Arguments are read as "--passcode <code> [<password>]"; a missing password is sent as an
        // empty string, and "--passcode" as the last argument is ignored.
        string[] args = System.Environment.GetCommandLineArgs();
        if (args != null)
        {

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--passcode")
                {
                    if (i + 1 < args.Length)
                    {
                        passcodeKeyboard.SetActive(false);
                        loadingObject.SetActive(true);
                        
                        // This sign-in starts alongside VersionCheck and does not wait for
                        // versionChecked, unlike OnSubmitClicked.
                        StartCoroutine(PasscodeContactServer(args[i+1], i + 2 < args.Length ? args[i+2] : ""));
                    }
                }
                else if(args[i] == "--mute")
                {
                    Debug.Log("mute");
                    SoundVolumeUpdater.masterVolume = 0;
                    SoundManager.instance.SetBGMVolume(0);
                    SoundManager.instance.StopAllSFX();
                }
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A) && Gamepad.current != null)
            Gamepad.current.SetMotorSpeeds(1f, 0f);
        // passcodereqFlag makes this a one-shot latch, so gotoCockpit runs once even though the
        // room stays set on every later frame.
        if (!passcodereqFlag)
        {
            if (SmartfoxManager.instance != null)
            {
                if (SmartfoxManager.instance.myRoom != null)
                {
                    // In single player mode the switch waits until ConfigLoader has finished,
                    // because gotoCockpit reads ConfigLoader.configData["startmode"].
                    if (GameStateManager.isSinglePlayerMode)
                    {
                        if (ConfigLoader.isConfigLoaded)
                        {
                            passcodereqFlag = true;
                            gotoCockpit();
                        }
                    }
                    else
                    {
                        passcodereqFlag = true;
                        gotoCockpit();
                    }
                }
            }

        }
    }
    float btnTime = 0;
    int cheatBtnClick = 0;
    public void CheatButtonCliecked()
    {
        // Each click within one second of the previous one adds to the count, and the sixth such
        // click turns on CHEAT; a slower click keeps the count, because it is never reset.
        if (Time.time - btnTime < 1)
        {
            cheatBtnClick++;
            // Once past 5, every further fast click sets CHEAT again, which has no further effect.
            if(cheatBtnClick > 5)
            {
                cheatDot.SetActive(true);
                ApplicationConfig.CHEAT = true;
                check_Ignore_Simulator();
            }
        }
        btnTime = Time.time;
    }
    void EnableMainMenu()
    {
        currentMenuState = MenuState.MainMenu;
        mainmenuObject.SetActive(true);
    }

    /// <summary>
    /// Shows the simulator button only while CHEAT is on; a null SimulatorButton is skipped in both
    /// branches.
    /// </summary>
    void check_Ignore_Simulator()
    {
        if (ApplicationConfig.CHEAT)
        {
            if (SimulatorButton != null)
            {
                 SimulatorButton.SetActive(true);
            }
        }
        else if (SimulatorButton != null)
        {
            SimulatorButton.SetActive(false);
        }
    }
    void gotoCockpit()
    {
        Debug.Log("goto cockpit");
        // Only a stored "location" value of exactly 1 sets isKashmir; a missing key reads as 0 and
        // leaves it false.
        ApplicationConfig.isKashmir = PlayerPrefs.GetInt("location", 0) == 1;
        ApplicationConfig.mainmenut = true;
        if (ApplicationConfig.isReplayMode)
        {
            GameStateManager.instace.gotoCockpit();
            return;
        }
        if (SmartfoxManager.instance.IsCockpit)
        {
            GameStateManager.instace.gotoCockpit();
            return;
        }
        // Reached only when not in replay mode and not a cockpit client; "fpv" and "cockpit" both
        // go straight to the cockpit and set directCockpitflag, anything else goes to the control
        // room.
        if(ConfigLoader.configData["startmode"].str == "fpv" || ConfigLoader.configData["startmode"].str == "cockpit")
        {
            directCockpitflag = true;
            GameStateManager.instace.gotoCockpit();
            return;
        }
        GameStateManager.instace.gotoControlRoom();
    }
    IEnumerator VersionCheck()
    {
        versionCheckObject.SetActive(true);
        connectingStatus.text = "Checking for Update";
        string apique = "VersionCheck"; //rest api string
        // The time stamp makes each request URL different; for example "2024-01-31_09-05-07"
        // follows "&t=".
        string build = "&buildNo=" + settings.buildId + "&" + Application.version + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        string url = ApplicationConfig.GetFormattedUrl(apique, "pcpilot" + build);
        Debug.Log("versioncheck " + url);
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        // A network or HTTP error retries every 5 seconds with no limit, adding one dot to the
        // status text each time.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            connectingStatus.text += ".";
            yield return new WaitForSeconds(5.0f);
            StartCoroutine(VersionCheck());
        }
        else
        {
            // Show results as text
            JSONObject data = new JSONObject(uwr.downloadHandler.text);
            // A flag of 1 shows the server message and stops, so versionChecked stays false and
            // OnSubmitClicked does nothing.
            if (data["flag"].n == 1)
            {

                connectingStatus.text = data["msg"].str;
            }
            else
            {
                connectingStatus.text = "";
                versionChecked = true;
                // The resource check starts only after a passed version check; EnableMainMenu
                // later runs from ResourceTestDoneClicked.
                ResourceTestClicked();

                versionCheckObject.SetActive(false);

            }
        }
    }
    public void LoadingMenuBackClicked()
    {
        loadingMenuObject.SetActive(false);
        EnableMainmenu();
    }
    public void OnSubmitClicked()
	{
        // Sign-in is ignored until the version check has passed.
        if (versionChecked)
        {
            passcodeKeyboard.SetActive(false);
            loadingObject.SetActive(true);
            connectingStatus.text = "CONNECTING..";
            string passcode = passcodeInput.text;
            string password = passwordInput.text;
            ApplicationConfig.passcode = passcode;
            StartCoroutine(PasscodeContactServer(passcode, password));
        }
	}
    public void OnBasicNextClicked()
    {
        goToControlRoom();
        basicWelocme.SetActive(false);
    }
    void goToControlRoom()
    {
        ApplicationConfig.mainmenus = true;
        Debug.Log("starting session");
        SmartfoxManager.instance.OnLoginButtonClick();
    }
    IEnumerator PasscodeContactServer(string passcode,string password)
    {
        ApplicationConfig.passcode = passcode;
        string apique = "Passcode"; //rest api string
        string url = ApplicationConfig.GetFormattedUrl(apique, passcode + "&pwd="+password);
        Debug.Log("passcodeapi " + passcode);
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        // Only a transport error takes the else branch; any reply, including an HTTP error body,
        // is parsed as JSON here.
        if (string.IsNullOrEmpty(uwr.error))
        {
            var txttime1 = uwr.downloadHandler.text;
            JSONObject data = new JSONObject(txttime1);
           
            Debug.Log(txttime1);
            int result = (int)data["result"].n;
            // result 0 is a rejected code: the server message is shown and the keyboard returns
            // for another try.
            if (result == 0)
            {
                //error
                connectingStatus.text = data["message"].str;
                passcodeKeyboard.SetActive(true);
                loadingObject.SetActive(false);
                
            }
            else if(result == 1)
            {
                int val = (int)data["status"].n;
                int issecror = (int)data["isSector"].n;
                // A sector code is checked before "status", so it logs in as control room even if
                // the code is in use.
                if(issecror == 1)
                {
                    ApplicationConfig.isControlRoom = true;
                    SecPasscodeSuccess(data);
                    goToControlRoom();
                }
                else if (val == 0)
                {
                    PasscodeSuccess(data);
                    // simulator_mode "1" overrides the droneType that PasscodeSuccess has just
                    // read.
                    if (data["info"]["simulator_mode"].str == "1")
                    {
                        ApplicationConfig.droneType = 3;
                    }
                    if (ApplicationConfig.isEnterpriseBasicMode)
                    {
                        // The basic welcome panel shows only on the first sign-in on this machine;
                        // that time goToControlRoom waits for OnBasicNextClicked.
                        if (PlayerPrefs.GetInt("basicWelcome", 0) == 0)
                        {
                            basicWelocme.SetActive(true);
                            PlayerPrefs.SetInt("basicWelcome", 1);
                            PlayerPrefs.Save();
                        } else
                            goToControlRoom();
                    }
                    else
                        goToControlRoom();
                }
                else if (val == 1)
                {
                    connectingStatus.text = "Sorry, your session code is currently in use.";
                    passcodeKeyboard.SetActive(true);
                    loadingObject.SetActive(false);
                }
            }
            
            
        }
        else
        {

            Debug.Log(uwr.error);
            connectingStatus.text = uwr.error;
            passcodeKeyboard.SetActive(true);
            loadingObject.SetActive(false);
        }



        
    }
    /// <summary>
    /// Sector sign-in: reads room, pilot and map bounds; fields that fail to parse are left at 0.
    /// </summary>
    void SecPasscodeSuccess(JSONObject data)
    {
        ApplicationConfig.passcode = data["info"]["passcode"].str;
        int res;
        int.TryParse(data["info"]["passcode"].str, out res);
        ApplicationConfig.actualPasscode = res;
        // This reset has no effect, because res is not read again.
        res = 0;
        int.TryParse(data["info"]["roomId"].str, out ApplicationConfig.roomId);
        Debug.Log(data["info"]["roomId"].str + " room id " + ApplicationConfig.roomId);
        if (data["info"]["pilotInfo"].HasField("pilotId"))
        {
            ApplicationConfig.pilotId = (int)data["info"]["pilotInfo"]["pilotId"].n;
        }
        if (data["info"]["pilotInfo"].HasField("nickName"))
        {
            ApplicationConfig.pilotName = data["info"]["pilotInfo"]["nickName"].str;
        }
        ControlRoomManager.sectorName = data["info"]["sectorInfo"]["sector_name"].str;
        double.TryParse(data["info"]["sectorInfo"]["center_lng"].str, out ControlRoomManager.centerLon);
        double.TryParse(data["info"]["sectorInfo"]["center_lat"].str, out ControlRoomManager.centerLat);
        double.TryParse(data["info"]["sectorInfo"]["top_left_lng"].str, out ControlRoomManager.topleftLon);
        double.TryParse(data["info"]["sectorInfo"]["top_left_lat"].str, out ControlRoomManager.topleftLat);
        double.TryParse(data["info"]["sectorInfo"]["bottom_right_lng"].str, out ControlRoomManager.bottomrightLon);
        double.TryParse(data["info"]["sectorInfo"]["bottom_right_lat"].str, out ControlRoomManager.bottomrightLat);
        int.TryParse(data["info"]["sectorInfo"]["zoom_level"].str, out ControlRoomManager.zoomLevel);

        ControlRoomManager.CameraListInfo = data["info"]["cameraInfo"];
        ApplicationConfig.userType = UserType.PILOT;
        ApplicationConfig.isPilotActiveType = true;
        ApplicationConfig.isObserverType = false;
    }
	/// <summary>
	/// Copies the sign-in reply into global state; it is shared by code sign-in, crew join and the
	/// simulator.
	/// </summary>
	public void PasscodeSuccess(JSONObject data)
	{
        // Clearing isMapLoaded makes the next session load its map again.
        GameStateManager.isMapLoaded = false;
        ApplicationConfig.datamain = data;
        Debug.Log("info time " + data["info"]["rtmp_link"].str);
        int.TryParse(data["info"]["droneType"].str, out ApplicationConfig.droneType);
        Debug.Log(ApplicationConfig.droneType.ToString() + "   type    " + data["info"]["droneType"].str);
        ApplicationConfig.streamId = data["info"]["rtmp_stream_webrtc_stream_id"].str;
        ApplicationConfig.allStreams = data["info"]["streams"];
        if (data["info"].HasField("stereo_stream_url"))
        {
            ApplicationConfig.stream1Url = data["info"]["stereo_stream_url"].str;
            ApplicationConfig.stream2Url = data["info"]["stereo_stream_small_url"].str;
        }
        if (data["info"].HasField("is_gimbal_rvr_mode"))
        {
            ApplicationConfig.isRVR = data["info"]["is_gimbal_rvr_mode"].str == "1";
        }
        ApplicationConfig.teamName = data["info"]["team_name"].str;
        
        // A missing or unreadable is_single_player sets isSingle to 0 through TryParse, so the 1
        // set here does not survive and the session counts as multiplayer.
        int isSingle = 1;
		int.TryParse (data ["info"]["is_single_player"].str, out isSingle);
        ApplicationConfig.isMultiplayer = isSingle != 1;
        if (data["info"].HasField("is_replay_room"))
        {
            ApplicationConfig.isReplayMode = data["info"]["is_replay_room"].str == "1";
            Debug.Log("is replay room " + ApplicationConfig.isReplayMode.ToString());
        }
        
        // These defaults come before the role switch, which may change them for each pilot type.
        ApplicationConfig.showGetHelp = true;
        ApplicationConfig.currentPanel = SelectPanelPosition.BACK;
        // Both "Gimbal" and "GroundVehicle" use mode "6", but Gimbal sets ApplicationConfig.isRVR
        // while GroundVehicle sets GameStateManager.IsRvr.
        if (data["info"].HasField("Mode"))
        {
            switch (data["info"]["Mode"].str)
            {
                case "Race":
                    GameStateManager.gameMode = "0";
                    break;
                case "Tour":
                    GameStateManager.gameMode = "3";
                    break;
                case "Enterprise":
                    GameStateManager.gameMode = "1";
                    if (data["info"].HasField("enterprise_mode"))
                    {
                        ApplicationConfig.isEnterpriseBasicMode = data["info"]["enterprise_mode"].str == "BASIC";
                    }
                    break;
                case "Robot":
                    GameStateManager.gameMode = "9"; //"RobotFlight";
                    break;
                case "Gimbal":
                    GameStateManager.gameMode = "6"; //"ChangingOrientation";
                    ApplicationConfig.isRVR = true;
                    if (data["info"].HasField("enterprise_mode"))
                    {
                        ApplicationConfig.isEnterpriseBasicMode = data["info"]["enterprise_mode"].str == "BASIC";
                    }
                    break;
                case "GroundVehicle":
                    GameStateManager.gameMode = "6"; //"ChangingOrientation";
                    GameStateManager.IsRvr = true;
                    break;
            }
        }

        ApplicationConfig.roomJoinAccessKey = data["info"]["roomJoinAccessKey"].str;
        // An unknown pilotType changes nothing here and keeps the userType from earlier code.
        switch (data ["info"]["pilotType"].str) {
            //pilot,copilot,observer,pilot_observer
        case "pilot":
            ApplicationConfig.userType = UserType.PILOT;
            ApplicationConfig.isPilotActiveType = true;
            ApplicationConfig.isObserverType = false;
            ApplicationConfig.isVoiceOn = true;
            ApplicationConfig.currentPanel = SelectPanelPosition.LEFT;
                break;
            case "copilot":
			ApplicationConfig.userType = UserType.COPILOT;
			ApplicationConfig.isPilotActiveType = true;
			ApplicationConfig.isObserverType = false;
                ApplicationConfig.currentPanel = SelectPanelPosition.RIGHT;
                break;
            case "observer":
			ApplicationConfig.userType = UserType.OBSERVER;
			ApplicationConfig.isObserverType = true;
			ApplicationConfig.isPilotActiveType = false;
                ApplicationConfig.currentPanel = SelectPanelPosition.BACK;
                break;
            case "pilot_observer":
			ApplicationConfig.userType = UserType.PUBLIC_OBSERVER;
			ApplicationConfig.isObserverType = true;
			ApplicationConfig.isObserverAudioConferenceOn = true;
			ApplicationConfig.isControlClientOn = true;
			ApplicationConfig.isChatEnabled = true;
			ApplicationConfig.showGetHelp = false;
			ApplicationConfig.isPilotActiveType = false;
                ApplicationConfig.currentPanel = SelectPanelPosition.BACK;
                break;
            case "camera":
			ApplicationConfig.userType = UserType.CAMERA_OBSERVER;
			ApplicationConfig.isPilotActiveType = false;
                // A camera user gets a pilot seat only in enterprise basic mode with seat_role
                // "LEFT" or "RIGHT"; other values keep the BACK panel.
                if (ApplicationConfig.isEnterpriseBasicMode)
                {
                    if(data["info"]["seat_role"].str == "LEFT")
                    {
                        ApplicationConfig.currentPanel = SelectPanelPosition.LEFT;
                        ApplicationConfig.isPilotActiveType = true;
                    } else if (data["info"]["seat_role"].str == "RIGHT")
                    {
                        ApplicationConfig.currentPanel = SelectPanelPosition.RIGHT;
                        ApplicationConfig.isPilotActiveType = true;
                    }
                }
                break;
            case "web_observer":
                ApplicationConfig.userType = UserType.WEB_PILOT;
                ApplicationConfig.isPilotActiveType = true;
                ApplicationConfig.isObserverType = false;
                ApplicationConfig.isVoiceOn = true;
                GameStateManager.gameMode = "6"; //"ChangingOrientation";
                SmartfoxManager.instance.isTakeOff = true;
                SmartfoxManager.instance.isControlsEnabled = true;

                break;


        }
        Debug.Log("pilot Type " + ApplicationConfig.userType.ToString());
        // Replay rooms turn on conference and chat and hide help, whatever the role.
        if (ApplicationConfig.isReplayMode)
        {
            ApplicationConfig.isObserverAudioConferenceOn = true;
            ApplicationConfig.isChatEnabled = true;
            ApplicationConfig.showGetHelp = false;
        }
        Debug.Log("userType read " + ApplicationConfig.userType.ToString());
        ApplicationConfig.domainCCTV= "&sessionkey=" + data["info"]["session_api_key"].str;
        int.TryParse(data["info"]["roomId"].str, out ApplicationConfig.roomId);
        Debug.Log(data["info"]["roomId"].str+ " room id "+ ApplicationConfig.roomId);
        isSingle = 0;
        int.TryParse(data["info"]["is_gunner"].str, out isSingle);
        ApplicationConfig.isGunner = isSingle != 0;
        ApplicationConfig.passcode = data["info"]["passcode"].str;
        int.TryParse(data["info"]["passcode"].str, out ApplicationConfig.actualPasscode);
        isSingle = 0;
        ApplicationConfig.version = data["info"]["apk_version"].str;
        // An observer with a "can_speak" field has its own voice turned off and can speak only
        // through the conference; isVoiceOn is read just below for voiceType.
        if (ApplicationConfig.isObserverType && data["info"].HasField("can_speak"))
        {
            ApplicationConfig.isVoiceOn = false;
            int.TryParse(data["info"]["can_speak"].str, out isSingle);
            ApplicationConfig.canSpeak = isSingle != 0;
            ApplicationConfig.isObserverAudioConferenceOn = true;
            Debug.Log("can speak" + ApplicationConfig.canSpeak.ToString());
        }
        ApplicationConfig.groupChatChannel = data["info"]["room"].str;
        if (ApplicationConfig.isVoiceOn)
            ApplicationConfig.voiceType = true;
        else
            ApplicationConfig.voiceType = false;
        // threshold_joystick is stored in tenths: 7 becomes 0.7, and the raw 7 is kept as well; a
        // missing value gives 0.
        int.TryParse(data["info"]["threshold_joystick"].str, out isSingle);
        ApplicationConfig.thresoldValue = isSingle / 10f;
        ApplicationConfig.thresoldValueNumeric = isSingle;
        Debug.Log("thresold " + ApplicationConfig.thresoldValue.ToString());
        if (data["info"].HasField("is_recorded_room") && data["info"]["is_recorded_room"].str == "1")
        {
            ApplicationConfig.isRecordedRoom = true;
            ApplicationConfig.stereoFileName = data["info"]["stereo_stream_video_source"].str;
        } else
            ApplicationConfig.isRecordedRoom = false;
        string tempChannel = data["info"]["channel_name"].str;

        Debug.Log("chanelName " + tempChannel);
        // The voice channel is made only for a non-empty channel_name; otherwise
        // dissonanceRoomName keeps its old value.
        if (tempChannel != null && tempChannel != "")
        {
            ApplicationConfig.dissonanceRoomName = tempChannel;
            GameStateManager.instace.Createchannel(tempChannel);
        }
        isSingle = 0;
        int.TryParse(data["info"]["debug_mode"].str,out isSingle);
        ApplicationConfig.debugMode = isSingle != 0;
        if (data["info"]["pilotInfo"].HasField("pilotId"))
        {
            ApplicationConfig.pilotId = (int)data["info"]["pilotInfo"]["pilotId"].n;
        }
        if (data["info"]["pilotInfo"].HasField("nickName"))
        {
            ApplicationConfig.pilotName = data["info"]["pilotInfo"]["nickName"].str;
        }
        int avatarId = 0;
        int.TryParse(data["info"]["pilotInfo"]["avatar"].str, out avatarId);
        // Avatar ids above 2 fall back to 0; negative values are not changed.
        if (avatarId > 2)
            avatarId = 0;
        ApplicationConfig.avatarPath = avatarId;

        // The seat decides which side's name and avatar the pilot fills; only the left seat also
        // stores pilotId.
        if(ApplicationConfig.currentPanel == SelectPanelPosition.LEFT)
        {
            ApplicationConfig.pilotName_Left = ApplicationConfig.pilotName;
            ApplicationConfig.avatarId_Left = avatarId;
            ApplicationConfig.pilotId_Left = ApplicationConfig.pilotId;
        } else if(ApplicationConfig.currentPanel == SelectPanelPosition.RIGHT)
        {
            ApplicationConfig.pilotName_Right = ApplicationConfig.pilotName;
            ApplicationConfig.avatarId_Right = avatarId;
        }
        Debug.Log(ApplicationConfig.isEnterpriseBasicMode.ToString() + " place" + ApplicationConfig.currentPanel.ToString() + " " + ApplicationConfig.pilotName + " name " + ApplicationConfig.pilotName_Right);
        if (data["info"].HasField("logo_url1"))
        {
            string temp = data["info"]["logo_url1"].str;
            if (!string.IsNullOrEmpty(temp))
            {
                GameStateManager.instace.OnLogoLoad(temp);
            }
            if (data["info"].HasField("logo_txt1"))
            {
                GameStateManager.logoStr = data["info"]["logo_txt1"].str;
            }

        }
        if (data["info"].HasField("downloadable"))
        {
            Files.DownloadManager.instance.OnLoadDownload(data["info"]["downloadable"]);
        }
        // A STEREO main stream sets a 3840 by 1080 frame, which is two 1920 by 1080 views side by
        // side.
        if (data["info"].HasField("main_stream") && data["info"]["main_stream"].str == "STEREO")
        {
            ApplicationConfig.STREAM_WIDTH = 3840;
            ApplicationConfig.STREAM_HEIGHT = 1080;
            ApplicationConfig.ISSTEREO = true;
        }
        if (data["info"].HasField("accountType"))
        {
            ApplicationConfig.accountType = (int)data["info"]["accountType"].n;
        }
        // The data server reply replaces the current IP and the TCP, UDP and WebSocket ports
        // together.
        if (data["info"].HasField("data_server"))
        {
            ApplicationConfig.dataServerDetails = data["info"]["data_server"];
            ApplicationConfig.currentServerIP = data["info"]["data_server"]["domain"].str;
            ApplicationConfig.currenttcpPort = (int)data["info"]["data_server"]["tcp_port"].n;
            ApplicationConfig.currentudpPort =(int)data["info"]["data_server"]["udp_port"].n;
            ApplicationConfig.currentwsPort = (int)data["info"]["data_server"]["ws_port"].n;
        }
        if (data["info"].HasField("ip"))
        {
            ApplicationConfig.pilotIp = data["info"]["ip"].str;
            ApplicationConfig.pilotLongitude = data["info"]["longitude"].n;
            ApplicationConfig.pilotLatitude = data["info"]["latitude"].n;
        }

        // The config URLs are set before Load so that the first load uses them; once the config is
        // loaded it is not loaded again.
        if (data["info"].HasField("uiconf"))
        {
            ConfigLoader.configurl = data["info"]["uiconf"].str;
        }
        if (data["info"].HasField("pro_uiconf"))
        {
            ConfigLoader.configurlPro = data["info"]["pro_uiconf"].str;
            Debug.Log("pro config url " + ConfigLoader.configurlPro);
        }
        if(data["info"].HasField("enterprise_uiconf"))
        {
            ConfigLoader.configurlEnterprise = data["info"]["enterprise_uiconf"].str;
        }

        if (!ConfigLoader.isConfigLoaded)
        {
            ConfigLoader.Load();
        }
    }
    IEnumerator ReplayserverRequestMethod()
    {
        connectingStatus.text = "Connecting..";
        string url = ApplicationConfig.GetFormattedUrl("Replaycode", "");
        Debug.Log("replay " + url);
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log("Error");
            StartCoroutine(ReploayfailedMethod());
        }
        else
        {
            // Show results as text
            JSONObject data = new JSONObject(uwr.downloadHandler.text);
            int success = (int)data["success"].n;
            Debug.Log("success " + success);
            // Any "success" other than 1, including a missing field, counts as no replay.
            if (success == 1)
            {
                Debug.Log("replay flight id" + data["flightID"].str + "   "+data["passcode"].str);
                StartCoroutine(ReplayserverResponseMethod(data["flightID"].str, data["passcode"].str));
            }
            else
            {
                StartCoroutine(ReploayfailedMethod());
            }
        }
    }



    IEnumerator ReploayfailedMethod()
    {
        connectingStatus.text = "No replay available currently, try again later";
        yield return new WaitForSeconds(2.0f);
        EnableMainmenu();
    }
	/// <summary>
	/// The replay uses the normal sign-in with its flight id and code; replayFlightId is 0 if the
	/// id does not parse.
	/// </summary>
	IEnumerator ReplayserverResponseMethod(string flightId, string passcode)
	{
        connectingStatus.text = "Connecting..";
        int.TryParse(flightId, out ApplicationConfig.replayFlightId);
        StartCoroutine(PasscodeContactServer(passcode, "<REPLAY_PASSWORD>"));
		yield return new WaitForEndOfFrame();
    }

    IEnumerator JoinCrewServerResponseMethod()
	{
        connectingStatus.text = "Connecting..";
        string url = ApplicationConfig.GetFormattedUrl("Joincrew", "");
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        // A failed request leaves "Connecting.." on screen and does not bring back the menu.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            // Error
            Debug.Log("Error");
        }
        else
        {
            // Show results as text
            JSONObject data = new JSONObject(uwr.downloadHandler.text);
            int val = (int)data["result"].n;
            Debug.Log("result " + data.ToString());
            // Codes 3 to 6 are refusals that show the loading menu with a message; any other
            // result is taken as a sign-in reply.
            if(val == 3)
            {
                //no flight scheduled currently
                connectingStatus.text = "Check schedule for next session ";
                loadingMenuObject.SetActive(true);
            }
            else if(val == 4)
            {
                connectingStatus.text = "Session is full, please try again later. ";
                loadingMenuObject.SetActive(true);
            }else if(val == 5)
            {
                connectingStatus.text = "Connecting Error";
                loadingMenuObject.SetActive(true);
            }else if(val == 6)
            {
                connectingStatus.text = data["msg"].str;
                loadingMenuObject.SetActive(true);
            }
            else
            {
                // This is set before PasscodeSuccess, which may turn it on again but never turns
                // it off.
                ApplicationConfig.isObserverAudioConferenceOn = true;
                PasscodeSuccess(data);
                goToControlRoom();
            }
        }
    }


	public void ReplayStartClicked()
	{
        ApplicationConfig.isTourMode = false;
        mainmenuObject.SetActive(false);
        
		StartCoroutine (ReplayserverRequestMethod ());
        Dictionary<string, object> parametersEvent = new Dictionary<string, object>();
        GA.Logger.CustomEvent("replayStart", parametersEvent);


    }

    public void SimulatorStartClicked()
    {
        mainmenuObject.SetActive(false);
        simulatorMenuObject.SetActive(true);
    }
    public void JoinCrewClicked()
	{
        mainmenuObject.SetActive(false);
        // The first click only shows the welcome panel and does not join; the join runs on the
        // next click.
        if(PlayerPrefs.GetInt("creWelcome", 0) == 0)
        {
            crewWelocme2D.SetActive(true);
            PlayerPrefs.SetInt("creWelcome", 1);
            PlayerPrefs.Save();
        } else
        {
            crewWelocme2D.SetActive(false);
            crewWelocme.SetActive(false);
            StartCoroutine(JoinCrewServerResponseMethod());
        }
	}


	public void EnterCodeClicked()
	{
        connectingStatus.text = "";
        EnterCodeObject.SetActive(true);
        mainmenuObject.SetActive(false);
    }
    public void EnableMainmenu()
    {
        EnterCodeObject.SetActive(false);
        mainmenuObject.SetActive(true);
        simulatorMenuObject.SetActive(false);
    }


	public void ResourceTestClicked()
	{
       
            resourceCheck.LoadingStart();
            mainmenuObject.SetActive(false);
            passcodeKeyboard.SetActive(false);
        
    }
	public void ResourceTestDoneClicked()
	{
        resourceCheck.ReloadDone();
        EnableMainMenu();
    }
    public void OnExitClicked()
    {
        SoundManager.instance.PlayClickSound();
        // On Mac the process is killed at once instead of calling Application.Quit.
        if (ApplicationConfig.isMac)
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            return;
        }
        Application.Quit();
    }

    /// <summary>
    /// The simulator reply uses normal sign-in, and droneType is then forced to 3 whatever the
    /// reply held.
    /// </summary>
    public void StartSimulator(JSONObject data)
    {
        PasscodeSuccess(data);
        ApplicationConfig.droneType = 3;
        goToControlRoom();
    }    
    

}
