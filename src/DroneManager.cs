/*
 * Tracks the local pilot and every remote racer, ranks them by rings collected and by distance to
 * the next ring, and announces changes of place. On enable it rebuilds the list around a fresh
 * player entry. Server location messages then create or update remote entries, each with a spawned
 * label object, while Update turns the local GPS fix into scene coordinates and re-ranks every
 * frame. Ranking writes a 1-based pos into each entry and raises PositionUpdateEvent, which
 * PositionUI displays. When the player's place changes, it also plays a voice clip and shows a
 * warning.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class DroneManager : MonoBehaviour
{
    public GameObject dronePrefab;
    public GameObject droneLocalPrefab;
    
    [SerializeField] private AudioClip Clip1stPlace;
    [SerializeField] private AudioClip Clip2ndPlace;
    [SerializeField] private AudioClip Clip3rdPlace;
    [SerializeField] private AudioClip Clip4thPlace;
    [SerializeField] private AudioClip Clip5thPlace;

    /// <summary>
    /// Both events start with an empty delegate, so they can be invoked when nothing has
    /// subscribed.
    /// </summary>
    static public event Action<RemoteDroneData> AddRemoteDroneEvent = delegate { };
    static public event Action<int, int> PositionUpdateEvent = delegate { };

    static public bool droneLabelEnabled = true;
    /// <summary>
    /// Keyed by server id and holding remote racers only; the player entry is never added here, so
    /// loops over this dictionary affect remote drones alone.
    /// </summary>
    public Dictionary<int, RemoteDroneData> drones = new Dictionary<int, RemoteDroneData>();
    /// <summary>
    /// Ranking order: the player entry comes first, then remote racers in arrival order, until
    /// SortDrone reorders them in place.
    /// </summary>
    public List<RemoteDroneData> dronesList = new List<RemoteDroneData>();
    
    RemoteDroneData playerDrone;
    static public int dronePos;
    static public int totalDrones;

    bool isMissionStateCompleted = false;
    void Start ()
    {
        DeviceCameraSwitchButton.OnSwitch += SetDeviceCam;
        GroundCameraSwitchButton.OnGroundCameraSwitch += SetDeviceCam;
        
        SmartfoxManager.onLoginSuccess += OnConnectSuccessEnable;
        GameStateManager.GameStartedEvent += OnGameStarted;
    }
    void OnDestroy()
    {
        DeviceCameraSwitchButton.OnSwitch -= SetDeviceCam;
        SmartfoxManager.onLoginSuccess -= OnConnectSuccessEnable;
        GameStateManager.GameStartedEvent -= OnGameStarted;
     
        GroundCameraSwitchButton.OnGroundCameraSwitch -= SetDeviceCam;

    }

    void OnGameStarted()
    {
        DroneLabelOnOff(false);
    }
    void OnConnectSuccessEnable()
    {
        playerDrone.name = playerDrone.virtualDrone.droneNameText.text = GameManager.pilotName;
        SwitchLabels();
    }
    void SetDeviceCam(bool enabled)
    {
        SwitchLabels();
    }
    
    /// <summary>
    /// The player's label is shown only after take-off and only while the device or the ground
    /// camera view is enabled; otherwise it is hidden.
    /// </summary>
    void SwitchLabels()
    {
        if (SmartfoxManager.instance.isTakeOff)
        {
            if (DeviceCameraSwitchButton.isEnable || GroundCameraSwitchButton.isEnable)
            {
                DroneLabelOnOff(true);
            }
            else
            {
                DroneLabelOnOff(false);
            }
        }
        else
        {
            DroneLabelOnOff(false);
        }
    }

    void DroneLabelOnOff(bool isEnable)
    {
        if (playerDrone != null)
        {
            playerDrone.virtualDrone.gameObject.SetActive(isEnable);
        }
    }
    

    void OnPlayerPassRing(Collectable c)
    {
        // The collected ring's sequence becomes the player's progress, and the ring at that
        // sequence is the next target; when no such ring exists, the player is marked as finished.
        playerDrone.sequence = c.sequence;
        Collectable nextRing = ClientARObjectManager.instance.GetACollectable(playerDrone.sequence);
        if (nextRing != null)
        {
            playerDrone.ditanceToNextRing = Vector3.Distance(CockpitLoader.instance.virtualCamera.transform.position, nextRing.transform.position);
        }
        else
        {
            playerDrone.isRaceCompleted = true;
        }
        
        SortDrone();
        
        
    }
    void SortDrone()
    {
        int lastDronePos = playerDrone.pos;
        int n = dronesList.Count;
        // With fewer than two racers there is nothing to rank, and pos keeps its previous value.
        if (n < 2)
        {
            return;
        }

        foreach (var key in drones.Keys)
        {
            // A remote racer that has sent nothing for more than 3 seconds gets the total ring
            // count as its sequence, so it ranks as if it had collected every ring.
            if (Time.time - drones[key].timeStamp > 3)
            {
                drones[key].sequence = ClientARObjectManager.instance.totalRingCount;
            }
        }
        // Bubble sort with the highest sequence first and ties broken by the smaller distance to
        // the next ring. Example with no finished or stale racers: the player has seq 2, A has seq
        // 3 at distance 10, and B has seq 3 at distance 5. The first pass gives A, B, player, and
        // the second pass swaps A and B, so B is 1st, A 2nd and the player 3rd.
        for (var i = 0; i < n-1; i++)
        {
            for (var j = 0; j < n - i -1; j++)
            {
                // A racer marked finished is never moved back by its own comparison; it can only
                // move forward, when the racer before it has a lower sequence.
                if(dronesList[j].isRaceCompleted == false)
                {
                    if (dronesList[j].sequence < dronesList[j + 1].sequence)
                    {
                        var temp = dronesList[j];
                        dronesList[j] = dronesList[j + 1];
                        dronesList[j + 1] = temp;
                    }
                    if (dronesList[j].sequence == dronesList[j + 1].sequence && dronesList[j].ditanceToNextRing > dronesList[j + 1].ditanceToNextRing)
                    {
                        var temp = dronesList[j];
                        dronesList[j] = dronesList[j + 1];
                        dronesList[j + 1] = temp;
                    }
                }
            }
        }

        // pos is written once the passes are done, since racers keep moving between slots until then.
        for (var k = 0; k < n; k++)
        {
            dronesList[k].pos = k + 1;
        }

        PositionUpdateEvent?.Invoke(playerDrone.pos, dronesList.Count);
        

             
        dronePos = playerDrone.pos;
        
        // A smaller number means the player moved up, and index dronePos then holds the racer one
        // place behind. Example: going from 3rd to 2nd names dronesList[2], the new 3rd, as
        // passed.
        if(dronePos < lastDronePos)
        {
            PlayOvertakenVoice();

            if (dronePos < dronesList.Count)
            {
                WarningMessages.Instance.showPassingWarningMessage(" You Passed " + dronesList[dronePos].name, SignalColor.GREEN);
            }

        }
        else if(dronePos > lastDronePos)
        {
            PlayOvertakenVoice();
            // When the player moves down, index dronePos-2 holds the racer now one place ahead.
            // Example: dropping to 3rd names dronesList[1], the new 2nd.
            if (dronePos - 2 >= 0)
            {
                WarningMessages.Instance.showPassingWarningMessage( dronesList[dronePos-2].name +" Passed You", SignalColor.RED);
            }
        }
    }

    void PlayOvertakenVoice()
    {
        // Only places 1 to 5 have a clip; any other place plays nothing.
        switch (dronePos)
        {
            case 1:
                SoundManager.instance.PlayEffect(Clip1stPlace, true);
                break;
            case 2:
                SoundManager.instance.PlayEffect(Clip2ndPlace, true);
                break;
            case 3:
                SoundManager.instance.PlayEffect(Clip3rdPlace, true);
                break;
            case 4:
                SoundManager.instance.PlayEffect(Clip4thPlace, true);
                break;
            case 5:
                SoundManager.instance.PlayEffect(Clip5thPlace, true);
                break;
        }
    }

    void OnEnable()
    {
        // Each enable starts a new race list: label objects from the previous list are destroyed
        // before both collections are cleared.
        for (int i = 0; i < dronesList.Count; i++)
        {
            if(dronesList[i].virtualDrone != null)
            {
                Destroy(dronesList[i].virtualDrone.gameObject);
            }
           
        }
        Debug.Log("clear all drones" + dronesList.Count);

        drones.Clear();
        dronesList.Clear();
        playerDrone = new RemoteDroneData(GameManager.pilotName, 0, 0, 0, 0);
        // The player resumes from the rings already collected in the mission state rather than
        // from zero.
        playerDrone.sequence = GameStateManager.instace.droneMissionState.ringsCollected;
        dronesList.Add(playerDrone);

        isMissionStateCompleted = false;
        
        if(droneLabelEnabled)
        {
            GameObject go = null;
            // Game mode "0" uses dronePrefab and every other mode uses droneLocalPrefab. The label
            // starts hidden, and SwitchLabels decides whether to show it.
            if(GameStateManager.gameMode == "0")
            {
                go = Instantiate(dronePrefab, this.transform, false);
            }
            else
            {
                go = Instantiate(droneLocalPrefab, this.transform, false);                
            }
            VirtualDroneControl vDrone = go.GetComponent<VirtualDroneControl>();
            playerDrone.virtualDrone = vDrone;
            vDrone.droneNameText.text = GameManager.pilotName;
            vDrone.droneData = playerDrone;
            go.SetActive(false);
            SwitchLabels();
            // This handler is added and removed under droneLabelEnabled, so the flag must hold the
            // same value at disable as at enable for the two to pair.
            SmartfoxManager.onAddPilot += OnRemotePositionAvatar;
        }

        
        
        totalDrones = dronesList.Count;
        
        SmartfoxManager.onDroneLocation += OnPositionUpdate;
        Collectable.OnRingCollected += OnPlayerPassRing;
    }
    void OnDisable()
    {
        if(droneLabelEnabled)
        {
            SmartfoxManager.onAddPilot -= OnRemotePositionAvatar;
        }
        SmartfoxManager.onDroneLocation -= OnPositionUpdate;
        Collectable.OnRingCollected -= OnPlayerPassRing;
    }
    public void OnRemotePositionAvatar(int id, string name, int pos, int elo)
    {
        if (playerDrone != null)
        {
            playerDrone.name = name;
            playerDrone.virtualDrone.droneNameText.text = name;
        }
    }

    float remoteDataUpdateTime = 0;
    void Update()
    {
        if (droneLabelEnabled)
        {
            remoteDataUpdateTime += Time.deltaTime;
            if(remoteDataUpdateTime > 1)
            {
                // Degrees of offset from the map centre are scaled by 364173. Longitude is first
                // multiplied by the cosine of the centre latitude, because east-west degrees
                // narrow away from the equator. Example: 0.001 degrees north gives deltaY 364.173,
                // and 0.001 degrees east at latitude 60 gives deltaX about 182.09.
                float cosY = Mathf.Cos((float)GameManager.CenterLatitude * Mathf.Deg2Rad);
                float deltaX = (float)((SmartfoxManager.instance.current_longitude - GameManager.CenterLongitude) * cosY) * 364173f; // 동서방향 실제 거리
                float deltaY = (float)(SmartfoxManager.instance.current_latitude  - GameManager.CenterLatitude) * 364173f; // 남북방향 실제 거리

                remoteDataUpdateTime = 0;
                // The old target becomes the start point and lerpTime resets, so
                // VirtualDroneControl moves the label from the previous fix to the new one over
                // about a second. Altitude goes to y and the north offset goes to z.
                playerDrone.StartPos = playerDrone.TargetPos;
                playerDrone.TargetPos = new Vector3(deltaX, SmartfoxManager.instance.current_altitude, deltaY);
                playerDrone.timeStamp = Time.time;
                playerDrone.lerpTime = 0;
            }
            
        }

        // Runs every frame: it refreshes the player's distance from the camera to the next ring
        // and re-ranks. With no next ring, the distance and the ranking are left as they are.
        Collectable ring = ClientARObjectManager.instance.GetACollectable(playerDrone.sequence);
        if(ring != null)
        {
            playerDrone.ditanceToNextRing = Vector3.Distance(CockpitLoader.instance.virtualCamera.transform.position, ring.transform.position);
            SortDrone();
        }
        
        
        
        
        // Runs once per enable after the mission starts. The flag is set before the null check, so
        // a missing game state is not retried. Racers listed in the game state's "drones" array
        // are added with their id, sequence and name, then ranked.
        if(isMissionStateCompleted == false && GameManager.isMissionOn)
        {
            isMissionStateCompleted = true;
            if(SmartfoxManager.instance.gameState != null )
            {
                ISFSArray dronesData = SmartfoxManager.instance.gameState.GetSFSArray("drones");
                if(dronesData != null)
                {
                    for (int i = 0; i < dronesData.Size(); i++)
                    {
                        ISFSObject droneInfo = dronesData.GetSFSObject(i);
                        int id = droneInfo.GetInt("id");
                        int seq = droneInfo.GetInt("seq");
                        string nn = droneInfo.GetUtfString("nn");
                        AddUpdateRemoteDrone(id, seq, nn);
                    }
                }
                SortDrone();
            }

        }
    }

    public void OnPositionUpdate(ISFSObject data)
    {
        // Location messages are ignored until the mission is on. After that, a known id updates
        // its entry and an unknown id creates a new one.
        if(GameManager.isMissionOn)
        {
            string nn = data.GetUtfString("nn");
            int id = data.GetInt("id");
            
            if(drones.ContainsKey(id))
            {
                UpdateRemoteDrone(drones[id],data);
                
            }
            else
            {
                AddRemoteCovey(data);
            }
        }
        
    }
    
    void UpdateRemoteDrone(RemoteDroneData droneControler, ISFSObject data)
    {
      
        double lng = data.GetDouble("lng");
        double lat = data.GetDouble("lat");
        
        float alt = (float)data.GetDouble("alt");
        float rot = (float)data.GetDouble("rot");
        int seq = data.GetInt("seq");
        
        // A higher sequence means the racer passed a ring: ring seq-1, the one just passed, is
        // highlighted and the label blinks. If no ring exists at seq, the racer is marked
        // finished.
        if(droneControler.sequence < seq)
        {
            Collectable r = ClientARObjectManager.instance.GetACollectable(seq-1);
            if (r != null)
            {
                r.Highlight();
                droneControler.virtualDrone.BlinkText();
            }
            
            Collectable nextRing = ClientARObjectManager.instance.GetACollectable(seq);
            if (nextRing != null)
            {
                // The distance uses the previous target, because SetData runs after this
                // line.
                droneControler.ditanceToNextRing = Vector3.Distance( droneControler.TargetPos, nextRing.transform.localPosition);
            }
            else
            {
                droneControler.isRaceCompleted = true;
            }
        }
        
        droneControler.SetData(lng, lat, alt, rot, seq);
        
        
        SortDrone();
    }

    /// <summary>
    /// Builds an entry from a racer's first location message. Dictionary.Add throws on a duplicate
    /// id, so callers must check the id first, as OnPositionUpdate does.
    /// </summary>
    void AddRemoteCovey(ISFSObject data)
    {
        string nn = data.GetUtfString("nn");
        int id = data.GetInt("id");
        
        GameObject go = Instantiate(dronePrefab, this.transform, false);
        VirtualDroneControl vDrone = go.GetComponent<VirtualDroneControl>();
        vDrone.droneNameText.text = nn;
        
        float lng = (float)data.GetDouble("lng");
        float lat = (float)data.GetDouble("lat");
        float alt = (float)data.GetDouble("alt");
        float rot = (float)data.GetDouble("rot");

        
        RemoteDroneData droneControler = new RemoteDroneData(nn, lng, lat, alt, rot);
        droneControler.id = id;
        droneControler.virtualDrone = vDrone;
        drones.Add(id, droneControler);
        vDrone.droneData = droneControler;
        dronesList.Add(droneControler);
        
        AddRemoteDroneEvent?.Invoke(droneControler);
        
        totalDrones = dronesList.Count;

        Debug.Log(" create drone count" + totalDrones);

    }
    /// <summary>
    /// Adds a racer known only from the game state, with zero coordinates and its server sequence.
    /// An id that is already present is left untouched, so repeated calls have no effect.
    /// </summary>
    public void AddUpdateRemoteDrone(int id, int seq, string nn)
    {
        if (drones.ContainsKey(id) == true)
        {
            return;
        }
        
        GameObject go = Instantiate(dronePrefab, this.transform, false);
        VirtualDroneControl vDrone = go.GetComponent<VirtualDroneControl>();
        vDrone.droneNameText.text =  nn;
        RemoteDroneData droneControler = new RemoteDroneData(nn, 0,0,0,0);
        droneControler.id = id;
        droneControler.sequence = seq;
        droneControler.virtualDrone = vDrone;
        drones.Add(id, droneControler);
        vDrone.droneData = droneControler;
        
        dronesList.Add(droneControler);
        AddRemoteDroneEvent?.Invoke(droneControler);
        
        totalDrones = dronesList.Count;

        Debug.Log("add drone count" + totalDrones);
    }
}

/// <summary>
/// Shows the player's place over the number of racers, and only in game mode "0". In any other mode
/// it deactivates itself and never subscribes.
/// </summary>
public class PositionUI : MonoBehaviour
{
    public Text positionText;

    // Start is called before the first frame update
    void Start()
    {
        if (GameStateManager.gameMode != "0")
        {
            this.gameObject.SetActive(false);
            return;
        }
        DroneManager.PositionUpdateEvent += OnPositionUpdateEvent;
    }
    void OnDestroy()
    {
        if (GameStateManager.gameMode == "0")
        {
            DroneManager.PositionUpdateEvent -= OnPositionUpdateEvent;
        }
        
    }
    public void OnPositionUpdateEvent(int myPosition, int totoalPosition)
    {
        // Example: place 2 of 5 yields "2/<size=30>5</size>", rich text that draws the total
        // smaller.
        positionText.text = myPosition.ToString() + "/<size=30>" + totoalPosition.ToString() + "</size>";
    }
}
