/*
 * Serializable sample that pairs a time and a position with a date-time string.
 */
using UnityEngine;

[System.Serializable]
public struct DroneVector
{
    public float time;
    public Vector3 pos;
    public string dateTime;
}
