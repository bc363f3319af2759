/*
 * Reads both gloves directly each frame so hand poses can be sent. Update checks each tracked hand
 * for a present glove, turns haptics on or off to match, fetches the SenseGlove handle if it is
 * still missing, and stores that hand's sensor angles and splay/flex values.
 * processSenseGloveinput packs those stored readings into an SFS object, one eight-value array per
 * hand with a glove. It therefore relies on Update having run since the glove was found.
 */
using Sfs2X.Entities.Data;
using SG;
using SGCore;
using SGCore.SG;
using UnityEngine;
using UnityEngine.XR;

public class SenseGloveManager : MonoBehaviour {
    public XRManager xrManager;

    public SG.SG_TrackedHand leftHand;
    public SG.SG_TrackedHand rightHand;
    protected SG.SG_HapticGlove leftGlove;
    protected SG.SG_HapticGlove rightGlove;

    public SenseGlove leftSenseGlove;
    public SenseGlove rightSenseGlove;

    public float[][] encoderReadingsLeft;
    public float[] flexionLeft;

    public float[][] encoderReadingsRight;
    public float[] flexionRight;

    /// <summary>
    /// Only the right glove is fetched here; Update fetches a glove that is still missing once it is connected.
    /// </summary>
    private void Awake()
    {
        if (rightHand != null)
        {
            rightHand.FindHandInfo();
            rightHand.usesHaptics = false;
            if (rightHand.glove_is_present())
            {
                rightHand.usesHaptics = true;
                rightSenseGlove = getSenseglove(true);
            }
        }
    }
    private SenseGlove getSenseglove(bool isRightHand)
    {
        SenseGlove glove;
        // Returns the glove the library yields for the requested hand.
        if (SenseGlove.GetSenseGlove(isRightHand, out glove))
        {
            return glove;
        }

        return null;
    }
    /// <summary>
    /// The tracking source is checked first; if one is set but is not a haptic glove, the haptics
    /// source is not consulted and null is returned.
    /// </summary>
    public SG.SG_HapticGlove getGlove(SG.SG_TrackedHand hand)
    {
        if (hand != null)
        {
            if (hand.handTrackingSource != null)
            {
                SG.IHandPoseProvider source = hand.handTrackingSource.GetComponent<SG.IHandPoseProvider>();
                if (source is SG.SG_HapticGlove)
                {
                    return (SG.SG_HapticGlove)source;
                }
            }
            else if (hand.hapticsSource != null)
            {
                SG.IHandFeedbackDevice source = hand.hapticsSource.GetComponent<SG.IHandFeedbackDevice>();
                if (source is SG.SG_HapticGlove)
                {
                    return (SG.SG_HapticGlove)source;
                }
            }
        }
        return null;
    }

    void Update()
    {

        // Each side is handled on its own, so a missing or disconnected hand does not stop the
        // other from updating.
        if (leftHand != null)
        {
            bool isConnected = leftHand.glove_is_present();
            leftHand.usesHaptics = isConnected;
            if (isConnected)
            {
                SG_SensorData sensordata;
                if (leftSenseGlove == null)
                {
                    leftSenseGlove = getSenseglove(false);
                }
                // When a read fails, the sensor angles from the last successful read are kept.
                if (leftSenseGlove != null && leftSenseGlove.GetSensorData(out sensordata))
                {
                    this.encoderReadingsLeft = sensordata.SensorAngles;
                }

                leftHand.get_splay_flex(out flexionLeft);
            }
        }

        if (rightHand != null)
        {
            bool isConnected = rightHand.glove_is_present();
            rightHand.usesHaptics = isConnected;
            if (isConnected)
            {
                SG_SensorData sensordata;
                if (rightSenseGlove == null)
                {
                    rightSenseGlove = getSenseglove(true);
                }
                if (rightSenseGlove != null && rightSenseGlove.GetSensorData(out sensordata))
                {
                    this.encoderReadingsRight = sensordata.SensorAngles;
                }

                rightHand.get_splay_flex(out flexionRight);
            }
        }
    }

    /// <summary>
    /// Layout per hand: indices 0 to 3 hold flexion entries 1 to 4, skipping entry 0, and indices 4
    /// to 7 hold the first four angles of encoder row 0. A hand whose SenseGlove is null adds no
    /// key, so with neither glove the object is empty.
    /// </summary>
    public ISFSObject processSenseGloveinput()
    {
        ISFSObject data = new SFSObject();

        if (leftSenseGlove != null)
        {
            float[] fingerData = new float[8];
            // Assumes Update has already stored both readings for this hand; they stay null until
            // the first successful read.
            var splayFingers = encoderReadingsLeft[0];
            for (int i = 0; i < 4; i++)
            {
                fingerData[i + 4] = splayFingers[i];
            }
            var flexFingers = flexionLeft;
            for (int i = 0; i < 4; i++)
            {
                fingerData[i] = flexFingers[i + 1];
            }
            data.PutFloatArray("fingersLeft", fingerData);
        }

        if (rightSenseGlove != null)
        {
            float[] fingerData = new float[8];
            var splayFingers = encoderReadingsRight[0];
            for (int i = 0; i < 4; i++)
            {
                fingerData[i + 4] = splayFingers[i];
            }
            var flexFingers = flexionRight;
            for (int i = 0; i < 4; i++)
            {
                fingerData[i] = flexFingers[i + 1];
            }
            data.PutFloatArray("fingersRight", fingerData);
        }

        return data;
    }
}
