/*
 * Plays an audio cue for gimbal-movement messages received as SFS objects; other code reaches it
 * through the static instance.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class VoiceCommandsManager : MonoBehaviour
{
    public static VoiceCommandsManager instance;

    public AudioClip tiltUpClip;
    public AudioClip tiltDownClip;
    public AudioClip rotateLeftClip;
    public AudioClip rotateRightClip;

    private void Awake()
    {
        instance = this;
    }

    public void OnPilotGimbalAngleChanged(ISFSObject gimbalValues)
	{
        int tilt = gimbalValues.GetInt("tilt");
        int pan = gimbalValues.GetInt("pan");
        // Only one clip plays per message because tilt is checked before pan: tilt 5 with pan -3
        // plays only the tilt-up clip, and zero for both plays nothing.
        if (tilt > 0)
        {
            SoundManager.instance.PlayEffect(tiltUpClip, false);
            return;
        }
        if (tilt < 0)
        {
            SoundManager.instance.PlayEffect(tiltDownClip, false);
            return;
        }
        if (pan > 0)
        {
            SoundManager.instance.PlayEffect(rotateRightClip, false);
            return;
        }
        if (pan < 0)
        {
            SoundManager.instance.PlayEffect(rotateLeftClip, false);
            return;
        }
    }

    public void OnRacingGimbalAngleChanged(ISFSObject gimbalValues)
	{
        // The racing variant ignores tilt and reacts to pan alone: positive plays rotate right,
        // negative plays rotate left.
        int pan = gimbalValues.GetInt("pan");
        if (pan > 0)
        {
            SoundManager.instance.PlayEffect(rotateRightClip, false);
            return;
        }
        if (pan < 0)
        {
            SoundManager.instance.PlayEffect(rotateLeftClip, false);
            return;
        }
    }
}
