/*
 * Holds a remote drone's latest target pose in scene and map coordinates, worked out from
 * longitude, latitude, altitude and heading relative to the current flight zone's centre. Each
 * SetData moves the previous target into the start fields and resets lerpTime and timeStamp, so a
 * reader can ease from start to target.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

[System.Serializable]
public class RemoteDroneData
{
    public string name;
    public int id = -1;

    public double Targetlon;
    public double Targetlat;

    public Vector3 TargetPos = Vector3.zero;
    public Vector3 StartPos = Vector3.zero;

    public Vector2 TargetMapPos = Vector2.zero;
    public Vector3 StartMapPos = Vector3.zero;

    public VirtualDroneControl virtualDrone;

    public float TargetAlt;
    public int pos = 1;

    public Quaternion TargetRot = Quaternion.identity;

    public int sequence;

    public bool isRaceCompleted = false;
    public float ditanceToNextRing;

    public float TargetRotAngle;

    public float lerpTime = 0;

    public float timeStamp;

    /// <summary>
    /// Start equals target after construction, so there is nothing to ease between until the first
    /// SetData.
    /// </summary>
    public RemoteDroneData(string nn, float lon, float lat, float alt, float rot)
    {
        name = nn;
        

        // Scales the altitude by 3.28084 (feet per metre); the result is the scene height.
        TargetAlt =  (alt * 3.28084f);

        if (FlightzoneManager.instance != null)
        {
            // Offsets are centre minus position, so a point east or north of the centre gives
            // negative values; e.g. centre longitude 10.0, lon 10.001 and xFactor 1000 give x =
            // -1. With no flight zone manager, the positions stay at zero.
            TargetPos.x = (float)((FlightzoneManager.instance.flightzoneData.centerLongitude - lon) * FlightzoneManager.instance.flightzoneData.xFactor);
            TargetPos.z = (float)((FlightzoneManager.instance.flightzoneData.centerLatitude - lat) * FlightzoneManager.instance.flightzoneData.yFactor);
            TargetPos.y = (float)TargetAlt;

            StartPos = TargetPos;

            TargetMapPos.x = (float)((FlightzoneManager.instance.flightzoneData.centerLongitude - lon) * FlightzoneManager.instance.flightzoneData.xMapFactor);
            TargetMapPos.y = (float)((FlightzoneManager.instance.flightzoneData.centerLatitude - lat) * FlightzoneManager.instance.flightzoneData.yMapFactor);

            StartMapPos = TargetMapPos;
        }

        timeStamp = Time.time;

        TargetRot = Quaternion.Euler(0, rot, 0);
    }

    /// <summary>
    /// Moves the old target into the start fields, stores the new reading and recomputes the
    /// targets, so easing always runs from the last reading to the newest.
    /// </summary>
    public void SetData(double lon, double lat, float alt, float rot, int _sequence)
    {

        // StartMapPos is a Vector3, so the 2D map target is copied with z = 0.
        StartPos = TargetPos;
        StartMapPos = TargetMapPos;

        Targetlon = lon;
        Targetlat = lat;

        TargetAlt = (alt * 3.28084f);
        TargetRotAngle = rot;


        // With no flight zone manager the targets keep their old values, so start equals target
        // and the drone holds position.
        if (FlightzoneManager.instance != null)
        {
            TargetPos.x = (float)((FlightzoneManager.instance.flightzoneData.centerLongitude - lon) * FlightzoneManager.instance.flightzoneData.xFactor);
            TargetPos.z = (float)((FlightzoneManager.instance.flightzoneData.centerLatitude - lat) * FlightzoneManager.instance.flightzoneData.yFactor);
            TargetPos.y = (float)TargetAlt;

            TargetMapPos.x = (float)((FlightzoneManager.instance.flightzoneData.centerLongitude - lon) * FlightzoneManager.instance.flightzoneData.xMapFactor);
            TargetMapPos.y = (float)((FlightzoneManager.instance.flightzoneData.centerLatitude - lat) * FlightzoneManager.instance.flightzoneData.yMapFactor);
        }

        TargetRot = Quaternion.Euler(0, rot, 0);
        lerpTime = 0;
        timeStamp = Time.time;
        sequence = _sequence;
    }
}
