// Stand-in for Unity's XR input (UnityEngine.XR) and the XR Interaction Toolkit package: headsets, controllers
// and trackers as plain state that a run connects and sets; no headset is present unless a run connects one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.XR
{
    /// <summary>
    /// Only four of Unity's flags, at Unity's bit values; the others, such as HeadMounted and
    /// Controller, are missing here.
    /// </summary>
    [Flags]
    public enum InputDeviceCharacteristics : uint { None = 0, TrackedDevice = 1 << 5, Left = 1 << 8, Right = 1 << 9 }

    public struct InputFeatureUsage<T>
    {
        public InputFeatureUsage(string usageName) { name = usageName; }
        public string name { get; }
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<Vector3> devicePosition = new InputFeatureUsage<Vector3>("DevicePosition");
        public static readonly InputFeatureUsage<Quaternion> deviceRotation = new InputFeatureUsage<Quaternion>("DeviceRotation");
        public static readonly InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static readonly InputFeatureUsage<bool> secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
        public static readonly InputFeatureUsage<bool> menuButton = new InputFeatureUsage<bool>("MenuButton");
        public static readonly InputFeatureUsage<bool> triggerButton = new InputFeatureUsage<bool>("TriggerButton");
        public static readonly InputFeatureUsage<bool> gripButton = new InputFeatureUsage<bool>("GripButton");
        public static readonly InputFeatureUsage<bool> primary2DAxisClick = new InputFeatureUsage<bool>("Primary2DAxisClick");
        public static readonly InputFeatureUsage<float> trigger = new InputFeatureUsage<float>("Trigger");
        public static readonly InputFeatureUsage<float> grip = new InputFeatureUsage<float>("Grip");
        public static readonly InputFeatureUsage<Vector2> primary2DAxis = new InputFeatureUsage<Vector2>("Primary2DAxis");
    }

    public struct HapticCapabilities
    {
        public bool supportsImpulse { get; internal set; }
    }

    /// <summary>A handle to a connected device; the default value is no device (isValid false, every read fails).</summary>
    public struct InputDevice
    {
        internal sealed class State
        {
            public string name;
            public InputDeviceCharacteristics characteristics;
            public bool connected = true;
            public readonly Dictionary<string, object> features = new Dictionary<string, object>();
            public (uint channel, float amplitude, float duration)? lastImpulse;
        }

        readonly State state;
        internal InputDevice(State state) { this.state = state; }

        public bool isValid => state != null && state.connected;
        public string name => state?.name;
        public InputDeviceCharacteristics characteristics => state?.characteristics ?? InputDeviceCharacteristics.None;

        /// <summary>False unless a run set a value for this usage with SetFeatureValue.</summary>
        public bool TryGetFeatureValue<T>(InputFeatureUsage<T> usage, out T value)
        {
            value = default;
            if (!isValid || !state.features.TryGetValue(usage.name, out var v)) return false;
            value = (T)v;
            return true;
        }

        /// <summary>What the device's sensors and buttons report (run side).</summary>
        public void SetFeatureValue<T>(InputFeatureUsage<T> usage, T value) => state.features[usage.name] = value;

        public bool TryGetHapticCapabilities(out HapticCapabilities capabilities)
        {
            capabilities = new HapticCapabilities { supportsImpulse = isValid };
            return isValid;
        }

        public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1f)
        {
            if (!isValid) return false;
            state.lastImpulse = (channel, amplitude, duration);
            return true;
        }

        public bool SendHapticBuffer(uint channel, byte[] buffer)
        {
            if (!isValid) return false;
            // Unity sends the whole buffer to the device, but this stub records only the first
            // byte, scaled to 0..1, as the amplitude, with zero duration.
            state.lastImpulse = (channel, buffer.Length > 0 ? buffer[0] / 255f : 0f, 0f);
            return true;
        }

        /// <summary>The last haptic impulse sent to the device, for a run to read back.</summary>
        public (uint channel, float amplitude, float duration)? lastHapticImpulse => state?.lastImpulse;
    }

    public static class InputDevices
    {
        static readonly List<InputDevice.State> devices = new List<InputDevice.State>();

        public static event Action<InputDevice> deviceConnected, deviceDisconnected;

        /// <summary>Connects a device (run side): it is listed from now on and deviceConnected is raised.</summary>
        public static InputDevice Connect(string name, InputDeviceCharacteristics characteristics)
        {
            var s = new InputDevice.State { name = name, characteristics = characteristics };
            devices.Add(s);
            var d = new InputDevice(s);
            deviceConnected?.Invoke(d);
            return d;
        }

        public static void Disconnect(InputDevice device)
        {
            var s = devices.FirstOrDefault(x => new InputDevice(x).Equals(device));
            if (s == null) return;
            devices.Remove(s);
            s.connected = false;
            deviceDisconnected?.Invoke(new InputDevice(s));
        }

        internal static void Reset() { foreach (var s in devices) s.connected = false; devices.Clear(); deviceConnected = null; deviceDisconnected = null; }

        public static void GetDevices(List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            inputDevices.AddRange(devices.Select(s => new InputDevice(s)));
        }

        /// <summary>The devices that have every one of the characteristics asked for.</summary>
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            inputDevices.AddRange(devices.Where(s => (s.characteristics & desiredCharacteristics) == desiredCharacteristics).Select(s => new InputDevice(s)));
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRRayInteractor : MonoBehaviour
    {
        /// <summary>What the ray hits (run side); null when it hits nothing.</summary>
        public (Vector3 position, Vector3 normal, bool isValidTarget)? hit { get; set; }

        /// <summary>
        /// Here positionInLine is always 0, while the toolkit gives the index of the line point
        /// that the hit lies on.
        /// </summary>
        public bool TryGetHitInfo(out Vector3 position, out Vector3 normal, out int positionInLine, out bool isValidTarget)
        {
            var h = hit ?? default;
            (position, normal, positionInLine, isValidTarget) = (h.position, h.normal, 0, h.isValidTarget);
            return hit.HasValue;
        }
    }

    /// <summary>
    /// An empty body: unlike the toolkit's component, this one draws no line.
    /// </summary>
    public class XRInteractorLineVisual : MonoBehaviour { }
}
