/*
 * Exposes the scene's AR references through a static instance set in Awake. It rebuilds the 3D
 * mission marker list each time the mission updates and creates 3D drone markers on request.
 */
using UnityEngine;

public class ARSystem : MonoBehaviour
{
    public static ARSystem instance;

    [SerializeField]
    private GameObject ARObjects3DListPrefab;
    [SerializeField]
    private GameObject droneMaker3Dprefab;
    [SerializeField]
    private Transform markersParentTrans;

    private ARObjects3DList mainOjbs;

    public Transform droneCameraTranform;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        ControlRoomManager.missionUpdatedEvent += OnParseVideoDataComplete;
    }
    void OnDestroy()
    {
        ControlRoomManager.missionUpdatedEvent -= OnParseVideoDataComplete;;
    }

    private void OnParseVideoDataComplete()
    {
        // The previous list is destroyed even when no drone is selected, so clearing the selection
        // also removes the markers.
        if(mainOjbs != null) Destroy(mainOjbs.gameObject);


        // A value of -1 means no drone is selected. A selected drone without missionInfo gets no
        // list.
        if(ControlRoomManager.selectedDrone != -1){
            JSONObject fp = ControlRoomManager.instance.roomMarkers[ControlRoomManager.selectedDrone].missionInfo;
            if( fp != null){ 
                GameObject newMainObjs = Instantiate(ARObjects3DListPrefab,transform);
                mainOjbs = newMainObjs.GetComponent<ARObjects3DList>();
                mainOjbs.Set(fp);
            }
        }
    }

    public DroneMarker3D Create3DDroneMarker(){

        return Instantiate(droneMaker3Dprefab,markersParentTrans).GetComponent<DroneMarker3D>();



    }

}
