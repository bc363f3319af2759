using System;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

/// <summary>
/// Warns of obstacles with per-direction beeps and blinking lights. Volume and pitch rise as the
/// obstacle gets closer, and only for the direction the base is moving in.
/// </summary>
public class BeepAlerts : MonoBehaviour
{
    /// <summary>
    /// Direction codes matched against the "d" field of beep messages. They differ from the 0..3
    /// index order used for sources and sensor values.
    /// </summary>
    public const int LEFT = 1;
    public const int RIGHT = 2;
    public const int FRONT = 3;
    public const int BACK = 4;

    public AudioSource frontSource;
    public AudioSource backSource;
    public AudioSource leftSource;
    public AudioSource rightSource;

    public GameObject frontLight;
    public GameObject backLight;
    public GameObject leftLight;
    public GameObject rightLight;

    

    public float blinkIntervalFront = 0.5f;
    public float blinkIntervalBack = 0.5f;
    public float blinkIntervalLeft = 0.5f;
    public float blinkIntervalRight = 0.5f;

    public float blinkTimeFront = 1f;
    public float blinkTimeBack = 1f;
    public float blinkTimeLeft = 1f;
    public float blinkTimeRight = 1f;

    //for LIDAR based concenpt of audio alerts
    float t_ultra0Last = 0;
    float t_ultra1Last = 0;
    float t_ultra2Last = 0;
    float t_ultra3Last = 0;

    //for considering drone motion - audio alerts only for obstacles in the direction of the travel
    public Vector3 baseVel;
    [SerializeField] private float baseVelMovingThresh = 0.01f;


    [SerializeField] private float minProximityClip = 0.05f;
    [SerializeField] private float maxProximityClip = 0.3f;

    List<AudioSource> sources;

    /// <summary>
    /// Indexed like sources: 0 front, 1 right, 2 left, 3 back. Only the U-key test path reads it.
    /// </summary>
    public float[] sensorValues = { 1.0f,0f,0f,0f };

    // Start is called before the first frame update
    void Start()
    {
        // Must be removed in OnDestroy, otherwise the static event keeps calling into a destroyed
        // object.
        Network.RobotTelemetryHandler.OnUltrasonicSensorValues += RenderCloudPointsUltraSensors;
        // Order matters: index i here must match sensor index i and the direction checks below (0
        // front, 1 right, 2 left, 3 back).
        sources = new List<AudioSource>();
        sources.Add(frontSource);
        sources.Add(rightSource);
        sources.Add(leftSource);
        sources.Add(backSource);
    }

    void OnDestroy()
    {
        Network.RobotTelemetryHandler.OnUltrasonicSensorValues -= RenderCloudPointsUltraSensors;
    }

    // Update is called once per frame
    void Update()
    {
        // Manual trigger that recomputes alerts from the inspector fields baseVel and sensorValues
        // instead of network data.
        if(Input.GetKeyDown(KeyCode.U))
        {
            UpdateBeepBasedAlerts();
        }
        //blink effect
        if (frontSource.volume > 0.1f)
        {
            blinkTimeFront += Time.deltaTime;
            if(blinkTimeFront > blinkIntervalFront)
            {
                // Resetting to 0 rather than subtracting the interval lets a long frame stretch
                // the blink period.
                blinkTimeFront = 0;
                var on = !frontLight.activeSelf;
                frontLight.SetActive(on);
            }
        }
        else{
            frontLight.SetActive(false);
        }

        if (backSource.volume > 0.1f)
        {
            blinkTimeBack += Time.deltaTime;
            if(blinkTimeBack > blinkIntervalBack)
            {
                blinkTimeBack = 0;
                var on = !backLight.activeSelf;
                backLight.SetActive(on);
            }
        }
        else{
            backLight.SetActive(false);
        }

        if (leftSource.volume > 0.1f)
        {
            blinkTimeLeft += Time.deltaTime;
            if(blinkTimeLeft > blinkIntervalLeft)
            {
                blinkTimeLeft = 0;
                var on = !leftLight.activeSelf;
                leftLight.SetActive(on);
            }
        }
        else{
            leftLight.SetActive(false);
        }

        if (rightSource.volume > 0.1f)
        {
            blinkTimeRight += Time.deltaTime;
            if(blinkTimeRight > blinkIntervalRight)
            {
                blinkTimeRight = 0;
                var on = !rightLight.activeSelf;
                rightLight.SetActive(on);
            }
        }
        else{
            rightLight.SetActive(false);
        }
        

           
    }

