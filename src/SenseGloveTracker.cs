/*
 * Each frame reads the first SenseGlove the library returns, with no hand chosen, keeps its sensor
 * angles, and reads splay and flex from the SG_TrackedHand on the same object.
 */
using SGCore;
using SGCore.SG;
using UnityEngine;

public class SenseGloveTracker : MonoBehaviour
{
    public float[][] encoderReadings;

    public float[] flexion;

    void Update()
    {
        SG.SG_TrackedHand core = base.GetComponent<SG.SG_TrackedHand>();

        SenseGlove glove;
        if (SenseGlove.GetSenseGlove(out glove))
        {
            SG_SensorData sensordata;
            if (glove.GetSensorData(out sensordata))
            {
                this.encoderReadings = sensordata.SensorAngles;
            }
        }
        

        // Flex is read even when no glove was found, so the tracked hand component must be
        // present.
        core.get_splay_flex(out flexion);
    }
}
