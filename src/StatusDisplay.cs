/*
 * Turns a status message from robot telemetry into one text block showing the VR pause state plus
 * force and sensitivity for each arm. When a key is missing from the message, its section stays
 * empty but its heading is still written.
 */
using Sfs2X.Entities.Data;
using UnityEngine;


public class StatusDisplay : MonoBehaviour
{
    public TMPro.TMP_Text statusText;

    // Start is called before the first frame update
    void Start()
    {
        Network.RobotTelemetryHandler.StatusReceived += Network_OnSetCtrlStatus;
    }

    void OnDestroy()
    {
        Network.RobotTelemetryHandler.StatusReceived -= Network_OnSetCtrlStatus;
    }

    void Network_OnSetCtrlStatus(ISFSObject obj)
    {
        string vrPauseStatus = "";
        string leftArmStatus = "";
        string rightArmStatus = "";


        if (obj.ContainsKey("vr_pause"))
        {  
            // Only the exact string "True" shows Paused; any other value shows Running.
            vrPauseStatus = obj.GetUtfString("vr_pause") == "True" ? "Paused" : "Running";
        }

        if(obj.ContainsKey("left"))
        {
            ISFSObject so = obj.GetSFSObject("left");
            // Force and sensitivity are read as doubles from the arm's nested object and printed
            // with default formatting.
            leftArmStatus += string.Format("Force: {0}N\n Sensitivity: {1}", so.GetDouble("force"), so.GetDouble("sensitivity"));
        }

        if (obj.ContainsKey("right"))
        {
            ISFSObject so = obj.GetSFSObject("right");
            rightArmStatus += string.Format("Force: {0}N\nSensitivity: {1}"
                , so.GetDouble("force"), so.GetDouble("sensitivity"));
        }

        statusText.text = string.Format("VR Controls: {0}\nLeft Arm:\n{1}\nRight Arm:\n{2}",
            vrPauseStatus, leftArmStatus, rightArmStatus);

    }
}
