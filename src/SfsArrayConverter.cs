/*
 * Static helpers that turn numeric SmartFox arrays into Unity rotations and vectors. Each read
 * tries float, then double, then int, so a value sent as any of these types is accepted. The
 * converters then swap and negate axes to map the incoming frame into Unity's.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class SfsArrayConverter
{
    public static string[] AxisNames = { "left", "right" };
    
    public static string[] GetAxisNames()
    {
        return AxisNames;
    }
    public static Quaternion EulerFromRadians(float[] euler)
    {
        // Index 1 becomes x, negated index 2 becomes y and negated index 0 becomes z, all in
        // degrees; e.g. {0, 0.5, 0} gives about 28.6 degrees about x.
        return Quaternion.Euler(euler[1] * Mathf.Rad2Deg, -euler[2] * Mathf.Rad2Deg, -euler[0] * Mathf.Rad2Deg);
    }
    public static Quaternion RotationFromArray(ISFSArray a)
    {
        return EulerFromRadians(new float[] { ReadFloat(a, 0), ReadFloat(a, 1), ReadFloat(a, 2)});
    }

    public static Vector3 VectorFromRadians(float[] a)
    {

        // No unit conversion takes place: {1, 2, 3} becomes (-2, 3, 1).
        return new Vector3(-a[1], a[2], a[0]);
    }
    public static Vector3 VectorFromArray(ISFSArray a)
    {

        return VectorFromRadians(new float[] { ReadFloat(a, 0) ,ReadFloat(a, 1), ReadFloat(a,2)});
    }

    /// <summary>
    /// Each fallback runs only on InvalidCastException; any other exception from the array passes
    /// to the caller.
    /// </summary>
    public static float ReadFloat(ISFSArray a, int i)
    {
        float f = 0;
        try
        {
            f = (float)a.GetFloat(i);
        }
        catch (System.InvalidCastException k)
        {
            try
            {
                f = (float)a.GetDouble(i);
            }
            catch (System.InvalidCastException e)
            {
                f = a.GetInt(i);
            }
        }
        return f;
    }
    /// <summary>
    /// Same float, double, int order as ReadFloat, but the value is read by key.
    /// </summary>
    public static float ReadFloatFromObject(ISFSObject a, string key)
    {
        try
        {
            
            return (float)a.GetFloat(key);
        }
        catch (System.InvalidCastException k)
        {
            try
            {
                return (float)a.GetDouble(key);
            }
            catch (System.InvalidCastException e)
            {
                return a.GetInt(key);
            }
        }
    }
}
