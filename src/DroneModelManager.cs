/*
 * Drives the first-person cockpit's two screens, message panel and the two seats' joystick
 * visuals. Start runs only in first-person XR; it takes both seats from the cockpit data and picks
 * the second screen's part. The video-part methods either show a screen with a shader UV offset
 * taken from partValues, or swap it for a live-comments panel once the part index reaches
 * GameManager.numberOfVideo. Controller input arrives as a live ISFSObject of axis integers or as
 * a mission command string. Both paths write the shared j*Target fields, set seat glows and reset
 * time, which Update uses to clear curentCommond after one idle second. Update also runs the
 * end-message countdown and the tour-mode R toggle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Other components reach it through instance. Its Update runs only while the component is enabled,
/// and Start turns it off outside first-person XR.
/// </summary>
public class DroneModelManager : MonoBehaviour {
    public bool observer2d = false;
    public GameObject SwitchVideoPartObject;
    public Text giveControlText;
    /// <summary>
    /// Assigned in both Awake and Start, so the most recently awakened copy is the one reached.
    /// </summary>
    public static DroneModelManager instance;
    public DroneSeat drone1Seat1;
    public Transform screenTrans, screen2Trans;
    public MeshRenderer twosearRenderer;
    public GameObject liveCommnentsLeft, liveCommnentsRight;
    public GameObject endMessageObject;
    public Text messageTextLeft, messageTextRight;
    /// <summary>
    /// Together with messageDisapearTime this forms a countdown that showEndMessage starts and
    /// Update runs. The message hides once the time drops below zero.
    /// </summary>
    bool messageDisapeaing;
    float messageDisapearTime;
    /// <summary>
    /// Both are set from the cockpit data in Start. Live controller data goes to currentSeat when
    /// local and to opponentSeat otherwise, while mission commands always light opponentSeat.
    /// </summary>
    public DroneSeat currentSeat, opponentSeat;
    public float j1h, j1v, j2h, j2v;
    /// <summary>
    /// Shared by both input paths and kept between calls, so a mission command that names one axis
    /// leaves the others at their last values. Live data is scaled by /100, mission steps by 0.1.
    /// </summary>
    public float j1hTarget, j1vTarget, j2hTarget, j2vTarget;
    bool isKeyboard;
    public ButtonToggle controlToggle;
    public ButtonToggleList buttonVideoLeft, buttonVideoRight;
    public String curentCommond;
    /// <summary>
    /// Seconds since the last controller data. Both SetController methods reset it to 0, and Update
    /// clears curentCommond once it passes 1.
    /// </summary>
    public float time = 0;
    float lastTime;
    public GameObject observerPath;
    public GameObject followerObject;
    /// <summary>
    /// Four (u, v) pairs, read at part*2 and part*2+1 and written to the _addu/_addv shader floats.
    /// For example, part 2 reads indices 4 and 5, giving (0.5, 0.5).
    /// </summary>
    float[] partValues = { 0, 0,     0, 0.5f,  0.5f, 0.5f,    0.5f, 0,};     

    private void Awake()
    {
        // Set here, before any Start runs, so other components' Start methods can already use
        // instance.
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        // Outside first-person XR the component disables itself, which stops Update and with it
        // the message countdown, the R toggle and the command timer.
        if (XRManager.xrType == XRType.FirstPerson)
        {
            // Runs first so the non-active case below can override currentSeat with drone1Seat1.
            // opponentSeat keeps the cockpit's right seat.
            SetPositionFromDataLocal(CockpitLoader.currentCockpitData);

            if (!GameManager.activeSct)
            {

                currentSeat = drone1Seat1;
                if (screenTrans != null)
                {
                    // A fixed world position, skipped when no first screen is assigned.
                    screenTrans.position = new Vector3(0, 0.5198f, 0.803f);
                }
            }

            if (GameManager.numberOfVideo > 1)
            {
                // Part 1 is a video part whenever numberOfVideo is above 1, so the second screen
                // starts on the second video.
                loadVideoScreen2(1);
            }
        }
        else
        {
            enabled = false;
        }
    }

    public void SetPositionFromDataLocal(CockpitData cockpitData) {

        currentSeat = cockpitData.seatLeft;
        opponentSeat = cockpitData.seatRight;
    }

    public void switchVideoPart()
    {
        // Cycles through numberOfVideo video parts plus one comments slot. With numberOfVideo = 2
        // the sequence is 0, 1, 2, 0, where 2 shows the comments panel.
        GameManager.currentVideopart = (GameManager.currentVideopart + 1) % (GameManager.numberOfVideo+1);//+1 for live comments
        // The left player changes screen 1 and any other player changes screen 2, both from the
        // same counter.
        if (GameManager.iAmLeft)
        {
            loadVideoScreen1(GameManager.currentVideopart);
        }
        else
        {
            loadVideoScreen2(GameManager.currentVideopart);
        }
    }

    public void loadVideoScreen1(int part)
    {
        // Any index at or past numberOfVideo hides the screen and shows the left comments panel
        // instead.
        if (part>= GameManager.numberOfVideo) {
            liveCommnentsLeft.SetActive(true);
            screenTrans.gameObject.SetActive(false);
        }
        else
        {
            screenTrans.gameObject.SetActive(true);
            liveCommnentsLeft.SetActive(false);
            setScreenPosition(part, screenTrans);
        }
    }
    /// <summary>
    /// Shows the first screen's video plane again, for an observer once a pilot shares the video
    /// (room variable "jc" = 1). The part it shows is left as it is.
    /// </summary>
    public void ShowVideoPlane()
    {
        screenTrans.gameObject.SetActive(true);
    }
    /// <summary>
    /// Like loadVideoScreen1 for the second screen. The video branch is skipped when screen2Trans
    /// is unassigned, and the right comment panel is switched off when a video part is shown.
    /// </summary>
    public void loadVideoScreen2(int part)
    {
        if (part >= GameManager.numberOfVideo)
        {
            liveCommnentsRight.SetActive(true);
            screen2Trans.gameObject.SetActive(false);
        }
        else if (screen2Trans != null) {
            screen2Trans.gameObject.SetActive(true);
            liveCommnentsRight.SetActive(false);
            setScreenPosition(part, screen2Trans);
        }
    }
   

    /// <summary>
    /// Applies a part only by writing its partValues pair to the screen's material. No other state
    /// changes, so repeating the call is harmless.
    /// </summary>
    void setScreenPosition(int part, Transform webTransform) {
        Material mat = webTransform.GetComponent<MeshRenderer>().material;
        

        float u = partValues[part*2];
        float v = partValues[part*2+1];

        mat.SetFloat("_addu", u);
        mat.SetFloat("_addv", v);
    }

    /// <summary>
    /// Eases the offsets from their current material values to the part's pair. t grows by frame
    /// time, so the move takes about one second, and Lerp clamps t above 1 so the last frame lands
    /// on the target. As an IEnumerator it runs only through StartCoroutine.
    /// </summary>
    IEnumerator LerpToUv(int part, Transform webTransform)
    {
        Material mat = webTransform.GetComponent<MeshRenderer>().material;

        float fromU = mat.GetFloat("_addu");
        float toU = partValues[part * 2];

        float fromV = mat.GetFloat("_addv");
        float toV = partValues[part * 2 + 1];


        float t = 0;
        while (t < 1.0f)
        {
            t += Time.deltaTime;

            float v = Mathf.Lerp(fromU, toU, t);
            mat.SetFloat("_addu", v);

            v = Mathf.Lerp(fromV, toV, t);
            mat.SetFloat("_addv", v);

            yield return null;
        }
    }

    public void SetScreen2Part(int part) {
        // Stored before the branch, so comment indices are recorded too.
        GameManager.screen2Part = part;

        if (part >= GameManager.numberOfVideo)
        {
            // The second screen's panel sits on the side opposite the local player: right when
            // iAmLeft, left otherwise. SetScreen1Part uses the player's own side.
            if (GameManager.iAmLeft)
            {
                liveCommnentsRight.SetActive(true);
            }
            else
            {
                liveCommnentsLeft.SetActive(true);
            }
            screen2Trans.gameObject.SetActive(false);
        }
        else
        {
            screen2Trans.gameObject.SetActive(true);

            if (GameManager.iAmLeft)
            {
                liveCommnentsRight.SetActive(false);
            }
            else
            {
                liveCommnentsLeft.SetActive(false);
            }
            setScreenPosition(GameManager.screen2Part, screen2Trans);
        }
    }

    public void SetScreen1Part(int part)
    {
        if (part >= GameManager.numberOfVideo)
        {
            if (GameManager.iAmLeft)
            {
                liveCommnentsLeft.SetActive(true);
            }
            else
            {
                liveCommnentsRight.SetActive(true);
            }
            screenTrans.gameObject.SetActive(false);
        }
        else
        {
            screenTrans.gameObject.SetActive(true);
            if (GameManager.iAmLeft)
            {
                liveCommnentsLeft.SetActive(false);
            }
            else
            {
                liveCommnentsRight.SetActive(false);
            }
            setScreenPosition(part, screenTrans);
        }
    }

    public void showEndMessage()
    {
        // Update rewrites both texts every frame from this 10-second countdown, showing the
        // truncated whole seconds (9.7 displays 9), and hides the panel once the time goes below
        // 0.
        endMessageObject.SetActive(true);
        messageDisapeaing = true;
        messageDisapearTime = 10;
    }
    public void showMessage(string mes)
    {
        endMessageObject.SetActive(true);
        // Both side texts get the same message. Player input stays off until closeMessage, and if
        // the end countdown is running, Update overwrites this text.
        messageTextRight.text = messageTextLeft.text = mes;
        InputCotrol.instance.enabled = false;
      
    }

    public void closeMessage() {
        endMessageObject.SetActive(false);
        // Turns the input disabled by showMessage back on, and destroys the shared video player's
        // GameObject when one is set.
        InputCotrol.instance.enabled = true;
        if (GameManager.videoMediaPlayer != null)
        {
            Destroy(GameManager.videoMediaPlayer.gameObject);
        }
    }

    void Update()
    {
        if (messageDisapeaing)
        {
            messageDisapearTime -= Time.deltaTime;
            messageTextRight.text = messageTextLeft.text = "Flight Completed \n Session will end in " + ((int)messageDisapearTime) + " seconds.";
            if (messageDisapearTime < 0)
            {
                messageDisapeaing = false;
                endMessageObject.SetActive(false);
            }
        }

        if (GameManager.tourMode && Input.GetKeyUp(KeyCode.R)) {
            // In tour mode R flips between the 2D observer path and the default view. Switching
            // back puts the camera at a fixed position with identity rotation.
            observer2d = !observer2d;

            observerPath.SetActive(observer2d);
            if (!observer2d) {
                Transform cameraTrans = CameraController.Instance.transform;
                cameraTrans.rotation = Quaternion.identity;
                cameraTrans.position =new Vector3(0.5f,0.627f,-0.615f);
            }
        }

        if (GameManager.activeSct)
        {

            // Leaves Update early, so the idle timer below does not advance while this flag is
            // set.
            if (GameManager.rightHandsGaming) return;
            time += Time.deltaTime;

            // More than one second without controller data clears the shown command string.
            if (time > 1) {
                time = 0;
                curentCommond = "";
            }
        }
    }

    /// <summary>
    /// Records which stick moved last: true when stick 1 leaves the ±0.1 band, false when stick 2
    /// does. Stick 2 is checked second, so when both move it ends false. GlowActive reads it.
    /// </summary>
    bool joystick1Active = true;

    public void SetControllerDataLive(ISFSObject controllerData,bool isLocal)
    {
        
        time = 0;
        lastTime = Time.time;
        // Local data animates this client's seat and remote data the other seat.
        DroneSeat targetSeat = isLocal ? currentSeat : opponentSeat;
        // Axes arrive as integers scaled by 100; yaw 50 gives 0.5 and roll 30 gives -0.3, since
        // roll and gaz are negated.
        j1hTarget = controllerData.GetInt("yaw") / 100.0f;
        j1vTarget = -controllerData.GetInt("roll") / 100.0f;

        // Within ±0.1 on both axes the stick counts as centred, so its glow object hides and rim
        // power goes to 3. Otherwise the glow shows with rim power 1.
        if (Mathf.Abs(j1vTarget) <= 0.1f && Mathf.Abs(j1hTarget) <= 0.1f)
        {
            targetSeat.joystick1Glow.SetActive(false);
            targetSeat.setGlow1(3);
        }
        else {
            targetSeat.joystick1Glow.SetActive(true);
            joystick1Active = true;
            targetSeat.setGlow1(1);
        }

        j2hTarget = controllerData.GetInt("pitch") / 100.0f;
        j2vTarget = -controllerData.GetInt("gaz") / 100.0f;
        // Passed vertical before horizontal for each stick, matching SetJoyStick's parameter
        // order.
        targetSeat.SetJoyStick(j1vTarget, j1hTarget, j2vTarget, j2hTarget);
        
        if (Mathf.Abs(j2vTarget) <= 0.1f && Mathf.Abs(j2hTarget) <= 0.1f)
        {
            targetSeat.joystick2Glow.SetActive(false);
            targetSeat.setGlow2(3);
        }
        else
        {
            targetSeat.joystick2Glow.SetActive(true);
            targetSeat.setGlow2(1);
            joystick1Active = false;
        }
    }

    public void SetControllerDataActiveMission(string commandString, bool isLocal)
    {
        curentCommond = commandString;
        time = 0;
        lastTime = Time.time;
        // Splitting on both separators yields alternating names and values. For example,
        // er2:5;em1:3 becomes er2, 5, em1, 3, applied as er2 at 0.5 and em1 at 0.3.
        string[] commands = commandString.Split(';',':');

        // Steps in pairs and stops before a trailing unpaired token, which is ignored.
        for (int i = 0; i < commands.Length-1; i+=2) {
            int power = 1;
            // TryParse writes 0 into power when the text is not an integer, so such a token is
            // applied with power 0 rather than the initial 1.
            int.TryParse(commands[i + 1], out power);
            SetController_Each(commands[i],power*0.1f);
        }
    }

    /// <summary>
    /// Each token changes at most one axis target. Code 1 sets -power and 2 sets +power, except em,
    /// where 1 is +power and 2 is -power; 0 centres the axis. Both opponentSeat glows are then
    /// recomputed with the same ±0.1 rule as live data.
    /// </summary>
    void SetController_Each(string act, float power) {

        if (act == "er1")
        {
            j1hTarget = -power;
        }
        else if (act == "er2")
        {
            j1hTarget = power;
        }
        else if (act == "er0")
        {
            j1hTarget = 0;
        }

        if (act == "ea1")
        {
            j1vTarget = -power;
        }
        else if (act == "ea2")
        {
            j1vTarget = power;
        }
        else if (act == "ea0")
        {
            j1vTarget = 0;
        }


        if (Mathf.Abs(j1vTarget) <= 0.1f && Mathf.Abs(j1hTarget) <= 0.1f)
        {
            opponentSeat.joystick1Glow.SetActive(false);
            opponentSeat.setGlow1(3);
        }
        else
        {
            opponentSeat.joystick1Glow.SetActive(true);
            joystick1Active = true;
            opponentSeat.setGlow1(1);
        }

        if (act == "es1")
        {
            j2hTarget = -power;
        }
        else if (act == "es2")
        {
            j2hTarget = power;
        }
        else if (act == "es0")
        {
            j2hTarget = 0;
        }

        if (act == "em1")
        {
            j2vTarget = power;
        }
        else if (act == "em2")
        {
            j2vTarget = -power;
        }
        else if (act == "em0")
        {
            j2vTarget = 0;
        }
        if (Mathf.Abs(j2vTarget) <= 0.1f && Mathf.Abs(j2hTarget) <= 0.1f)
        {
            opponentSeat.joystick2Glow.SetActive(false);
            opponentSeat.setGlow2(3);
        }
        else
        {
            opponentSeat.joystick2Glow.SetActive(true);
            opponentSeat.setGlow2(1);
            joystick1Active = false;
        }
    }

    /// <summary>
    /// Shows only the opponent stick that moved last, as recorded in joystick1Active, and hides the
    /// other.
    /// </summary>
    void GlowActive() {
        if (joystick1Active)
        {
            opponentSeat.joystick1Glow.SetActive(true);
            opponentSeat.joystick2Glow.SetActive(false);
        }
        else
        {
            opponentSeat.joystick1Glow.SetActive(false);
            opponentSeat.joystick2Glow.SetActive(true);
        }
    }

    /// <summary>
    /// Lights the current seat's glow for the stick InputCotrol has enabled and leaves the other
    /// glow as it is.
    /// </summary>
    public void SetMouseKeyboardControl()
    {
        if (InputCotrol.instance.joystickOneEnabled)
        {
            currentSeat.joystick1Glow.SetActive(true);
        }
        else
        {
            currentSeat.joystick2Glow.SetActive(true);
        }
    }

    public void SetLiveCommentMirror(bool mirror) {
    }

    public void AddToggleStates() { }
}
