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

       

        originPosX = GameManager.CenterLongitude;
        originPosY = GameManager.CenterLatitude;
        missionStatus = MISSIONSTATUS.GROUND;

      
    }


    private void fit(AsyncOperationHandle<GameObject> opHandle)
    {
        environment = opHandle.Result;
        environmentObject = Instantiate(environment,transform);
        
        // Origin is read again here because the GameManager centre may have changed while the
        // environment was loading.
        this.originPosX = GameManager.CenterLongitude;
        this.originPosY = GameManager.CenterLatitude;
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

    /// <summary>
    /// Moves the simulated mission one status on, in MISSIONSTATUS order: on the ground it takes
    /// off, taking off becomes flying, flying starts the landing; a landing stays as it is.
    /// </summary>
    public void NextStep()
    {
        switch (missionStatus)
        {
            case MISSIONSTATUS.GROUND:
                StartButtonClicked();
                break;
            case MISSIONSTATUS.TAKINGOFF:
                missionStatus = MISSIONSTATUS.FLYING;
                break;
            case MISSIONSTATUS.FLYING:
                EndMission();
                break;
        }
    }

    public void EndMission()
    {
        missionStatus = MISSIONSTATUS.LANDING;

        // Direction points from the stored origin to the current GameManager centre; identical
        // origins give a zero vector, which Normalize leaves at zero.
        dir.x = (float)(GameManager.CenterLongitude - this.originPosX);
        dir.y = (float)(GameManager.CenterLatitude - this.originPosY);
        dir.Normalize();

        // Resets the landing timer so the landing phase counts from this call.
        time = 0;
    }
}
