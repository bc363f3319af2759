/*
 * Singleton that spawns one object for each body tracker enabled in the session config and
 * packages their poses for the network. Start passes the config's xrtrackers entry to
 * ApplyTrackerStates. That method sets twelve flags, instantiates each enabled prefab under this
 * transform and registers its transform in trackedDevices by name. BuildTrackerData later walks
 * the same flags and adds one entry per enabled tracker, with its rotation and position. The same
 * name strings serve as config keys, dictionary keys and packet keys, so they must stay identical.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
public class ViveTrackerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static ViveTrackerManager Instance;

    public GameObject leftelbowPrefab;
    public GameObject rightelbowPrefab;

    public GameObject leftfootPrefab;
    public GameObject rightfootPrefab;

    public GameObject leftshoulderPrefab;
    public GameObject rightshoulderPrefab;

    public GameObject leftkneePrefab;
    public GameObject rightkneePrefab;

    public GameObject waistPrefab;
    public GameObject chestPrefab;

    public GameObject cameraPrefab;
    public GameObject keyboardPrefab;

    bool leftElbowConnected;
    bool rightElbowConnected;

    bool leftFootConnected;
    bool rightFootConnected;

    bool leftShoulderConnected;
    bool rightShoulderConnected;

    bool leftKneeConnected;
    bool rightKneeConnected;

    bool waistConnected;
    bool chestConnected;

    bool cameraConnected;
    bool keyboardConnected;


    /// <summary>
    /// Filled only by CreatePrefab and keyed by the same names used in the packet.
    /// </summary>
    Dictionary<string, Transform> trackedDevices = new Dictionary<string, Transform>();

    void Awake()
    {
        // Setting this in Awake makes Instance available to other scripts by the time their Start
        // runs.
        Instance = this;
    }

    void Start()
    {
        // The session's configuration lists which trackers are worn.
        if (ConfigLoader.configData.HasField("xrtrackers"))
        {
            // Without this entry every flag stays false and no trackers are created.
            ApplyTrackerStates(ConfigLoader.configData["xrtrackers"]);
        }
    }

    /// <summary>
    /// Returns an empty object if ApplyTrackerStates has not run or no tracker is enabled.
    /// </summary>
    public ISFSObject BuildTrackerData()
    {
        ISFSObject playerAvatar = new SFSObject();

        if (leftElbowConnected)
        {
            AddTrackerToPacket("leftelbow", playerAvatar);
        }
        if (rightElbowConnected)
        {
            AddTrackerToPacket("rightelbow", playerAvatar);
        }
        if (leftFootConnected)
        {
            AddTrackerToPacket("leftfoot", playerAvatar);
        }
        if (rightFootConnected)
        {
            AddTrackerToPacket("rightfoot", playerAvatar);
        }
        if (leftShoulderConnected)
        {
            AddTrackerToPacket("leftshoulder", playerAvatar);
        }
        if (rightShoulderConnected)
        {
            AddTrackerToPacket("rightshoulder", playerAvatar);
        }
        if (leftKneeConnected)
        {
            AddTrackerToPacket("leftknee", playerAvatar);
        }
        if (rightKneeConnected)
        {
            AddTrackerToPacket("rightknee", playerAvatar);
        }
        if (waistConnected)
        {
            AddTrackerToPacket("waist", playerAvatar);
        }
        if (chestConnected)
        {
            AddTrackerToPacket("chest", playerAvatar);
        }
        if (cameraConnected)
        {
            AddTrackerToPacket("camera", playerAvatar);
        }
        if (keyboardConnected)
        {
            AddTrackerToPacket("keyboard", playerAvatar);
        }

        return playerAvatar;
    }

    /// <summary>
    /// Relies on CreatePrefab having registered prefName; a missing name makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private void AddTrackerToPacket(string prefName, ISFSObject playerAvatar)
    {
        ISFSObject tracker = new SFSObject();


        // The position is in world space, while the rotation read below is local to the tracker's
        // parent.
        Vector3 trackerPos = trackedDevices[prefName].position;
        float angle = 0;
        Vector3 recRot = Vector3.zero;
        // Example: a local rotation of 90 degrees about Y gives axis (0, 1, 0) and angle 90, sent
        // as [0, 1, 0, 90].
        trackedDevices[prefName].localRotation.ToAngleAxis(out angle, out recRot);

        // Layout is axis x, y, z followed by the angle in degrees.
        tracker.PutFloatArray("rotation", new float[] { recRot.x, recRot.y, recRot.z, angle });
        tracker.PutFloatArray("position", new float[] { trackerPos.x, trackerPos.y, trackerPos.z });

        playerAvatar.PutSFSObject(prefName, tracker);
    }

    /// <summary>
    /// Each named entry is read as a boolean through .b. Calling this again while a tracker is
    /// still enabled instantiates another copy, and Dictionary.Add then throws for that name.
    /// </summary>
    public void ApplyTrackerStates(JSONObject trackers)
    {
        leftElbowConnected = trackers["leftelbow"].b;
        rightElbowConnected = trackers["rightelbow"].b;
        leftFootConnected = trackers["leftfoot"].b;
        rightFootConnected = trackers["rightfoot"].b;
        leftShoulderConnected = trackers["leftshoulder"].b;
        rightShoulderConnected = trackers["rightshoulder"].b;
        leftKneeConnected = trackers["leftknee"].b;
        rightKneeConnected = trackers["rightknee"].b;
        waistConnected = trackers["waist"].b;
        chestConnected = trackers["chest"].b;
        cameraConnected = trackers["camera"].b;
        keyboardConnected = trackers["keyboard"].b;


        if (leftElbowConnected)
        {
            CreatePrefab(leftelbowPrefab, "leftelbow");
        }
        if (rightElbowConnected)
        {
            CreatePrefab(rightelbowPrefab, "rightelbow");
        }
        if (leftFootConnected)
        {
            CreatePrefab(leftfootPrefab, "leftfoot");
        }
        if (rightFootConnected)
        {
            CreatePrefab(rightfootPrefab, "rightfoot");
        }
        if (leftShoulderConnected)
        {
            CreatePrefab(leftshoulderPrefab, "leftshoulder");
        }
        if (rightShoulderConnected)
        {
            CreatePrefab(rightshoulderPrefab, "rightshoulder");
        }
        if (leftKneeConnected)
        {
            CreatePrefab(leftkneePrefab, "leftknee");
        }
        if (rightKneeConnected)
        {
            CreatePrefab(rightkneePrefab, "rightknee");
        }
        if (waistConnected)
        {
            CreatePrefab(waistPrefab, "waist");
        }
        if (chestConnected)
        {
            CreatePrefab(chestPrefab, "chest");
        }
        if (cameraConnected)
        {
            CreatePrefab(cameraPrefab, "camera");
        }
        if (keyboardConnected)
        {
            CreatePrefab(keyboardPrefab, "keyboard");
        }
    }

    private void CreatePrefab(GameObject prefabType, string boneName)
    {
        // Passing false keeps the prefab's local position and rotation relative to this transform.
        GameObject tracker1 = Instantiate(prefabType, transform, false);
        trackedDevices.Add(boneName, tracker1.transform);

    }


}
