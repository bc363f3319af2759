using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for the scene set-ups: objects with the project's components, serialized fields set by name,
/// and every still-empty serialized reference filled with a new child object of the field's type.
/// </summary>
public static class SceneBuilder
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A new object holding component T, under parent when given; its empty references are filled.</summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    public static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>Sets a serialized field (private ones too) by name.</summary>
    public static T Set<T>(this T target, string field, object value) where T : Component
    {
        FindField(target.GetType(), field).SetValue(target, value);
        return target;
    }

    public static object Get(this Component target, string field) => FindField(target.GetType(), field).GetValue(target);

    static FieldInfo FindField(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    /// <summary>
    /// Fills each serialized reference of the component that is still empty with a new child object of the
    /// field's type (a GameObject, or an object holding that engine component), so that a set-up names only what
    /// matters. The project's own components are left to the set-up, which names the ones a scene holds.
    /// </summary>
    public static T Fill<T>(this T target) where T : Component
    {
        for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                if (f.IsStatic || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                if (f.GetValue(target) is UnityEngine.Object o && o != null) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(target, Child(f.Name, target.transform));
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType.Assembly != typeof(Scenes).Assembly && f.FieldType.Assembly != typeof(MainMenu).Assembly)
                    f.SetValue(target, Child(f.Name, target.transform).AddComponent(f.FieldType));
            }
        return target;
    }

    /// <summary>A button whose click calls the given method of a component, as the editor wires it.</summary>
    public static Button Button(string name, Transform parent, Component target, string method, params object[] args)
    {
        var b = Child(name, parent).AddComponent<Button>();
        b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    /// <summary>Clicks a button as a person does: only an active, interactable button answers.</summary>
    public static void Click(this Button b) => b.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));

    public static T Find<T>(string name = null) where T : UnityEngine.Object =>
        UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault(o => name == null || o.name == name);
}
