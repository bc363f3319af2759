/*
 * Static hub of events that carry remote robot data to scene components; each Raise method just
 * invokes its matching event. Every event starts with an empty delegate, so raising it with no
 * subscribers does nothing instead of throwing. Where a string key is passed, subscribers use it
 * to pick their own data.
 */
using UnityEngine;

public class RemoteObjectEvents : MonoBehaviour
{
    /// <summary>
    /// SensorData treats a null entry as a missing reading and shows the default color for it.
    /// </summary>
    public static event System.Action<float?[]> SensorValuesChanged= delegate { };
    public static event System.Action<string, float[]> JointValuesChanged = delegate { };
    public static event System.Action<string, float[],float[], float[]> TripleVectorChanged = delegate { };
    public static event System.Action<string, float[]> ForceVectorChanged = delegate { };
    public static event System.Action<float[]> MapPositionChanged = delegate { };

    public static void RaiseSensorUpdate(float?[] values)
    {
        SensorValuesChanged(values);
    }
    public static void RaiseJointUpdate(string correspondingObjectKey, float[] vector)
    {
        JointValuesChanged(correspondingObjectKey, vector);
    }

    public static void RaiseTripleVectorUpdate(string correspondingObjectKey, float[] pos, float[] target, float[] up)
    {
        TripleVectorChanged(correspondingObjectKey, pos, target, up);
    }

    public static void RaiseForceUpdate(string correspondingObjectKey, float[] vector)
    {
        ForceVectorChanged(correspondingObjectKey, vector);
    }

    public static void RaiseMapUpdate(float[] values)
    {
        MapPositionChanged(values);
    }
}
