/*
 * Base for one hand's SenseGlove link: it tracks whether the glove is present, reads its sensor
 * angles and splay/flex values, and plays haptics received from the network. onReceivedHaptics and
 * onReceivedHapticsBuzz store finger forces, glow values and a duration. UpdateGlove, called every
 * frame by the per-hand subclasses, sends force feedback and sets the finger materials' _Alpha
 * while those timers run, then zeroes them when they expire. Init must run first, since it sets
 * the handedness later used to fetch the glove.
 */
using Sfs2X.Entities.Data;
using SG;
using SGCore;
using SGCore.SG;
using SGCore.Haptics;
using UnityEngine;

public class SenseGloveHandLink : MonoBehaviour {
    public SG.SG_TrackedHand sghand;
    public SenseGlove senseGlove;
    public bool isConnected;
    public float[][] encoderReadings;
    public float[] flexion;

    /// <summary>
    /// Five entries, one per finger, indexed the same way as fingerMaterials.
    /// </summary>
    public float[] fingerGlowValue = new float[5];
    public int[] fingerForces = new int[5];
    private SG_FFBCmd ffbCmd = SG_FFBCmd.Off;

    public Material[] fingerMaterials;

    public float glowTimer;
    public float fingerForceTimer;

    bool isRightHanded;
    public void Init(bool rightHanded) {
        isRightHanded = rightHanded;
        if (sghand != null) {
            sghand.FindHandInfo();
            sghand.usesHaptics = false;
            if (sghand.glove_is_present()) {
                senseGlove = getSenseglove(rightHanded);
                sghand.usesHaptics = true;
            }
        }
    }

    public void UpdateGlove() {
        if (sghand != null) {
            isConnected = sghand.glove_is_present();
            sghand.usesHaptics = isConnected;
            if (isConnected) {

                // The force command is sent every frame while the timer runs. On the frame it
                // expires the forces are zeroed first, so the last command sent releases all
                // fingers, and nothing more is sent until new haptics arrive.
                if (fingerForceTimer > 0.0f) {
                    fingerForceTimer -= Time.deltaTime;
                    if (fingerForceTimer <= 0.0f) {

                        for (int i = 0; i < fingerForces.Length; i++) {
                            fingerForces[i] = 0;
                        }
                    }

                    ffbCmd = new SG_FFBCmd(fingerForces);
                    sghand.set_ffb_cmd(ffbCmd);
                }

                // fingerMaterials must hold at least five materials; on expiry all five alphas are
                // set to zero.
                if (glowTimer > 0.0f) {

                    glowTimer -= Time.deltaTime;
                    if (glowTimer <= 0.0f) {
                        for (int i = 0; i < 5; i++) {
                            fingerGlowValue[i] = 0;

                            fingerMaterials[i].SetFloat("_Alpha", fingerGlowValue[i]);
                        }
                    }

                    else {
                        for (int i = 0; i < 5; i++) {

                            fingerMaterials[i].SetFloat("_Alpha", fingerGlowValue[i]);
                        }
                    }
                }

                // A glove not found at Init is looked up again each frame until it is found, and
                // sensor reads start on the frame after.
                if (senseGlove != null) {

                    SG_SensorData sensordata;
                    if (senseGlove.GetSensorData(out sensordata)) {
                        this.encoderReadings = sensordata.SensorAngles;
                    }

                    sghand.get_splay_flex(out flexion);
                }
                else {
                    senseGlove = getSenseglove(isRightHanded);
                }
            }
        }
    }

    /// <summary>
    /// footprint is a duration in seconds, counted down by Time.deltaTime, and it restarts both the
    /// force and glow timers. ffbs may hold at most five values, the length of the force array.
    /// </summary>
    public void onReceivedHaptics(ISFSArray ffbs, float footprint) {


        for (int i = 0; i < ffbs.Size(); i++) {
            fingerForces[i] = ffbs.GetInt(i);
            fingerGlowValue[i] = fingerForces[i] / 100;
        }

        // This loop sets each glow value to the finger's raw force, replacing what the first loop
        // wrote.
        for (int i = 0; i < fingerForces.Length; i++) {
            fingerGlowValue[i] = fingerForces[i];
        }

        fingerForceTimer = footprint;
        glowTimer = footprint;
    }

    /// <summary>
    /// buzz values are divided by 100 to give the glow value.
    /// </summary>
    public void onReceivedHapticsBuzz(ISFSArray buzzs, float footprint) {
        int[] buzz_intensity = new int[buzzs.Size()];
        for (int i = 0; i < buzzs.Size(); i++) {
            buzz_intensity[i] = buzzs.GetInt(i);
            fingerGlowValue[i] = buzz_intensity[i] / 100f;
        }

        glowTimer = footprint;

        // The buzz runs on the glove for footprint seconds; the glow timer is set even when no
        // glove is present.
        SG_TimedBuzzCmd cmd = new SG_TimedBuzzCmd(new SG_BuzzCmd(buzz_intensity), footprint, 0.0f);

        if (sghand != null && sghand.glove_is_present()) {
            sghand.set_timedbuzz_cmd(cmd);
        }
    }

    SenseGlove getSenseglove(bool isRightHand) {
        SenseGlove glove;
        if (SenseGlove.GetSenseGlove(isRightHand, out glove)) {
            return glove;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Sends all-zero force and buzz arrays with isLeftHand false under the "sghaptics" command.
    /// </summary>
    public void SendSenseGloveRequest() {

        ISFSObject data = new SFSObject();
        data.PutBool("isLeftHand", false);

        int[] buzzArray = new int[5];
        data.PutIntArray("ffb", buzzArray);

        int[] buzz_intensity = new int[5];
        data.PutIntArray("buzz", buzz_intensity);


        SmartfoxManager.instance.sendCommand("sghaptics", data);
    }

    /// <summary>
    /// Flattens the 5 by 4 encoder angles finger by finger, so finger 2, joint 1 lands at index
    /// 2*4+1 = 9. encoderReadings must already be filled by UpdateGlove, and the method returns
    /// null while no glove is known.
    /// </summary>
    public float[] GetSenseGloveEncoderData() {
        if (senseGlove != null) {
            float[] fingerData = new float[20];


            int counter = 0;
            for (int i = 0; i < 5; i++) {
                for (int j = 0; j < 4; j++) {
                    fingerData[counter] = encoderReadings[i][j];
                    counter++;
                }
            }

            return fingerData;
        }

        return null;
    }
}
