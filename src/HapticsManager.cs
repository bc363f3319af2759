/*
 * Receives "haptics" network messages and plays them as left and right vibration pulses.
 * OnClientEvent queues each pulse with its arrival time in leftData or rightData. A pulse is
 * played only once it is at least GameManager.hapticManagerTimeOut seconds old, and it then lasts
 * its own duration before the next is taken. With a gamepad connected, Update drains both queues
 * into the gamepad motors; otherwise the two coroutines started in Awake drain them into XR
 * controller impulses. All playback is gated on the static isInsideCockpit flag, which is set
 * outside this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

public class HapticsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and never cleared, so it refers to the last instance that ran Awake.
    /// </summary>
    public static HapticsManager Instance;
    public static bool isInsideCockpit = false;

    /// <summary>
    /// Keeps both playback coroutines looping; OnDestroy clears it so their while loops end.
    /// </summary>
    bool be_loop = true;
    public Queue<HapticData> leftData = new Queue<HapticData>();
    public Queue<HapticData> rightData = new Queue<HapticData>();
    /// <summary>
    /// Seconds left of the current gamepad pulse on each side; DoHaptics counts them down every
    /// frame and takes the next pulse once a value drops below zero.
    /// </summary>
    float time_left = 0;
    float time_right = 0;
    /// <summary>
    /// Current gamepad motor speeds, 0..1; both are passed on every SetMotorSpeeds call, so
    /// changing one side keeps the other side's speed.
    /// </summary>
    float left_amplitude = 0;
    float right_amplitude = 0;
    /// <summary>
    /// Set by PlayRightHaptics on each pass while isInsideCockpit holds, and cleared after a wait
    /// once it no longer holds; OnClientEvent drops messages while it is false.
    /// </summary>
    bool isRightCoroutuineRunning = false;
    float haptic_timer;
    ISFSObject data;
    ISFSArray left_array;
    ISFSArray right_array;
    int default_amplitude = 0;
    int default_duration = 0;
    public float currentLeftAmplitude;
    public float currentRightAmplitude;
    bool be_haptic;
    float duration_left;
    float duration_right;
    float timeStamp;
    void Awake()
    {
        // The listener and both coroutines start once here; the coroutines run for the object's
        // whole life and idle while outside the cockpit or while a gamepad is connected.
        Instance = this;
        Network.MessageDispatcher.Instance.AddMessageListener("haptics", OnClientEvent);
        StartCoroutine(PlayLeftHaptics());
        StartCoroutine(PlayRightHaptics());
    }

    private void OnDestroy()
    {
        be_loop = false;
        Network.MessageDispatcher.Instance.RemoveMessageListener("haptics", OnClientEvent);
    }

    void Update()
    {
        // A connected gamepad plays the pulses here, frame by frame; the coroutines play them on
        // the controllers otherwise.
        if (Gamepad.current != null)
        {
            DoHaptics();
        }
    }
    void DoHaptics()
    {
        if (isInsideCockpit)
        {
            time_left -= Time.deltaTime;
            time_right -= Time.deltaTime;

            if (time_left < 0)
            {
                if (leftData.Count > 0)
                {
                    HapticData data = leftData.Peek();
                    // A pulse waits at the head of its queue until it is hapticManagerTimeOut
                    // seconds old; with a timeout of 0.1 s, a pulse queued at 2.00 s plays on the
                    // first frame at or after 2.10 s.
                    if (Time.time - data.timeStamp < GameManager.hapticManagerTimeOut)
                    {
                        // Returning here also skips the right side for this frame, so a waiting
                        // left pulse holds back the right queue as well.
                        return;
                    }
                    data = leftData.Dequeue();
                    
                    if (Gamepad.current != null)
                    {
                        // Amplitude arrives as 0..255 and is scaled to a motor speed of 0..1, so
                        // 128 gives about 0.5; left drives the low-frequency motor and right the
                        // high-frequency one.
                        left_amplitude = data.amplitude / 255f;
                        Gamepad.current.SetMotorSpeeds(left_amplitude, right_amplitude);
                    }
                    else
                    {
                        Vibrate(data.amplitude, data.duration);
                    }
                    // Duration arrives in milliseconds; 50 becomes 0.05 s before the next left
                    // pulse is taken.
                    time_left = data.duration * 0.001f;
                }
                else
                {
                    // With the queue empty, this side's motor is set to zero, and this repeats
                    // every frame until a pulse arrives.
                    left_amplitude = 0;
                    if (Gamepad.current != null)
                    {
                        Gamepad.current.SetMotorSpeeds(left_amplitude, right_amplitude);
                    }
                }
            }
            if (time_right < 0)
            {
                if (rightData.Count > 0)
                {
                    HapticData data = rightData.Peek();
                    if (Time.time - data.timeStamp < GameManager.hapticManagerTimeOut)
                    {
                        return;
                    }
                    data = rightData.Dequeue();
                    time_right = data.duration * 0.001f;
                    if (Gamepad.current != null)
                    {
                        right_amplitude = data.amplitude / 255f;
                        Gamepad.current.SetMotorSpeeds(left_amplitude, right_amplitude);
                    }
                    else
                    {
                        StopVibrate();
                        Vibrate(data.amplitude, data.duration, data.sharpness);
                    }
                }
                else
                {
                    right_amplitude = 0;
                    if (Gamepad.current != null)
                    {
                        Gamepad.current.SetMotorSpeeds(left_amplitude, right_amplitude);
                    }
                    else
                    {
                        CancelVibrate();
                    }
                }

            }
        }
    }

    void StopVibrate()
    {
    }

    void CancelVibrate()
    {
    }

    /// <summary>
    /// Polls every 0.01 s outside the cockpit, and every 0.05 s when nothing is queued or a gamepad
    /// is connected, because Update drains the queues in that case.
    /// </summary>
    IEnumerator PlayLeftHaptics()
    {
        while (be_loop)
        {
            if (HapticsManager.isInsideCockpit)
            {
                if (leftData.Count > 0 && Gamepad.current == null)
                {
                    HapticData data = leftData.Peek();
                    if (Time.time - data.timeStamp < GameManager.hapticManagerTimeOut)
                    {
                        // Polls again in 0.01 s until the head pulse is old enough; the pulse
                        // stays in the queue meanwhile.
                        yield return new WaitForSeconds(0.01f);
                        continue;
                    }
                    data = leftData.Dequeue();
                    Vibrate(data.amplitude, data.duration);

                    // Waits out the pulse's duration, so queued pulses play back to back instead
                    // of overlapping.
                    yield return new WaitForSeconds(data.duration * 0.001f);
                }
                else
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                yield return new WaitForSeconds(0.01f);
            }
        }
    }
    IEnumerator PlayRightHaptics()
    {
        while (be_loop)
        {
            if (HapticsManager.isInsideCockpit)
            {
                if (!isRightCoroutuineRunning)
                {
                    isRightCoroutuineRunning = true;
                }
                if (rightData.Count > 0 && Gamepad.current == null)
                {
                    HapticData data = rightData.Peek();
            
                    if (Time.time - data.timeStamp < GameManager.hapticManagerTimeOut)
                    {
                        yield return new WaitForSeconds(0.01f);
                        continue;
                    }
                    data = rightData.Dequeue(); 
                    
                    // The three-argument overload sends the impulse to the right-hand devices.
                    Vibrate(data.amplitude, data.duration, data.sharpness);
                    
                    yield return new WaitForSeconds(data.duration * 0.001f);
                }
                else
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                yield return new WaitForSeconds(0.01f);
                // The flag is cleared only after the wait, so it turns false up to 0.01 s after
                // isInsideCockpit does.
                isRightCoroutuineRunning = false;
            }
        }
    }


    /// <summary>
    /// Params["data"] holds arrays "left" and "right" whose entries carry "a" and "dt"; right
    /// entries may add "s", and sharpness is 128 otherwise. Every entry gets the same Time.time
    /// stamp, so a whole batch becomes playable at once and then plays in order.
    /// </summary>
    void OnClientEvent(BaseEvent b)
    {
        if (HapticsManager.isInsideCockpit)
        {
            // Messages that arrive before PlayRightHaptics has seen isInsideCockpit are dropped,
            // not queued.
            if (!isRightCoroutuineRunning)
                return;

            ISFSObject dataObject = (SFSObject)b.Params["data"];
            ISFSArray left_hapticArray = dataObject.GetSFSArray("left");
            // A missing or empty array leaves that side's queue unchanged.
            if (left_hapticArray != null && left_hapticArray.Count > 0)
            {
                for (int i = 0; i < left_hapticArray.Count; i++)
                {
                    ISFSObject currentObject = left_hapticArray.GetSFSObject(i);
                    int left_a = currentObject.GetInt("a");
                    int left_dt = currentObject.GetInt("dt");
                    leftData.Enqueue(new HapticData(left_a, left_dt, Time.time));
                }
            }

            ISFSArray right_hapticArray = dataObject.GetSFSArray("right");
            if (right_hapticArray != null && right_hapticArray.Count > 0)
            {
                for (int i = 0; i < right_hapticArray.Count; i++)
                {
                    ISFSObject currentObject = right_hapticArray.GetSFSObject(i);
                    int right_a = currentObject.GetInt("a");
                    int right_dt = currentObject.GetInt("dt");
                    
                    HapticData hapticData;
                    if (currentObject.ContainsKey("s"))
                    {
                        hapticData = new HapticData(right_a, right_dt, Time.time, currentObject.GetInt("s"));
                    }
                    else
                    {
                        hapticData = new HapticData(right_a, right_dt, Time.time);
                    }
                    
                    rightData.Enqueue(hapticData);
                }
            }

            return;
        }
        else
        {
            CancelVibrate();
        }
    }
    
    void Test()
    {
        ISFSObject dataObject = new SFSObject();
        dataObject.PutInt("sq", 1);
        dataObject.PutBool("o", false);
        ISFSArray leftArray = new SFSArray();
        leftArray.AddSFSObject(getHaptic(100, 50));
        leftArray.AddSFSObject(getHaptic(100, 90));
        ISFSArray rightArray = new SFSArray();
        rightArray.AddSFSObject(getHaptic(100, 50));
        rightArray.AddSFSObject(getHaptic(100, 90));
        dataObject.PutSFSArray("left", leftArray);
        dataObject.PutSFSArray("right", rightArray);
        string value = dataObject.ToJson();
        Debug.Log("haptic " + value);
    }
    ISFSObject getHaptic(int a, int dt)
    {
        ISFSObject hapticsData = new SFSObject();
        hapticsData.PutInt("a", a);
        hapticsData.PutInt("dt", dt);
        return hapticsData;
    }

    /// <summary>
    /// One queued pulse: amplitude 0..255, duration in milliseconds, the Time.time it was queued,
    /// and a sharpness of 128 unless the message supplied one.
    /// </summary>
    public struct HapticData
    {
        public int amplitude;
        public int duration;
        public float timeStamp;
        public int sharpness;

        public HapticData(int amplitude, int duration, float time, int sharpness = 128)
        {
            this.amplitude = amplitude;
            this.duration = duration;
            this.sharpness = sharpness;
            this.timeStamp = time;
        }
    }
    
    /// <summary>
    /// Left pulse on the left XR controllers.
    /// </summary>
    public void Vibrate(int amplitude, int duration)
    {
        // A call with two ints picks this overload over the one below, because C# prefers a
        // candidate that needs no default argument, so left pulses land here.
        Impulse(InputDeviceCharacteristics.Left, amplitude, duration);
    }

    /// <summary>
    /// Right pulse on the right XR controllers; an impulse has no sharpness, so it is not used.
    /// </summary>
    public void Vibrate(int amplitude, int duration, int sharpness = 128)
    {
        Impulse(InputDeviceCharacteristics.Right, amplitude, duration);
    }

    /// <summary>
    /// One impulse on every XR controller of the given side: amplitude 0..255 as 0..1, duration in ms.
    /// </summary>
    void Impulse(InputDeviceCharacteristics side, int amplitude, int duration)
    {
        List<UnityEngine.XR.InputDevice> devices = new List<UnityEngine.XR.InputDevice>();
        // Devices are looked up on every pulse; the query returns devices that have all the given
        // flags, so every left- or right-hand device matches, and if none is found nothing is
        // sent.
        InputDevices.GetDevicesWithCharacteristics(side, devices);
        foreach (var device in devices)
        {
            // Channel 0; an amplitude of 200 and a duration of 90 give an impulse of about 0.78
            // for 0.09 s.
            device.SendHapticImpulse(0, amplitude / 255f, duration * 0.001f);
        }
    }
}