    /// <summary>
    /// Same volume and pitch mapping as RenderCloudPointsUltraSensors, but fed from inspector
    /// fields. Note that left reads baseVel.z here, while the network path reads velocity component
    /// 1.
    /// </summary>
    void UpdateBeepBasedAlerts()
    {
        Debug.Log("update proximity");
        for (int i = 0; i < sources.Count; i++)
        {
            //////////////////////start movement check
            bool moving = false;
            if (i == 0)
            {
                //'0' is forward
                moving = baseVel.x > baseVelMovingThresh;
            }
            else if (i == 1)
            {
                //'1' is right
                moving = baseVel.y < -baseVelMovingThresh;
            }
            else if (i == 2)
            {
                //'2' is left
                moving = baseVel.z < -baseVelMovingThresh;
            }
            else
            {
                //'3' is back
                moving = baseVel.y > baseVelMovingThresh;
            }
            // Silencing when not moving keeps beeps limited to obstacles in the travel direction.
            if (!moving)
            {
                sources[i].volume = 0;
            }
            //////////////////////end movement check

            else
            {
                try
                {
                    float val = sensorValues[i];

                    //add a clip wrt the min and max values
                    float val_clip = Math.Max(minProximityClip, Math.Min(val, maxProximityClip));

                    //generate final volume value, with the clip
                    float finalVol = 1 - (val_clip - minProximityClip) / (maxProximityClip - minProximityClip);

                    // Volume peaks at 0.5 and pitch ranges from 1 to 2.
                    sources[i].volume = 0.5f*finalVol;
                    sources[i].pitch = finalVol+1;
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Handles a network sensor frame. It expects sensors.ultrasonic as an array in source index
    /// order, and robotState.Velocity.base as an array whose component 0 is forward (+) / backward
    /// (-) and component 1 is right (-) / left (+).
    /// </summary>
    void RenderCloudPointsUltraSensors(ISFSObject so)
    {
        Debug.Log("update proximity");

        ISFSArray data;

        //Sensor data
        data = so.GetSFSObject("sensors").GetSFSArray("ultrasonic");
        //SFSArray base velocity data
        ISFSArray baseVel= so.GetSFSObject("robotState").GetSFSObject("Velocity").GetSFSArray("base");

        for (int i = 0; i < sources.Count; i++)
        {
            //////////////////////start movement check

            bool moving = false;
            if (i == 0)
            {
                //'0' is forward; base velocity 0 is +ve in forward direction
                moving = SfsHelpers.GetFloat(baseVel, 0) > baseVelMovingThresh;
            }
            else if (i == 1)
            {
                //'1' is right
                moving = SfsHelpers.GetFloat(baseVel, 1) < -baseVelMovingThresh;
            }
            else if (i == 2)
            {
                //'2' is left
                moving = SfsHelpers.GetFloat(baseVel, 1) > baseVelMovingThresh;
            }
            else
            {
                //'3' is back
                moving = SfsHelpers.GetFloat(baseVel, 0) < -baseVelMovingThresh;
            }
            if (!moving)
            {
                sources[i].volume = 0;
            }
            //////////////////////end movement check

            else
            {
                try
                {
                    // Any failure reading a sensor value is swallowed, leaving that source's
                    // previous volume and pitch unchanged.
                    float val = SfsHelpers.GetFloat(data, i);

                    //add a clip wrt the min and max values
                    float val_clip = Math.Max(minProximityClip, Math.Min(val, maxProximityClip));

                    //generate final volume value, with the clip
                    float finalVol = 1 - (val_clip - minProximityClip) / (maxProximityClip - minProximityClip);

                    sources[i].volume = 0.5f * finalVol;
                    sources[i].pitch = finalVol + 1;
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Decodes a beep message: "d" is one of the LEFT/RIGHT/FRONT/BACK codes and "p" is the pitch.
    /// FRONT only records its time and never plays.
    /// </summary>
    void Network_BeepDataReceived(BaseEvent e)
    {
        ISFSObject data = (SFSObject)e.Params["data"];
        int msgType = data.GetInt("d");
        float pitch = SfsHelpers.GetObjectFloat(data, "p");

        // Each t_ultraNLast field records when that direction last received a beep.
        switch (msgType)
        {
            case FRONT:
                t_ultra0Last = Time.time;
                break;
            case BACK:
                t_ultra1Last = Time.time;
                backSource.pitch = pitch;

                // Play is skipped when the source is already playing, so a repeated message only
                // changes the pitch and does not restart the clip.
                if (!backSource.isPlaying)
                {
                    backSource.Play();
                }
                break;
            case LEFT:
                t_ultra2Last = Time.time;
                leftSource.pitch = pitch;

                if (!leftSource.isPlaying)
                {
                    leftSource.Play();
                }
                break;
            case RIGHT:
                t_ultra3Last = Time.time;
                rightSource.pitch = pitch;

                if (!rightSource.isPlaying)
                {
                    rightSource.Play();
                }
                break;
        }
    }

}
