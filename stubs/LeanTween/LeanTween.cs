// Stand-in for the LeanTween library: own code written from the project's callers. Tweens run over time
// from the engine's frame loop: a hidden runner object (kept across scene loads, made again when the engine
// was reset) steps every tween by Time.deltaTime in its Update. Values move linearly from the value at the
// tween's start (after its delay) to the target; loops repeat (clamp) or go there and back (ping-pong).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;

    /// <summary>Fades the alpha of the object's sprite, UI graphic, canvas group or material colour.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time) => Alpha(gameObject, to, time);
    /// <summary>Fades the alpha of the UI graphic (or canvas group) on the rect transform.</summary>
    public static LTDescr alpha(RectTransform rectTransform, float to, float time) => Alpha(rectTransform.gameObject, to, time);

    /// <summary>Tints the object's sprite or material colour; setOnUpdate receives each colour.</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        var renderer = gameObject.GetComponent<Renderer>();
        return Add(gameObject, to, time,
            () => sprite != null ? sprite.color : renderer != null ? renderer.material.color : Color.white,
            v => { if (sprite != null) sprite.color = v; else if (renderer != null) renderer.material.color = v; });
    }

    /// <summary>Moves the object's world position.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, to, time, () => gameObject.transform.position, v => gameObject.transform.position = v);

    /// <summary>Scales the object's local scale.</summary>
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, to, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v);

    /// <summary>Runs a value from one colour to another; only setOnUpdate sees it.</summary>
    public static LTDescr value(GameObject gameObject, Color from, Color to, float time) => Add(gameObject, to, time, null, null).From(from);
    /// <summary>Runs a value from one vector to another; only setOnUpdate sees it.</summary>
    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time) => Add(gameObject, to, time, null, null).From(from);

    /// <summary>True while a tween (waiting on its delay or running) works on the object.</summary>
    public static bool isTweening(GameObject gameObject) => gameObject != null && tweens.Any(t => !t.done && t.target == gameObject);

    static LTDescr Alpha(GameObject go, float to, float time)
    {
        var sprite = go.GetComponent<SpriteRenderer>();
        var graphic = go.GetComponent<Graphic>();
        var group = go.GetComponent<CanvasGroup>();
        var renderer = go.GetComponent<Renderer>();
        Func<float> get = () => sprite != null ? sprite.color.a : graphic != null ? graphic.color.a : group != null ? group.alpha : renderer != null ? renderer.material.color.a : 1f;
        Action<float> set = a =>
        {
            if (sprite != null) { var c = sprite.color; c.a = a; sprite.color = c; }
            else if (graphic != null) { var c = graphic.color; c.a = a; graphic.color = c; }
            else if (group != null) group.alpha = a;
            else if (renderer != null) { var c = renderer.material.color; c.a = a; renderer.material.color = c; }
        };
        return Add(go, new Vector4(to, 0, 0, 0), time, () => new Vector4(get(), 0, 0, 0), v => set(v.x));
    }

    static LTDescr Add(GameObject target, Vector4 to, float time, Func<Vector4> read, Action<Vector4> write)
    {
        if (runner == null)
        {
            tweens.Clear();
            var go = new GameObject("~LeanTween") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        var tween = new LTDescr(target, to, time, read, write);
        tweens.Add(tween);
        return tween;
    }

    internal static void Step(float dt)
    {
        foreach (var t in tweens.ToArray()) t.Step(dt);
        tweens.RemoveAll(t => t.done);
    }
}

/// <summary>One running tween; the set... calls configure it and return it for chaining.</summary>
public class LTDescr
{
    enum Loop { None, Clamp, PingPong }

    internal readonly GameObject target;
    internal bool done;
    readonly Func<Vector4> read;
    readonly Action<Vector4> write;
    readonly float time;
    Vector4 from, to;
    bool hasFrom, started;
    float delay, passed;
    Loop loop;
    int loopCount, legs;
    Action<Vector4> onUpdate;

    internal LTDescr(GameObject target, Vector4 to, float time, Func<Vector4> read, Action<Vector4> write)
    {
        this.target = target; this.to = to; this.time = time; this.read = read; this.write = write;
    }

    internal LTDescr From(Vector4 value) { from = value; hasFrom = true; return this; }

    /// <summary>Waits this many seconds before the tween starts (and reads its start value).</summary>
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    /// <summary>Goes to the target and back, forever.</summary>
    public LTDescr setLoopPingPong() => setLoopPingPong(-1);
    /// <summary>Goes to the target and back, loops times (forever when loops &lt;= 0); ends at the start value.</summary>
    public LTDescr setLoopPingPong(int loops) { loop = Loop.PingPong; loopCount = loops; return this; }
    /// <summary>Plays from the start value to the target, loops times in all (forever when loops &lt;= 0).</summary>
    public LTDescr setLoopClamp(int loops) { loop = Loop.Clamp; loopCount = loops; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { this.onUpdate = v => onUpdate(v); return this; }
    public LTDescr setOnUpdate(Action<Vector2> onUpdate) { this.onUpdate = v => onUpdate(new Vector2(v.x, v.y)); return this; }

    internal void Step(float dt)
    {
        if (done) return;
        if (target == null) { done = true; return; }
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            if (!hasFrom && read != null) from = read();
        }
        passed += dt;
        while (time <= 0f || passed >= time)
        {
            passed = time <= 0f ? 0f : passed - time;
            legs++;
            bool forward = legs % 2 == 1 || loop != Loop.PingPong;
            bool finished = loop == Loop.None || (loopCount > 0 && legs >= (loop == Loop.PingPong ? 2 * loopCount : loopCount));
            if (finished || time <= 0f) { Apply(loop == Loop.PingPong && !forward ? from : to); done = true; return; }
        }
        float t = passed / time;
        Apply(loop == Loop.PingPong && legs % 2 == 1 ? from + (to - from) * (1f - t) : from + (to - from) * t);
    }

    void Apply(Vector4 v)
    {
        write?.Invoke(v);
        onUpdate?.Invoke(v);
    }
}

/// <summary>The hidden object whose Update drives every tween.</summary>
sealed class LeanTweenRunner : MonoBehaviour
{
    void Update() => LeanTween.Step(Time.deltaTime);
}
