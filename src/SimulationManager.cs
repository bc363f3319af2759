using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.AddressableAssets;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

public class SimulationManager : MonoBehaviour
{

    enum MISSIONSTATUS
    {
        GROUND,
        TAKINGOFF,
        FLYING,
        LANDING
    }

    public Transform drone;
    public GameObject environment;
    public GameObject environmentObject;

    private double originPosX;
    private double originPosY;
    private float drone_altitude;
    private float drone_speed;

    private float drone_azimuth;
    private float drone_Climb;

    public Vector2 dir;
    private float time;
    private float time1;
    private float time2;
    private MISSIONSTATUS missionStatus;

    private float lat;
    private float lon;
    private float alt;

    // Start is called before the first frame update
    void Start()
    {

        // An empty or null resource key falls back to the bundled default environment below.
        if(SimulatorMenu.locationResource != null && SimulatorMenu.locationResource!="")
        {
            Debug.Log("Loaing remote location");
            var asynccall =  Addressables.LoadAssetAsync<GameObject>(SimulatorMenu.locationResource); 
            // The environment is instantiated only when loading completes, so it can appear after
            // Start has finished.
            asynccall.Completed += fit;
        }
        else
        {      
            var asynccall =  Addressables.LoadAssetAsync<GameObject>("Missile_park_environment.prefab"); 
            asynccall.Completed += fit;
        }

       

        originPosX = DroneData.instance.originPosX;
        originPosY = DroneData.instance.originPosY;
        missionStatus = MISSIONSTATUS.GROUND;

      
    }


    private void fit(AsyncOperationHandle<GameObject> opHandle)
    {
        environment = opHandle.Result;
        environmentObject = Instantiate(environment,transform);
        
        // Origin is read again here because DroneData may have changed while the environment was
        // loading.
        this.originPosX = DroneData.instance.originPosX;
        this.originPosY = DroneData.instance.originPosY;
    }


    public void HandleServerMessage(ISFSObject isfsobj)
    {
        
    }

    public void HandleServerResponse(ISFSObject isfsobj)
    {
       
    }


    public void StartButtonClicked() //takeoff
    {

        // Status changes locally before the message is sent and is not rolled back if sending
        // fails.
        missionStatus = MISSIONSTATUS.TAKINGOFF;

        ISFSObject isfsobj = new SFSObject();
        isfsobj.PutInt("s",1);
        isfsobj.PutInt("t",1);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("takeoffstatus", isfsobj));
    }

    public void EndMission()
    {
        missionStatus = MISSIONSTATUS.LANDING;

        // Direction points from the stored origin to the current DroneData origin; identical
        // origins give a zero vector, which Normalize leaves at zero.
        dir.x = (float)(DroneData.instance.originPosX - this.originPosX);
        dir.y = (float)(DroneData.instance.originPosY - this.originPosY);
        dir.Normalize();

        // Resets the landing timer so the landing phase counts from this call.
        time = 0;
    }
}
