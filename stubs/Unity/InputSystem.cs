// Stand-in for Unity's Input System package: the gamepad as a device that a run adds, and input actions
// (asset, action maps, action references) whose values a run sets. Nothing is read from real hardware.
// A run drives an action with InputAction.Set(value): a non-zero value starts and performs it, a zero value
// cancels it; a pass-through action (type "PassThrough") performs on every value, zero included, and never starts;
// callbacks fire at once while the action is enabled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        /// <summary>Plugs in a gamepad and makes it Gamepad.current.</summary>
        public static T AddDevice<T>() where T : Gamepad, new() { var g = new T(); Gamepad.current = g; return g; }
        public static void RemoveDevice(Gamepad device) { if (Gamepad.current == device) Gamepad.current = null; }
        internal static void Reset() => Gamepad.current = null;
    }

    public class Gamepad
    {
        /// <summary>Null until a run adds a gamepad with InputSystem.AddDevice.</summary>
        public static Gamepad current { get; internal set; }
        /// <summary>The rumble last asked for: what a run reads back.</summary>
        public float lowFrequencyMotorSpeed { get; private set; }
        public float highFrequencyMotorSpeed { get; private set; }
        public void SetMotorSpeeds(float lowFrequency, float highFrequency) { lowFrequencyMotorSpeed = lowFrequency; highFrequencyMotorSpeed = highFrequency; }
    }

    public class InputAction
    {
        object value;
        bool actuated;
        internal bool passThrough;

        public InputAction(string name = null) { this.name = name; }
        public string name { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        public void Enable() => enabled = true;
        public void Disable()
        {
            if (actuated) { actuated = false; value = null; canceled?.Invoke(new CallbackContext(this)); }
            enabled = false;
        }

        /// <summary>What the bound control reports (run side): a value other than zero/default starts and performs
        /// the action (performed again on each change), zero or null cancels it.</summary>
        public void Set(object newValue)
        {
            var isZero = newValue == null || newValue.Equals(Activator.CreateInstance(newValue.GetType()));
            value = isZero ? null : newValue;
            if (!enabled) { actuated = false; return; }
            var ctx = new CallbackContext(this);
            if (passThrough) { actuated = !isZero; performed?.Invoke(ctx); return; }
            if (isZero)
            {
                if (!actuated) return;
                actuated = false;
                canceled?.Invoke(ctx);
                return;
            }
            if (!actuated) { actuated = true; started?.Invoke(ctx); }
            performed?.Invoke(ctx);
        }

        public TValue ReadValue<TValue>() where TValue : struct =>
            !enabled || value == null ? default : value is TValue v ? v : value is IConvertible ? (TValue)Convert.ChangeType(value, typeof(TValue)) : default;

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action) { this.action = action; }
            public InputAction action { get; }
            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }
    }

    public sealed class InputActionMap
    {
        readonly List<InputAction> list = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }
        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => list;
        public bool enabled => list.Count > 0 && list.All(a => a.enabled);

        public InputAction AddAction(string name) { var a = new InputAction(name) { actionMap = this }; list.Add(a); return a; }
        public InputAction FindAction(string actionName, bool throwIfNotFound = false) =>
            list.FirstOrDefault(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionName}' in map '{name}'") : null);
        public void Enable() { foreach (var a in list) a.Enable(); }
        public void Disable() { foreach (var a in list) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => maps;
        public bool enabled => maps.Count > 0 && maps.All(m => m.enabled);

        /// <summary>Reads the maps and actions of an .inputactions JSON text ({"name", "maps": [{"name", "actions": [{"name", "type"}]}]}).</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.TryGetProperty("name", out var n)) asset.name = n.GetString();
            if (doc.RootElement.TryGetProperty("maps", out var maps))
                foreach (var m in maps.EnumerateArray())
                {
                    var map = asset.AddActionMap(m.GetProperty("name").GetString());
                    if (m.TryGetProperty("actions", out var actions))
                        foreach (var a in actions.EnumerateArray())
                            map.AddAction(a.GetProperty("name").GetString()).passThrough = a.TryGetProperty("type", out var t) && t.GetString() == "PassThrough";
                }
            return asset;
        }

        public InputActionMap AddActionMap(string name) { var m = new InputActionMap(name) { asset = this }; maps.Add(m); return m; }
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'") : null);

        /// <summary>Finds "Map/Action" or, without a map, the first action of that name in any map.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var slash = actionNameOrId.IndexOf('/');
            var found = slash >= 0
                ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                : maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            return found ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'") : null);
        }

        public void Enable() { foreach (var m in maps) m.Enable(); }
        public void Disable() { foreach (var m in maps) m.Disable(); }
    }

    /// <summary>A serialized reference to an action of the project's action asset. Its action is created on first use,
    /// already enabled, as the scene's input action manager enables the asset at start.</summary>
    public class InputActionReference : ScriptableObject
    {
        InputAction referenced;

        public InputAction action
        {
            get
            {
                if (referenced == null) { referenced = new InputAction(name); referenced.Enable(); }
                return referenced;
            }
        }

        /// <summary>Points the reference at an action (scene set-up side).</summary>
        public void Set(InputAction action) => referenced = action;
    }
}
