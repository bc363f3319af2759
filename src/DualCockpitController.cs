/*
 * Switches between a 3D cockpit and a first-person cockpit when the cockpit mode button changes,
 * and picks the starting view from the loaded config. In VR mode it reports headset mounting and
 * removal as a room variable. The static mode string is shared with FirstPersonCockpitController:
 * this class writes "1" for the 3D view, and the first-person controller writes "2" or "3".
 */
using UnityEngine;

public class DualCockpitController : MonoBehaviour
{
    [SerializeField] private GameObject cockpit3D;
    [SerializeField] private GameObject cockpitFirstPerson;

    [SerializeField] private GameObject jsonMenu;

    private float speed;

    public static string mode;


    private void Start()
    {
        CockpitChangeButton.CockpitModeChange += OnCockpitChanged;

        //default mode when you enter vr2.0
        mode = "1";

        bool isOn = true;
        // Only a startmode of exactly "fpv" starts in first-person; a missing field or any other
        // value starts in the 3D cockpit.
        if (ConfigLoader.configData.HasField("startmode") && ConfigLoader.configData["startmode"].str == "fpv") {
            isOn = false;      
        }
        OnCockpitChanged(isOn);
        // Keeps the button's static state in step with the view that was just applied.
        CockpitChangeButton.isOn = isOn;

        if (!GameManager.userGameMode)
        {
            jsonMenu.transform.localPosition = new Vector3(-0.34f, 0, 0);
        }

        OVRTemp.OnHmdUnmounted += OnHeadsetRemoved;
        OVRTemp.OnHmdMounted += OnHeadSetAttached;
    }

  

  
    void OnDestroy()
    {
        CockpitChangeButton.CockpitModeChange -= OnCockpitChanged;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnCockpitChanged(bool state)
    {
        cockpit3D.SetActive(state);
        cockpitFirstPerson.SetActive(!state);

        // The avatar is shown with the 3D cockpit and hidden in first-person, unless the player is
        // the pilot-active type.
        if (!GameManager.isPilotActiveType)
        {
            AvatarBase.Instance.gameObject.SetActive(state);
        }

        if (state)
        {
            mode = "1";
            SmartfoxManager.instance.SendOrb();
        }
        else
        {         
            // In first-person, mode comes from the first-person controller's screen setting: "3"
            // when head-parallel, "2" otherwise.
            cockpitFirstPerson.GetComponent<FirstPersonCockpitController>().CorrectModeAndOrderstate();
        }
        // This can only be true after the first-person branch, because the 3D branch has just set
        // mode to "1".
        if (mode != "1")
        {

            XRManager.Instance.HideHand(JsonUI.Menu.menuEnabled);
        }

    }

    void OnHeadsetRemoved()
    {
        if (GameManager.isVRMode)
        {
            // The headSet room variable is sent as true when the headset is removed and false when
            // it is mounted.
            Sfs2X.Entities.Variables.RoomVariable rVar = new Sfs2X.Entities.Variables.SFSRoomVariable("headSet", true);
            Network.MessageDispatcher.Instance.SendRoomVariable(rVar);
        }
    }
    void OnHeadSetAttached()
    {
        if (GameManager.isVRMode)
        {
            Sfs2X.Entities.Variables.RoomVariable rVar = new Sfs2X.Entities.Variables.SFSRoomVariable("headSet", false);
            Network.MessageDispatcher.Instance.SendRoomVariable(rVar);
        }
    }
}
