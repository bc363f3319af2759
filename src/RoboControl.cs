/*
 * Applies robot configuration messages from ConfigReceived to both arm models and the left
 * gripper. Each arm array supplies six angles, and some of them are negated to match the model's
 * axes. The gripper array is optional, and only six of its entries are used.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;

public class RoboControl : MonoBehaviour
{
    public RobotHandControl leftArm;
    public RobotHandControl rightArm;
    public LeftGripperControl leftGripper;
    public int[] left= new int[6];
    public int[] right = new int[6];
    public float[] leftGripAngles = new float[6];

   
    // Start is called before the first frame update
    void Start()
    {
        Network.RobotTelemetryHandler.ConfigReceived += HandleVectorData;
    }

    

    void OnDestroy()
    {
        Network.RobotTelemetryHandler.ConfigReceived -= HandleVectorData;
    }

    void HandleVectorData(ISFSObject obj)
    {
        var la = obj.GetSFSArray("leftArm");
        var ra = obj.GetSFSArray("rightArm");
        // Indices 0, 2, 4 and 5 are negated; a raw 0.5 at index 0 becomes a shoulder angle of -0.5
        // radians.
        leftArm.SetArmAngles(
            -getFloat(la, 0),
            getFloat(la, 1),
            -getFloat(la, 2),
            getFloat(la, 3),
            -getFloat(la, 4),
            -getFloat(la, 5));
        rightArm.SetArmAngles(
            -getFloat(ra, 0), 
            getFloat(ra, 1), 
            -getFloat(ra, 2),
            getFloat(ra, 3), 
            -getFloat(ra, 4),
            -getFloat(ra, 5));


        var lg = obj.GetSFSArray("leftGripper");
        // Messages without a leftGripper array leave the gripper as it was.
        if (lg!=null)
        {
            // Entries 0, 1, 3, 5, 6 and 8 feed the six gripper joints, with entries 3 and 8
            // negated; the other entries are not read.
            float[] values = new float[6]{
                getFloat(lg,0),getFloat(lg,1),
                -getFloat(lg,3),
                getFloat(lg,5),getFloat(lg,6),
                -getFloat(lg,8)
            };
            leftGripper.SetGripperAngles(values);
        }
    }

    /// <summary>
    /// Reads entry i as a double, and falls back to an int when that read throws.
    /// </summary>
    float getFloat(ISFSArray a, int i)
    {
        float f = 0;
        try
        {
            f = (float)a.GetDouble(i);
        }catch(Exception e)
        {
            f = a.GetInt(i);
        }
        return f;
    }
}
