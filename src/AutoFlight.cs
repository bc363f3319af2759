/*
 * Keeps the auto-flight scan UI in step with the shared "missionsteps" room variable and sends
 * this client's changes back. Selecting a mission fetches that mission's group and step list over
 * HTTP, rebuilds the group menu and runs Process. Room-variable updates, and a relogin, copy the
 * server's status ints into fields and run Process once a step list is loaded. Process drives the
 * fly toggle, the group and step dialogs, the START/STOP labels and OnStepUpdate. Clicks change
 * the local fields first, then send only the changed keys as a "mission_steps" public message;
 * "GroupList" messages open or close the group list on every client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Networking;

public class AutoFlight : MonoBehaviour
{
    [SerializeField] private ScanGroups scanGroups;
    [SerializeField] private ScanGroupDialog scanGroupDialog;
    [SerializeField] private ScanSteps steps;

    
    /// <summary>
    /// Raised by Process with the current group's "steps" array and the step position, or -1 while
    /// auto flight is off. The empty default handler means Invoke works even when nothing is
    /// subscribed.
    /// </summary>
    public static event Action<JSONObject, int> OnStepUpdate = (f, i) => { };
    
    //local state
    int autoFlightState = -1;

    // status
    int isOn = 0; // on or off request from client save/sfs server

    /// <summary>
    /// The status ints below are overwritten by each room-variable update from the key shown beside
    /// each read in MissionSteps.
    /// </summary>
    int currentGroup = -1; // current group id
    int currentGroupState = 0; // current group state

    int currentStepState = 0;
    int currentStepPosition = 0;

    int isScannerActive = 0;
    int isStepsActive = 0;
    int isGroupActive = 0;
    //

    int currentStepId = -1;

    /// <summary>
    /// Whole response of the last successful step fetch. It stays null until then, and Process
    /// indexes into it, so MissionSteps skips Process while it is null.
    /// </summary>
    private JSONObject scanSteps;

    // Start is called before the first frame update
    void Start()
    {
        // messages
        MissionSelection.MissionIndexChanged += MissionSelected;

        // room var

        Network.MessageDispatcher.Instance.AddMessageListener("GroupList", ResponseScanList);
        Network.MessageDispatcher.Instance.AddRoomVarListener("missionsteps", MissionSteps);

        SmartfoxManager.OnRelogin += OnSFS_Start;
        // Reads the room variable's current value at start-up; the OnRelogin subscription repeats
        // this after a relogin.
        OnSFS_Start();

        AutoFlightButtons.OnFlyButtonClicked += OnFlyClicked;
        AutoFlightButtons.OnGroupListButtonClicked += OnGroupListClicked;
    }

    private void OnSFS_Start()
    {
        var roomVariable = Network.MessageDispatcher.Instance.GetRoomVariable("missionsteps");
        MissionSteps(roomVariable);
    }

    private void OnDestroy()
    {
        MissionSelection.MissionIndexChanged -= MissionSelected;

        Network.MessageDispatcher.Instance.RemoveMessageListener("GroupList", ResponseScanList);
        Network.MessageDispatcher.Instance.RemoveRoomVarListener("missionsteps", MissionSteps);

        AutoFlightButtons.OnFlyButtonClicked -= OnFlyClicked;
        AutoFlightButtons.OnGroupListButtonClicked -= OnGroupListClicked;

        SmartfoxManager.OnRelogin -= OnSFS_Start;
    }   


    
    // ############################## SFS stuff ############################################

    private void ResponseScanList(Sfs2X.Core.BaseEvent evt)
    {
        // Another client opened or closed the group list, so this client shows or hides its own
        // list to match.
        var opened= ((ISFSObject)evt.Params["data"]).GetBool("open");
        scanGroups.gameObject.SetActive(opened);
    }

    private void MissionSteps(Sfs2X.Entities.Variables.RoomVariable variable)
    {
        ISFSObject sObj = variable.GetSFSObjectValue();
        isOn = sObj.GetInt("is");
        currentGroup = sObj.GetInt("gp");
        currentGroupState = sObj.GetInt("gs");
        currentStepState = sObj.GetInt("ss");
        currentStepPosition = sObj.GetInt("sp");
        isScannerActive = sObj.GetInt("mi");
        isStepsActive = sObj.GetInt("sd");
        isGroupActive = sObj.GetInt("gd");

        // "stepid" is optional, and a missing key resets the step id to -1 instead of keeping an
        // older one.
        if (sObj.ContainsKey("stepid"))
        {
            currentStepId= sObj.GetInt("stepid");
        }
        else
        {
            currentStepId = -1;
        }

        Debug.Log("missionsteps room " + sObj.ToJson());

        // Fields are stored even before steps load. GetSteps runs Process itself after loading, so
        // it then uses the latest stored values.
        if (scanSteps != null)
        {
            Process();
        }
    }

    private void Process()
    {
        // The toggle is published by AutoFlightButtons.Awake, so Process does nothing until that
        // has run.
        if (AutoFlightButtons.flyButtonToggle == null) return;

        // update flybutton state fly, fly disable, stop
        AutoFlightButtons.flyButtonToggle.IsOn = isOn == 1;


        // close UI if scanner is closed
        if (isOn == 0)
        {
            // close popup groups list
            scanGroupDialog.gameObject.SetActive(false);
            steps.gameObject.SetActive(false);
        }


        // enable group popup
        if (isGroupActive == 1)
        {
            EnableGroupPopup();
        }
        else
        {
            scanGroupDialog.gameObject.SetActive(false);
        }

        // enable steps popup
        if (isStepsActive == 1)
        {
            EnableStepsPopup();
        }
        else
        {
            steps.gameObject.SetActive(false);
        }

        // Starts or stops the menu labels only on a change. Example: autoFlightState -1, then gs=1
        // and gp=2 arrive; group 2 shows STOP and autoFlightState becomes 2. A repeat of gs=1,
        // gp=2 does nothing. gs=0 later resets to -1 and relabels every group START.
        if (currentGroupState != 0 && autoFlightState != currentGroup)
        {   
            // start only if on
            if (currentGroup != -1)
            {
                scanGroups.SetStartedByServer(currentGroup);
            }

            // set current state active group
            autoFlightState = currentGroup;
        }
        else if (currentGroupState == 0 && autoFlightState != -1)
        {
            // reset
            autoFlightState = -1;
            scanGroups.ResetStarted();
        }

        // update highlight depanding on loading or what ever state
        if (currentGroup != -1)
        {
            if (isOn == 1)
            {
                // currentGroup is used as an index into "info", matching the index that GetSteps
                // gave each menu button.
                OnStepUpdate.Invoke(scanSteps["info"][currentGroup]["steps"], currentStepPosition);
            }
            else
            {
                OnStepUpdate.Invoke(scanSteps["info"][currentGroup]["steps"], -1);
            }
        }
    }

    private void MissionSelected(int missionId, int mode)
    {
        // The event's arguments are not used; the mission id comes from
        // MissionSelection.missionData.
        var id = MissionSelection.missionData["missionId"].str;

        Debug.Log("mission selected " + id);
        StartCoroutine(GetSteps(id));
    }

    IEnumerator GetSteps(string id)
    {
        var deviceType = 0;

        if(GameStateManager.IsQuest)
        {
            deviceType = 1;
        }

        // Builds the query part from the mission id and device type; for id "42" on Quest it is
        // "42&device_type=1", which GetApiUrl combines with "AutoFlight".
        string url = id+ "&device_type="+ deviceType;

        string fullUrl = GameManager.GetApiUrl("AutoFlight", url);
        UnityWebRequest uww = UnityWebRequest.Get(fullUrl);

        yield return uww.SendWebRequest();

        // On a failed request nothing changes, but the request is still disposed below.
        if (uww.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("mission data" + uww.downloadHandler.text);

            JSONObject data = new JSONObject(uww.downloadHandler.text);
            // A response without success == 1 or without an "info" array keeps the old steps and
            // group list.
            bool success = data["success"].i == 1 && data["info"]?.type == JSONObject.Type.ARRAY;

            if (success)
            {
                scanSteps = data;
                // create menu items for groups
                scanGroups.Clear();

                // Each button gets the array index i as its id, not the group's "id" value, so
                // button ids, currentGroup and "info" indexes all line up.
                for (int i = 0; i < scanSteps["info"].Count; i++)
                {
                    JSONObject group = scanSteps["info"][i];
                    int guid = (int)group["id"].i;
                    string title = group["scan_step_name"].str;
                    string description = group["scan_step_description"].str;
                    int state = (int)group["scan_step_status"].i;

                    scanGroups.AddGroup(i, title, state, OnGroupClicked);
                }

                // set current step
                autoFlightState = -1;
                // update step states
                Process();
            }
        }

        uww.Dispose();
    }

    // ############################## AutoFlight state machine ###############################################

    private void OnGroupClicked(int buttonId)
    {
        // Clicking the started group stops it, and clicking any group while none is started starts
        // it. Any other click, such as another group while one runs, does nothing.
        Debug.Log(currentGroupState.ToString() + " group started click " + buttonId.ToString() + "   " + autoFlightState.ToString());
        // check if in the same group is started
        if (currentGroupState != 0 && autoFlightState == buttonId)
        {
            // force stop
            currentGroupState = 0;
            isOn = 0;
            autoFlightState = -1;

            scanGroups.SetStopped(buttonId);

            // set syn group state to server
            SetGroupStateSyn();
            Debug.Log(" group stop " + buttonId.ToString() + "   " + autoFlightState.ToString());
        }
        else if (currentGroupState == 0 && autoFlightState == -1)
        {
            scanGroups.SetStartedByServer(buttonId);

            // selected group id
            currentGroup = buttonId;

            autoFlightState = buttonId;

            // start backend only auto fly
            currentGroupState = 1;
            isOn = 1;

            // The list closes locally after a start, without sending "GroupList" open=false.
            scanGroups.gameObject.SetActive(false);

            // set syn group state to server
            SetGroupStateSyn();

            Debug.Log(" group started " + buttonId.ToString() + "   " + autoFlightState.ToString());
        }
    }

    private void SetGroupStateSyn()
    {
        ISFSObject sObj = new SFSObject();
        sObj.PutInt("gp", currentGroup);
        sObj.PutInt("gs", currentGroupState);
        SendMissionSteps(sObj);
    }

    private void EnableGroupPopup()
    {
        // disable list button group
        scanGroups.gameObject.SetActive(false);
        // The dialog is handed the whole "info" array so it can show the neighbouring groups'
        // names.
        scanGroupDialog.ShowDialog(currentGroup, scanSteps["info"], OnGroupConfirmClick, OnGroupCloseClick);
    }
    private void OnGroupCloseClick()
    {
        // In VR mode the dialog buttons do nothing, and no state is sent.
        if(GameManager.isVRMode) return;
        //close steps
        currentGroupState = 3;

        ISFSObject sObj = new SFSObject();
        sObj.PutInt("gs", currentGroupState);
        SendMissionSteps(sObj);

        Debug.Log("Group Dialog Closed ");
    }

    private void OnGroupConfirmClick()
    {
        if(GameManager.isVRMode) return;

        Debug.Log("Group Dialog Confirm ");

        //confirm steps
        currentGroupState = 2;

        // group dialog is Hidden
        isGroupActive = 0;

        // mission group status not activated and fly 
        ISFSObject sObj = new SFSObject();
        sObj.PutInt("gs", currentGroupState);
        SendMissionSteps(sObj);
    }

    private void EnableStepsPopup()
    {
        string description=scanSteps["info"][currentGroup]["scan_step_name"].str;
        // The dialog gets the step id, group name, position and steps array, plus callbacks that
        // report the chosen step id.
        steps.Load(currentStepId, description, currentStepPosition, scanSteps["info"][currentGroup]["steps"], OnStepConfirmClick, OnStepCloseClick);
    }

    private void OnStepCloseClick(int id)
    {
        if(GameManager.isVRMode) return;
        // close
        //close steps
        isStepsActive = 0;
        // A close sends ss=3 and a confirm sends ss=1, each with the step id the dialog passed
        // back.
        currentStepState = 3;

        ISFSObject sObj = new SFSObject();
        sObj.PutInt("ss", currentStepState);
        sObj.PutInt("stepid", id);
        SendMissionSteps(sObj);

        Debug.Log("Step Closed");
    }

    private void OnStepConfirmClick(int id)
    {
        if(GameManager.isVRMode) return;
        // submit
        //close steps
        isStepsActive = 0;
        currentStepState = 1;

        ISFSObject sObj = new SFSObject();
        sObj.PutInt("ss", currentStepState);
        sObj.PutInt("stepid", id);
        SendMissionSteps(sObj);
        Debug.Log("Step Confirm");
    }

    //in game
    private void OnFlyClicked()
    {
         if(GameManager.isVRMode) return;

        // toggle

        // start Auto fly
        if (isOn == 1)
        {
            // off
            isOn = 0;
        }
        else
        {
            isOn = 1;
        }

        // The toggle updates at once instead of waiting for the room variable to echo "is" back.
        AutoFlightButtons.flyButtonToggle.IsOn = isOn == 1;

        ISFSObject sObj = new SFSObject();
        sObj.PutInt("is", isOn);

        SendMissionSteps(sObj);

        return;
    }

    //in game  steps button
    private void OnGroupListClicked()
    {
        if(GameManager.isVRMode) return;
        // Opens the list here and broadcasts open=true, which ResponseScanList mirrors on other
        // clients.
        scanGroups.gameObject.SetActive(true);
        ISFSObject sObj = new SFSObject();
        sObj.PutBool("open",true);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("GroupList", sObj);
    }

    /// <summary>
    /// Sends only the keys the caller put in, so each message is a partial update of the room's
    /// state.
    /// </summary>
    public void SendMissionSteps(ISFSObject sObj)
    {
        // send to server
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("mission_steps", sObj);

        Debug.Log("mission_steps " + sObj.ToJson());
    }

}
