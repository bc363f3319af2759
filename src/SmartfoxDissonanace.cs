/*
 * Connects a Unity client to a SmartFoxServer 2X zone and logs in with a passcode and seat and
 * observer flags taken from GameManager. Once the Dissonance network reports it is initialized, it
 * publishes its voice codec settings as the "us" user variable and joins the room id held in
 * GameManager.GS_room_Id. Because thread-safe mode is on, every SmartFox event is queued and only
 * dispatched by the ProcessEvents call in Update, so all handlers run on Unity's main thread.
 * Incoming public messages, private messages and extension responses are routed by their command
 * string to the drone UI, video, comments, button and voice components. Update also sends a
 * once-per-second UPING while in a room and, after the server has pinged at least once, watches
 * for those pings to stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Logging;
using Sfs2X.Util;
using Sfs2X.Core;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Dissonance;
using Dissonance.Audio.Codecs;
using Dissonance.Integrations.Smartfox;

/// <summary>
/// Scene component reached by other scripts through the static instance field. Start connects at
/// once, with no user action, using the inspector values.
/// </summary>
public class SmartfoxDissonanace : MonoBehaviour
{
    #region Public inspector variables

    // Default connection settings

    [Tooltip("IP address or domain name of the SmartFoxServer 2X instance")]
    public string host = "203.0.113.10";

    /// <summary>
    /// Port handed to ConfigData in OnLoginButtonClick. The field is private, so it keeps this
    /// value unless code in this class changes it.
    /// </summary>
    [Tooltip("TCP port listened by the SmartFoxServer 2X instance; used for regular socket connection in all builds except WebGL")]
    int tcpPort = 9933;

    [Tooltip("WebSocket port listened by the SmartFoxServer 2X instance; used for in WebGL build only")]
    int wsPort = 8888;

    /// <summary>
    /// Zone name handed to ConfigData when connecting.
    /// </summary>
    [Tooltip("Name of the SmartFoxServer 2X Zone to join")]
    string zone = "Drone";

    /// <summary>
    /// Set in Awake, so the last component to awaken is the one other scripts reach.
    /// </summary>
    public static SmartfoxDissonanace instance;

    /// <summary>
    /// Reset to 0:00 when a "t0" public message arrives.
    /// </summary>
    public Text timeText;
    public Text navText;
    /// <summary>
    /// Hidden in Start together with cmdSentText unless GameManager.debugMode is on.
    /// </summary>
    public Text cmdText;
    /// <summary>
    /// Shows the last command text sent by the SendCommand, SendTakeoff and SendBlockBreaking
    /// methods.
    /// </summary>
    public Text cmdSentText;

    #endregion

    #region Public variables

    /// <summary>
    /// Must be assigned before Start. JoinRoomCrtRoutine polls it for IsInitialized and reads its
    /// Codec; incoming voice packets go to ReceiveVoiceData, and speakers are announced to it
    /// through RaiseSpeechStarted.
    /// </summary>
    public SmartfoxDissonanceNetwork voipNetwork;


    /// <summary>
    /// Copied into GameManager.currentPasscode in Start, from where OnConnection puts it into the
    /// login parameters.
    /// </summary>
    public String passcode;
    /// <summary>
    /// Copied into GameManager.iAmLeft in Start; true is sent as is_right_seat 0 at login.
    /// </summary>
    public bool isLeft = false;
    /// <summary>
    /// Set to true by the READY extension response and to false by NOTREADY.
    /// </summary>
    public bool readyStatus = false;
    #endregion

    #region Public properties

    /// <summary>
    /// The instance of the SmartFox client class.
    /// An instance of this class must be created first to perform all client-server operations (e.g. connecting to the server, sending requests, etc...)
    /// </summary>
    public SmartFox sfs;

    #endregion


    #region Private variables

    /// <summary>
    /// Set in OnApplicationQuit so that OnConnectionLost returns before reading a disconnect
    /// reason.
    /// </summary>
    private Boolean QuitCalled = false;
    /// <summary>
    /// Assigned in OnRoomJoin. While it is null, Update sends no UPING and runs no watchdog, and
    /// SendAudioToPlane does nothing.
    /// </summary>
    public Room myRoom;
    public int myID;
    public bool udpIntialized = false;
    /// <summary>
    /// Holds the room the client was in when START_REC arrived.
    /// </summary>
    private int lastRecordingRoomId;
    /// <summary>
    /// Target room id taken from START_REC data and copied into GameManager.GS_room_Id.
    /// </summary>
    private int roomIdToJoin;
    public bool recordingObserver = false;
    public Text latecyText;
    /// <summary>
    /// Send time of the newest UPONG accepted. Replies carrying an earlier time are dropped, so an
    /// older reply that arrives late cannot overwrite a newer latency reading.
    /// </summary>
    private float UDP_time;
    /// <summary>
    /// Becomes true on the first $Unity.PING. Only after that does Update run the stale-ping
    /// watchdog.
    /// </summary>
    public bool serverPingTest;
    /// <summary>
    /// Time.time at which the latest $Unity.PING arrived.
    /// </summary>
    public float lastServerPing;
    /// <summary>
    /// Seconds counted while pings are stale. It is reset to 0 whenever a ping is less than 11
    /// seconds old.
    /// </summary>
    private float serverTestTime;
    /// <summary>
    /// Latches after the watchdog has moved the camera once. The shown code never clears it.
    /// </summary>
    private bool serverFailed;

    #endregion

    #region Unity methods

    void Awake()
    {
        // Awake runs before any Start, so other components can read instance from their own Start.
        instance = this;
    }
    void Start()
    {

        // Initialize SmartFox client class and set basic event handlers
        sfs = new SmartFox();
        // In thread-safe mode events are queued until ProcessEvents is called. Update does that
        // every frame, so no handler runs until the first Update.
        sfs.ThreadSafeMode = true;

        // Set connection event handlers
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.UDP_INIT, OnUDPInit);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);

        // Chat

        // Public message
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);

        // Private message
        sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);

        // Room handling
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdded);
        sfs.AddEventListener(SFSEvent.ROOM_REMOVE, OnRoomRemoved);

        // Extension response
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);

        sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
        sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariableUpdate);

        // These GameManager values must be set before connecting, because OnConnection reads them
        // to build the login parameters.
        GameManager.currentPasscode = passcode;

        GameManager.isMultiplayer = true;

        GameManager.iAmLeft = isLeft;
        GameManager.isObserver = false;
        // Room id that JoinRoomCrtRoutine joins after login. A START_REC private message can
        // replace it.
        GameManager.GS_room_Id = 5;
        // Connects immediately. The result arrives later as a CONNECTION event handled by
        // OnConnection.
        OnLoginButtonClick();

        if (!GameManager.debugMode)
        {
            cmdText.gameObject.SetActive(false);
            cmdSentText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the TCP connection settings from the host, port and zone fields. Connect is
    /// asynchronous and reports success or failure only through OnConnection.
    /// </summary>
    public void OnLoginButtonClick()
    {
        // Set connection parameters
        ConfigData cfg = new ConfigData();
        cfg.Host = host;
        cfg.Port = tcpPort;
        cfg.Zone = zone;

        sfs.Connect(cfg);
    }
    private void EnableGui()
    {

    }

    /// <summary>
    /// On success, shares this client with SmartfoxManager and sends the login request; on failure
    /// it only calls EnableGui.
    /// </summary>
    private void OnConnection(BaseEvent evt)
    {
        Debug.Log("OnConnection ");

        if ((bool)evt.Params["success"])
        {

            Debug.Log("SFS2X API version: " + sfs.Version);
            Debug.Log("Connection mode is: " + sfs.ConnectionMode);

            // SmartfoxManager.instance must already exist here, or this line throws.
            SmartfoxManager.instance.sfs = sfs;

            // Login
            ISFSObject pars = new SFSObject();
            pars.PutUtfString("passcode", GameManager.currentPasscode);
            // Start sets isMultiplayer to true, so is_single_player is always 0 from this flow.
            // Seat and observer flags are inverted differently: with isLeft true the request
            // carries is_right_seat 0, and a non-observer sends is_observer 0.
            pars.PutInt("is_single_player", GameManager.isMultiplayer == true ? 0 : 1);
            pars.PutInt("is_right_seat", GameManager.iAmLeft ? 0 : 1);
            pars.PutInt("is_observer", GameManager.isObserver ? 1 : 0);
            // User name and password are empty strings; the passcode and flags travel in pars
            // instead. The zone is given here as a literal rather than from the zone field.
            sfs.Send(new Sfs2X.Requests.LoginRequest("", "", "Drone", pars));
        }
        else
        {
            EnableGui();
        }
    }

    /// <summary>
    /// Checks only after each one-second wait, so a join always takes at least a second after it
    /// starts, and it waits with no limit while voipNetwork is not initialized. It then publishes
    /// the "us" variable and joins the target room. Peers read this variable in OnUserEnterRoom and
    /// OnRoomJoin, so the codec keys and types here must match what they read.
    /// </summary>
    IEnumerator JoinRoomCrtRoutine()
    {
        do
        {
            yield return new WaitForSeconds(1f);
        } while (!voipNetwork.IsInitialized);

        ISFSObject userData = new SFSObject();
        userData.PutInt("sid", sfs.MySelf.Id);
        userData.PutBool("ob", GameManager.isObserver);
        userData.PutBool("isLeft", GameManager.iAmLeft);
        CodecSettings codecSettings = voipNetwork.Codec;
        // The codec enum is sent as a byte and the frame size as an int; receivers cast them back
        // to Codec and UInt32 to rebuild CodecSettings.
        userData.PutByte("Codec", (byte)codecSettings.Codec);
        userData.PutInt("FrameSize", (int)codecSettings.FrameSize);
        userData.PutInt("SampleRate", codecSettings.SampleRate);
        UserVariable userVariable = new SFSUserVariable("us", userData);
        sfs.MySelf.SetVariable(userVariable);
        // The variable update is sent before the join request, so the "us" data is already
        // requested when the join goes out.
        sfs.Send(new SetUserVariablesRequest(sfs.MySelf.GetVariables()));
        SendJoin(GameManager.GS_room_Id);
    }
    /// <summary>
    /// Records the assigned user id, starts the room-join coroutine and starts UDP setup in
    /// parallel. The coroutine does not wait for UDP to finish.
    /// </summary>
    private void OnLogin(BaseEvent evt)
    {
        EnableGui();
        Debug.Log("property count  " + sfs.MySelf.Properties.Count);
        GameManager.staticMyUserId = sfs.MySelf.Id;
        myID = sfs.MySelf.Id;

        Debug.Log("OnLogin ");

        StartCoroutine(JoinRoomCrtRoutine());

        // UDP uses the same host as TCP, on port 9936. The outcome is reported through OnUDPInit.
        sfs.InitUDP(host, 9936);
    }


    /// <summary>
    /// Sets udpIntialized only on success; a failure is logged and leaves the flag false.
    /// </summary>
    void OnUDPInit(BaseEvent evt)
    {
        Debug.Log("OnUDPInit");
        Debug.Log("success  " + evt.Params["success"]);
        if ((Boolean)evt.Params["success"])
        {
            udpIntialized = true;
        }
        else
        {
            Debug.Log("UDP init failed!");
        }
    }

    /// <summary>
    /// Runs on any room variable update but acts only on "jc", which SendAudioToObserver sets. It
    /// assumes myRoom is already set.
    /// </summary>
    private void OnRoomVariableUpdate(BaseEvent a)
    {
        RoomVariable rv = myRoom.GetVariable("jc");
        if (rv == null)
        {
            return;
        }


        // When jc is 1, an observer calls ShowVideoPlane once for every room user that has an "us"
        // variable, including itself, so the call can repeat. A right-seat pilot mirrors jc into
        // GameManager.jcActive, and a left-seat pilot ignores it.
        if (GameManager.isObserver)
        {
            foreach (User user in myRoom.UserList)
            {


                if (rv.GetIntValue() == 1)
                {


                    UserVariable uv = user.GetVariable("us");
                    if (uv != null)
                    {

                        ISFSObject dataObj = uv.GetSFSObjectValue();
                        DroneModelManager.instance.ShowVideoPlane();
                    }
                }
            }


        }
        else
        {
            if (!GameManager.iAmLeft)
            {
                GameManager.jcActive = rv.GetIntValue() == 1;
            }


        }
    }

    private void OnUserVariablesUpdate(BaseEvent a)
    {
        User u = (User)a.Params["user"];
    }

    /// <summary>
    /// Logs the loss and calls EnableGui. When the loss follows OnApplicationQuit, it returns
    /// before reading the reason.
    /// </summary>
    private void OnConnectionLost(BaseEvent evt)
    {
        Debug.Log("OnConnectionLost");

        EnableGui();

        if (QuitCalled)
        {
            return;
        }

        String reason = ((String)evt.Params["reason"]);

        Debug.Log("OnConnectionLost reason " + reason);
    }
    /// <summary>
    /// Disconnects first, then logs the error message and every parameter key the event carries.
    /// </summary>
    private void OnLoginError(BaseEvent evt)
    {
        sfs.Disconnect();
        Debug.Log("OnLoginError " + (String)evt.Params["errorMessage"]);

        foreach (string key in evt.Params.Keys)
        {
            Debug.Log("key " + key);
        }
        EnableGui();
    }




    void Update()
    {
        if (Input.GetKeyUp(KeyCode.U))
        {
            Debug.Log("send command");

        }
        if (sfs != null)
        {
            // Dispatches every queued SmartFox event. Because thread-safe mode is on, no handler
            // in this class runs without this call.
            sfs.ProcessEvents();
        }

        if (myRoom == null)
        {
            return;
        }

      
        // Once updateTimer passes one second, it resets and a UPING carrying the client's own id
        // and Time.time is sent. The UPONG handler compares these values with the current time to
        // compute latency.
        updateTimer += Time.deltaTime;
        if (updateTimer > 1.0f)
        {
            updateTimer = 0f;

            ISFSObject dataObj = new SFSObject();
            dataObj.PutInt("id", sfs.MySelf.Id);
            dataObj.PutFloat("time", Time.time);
            sfs.Send(new PublicMessageRequest("UPING", dataObj));
        }

        // Once pings have started, silence longer than 11 seconds starts serverTestTime counting.
        // After more than 5 further seconds, roughly 16 seconds without a ping, the camera is
        // moved to (-20, 1.34, 0) once. A fresh ping resets only the counter, not serverFailed.
        if (serverPingTest)
        {
            if (Time.time - lastServerPing > 11)
            {
                serverTestTime += Time.deltaTime;
                if (!serverFailed && serverTestTime > 5)
                {
                    CameraController.Instance.transform.localPosition = new Vector3(-20, 1.34f, 0);
                    serverFailed = true;
                }
            }
            else
            {
                serverTestTime = 0;
            }
        }


    }
    /// <summary>
    /// Marks the quit first so the CONNECTION_LOST event raised by Disconnect is not treated as a
    /// lost link.
    /// </summary>
    private void OnApplicationQuit()
    {
        // Disconnect
        QuitCalled = true;
        Debug.Log("Smartfox dissconnect");
        if (sfs != null)
        {
            sfs.Disconnect();
        }

    }
    private float updateTimer = 0f;

    /// <summary>
    /// Broadcasts the new speed as an SV public message. customSpeed and the toggle UI are updated
    /// only when that SV message comes back through OnPublicMessage.
    /// </summary>
    public void SetCustomSpeed(int speedSetting)
    {
        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("set_custom_speed", speedSetting);
        sfs.Send(new PublicMessageRequest("SV", dataObj));
    }
    private int customSpeed = 50;




    /// <summary>
    /// Broadcasts a button index and operation. Receivers ignore their own echo and pass the values
    /// on to ButtonManager.
    /// </summary>
    public void SendButtonEvent(int index, int op)
    {
        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("id", index);
        dataObj.PutInt("op", op);
        sfs.Send(new PublicMessageRequest("button", dataObj));
    }
    /// <summary>
    /// Uses the command itself as the public message text.
    /// </summary>
    public void SendCommand(string cmd)
    {
        sfs.Send(new PublicMessageRequest(cmd));
        cmdSentText.text = "Command Sent: " + cmd;
    }

    /// <summary>
    /// Appends the value after a colon; for example, cmd "alt" with data 5 is sent as "alt:5". The
    /// label shows only cmd.
    /// </summary>
    public void SendCommand(string cmd,int data )
    {
        Debug.Log("cmd "+cmd );
        sfs.Send(new PublicMessageRequest(cmd+":"+data));
        cmdSentText.text = "Command Sent: " + cmd;
    }
    public void SendAudioReset()
    {

        sfs.Send(new PublicMessageRequest("AudioReset"));
    }

    /// <summary>
    /// Sends "t0". Every receiver, including the sender through the echoed public message, handles
    /// it by toggling takeoff and resetting timeText.
    /// </summary>
    public void SendTakeoff()
    {

        Debug.Log("landing ");
        sfs.Send(new PublicMessageRequest("t0"));

        cmdSentText.text = "Command Sent: t0";
    }


    public void SendBlockBreaking()
    {

        Debug.Log("landing ");
        sfs.Send(new PublicMessageRequest("nh_start"));

        cmdSentText.text = "Command Sent: nh_start";
    }

    public void SendRecord()
    {

        Debug.Log("record ");
        sfs.Send(new PublicMessageRequest("record"));
    }

    public void SendStopRecord()
    {
       
        Debug.Log("stoprecord ");

        sfs.Send(new PublicMessageRequest("stoprecord"));
    
    }

    public void OnLogoutButtonClick()
    {
        // Logout 
        if (sfs != null)
        {
            sfs.Disconnect();
        }
    }

    /// <summary>
    /// The join result arrives as a ROOM_JOIN or ROOM_JOIN_ERROR event.
    /// </summary>
    public void SendJoin(int sfsRoomId)
    {
        sfs.Send(new JoinRoomRequest(sfsRoomId));
    }



    void OnDestroy()
    {
        Debug.Log("Destroy");

    }

    #endregion

    #region Private methods

    /// <summary>
    /// True only once OnRoomJoin has stored a room that still lists this client as a member.
    /// </summary>
    public bool IsInRoom()
    {
        return myRoom != null && myRoom.ContainsUser(sfs.MySelf);
    }

    /// <summary>
    /// Sends "videopart:&lt;n&gt;" privately to every other user in the room. Receivers split on
    /// ':' in OnPrivateMessage, so "videopart:12" becomes 12. The final log line runs after every
    /// call.
    /// </summary>
    public void SendAudioToPlane()
    {

        if (myRoom == null)
        {
            return;
        }

        foreach (User user in myRoom.UserList)
        {
            if (sfs.MySelf.Id != user.Id)
            {
                Debug.Log(" send to userid " + user.Id);
                sfs.Send(new PrivateMessageRequest("videopart:" + GameManager.currentVideopart, user.Id));
            }
        }
        Debug.Log(" send failed ");

    }

    /// <summary>
    /// Scans the other users and, at the first one whose "us" variable has ob false, sets the room
    /// variable jc to 1 or 0 and returns true. It returns false when only observers or users
    /// without "us" are present. myRoom must not be null.
    /// </summary>
    public bool SendAudioToObserver(bool b)
    {
        Debug.Log(" my id " + sfs.MySelf.Id);
        foreach (User user in myRoom.UserList)
        {
            if (sfs.MySelf.Id != user.Id)
            {
                UserVariable swf = user.GetVariable("us");
                if (swf != null)
                {
                    ISFSObject dataObj = swf.GetSFSObjectValue();
                    Boolean oberserver = dataObj.GetBool("ob");
                    if (!oberserver)
                    {
                        RoomVariable rv = new SFSRoomVariable("jc", b ? 1 : 0);
                        sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { rv }));
                        return true;
                    }
                    else
                    {
                        Debug.Log(" send to userid " + user.Id);
                    }




                }
            }

        }
        Debug.Log(" send failed ");

        return false;
    }


    /// <summary>
    /// Handles private messages in order: START_REC, audiop, a drop of messages from the client
    /// itself, then "video…" messages, and finally passes the text to OnRecvChatMessage.
    /// </summary>
    private void OnPrivateMessage(BaseEvent evt)
    {
        Debug.Log("private message");
        User u = (User)evt.Params["sender"];
        string msg = (string)evt.Params["message"];

        Debug.Log(u.Id + " private  " + msg);
        

        // Remembers the current room, reads the target room id from the message data, marks this
        // client as a recording observer and overwrites GS_room_Id. It then reruns
        // JoinRoomCrtRoutine, which republishes "us" and joins the new room. It needs myRoom and
        // the data object to be present.
        if (msg == "START_REC")
        {
            lastRecordingRoomId = myRoom.Id;


            foreach (string key in evt.Params.Keys)
            {
                Debug.Log("key " + key);

            }

            SFSObject data = (SFSObject)evt.Params["data"];
            roomIdToJoin = data.GetInt("sfsRoomId");

            recordingObserver = true;
            GameManager.GS_room_Id = roomIdToJoin;

            Debug.Log("roomid to join " + roomIdToJoin);

            StartCoroutine(JoinRoomCrtRoutine());
        }
        if (msg == "audiop")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            ByteArray recvBytes = data.GetByteArray("da");
            int code = data.GetInt("code");
            int userId = data.GetInt("sfsUserId");

        }
    


        // Our own message from the server?
        if (u.Id == sfs.MySelf.Id)
        {
            return;
        }

        // Expects "prefix:number". A missing colon throws on temp[1], and a non-numeric value
        // leaves time at 0 because the TryParse result is ignored.
        if (msg.StartsWith("video"))
        {
            string[] temp = msg.Split(':');
            int time = 0;
            Int32.TryParse(temp[1], out time);

            // A pilot always shows the part on screen 2. An observer uses screen 1 for a left-seat
            // sender and screen 2 otherwise, reading the sender's "us" variable without a null
            // check.
            if (!GameManager.isObserver)
            {
                DroneModelManager.instance.SetScreen2Part(time);
            }
            else
            {
                if (((UserVariable)(u.GetVariable("us"))).GetSFSObjectValue().GetBool("isLeft") == true)
                {
                    DroneModelManager.instance.SetScreen1Part(time);

                }
                else
                {
                    DroneModelManager.instance.SetScreen2Part(time);
                }

            }
        }


        OnRecvChatMessage(u, msg);
    }


    /// <summary>
    /// Routes extension responses by cmd. Most branches return, but $Udp.au and $Unity.PING fall
    /// through to the later checks, which match nothing more and only log the cmd.
    /// </summary>
    private void OnExtensionResponse(BaseEvent evt)
    {
        String cmd = (String)evt.Params["cmd"];

        if(cmd == "$Udp.au")
        {
            SFSObject eventData = (SFSObject)evt.Params["params"];
            ByteArray recvBytes = eventData.GetByteArray("da");
            int code = eventData.GetInt("code");
            int userId = eventData.GetInt("sfsUserId");
            // Drops the client's own voice packets, which SendCustomMessage tags with its own id.
            if (sfs.MySelf.Id == userId)
            {
                return;
            }
            voipNetwork.ReceiveVoiceData(code, recvBytes.Bytes, userId);
        }
        else if(cmd == "$Udp.av")
        {
            SFSObject eventData = (SFSObject)evt.Params["params"];

            // Avatar updates are passed on only while AvatarDataSender's p2pManager exists, and
            // are otherwise dropped.
            if ( AvatarDataSender.Instance.p2pManager!= null)
            {
              AvatarDataSender.Instance.p2pManager.OnUserUdpUpdateAvatar(eventData);
            }

            return;
        }
        // Answers with $Unity.PONG and records the arrival time, which starts and feeds the
        // watchdog in Update.
        if (cmd == "$Unity.PING")
        {
            ISFSObject sendData = new SFSObject();
            sfs.Send(new ExtensionRequest("$Unity.PONG", sendData));

            serverPingTest = true;
            lastServerPing = Time.time;
        }

        Debug.Log("cmd ext  "+cmd );
        if (cmd == "CMT")
        {
            Debug.Log("ex CMT");


            ISFSObject data = (SFSObject)evt.Params["params"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.ShowComment(data.GetUtfString("from"), data.GetUtfString("message"));
            }


            Debug.Log(data.GetUtfString("from") + "   " + data.GetUtfString("message"));
            return;
        }

        if (cmd == "RET")
        {
            ISFSObject data = (SFSObject)evt.Params["params"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.ShowReaction(data);
            }

            Debug.Log(" angry  " + data.GetInt("reactions_angry"));
            return;
        }

        // Position and altitude arrive as doubles and are narrowed to float for DroneUIManager,
        // which must exist.
        if (cmd == "xy")
        {
            SFSObject sessionData = (SFSObject)evt.Params["params"];
            float x = (float)sessionData.GetDouble("x");
            float y = (float)sessionData.GetDouble("y");
            DroneUIManager.instance.UpdateDronePosition(x, y);
            float a = (float)sessionData.GetDouble("a");
            DroneUIManager.instance.UpdateCurrentAltitude(a);
            return;
        }

        if (cmd == "s_xyz")
        {
            SFSObject sessionData = (SFSObject)evt.Params["params"];
         
            float _speed = (float)(sessionData.GetDouble("speed"));
            DroneUIManager.instance.UpdateCurrentSpeed(_speed);
            return;
        }

        if (cmd == "NOTREADY")
        {
            readyStatus = false;
            return;
        }

        if (cmd == "READY")
        {
            readyStatus = true;
            return;
        }
    }

    /// <summary>
    /// Dispatches public messages by their text. The checks run in order and most branches return;
    /// anything not caught reaches PlayLifeLog and OnRecvChatMessage.
    /// </summary>
    private void OnPublicMessage(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];


      
        string msg = (string)evt.Params["message"];


        // The frequent UPING and avatar messages are dropped before the log line, so they do not
        // flood the log.
        if (msg == "UPING")
        {
            return;
        }
        if (msg == "avatar")
        {
            return;
        }
        Debug.Log(sender + " public  " + msg);
        // Replies with this client's type, seat, ready state and passcode. audioEnable is a local
        // false and videoStatus is a literal 0, so both statuses are always sent as 0.
        if (msg == "$Admin.clientStatus")
        {
            Boolean audioEnable = false;


            SFSObject data = new SFSObject();
            data.PutInt("clienttype", GameManager.isObserver?1:0);
            data.PutInt("isleftseat", GameManager.iAmLeft ? 1 : 0);
            data.PutInt("status", GameManager.isPilotReady?1:0);
            data.PutInt("audioStatus", audioEnable ? 1 : 0);
            data.PutInt("videoStatus", 0);
            data.PutInt("passcode", GameManager.actualPasscode);
            sfs.Send(new PublicMessageRequest("clientStatusResponse", data)); return;

        }
        // Delivers a voice packet to Dissonance under the sender's id. Unlike the extension path,
        // the client's own packets are not filtered here.
        if (msg == "audio")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            ByteArray recvBytes = data.GetByteArray("da");
            int code = data.GetInt("code");
            voipNetwork.ReceiveVoiceData(code, recvBytes.Bytes, sender.Id);
            return;
        }

        if (msg == "SV")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            int speed = (int)data.GetInt("set_custom_speed");
            OnGetSpeedSetting(speed);

            return;

        }

       
        // Only replies carrying this client's own id count. For example, a UPING sent at 10.00 s
        // and answered at 10.25 s gives 250 ms, shown green. Values above 500 ms turn yellow and
        // above 1000 ms red.
        if (msg == "UPONG")
        {
            SFSObject dataObj = (SFSObject)evt.Params["data"];
            int id = dataObj.GetInt("id");
            if (sfs.MySelf.Id == id)
            {
                // protect from double record
                float time = (float)(dataObj.GetDouble("time"));
                if (time < UDP_time)
                {
                    return;
                }
                UDP_time = time;
                int latency = (int)((Time.time - time)*1000);

                if (latecyText != null)
                {
                    latecyText.text = latency + "";
                    if (latency > 1000)
                    {
                        latecyText.color = Color.red;
                    }
                    else if (latency > 500)
                    {
                        latecyText.color = Color.yellow;

                    }
                    else
                    {
                        latecyText.color = Color.green;

                    }
                }

            }
            return;
        }
        if (msg == "rssi")
        {
            SFSObject data2 = (SFSObject)evt.Params["data"];
            int rssi = data2.GetInt("v");
            DroneUIManager.instance.UpdateWifiSignal(rssi);
            return;
        }
        // Skips the client's own echo so a button pressed locally is not applied twice.
        if (msg == "button")
        {

            if (sender.Id == sfs.MySelf.Id)
            {
                return;
            }
            SFSObject data2 = (SFSObject)evt.Params["data"];
            int index = data2.GetInt("id");
            int op = data2.GetInt("op");
            ButtonManager.instance.OnButtonNotify(index, op);
            return;

        }
       
        if (msg == "fc")
        {
            if (DroneModelManager.instance != null)
            {
                DroneModelManager.instance.showEndMessage();
            }
            return;
        }

        if (msg == "bc")
        {
            SFSObject data2 = (SFSObject)evt.Params["data"];
            int _chargePower = data2.GetInt("battery_charge");
            DroneUIManager.instance.UpdateBattery(_chargePower);
            return;
        }

        // Angles arrive in radians and are converted to degrees for display; for example, 0.5 rad
        // shows as about 28.6.
        if(msg == "rpy")
        {

            SFSObject data = (SFSObject)evt.Params["data"];
            float _pitch = (float)(data.GetDouble("pitch"));

            float _roll = (float)(data.GetDouble("roll"));
            float _yaw = (float)(data.GetDouble("yaw"));

            Debug.Log("rotation " + _pitch + "   " + _roll + "  " + _yaw);
            if (DroneUIManager.instance != null)
            {
                DroneUIManager.instance.UpdateRollPitch(_pitch * Mathf.Rad2Deg,_roll * Mathf.Rad2Deg,_yaw * Mathf.Rad2Deg);
            }
            return;
        }
        if (msg == "CMT")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.ShowComment(data.GetUtfString("from"), data.GetUtfString("message"));
            }
            return;
        }

        if (msg == "RET")
        {
            SFSObject data = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.ShowReaction(data);
            }
            Debug.Log(" angry  " + data.GetInt("reactions_angry"));
            return;
        }

        // There is no return here, so "t0" continues into the checks below and also reaches
        // PlayLifeLog and OnRecvChatMessage.
        if (msg == "t0")
        {
            InputCotrol.instance.OntakeOffToggle();

            timeText.text = string.Format("{0:0}:{1:00}", 0, 0);
        }

        // "aguc" enables local flight input and "atc" disables it, and each also sets isController
        // to match.
        if (msg == "aguc")
        {
            if (InputCotrol.instance != null)
            {
                InputCotrol.instance.enabled = true;
            }
            isController = true;
            return;
        }

        if (msg == "atc")
        {
            if (InputCotrol.instance != null)
            {
                InputCotrol.instance.enabled = false;
            }
            isController = false;
            return;
        }

        if (DroneModelManager.instance != null)
        {
            if (sender.Id != sfs.MySelf.Id)
            {
                UserVariable swf = sender.GetVariable("us");

                if (swf != null)
                {
                    ISFSObject dataObj = swf.GetSFSObjectValue();
                    Boolean leftFlag = dataObj.GetBool("isLeft");
                }
            }
        }

        // Every message not consumed above, including "t0", is handed to the sound manager.
        if (DroneSoundManager.instace != null)
        {
            DroneSoundManager.instace.PlayLifeLog(msg);
        }
        OnRecvChatMessage(sender, msg);
    }

    /// <summary>
    /// For another user with an "us" variable, it records the pilot nickname by seat and starts
    /// Dissonance speech under that user's id. Left seat is placed at (-1,0,0), right seat at
    /// (1,0,0), and observers at the origin.
    /// </summary>
    private void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];



        if (!user.IsItMe)
        {
            UserVariable swf = user.GetVariable("us");

            if (swf != null)
            {

                ISFSObject dataObj = swf.GetSFSObjectValue();
             
                bool oberserver = dataObj.GetBool("ob");
                Vector3 sourcePostion = Vector3.zero;
                if (!oberserver)
                {
                    
                    if (dataObj.GetBool("isLeft"))
                    {
                        GameManager.currentPilotNick = dataObj.GetUtfString("name");
                        sourcePostion = new Vector3(-1, 0, 0);
                    }
                    else
                    {
                        GameManager.currentPco_pilotNick = dataObj.GetUtfString("name");
                        sourcePostion = new Vector3(1, 0, 0);

                    }
                }
                 




                // These keys and types must match what JoinRoomCrtRoutine writes: Codec as a byte,
                // FrameSize and SampleRate as ints.
                byte codec = dataObj.GetByte("Codec");
                int frameSize = dataObj.GetInt("FrameSize");
                int SampleRate = dataObj.GetInt("SampleRate");
                CodecSettings codecSettings = new CodecSettings((Codec)codec, (UInt32)frameSize, SampleRate);
                voipNetwork.RaiseSpeechStarted(user.Id.ToString(), codecSettings, sourcePostion);
            }
        }

        OnSysChatMessage("User " + user.Name + " entered the room");
    }

    private void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];

        Debug.Log(user.Id + "User " + user.Name + " left the room");


        // Compares User references, so the room-left notice is skipped only for this client's own
        // User object.
        if (user != sfs.MySelf)
        {
            OnSysChatMessage("User " + user.Name + " left the room");
        }
    }

    private void OnRoomAdded(BaseEvent evt)
    {
        var room = (Room)evt.Params["room"];


        Debug.Log("OnRoomAdded ");
        if (room.IsGame)
        {
            PopulateRoomList();
        }

    }

    public void OnRoomRemoved(BaseEvent evt)
    {
        Debug.Log("OnRoomRemoved ");
        PopulateRoomList();
    }

    /// <summary>
    /// Stores the joined room and runs the same per-user seat and speech setup as OnUserEnterRoom
    /// for users already inside. USER_ENTER_ROOM fires only for users who join later.
    /// </summary>
    private void OnRoomJoin(BaseEvent evt)
    {
        var room = (Room)evt.Params["room"];
        myRoom = room;


        Debug.Log(" my id " + sfs.MySelf.Id);
        Debug.Log(" room users list ");
        foreach (User user in myRoom.UserList)
        {
            if (!user.IsItMe)
            {
                UserVariable swf = user.GetVariable("us");

                if (swf != null)
                {
                  
                    ISFSObject dataObj = swf.GetSFSObjectValue();
                    bool oberserver = dataObj.GetBool("ob");
                    Vector3 sourcePostion = Vector3.zero;
                    if (!oberserver)
                    {

                        if (dataObj.GetBool("isLeft"))
                        {
                            GameManager.currentPilotNick = dataObj.GetUtfString("name");
                            sourcePostion = new Vector3(-1, 0, 0);
                        }
                        else
                        {
                            GameManager.currentPco_pilotNick = dataObj.GetUtfString("name");
                            sourcePostion = new Vector3(1, 0, 0);

                        }
                    }
                    byte codec = dataObj.GetByte("Codec");
                    int frameSize = dataObj.GetInt("FrameSize");
                    int SampleRate = dataObj.GetInt("SampleRate");
                    CodecSettings codecSettings = new CodecSettings((Codec)codec, (UInt32)frameSize, SampleRate);
                    voipNetwork.RaiseSpeechStarted(user.Id.ToString(), codecSettings, sourcePostion);
                }




            }
            Debug.Log(" userid " + user.Id);
        }

        // A game room only calls EnableGui; any other room also produces a join notice.
        if (room.IsGame)
        {
            EnableGui();
        }
        else
        {
            OnSysChatMessage("\nYou joined a Room: " + room.Name);
        }

        Debug.Log(room.Id + "room joined " + room.Name);
    }

    private void OnRoomJoinError(BaseEvent evt)
    {
        Debug.Log("Room join failed: " + (string)evt.Params["errorMessage"]);
    }

    #endregion


    #region Private methods

    // Process chat message sent by a User
    private void OnRecvChatMessage(User sender, string msg)
    {
    }

    // Log a system message
    private void OnSysChatMessage(string text)
    {
    }

    private void PopulateRoomList()
    {
    }
    
    #endregion
  

    /// <summary>
    /// Sends a voice packet through the $Udp.au extension; udp selects the UDP transport, which
    /// needs a successful InitUDP. The sender id is included so receivers can drop their own echo
    /// in OnExtensionResponse.
    /// </summary>
    public void SendCustomMessage(int op, byte[] data, bool udp)
    {
        ISFSObject dataObj = new SFSObject();
        ByteArray bytes = new ByteArray(data);
        dataObj.PutByteArray("da", bytes);
        dataObj.PutInt("code", op);
        dataObj.PutInt("sfsUserId", sfs.MySelf.Id);
        sfs.Send(new ExtensionRequest("$Udp.au", dataObj, null, udp));
    }

    /// <summary>
    /// Sends one voice packet to a single user as an "audiop" private message, tagged with this
    /// client's id.
    /// </summary>
    public void SendPriAudioMessage(int sfsUserId, int op, byte[] data, bool udp)
    {
        ISFSObject dataObj = new SFSObject();
        ByteArray bytes = new ByteArray(data);
        dataObj.PutByteArray("da", bytes);
        dataObj.PutInt("code", op);
        dataObj.PutInt("sfsUserId", sfs.MySelf.Id);
        sfs.Send(new PrivateMessageRequest("audiop", sfsUserId, dataObj));
    }

    #region SETTING_UI

    /// <summary>
    /// Cycles the speed 50 → 100 → 25 → 50. Any other current value also leads to 50. customSpeed
    /// changes only when the SV broadcast returns.
    /// </summary>
    public void OnCustomSpeedButtonClicked()
    {
        int newSpeedSetting = 50;
        if (customSpeed == 50)
        {
            newSpeedSetting = 100;
        }
        else if (customSpeed == 100)
        {
            newSpeedSetting = 25;
        }
        else if (customSpeed == 25)
        {
            newSpeedSetting = 50;
        }
        SetCustomSpeed(newSpeedSetting);
    }
    public ButtonToggleList buttonSpeedSetting;
    /// <summary>
    /// Maps 25, 50 and 100 to toggle options 0, 1 and 2; any other value selects option 0 but is
    /// still stored in customSpeed.
    /// </summary>
    public void OnGetSpeedSetting(int speed)
    {
        int ind = 0;
        this.customSpeed = speed;
        if (this.customSpeed == 25)
        {
            ind = 0;
        }
        else if (this.customSpeed == 50)
        {
            ind = 1;
        }
        else if (this.customSpeed == 100)
        {
            ind = 2;
        }
        buttonSpeedSetting.SetOption(ind);

    }

    /// <summary>
    /// Set by the "aguc" and "atc" messages alongside InputCotrol's enabled state.
    /// </summary>
    private bool isController = true;
    #endregion
}
