/*
 * Drives the pilot cockpit HUD for a networked drone mission. It shows shield, timer and salvo
 * state, turns keyboard, mouse-wheel, gamepad and on-screen joystick input into movement commands,
 * and keeps crew clients in step through SmartFox messages. Start attaches handlers to
 * SmartfoxManager and RalveLixInputManager events, and OnDestroy removes the same set. Shield
 * values live in the shared DroneMissionState. Damage, pickups, regeneration and received
 * "DroneState" messages all change them, refresh the four gauges and then run OnSheildUpdated,
 * which may lock the controls. Update advances the clock, reloads and regeneration, then samples
 * and broadcasts movement. SendMissionCompleted closes the mission and reports the result.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PilotCockpitUI : MonoBehaviour
{
    public RectTransform videoScreen;

    [SerializeField] private TMP_Text teamText;

    [SerializeField] private Text timeText;

    [SerializeField]
    private GameObject buttonsPanelLeft;
    [SerializeField]
    private GameObject buttonsPanelRight;

    /// <summary>
    /// Pickup counters shown on the power, health and ammo gauges. OnCollectState raises each by
    /// 0.05 per pickup.
    /// </summary>
    [SerializeField]
    private float powerValue;
    [SerializeField]
    private float healthValue;
    [SerializeField]
    private float ammoValue;

    /// <summary>
    /// The weapon chosen on this client. syncSelectedWeapon copies it into this seat's slot before
    /// broadcasting it.
    /// </summary>
    public WeaponType weaponSelected;

    /// <summary>
    /// Last known selection for each seat, whether local or received. OnSelectionChanged draws
    /// both, so each pilot also sees the other seat's choice.
    /// </summary>
    public WeaponType weaponSelectedLeft;
    public WeaponType weaponSelectedRight;

    [Header("Flat screen")]
    [SerializeField]
    private PowerUpCollect sheildFrontCollect;

    [SerializeField]
    private PowerUpCollect sheildBackCollect;

    [SerializeField]
    private PowerUpCollect sheildLeftCollect;
    [SerializeField]
    private PowerUpCollect sheildRightCollect;

    [SerializeField]
    private PowerUpCollect scanCollect;

    [SerializeField]
    private PowerUpCollect powerCollect;
    [SerializeField]
    private PowerUpCollect healthCollect;
    [SerializeField]
    private PowerUpCollect ammoCollect;

    [SerializeField] private SpriteRenderer recGlowLeft;

    [SerializeField] private SpriteRenderer recGlowRight;

    [Header("360 screen")]
    [SerializeField]
    private PowerUpCollect powerCollect360;
    [SerializeField]
    private PowerUpCollect healthCollect360;
    [SerializeField]
    private PowerUpCollect ammoCollect360;
    [SerializeField] private SpriteRenderer recGlowLeft360;

    [SerializeField] private SpriteRenderer recGlowRight360;
    [SerializeField]
    private Toggle laserSelect;
    [SerializeField]
    private Toggle missileSelect;
    [SerializeField]
    private Toggle flareSelect;

    [SerializeField] private Slider missileSalvoSlider;
    [SerializeField] private Text missileSalvoText;
    /// <summary>
    /// Shots left in the current missile salvo. ShootMissile counts it down, and Update refills it
    /// from ClientARObjectManager.missileSalvo when a reload finishes.
    /// </summary>
    public int missileSolvo;
    /// <summary>
    /// True while the missile reload runs. ShootMissile refuses to fire during this time.
    /// </summary>
    bool isMissileLoading;

    [SerializeField]
    private Slider flareSalvoSlider;
    [SerializeField]
    private Text flareSalvoText;
    public int flareSolvo;
    bool isFlareLoading;

    /// <summary>
    /// Seconds elapsed in the current flare and missile reloads. ShootFlare and ShootMissile reset
    /// them to zero when they start a reload.
    /// </summary>
    float flarestopwatch;
    float missilestopwatch;
    /// <summary>
    /// Last value received by timeUpdate. Update subtracts it from the mission time limit, and
    /// OnCollectionUpdated sends it with each ring pass.
    /// </summary>
    int missionTimeint;
    [SerializeField]
    private Text missiontimeText;

    /// <summary>
    /// Recomputed every frame after take-off as missionTimeLimit minus missionTimeint.
    /// SendMissionCompleted reports it, capped at the limit.
    /// </summary>
    public float missionTime;

    [SerializeField]
    private Color colorPower;

    [SerializeField]
    private Color colorHealth;

    [SerializeField]
    private Color colorAmmo;

    [SerializeField]
    private Color colorSocial;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the cockpit starts and after it
    /// is destroyed.
    /// </summary>
    public static PilotCockpitUI instance;

    /// <summary>
    /// Markers beside the weapon list, one for each seat. WeaponChange moves them to fixed anchored
    /// positions.
    /// </summary>
    public RectTransform leftDot,rightDot;

    /// <summary>
    /// Parsed presets JSON from GetPresets. It stays null in the tutorial or after a failed
    /// request, and PresetChangeCall sends nothing until it is set.
    /// </summary>
    JSONObject preset;
    
    [SerializeField]
    private RectTransform p1Rect, p2Rect, p3Rect;
    /// <summary>
    /// PresetChangeCall and PresetChange reset all three buttons to presetNormal, then give the
    /// chosen one presetSelected.
    /// </summary>
    [SerializeField]
    private Sprite presetNormal, presetSelected;

    /// <summary>
    /// On-screen movement disk. Update clamps its local position to ±500 on each axis and turns it
    /// into the lateral and vertical move values.
    /// </summary>
    public RectTransform joystick;

    [SerializeField]
    private Slider forwardSlider;
    [SerializeField]
    private ToggleImage rotationToggle;

    /// <summary>
    /// Thumb marker of the rotation stick. It is placed at the rotation input scaled by 31 units,
    /// both locally and from received messages.
    /// </summary>
    [SerializeField]
    private RectTransform thumbPos;

    [SerializeField]
    private AudioClip alarmClip;

    public WarningMessages warnigMessages;
    /// <summary>
    /// Set by OnSheildUpdated while any shield is below 0.1. Update then skips all movement input.
    /// </summary>
    public bool isSheildDamaged;

    public GameObject controlObject;

    [SerializeField]
    private bool isControlsEnable;
    public RaceEndResults raceEndResults;
    public GameObject raceEndFlightComplete;
    bool isMissionCompleted;

    public GameObject mapCameraObj;
    [SerializeField]
    private TMP_Text titleText;

    [SerializeField]
    private TMP_Text leftUserText, rightUserText;
    /// <summary>
    /// Set by the screen's pointer-down handler and cleared by its pointer-up handler.
    /// </summary>
    public bool isVideoScreenHit;

    bool isSmartphoneCockpit;

    DroneMissionState droneState;

    /// <summary>
    /// Debounce for weapon cycling with the mouse wheel. It allows at most one change per 0.5 s,
    /// and the wheel must come to rest before the next change counts.
    /// </summary>
    private float lastScrollTime;
    private bool isScrollable;

    /// <summary>
    /// Gamepad stick values after the 0.15 dead zone. Update scales them to ±100 and uses each one
    /// when it is larger than the disk or keyboard value on the paired axis.
    /// </summary>
    public Vector2 left;
    public Vector2 right;

    /// <summary>
    /// Time of the last low-shield alarm. It limits the alarm and warning to once every 5 s.
    /// </summary>
    private float lastWarningTime;

    /// <summary>
    /// Guards SendMissionCompleted so that the left seat sends its end-of-mission report to the
    /// server at most once.
    /// </summary>
    public bool isEndMission;

    private Vector2 fromStick = Vector2.zero;

    bool isDiskEnable;
    /// <summary>
    /// Accumulates frame time so that Update samples and sends movement only once every 0.1 s.
    /// </summary>
    float historyTime;

    bool isHistoryPass;

    /// <summary>
    /// Time of the last shield regeneration tick, compared against GameManager.allUpdateDelay.
    /// </summary>
    private float lastUdateSyncTime;

    private void Start() {

        // The left seat and the camera observer start with command sharing on, which makes Update
        // broadcast their input. Other seats start by following received disk positions.
        if (GameManager.iAmLeft || GameManager.playerType == CrewRole.CAMERA_OBSERVER)
        {
            GameManager.shareAllCommands = true;
        }
        // Published before any handler is attached, so callbacks that arrive later find the
        // instance already set.
        instance = this;

        if (teamText!= null)
        {
            teamText.text = GameManager.selectedMission.missionName;
        }
        
        // Each subscription here has a matching removal in OnDestroy. A handler added here without
        // a removal there would leave the manager calling into a destroyed component.
        SmartfoxManager.instance.onTimerUpdation += timeUpdate;
        SmartfoxManager.instance.onDroneState += DroneStatesCallback;

        PerformenceTest.buttonsLeft = buttonsPanelLeft;

        SmartfoxManager.instance.onSelectedWeapon += syncSelectedWeapon;

        SmartfoxManager.instance.onPresetChange += PresetChange;
        SmartfoxManager.instance.onInputDisk += DiskEnable;
        SmartfoxManager.instance.onMove += MoveSliderCallback;

        SmartfoxManager.instance.onTakeOff += OnTakeOff;

        SmartfoxManager.instance.onTakeOffFailed += TakeOffError;

        SmartfoxManager.instance.commandChange += SetControlsEnableCallback;

        SmartfoxManager.instance.ToggleScreen += ToggleScreen;

        SmartfoxManager.onPassedRings += OnMissionUpdated;

        missionTime = 0;

        // Presets are fetched only outside the tutorial, so preset stays null during the tutorial.
        if (!GameManager.IsTutorial)
        {
            StartCoroutine(GetPresets(GameManager.GetApiUrl("Presets", GameManager.currentPasscode+"&missionId="+ GameManager.selectedMission.missionId.ToString())));
        }

        // The gauges are filled from whatever values the shared DroneMissionState already holds,
        // not from a fixed full value.
        droneState = GameStateManager.instace.droneMissionState;
        sheildFrontCollect.UpdateFill(droneState.frontSheild);
        sheildBackCollect.UpdateFill(droneState.backSheild);
        sheildLeftCollect.UpdateFill(droneState.leftSheild);
        sheildRightCollect.UpdateFill(droneState.rightSheild);

        if (mapCameraObj != null)
        {
            mapCameraObj.SetActive(true);
        }

        if (titleText!=null)
        {
            titleText.text = GameManager.selectedMission.missionName;
        }

        if (leftUserText != null)
        {
            leftUserText.text = GameManager.currentPilotNick;
        }

        if (rightUserText != null)
        {
            rightUserText.text = GameManager.currentPco_pilotNick;
        }

        // Applies the server's current control flag, which also shows or hides controlObject.
        enableControls(SmartfoxManager.instance.isControlsEnabled);

        RalveLixInputManager.onChangePreset += OnButtonY;
        RalveLixInputManager.LeftStickMovement += LeftStick;
        RalveLixInputManager.RightStickMovement += RightStick;
    }

    /// <summary>
    /// Detaches the same handlers Start attached and clears the static instance.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        SmartfoxManager.instance.onTimerUpdation -= timeUpdate;
        SmartfoxManager.instance.onDroneState -= DroneStatesCallback;

        SmartfoxManager.instance.onSelectedWeapon -= syncSelectedWeapon;

        SmartfoxManager.instance.onPresetChange -= PresetChange;
        SmartfoxManager.instance.onInputDisk -= DiskEnable;
        SmartfoxManager.instance.onMove -= MoveSliderCallback;

        SmartfoxManager.instance.onTakeOff -= OnTakeOff;

        SmartfoxManager.instance.onTakeOffFailed -= TakeOffError;

        SmartfoxManager.instance.commandChange -= SetControlsEnableCallback;

        SmartfoxManager.instance.ToggleScreen -= ToggleScreen;

        SmartfoxManager.onPassedRings -= OnMissionUpdated;
        RalveLixInputManager.onChangePreset -= OnButtonY;
        RalveLixInputManager.LeftStickMovement -= LeftStick;
        RalveLixInputManager.RightStickMovement -= RightStick;
    }

    public void UpdateTitleMission(string missionName)
    {
        if (titleText != null)
        {
            titleText.text = missionName;
        }

        if (teamText != null)
        {
            teamText.text = missionName;
        }
    }

    /// <summary>
    /// Drops stick readings with a magnitude of 0.15 or less. For example, (0.1, 0.1) has a
    /// magnitude of about 0.14 and becomes zero, while (0.2, 0) passes through unchanged.
    /// </summary>
    void LeftStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
        {
            left = dir;
        }
        else
        {
            left = Vector2.zero;
        }
    }

    /// <summary>
    /// Applies the same 0.15 dead zone as LeftStick, here to the right stick.
    /// </summary>
    void RightStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
        {
            right = dir;
        }
        else
        {
            right = Vector2.zero;
        }
    }

    public void OnScreenPointerDown()
    {
        isVideoScreenHit = true;
    }

    public void OnScreenPointerUp()
    {
        isVideoScreenHit = false;
    }

    public void ToggleScreen()
    {
    }

    /// <summary>
    /// Resets the mission clock at take-off. The take-off warning is skipped when
    /// GameStateManager.isFromWebService is set.
    /// </summary>
    public void OnTakeOff()
    {
        missionTime = 0;
        if (!GameStateManager.isFromWebService)
        {
            warnigMessages.showWarningMessage(DroneEvent.Takeoff);
        }
      
    }

    /// <summary>
    /// Restores all four shields to 1 and refreshes the gauges. It then reruns the low-shield
    /// check, which, during a running mode "0" mission, stops the alarm and reapplies the server's
    /// control flag. Nothing is broadcast here.
    /// </summary>
    public void OnReset()
    {
        droneState.frontSheild = 1;
        droneState.backSheild = 1;
        droneState.leftSheild = 1;
        droneState.rightSheild = 1;

        sheildFrontCollect.UpdateFill(droneState.frontSheild);
        sheildBackCollect.UpdateFill(droneState.backSheild);
        sheildLeftCollect.UpdateFill(droneState.leftSheild);
        sheildRightCollect.UpdateFill(droneState.rightSheild);

        OnSheildUpdated();

    }

    /// <summary>
    /// Subtracts damage from the shield named by pos ("front", "back", "left" or "right"), floors
    /// it at 0 and refreshes that gauge. Any other pos changes no shield but still runs the check.
    /// Example: front at 0.3 hit for 0.5 gives -0.2, which is stored as 0.
    /// </summary>
    public void syncSheild(string pos, float damage)
    {
        if (pos == "front")
        {
            droneState.frontSheild -= damage;
            if (droneState.frontSheild < 0)
            {
                droneState.frontSheild = 0;
            }
            sheildFrontCollect.UpdateFill(droneState.frontSheild);
        }
        else if (pos == "back")
        {
            droneState.backSheild -= damage;
            if (droneState.backSheild < 0)
            {
                droneState.backSheild = 0;
            }
            sheildBackCollect.UpdateFill(droneState.backSheild);
        }
        else if (pos == "left")
        {
            droneState.leftSheild -= damage;
            if (droneState.leftSheild < 0)
            {
                droneState.leftSheild = 0;
            }
            sheildLeftCollect.UpdateFill(droneState.leftSheild);
        }
        else if (pos == "right")
        {
            droneState.rightSheild -= damage;
            if (droneState.rightSheild < 0)
            {
                droneState.rightSheild = 0;
            }
            sheildRightCollect.UpdateFill(droneState.rightSheild);
        }

        OnSheildUpdated();

        // Only the left seat broadcasts. Other clients take their shield values from its
        // DroneState messages through DroneStatesCallback.
        if (GameManager.iAmLeft)
        {
            SendState();
        }

        
    }

    /// <summary>
    /// Broadcasts the shield values as "DroneState"; also sent again when a user enters the room.
    /// </summary>
    public void SendState()
    {
        ISFSObject sFSObject = new SFSObject();
        sFSObject.PutDouble("fs", (double)droneState.frontSheild);
        sFSObject.PutDouble("bs", (double)droneState.backSheild);
        sFSObject.PutDouble("ls", (double)droneState.leftSheild);
        sFSObject.PutDouble("rs", (double)droneState.rightSheild);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", sFSObject));
    }

    /// <summary>
    /// Overwrites all four shields with the received values, using the fs, bs, ls and rs keys
    /// written by SendState and by the regeneration tick in Update. It then refreshes the gauges
    /// and reruns the low-shield check.
    /// </summary>
    public void DroneStatesCallback(ISFSObject obj)
    {
        droneState.frontSheild = (float)obj.GetDouble("fs");
        droneState.backSheild = (float)obj.GetDouble("bs");
        droneState.leftSheild = (float)obj.GetDouble("ls");
        droneState.rightSheild = (float)obj.GetDouble("rs");

        sheildFrontCollect.UpdateFill(droneState.frontSheild);
        sheildBackCollect.UpdateFill(droneState.backSheild);
        sheildLeftCollect.UpdateFill(droneState.leftSheild);
        sheildRightCollect.UpdateFill(droneState.rightSheild);

        OnSheildUpdated();
    }

    /// <summary>
    /// Does nothing once GameStateManager reports the mission complete, before take-off, or in any
    /// game mode other than "0".
    /// </summary>
    void OnSheildUpdated()
    {
        if (GameStateManager.instace.isMissionCompleted || !SmartfoxManager.instance.isTakeOff)
        {
            return;
        }

        if (GameStateManager.gameMode != "0")
        {
            return;
        }

        // Any single shield under 0.1 locks the drone by disabling controls. The looping alarm and
        // the warning are repeated at most once every 5 s, no matter how often the check runs.
        if (droneState.frontSheild < 0.1f || droneState.backSheild < 0.1f || droneState.leftSheild < 0.1f || droneState.rightSheild < 0.1f)
        {
            if (Time.time - lastWarningTime > 5f)
            {
                SoundManager.instance.PlayLoopingEffect(alarmClip);
                warnigMessages.showWarningMessage(DroneEvent.CheckShields);
                lastWarningTime = Time.time;
            }

            isSheildDamaged = true;
            enableControls(false);
        }
        else
        {
            // Once all four shields are at 0.1 or more, the alarm stops and controls follow the
            // server flag again rather than being forced on.
            SoundManager.instance.StopLoopingEffect();
            isSheildDamaged = false;
            enableControls(SmartfoxManager.instance.isControlsEnabled);
        }
    }

    /// <summary>
    /// Applies a pickup. A shield pickup adds 0.05 to its shield, capped at 1 (0.97 becomes 1.02
    /// and is stored as 1), and reruns the low-shield check. Power, health and ammo pickups add
    /// 0.05 to their counter. Each pickup flashes a glow sprite to full alpha and back over a 0.3 s
    /// ping-pong, tinted by the pickup kind.
    /// </summary>
    public void OnCollectState(HudIndicator state)
    {
        if (state == HudIndicator.SheildFront)
        {
            recGlowRight.color = colorHealth;
            LeanTween.alpha(recGlowRight.gameObject, 1f, 0.3f).setLoopPingPong(1);
            droneState.frontSheild += 0.05f;
            if (droneState.frontSheild > 1)
            {
                droneState.frontSheild = 1;
            }
            sheildFrontCollect.UpdateFill(droneState.frontSheild);

            OnSheildUpdated();
        }
        else if (state == HudIndicator.SheildBack)
        {
            recGlowRight.color = colorHealth;
            LeanTween.alpha(recGlowRight.gameObject, 1f, 0.3f).setLoopPingPong(1);
            droneState.backSheild += 0.05f;
            if (droneState.backSheild  > 1)
            {
                droneState.backSheild = 1;
            }
            sheildBackCollect.UpdateFill(droneState.backSheild);
            OnSheildUpdated();
        }
        else if (state == HudIndicator.SheildLeft)
        {
            recGlowRight.color = colorHealth;
            LeanTween.alpha(recGlowRight.gameObject, 1f, 0.3f).setLoopPingPong(1);
            droneState.leftSheild += 0.05f;
            if (droneState.leftSheild > 1)
            {
                droneState.leftSheild = 1;
            }
            sheildLeftCollect.UpdateFill(droneState.leftSheild);
            OnSheildUpdated();
        }
        else if (state == HudIndicator.SheildRight)
        {
            recGlowRight.color = colorHealth;
            LeanTween.alpha(recGlowRight.gameObject, 1f, 0.3f).setLoopPingPong(1);
            droneState.rightSheild += 0.05f;
            if (droneState.rightSheild > 1)
            {
                droneState.rightSheild = 1;
            }
            sheildRightCollect.UpdateFill(droneState.rightSheild);
            OnSheildUpdated();
        }

        if (state == HudIndicator.Power)
        {
            recGlowRight.color = colorPower;

            LeanTween.alpha(recGlowRight.gameObject, 1f, 0.3f).setLoopPingPong(1);
            powerValue += 0.05f;
            powerCollect.UpdateFill(powerValue);
        }
        else if (state == HudIndicator.Health)
        {
            recGlowRight.color = colorHealth;

            LeanTween.alpha(recGlowRight.gameObject, 1f, 0.3f).setLoopPingPong(1);
            healthValue += 0.05f;
            healthCollect.UpdateFill(healthValue);
        }
        else if (state == HudIndicator.Ammo)
        {
            recGlowRight.color = colorAmmo;

            LeanTween.alpha(recGlowRight.gameObject, 1f, 0.3f).setLoopPingPong(1);
            ammoValue += 0.05f;
            ammoCollect.UpdateFill(ammoValue);
        }
        else
        {
            // Any state other than power, health or ammo flashes the left glow in the social
            // colour.
            recGlowLeft.color = colorSocial;
            LeanTween.alpha(recGlowLeft.gameObject, 1f, 0.3f).setLoopPingPong(1);
        }


    }

    /// <summary>
    /// Formats the server timer as minutes and zero-padded seconds (125 gives "2:05") and stores it
    /// for Update's mission clock.
    /// </summary>
    public void timeUpdate(int time)
    {
        int min = time / 60;
        int sec = time % 60;
        timeText.text = string.Format("{0:0}:{1:00}", min, sec);
        missionTimeint = time;

        // In an online race, a value of 0 or less ends the mission as status 2. Every such update
        // calls SendMissionCompleted again, and only its isEndMission guard limits the server
        // report to one.
        if (!GameManager.isRaceOffline && time <= 0)
        {
            warnigMessages.showWarningMessage(DroneEvent.RaceFailed);
            warnigMessages.showWarningMessage(DroneEvent.ReturningToBase);
            SendMissionCompleted(2);
        }
    }

    /// <summary>
    /// The server flag "s" enables controls only when it equals 1. Any other value disables them.
    /// </summary>
    public void SetControlsEnableCallback(ISFSObject obj)
    {
        int enable = obj.GetInt("s");
        enableControls(enable == 1);
    }

    /// <summary>
    /// Sets the flag that Update checks before reading movement, and shows or hides controlObject
    /// to match. smoothInput is also reset to zero.
    /// </summary>
    public void enableControls(bool b)
    {
        Debug.Log("Controls "+b);

        if(GameStateManager.gameMode!= "6")
        {
            if (!isMissionCompleted)
            {
                if (SmartfoxManager.instance.isTakeOff)
                {
                    isMissionCompleted = true;
                }
            }
        }

        smoothInput = Vector2.zero;
        isControlsEnable = b;
        controlObject.SetActive(isControlsEnable);
    }

    public void TakeOffError()
    {
        warnigMessages.showWarningMessage(DroneEvent.TakeoffError);
    }

   
    public void DroneReturnMission()
    {
     
    }

    /// <summary>
    /// Take-off is available only to the left seat outside the tutorial. The press is forwarded to
    /// InputCotrol.instance.JumpPressed.
    /// </summary>
    public void OnTakeOffClick()
    {
        if (GameManager.iAmLeft && !GameManager.IsTutorial)
        {
            SoundManager.instance.PlayButtonClick();
            InputCotrol.instance.JumpPressed();
        }
    }

    /// <summary>
    /// Only the left seat can toggle command sharing. The new state is reported to the server
    /// through SetPilotStatus.
    /// </summary>
    public void OnSwitchControl()
    {
        if (GameManager.iAmLeft)
        {
            SoundManager.instance.PlayButtonClick();
            GameManager.shareAllCommands = !GameManager.shareAllCommands;

            SmartfoxManager.instance.SetPilotStatus(GameManager.shareAllCommands);
        }

    }

    public void OnControlModeChange()
    {
        SoundManager.instance.PlayButtonClick();
        InputCotrol.instance.GetComponent<OVRInputDrone>().OnControlChangeClick();
    }

    public void DisplayControls(bool b)
    {
        buttonsPanelLeft.SetActive(b);
        buttonsPanelRight.SetActive(b);
    }

   

    /// <summary>
    /// Ignored in the tutorial. Otherwise the laser becomes the local choice and is broadcast and
    /// redrawn through syncSelectedWeapon.
    /// </summary>
    public void OnLaserSelected()
    {
        if (GameManager.IsTutorial)
        {
            return;
        }
        weaponSelected = WeaponType.Lazer;

        laserSelect.isOn = true;

        syncSelectedWeapon();

        SoundManager.instance.PlayButtonClick();

    }

    public void OnMissileSelected()
    {
        if (GameManager.IsTutorial)
        {
            return;
        }
        weaponSelected = WeaponType.Missile;

        missileSelect.isOn = true;

        syncSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    public void OnFlareSelected()
    {
        if (GameManager.IsTutorial)
        {
            return;
        }
        weaponSelected = WeaponType.Flare;

        flareSelect.isOn = true;
        syncSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    /// <summary>
    /// Stores the local choice in this seat's slot and broadcasts it as "SelectedWeapon" with the
    /// weapon's integer value and the seat flag. It then redraws both seats' selections.
    /// </summary>
    public void syncSelectedWeapon()
    {
        if (GameManager.iAmLeft)
        {
            weaponSelectedLeft = weaponSelected;

        }
        else
        {
            weaponSelectedRight = weaponSelected;
        }

        ISFSObject sFS = new SFSObject();
        sFS.PutInt("Selected", (int)weaponSelected);
        sFS.PutBool("isLeft", GameManager.iAmLeft);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("SelectedWeapon", sFS));

        OnSelectionChanged();

    }

    /// <summary>
    /// Handler for another client's "SelectedWeapon" message. The isLeft flag decides which seat
    /// slot receives the value.
    /// </summary>
    public void syncSelectedWeapon(ISFSObject isfsobject)
    {
        if (isfsobject.GetBool("isLeft"))
        {
            weaponSelectedLeft = (WeaponType)isfsobject.GetInt("Selected");

        }
        else
        {
            weaponSelectedRight = (WeaponType)isfsobject.GetInt("Selected");
        }

        OnSelectionChanged();

    }

    /// <summary>
    /// Turns all three toggles off, then lets WeaponChange turn on the left seat's choice and then
    /// the right seat's. When the seats differ, two toggles end up on.
    /// </summary>
    void OnSelectionChanged()
    {
        laserSelect.isOn = false;
        missileSelect.isOn = false;
        flareSelect.isOn = false;
        Debug.Log(weaponSelectedLeft.ToString() + "  weapon  " + weaponSelectedRight.ToString()+"   "+GameManager.iAmLeft.ToString());
        WeaponChange(weaponSelectedLeft, true);
        WeaponChange(weaponSelectedRight, false);
    }

    /// <summary>
    /// The laser, missile and flare rows sit at y = 105, 19 and -67. The left dot uses x = -37 and
    /// the right dot x = 37. A value outside these three cases leaves the dot and toggles
    /// unchanged.
    /// </summary>
    void WeaponChange(WeaponType weapon,bool left)
    {
        switch (weapon)
        {
            case WeaponType.Lazer:
                laserSelect.isOn = true;
                if (left)
                {
                    leftDot.anchoredPosition = new Vector2(-37, 105);
                }
                else
                {
                    rightDot.anchoredPosition = new Vector2(37, 105);
                }

                break;
            case WeaponType.Missile:
                missileSelect.isOn = true;
                if (left)
                {
                    leftDot.anchoredPosition = new Vector2(-37, 19);
                }
                else
                {
                    rightDot.anchoredPosition = new Vector2(37, 19);
                }

                    break;
            case WeaponType.Flare:
                flareSelect.isOn = true;
                if (left)
                {
                    leftDot.anchoredPosition = new Vector2(-37, -67);
                }
                else
                {
                    rightDot.anchoredPosition = new Vector2(37, -67);
                }

                    break;
        }
    }


   
  
    /// <summary>
    /// Ends the mission as status 2, but only after take-off and outside the tutorial.
    /// </summary>
    public void EndMission()
    {
        Debug.Log("Return home Clicked ");
        if (!GameManager.IsTutorial && SmartfoxManager.instance.isTakeOff)
        {
            SendMissionCompleted(2);
        }
    }

  /// <summary>
  /// Builds a pilots list with a 1-based order, id, name and sequence for each drone, waits one
  /// second, then sends it as the "$Unity.lastrace" extension request. The payload is built before
  /// the wait, so it reflects the drone list at the moment of the call.
  /// </summary>
  IEnumerator lastrace()
    {
        ISFSObject sFSObject = new SFSObject();
        sFSObject.PutInt("missionID", GameManager.selectedMission.missionId);
        sFSObject.PutInt("levelID", 1);
        sFSObject.PutUtfString("passcode", GameManager.currentPasscode);
        List<RemoteDroneData> dronesList = GameStateManager.instace.droneManager.dronesList;
        ISFSArray iSFSArray = new SFSArray();
        for (int i = 0; i < dronesList.Count; i++)
        {
            ISFSObject iSFSObject = new SFSObject();
            iSFSObject.PutInt("order", i + 1);
            iSFSObject.PutInt("id", dronesList[i].id);
            iSFSObject.PutUtfString("pilot_name", dronesList[i].name);
            iSFSObject.PutInt("rings_collected", dronesList[i].sequence);
            iSFSArray.AddSFSObject(iSFSObject);
        }
        sFSObject.PutSFSArray("pilots", iSFSArray);
        yield return new WaitForSeconds(1f);
        SmartfoxManager.instance.sfs.Send(new ExtensionRequest("$Unity.lastrace", sFSObject));
        yield break;
    }

    /// <summary>
    /// Scores and closes the mission. The shield score is the sum of the four shields times 100, so
    /// 1, 0.5, 0.75 and 0.25 give 250, and full shields give 400. Time is missionTime truncated to
    /// whole seconds and capped at the mission limit.
    /// </summary>
    public void SendMissionCompleted(int status)
    {
        Debug.Log("SendMissionComplete " + status);

        int resultScore = (int)((droneState.frontSheild + droneState.backSheild + droneState.leftSheild + droneState.rightSheild) * 100);
        int time = (int)missionTime;
        if (GameManager.selectedMission != null && time > GameManager.selectedMission.missionTimeLimit)
        {
            time = GameManager.selectedMission.missionTimeLimit;
        }
        int min = time / 60;
        int sec = time % 60;

        // The results panel is shown in every game mode except "1" and "3". Any status other than
        // 1 is labelled as a timeout failure, including the status 2 sent by EndMission.
        if (!(GameStateManager.gameMode == "1") && !(GameStateManager.gameMode == "3"))
        {
            raceEndResults.status.text = (status == 1) ? "COMPLETED" : "FAILED - TIMEOUT";
            raceEndResults.time.text = string.Format("{0:0}:{1:00}", min, sec);
            raceEndResults.shieldScore.text = resultScore.ToString() ?? "";
            raceEndResults.attackScore.text = ClientARObjectManager.instance.defenceObjectsDestroyed.ToString() + "/" + ClientARObjectManager.instance.totalDefenceCount.ToString();
            raceEndResults.positionText.text = (DroneManager.dronePos).ToString() + "/" + DroneManager.totalDrones.ToString();
            raceEndResults.gameObject.SetActive(true);
        }


        // The alarm stop and GameStateManager.missionComplete run on every client and on every
        // call, because they come before the seat check and the once-only check below.
        SoundManager.instance.StopLoopingEffect();
        GameStateManager.instace.missionComplete();
        // Only the left seat reports, and isEndMission limits that to one report even when the
        // timeout, completion and return paths all call this method.
        if (!GameManager.iAmLeft)
        {
            return;
        }
        if (isEndMission)
        {
            return;
        }
        isEndMission = true;
        // The "emission" command carries the status, time and scores. The extension request built
        // below carries the fuller record.
        ISFSObject dataObj = new SFSObject();
        dataObj.PutInt("status", status);
        dataObj.PutInt("missionTime", time);
        dataObj.PutInt("shieldScore", resultScore);
        dataObj.PutInt("defenceDes", ClientARObjectManager.instance.defenceObjectsDestroyed);
        dataObj.PutInt("defenceCount", ClientARObjectManager.instance.totalDefenceCount);
        SmartfoxManager.instance.sendCommand("emission", dataObj);
        ISFSObject sFSObject = new SFSObject();
        sFSObject.PutInt("mID", GameManager.selectedMission.missionId);
        sFSObject.PutInt("lID", 1);
        sFSObject.PutInt("mSc", status);
        sFSObject.PutInt("dur", time);
        sFSObject.PutInt("sco", resultScore);
        sFSObject.PutInt("ssc", resultScore);
        sFSObject.PutInt("sfr", 31);
        sFSObject.PutInt("ode", 4);
        // Mode "2" adds item totals: the mission's rings plus disks, and this drone's passed rings
        // plus missionIdCounter.
        if (GameStateManager.gameMode == "2")
        {
            sFSObject.PutInt("ict", (ClientARObjectManager.instance.totalRingCount + ClientARObjectManager.instance.totalDiskCount));
            sFSObject.PutInt("ic", (droneState.ringsCollected + missionIdCounter));
        }
        // Mode "0" lists every drone. rings_collected carries the sequence only for the entry with
        // id -1 and is 0 for all others.
        if (GameStateManager.gameMode == "0")
        {
            List<RemoteDroneData> dronesList = GameStateManager.instace.droneManager.dronesList;
            ISFSArray iSFSArray = new SFSArray();
            for (int i = 0; i < dronesList.Count; i++)
            {
                ISFSObject iSFSObject = new SFSObject();
                iSFSObject.PutInt("id", dronesList[i].id);
                iSFSObject.PutUtfString("pilot_name", dronesList[i].name);
                if (dronesList[i].id == -1)
                {
                    iSFSObject.PutInt("rings_collected", dronesList[i].sequence);
                }
                else
                {
                    iSFSObject.PutInt("rings_collected", 0);
                }
                iSFSArray.AddSFSObject(iSFSObject);
            }
            sFSObject.PutSFSArray("pilots", iSFSArray);
        }

        // ARS and WMI each hold a single entry whose fields are all -1.
        ISFSArray iSFSArray2 = new SFSArray();
        ISFSObject iSFSObject2 = new SFSObject();
        iSFSObject2.PutInt("aOID", -1);
        iSFSObject2.PutInt("aOSt", -1);
        iSFSArray2.AddSFSObject(iSFSObject2);
        sFSObject.PutSFSArray("ARS", iSFSArray2);
        ISFSArray iSFSArray3 = new SFSArray();
        ISFSObject iSFSObject3 = new SFSObject();
        iSFSObject3.PutInt("wID", -1);
        iSFSObject3.PutInt("wBC", -1);
        iSFSObject3.PutInt("wRC", -1);
        iSFSArray3.AddSFSObject(iSFSObject3);
        sFSObject.PutSFSArray("WMI", iSFSArray3);
        // Shield percentages are truncated, so 0.756 is sent as 75.
        ISFSObject iSFSObject4 = new SFSObject();
        iSFSObject4.PutInt("sFD", (int)(droneState.frontSheild * 100f));
        iSFSObject4.PutInt("sBD", (int)(droneState.backSheild * 100f));
        iSFSObject4.PutInt("sLD", (int)(droneState.leftSheild * 100f));
        iSFSObject4.PutInt("sRD", (int)(droneState.rightSheild * 100f));
        sFSObject.PutSFSObject("DRS", iSFSObject4);
        // The single PFD entry records the selected drone and the seat (0 for left, 1 otherwise),
        // with -1 in its remaining fields.
        ISFSArray iSFSArray4 = new SFSArray();
        ISFSObject iSFSObject5 = new SFSObject();
        iSFSObject5.PutInt("cod", GameManager.selectedDrone);
        iSFSObject5.PutInt("iRS", GameManager.iAmLeft ? 0 : 1);
        iSFSObject5.PutInt("wID", -1);
        iSFSObject5.PutInt("sho", -1);
        iSFSObject5.PutInt("aOi", -1);
        iSFSObject5.PutInt("aOD", -1);
        iSFSArray4.AddSFSObject(iSFSObject5);
        sFSObject.PutSFSArray("PFD", iSFSArray4);
        SmartfoxManager.instance.sendExtensionCommand("$Unity.endofmission", sFSObject, false);
        Debug.Log("end of the mission");
    }

    /// <summary>
    /// Sets both loading flags so that Update advances the reload timers from their current
    /// stopwatch values.
    /// </summary>
    public void OnDroneSync()
    {
        isFlareLoading = true;
        isMissileLoading = true;
    }

    private Vector2 smoothInput = Vector2.zero;
    void Update()
    {
        // The mission clock runs only after take-off. In modes "0" and "2" it stops once every
        // target is done, and that moment triggers completion. In other modes it runs for as long
        // as the drone has taken off.
        if (SmartfoxManager.instance.isTakeOff){
            if (GameStateManager.gameMode == "0" || GameStateManager.gameMode == "2")
            {
                // Example: 8 rings and 2 disks make 10 targets. With 7 rings passed and 2 disks
                // collected the clock keeps running, and the tenth target ends the race.
                if (droneState.ringsCollected + missionIdCounter < ClientARObjectManager.instance.totalRingCount + ClientARObjectManager.instance.totalDiskCount)
                {
                    // With a 300 s limit and a timer value of 120, missionTime is 180 and shows
                    // "3:00".
                    missionTime = GameManager.selectedMission.missionTimeLimit - missionTimeint;
                    int min = (int)missionTime / 60;
                    int sec = (int)missionTime % 60;
                    missiontimeText.text = string.Format("{0:0}:{1:00}", min, sec);
                }
                else if (!GameManager.isObserver && !GameStateManager.instace.isMissionCompleted)
                {
                    warnigMessages.showWarningMessage(DroneEvent.RaceCompleted);
                    warnigMessages.showWarningMessage(DroneEvent.ReturningToBase);
                    SendMissionCompleted(1);
                }
            }
            else{
                missionTime = GameManager.selectedMission.missionTimeLimit - missionTimeint;
                int min = (int)missionTime / 60;
                int sec = (int)missionTime % 60;
                missiontimeText.text = string.Format("{0:0}:{1:00}", min, sec);
            }

        }

        // The missile reload runs on missileLoadingTime. Once it fills, the salvo is refilled from
        // missileSalvo.
        if (isMissileLoading)
        {
            // With a 3 s loading time, 1.5 s in the slider reads 0.5. At 3 s the salvo refills and
            // loading stops.
            missilestopwatch += Time.deltaTime;
            missileSalvoSlider.value = missilestopwatch / ClientARObjectManager.instance.missileLoadingTime;
            if (missilestopwatch >= ClientARObjectManager.instance.missileLoadingTime)
            {
                isMissileLoading = false;
                missileSolvo = ClientARObjectManager.instance.missileSalvo;
                missileSalvoText.text = missileSolvo.ToString() ?? "";
            }
        }

        if (isFlareLoading)
        {
            // The flare reload follows the missile reload, using flareLoadingTime and flareSalvo.
            flarestopwatch += Time.deltaTime;
            flareSalvoSlider.value = flarestopwatch / ClientARObjectManager.instance.flareLoadingTime;
            if (flarestopwatch >= ClientARObjectManager.instance.flareLoadingTime)
            {
                isFlareLoading = false;
                flareSolvo = ClientARObjectManager.instance.flareSalvo;
                flareSalvoText.text = flareSolvo.ToString() ?? "";
            }
        }

        // Shields regenerate by 0.01 per sync tick, which is GameManager.allUpdateDelay seconds,
        // capped at 1. This happens only on the camera observer, and only changed state is
        // broadcast.
        if (Time.time - lastUdateSyncTime > GameManager.allUpdateDelay)
        {
            lastUdateSyncTime = Time.time;

            // The regeneration and its broadcast run only where GameManager.iAmLeft is set. Other
            // clients receive the regenerated values through DroneStatesCallback. Example: a
            // shield at 0.995 becomes 1.005 and is stored as 1.
            if (GameManager.iAmLeft)
            {
                bool isDirty = false;
                if (droneState.frontSheild < 1)
                {
                    isDirty = true;
                    droneState.frontSheild += 0.01f;
                    if (droneState.frontSheild > 1)
                    {
                        droneState.frontSheild = 1;
                    }
                    sheildFrontCollect.UpdateFill(droneState.frontSheild);
                }

                if (droneState.backSheild < 1)
                {
                    isDirty = true;
                    droneState.backSheild += 0.01f;
                    if (droneState.backSheild > 1)
                    {
                        droneState.backSheild = 1;
                    }
                    sheildBackCollect.UpdateFill(droneState.backSheild);
                }

                if (droneState.leftSheild < 1)
                {
                    isDirty = true;
                    droneState.leftSheild += 0.01f;
                    if (droneState.leftSheild > 1)
                    {
                        droneState.leftSheild = 1;
                    }
                    sheildLeftCollect.UpdateFill(droneState.leftSheild);
                }

                if (droneState.rightSheild < 1)
                {
                    isDirty = true;
                    droneState.rightSheild += 0.01f;
                    if (droneState.rightSheild > 1)
                    {
                        droneState.rightSheild = 1;
                    }
                    sheildRightCollect.UpdateFill(droneState.rightSheild);
                }


                // A tick sends only if it raised at least one shield. The low-shield check runs
                // first, so controls unlock on the tick where every shield reaches 0.1 again.
                if (isDirty)
                {
                    OnSheildUpdated();

                    ISFSObject isfsobj = new SFSObject();
                    isfsobj.PutDouble("fs", (double)droneState.frontSheild);
                    isfsobj.PutDouble("bs", (double)droneState.backSheild);
                    isfsobj.PutDouble("ls", (double)droneState.leftSheild);
                    isfsobj.PutDouble("rs", (double)droneState.rightSheild);
                    SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", isfsobj));
                }


            }
        }

        // Number keys 1 to 3 pick presets. In the tutorial the preset handlers return before doing
        // anything.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            OnPreset1Clicked();
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            OnPreset2Clicked();
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            OnPreset3Clicked();
        }

        // Scrolling up moves one weapon back and scrolling down moves one forward. Holding the
        // wheel changes the weapon only once, because only a frame with no scroll after the 0.5 s
        // wait re-arms isScrollable.
        if (Time.time - lastScrollTime > 0.5f)
        {
            if (Input.mouseScrollDelta.y > 0)
            {
                if (isScrollable)
                {
                    ChangeWeaponSelection(-1);
                    isScrollable = false;
                    lastScrollTime = Time.time;
                }
            }
            else if (Input.mouseScrollDelta.y < 0)
            {
                if (isScrollable)
                {
                    ChangeWeaponSelection(1);
                    isScrollable = false;
                    lastScrollTime = Time.time;
                }
            }
            else
            {
                isScrollable = true;
            }
        }

        // Everything below handles movement input. It is skipped before take-off, while a shield
        // is critical, or while controls are disabled.
        if (!SmartfoxManager.instance.isTakeOff)
        {
            return;
        }

        if (isSheildDamaged)
        {
            return;
        }

        if (!isControlsEnable)
        {
            return;
        }

        Vector2 standardUserMove = Vector2.zero;
        Vector2 rotationStick = Vector2.zero;


        // A client that does not share commands eases its disk 20% of the remaining distance per
        // frame toward the position last received in DiskEnable.
        if (!GameManager.shareAllCommands)
        {
            joystick.localPosition = Vector3.Lerp(joystick.localPosition, joystickPos, 0.2f);
        }

        // Sampling and sending happen at most once every 0.1 s, which is about ten input messages
        // per second. The easing above still runs every frame.
        historyTime += Time.deltaTime;

        if (historyTime < 0.1f)
        {
            return;
        }

        historyTime = 0;

        // The disk position is clamped to ±500 on each axis, and then the W, S, A and D keys
        // override an axis with its full value.
        Vector2 normalPos = joystick.localPosition;
        if (normalPos.x > 500)
        {
            normalPos.x = 500;
        }
        if (normalPos.x < -500)
        {
            normalPos.x = -500;
        }
        if (normalPos.y > 500)
        {
            normalPos.y = 500;
        }
        if (normalPos.y < -500)
        {
            normalPos.y = -500;
        }


        if (Input.GetKey(KeyCode.W))
        {
            normalPos.y = 500;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            normalPos.y = -500;
        }

        if (Input.GetKey(KeyCode.A))
        {
            normalPos.x = -500;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            normalPos.x = 500;
        }

       
        // F and V set the y component of both vectors to 1 or -1, and Q and E set the x component.
        // With neither key of a pair held, that component is 0.
        if (Input.GetKey(KeyCode.F))
        {
            standardUserMove.y = rotationStick.y = 1;
            
        }
        else if (Input.GetKey(KeyCode.V))
        {
            standardUserMove.y = rotationStick.y = -1;

        }
        else
        {
            standardUserMove.y = rotationStick.y = 0;
        }

        if (Input.GetKey(KeyCode.Q))
        {
            standardUserMove.x = rotationStick.x = -1;
        }
        else if (Input.GetKey(KeyCode.E))
        {
            standardUserMove.x = rotationStick.x = 1;
            
        }
        else
        {
            standardUserMove.x = rotationStick.x = 0;
        }

        // h comes from the y component and v from the x component. forward is built from v and up
        // from h.
        float h = standardUserMove.y;
        float v = standardUserMove.x;

        if (GameManager.shareAllCommands)
        {
            thumbPos.localPosition = rotationStick * 31;
        }
        
        // Values are scaled to ±150, small results are zeroed, and the rest is clamped to ±100.
        // Keyboard input is always ±1, so pressing Q gives -150, which ends as -100.
        int forward = (int)(v * 150);
        int up = (int)(h * 150);

        if (Mathf.Abs(forward) < 20)
        {
            forward = 0;
        }

        if (Mathf.Abs(up) < 20)
        {
            up = 0;
        }

        if (forward > 100)
        {
            forward = 100;
        }

        if (forward < -100)
        {
            forward = -100;
        }

        if (up > 100)
        {
            up = 100;
        }

        if (up < -100)
        {
            up = -100;
        }

        // The disk's ±500 range maps to ±100, so an x of 320 gives 64. up is negated for upRight,
        // so holding F sends -100.
        int leftMove = (int)(normalPos.x / 5f);
        int upRight = (int)-up;
        int forwardRight = forward;
        int rightMove = (int)(normalPos.y / 5f);

        

        // Gamepad values become ±100. Left stick x and y pair with the disk's x and y, right stick
        // x pairs with the Q/E value, and right stick y pairs with the F/V value. The larger
        // magnitude wins each pair, so a left stick x of 0.8 gives 80, which beats a disk value of
        // 64.
        int leftLeft = (int)(left.x * 100) ;
        int upLeft = (int)(left.y * 100) ;
        int rightLeft = (int)(right.x * 100) ;
        int forwardLeft = (int)(right.y * 100);


        if (Mathf.Abs(leftLeft) > Mathf.Abs(leftMove))
        {
            leftMove = leftLeft;
        }

        if (Mathf.Abs(upLeft) > Mathf.Abs(rightMove))
        {
            rightMove = upLeft;
        }



        if (Mathf.Abs(rightLeft) > Mathf.Abs(forwardRight))
        {
            forwardRight = rightLeft;
        }

        if (Mathf.Abs(forwardLeft) > Mathf.Abs(upRight))
        {
            upRight = forwardLeft;
        }



        // Only a client that shares commands and is in a room sends. The four move values go
        // through SendMouseInputs, and the disk position and rotation stick are broadcast as
        // "inputDisk" so that following clients can mirror them in DiskEnable.
        if (GameManager.shareAllCommands && SmartfoxManager.instance.myRoom!=null)
        {
            SmartfoxManager.instance.SendMouseInputs(leftMove, rightMove, forwardRight, upRight);
            ISFSObject sFSObject = new SFSObject();
            sFSObject.PutFloat("x", joystick.localPosition.x);
            sFSObject.PutFloat("y", joystick.localPosition.y);
            sFSObject.PutFloat("tx", rotationStick.x);
            sFSObject.PutFloat("ty", rotationStick.y);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("inputDisk", sFSObject));

        }




    }

    private static Vector2 LargerVec(Vector2 vecA, Vector2 vecB)
    {
        float a = vecA.sqrMagnitude;
        float b = vecB.sqrMagnitude;
        if (a < b)
        {
            return vecB;
        }

        return vecA;
    }

    public void OnDiskEnable()
    {
        isDiskEnable = true;
    }

    /// <summary>
    /// When this client shares commands, it broadcasts a zero disk position so that following
    /// clients ease their disks back to the centre.
    /// </summary>
    public void OnDiskDisable()
    {
        isDiskEnable = false;

        if (GameManager.shareAllCommands)
        {
            ISFSObject sFSObject = new SFSObject();
            sFSObject.PutFloat("x", 0);
            sFSObject.PutFloat("y", 0);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("inputDisk", sFSObject));
        }
    }

    /// <summary>
    /// Stores the received disk position for Update to ease toward, and places the thumb marker at
    /// the received rotation input times 31.
    /// </summary>
    public void DiskEnable(ISFSObject isfsobject)
    {
        joystickPos = new Vector2(isfsobject.GetFloat("x"), isfsobject.GetFloat("y"));
        thumbPos.localPosition = new Vector2(isfsobject.GetFloat("tx"), isfsobject.GetFloat("ty")) * 31;
    }

    /// <summary>
    /// Applies a received "move" value to the forward slider. OnSendMoveSlider broadcasts the local
    /// value in the same format.
    /// </summary>
    public void MoveSliderCallback(ISFSObject isfsobject)
    {
        forwardSlider.value = isfsobject.GetFloat("move");
    }

    public void OnSendMoveSlider()
    {
        ISFSObject sFSObject = new SFSObject();
        sFSObject.PutFloat("move", forwardSlider.value);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("move", sFSObject));
    }

    private Vector2 joystickPos = Vector2.zero;


    /// <summary>
    /// Spends one shot and returns true when the salvo has any left. An empty salvo returns false
    /// and starts the reload, so the call that finds it empty fires nothing. Calls made during the
    /// reload also return false. Example: with a salvo of 2, the third call starts the reload.
    /// </summary>
    public bool ShootMissile()
    {
        if (isMissileLoading)
        {
            return false;
        }
        if (missileSolvo > 0)
        {
            missileSolvo--;
            missileSalvoText.text = missileSolvo.ToString() ?? "";
            return true;
        }
        else
        {
            if (!isMissileLoading)
            {
                missileSalvoSlider.value = 0;
                missilestopwatch = 0;
                isMissileLoading = true;
            }
            return false;
        }
    }

    /// <summary>
    /// Follows the same rules as ShootMissile, using the flare salvo, slider and reload timer.
    /// </summary>
    public bool ShootFlare()
    {
        if (isFlareLoading)
        {
            return false;
        }
        if (flareSolvo > 0)
        {
            flareSolvo--;
            flareSalvoText.text = flareSolvo.ToString() ?? "";
            return true;
        }
        else
        {
            if (!isFlareLoading)
            {
                flareSalvoSlider.value = 0;
                flarestopwatch = 0;
                isFlareLoading = true;
            }

            return false;
        }
    }

    /// <summary>
    /// Cycles through the weapons assuming the WeaponType values are 0, 1 and 2, wrapping Flare to Lazer
    /// and back.
    /// </summary>
    public void ChangeWeaponSelection(int dir)
    {
        Debug.Log("Weapon Sel "+ dir.ToString() + " "+ weaponSelected.ToString());
        // A dir of 0 keeps the current weapon, but the weapon is still redrawn and rebroadcast
        // below.
        if (dir > 0)
        {
            weaponSelected = (WeaponType)(int)(weaponSelected + 1);
            if ((int)weaponSelected > 2)
            {
                weaponSelected =WeaponType.Lazer;
            }
        }
        else if (dir < 0)
        {
            weaponSelected = (WeaponType)(int)(weaponSelected - 1);
            if ((int)weaponSelected < 0)
            {
                weaponSelected =WeaponType.Flare;
            }
        }

        // The toggle set here is redrawn right away by syncSelectedWeapon, which rebuilds all
        // toggles from both seats' selections.
        switch (weaponSelected)
        {
            case WeaponType.Lazer:
                laserSelect.isOn = true;
                break;
            case WeaponType.Missile:
                missileSelect.isOn = true;
                break;
            case WeaponType.Flare:
                flareSelect.isOn = true;
                break;
        }

        syncSelectedWeapon();

    }

    IEnumerator GetPresets(string url)
    {
        WWW request = new WWW(url);
        yield return request;

        Debug.Log("mission presets request finished");
        if (string.IsNullOrEmpty(request.error))
        {
           JSONObject gwWeaponUI = new JSONObject(request.text, -2, false, false);
            preset = gwWeaponUI;
            if (GameManager.iAmLeft)
            {
                PresetChangeCall(0);
            }
        }
    }

    /// <summary>
    /// The gamepad preset button cycles 0, 1, 2 and wraps from 2 back to 0. Unlike the on-screen
    /// buttons, it has no tutorial check.
    /// </summary>
    void OnButtonY()
    {
        presetIndex++;
        if(presetIndex>2)
        {
            presetIndex = 0;
        }
        PresetChangeCall(presetIndex);
    }

    public void OnPreset1Clicked()
    {
        if (GameManager.IsTutorial)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        PresetChangeCall(0);
    }

    public void OnPreset2Clicked()
    {
        if (GameManager.IsTutorial)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        PresetChangeCall(1);
    }

    public void OnPreset3Clicked()
    {
        if (GameManager.IsTutorial)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        PresetChangeCall(2);
    }

    private int presetIndex = 0;
    /// <summary>
    /// Highlights the chosen preset button. Once presets are loaded, it also sends that entry of
    /// the "info" array to the server as "preset_change" together with its index. Only indices 0 to
    /// 2 highlight a button.
    /// </summary>
    void PresetChangeCall(int index)
    {
        presetIndex = index;
        p2Rect.GetComponent<Image>().sprite = presetNormal;
        p3Rect.GetComponent<Image>().sprite = presetNormal;
        p1Rect.GetComponent<Image>().sprite = presetNormal;

        switch (presetIndex)
        {
            case 0:
                p1Rect.GetComponent<Image>().sprite = presetSelected;
                break;
            case 1:
                p2Rect.GetComponent<Image>().sprite = presetSelected;
                break;
            case 2:
                p3Rect.GetComponent<Image>().sprite = presetSelected;
                break;
        }

        if (preset != null)
        {
            ISFSObject f = new SFSObject();
            f.PutUtfString("pilot_preset_name", preset["info"][index]["pilot_preset_name"].str);
            f.PutInt("left_right_speed", (int)preset["info"][index]["forward_backward_speed"].n);
            f.PutInt("up_down_speed", (int)preset["info"][index]["up_down_speed"].n);
            f.PutInt("forward_backward_speed", (int)preset["info"][index]["left_right_speed"].n);
            f.PutInt("minimum_threshold", (int)preset["info"][index]["minimum_threshold"].n);
            f.PutInt("rotation_speed", (int)preset["info"][index]["rotation_speed"].n);
            f.PutInt("drone_max_speeds", (int)preset["info"][index]["drone_max_speeds"].n);
            f.PutInt("dead_zones", (int)preset["info"][index]["dead_zones"].n);
            f.PutInt("index", index);
            SmartfoxManager.instance.sendCommand("preset_change", f);
            Debug.Log("preset_change");
        }
    }

    /// <summary>
    /// Mirrors another client's preset choice by changing the highlight only. presetIndex is not
    /// updated, so the gamepad button keeps cycling from this client's own last choice.
    /// </summary>
    public void PresetChange(ISFSObject isfsobject)
    {
        int index = isfsobject.GetInt("index");

        p1Rect.GetComponent<Image>().sprite = presetNormal;
        p2Rect.GetComponent<Image>().sprite = presetNormal;
        p3Rect.GetComponent<Image>().sprite = presetNormal;

        if (index == 0)
        {
            p1Rect.GetComponent<Image>().sprite = presetSelected;
        }
        else if (index == 1)
        {
            p2Rect.GetComponent<Image>().sprite = presetSelected;
        }
        else if (index == 2)
        {
            p3Rect.GetComponent<Image>().sprite = presetSelected;
        }
    }

    /// <summary>
    /// Advanced by one on each OnMissionCollected call, ignoring the order argument. Update and the
    /// mode "2" report add it to ringsCollected.
    /// </summary>
    int missionIdCounter;
    public void OnMissionCollected(int order)
    {
        missionIdCounter++;
    }

    /// <summary>
    /// Handler for SmartfoxManager.onPassedRings. Only a higher order advances progress: order 3
    /// after 2 destroys the collectable at index 2 and sets ringsCollected to 3. A repeated or
    /// lower order is ignored.
    /// </summary>
    public void OnMissionUpdated(int order)
    {
        if (droneState.ringsCollected < order)
        {
            Collectable collectable = ClientARObjectManager.instance.GetACollectable(order - 1);
            if (collectable != null)
            {
                collectable.DestroyObject();
            }

            droneState.ringsCollected = order;
        }
    }

    /// <summary>
    /// Sets ringsCollected directly, which can also lower it. On the left seat it also reports the
    /// pass together with the current timer value.
    /// </summary>
    public void OnCollectionUpdated(int missionId, int collectionIndex)
    {
        droneState.ringsCollected = collectionIndex;
        if (GameManager.iAmLeft)
        {
            SmartfoxManager.instance.SendRingPass(missionTimeint, collectionIndex);
        }
    }
}
