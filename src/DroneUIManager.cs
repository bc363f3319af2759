/*
 * Drives a flight display made of attitude indicators, altitude and speed ladders, a radar marker
 * whose range scales itself, and battery and wifi readouts. The Update… setters only store
 * targets. Each frame, Update moves every shown value 20% closer to its target. When
 * GameManager.isObserver is set, each result is also copied to a second set of transforms and
 * displays. Awake must set instance and store the pitch position before other code calls in.
 */
using UnityEngine;
using TMPro;

public class DroneUIManager : MonoBehaviour
{
    public static DroneUIManager instance;
    public Transform radarDroneTrans;
    public Transform radarDroneTrans2;

        public WifiDisplay wifiDisplay;

    public RadarDisplay radarDiplay;
    public RadarDisplay radarDiplay2;
    public float x;
    public float y;
    public float x1;
    public float y1;
    public Lader altitudeLader;
    public Lader speedLader;
    public Transform pitchTrans;
    public Transform yawTrans;
    public Transform rollTrans;
    public Lader altitudeLader2;
    public Lader speedLader2;
    public Transform pitchTrans2;
    public Transform yawTrans2;
    public Transform rollTrans2;
    /// <summary>
    /// The altitude ladder scale. It flips between 1 and 100.
    /// </summary>
    int altMode = 1;
    /// <summary>
    /// The radar range multiplier. Marker offsets are divided by it and the radar labels are
    /// multiplied by it.
    /// </summary>
    int distMode = 1;
    public float pitchTarget;
    public float yawTarget;
    public float rollTarget;
    float pitchValue;
    float yawValue;
    float rollValue;
    public Battery battery;
    [HideInInspector]
    public Transform gearControllerTrans;

    Vector3 pitchPos;
    void Awake()
    {
        instance = this;
        // Keeps the x and z of the pitch indicator. Update changes only y.
        pitchPos = pitchTrans.localPosition;
    }

    public void UpdateRollPitch(float pitch, float roll, float yaw)
    {
        // A pitch of 10 becomes a target offset of 0.6.
        pitchTarget = pitch * 0.06f;
        yawTarget = yaw;
        rollTarget = roll;
    }

    public void UpdateCurrentAltitude(float altitude)
    {
        altitudeLader.SetTarget(altitude);

        if (GameManager.isObserver)
        {
            altitudeLader2.SetTarget(altitude);
        }
    }

    public void SwitchAltMode()
    {
        if (altMode == 100)
        {
            altMode = 1;
        }
        else
        {
            altMode = 100;
        }
        altitudeLader.SetScale(altMode);
        if (GameManager.isObserver)
        {
            altitudeLader2.SetScale(altMode);
        }
    }

    public void UpdateCurrentSpeed(float speed)
    {
        speedLader.SetTarget(speed);
        if (GameManager.isObserver)
        {
            speedLader2.SetTarget(speed);
        }
    }

    private void Update()
    {
        // Moves 20% of the remaining gap each frame, so the speed depends on frame rate. Going
        // from 0 toward 10 gives 2, then 3.6, then 4.88.
        pitchValue = Mathf.Lerp(pitchValue, pitchTarget, 0.2f);
        pitchPos.y = -pitchValue;
        pitchTrans.localPosition = pitchPos;

        yawValue = Mathf.Lerp(yawValue, yawTarget, 0.2f);
        // Yaw turns this dial the opposite way to the radar marker below.
        yawTrans.localRotation = Quaternion.Euler(0, 0, -yawValue);

        rollValue = Mathf.Lerp(rollValue, rollTarget, 0.2f);
        rollTrans.localRotation = Quaternion.Euler(0, 0, rollValue);

        //radar
        radarDroneTrans.localRotation = Quaternion.Euler(0, 0, yawValue);
        // The radar marker eases toward the (x, y) computed in UpdateDronePosition.
        radarDroneTrans.localPosition = Vector3.Lerp(radarDroneTrans.localPosition, new Vector3(x, y, 0), 0.2f); ;


        if (GameManager.isObserver)
        {
            // Copies the already-eased results, so the second display matches the first exactly.
            pitchTrans2.localPosition = pitchTrans.localPosition;
            yawTrans2.localRotation = yawTrans.localRotation;
            rollTrans2.localRotation = rollTrans.localRotation;
            radarDroneTrans2.localPosition = radarDroneTrans.localPosition;
            radarDroneTrans2.localRotation = radarDroneTrans.localRotation;
        }

    }

    public void SwitchDistMode()
    {
        // Toggles between 1 and 10. Later position updates can still step the range by a factor of
        // 5, for example from 10 down to 2.
        if (distMode == 1)
        {
            distMode = 10;
        }
        else
        {
            distMode = 1;
        }
        radarDiplay.SetScale(distMode);
        if (GameManager.isObserver)
        {
            radarDiplay2.SetScale(distMode);
        }

    }

    public void UpdateDronePosition(float xpos, float ypos)
    {
        Vector2 newPos = new Vector2(xpos, ypos);
        // Grows the range when the distance exceeds distMode*20. With distMode 1, a distance of 25
        // gives distMode 5. It shrinks when the distance drops below distMode*4 (integer
        // division). With distMode 5, a distance of 15 gives distMode 1. Only one step happens per
        // call.
        if (newPos.magnitude > distMode * 20)
        {
            distMode = distMode * 5;
            radarDiplay.SetScale(distMode);
            if (GameManager.isObserver)
            {
                radarDiplay2.SetScale(distMode);
            }
        }
        else if (distMode > 1 && newPos.magnitude < (distMode * 20) / 5)
        {
            distMode = Mathf.Max(1, distMode / 5);
            radarDiplay.SetScale(distMode);
            if (GameManager.isObserver)
            {
                radarDiplay2.SetScale(distMode);
            }
        }

        // Turns a distance into marker units. With distMode 1, an x of 15 becomes 1.5. With
        // distMode 5, an x of 50 becomes 1.0.
        xpos = xpos * (0.1f / distMode);
        ypos = ypos * (0.1f / distMode);

        x = xpos;
        y = ypos;
    }

    public void UpdateBattery(int percent)
    {
        // The current room id is passed along with the level.
        battery.SetBatteryLevel(percent, GameManager.GS_room_Id);
    }

    public void UpdateWifiSignal(int strength)
    {
        wifiDisplay.UpdateSignal(strength, GameManager.GS_room_Id);
    }

}
