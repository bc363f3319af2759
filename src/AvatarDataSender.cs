/*
 * Streams the local player's pose to the multiplayer room at a fixed rate. Update throttles, then
 * SendAvatarData checks the connection and passes the origin, head and hand transforms to the
 * AvatarUpdate created in Awake. The static voiceAplitude is read on each send and also given to
 * GameStateManager as the mic amplitude.
 */
using UnityEngine;

public class AvatarDataSender : MonoBehaviour
{
    public static AvatarDataSender Instance;
    /// <summary>
    /// Seconds gathered since the last send; reset to zero each time a send is attempted.
    /// </summary>
    float lastUpdateTime;

    public Transform lineEndTransform;
    public GameObject localPlayerHead;
    public Transform eyeTransform;
    public GameObject rightControllerObject;
    public GameObject leftControllerObject;
    public Transform handLeft;
    public Transform handRight;


    public static float voiceAplitude;
    
    public AvatarUpdate p2pManager;

    [SerializeField]
    LineRenderer rightLine;
    [SerializeField]
    LineRenderer leftLine;

    public virtual void Awake()
    {
        Instance = this;
        p2pManager = new AvatarUpdate();
    }

    public virtual void Update() {
        // Crew members send nothing unless they are in the pilot cockpit.
        if(GameManager.isCrewMember && !HandRaiseController.isPilotCockpit) {
            return;
        }


        // At 60 fps each frame adds about 0.0167 s, so a send comes every third or fourth frame,
        // about 20 per second.
        lastUpdateTime += Time.deltaTime;
        if(lastUpdateTime < 0.05f) {
            return;
        }

        lastUpdateTime = 0;
        SendAvatarData();
    }

    void SendAvatarData() {
        if(SmartfoxManager.instance == null) {            
            return;
        }

        if(SmartfoxManager.instance.myRoom == null) {
            return;
        }

        HeadsetModel currentController = HeadsetModel.None;
        
        Vector3 headPosRelative = Vector3.zero;
        Vector3 headRotRelative = Vector3.zero;

        GameStateManager.instace.SetMicAmplitude(voiceAplitude);

        Vector3 pilotCalibrationOffset = Vector3.zero;
        
        Vector3 xrOriginPos = transform.position;
        
        p2pManager.SendUpdateAvatarPackets(
            SmartfoxManager.instance.myID,
            xrOriginPos,    
            localPlayerHead.transform.localPosition, 
            pilotCalibrationOffset,
            handRight,
            handLeft,
            headRotRelative,
            voiceAplitude,
            currentController,
            headPosRelative,
            !GameStateManager.instace.IsHandControllerOn());
    }

    public void SendNameChange()
    {
    }
}
