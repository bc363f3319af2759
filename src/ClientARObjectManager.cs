/*
 * Builds and runs the AR layer of a mission. It turns the mission's object list into objects
 * placed under one arParent transform, converting each latitude/longitude into a local offset from
 * MapLocationOptions' reference point, and keeps a lookup of shootable ARObjects by row id and a
 * list of rings ordered by sequence. Tourism mode places info items, while race mode places
 * bunkers, portals, defences, disks and rings, restores saved mission progress onto them and
 * downloads weapon settings. SmartFox events drive networked weapon fire, energy balls, health
 * updates and passed rings. Load needs mission data to exist, and weapon settings must arrive
 * before any fire response is handled.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class ClientARObjectManager : MonoBehaviour
{
    private Dictionary<int, GameObject> instObjectDict = new Dictionary<int, GameObject>();
    /// <summary>
    /// Maps each row id to its spawned ARObject. InitializeObject fills it, health updates, fire
    /// targets and GetArObject read it, and each race load clears it.
    /// </summary>
    private Dictionary<int, ARObject> arObjectDictionary = new Dictionary<int, ARObject>();

    /// <summary>
    /// Empty until DownloadWeaponSettings succeeds, so GetWeaponSettings throws before then.
    /// </summary>
    Dictionary<WeaponType, WeaponSettings> weaponSettings = new Dictionary<WeaponType, WeaponSettings>();

    public List<Weapon> enegyBalls = new List<Weapon>();
    /// <summary>
    /// Rings are kept in ascending sequence order, so list position i holds the (i+1)th ring when
    /// sequences run 1, 2, 3. OnRingCollected and the mission-progress loop in InitializeObject
    /// hide rings by position.
    /// </summary>
    public List<Collectable> ringCollection = new List<Collectable>();
    /// <summary>
    /// Set in Awake. OnFireResponse and other scripts reach the manager through it.
    /// </summary>
    public static ClientARObjectManager instance;
    public Transform arParent;

    [SerializeField] GameObject tourismObjectPrefab, abundanceLogoPrefab; 
    [SerializeField] GameObject datacenterPrefab, bunkerPrefab, portalPrefab, defensePrefab, skyDefensePrefab, ringPrefab, diskPrefab, missilePrefab, laserPrefab, flarePrefab, energyBallPrefab;
    [SerializeField] Transform emptyTarget;
    public AudioClip flareClip, laserClip, missileClip;

    /// <summary>
    /// Incremented as objects spawn. Remote loads add to these only when their asset arrives, which
    /// can be after LoadRacingObjects has returned.
    /// </summary>
    public int totalRingCount=0, totalDiskCount=0, totalDefenceCount = 0;
    public Color[] colors;

    /// <summary>
    /// These defaults apply until a successful weapon settings download overwrites the missile and
    /// flare values.
    /// </summary>
    public int flareSalvo = 0, flareLoadingTime = 10, missileSalvo = 0, missileLoadingTime = 10;

    public int defenceObjectsDestroyed = 0;

    void Awake()
    {
        instance = this;
        // Keeps the whole GameObject, with its subscriptions and arParent children, alive across
        // scene loads.
        DontDestroyOnLoad(this);
    }
    void Start()
    {
        // SmartfoxManager.instance must exist by the time Start runs. The passed-rings event is
        // static and is subscribed on the type.
        SmartfoxManager.instance.onShoot += OnFireResponse;
        SmartfoxManager.instance.onARHealth += OnObjectHealthResponse;
        SmartfoxManager.instance.onEnergyBall += OnEnegyBallFireResponse;
        ARObject.OnARObjectDestroyed += OnDefenceObjectDestroy;
        SmartfoxManager.onPassedRings += OnRingCollected;
    }
   
    private void OnDestroy()
    {
        SmartfoxManager.instance.onShoot -= OnFireResponse;
        SmartfoxManager.instance.onARHealth -= OnObjectHealthResponse;
        SmartfoxManager.instance.onEnergyBall -= OnEnegyBallFireResponse;
        SmartfoxManager.onPassedRings -= OnRingCollected;
    }

    /// <summary>
    /// Decides AR visibility every frame, in priority order. Mode "6" always shows it. Otherwise,
    /// with DeviceCameraSwitchButton enabled, it follows marker detection. Otherwise it shows only
    /// once the geofence state passes the activation state: current 4 with activation 3 shows it,
    /// while 3 with 3 hides it.
    /// </summary>
    private void Update()
    {
        if (GameStateManager.gameMode == "6")
            arParent.gameObject.SetActive(true);
        else if (DeviceCameraSwitchButton.isEnable)
            arParent.gameObject.SetActive(GameStateManager.isARMarkerDetected);
        else if (GameStateManager.currentGeoFenceState > GameStateManager.arActivationGeoFenceState)
            arParent.gameObject.SetActive(true);
        else
            arParent.gameObject.SetActive(false);
    }
    /// <summary>
    /// Returns the ring at that position in sequence order, or null past the end of the list.
    /// </summary>
    public Collectable GetACollectable(int index)
    {
        if (index < ringCollection.Count)
            return ringCollection[index];
        return null;
    }
    private void OnDefenceObjectDestroy(int objectID)
    {
        defenceObjectsDestroyed++;
    }
    public void Load()
    {
        // The destroyed-defence count restarts on each load. OnDefenceObjectDestroy raises it once
        // per ARObject destruction event.
        defenceObjectsDestroyed = 0;
        // Mode "3" loads tourism items and mode "0" loads the race. Any other mode loads nothing
        // here.
        if (GameStateManager.gameMode == "3")
            LoadTourismObjects();
        else if (GameStateManager.gameMode == "0")
        {
            // Cleared first because InitializeObject inserts rings in sorted order, and rings from
            // a previous load would otherwise mix into that order.
            ringCollection.Clear();
            LoadRacingObjects();
            // The race's static AR objects are the targets ShootTargets fires at with the mouse.
            GameStateManager.enabbleStaticObjects = true;
            StartCoroutine(DownloadWeaponSettings(GameManager.GetApiUrl("WeaponSettings", "")));
        }
    }
    /// <summary>
    /// Fetches the weapon settings JSON. On a request error it changes nothing, leaving the
    /// previous settings and the salvo defaults in place.
    /// </summary>
    IEnumerator DownloadWeaponSettings(string URL)
    {
        WWW mission = new WWW(URL);
        yield return mission;
        Debug.Log("mission " + URL);
        if (string.IsNullOrEmpty(mission.error))
        {
            string jsonData = mission.text;
            // Replaced before parsing so entries from an earlier download don't linger.
            // Dictionary.Add throws if the response names the same weapon twice.
            weaponSettings = new Dictionary<WeaponType, WeaponSettings>();
            JSONObject someObj = new JSONObject(jsonData, -2, false, false);
            for (int i = 0; i < someObj["info"].Count; i++)
            {
                WeaponSettings settings = new WeaponSettings();
                // Only the first entry of each weapon's levels array is read. Every numeric field
                // is read as a JSON number and truncated to int, except mass and drag.
                settings.settingsID = (int)someObj["info"][i]["levels"][0]["weapon_setting_id"].n;
                settings.weaponID = (int)someObj["info"][i]["levels"][0]["weapons_id"].n;
                settings.levelID = (int)someObj["info"][i]["levels"][0]["levels_id"].n;
                settings.launchForce = (int)someObj["info"][i]["levels"][0]["launch_force"].n;
                settings.lifeTimeSeconds = (int)someObj["info"][i]["levels"][0]["lifetime_seconds"].n;
                settings.maxDamagePoints = (int)someObj["info"][i]["levels"][0]["max_damage_points"].n;
                settings.initialHealthLevelPoints = (int)someObj["info"][i]["levels"][0]["initial_health_level_points"].n;
                settings.maxDamageDistance = (int)someObj["info"][i]["levels"][0]["max_damage_distance"].n;
                settings.noOfshotsPerSalvo = (int)someObj["info"][i]["levels"][0]["no_of_shots_per_salvo"].n;
                settings.salvoLoadingTime = (int)someObj["info"][i]["levels"][0]["salvo_loading_time"].n;
                settings.levelName = (int)someObj["info"][i]["levels"][0]["level_name"].n;
                settings.gravityOnOFF = (int)someObj["info"][i]["levels"][0]["gravity_on_off"].n;
                settings.objectMass = (float)someObj["info"][i]["levels"][0]["object_mass"].n;
                settings.dragForce = (float)someObj["info"][i]["levels"][0]["drag_force"].n;
                // Weapon names map to WeaponType by exact string, and an unmatched name is parsed
                // but not stored. Missile and Flare also copy their salvo size and reload time
                // into the public fields.
                if (someObj["info"][i]["name"].str == "Missile")
                {
                    weaponSettings.Add(WeaponType.Missile, settings);
                    missileSalvo = settings.noOfshotsPerSalvo;
                    missileLoadingTime = settings.salvoLoadingTime;
                }
                else if (someObj["info"][i]["name"].str == "Lazer")
                {
                    weaponSettings.Add(WeaponType.Lazer, settings);
                }
                else if (someObj["info"][i]["name"].str == "Flare")
                {
                    weaponSettings.Add(WeaponType.Flare, settings);
                    flareSalvo = settings.noOfshotsPerSalvo;
                    flareLoadingTime = settings.salvoLoadingTime;
                }
                if (someObj["info"][i]["name"].str == "Energy Balls")
                {
                    weaponSettings.Add(WeaponType.EnergyBall, settings);
                }
            }
            // Runs only after a successful download and parse.
            WeaponSelection.instance.RemoveFlareTimeout();
        }
    }
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when the type was missing from the
    /// download or the download hasn't finished.
    /// </summary>
    public WeaponSettings GetWeaponSettings(WeaponType category)
    {
        return weaponSettings[category];
    }
    /// <summary>
    /// Tourism variant of the remote loader. It loads the prefab by address, then instantiates it
    /// under whatever arParent is current once the load finishes, and applies the given local pose.
    /// </summary>
    IEnumerator LoadRemoteObject(JSONObject item, string assetPath, Vector3 pos, Quaternion rot)
    {
        Debug.Log("remote object " + assetPath);
        AsyncOperationHandle<GameObject> loadOperation = Addressables.LoadAssetAsync<GameObject>(assetPath);
        float startTime = Time.time;
        yield return loadOperation;
        // Only a non-null result is placed. Otherwise the entry stays absent with no further
        // handling.
        if (loadOperation.Result != null)
        {
            Debug.Log("remote object loaded " + assetPath);
            GameObject instance = GameObject.Instantiate(loadOperation.Result, arParent);
            instance.transform.localPosition = pos;
            instance.transform.localRotation = rot;
            if (item.HasField("scale"))
            {
                float scl = 1;
                // If the scale text fails to parse, TryParse sets scl to 0 and the object is
                // scaled to zero. Without a scale field, the prefab's own scale stays.
                float.TryParse(item["scale"].str, out scl);
                instance.transform.localScale = Vector3.one * scl;
            }
        }
    }
    public void LoadTourismObjects()
    {
        Debug.Log(" LoadTourismObjects " + GameManager.realMissionData?.ToString());
        JSONObject sFS = GameManager.realMissionData["objects"];
        // Returns before touching the scene when the mission has no objects list.
        if (sFS == null)
            return;

        // Replaces the whole AR hierarchy: the old parent is destroyed with its children, and a
        // new inactive one is created, which Update then shows or hides.
        instObjectDict.Clear();
        if (arParent != null)
            Destroy(arParent.gameObject);
        arParent = new GameObject("arPrent").transform;
        arParent.SetParent(transform, false);
        arParent.gameObject.SetActive(false);

        for (int i = 0; i < sFS.Count; i++)
        {
            // Rows with objectID 0 are skipped.
            if ((int)sFS[i]["objectID"].i == 0)
                continue;
            double lat = 0, lon = 0, alt = 0, rotx = 0, roty = 0, rotz = 0;
            // Missing or unparsable coordinates become 0. The plain rotation field is the Y (yaw)
            // angle, and the X and Z angles are optional.
            double.TryParse(sFS[i]["latitude"].str, out lat);
            double.TryParse(sFS[i]["longitude"].str, out lon);
            double.TryParse(sFS[i]["altitude"].str, out alt);
            double.TryParse(sFS[i]["rotation"].str, out roty);
            if (sFS[i].HasField("rotationX"))
                double.TryParse(sFS[i]["rotationX"].str, out rotx);
            if (sFS[i].HasField("rotationZ"))
                double.TryParse(sFS[i]["rotationZ"].str, out rotz);
            string placeName = sFS[i]["place_name"].str;
            string placeDescription = sFS[i]["place_description"].str;
            string placeImage = sFS[i]["place_image"].str;
            int id = (int)sFS[i]["id"].i;
            Debug.Log("lat " + lat.ToString() + " lon" + lon.ToString() + " alt" + alt);

            float x, z;
            // Converts degree offsets from the map reference point into local units. The ratio
            // branch subtracts the object's coordinates from the reference, so the ratios' signs
            // set direction. The other branch scales degrees by 364173 and shrinks longitude by
            // the cosine of the reference latitude: at reference latitude 60, a 0.001° longitude
            // offset gives x ≈ 0.001 × 0.5 × 364173 ≈ 182.1, and a 0.001° latitude offset gives z
            // ≈ 364.2.
            if (MapLocationOptions.Instance.isUsingRatio)
            {
                x = (float)((MapLocationOptions.Instance.longitude - lon) * MapLocationOptions.Instance.longitudeRatio);
                z = (float)((MapLocationOptions.Instance.latitude - lat) * MapLocationOptions.Instance.latitudeRatio);
            }
            else
            {
                float cosLat = Mathf.Cos((float)(MapLocationOptions.Instance.latitude * Mathf.PI / 180));
                x = (float)((lon - MapLocationOptions.Instance.longitude) * cosLat * 364173);
                z = (float)((lat - MapLocationOptions.Instance.latitude) * 364173);
            }

            GameObject going = null;
            // Rows with a source field load asynchronously and skip the placement below. The other
            // rows become tourism items set up with a description, image and row id.
            if (sFS[i].HasField("source"))
            {
                string source = sFS[i]["source"].str;
                // An empty source skips remote loading and the entry is not placed.
                if (source != "")
                {
                    StartCoroutine(LoadRemoteObject(sFS[i], source, new Vector3(x, (float)alt, z), Quaternion.Euler((float)rotx, (float)roty, (float)rotz)));
                }
                continue;
                    
            }
            else
            {
                going = Instantiate(tourismObjectPrefab, arParent, false);
                going.GetComponent<TourismARItem>().Load(placeDescription, placeImage, id);
            }

            going.transform.localPosition = new Vector3(x, (float)alt, z);
            going.transform.localEulerAngles = new Vector3((float)rotx, (float)roty, (float)rotz);
        }
    }
    /// <summary>
    /// Race variant of the remote loader. After placing the object, it counts it by its objectID
    /// type code (5 defence, 6 disk, 7 ring), then passes the row id objId, not the type code, to
    /// InitializeObject.
    /// </summary>
    IEnumerator LoadRemoteObject(JSONObject item, string assetPath, Vector3 pos, Quaternion rot, int objId, float rate, float distance)
    {
        Debug.Log("remote object " + assetPath);
        AsyncOperationHandle<GameObject> loadOperation = Addressables.LoadAssetAsync<GameObject>(assetPath);
        float startTime = Time.time;
        yield return loadOperation;
        if (loadOperation.Result != null)
        {
            Debug.Log("remote object loaded " + assetPath);
            GameObject instance = GameObject.Instantiate(loadOperation.Result, arParent);
            instance.transform.localPosition = pos;
            instance.transform.localRotation = rot;
            if (item.HasField("scale"))
            {
                float scl = 1;
                float.TryParse(item["scale"].str, out scl);
                instance.transform.localScale = Vector3.one * scl;
            }
            int objID = (int)item["objectID"].i;
            if (objID == 5)
                totalDefenceCount++;
            else if (objID == 6)
                totalDiskCount++;
            else if (objID == 7)
                totalRingCount++;
            InitializeObject(item, instance, objId, rate, distance);
        }
    }
   
    public void LoadRacingObjects()
    {
        // Unlike the tourism loader, this also returns when there is no mission data at all.
        JSONObject sFS = GameManager.realMissionData?["objects"];
        if (sFS == null)
            return;

        // Both lookups and the three counters reset here, so a reload rebuilds them from the
        // mission list alone. Load clears ringCollection before calling this.
        arObjectDictionary.Clear();
        instObjectDict.Clear();
        
        if (arParent != null)
            Destroy(arParent.gameObject);
        arParent = new GameObject("arPrent").transform;
        arParent.SetParent(transform, false);
        arParent.gameObject.SetActive(false);

        totalRingCount = 0;
        totalDiskCount = 0;
        totalDefenceCount = 0;
        for (int i = 0; i < sFS.Count; i++)
        {
            int objID = (int)sFS[i]["objectID"].i;
            if (objID == 0)
                continue;
            double lat = 0, lon = 0, alt = 0, roty = 0, rotx = 0, rotz = 0;
            float rate = 0;
            double.TryParse(sFS[i]["latitude"].str, out lat);
            double.TryParse(sFS[i]["longitude"].str, out lon);
            double.TryParse(sFS[i]["altitude"].str, out alt);
            double.TryParse(sFS[i]["rotation"].str, out roty);
            double distance = 0;
            double.TryParse(sFS[i]["detection_distance"].str, out distance);
            // detection_distance and fire_rate fall back to 0 when missing or unparsable. A zero
            // distance keeps the prefab's own value in InitializeObject.
            float.TryParse(sFS[i]["fire_rate"].str, out rate);
            if (sFS[i].HasField("rotationX"))
                double.TryParse(sFS[i]["rotationX"].str, out rotx);
            if (sFS[i].HasField("rotationZ"))
                double.TryParse(sFS[i]["rotationZ"].str, out rotz);
            int id = (int)sFS[i]["id"].i;

            float x, z;
            if (MapLocationOptions.Instance.isUsingRatio)
            {
                x = (float)((MapLocationOptions.Instance.longitude - lon) * MapLocationOptions.Instance.longitudeRatio);
                z = (float)((MapLocationOptions.Instance.latitude - lat) * MapLocationOptions.Instance.latitudeRatio);
            }
            else
            {
                float cosLat = Mathf.Cos((float)(MapLocationOptions.Instance.latitude * Mathf.PI / 180));
                x = (float)((lon - MapLocationOptions.Instance.longitude) * cosLat * 364173);
                z = (float)((lat - MapLocationOptions.Instance.latitude) * 364173);
            }
            // Remote rows go through the async loader with the same pose and settings. Their
            // counting and initialization happen later, when the asset arrives.
            if (sFS[i].HasField("source"))
            {
                StartCoroutine(LoadRemoteObject(sFS[i], sFS[i]["source"].str, new Vector3(x, (float)alt, z), Quaternion.Euler((float)rotx, (float)roty, (float)rotz), id, rate, (float)distance));
            }
            else
            {
                GameObject instance;
                // Type codes pick the prefab: 4 bunker, 3 portal, 5 defence, 6 disk, 7 ring, 8 sky
                // defence. Codes 5 and 8 both count as defence, and any other code is skipped.
                if (objID == 4)
                    instance = Instantiate(bunkerPrefab, arParent, false);
                else if (objID == 3)
                    instance = Instantiate(portalPrefab, arParent, false);
                else if (objID == 5)
                {
                    instance = Instantiate(defensePrefab, arParent, false);
                    totalDefenceCount++;
                }
                else if (objID == 6)
                {
                    instance = Instantiate(diskPrefab, arParent, false);
                    totalDiskCount++;
                }
                else if (objID == 7)
                {
                    instance = Instantiate(ringPrefab, arParent, false);
                    totalRingCount++;
                }
                else if (objID == 8)
                {
                    instance = Instantiate(skyDefensePrefab, arParent, false);
                    totalDefenceCount++;
                }
                else
                    continue;

                instance.transform.localPosition = new Vector3(x, (float)alt, z);
                instance.transform.localEulerAngles = new Vector3((float)rotx, (float)roty, (float)rotz);
                InitializeObject(sFS[i], instance, id, rate, (float)distance);
                // Sets the sequence number Collectable expects next. With 2 rings already
                // collected, only the ring with sequence 3 reacts to the player.
                GameStateManager.previousGeoFenceState = GameStateManager.instace.droneMissionState.ringsCollected + 1;
            }
         
        }
    }
    /// <summary>
    /// Ties a spawned object to its row and to saved mission progress, so reloading resumes where
    /// the mission was.
    /// </summary>
    void InitializeObject(JSONObject item,GameObject instance,int objId,float rate,float distance)
    {
        ARObject arObject = instance.GetComponent<ARObject>();
        DroneMissionState droneMissionState = GameStateManager.instace.droneMissionState;
        if (arObject != null)
        {
            arObject.objectID = objId;
            arObject.fire_rate = rate;
            // Dictionary.Add throws if two rows share an id.
            arObjectDictionary.Add(arObject.objectID, arObject);
            if (distance != 0)
                arObject.detection_distance = (float)distance;
            // Objects recorded as destroyed are hidden, and saved health overrides the prefab's
            // health.
            if(droneMissionState.destroyedARObjectIds.Contains(arObject.objectID))
            {
                arObject.gameObject.SetActive(false);
            }
            if(droneMissionState.arObjectHealths.ContainsKey(arObject.objectID))
            {
                arObject.health = droneMissionState.arObjectHealths[arObject.objectID];
            }
        }
        Collectable collectable = instance.GetComponent<Collectable>();
        if (collectable != null)
        {
            collectable.objectId = objId;
            int seqcd = -1;
            // seqcd starts at -1, but a failed parse sets it to 0.
            int.TryParse(item["sequence"].str, out seqcd);
            collectable.sequence = seqcd;
            bool isInserted = false;
            // Inserts before the first ring with a higher sequence, keeping the list ascending,
            // while equal sequences go after existing ones. For example, list 1,3 plus 2 becomes
            // 1,2,3, and a new 3 lands after the old 3.
            for (int i = 0; i < ringCollection.Count; i++)
            {
                if (seqcd < ringCollection[i].sequence)
                {
                    isInserted = true;
                    ringCollection.Insert(i, collectable);
                    break;
                }
            }
            if (!isInserted)
                ringCollection.Add(collectable);
            if (collectable.ringSequenceText != null)
                collectable.ringSequenceText.text = (seqcd).ToString() ?? "";
            // Re-applies mission progress on every insert, because a ring loaded late may land
            // among the first ringsCollected positions. With 2 reached and rings 1..3 loaded,
            // rings 1 and 2 end up hidden.
            for (int i = 0; i < droneMissionState.ringsCollected && i < ringCollection.Count; i++)
            {
                ringCollection[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handles a passed-rings count from the server. It hides rings by list position, so the count
    /// must not exceed ringCollection.Count, then expects the next sequence.
    /// </summary>
    void OnRingCollected(int ringsCollected)
    {
        for (int i = 0; i < ringsCollected; i++)
            ringCollection[i].gameObject.SetActive(false);
        GameStateManager.previousGeoFenceState = ringsCollected + 1;
    }
    #region Multi Mode
    public void OnObjectResponse(ISFSObject response)
    {
        int id = response.GetInt("Id");
        int health = response.GetInt("health");
    }
    /// <summary>
    /// Throws KeyNotFoundException for an id not in the dictionary.
    /// </summary>
    public ARObject GetArObject(int id)
    {
        return arObjectDictionary[id];
    }
    #endregion


    #region Weapon Firing

    /// <summary>
    /// Spawns an energy ball locally at a world pose and keeps its world position when reparenting
    /// under arParent. It then scales and tracks the ball and broadcasts the pose as seven doubles
    /// in a public "energyBall" message.
    /// </summary>
    public void FireEnegyBall(Vector3 pos, Quaternion rot)
    {
        GameObject fire = Instantiate(energyBallPrefab, pos, rot);
        fire.transform.SetParent(arParent);
        fire.transform.localScale = Vector3.one * GameStateManager.defenceObjectsScaleFactor;
        enegyBalls.Add(fire.GetComponent<Weapon>());
        ISFSObject e = new SFSObject();
        e.PutDouble("x", pos.x);
        e.PutDouble("y", pos.y);
        e.PutDouble("z", pos.z);
        e.PutDouble("qx", rot.x);
        e.PutDouble("qy", rot.y);
        e.PutDouble("qz", rot.z);
        e.PutDouble("qw", rot.w);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("energyBall", e));
    }
  
    /// <summary>
    /// Rebuilds a broadcast energy ball from the same seven fields, reassembling the quaternion in
    /// x, y, z, w order.
    /// </summary>
    public void OnEnegyBallFireResponse(ISFSObject response)
    {
        float px = (float)response.GetDouble("x");
        float py = (float)response.GetDouble("y");
        float pz = (float)response.GetDouble("z");
        float qx = (float)response.GetDouble("qx");
        float qy = (float)response.GetDouble("qy");
        float qz = (float)response.GetDouble("qz");
        float qw = (float)response.GetDouble("qw");
        Quaternion q = new Quaternion(qx, qy, qz, qw);
        GameObject fire = Instantiate(energyBallPrefab, new Vector3(px, py, pz), q);
        fire.transform.SetParent(arParent);
        enegyBalls.Add(fire.GetComponent<Weapon>());
    }

    /// <summary>
    /// List.Remove drops the first matching entry and does nothing if the ball isn't there.
    /// </summary>
    public void RemoveEnegyBall(Weapon eb)
    {
        enegyBalls.Remove(eb);
    }

    /// <summary>
    /// The objectID must be a key in the dictionary. The null check only skips entries whose Unity
    /// object has been destroyed.
    /// </summary>
    public void OnObjectHealthResponse(ISFSObject response)
    {
        int health = response.GetInt("health");
        int objectID = response.GetInt("objectID");
        if (arObjectDictionary[objectID] != null)
            arObjectDictionary[objectID].SetHealth(health);
    }
    
    #endregion

    #region Controls
    /// <summary>
    /// Spawns a shot described by a server message. Position and velocity arrive as floats, and the
    /// shot faces along its velocity. Any weapon type other than Missile or Flare uses the laser
    /// prefab and sound.
    /// </summary>
    public void OnFireResponse(ISFSObject response)
    {
        float tarX = response.GetFloat("px");
        float tarY = response.GetFloat("py");
        float tarZ = response.GetFloat("pz");

        float velX = response.GetFloat("vx");
        float velY = response.GetFloat("vy");
        float velZ = response.GetFloat("vz");

        int targetObjectID = response.GetInt("targetobjectId");
        WeaponType weaponType = (WeaponType)response.GetInt("weaponType");

        GameObject weaponPrefab = laserPrefab;
        if (weaponType == WeaponType.Missile)
        {
            weaponPrefab = missilePrefab;
            SoundManager.instance.PlayShot(missileClip);
        }
        else if (weaponType == WeaponType.Flare)
        {
            weaponPrefab = flarePrefab;
            SoundManager.instance.PlayShot(flareClip);
        }
        else
            SoundManager.instance.PlayShot(laserClip);

        // Needs the downloaded settings for this type, which supply thrust, lifetime, mass and
        // drag.
        WeaponSettings settings = ClientARObjectManager.instance.GetWeaponSettings(weaponType);

        GameObject missileGameObject = Instantiate(weaponPrefab, new Vector3(tarX, tarY, tarZ), Quaternion.LookRotation(new Vector3(velX, velY, velZ)));
        missileGameObject.GetComponent<MissileBehaviours.Controller.MissileController>().Thrust = settings.launchForce;
        missileGameObject.GetComponent<MissileBehaviours.Misc.DestroyAfterTime>().time = settings.lifeTimeSeconds;
        Rigidbody rb = missileGameObject.GetComponent<Rigidbody>();
        rb.mass = settings.objectMass;
        rb.drag = settings.dragForce;
        // A target id of -1 means an unguided shot. Any other id must be in the dictionary.
        if (targetObjectID != -1 && arObjectDictionary[targetObjectID] != null)
        {
            missileGameObject.GetComponent<MissileBehaviours.Controller.MissileController>().Target = arObjectDictionary[targetObjectID].transform;
        }
        missileGameObject.transform.localScale = Vector3.one * GameStateManager.defenceObjectsScaleFactor;
    }
    #endregion
}
