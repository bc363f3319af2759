/*
 * Test scene for tuning controller vibration patterns. While a side is touched, Update samples a
 * sine wave at a fixed step and queues each sample in that side's SFS array. Every 0.1 s while
 * touched, both arrays are sent together as one "haptics" command and replaced with empty ones.
 * Buttons adjust each side's step length, cycle length and scale and refresh their labels; touch
 * events set the flags that Update reads. The two coroutines drive the same queues and fields in
 * other ways.
 */
using Sfs2X.Entities.Data;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HapticsTest : MonoBehaviour
{
    public TMP_Text amplitudeText;
    public TMP_Text durationText;
    public TMP_Text totalDurationText;
    public TMP_Text scaleText;
    public TMP_Text durationTextRight;
    public TMP_Text totalDurationTextRight;
    public TMP_Text scaleTextRight;
    public TMP_Text debugText;
    float amplitude = 0.5f;
    /// <summary>
    /// Left step length in milliseconds: the time between samples, which is also sent with each
    /// sample under "dt".
    /// </summary>
    int duration = 100;
    /// <summary>
    /// Peak of the left wave; samples run from 0 to scale before the 0–255 conversion.
    /// </summary>
    private float scale = 1;
    /// <summary>
    /// Length of one full left sine cycle in milliseconds.
    /// </summary>
    int totalDuration = 1000;
    int durationRight = 100;
    private float scaleRight = 1;
    int totalDurationRight = 1000;
    /// <summary>
    /// Set and cleared by the touch handlers; while a flag is true, Update produces samples for
    /// that side.
    /// </summary>
    private bool touchFlagLeft = false;
    private bool touchFlagRight = false;
    /// <summary>
    /// Read only by the coroutines, to choose which queue or controller receives each sample.
    /// </summary>
    bool leftEnable = true;
    bool  rightEnable = true;
    /// <summary>
    /// Samples queued since the last send; the array is replaced after each send, so an array
    /// already placed in a sent object is not added to afterwards.
    /// </summary>
    ISFSArray leftData = new SFSArray();
    ISFSArray rightData = new SFSArray();
    /// <summary>
    /// Time of the last batch send, shared by Update and ITouchLeft for the 0.1 s throttle.
    /// </summary>
    public float lastSendTime;
    float lastTimeSinceSend;
    /// <summary>
    /// Index of the next left sample within the current cycle.
    /// </summary>
    int left;
    float lastTimeSinceSendRight;
    int right;


    // Start is called before the first frame update
    void Start()
    {
        durationText.text = duration.ToString();
        amplitudeText.text = amplitude.ToString();
        totalDurationText.text = totalDuration.ToString();
        scaleText.text = scale.ToString();
        durationTextRight.text = durationRight.ToString();
        totalDurationTextRight.text = totalDurationRight.ToString();
        scaleTextRight.text = scaleRight.ToString();
        SimpleDiskUtils.MediaUtils.Init();
    }


    // Update is called once per frame
    void Update()
    {
        // Milliseconds are converted to seconds; the defaults of 1000 and 100 give a 1 s cycle
        // with 0.1 s steps, which is 10 steps.
        float totalTimeLeft = totalDuration / 1000f;
        float durationSpeedLeft = duration / 1000f;
        if (touchFlagLeft)
        {
            // One sample is taken per elapsed step. Frames rarely land exactly on a step, so the
            // real spacing is at least one step.
            if (Time.time - lastTimeSinceSend >= durationSpeedLeft)
            {
                lastTimeSinceSend = Time.time;
                // With 10 steps, indices 0 through 10 are produced before the wrap, so index 10
                // (angle 2π) and the index 0 after it both give the midpoint. If duration is 0 the
                // ratio is infinite, so left never wraps and every sample is the midpoint.
                if (left > totalTimeLeft / durationSpeedLeft)
                {
                    left = 0;
                }
                // This is a sine shifted up by half its height. For example, with scale 1, step
                // 0.1 s, cycle 1 s and left 2, sin(0.4π) ≈ 0.951 gives f ≈ 0.976, which becomes
                // 248 below.
                float fLeft = 0.5f * scale * Mathf.Sin(durationSpeedLeft * left * 2 * Mathf.PI / totalTimeLeft) + 0.5f * scale;
                left++;
                int pLeft = (int)(fLeft * 255);
                if(pLeft > 255)
                {
                    pLeft = 255;
                }

                // The result is kept within 1–255. A scale above 1 can push the value past 255,
                // and the wave's trough would otherwise give 0.
                if(pLeft < 1)
                {
                    pLeft = 1;
                }
                // Each sample carries the clamped value under "a" and the step in milliseconds
                // under "dt".
                var objLeft = new SFSObject();
                objLeft.PutInt("a", pLeft);
                objLeft.PutInt("dt", duration);
                leftData.AddSFSObject(objLeft);
            }


        }

        float totalTimeRight = totalDurationRight / 1000f;
        float durationSpeedRight = durationRight / 1000f;
        if (touchFlagRight)
        {
            if (Time.time - lastTimeSinceSendRight >= durationSpeedRight)
            {
                lastTimeSinceSendRight = Time.time;
                if (right > totalTimeRight / durationSpeedRight)
                {
                    right = 0;
                    // On each right-side wrap, the debug log is emptied once it passes 300
                    // characters, which keeps it bounded.
                    if(debugText.text.Length > 300)
                    {
                        debugText.text = "";
                    }
                }
                float fRight = 0.5f * scaleRight * Mathf.Sin(durationSpeedRight * right * 2 * Mathf.PI / totalTimeRight) + 0.5f * scaleRight;
                right++;
                debugText.text += "\n" + right.ToString() + " A " + fRight.ToString();
                int pRight = (int)(fRight * 255);
                if (pRight > 255)
                {
                    pRight = 255;
                }

                if (pRight < 1)
                {
                    pRight = 1;
                }
                var objRight = new SFSObject();
                objRight.PutInt("a", pRight);
                objRight.PutInt("dt", durationRight);
                // The right sample also repeats the clamped value under "s".
                objRight.PutInt("s", pRight);
                rightData.AddSFSObject(objRight);
            }


        }
        // Sends go out no more than once every 0.1 s and only while a side is touched. Samples
        // queued just before release wait for the next touch's send.
        if (Time.time - lastSendTime >= 0.1f)
        {
            if (touchFlagLeft || touchFlagRight)
            {
                lastSendTime = Time.time;
                ISFSObject dataObj = new SFSObject();
                dataObj.PutSFSArray("left", leftData);
                dataObj.PutSFSArray("right", rightData);
                // When no SmartfoxManager instance exists the send is skipped, but the queues are
                // still replaced below, so those samples are dropped.
                SmartfoxManager.instance?.sendCommand("haptics", dataObj);
                leftData = new SFSArray();
                rightData = new SFSArray();
            }
        }
    }

    public void TouchLeftPartButton()
    {

    }
    

    public void OnTouchLeft()
    {
        touchFlagLeft = true;
    }


    public void OnNotTouchLeft()
    {
        touchFlagLeft = false;

    }


    public void OnTouchRight()
    {
        touchFlagRight = true;
    }


    public void OnNotTouchRight()
    {
        touchFlagRight = false;

    }

    /// <summary>
    /// Produces one left-settings sample per step and queues it on each side allowed by rightEnable
    /// and leftEnable, using the same throttled send. It waits duration between samples, and its
    /// local left hides the field.
    /// </summary>
    IEnumerator ITouchLeft()
    {
        int left = 0;
        float totalTime = totalDuration / 1000f;
        float durationSpeed = duration / 1000f;
        debugText.text = "";
        while (touchFlagLeft)
        {
            if (left > (totalTime / durationSpeed))
            {
                left = 0;
                if (debugText.text.Length > 300)
                {
                    debugText.text = "";
                }
            }
            float f = 0.5f * scale * Mathf.Sin(durationSpeed * left * 2 * Mathf.PI / totalTime) + 0.5f * scale;
            left++;
            debugText.text += "\n" + left.ToString() + " A " + f.ToString();

            int p = (int)(f * 255);
            if(p > 255)
            {
                p = 255;
            }
            if (p < 1)
            {
                p = 1;
            }

            if (rightEnable)
            {
                var obj = new SFSObject();
                obj.PutInt("a", p);
                obj.PutInt("dt", duration);
                rightData.AddSFSObject(obj);
            }
            if (leftEnable)
            {
                var obj = new SFSObject();
                obj.PutInt("a", p);
                obj.PutInt("dt", duration);
                leftData.AddSFSObject(obj);
            }

            if (Time.time - lastSendTime >= 0.1f)
            {
                lastSendTime = Time.time;
                ISFSObject dataObj = new SFSObject();
                dataObj.PutSFSArray("left", leftData);
                dataObj.PutSFSArray("right", rightData);
                SmartfoxManager.instance?.sendCommand("haptics", dataObj);
                leftData = new SFSArray();
                rightData = new SFSArray();
            }
            yield return new WaitForSeconds(durationSpeed);
            // The settings are reread after each wait, so button changes apply while the loop
            // runs.
            durationSpeed = duration / 1000f;
            totalTime = totalDuration / 1000f;
        }
    }

    /// <summary>
    /// Vibrates the controllers directly through XRManager instead of queuing. It runs while
    /// touchFlagLeft is true and uses the left duration, totalDuration and scale.
    /// </summary>
    IEnumerator ITouchRight()
    {
        int right = 0;
        float totalTime = totalDuration / 1000f;
        float durationSpeed = duration / 1000f;
        debugText.text = "";
        while (touchFlagLeft)
        {
            // totalTime shrinks by one step each pass and resets to the full cycle once it goes
            // negative, so the sine's divisor changes every pass; for example, 1.0 s with 0.1 s
            // steps gives 0.9, 0.8 and so on.
            totalTime -= durationSpeed;
            if (totalTime < 0)
            {
                totalTime = totalDuration / 1000f;
            }
            float f = 0.5f * scale * Mathf.Sin(durationSpeed * right * 2 * Mathf.PI / totalTime) + 0.5f * scale;
            right++;
            if (rightEnable)
            {
                XRManager.Instance.VibrateRight(f, durationSpeed);
            }
            if (leftEnable)
            {
                XRManager.Instance.VibrateLeft(f, durationSpeed);
            }
            debugText.text += "\n" + right.ToString() + " A " + f.ToString();
            yield return new WaitForSeconds(durationSpeed);
        }
    }

    /// <summary>
    /// Amplitude changes by 0.05 per click with no bounds, and only its label reads it.
    /// </summary>
    public void OnClickAddAmplitude()
    {
        amplitude += 0.05f;
        amplitudeText.text = amplitude.ToString();
    }
    public void OnClickMinusAmplitude()
    {
        amplitude -= 0.05f;
        amplitudeText.text = amplitude.ToString();
    }

    /// <summary>
    /// Toggle callbacks; the chosen values are read by the coroutines.
    /// </summary>
    public void OnClickLeft(bool a)
    {
        leftEnable = a;
    }
    public void OnClickRight(bool a)
    {
        rightEnable = a;
    }

    /// <summary>
    /// Each click changes the step by 10 ms with no bounds; zero or below makes Update take a
    /// sample every frame.
    /// </summary>
    public void OnClickAddDuration()
    {
        duration += 10;
        durationText.text = duration.ToString();
    }
    public void OnClickMinusDuration()
    {
        duration -= 10;
        durationText.text = duration.ToString();
    }

    public void OnClickAddTotalDuration()
    {
        totalDuration += 100;
        totalDurationText.text = totalDuration.ToString();
    }
    /// <summary>
    /// There is no lower bound, and Update divides by this value when computing the sine angle.
    /// </summary>
    public void OnClickMinusTotalDuration()
    {
        totalDuration -= 100;
        totalDurationText.text = totalDuration.ToString();
    }

    /// <summary>
    /// A scale above 1 makes the wave's upper part clamp at 255.
    /// </summary>
    public void OnClickAddScale()
    {
        scale += 0.1f;
        scaleText.text = scale.ToString();
    }
    public void OnClickMinusScale()
    {
        scale -= 0.1f;
        scaleText.text = scale.ToString();
    }

    public void OnClickRightAddDuration()
    {
        durationRight += 10;
        durationTextRight.text = durationRight.ToString();
    }
    public void OnClickRightMinusDuration()
    {
        durationRight -= 10;
        durationTextRight.text = durationRight.ToString();
    }

    public void OnClickRightAddTotalDuration()
    {
        totalDurationRight += 100;
        totalDurationTextRight.text = totalDurationRight.ToString();
    }
    public void OnClickRightMinusTotalDuration()
    {
        totalDurationRight -= 100;
        totalDurationTextRight.text = totalDurationRight.ToString();
    }

    public void OnClickRightAddScale()
    {
        scaleRight += 0.1f;
        scaleTextRight.text = scaleRight.ToString();
    }
    public void OnClickRightMinusScale()
    {
        scaleRight -= 0.1f;
        scaleTextRight.text = scaleRight.ToString();
    }

    /// <summary>
    /// Sends a fixed byte buffer to the right device's haptic channel 0, bypassing the sample
    /// queues.
    /// </summary>
    public void OnLeftTest()
    {
        byte[] b = new byte[] { 100, 100, 100, 100, 100, 100, 100, 100 };
        XRManager.Instance.rightDevice.SendHapticBuffer(0, b);
    }
}
