// Stand-in for the SenseGlove SDK (SGCore and its Unity plug-in SG): gloves, their sensor data, tracked hands
// and haptic commands. Own code written from the project's callers. Plain state: no glove is connected unless a
// run connects one with SenseGlove.Connect; commands sent to a glove are kept in its Commands list.
using System;
using System.Collections.Generic;
using System.Linq;
using SGCore.Haptics;
using SGCore.SG;
using UnityEngine;

namespace SGCore.SG
{
    /// <summary>One reading of a glove: SensorAngles[finger][sensor], five fingers of four angles.</summary>
    public class SG_SensorData
    {
        public float[][] SensorAngles { get; }

        public SG_SensorData(float[][] sensorAngles) { SensorAngles = sensorAngles; }
    }

    /// <summary>
    /// A connected glove. Runs connect and disconnect gloves with <see cref="Connect"/>/<see cref="Disconnect"/>,
    /// set what it senses in <see cref="SensorAngles"/> and <see cref="Flexion"/>, and read the haptic commands
    /// sent to it in <see cref="Commands"/>.
    /// </summary>
    public class SenseGlove
    {
        static readonly List<SenseGlove> connected = new List<SenseGlove>();

        public bool IsRight { get; }
        public bool IsConnected => connected.Contains(this);
        /// <summary>[finger][sensor] angles in radians, five fingers of four; what GetSensorData reports.</summary>
        public float[][] SensorAngles { get; set; } = Enumerable.Range(0, 5).Select(_ => new float[4]).ToArray();
        /// <summary>Flexion of the thumb to the pinky (0 straight, 1 bent); what a tracked hand's get_splay_flex reports.</summary>
        public float[] Flexion { get; set; } = new float[5];
        /// <summary>Every SG_FFBCmd and SG_TimedBuzzCmd sent to this glove, oldest first.</summary>
        public List<object> Commands { get; } = new List<object>();

        SenseGlove(bool isRight) { IsRight = isRight; }

        /// <summary>Connects a new glove for the given hand (for a run) and returns it.</summary>
        public static SenseGlove Connect(bool rightHand)
        {
            var glove = new SenseGlove(rightHand);
            connected.Add(glove);
            return glove;
        }

        public static void Disconnect(SenseGlove glove) => connected.Remove(glove);

        /// <summary>The first connected glove.</summary>
        public static bool GetSenseGlove(out SenseGlove glove)
        {
            glove = connected.FirstOrDefault();
            return glove != null;
        }

        /// <summary>The first connected glove of the given hand.</summary>
        public static bool GetSenseGlove(bool rightHand, out SenseGlove glove)
        {
            glove = connected.FirstOrDefault(g => g.IsRight == rightHand);
            return glove != null;
        }

        /// <summary>A copy of the current angles; false (and null) once the glove is disconnected.</summary>
        public bool GetSensorData(out SG_SensorData data)
        {
            data = IsConnected ? new SG_SensorData(SensorAngles.Select(f => (float[])f.Clone()).ToArray()) : null;
            return data != null;
        }
    }
}

namespace SGCore.Haptics
{
    /// <summary>Force feedback per finger, thumb to pinky, 0 to 100.</summary>
    public class SG_FFBCmd
    {
        public static readonly SG_FFBCmd Off = new SG_FFBCmd(new int[5]);

        public int[] Magnitudes { get; }

        public SG_FFBCmd(int[] magnitudes) { Magnitudes = (int[])magnitudes.Clone(); }
    }

    /// <summary>Vibration per finger, thumb to pinky, 0 to 100.</summary>
    public class SG_BuzzCmd
    {
        public int[] Magnitudes { get; }

        public SG_BuzzCmd(int[] magnitudes) { Magnitudes = (int[])magnitudes.Clone(); }
    }

    /// <summary>A vibration that lasts Duration seconds, TimeElapsed of which have passed.</summary>
    public class SG_TimedBuzzCmd
    {
        public SG_BuzzCmd BuzzCmd { get; }
        public float Duration { get; }
        public float TimeElapsed { get; }

        public SG_TimedBuzzCmd(SG_BuzzCmd buzzCmd, float duration, float timeElapsed)
        {
            BuzzCmd = buzzCmd;
            Duration = duration;
            TimeElapsed = timeElapsed;
        }
    }
}

namespace SG
{
    public interface IHandPoseProvider
    {
    }

    public interface IHandFeedbackDevice
    {
    }

    /// <summary>The glove component of the Unity plug-in: a hand pose source and a haptics target.</summary>
    public class SG_HapticGlove : MonoBehaviour, IHandPoseProvider, IHandFeedbackDevice
    {
    }

    /// <summary>
    /// A hand driven by a glove. It talks to the first connected glove of its side (<see cref="rightHand"/>):
    /// present while one is connected, commands go to it while usesHaptics is set, flexion comes from it.
    /// </summary>
    public class SG_TrackedHand : MonoBehaviour
    {
        public bool rightHand = true;
        public bool usesHaptics = true;
        public MonoBehaviour handTrackingSource;
        public MonoBehaviour hapticsSource;

        SenseGlove Glove => SenseGlove.GetSenseGlove(rightHand, out var glove) ? glove : null;

        /// <summary>Takes the SG_HapticGlove on this object as tracking and haptics source where none is set.</summary>
        public void FindHandInfo()
        {
            var glove = GetComponent<SG_HapticGlove>();
            if (handTrackingSource == null)
                handTrackingSource = glove;
            if (hapticsSource == null)
                hapticsSource = glove;
        }

        public bool glove_is_present() => Glove != null;

        public void set_ffb_cmd(SG_FFBCmd cmd) => Send(cmd);

        public void set_timedbuzz_cmd(SG_TimedBuzzCmd cmd) => Send(cmd);

        void Send(object cmd)
        {
            if (usesHaptics)
                Glove?.Commands.Add(cmd);
        }

        /// <summary>The glove's flexion (a copy), or five zeros without a glove.</summary>
        public void get_splay_flex(out float[] flexion) => flexion = (float[])(Glove?.Flexion ?? new float[5]).Clone();
    }
}
