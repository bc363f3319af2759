/*
 * Records live telemetry into a DroneData for later replay. Start subscribes to four
 * SmartfoxManager feeds. Each message is appended to its matching list as a vector stamped with
 * Time.time and the local clock string, and pressing C writes the whole record as JSON.
 */
using UnityEngine;
public class RecordData : MonoBehaviour
{
    public DroneData data;

    // Start is called before the first frame update
    void Start()
    {
        // All four subscriptions depend on the manager existing at Start. OnDestroy removes the
        // static handlers unconditionally, which does nothing if they were never added.
        if(SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation += OnRot;
            SmartfoxManager.instance.onBasestationLocal += UpdateMapPosition;
            SmartfoxManager.onDroneRotationLocal += OnRotfr;
            SmartfoxManager.instance.onDroneLocal += UpdateMapPositionfr;
        }
        
        data = new DroneData();
    }

    void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= OnRot;
        SmartfoxManager.onDroneRotationLocal -= OnRotfr;
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.instance.onBasestationLocal -= UpdateMapPosition;
            SmartfoxManager.instance.onDroneLocal -= UpdateMapPositionfr;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            // Each press overwrites data.json in the persistent data path with everything recorded
            // so far.
            string json = JsonUtility.ToJson(data);
            string filepath = Application.persistentDataPath + "/data.json";
            Debug.Log("AssetPath:" + filepath);
            System.IO.File.WriteAllText(filepath, json);
        }
    }

    public void OnTakeOff()
    {
        data.takeOffTime = Time.time;
    }
    public void UpdateMapPosition(double lng, double lat, double utc, int elo)
    {
        
        DroneVector d;
        // Longitude, latitude and the utc argument are packed into x, y and z and narrowed to
        // float; PlayData later sends this vector out unchanged.
        d.pos = new Vector3((float)lng, (float)lat , (float)utc);
        
        d.time = Time.time;
        d.dateTime = System.DateTime.Now.ToString();
        
        data.dronePositions.Add(d);
    }

    public void OnRot(float x, float y, float z, int elo)
    {
        DroneVector d;
        d.pos  = new Vector3(x, y,z);
        d.time = Time.time;
        d.dateTime = System.DateTime.Now.ToString();

        data.droneRotations.Add(d);
    }

    public void UpdateMapPositionfr(double lng, double lat, double utc, int elo)
    {
        DroneVector d;
        d.pos = new Vector3((float)lng, (float)lat , (float)utc);
        d.time = Time.time;
        d.dateTime = System.DateTime.Now.ToString();
        data.dronePositionsfr.Add(d);
    }
    public void OnRotfr(float x, float y, float z, int elo)
    {
        DroneVector d;
        d.pos  = new Vector3(x, y,z);
        d.time = Time.time;
        d.dateTime = System.DateTime.Now.ToString();
        data.droneRotationsfr.Add(d);
    }
}
