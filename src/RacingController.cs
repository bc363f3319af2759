/*
 * Tracks the drone's four shields (front, back, left and right, each from 0 to 1) and the rings
 * collected in the shared DroneMissionState, keeps four PowerUpCollect fills in step with them,
 * and ends the race. The left player regenerates shields, broadcasts every shield change as a
 * "DroneState" public message, and is the only client that sends the end-of-mission data. Other
 * clients take shield values from OnSheildChange and results from OnAddMissionComplete. After any
 * shield change, OnDroneStateChange re-checks the low-shield alarm. Start must run before the
 * shield methods are used, because it fetches DroneMission.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.Networking;

public class RacingController : MonoBehaviour
{
    [SerializeField]
    private PowerUpCollect sheildFrontCollect;
    [SerializeField]
    private PowerUpCollect sheildBackCollect;
    [SerializeField]
    private PowerUpCollect sheildLeftCollect;
    [SerializeField]
    private PowerUpCollect sheildRightCollect;
    [SerializeField]
    private AudioClip alarmClip;

    /// <summary>
    /// Fetched from GameStateManager in Start. Every method here reads and writes the shields and
    /// ring count through it.
    /// </summary>
    private DroneMissionState DroneMission;
    /// <summary>
    /// Time of the last regeneration tick. Update compares it with GameManager.allUpdateDelay to
    /// throttle the ticks.
    /// </summary>
    private float timeOutTimer;

    /// <summary>
    /// Static so other code can read it without a reference. Only OnDroneStateChange sets and
    /// clears it.
    /// </summary>
    public static bool isSheildDamaged = false;

    public static RacingController instance;

    /// <summary>
    /// Time of the last alarm and CheckShields warning, used to keep them at least 5 seconds apart.
    /// </summary>
    private float lastWarningTimer;
    /// <summary>
    /// Set by whichever end path runs first. SendMissionComplete and OnAddMissionComplete both
    /// return early once it is true, so results are shown and sent at most once.
    /// </summary>
    public bool isEndMission = false;

    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // onDroneState is an instance event and onPassedRings is a static one. Both are removed
        // again in OnDestroy.
        SmartfoxManager.instance.onDroneState += OnSheildChange;
        SmartfoxManager.onPassedRings += OnTargetChanged;
        DroneMission = GameStateManager.instace.droneMissionState;
        sheildFrontCollect.UpdateFill(DroneMission.frontSheild);
        sheildBackCollect.UpdateFill(DroneMission.backSheild);
        sheildLeftCollect.UpdateFill(DroneMission.leftSheild);
        sheildRightCollect.UpdateFill(DroneMission.rightSheild);
        // An EmptyEvent on the event bus is handled as a restart; see OnRestart.
        EventBus.Instance.Subscribe<EmptyEvent>(OnRestart);
    }
    private void OnDestroy()
    {
        SmartfoxManager.instance.onDroneState -= OnSheildChange;
        SmartfoxManager.onPassedRings -= OnTargetChanged;
    }

    // Update is called once per frame
    void Update()
    {
        if (SmartfoxManager.instance.isTakeOff)
        {
            // Modes "0" and "2" finish by rings: once the collected count reaches the total, the
            // race is reported complete with status 1.
            if (GameStateManager.gameMode == "0" || GameStateManager.gameMode == "2")
            {
                if (DroneMission.ringsCollected >= ClientARObjectManager.instance.totalRingCount)
                {
                    // Observers and already completed missions skip this. SendMissionComplete also
                    // returns early unless this is the left player.
                    if (!GameManager.isObserver && !GameStateManager.instace.isMissionCompleted)
                    {
                        WarningMessages.Instance.showWarningMessage(DroneEvent.RaceCompleted);
                        WarningMessages.Instance.showWarningMessage(DroneEvent.ReturningToBase);
                        SendMissionComplete(1);
                    }
                }
            }
        }


        // Regeneration runs at most once per allUpdateDelay seconds, and only on the left player.
        if (Time.time - timeOutTimer > GameManager.allUpdateDelay)
        {
            timeOutTimer = Time.time;

            if (GameManager.iAmLeft)
            {
                bool isChanged = false;
                // Each shield below 1 gains 0.01 per tick and is clamped at 1. For example, 0.995
                // becomes 1.005 and is cut back to 1. A shield at 0 needs 100 ticks to refill.
                if (DroneMission.frontSheild < 1)
                {
                    isChanged = true;
                    DroneMission.frontSheild += 0.01f;
                    if (DroneMission.frontSheild > 1)
                    {
                        DroneMission.frontSheild = 1;
                    }
                    sheildFrontCollect.UpdateFill(DroneMission.frontSheild);
                }
                if (DroneMission.backSheild < 1)
                {
                    isChanged = true;
                    DroneMission.backSheild += 0.01f;
                    if (DroneMission.backSheild > 1)
                    {
                        DroneMission.backSheild = 1;
                    }
                    sheildBackCollect.UpdateFill(DroneMission.backSheild);
                }
                if (DroneMission.leftSheild < 1)
                {
                    isChanged = true;
                    DroneMission.leftSheild += 0.01f;
                    if (DroneMission.leftSheild > 1)
                    {
                        DroneMission.leftSheild = 1;
                    }
                    sheildLeftCollect.UpdateFill(DroneMission.leftSheild);
                }
                if (DroneMission.rightSheild < 1)
                {
                    isChanged = true;
                    DroneMission.rightSheild += 0.01f;
                    if (DroneMission.rightSheild > 1)
                    {
                        DroneMission.rightSheild = 1;
                    }
                    sheildRightCollect.UpdateFill(DroneMission.rightSheild);
                }
                // Only when at least one shield moved are the alarm rules re-checked and all four
                // values broadcast. They use the keys fs, bs, ls and rs, the same keys
                // OnSheildChange reads.
                if (isChanged)
                {
                    OnDroneStateChange();
                    ISFSObject req = new SFSObject();
                    req.PutDouble("fs", DroneMission.frontSheild);
                    req.PutDouble("bs", DroneMission.backSheild);
                    req.PutDouble("ls", DroneMission.leftSheild);
                    req.PutDouble("rs", DroneMission.rightSheild);
                    SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", req));
                }
            }
        }
    }

    private void OnRestart(IEvent signal)
    {
        // Status 2 is not 1, so the results panel shows "FAILED - TIMEOUT".
        if (!GameManager.isObserver &&  SmartfoxManager.instance.isTakeOff)
        {
            SendMissionComplete(2);
        }
    }

    /// <summary>
    /// Refills every side locally and re-checks the alarm. Nothing is sent to other clients here.
    /// </summary>
    public void ResetSheilds()
    {
        DroneMission.frontSheild = 1;
        DroneMission.backSheild = 1;
        DroneMission.leftSheild = 1;
        DroneMission.rightSheild = 1;
        sheildFrontCollect.UpdateFill(DroneMission.frontSheild);
        sheildBackCollect.UpdateFill(DroneMission.backSheild);
        sheildLeftCollect.UpdateFill(DroneMission.leftSheild);
        sheildRightCollect.UpdateFill(DroneMission.rightSheild);
        OnDroneStateChange();
    }

    /// <summary>
    /// Subtracts damage from the named side and clamps it at 0. An unrecognised area string changes
    /// nothing, but the alarm is still re-checked and the left player still broadcasts. Example:
    /// front at 0.15 with damage 0.1 drops to 0.05, which is under the 0.1 alarm threshold.
    /// </summary>
    public void SheildDamaged(string area, float damage)
    {
        if (area == "front")
        {
            DroneMission.frontSheild -= damage;
            if (DroneMission.frontSheild < 0)
            {
                DroneMission.frontSheild = 0;
            }
            sheildFrontCollect.UpdateFill(DroneMission.frontSheild);
        }
        else if (area == "back")
        {
            DroneMission.backSheild -= damage;
            if (DroneMission.backSheild < 0)
            {
                DroneMission.backSheild = 0;
            }
            sheildBackCollect.UpdateFill(DroneMission.backSheild);
        }
        else if (area == "left")
        {
            DroneMission.leftSheild -= damage;
            if (DroneMission.leftSheild < 0)
            {
                DroneMission.leftSheild = 0;
            }
            sheildLeftCollect.UpdateFill(DroneMission.leftSheild);
        }
        else if (area == "right")
        {
            DroneMission.rightSheild -= damage;
            if (DroneMission.rightSheild < 0)
            {
                DroneMission.rightSheild = 0;
            }
            sheildRightCollect.UpdateFill(DroneMission.rightSheild);
        }

        OnDroneStateChange();

        // Only the left player broadcasts. On other clients this change stays local until the next
        // DroneState message overwrites it.
        if (GameManager.iAmLeft)
        {
            ISFSObject req = new SFSObject();
            req.PutDouble("fs", DroneMission.frontSheild);
            req.PutDouble("bs", DroneMission.backSheild);
            req.PutDouble("ls", DroneMission.leftSheild);
            req.PutDouble("rs", DroneMission.rightSheild);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", req));
        }
    }

    public void OnSheildChange(ISFSObject data)
    {
        // Received values replace all four shields at once, without clamping, and the doubles are
        // narrowed to float.
        DroneMission.frontSheild = (float)data.GetDouble("fs");
        DroneMission.backSheild = (float)data.GetDouble("bs");
        DroneMission.leftSheild = (float)data.GetDouble("ls");
        DroneMission.rightSheild = (float)data.GetDouble("rs");
        sheildFrontCollect.UpdateFill(DroneMission.frontSheild);
        sheildBackCollect.UpdateFill(DroneMission.backSheild);
        sheildLeftCollect.UpdateFill(DroneMission.leftSheild);
        sheildRightCollect.UpdateFill(DroneMission.rightSheild);

        OnDroneStateChange();
    }

    void OnDroneStateChange()
    {
        // The alarm logic applies only in flight, before the mission is completed, and only in
        // mode "0".
        if (GameStateManager.instace.isMissionCompleted || !SmartfoxManager.instance.isTakeOff)
        {
            return;
        }
        if (GameStateManager.gameMode != "0") 
        {
            return;
        }

        // Any one side under 0.1 counts as damaged. The alarm sound and warning repeat at most
        // every 5 seconds, but the flag and the false BoolEvent are published on every call.
        if (DroneMission.frontSheild < 0.1f || DroneMission.backSheild < 0.1f || DroneMission.leftSheild < 0.1f || DroneMission.rightSheild < 0.1f)
        {
            if (Time.time - lastWarningTimer > 5)
            {
                SoundManager.instance.PlayLoopingEffect(alarmClip);
                WarningMessages.Instance.showWarningMessage(DroneEvent.CheckShields);
                lastWarningTimer = Time.time;
            }
            isSheildDamaged = true;
            EventBus.Instance.Publish<BoolEvent>(new BoolEvent
            {
                flag = false
            });
        }
        else
        {
            // With every side at 0.1 or more, the looping effect is stopped. The BoolEvent then
            // carries the current isControlsEnabled value instead of false.
            SoundManager.instance.StopLoopingEffect();
            isSheildDamaged = false;
            EventBus.Instance.Publish<BoolEvent>(new BoolEvent
            {
                flag = SmartfoxManager.instance.isControlsEnabled
            });
        }
    }

    /// <summary>
    /// Each matching power-up adds 0.05 to one side, clamped at 1, then re-checks the alarm. Other
    /// HudIndicator values do nothing, and nothing is sent to other clients here.
    /// </summary>
    public void AddPowerUps(HudIndicator type)
    {
        if (type == HudIndicator.SheildFront)
        {
            DroneMission.frontSheild += 0.05f;
            if (DroneMission.frontSheild > 1)
            {
                DroneMission.frontSheild = 1;
            }
            sheildFrontCollect.UpdateFill(DroneMission.frontSheild);
            OnDroneStateChange();
        }
        else if (type == HudIndicator.SheildBack)
        {
            DroneMission.backSheild += 0.05f;
            if (DroneMission.backSheild > 1)
            {
                DroneMission.backSheild = 1;
            }
            sheildBackCollect.UpdateFill(DroneMission.backSheild);
            OnDroneStateChange();
        }
        else if (type == HudIndicator.SheildLeft)
        {
            DroneMission.leftSheild += 0.05f;
            if (DroneMission.leftSheild > 1)
            {
                DroneMission.leftSheild = 1;
            }
            sheildLeftCollect.UpdateFill(DroneMission.leftSheild);
            OnDroneStateChange();
        }
        else if (type == HudIndicator.SheildRight)
        {
            DroneMission.rightSheild += 0.05f;
            if (DroneMission.rightSheild > 1)
            {
                DroneMission.rightSheild = 1;
            }
            sheildRightCollect.UpdateFill(DroneMission.rightSheild);
            OnDroneStateChange();
        }
    }

    public void OnTargetChanged(int count)
    {
        // The ring count only moves upward, so a repeated or lower count is ignored. The sound
        // comes from the collectable at index count - 1; for example, count 3 plays ring index 2.
        if (DroneMission.ringsCollected < count)
        {
            Collectable collectable = ClientARObjectManager.instance.GetACollectable(count-1);
            if (collectable != null)
            {
                collectable.CollectSound();
            }
            DroneMission.ringsCollected = count;
        }
    }

    public void SetTargetCount(int count, int total)
    {
        // Stores the total argument as the collected count. The left player then reports it to the
        // server together with TimeDisplay.serverTimer.
        DroneMission.ringsCollected = total;
        if (GameManager.iAmLeft)
        {
            SmartfoxManager.instance.SendRingPass(TimeDisplay.serverTimer, total);
        }
    }

    public void OnAddMissionComplete(ISFSObject data)
    {
        // Reads the same keys that SendMissionComplete puts into its "emission" command, so the
        // panel shows the figures that were sent.
        if (isEndMission)
        {
            return;
        }
        isEndMission = true;
        if (RaceEndResults.Instance != null)
        {
            int status = data.GetInt("status");
            int time = data.GetInt("missionTime");
            // missionTime is in whole seconds. For example, 125 gives min 2 and se 5, shown as
            // "2:05".
            int min = time / 60;
            int se = time % 60;
            RaceEndResults results = RaceEndResults.Instance;
            results.status.text = (status == 1 ? "COMPLETED" : "FAILED - TIMEOUT");
            results.time.text = string.Format("{0:0}:{1:00}", min, se);
            results.shieldScore.text = data.GetInt("shieldScore").ToString();
            results.attackScore.text = data.GetInt("defenceDes").ToString() + "/" + data.GetInt("defenceCount").ToString();
            results.positionText.text = DroneManager.dronePos.ToString() + "/" + DroneManager.totalDrones.ToString();
            results.gameObject.SetActive(true);
        }
        // Runs even when no results panel exists, so the mission is still marked complete.
        SoundManager.instance.StopLoopingEffect();
        GameStateManager.instace.missionComplete();
    }

    public void SendMissionComplete(int status)
    {
        if (isEndMission)
        {
            return;
        }
        if (!GameManager.iAmLeft)
        {
            return;
        }
        isEndMission = true;
        Debug.Log("SendMissionComplete " + status);

        // The score is the four shields summed, scaled by 100 and truncated. Full shields give
        // 400; shields of 1, 0.5, 0.75 and 0.25 give 250.
        int score = (int)((DroneMission.frontSheild + DroneMission.backSheild + DroneMission.leftSheild + DroneMission.rightSheild) * 100);
        // Time is the mission limit minus TimeDisplay.serverTimer, capped at the limit. For
        // example, a 300-second limit and a timer of 175 give 125, shown as "2:05".
        int time = GameManager.selectedMission.missionTimeLimit - TimeDisplay.serverTimer;
        if (GameManager.selectedMission != null && time > GameManager.selectedMission.missionTimeLimit)
        {
            time = GameManager.selectedMission.missionTimeLimit;
        }
        int min = time / 60;
        int se = time % 60;
        // Modes "1" and "3" show no results panel here, but the mission is still marked complete
        // below.
        if (GameStateManager.gameMode != "1" && GameStateManager.gameMode != "3")
            if (RaceEndResults.Instance != null)
            {
                RaceEndResults results = RaceEndResults.Instance;
                results.status.text = status == 1 ? "COMPLETED" : "FAILED - TIMEOUT";
                results.time.text = string.Format("{0:0}:{1:00}", min, se);
                results.shieldScore.text = score.ToString();
                results.attackScore.text = ClientARObjectManager.instance.defenceObjectsDestroyed.ToString() + "/" + ClientARObjectManager.instance.totalDefenceCount.ToString();
                results.positionText.text = DroneManager.dronePos.ToString() + "/" + DroneManager.totalDrones.ToString();
                results.gameObject.SetActive(true);
            }
        SoundManager.instance.StopLoopingEffect();
        GameStateManager.instace.missionComplete();

        // OnAddMissionComplete reads these five values back by the same keys.
        ISFSObject stats = new SFSObject();
        stats.PutInt("status", status);
        stats.PutInt("missionTime", time);
        stats.PutInt("shieldScore", score);
        stats.PutInt("defenceDes", ClientARObjectManager.instance.defenceObjectsDestroyed);
        stats.PutInt("defenceCount", ClientARObjectManager.instance.totalDefenceCount);
        SmartfoxManager.instance.sendCommand("emission", stats);

        // The short keys are sent as they stand. sco and ssc both carry the same shield score.
        ISFSObject mission = new SFSObject();
        mission.PutInt("mID", GameManager.selectedMission.missionId);
        mission.PutInt("lID", 1);
        mission.PutInt("mSc", status);
        mission.PutInt("dur", time);
        mission.PutInt("sco", score);
        mission.PutInt("ssc", score);
        mission.PutInt("sfr", 31);
        mission.PutInt("ode", 4);
        // Mode "2" also reports the total of rings plus disks, and the number of rings collected.
        if (GameStateManager.gameMode == "2")
        {
            mission.PutInt("ict", ClientARObjectManager.instance.totalRingCount + ClientARObjectManager.instance.totalDiskCount);
            mission.PutInt("ic", DroneMission.ringsCollected);
        }

        // Mode "0" adds one record per drone in the manager's list. Only a drone with id -1
        // reports its sequence as rings collected; every other drone reports 0.
        if (GameStateManager.gameMode == "0")
        {
            var Drone = GameStateManager.instace.droneManager.dronesList;
            ISFSArray result = new SFSArray();
            for (int i = 0; i < Drone.Count; i++)
            {
                ISFSObject stats2 = new SFSObject();
                stats2.PutInt("id", Drone[i].id);
                stats2.PutUtfString("pilot_name", Drone[i].name);
                if (Drone[i].id == -1)
                {
                    stats2.PutInt("rings_collected", Drone[i].sequence);
                }
                else
                {
                    stats2.PutInt("rings_collected", 0);
                }
                result.AddSFSObject(stats2);
            }

            
            mission.PutSFSArray("pilots", result);
            
        }

        // ARS and WMI each hold a single record whose fields are all -1.
        ISFSArray AIS = new SFSArray();

        ISFSObject AI = new SFSObject();
        AI.PutInt("aOID", -1);
        AI.PutInt("aOSt", -1);
        AIS.AddSFSObject(AI);
        mission.PutSFSArray("ARS", AIS);


        ISFSArray DIS = new SFSArray();

        ISFSObject DI = new SFSObject();
        DI.PutInt("wID", -1);
        DI.PutInt("wBC", -1);
        DI.PutInt("wRC", -1);

        DIS.AddSFSObject(DI);
        mission.PutSFSArray("WMI", DIS);

        var DrS = new SFSObject();

        // Each shield is sent as a whole percentage, truncated, so 0.756 becomes 75.
        DrS.PutInt("sFD", (int)(DroneMission.frontSheild * 100));
        DrS.PutInt("sBD", (int)(DroneMission.backSheild * 100));
        DrS.PutInt("sLD", (int)(DroneMission.leftSheild * 100));
        DrS.PutInt("sRD", (int)(DroneMission.rightSheild * 100));
        mission.PutSFSObject("DRS", DrS);

        ISFSArray flightDataArray = new SFSArray();

        ISFSObject fD = new SFSObject();
        fD.PutInt("cod", GameManager.selectedDrone);
        // Only the left player reaches this point, so iRS is always 0 here.
        fD.PutInt("iRS", GameManager.iAmLeft ? 0 : 1);
        fD.PutInt("wID", -1);
        fD.PutInt("sho", -1);
        fD.PutInt("aOi", -1);
        fD.PutInt("aOD", -1);

        flightDataArray.AddSFSObject(fD);
        mission.PutSFSArray("PFD", flightDataArray);

        SmartfoxManager.instance.sendExtensionCommand("$Unity.endofmission", mission, false);

        Debug.Log("end of the mission");
    }
    
}
