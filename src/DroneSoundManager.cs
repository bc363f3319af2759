/*
 * Drives four DroneEngineSound motors and plays movement voice clips from remote drone control
 * input. PlayLog takes an SFS object of axis values and PlayLifeLog a text command string. Both
 * pick the strongest axis, play the matching clip and set one of three shared values: right, pitch
 * or gas. Update turns those values into motor AccelInput every frame and zeroes them once a
 * second, so a held command must keep arriving to keep sounding. The startup coroutine runs all
 * motors at full input for three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;

public class DroneSoundManager : MonoBehaviour
{
    public static DroneSoundManager instace;
    public DroneEngineSound frontLeft;
    public DroneEngineSound frontRight;
    public DroneEngineSound backLeft;
    public DroneEngineSound backRight;
    public float distance = 1f;
    public float minVolume = 0.5f;

    /// <summary>
    /// right, pitch and gas hold the last command; Update resets all three to 0 about once per
    /// second.
    /// </summary>
    float right = 0, pitch = 0, gas = 0;
    bool isSoundRunning = false;
    string liveCmd = "";
    /// <summary>
    /// finishTime counts seconds since the last reset or since PlayLifeLog's startup command.
    /// </summary>
    float finishTime = 0;
    int lastSoundId = -1;
    int lastDirection;
    /// <summary>
    /// curAxis and lastDirection suppress repeats in PlayLog; -1 means no active axis, so the next
    /// strong input always plays.
    /// </summary>
    int curAxis = -1;

    void Awake()
    {
        instace = this;
    }

    private void OnEnable()
    {
        DroneMovementInit();
    }

    void DroneMovementInit()
    {
        // Pre-production users get all four motors on the X axis only, with front and back at the
        // same spot; others get a square 2 × distance wide.
        if (GameManager.IsPreProductionUser())
        {
            frontLeft.transform.position = new Vector3(-distance, 0, 0);
            frontRight.transform.position = new Vector3(distance, 0, 0);
            backLeft.transform.position = new Vector3(-distance, 0, 0);
            backRight.transform.position = new Vector3(distance, 0, 0);
        }
        else
        {
            frontLeft.transform.position = new Vector3(-distance, 0, distance);
            frontRight.transform.position = new Vector3(distance, 0, distance);
            backLeft.transform.position = new Vector3(-distance, 0, -distance);
            backRight.transform.position = new Vector3(distance, 0, -distance);
        }
    }

    void Update()
    {
        // Copies the inspector minVolume into the static that all motors read; the gas < 0 branch
        // below can lower it to 0.25.
        DroneEngineSound.minVolume = minVolume;
        finishTime += Time.deltaTime;
        // Once a second all three command values drop to zero, so motor inputs fall back unless a
        // new command arrives.
        if (finishTime > 1)
        {
            finishTime = 0;
            
            gas = 0;
            pitch = 0;
            right = 0;

        }
        // The three checks run in order and later ones overwrite earlier ones, so with right and
        // gas both set, gas wins. right drives the front pair opposite to the back pair, and pitch
        // drives the left pair opposite to the right pair.
        if (right != 0)
        {
            frontLeft.AccelInput = right;
            frontRight.AccelInput = right;
            backLeft.AccelInput = -right;
            backRight.AccelInput = -right;
            
        }
        if (pitch != 0)
        {
            frontLeft.AccelInput = -pitch;
            backLeft.AccelInput = -pitch;
            frontRight.AccelInput = pitch;
            backRight.AccelInput = pitch;
            

        }
        if (gas > 0)
        {
            frontLeft.AccelInput = gas;
            backLeft.AccelInput = gas;
            frontRight.AccelInput = gas;
            backRight.AccelInput = gas;
            
        }
        else if (GameManager.IsDevelopmentUser() && gas < 0)
        {
            DroneEngineSound.minVolume = 0.25f;
            

        }
        // While the startup coroutine runs, this zeroing is skipped so its full input stays on.
        if (!isSoundRunning && gas == 0 && pitch == 0 && right == 0)
        {
            frontLeft.AccelInput = 0;
            backLeft.AccelInput = 0;
            frontRight.AccelInput = 0;
            backRight.AccelInput = 0;
        }
    }

    IEnumerator StartUpSound()
    {
        isSoundRunning = true;
        frontLeft.AccelInput = 1;
        backLeft.AccelInput = 1;
        frontRight.AccelInput = 1;
        backRight.AccelInput = 1;
        yield return new WaitForSeconds(3);
        frontLeft.AccelInput = 0;
        backLeft.AccelInput = 0;
        frontRight.AccelInput = 0;
        backRight.AccelInput = 0;
        isSoundRunning = false;
    }

    /// <summary>
    /// isChanging is true only when the id differs from the previous call: ids 6 then 6 pass false,
    /// and 6 then 7 pass true.
    /// </summary>
    void PlaySound(AudioClip sound, int id)
    {
        var isChanging = (id != lastSoundId);
        lastSoundId = id;
        SoundManager.instance.PlayEffect(sound, isChanging);
    }

    public void PlayLog(ISFSObject data)
    {
        var right_r = data.GetInt("yaw");
        var pitch_r = data.GetInt("roll");
        var nick_r = data.GetInt("pitch");
        // gaz is negated, so a positive gas_r is the case that plays the up clip below.
        var gas_r = -data.GetInt("gaz");
        CrewRole type = (CrewRole)data.GetInt("ut");
        Debug.Log( "  " + type);
        // Picks the axis with the largest absolute value; ties keep the earlier axis because each
        // check uses strict greater-than. Example: yaw 20, roll −40, pitch 0, gaz 0 selects axis 1
        // with direction −1.
        int max = 0;
        int axis = 0;
        int direct = 0;
        

        if (Mathf.Abs(right_r) > max)
        {
            max = Mathf.Abs(right_r);
            direct = (int)Mathf.Sign(right_r);
            axis = 0;
        }
        if (Mathf.Abs(pitch_r) > max)
        {
            max = Mathf.Abs(pitch_r);
            axis = 1;
            direct = (int)Mathf.Sign(pitch_r);
        }
        if (Mathf.Abs(nick_r) > max)
        {
            max = Mathf.Abs(nick_r);
            axis = 2;
            direct = (int)Mathf.Sign(nick_r);
        }
        if (Mathf.Abs(gas_r) > max)
        {
            max = Mathf.Abs(gas_r);
            axis = 3;
            direct = (int)Mathf.Sign(gas_r);
        }
        // Magnitudes of 10 or less count as idle and clear curAxis, so the next input above 10
        // plays even in the same direction.
        if (max <= 10)
        {
            curAxis = -1;
            
            return;
        }

        // Same axis and direction as the last handled input returns without replaying the clip.
        if ((curAxis == axis && direct == lastDirection))
            return;

        curAxis = axis;
        lastDirection = direct;

        // Axis 2 (the pitch field) sets pitch, axis 3 sets gas, axis 1 (roll) sets right, and axis
        // 0 (yaw) also sets pitch. A downward gas sets gas to 0 rather than a negative value.
        if (axis == 2)
        {

            if (nick_r < 0)
            {
                PlaySound(InputCotrol.instance.move_leftClip, 6);
                pitch = -1;
            }
            else
            {
                PlaySound(InputCotrol.instance.move_righClip, 7);
                pitch = 1;
            }
        }
        else if (axis == 3)
        {
            if (gas_r > 0)
            {
                PlaySound(InputCotrol.instance.move_upClip, 4);
                gas = 1;
            }
            else
            {
                PlaySound(InputCotrol.instance.move_downClip, 5);
                gas = 0;
            }
        }
        else if (axis == 1)
        {
            if (pitch_r < 0)
            {
                right = -1;
                // When the config's messages.inputvertical is "tilt", or the sender is a camera
                // observer, the tilt clips replace the forward and backward clips.
                if ((ConfigLoader.configData["messages"]["inputvertical"].str == "tilt" || type == CrewRole.CAMERA_OBSERVER))
                {
                    PlaySound(VoiceCommandsManager.instance.tiltUpClip, 2);
                }
                else
                {
                    PlaySound(InputCotrol.instance.motion_forwardClip, 2);
                }
            }
            else
            {
                if ((ConfigLoader.configData["messages"]["inputvertical"].str == "tilt" || type == CrewRole.CAMERA_OBSERVER))
                {
                    PlaySound(VoiceCommandsManager.instance.tiltDownClip, 3);
                }
                else
                {
                    PlaySound(InputCotrol.instance.motion_backwardClip, 3);
                }
                right = 1;

            }
        }
        else if (axis == 0)
        {
            if (right_r < 0)
            {
                PlaySound(InputCotrol.instance.rotate_leftClip, 0);
                pitch = -1;

            }
            else
            {
                PlaySound(InputCotrol.instance.rotate_rightClip, 1);
                pitch = 1;
            }
        }
    }

    public void PlayFlyUpSound()
    {
        SoundManager.instance.PlayEffect(InputCotrol.instance.takeoffClip, true);
    }

    /// <summary>
    /// The command t1 starts the startup coroutine unless one is already running; every other
    /// string is parsed as name and value pairs.
    /// </summary>
    public void PlayLifeLog(string log)
    {
        if (!isSoundRunning && log == "t1")
        {
            StartCoroutine(StartUpSound());
            liveCmd = log;
            finishTime = 0;
            // Users who are not pre-production also hear the takeoff clip.
            if (!GameManager.IsPreProductionUser())
                SoundManager.instance.PlayEffect(InputCotrol.instance.takeoffClip, true);
        }
        else
        {
            // Splitting on both ';' and ':' turns a string like es1:0;ea1:5;em1:0;er1:0 into eight
            // tokens that alternate name and value; a string with fewer than eight tokens is
            // ignored.
            var cmds = log.Split(new char[] { ';', ':' });
            if (cmds.Length < 8)
                return;
            int currentC = 0, currentC_value = 0;
            // Finds the pair with the largest value; unparsable values count as 0 and ties keep
            // the first. currentC is the token index of that pair's name, so 0, 2, 4 and 6 select
            // the four slots below.
            for (int i = 0; i < cmds.Length - 1; i += 2)
            {
                int v = 0;
                int.TryParse(cmds[i + 1], out v);
                if (v > currentC_value)
                {
                    currentC_value = v;
                    currentC = i;
                }
            }
            // When no value is above zero, all three commands stop at once.
            if (currentC_value == 0)
            {
                pitch = 0;
                gas = 0;
                right = 0;
                return;
            }
            // The name token sets the sign: es1, ea1, em1 and er1 take one direction and any other
            // name the opposite. Values here are the raw parsed numbers, not ±1 as in PlayLog; for
            // example, ea1:5 sets gas 5, a motor speed of 50, and an RPM clamped to 6000.
            if (currentC == 0)
            {
                if (cmds[currentC] == "es1")
                {
                       
                    SoundManager.instance.PlayEffect(InputCotrol.instance.move_leftClip, false);
                    pitch = - currentC_value;
                }
                else
                {
                    SoundManager.instance.PlayEffect(InputCotrol.instance.move_righClip, false);
                        
                    pitch = currentC_value;
                }
            }
            else if (currentC == 2)
            {
                if (cmds[currentC] == "ea1")
                {
                    SoundManager.instance.PlayEffect(InputCotrol.instance.move_upClip, false);
                    gas = currentC_value;
                }
                else
                {
                    SoundManager.instance.PlayEffect(InputCotrol.instance.move_downClip, false);
                    gas = 0;
                }
            }
            else if (currentC == 4)
            {
                if (cmds[currentC] == "em1")
                {
                    right = -currentC_value;
                    SoundManager.instance.PlayEffect(InputCotrol.instance.motion_forwardClip, false);
                        
                }
                else
                {
                    SoundManager.instance.PlayEffect(InputCotrol.instance.motion_backwardClip, false);

                    right = currentC_value;
                }
            }
            else if (currentC == 6)
            {
                if (cmds[currentC] == "er1")
                {
                    SoundManager.instance.PlayEffect(InputCotrol.instance.rotate_leftClip, false);
                    pitch = -currentC_value;
                }
                else
                {
                    SoundManager.instance.PlayEffect(InputCotrol.instance.rotate_rightClip, false);
                    pitch = currentC_value;
                }
            }

        }
    }
}
