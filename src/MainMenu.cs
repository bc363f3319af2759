/*
 * Drives the launcher menu in a fixed order: an update check that retries every five seconds until
 * the server answers, then a resource check, then the main menu. Sign-in always ends in
 * PasscodeContactServer, which is reached from the code and password fields, a --passcode
 * command-line argument, a replay lookup or, for join-crew, a request whose reply goes straight to
 * PasscodeSuccess. The reply is copied into static fields on GameManager, GameStateManager,
 * ControlRoomManager and ConfigLoader, and goToControlRoom then starts the SmartFox login. Update
 * polls until SmartfoxManager has a room and, in single player, until ConfigLoader.bcxy is set,
 * then hands off to the cockpit or control room once.
 */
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
/// GameManager from the server reply and hands off to the control room or cockpit.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public GameObject EnterCodeObject;
	public GameObject mainmenuObject;
	public GameObject versionCheckObject;
	public GameObject simulatorMenuObject;
	public GameObject loadingMenuObject;
	/// <summary>
	/// Set only by gotoCockpit when the config start mode is "fpv" or "cockpit"; it is static and
	/// nothing in this class sets it back to false.
	/// </summary>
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
    /// <summary>
    /// Gates OnSubmitClicked; it becomes true only when the version check reply has a flag other
    /// than 1.
    /// </summary>
    bool versionChecked = false;
    public TMP_InputField passcodeInput;
    public TMP_InputField passwordInput;
    /// <summary>
    /// Set just before gotoCockpit is called, so Update hands off at most once.
    /// </summary>
    bool passcodereqFlag = false;
    public Button JoinCrew;
    public GameObject SimulatorButton;
    public GameObject replayButton;
    public GameObject cheatDot;
    public GameObject crewWelocme;
    public GameObject crewWelocme2D;
    public GameObject basicWelocme;
    /// <summary>
    /// Leaves only the version check panel visible at start-up; runInBackground keeps the request
    /// coroutines and networking running when the window loses focus.
    /// </summary>
    void Awake()
    {
        JoinCrew.interactable = true;
        Application.runInBackground = true;
        Application.targetFrameRate = 90;
        mainmenuObject.SetActive(false);
        passcodeKeyboard.SetActive(false);

        // Hides the simulator button unless GameManager.CHEAT is already on.
        check_Ignore_Simulator();
        replayButton.SetActive(false);
	}
    void Start()
	{
        // Set before VersionCheck starts, so it is in place before the first request URL is built.
        GameManager.baseUrl = 0;
        StartCoroutine(VersionCheck());
        // Accepts "--passcode CODE [PASSWORD]": for example "--passcode 1234 pw" signs in with
        // ("1234", "pw"), and "--passcode 1234" as the last arguments signs in with an empty
        // password. This path does not wait for versionChecked and runs alongside VersionCheck.
        string[] args = System.Environment.GetCommandLineArgs();
        if (args != null)
        {

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--passcode")
                {
                    if (i + 1 < args.Length)
                    {
                        // The dashboard starts the app with the session's code.
                        GameManager.fromDashboard = true;
                        passcodeKeyboard.SetActive(false);
                        loadingObject.SetActive(true);
                        
                        StartCoroutine(PasscodeContactServer(args[i+1], i + 2 < args.Length ? args[i+2] : ""));
                    }
                }
                else if(args[i] == "--mute")
                {
                    // "--mute" sets the master volume to zero, fades the background music and
                    // mutes all sounds.
                    Debug.Log("mute");
                    SoundVolumeUpdater.masterVolume = 0;
                    SoundManager.instance.FadeBgMusic(0);
                    SoundManager.instance.MuteAll();
                }
            }
        }
    }

    void Update()
    {
        // Pressing A while a gamepad is connected sets the low-frequency motor to full speed and
        // the high-frequency one to zero.
        if (Input.GetKeyDown(KeyCode.A) && Gamepad.current != null)
            Gamepad.current.SetMotorSpeeds(1f, 0f);
        // Checked every frame until the hand-off: multiplayer leaves as soon as SmartfoxManager
        // has a room, and single player also waits for ConfigLoader.bcxy.
        if (!passcodereqFlag)
        {
            if (SmartfoxManager.instance != null)
            {
                if (SmartfoxManager.instance.myRoom != null)
                {
                    if (GameStateManager.isSinglePlayerMode)
                    {
                        if (ConfigLoader.bcxy)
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
    /// <summary>
    /// Counts clicks that come less than one second after the previous one; once the count passes
    /// 5, the sixth quick click turns on CHEAT and shows the simulator button. A slower click only
    /// restarts the timing, and counted clicks are kept.
    /// </summary>
    public void CheatButtonCliecked()
    {
        if (Time.time - btnTime < 1)
        {
            cheatBtnClick++;
            if(cheatBtnClick > 5)
            {
                cheatDot.SetActive(true);
                GameManager.CHEAT = true;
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
    /// Shows the simulator button only when CHEAT is on and hides it otherwise; a missing button
    /// reference is skipped.
    /// </summary>
    void check_Ignore_Simulator()
    {
        if (GameManager.CHEAT)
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
    /// <summary>
    /// Chooses the destination in priority order: replay rooms and SmartFox cockpit sessions go to
    /// the cockpit, then the config start mode "fpv" or "cockpit" does too, and everything else
    /// goes to the control room.
    /// </summary>
    void gotoCockpit()
    {
        Debug.Log("goto cockpit");
        // A stored "location" of 1 means shared; a missing key reads as 0.
        GameManager.fcLocationShared = PlayerPrefs.GetInt("location", 0) == 1;
        GameManager.mainmenut = true;
        if (GameManager.isReplay)
        {
            GameStateManager.instace.toCockpit();
            return;
        }
        if (SmartfoxManager.instance.IsCockpit)
        {
            GameStateManager.instace.toCockpit();
            return;
        }
        if(ConfigLoader.configData["startmode"].str == "fpv" || ConfigLoader.configData["startmode"].str == "cockpit")
        {
            directCockpitflag = true;
            GameStateManager.instace.toCockpit();
            return;
        }
        GameStateManager.instace.toControlRoom();
    }
    /// <summary>
    /// Builds a query such as "pcpilot&amp;buildNo=&lt;buildId&gt;&amp;&lt;app
    /// version&gt;&amp;t=&lt;timestamp&gt;" for GetApiUrl; the timestamp makes every request URL
    /// differ.
    /// </summary>
    IEnumerator VersionCheck()
    {
        versionCheckObject.SetActive(true);
        connectingStatus.text = "Checking for Update";
        string apique = "VersionCheck"; //rest api string
        string build = "&buildNo=" + settings.buildId + "&" + Application.version + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        string url = GameManager.GetApiUrl(apique, "pcpilot" + build);
        Debug.Log("versioncheck " + url);
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        // On failure a dot is added to the status, so repeated failures show "Checking for
        // Update...", and after five seconds a fresh copy of this coroutine is started; there is
        // no retry limit.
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
            // A flag of 1 shows the server message and keeps the version panel up, and
            // versionChecked stays false, so submitting a code does nothing.
            if (data["flag"].n == 1)
            {

                connectingStatus.text = data["msg"].str;
            }
            else
            {
                connectingStatus.text = "";
                versionChecked = true;
                // Runs the resource check before the panel is hidden; the main menu appears only
                // after ResourceTestDoneClicked.
                ResourceTestClicked();

                versionCheckObject.SetActive(false);

            }
        }
    }
    /// <summary>
    /// Back button of the loading menu that join-crew and its errors open; returns to the main
    /// menu.
    /// </summary>
    public void LoadingMenuBackClicked()
    {
        loadingMenuObject.SetActive(false);
        EnableMainmenu();
    }
    /// <summary>
    /// Does nothing until the version check has passed. The local passcode hides the public
    /// passcode field, which this method leaves unchanged.
    /// </summary>
    public void OnSubmitClicked()
	{
        if (versionChecked)
        {
            passcodeKeyboard.SetActive(false);
            loadingObject.SetActive(true);
            connectingStatus.text = "CONNECTING..";
            string passcode = passcodeInput.text;
            string password = passwordInput.text;
            GameManager.currentPasscode = passcode;
            StartCoroutine(PasscodeContactServer(passcode, password));
        }
	}
    /// <summary>
    /// Continues a sign-in that PasscodeContactServer paused to show the enterprise basic welcome
    /// panel.
    /// </summary>
    public void OnBasicNextClicked()
    {
        goToControlRoom();
        basicWelocme.SetActive(false);
    }
    /// <summary>
    /// Starts the SmartFox login; the scene change happens later, in Update, once the room exists.
    /// </summary>
    void goToControlRoom()
    {
        GameManager.mainmenus = true;
        Debug.Log("starting session");
        SmartfoxManager.instance.OnLoginButtonClick();
    }
    /// <summary>
    /// Both values are URL-escaped and the password is appended as "&amp;pwd=". Only the code is
    /// logged.
    /// </summary>
    IEnumerator PasscodeContactServer(string passcode,string password)
    {
        GameManager.currentPasscode = passcode;
        string apique = "Passcode"; //rest api string
        string url = GameManager.GetApiUrl(apique, UnityWebRequest.EscapeURL(passcode) + "&pwd="+UnityWebRequest.EscapeURL(password));
        Debug.Log("passcodeapi " + passcode);
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        if (string.IsNullOrEmpty(uwr.error))
        {
            var txttime1 = uwr.downloadHandler.text;
            JSONObject data = new JSONObject(txttime1);
           
            Debug.Log(txttime1);
            // Result 0 shows the server message and brings the keyboard back; result 1 is split by
            // isSector first and by status second.
            int result = (int)data["result"].n;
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
                // A sector reply takes the control room path and skips PasscodeSuccess and the
                // status check.
                if(issecror == 1)
                {
                    GameManager.isControlRoomMode = true;
                    SecPasscodeSuccess(data);
                    goToControlRoom();
                }
                else if (val == 0)
                {
                    // The simulator_mode check comes after PasscodeSuccess, so "1" overrides the
                    // userType it parsed from droneType.
                    PasscodeSuccess(data);
                    if (data["info"]["simulator_mode"].str == "1")
                    {
                        GameManager.userType = 3;
                    }
                    // In enterprise basic mode the welcome panel is shown once per install,
                    // tracked by the "basicWelcome" PlayerPrefs key. In that case the sign-in
                    // waits for OnBasicNextClicked.
                    if (GameManager.isEnterpriseBasicMode)
                    {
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
                    // Status 1 means the code is taken, and the user is returned to the keyboard.
                    connectingStatus.text = "Sorry, your session code is currently in use.";
                    passcodeKeyboard.SetActive(true);
                    loadingObject.SetActive(false);
                }
            }
            
            
        }
        else
        {

            // A transport or HTTP error shows the error text itself and returns the user to the
            // keyboard.
            Debug.Log(uwr.error);
            connectingStatus.text = uwr.error;
            passcodeKeyboard.SetActive(true);
            loadingObject.SetActive(false);
        }



        
    }
    /// <summary>
    /// Fills the control room statics from a sector reply and then loads the config. int.TryParse
    /// and double.TryParse write 0 when a string does not parse; for example, passcode "A12" keeps
    /// currentPasscode "A12" but sets actualPasscode to 0.
    /// </summary>
    void SecPasscodeSuccess(JSONObject data)
    {
        GameManager.currentPasscode = data["info"]["passcode"].str;
        int res;
        int.TryParse(data["info"]["passcode"].str, out res);
        GameManager.actualPasscode = res;
        res = 0;
        int.TryParse(data["info"]["roomId"].str, out GameManager.GS_room_Id);
        Debug.Log(data["info"]["roomId"].str + " room id " + GameManager.GS_room_Id);
        // pilotId and nickName are read only when present; otherwise the earlier values stay.
        if (data["info"]["pilotInfo"].HasField("pilotId"))
        {
            GameManager.player_id = (int)data["info"]["pilotInfo"]["pilotId"].n;
        }
        if (data["info"]["pilotInfo"].HasField("nickName"))
        {
            GameManager.pilotName = data["info"]["pilotInfo"]["nickName"].str;
        }
        // The sector bounds and zoom come as strings, and each one that fails to parse becomes 0.
        ControlRoomManager.sectorName = data["info"]["sectorInfo"]["sector_name"].str;
        double.TryParse(data["info"]["sectorInfo"]["center_lng"].str, out ControlRoomManager.centerLon);
        double.TryParse(data["info"]["sectorInfo"]["center_lat"].str, out ControlRoomManager.centerLat);
        double.TryParse(data["info"]["sectorInfo"]["top_left_lng"].str, out ControlRoomManager.topleftLon);
        double.TryParse(data["info"]["sectorInfo"]["top_left_lat"].str, out ControlRoomManager.topleftLat);
        double.TryParse(data["info"]["sectorInfo"]["bottom_right_lng"].str, out ControlRoomManager.bottomrightLon);
        double.TryParse(data["info"]["sectorInfo"]["bottom_right_lat"].str, out ControlRoomManager.bottomrightLat);
        int.TryParse(data["info"]["sectorInfo"]["zoom_level"].str, out ControlRoomManager.zoomLevel);

        ControlRoomManager.CameraListInfo = data["info"]["cameraInfo"];
        // A sector sign-in always acts as the active pilot, not an observer.
        GameManager.playerType = CrewRole.PILOT;
        GameManager.isPilotActiveType = true;
        GameManager.isObserver = false;
        LoadConfig(data);
    }
	/// <summary>
	/// Copies a normal sign-in reply into statics and ends by loading the config.
	/// PasscodeContactServer, the join-crew response and StartSimulator all call it. The whole
	/// reply is kept in GameManager.loginData.
	/// </summary>
	public void PasscodeSuccess(JSONObject data)
	{
        GameStateManager.isMapLoaded = false;
        GameManager.loginData = data;
        Debug.Log("info time " + data["info"]["rtmp_link"].str);
        // An unparsable droneType leaves userType at 0.
        int.TryParse(data["info"]["droneType"].str, out GameManager.userType);
        Debug.Log(GameManager.userType.ToString() + "   type    " + data["info"]["droneType"].str);
        GameManager.currentUserMail = data["info"]["rtmp_stream_webrtc_stream_id"].str;
        GameManager.allStreams = data["info"]["streams"];
        if (data["info"].HasField("stereo_stream_url"))
        {
            GameManager.stream1Url = data["info"]["stereo_stream_url"].str;
            GameManager.stream2Url = data["info"]["stereo_stream_small_url"].str;
        }
        if (data["info"].HasField("is_gimbal_rvr_mode"))
        {
            GameManager.isGimbal = data["info"]["is_gimbal_rvr_mode"].str == "1";
        }
        GameManager.teamName = data["info"]["team_name"].str;
        
        // The initial 1 does not survive: int.TryParse writes 0 on failure, so a missing or
        // non-numeric value counts as multiplayer and only "1" means single player.
        int isSingle = 1;
		int.TryParse (data ["info"]["is_single_player"].str, out isSingle);
        GameManager.isMultiplayer = isSingle != 1;
        if (data["info"].HasField("is_replay_room"))
        {
            GameManager.isReplay = data["info"]["is_replay_room"].str == "1";
            Debug.Log("is replay room " + GameManager.isReplay.ToString());
        }
        // The flight a replay room plays; a replay started from the menu has set it already.
        if (data["info"].HasField("flightID"))
        {
            int.TryParse(data["info"]["flightID"].str, out GameManager.flightId);
        }
        if (data["info"].HasField("is_super_user"))
        {
            GameManager.isSuperUser = data["info"]["is_super_user"].str == "1";
        }
        
        // These defaults are reset before the role switch, so a role that does not choose a seat
        // stays at BACK.
        GameManager.showGetHelp = true;
        GameManager.seatSide = Side.BACK;
        // Both "Gimbal" and "GroundVehicle" use mode "6", but Gimbal sets GameManager.isGimbal
        // while GroundVehicle sets GameStateManager.IsRvr.
        if (data["info"].HasField("Mode"))
        {
            // A Mode not listed here leaves gameMode and the other flags as they were. This switch
            // must run before the pilotType switch, because the "camera" case reads
            // isEnterpriseBasicMode.
            switch (data["info"]["Mode"].str)
            {
                case "Race":
                    GameStateManager.gameMode = "0";
                    GameStateManager.IsPerformanceTracking = true;
                    GameManager.enableGamePlay = true;
                    break;
                case "Tour":
                    GameStateManager.gameMode = "3";
                    break;
                case "Enterprise":
                    GameStateManager.gameMode = "1";
                    // Only the exact string "BASIC" enables basic mode; if the field is absent,
                    // the previous value stays.
                    if (data["info"].HasField("enterprise_mode"))
                    {
                        GameManager.isEnterpriseBasicMode = data["info"]["enterprise_mode"].str == "BASIC";
                    }
                    break;
                case "Robot":
                    GameStateManager.gameMode = "9"; //"RobotFlight";
                    break;
                case "Gimbal":
                    GameStateManager.gameMode = "6"; //"ChangingOrientation";
                    GameManager.isGimbal = true;
                    if (data["info"].HasField("enterprise_mode"))
                    {
                        GameManager.isEnterpriseBasicMode = data["info"]["enterprise_mode"].str == "BASIC";
                    }
                    break;
                case "GroundVehicle":
                    GameStateManager.gameMode = "6"; //"ChangingOrientation";
                    GameStateManager.IsRvr = true;
                    break;
            }
        }

        GameManager.roomJoinAccessKey = data["info"]["roomJoinAccessKey"].str;
        // Each case sets only its own flags, and the others keep whatever they held before. A
        // pilotType not listed leaves playerType unchanged.
        switch (data ["info"]["pilotType"].str) {
            //pilot,copilot,observer,pilot_observer
        case "pilot":
            GameManager.playerType = CrewRole.PILOT;
            GameManager.isPilotActiveType = true;
            GameManager.isObserver = false;
            GameManager.isVoiceOn = true;
            GameManager.seatSide = Side.LEFT;
            GameManager.iAmLeft = true;
            GameManager.shareAllCommands = true;
                break;
            case "copilot":
			GameManager.playerType = CrewRole.COPILOT;
			GameManager.isPilotActiveType = true;
			GameManager.isObserver = false;
                GameManager.seatSide = Side.RIGHT;
                break;
            case "observer":
			GameManager.playerType = CrewRole.OBSERVER;
			GameManager.isObserver = true;
			GameManager.isPilotActiveType = false;
                GameManager.seatSide = Side.BACK;
                break;
            case "pilot_observer":
			GameManager.playerType = CrewRole.PUBLIC_OBSERVER;
			GameManager.isObserver = true;
			GameManager.isObserverAudioConferenceOn = true;
			GameManager.isControlClientOn = true;
			GameManager.isChatEnabled = true;
			GameManager.showGetHelp = false;
			GameManager.isPilotActiveType = false;
                GameManager.seatSide = Side.BACK;
                break;
            case "camera":
			GameManager.playerType = CrewRole.CAMERA_OBSERVER;
			GameManager.isPilotActiveType = false;
                // A camera user in enterprise basic mode with seat_role "LEFT" or "RIGHT" takes
                // that seat as an active pilot; otherwise it stays at BACK and inactive.
                if (GameManager.isEnterpriseBasicMode)
                {
                    if(data["info"]["seat_role"].str == "LEFT")
                    {
                        GameManager.seatSide = Side.LEFT;
                        GameManager.isPilotActiveType = true;
                    } else if (data["info"]["seat_role"].str == "RIGHT")
                    {
                        GameManager.seatSide = Side.RIGHT;
                        GameManager.isPilotActiveType = true;
                    }
                }
                break;
            case "web_observer":
                GameManager.playerType = CrewRole.WEB_PILOT;
                GameManager.isPilotActiveType = true;
                GameManager.isObserver = false;
                GameManager.isVoiceOn = true;
                // Overrides any gameMode chosen by the Mode switch above and turns on takeoff and
                // controls in SmartfoxManager directly.
                GameStateManager.gameMode = "6"; //"ChangingOrientation";
                SmartfoxManager.instance.isTakeOff = true;
                SmartfoxManager.instance.isControlsEnabled = true;

                break;


        }
        Debug.Log("pilot Type " + GameManager.playerType.ToString());
        // Replay rooms override the role flags: conference and chat on, help hidden.
        if (GameManager.isReplay)
        {
            GameManager.isObserverAudioConferenceOn = true;
            GameManager.isChatEnabled = true;
            GameManager.showGetHelp = false;
        }
        Debug.Log("userType read " + GameManager.playerType.ToString());
        // Stored as a ready query fragment, "&sessionkey=" followed by the key.
        GameManager.currentDataServer= "&sessionkey=" + data["info"]["session_api_key"].str;
        int.TryParse(data["info"]["roomId"].str, out GameManager.GS_room_Id);
        Debug.Log(data["info"]["roomId"].str+ " room id "+ GameManager.GS_room_Id);
        isSingle = 0;
        // isSingle is reused as a scratch integer: any nonzero is_gunner turns on
        // rightHandsGaming.
        int.TryParse(data["info"]["is_gunner"].str, out isSingle);
        GameManager.rightHandsGaming = isSingle != 0;
        GameManager.currentPasscode = data["info"]["passcode"].str;
        int.TryParse(data["info"]["passcode"].str, out GameManager.actualPasscode);
        isSingle = 0;
        GameManager.requredAppVersion = data["info"]["apk_version"].str;
        // Everyone but an observer can speak. An observer with a "can_speak" field has its own voice
        // turned off and can speak only through the conference; isVoiceOn is read just below for
        // voiceType.
        GameManager.canSpeak = !GameManager.isObserver;
        if (GameManager.isObserver && data["info"].HasField("can_speak"))
        {
            GameManager.isVoiceOn = false;
            int.TryParse(data["info"]["can_speak"].str, out isSingle);
            GameManager.canSpeak = isSingle != 0;
            GameManager.isObserverAudioConferenceOn = true;
            Debug.Log("can speak" + GameManager.canSpeak.ToString());
        }
        GameManager.groupChatChannel = data["info"]["room"].str;
        // voiceType follows isVoiceOn after the observer adjustment above.
        if (GameManager.isVoiceOn)
            GameManager.voiceType = true;
        else
            GameManager.voiceType = false;
        // The joystick threshold comes in tenths: "7" gives thresoldValue 0.7 and
        // thresoldValueNumeric 7, and a missing value gives 0.
        int.TryParse(data["info"]["threshold_joystick"].str, out isSingle);
        GameManager.thresoldValue = isSingle / 10f;
        GameManager.thresoldValueNumeric = isSingle;
        Debug.Log("thresold " + GameManager.thresoldValue.ToString());
        // Only "1" marks a recorded room, and only then is the stereo file name read.
        if (data["info"].HasField("is_recorded_room") && data["info"]["is_recorded_room"].str == "1")
        {
            GameManager.isRecordedRoom = true;
            GameManager.stereoFileName = data["info"]["stereo_stream_video_source"].str;
        } else
            GameManager.isRecordedRoom = false;
        string tempChannel = data["info"]["channel_name"].str;

        Debug.Log("chanelName " + tempChannel);
        // A non-empty channel name is stored and a voice channel is created for it through
        // GameStateManager.
        if (tempChannel != null && tempChannel != "")
        {
            GameManager.dissonanceRoomName = tempChannel;
            GameStateManager.instace.Createchannel(tempChannel);
        }
        isSingle = 0;
        int.TryParse(data["info"]["debug_mode"].str,out isSingle);
        GameManager.debugMode = isSingle != 0;
        if (data["info"]["pilotInfo"].HasField("pilotId"))
        {
            GameManager.player_id = (int)data["info"]["pilotInfo"]["pilotId"].n;
        }
        if (data["info"]["pilotInfo"].HasField("nickName"))
        {
            GameManager.pilotName = data["info"]["pilotInfo"]["nickName"].str;
        }
        // Avatar values above 2 become 0; for example, "5" gives 0. The result is stored in
        // tiltVideo and in the seat's avatar slot.
        int avatarId = 0;
        int.TryParse(data["info"]["pilotInfo"]["avatar"].str, out avatarId);
        if (avatarId > 2)
            avatarId = 0;
        GameManager.tiltVideo = avatarId;

        // The left seat records the name, avatar and id as the current pilot, and the right seat
        // records the name and avatar as co-pilot. BACK records neither.
        if(GameManager.seatSide == Side.LEFT)
        {
            GameManager.currentPilotNick = GameManager.pilotName;
            GameManager.avatarLeft = avatarId;
            GameManager.currentPilotId = GameManager.player_id;
        } else if(GameManager.seatSide == Side.RIGHT)
        {
            GameManager.currentPco_pilotNick = GameManager.pilotName;
            GameManager.avatarRight = avatarId;
        }
        Debug.Log(GameManager.isEnterpriseBasicMode.ToString() + " place" + GameManager.seatSide.ToString() + " " + GameManager.pilotName + " name " + GameManager.currentPco_pilotNick);
        // The logo is downloaded only when the URL is non-empty, and logo_txt1 is read only when
        // logo_url1 exists.
        if (data["info"].HasField("logo_url1"))
        {
            string temp = data["info"]["logo_url1"].str;
            if (!string.IsNullOrEmpty(temp))
            {
                GameStateManager.instace.DownloadLogo(temp);
            }
            if (data["info"].HasField("logo_txt1"))
            {
                GameStateManager.logoStr = data["info"]["logo_txt1"].str;
            }

        }
        if (data["info"].HasField("downloadable"))
        {
            AddressableDownloader.instance.Load(data["info"]["downloadable"]);
        }
        // A "STEREO" main stream fixes the video size at 3840 by 1080.
        if (data["info"].HasField("main_stream") && data["info"]["main_stream"].str == "STEREO")
        {
            GameManager.videoWidth = 3840;
            GameManager.videoHeight = 1080;
            GameManager.airConditioner = true;
        }
        if (data["info"].HasField("accountType"))
        {
            GameManager.accountType = (int)data["info"]["accountType"].n;
        }
        // The ports are read as JSON numbers, while the domain is read as a string.
        if (data["info"].HasField("data_server"))
        {
            GameManager.currentDataServerData = data["info"]["data_server"];
            GameManager.serverLoc = data["info"]["data_server"]["domain"].str;
            // Assigned from the reply's tcp_port value.
            GameManager.gameServer = (int)data["info"]["data_server"]["tcp_port"].n;
            GameManager.udpPort =(int)data["info"]["data_server"]["udp_port"].n;
            GameManager.wsPort = (int)data["info"]["data_server"]["ws_port"].n;
        }
        // When "ip" is present, longitude and latitude are read as numbers alongside it.
        if (data["info"].HasField("ip"))
        {
            GameManager.client_ip = data["info"]["ip"].str;
            GameManager.client_longitude = data["info"]["longitude"].n;
            GameManager.client_latitude = data["info"]["latitude"].n;
        }
        LoadConfig(data);
    }

    /// <summary>
    /// The config URLs are set before Load so that the first load uses them; once the config is
    /// loaded it is not loaded again. Every sign-in needs it: gotoCockpit reads its start mode.
    /// </summary>
    void LoadConfig(JSONObject data)
    {
        // Each URL is replaced only when its field is present; otherwise the earlier one is kept.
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

        if (!ConfigLoader.bcxy)
        {
            ConfigLoader.Load();
        }
    }
    /// <summary>
    /// The Replaycode reply carries flightID and passcode as strings. Any failure, or a success
    /// value other than 1, shows the no-replay message and returns to the menu.
    /// </summary>
    IEnumerator ReplayserverRequestMethod()
    {
        connectingStatus.text = "Connecting..";
        string url = GameManager.GetApiUrl("Replaycode", "");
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



    /// <summary>
    /// Leaves the message up for two seconds before the main menu returns.
    /// </summary>
    IEnumerator ReploayfailedMethod()
    {
        connectingStatus.text = "No replay available currently, try again later";
        yield return new WaitForSeconds(2.0f);
        EnableMainmenu();
    }
	/// <summary>
	/// flightId is parsed before signing in, so GameManager.flightId is already set when
	/// PasscodeSuccess runs. The sign-in uses the replay passcode with a fixed password.
	/// </summary>
	IEnumerator ReplayserverResponseMethod(string flightId, string passcode)
	{
        connectingStatus.text = "Connecting..";
        int.TryParse(flightId, out GameManager.flightId);
        StartCoroutine(PasscodeContactServer(passcode, "<REPLAY_PASSWORD>"));
		yield return new WaitForEndOfFrame();
    }

    IEnumerator JoinCrewServerResponseMethod()
	{
        connectingStatus.text = "Connecting..";
        string url = GameManager.GetApiUrl("Joincrew", "");
        UnityWebRequest uwr = UnityWebRequest.Get(url);
        yield return uwr.SendWebRequest();
        // A failed request shows the connecting error with the loading menu, whose back button
        // brings back the menu, as code 5 does.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            // Error
            Debug.Log("Error");
            connectingStatus.text = "Connecting Error";
            loadingMenuObject.SetActive(true);
        }
        else
        {
            // Show results as text
            JSONObject data = new JSONObject(uwr.downloadHandler.text);
            // Results 3 to 6 keep the user on the loading menu with a message; result 6 shows the
            // server's own text.
            int val = (int)data["result"].n;
            Debug.Log("result " + data.ToString());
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
                // Any other result is treated as a sign-in reply. The crew and conference flags
                // are set before PasscodeSuccess, which only ever sets the conference flag to
                // true.
                GameManager.isObserverAudioConferenceOn = true;
                GameManager.isCrewMember = true;
                PasscodeSuccess(data);
                goToControlRoom();
            }
        }
    }


	/// <summary>
	/// Turns tour mode off, hides the menu, starts the replay lookup and logs a "replayStart"
	/// analytics screen event with no parameters.
	/// </summary>
	public void ReplayStartClicked()
	{
        GameManager.tourMode = false;
        mainmenuObject.SetActive(false);
        
		StartCoroutine (ReplayserverRequestMethod ());
        Dictionary<string, object> parametersEvent = new Dictionary<string, object>();
        GameAnalyticsHelper.screenLoad("replayStart", parametersEvent);


    }

    /// <summary>
    /// Swaps the main menu for the simulator menu; StartSimulator is the sign-in that follows it.
    /// </summary>
    public void SimulatorStartClicked()
    {
        mainmenuObject.SetActive(false);
        simulatorMenuObject.SetActive(true);
    }
    /// <summary>
    /// The first time on an install, only the 2D crew welcome is shown and "creWelcome" is stored;
    /// the request is not sent on that click. Later clicks hide both welcome panels and send the
    /// join-crew request.
    /// </summary>
    public void JoinCrewClicked()
	{
        mainmenuObject.SetActive(false);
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


	/// <summary>
	/// Clears any old status message before the code entry panel opens.
	/// </summary>
	public void EnterCodeClicked()
	{
        connectingStatus.text = "";
        EnterCodeObject.SetActive(true);
        mainmenuObject.SetActive(false);
    }
    /// <summary>
    /// Unlike EnableMainMenu, this also hides the code entry and simulator panels, but it leaves
    /// currentMenuState unchanged.
    /// </summary>
    public void EnableMainmenu()
    {
        EnterCodeObject.SetActive(false);
        mainmenuObject.SetActive(true);
        simulatorMenuObject.SetActive(false);
    }


	/// <summary>
	/// Called when the version check passes: starts the resource check and hides the menu and
	/// keyboard until ResourceTestDoneClicked.
	/// </summary>
	public void ResourceTestClicked()
	{
       
            resourceCheck.CheckResource();
            mainmenuObject.SetActive(false);
            passcodeKeyboard.SetActive(false);
        
    }
	/// <summary>
	/// Closes the resource check canvas and shows the main menu, setting the menu state.
	/// </summary>
	public void ResourceTestDoneClicked()
	{
        resourceCheck.CloseCanvas();
        EnableMainMenu();
    }
    public void OnExitClicked()
    {
        SoundManager.instance.PlayButtonClick();
        // On Mac the process is killed directly, and Application.Quit is used everywhere else.
        if (GameManager.isMac)
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            return;
        }
        Application.Quit();
    }

    /// <summary>
    /// Applies a simulator reply like a normal sign-in, then forces userType to 3 over the parsed
    /// droneType before the login starts.
    /// </summary>
    public void StartSimulator(JSONObject data)
    {
        PasscodeSuccess(data);
        GameManager.userType = 3;
        goToControlRoom();
    }    
    

}
