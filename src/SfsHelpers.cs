/*
 * Static helpers that build EventTrigger entries, convert spherical coordinates to Cartesian, and
 * read numbers from Sfs2X arrays and objects. Each numeric reader first tries to read a double
 * and, if that throws, reads an int instead, so either stored type comes back as a float.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class SfsHelpers
{
    public static EventTrigger.Entry CreateTriggerEntry(EventTriggerType type, UnityAction action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
        // The event data is discarded because the wrapped action takes no arguments.
        entry.callback.AddListener((data) => { action(); });
        return entry;
    }

    /// <summary>
    /// Angles are in radians, with elevation measured up from the XZ plane. Example: radius 2,
    /// polar 0 and elevation 0 give (2,0,0), while elevation pi/2 gives (0,2,0).
    /// </summary>
    public static Vector3 SphericalToCartesian(float radius, float polar, float elevation)
    {
        Vector3 result = Vector3.zero;
        float a = radius * Mathf.Cos(elevation);
        result.x = a * Mathf.Cos(polar);
        result.y = radius * Mathf.Sin(elevation);
        result.z = a * Mathf.Sin(polar);
        return result;
    }

    public static Vector3 CreateVectorFloat(float x, float y, float z)
    {
        return new Vector3(x, y, z);
    }

    public static float GetFloat(ISFSArray array, int index)
    {
        // A null entry is only logged, and the read below still runs.
        if (array.IsNull(index))
        {
            Debug.Log("index null");
        }
        float value = 0;
        try
        {
            value = (float)array.GetDouble(index);
        }
        catch (Exception)
        {
            // If the int read also throws, the exception reaches the caller.
            value = array.GetInt(index);
        }
        return value;
    }

    public static float[] GetFloatArray(ISFSArray array)
    {
        float[] values = new float[array.Count];
        for (int i = 0; i < array.Count; i++)
        {
            values[i] = GetFloat(array, i);
        }
        return values;
    }

    public static double[] GetDoubleArray(ISFSArray array)
    {
        double[] values = new double[array.Count];
        for (int i = 0; i < array.Count; i++)
        {
            // Each value is read through GetFloat and then widened, so it carries only float
            // precision.
            values[i] = GetFloat(array, i);
        }
        return values;
    }

    public static float? GetNullableFloat(ISFSArray array, int index)
    {
        // A null entry becomes null rather than 0, so the results stay aligned with the indices.
        if (array.IsNull(index))
        {
            return null;
        }
        float value = 0;
        try
        {
            value = (float)array.GetDouble(index);
        }
        catch (Exception)
        {
            value = array.GetInt(index);
        }
        return value;
    }

    public static float?[] GetNullableFloatArray(ISFSArray array)
    {
        float?[] values = new float?[array.Count];
        for (int i = 0; i < array.Count; i++)
        {
            values[i] = GetNullableFloat(array, i);
        }
        return values;
    }

    /// <summary>
    /// Uses the same double-then-int fallback as GetFloat, but looks the value up by key and has no
    /// null check.
    /// </summary>
    public static float GetObjectFloat(ISFSObject obj, string key)
    {
        float value = 0;
        try
        {
            value = (float)obj.GetDouble(key);
        }
        catch (Exception)
        {
            value = obj.GetInt(key);
        }
        return value;
    }
}
