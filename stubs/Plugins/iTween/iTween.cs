// Stand-in for the iTween plug-in: each tween is a component on its object that moves, scales, rotates or tweens a value over frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInBack,
        easeInBounce,
        easeInExpo,
        easeInOutCubic,
        easeInQuart,
        easeInSine,
        easeOutBack,
        easeOutCubic,
        easeOutElastic,
        easeOutExpo,
        easeOutQuart,
        easeOutQuint,
        easeOutSine,
        linear
    }

    public enum LoopType
    {
        loop,
        pingPong
    }

    private enum Kind
    {
        MoveTo,
        MoveFrom,
        ScaleTo,
        ScaleFrom,
        RotateTo,
        RotateBy,
        ValueTo
    }

    private static readonly List<iTween> running = new List<iTween>();

    private Kind kind;
    private Hashtable args;
    private float time;
    private float delay;
    private float elapsed;
    private bool started;
    private bool stopped;
    private bool reverse;
    private EaseType ease = EaseType.easeOutExpo;
    private LoopType? loop;
    private Vector3 from;
    private Vector3 to;
    private float lastProgress;
    private bool intValue;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        // An odd count of arguments silently drops the last one here; iTween's Hash logs an error
        // and returns null instead.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveTo);
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveFrom);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ScaleTo);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Hash("scale", scale, "time", time), Kind.ScaleTo);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ScaleFrom);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.RotateTo);
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.RotateBy);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ValueTo);
    }

    public static int Count(GameObject target)
    {
        return running.FindAll(tween => tween.gameObject == target).Count;
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in running.ToArray())
        {
            if (tween.gameObject == target)
            {
                tween.Dispose();
            }
        }
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target);
        if (includechildren)
        {
            foreach (Transform child in target.transform)
            {
                Stop(child.gameObject, true);
            }
        }
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        tween.time = tween.Float("time", 1f);
        tween.delay = tween.Float("delay", 0f);
        // Only an EaseType value is taken here, so a name such as "linear" leaves easeOutExpo in
        // place; iTween also parses a string into the enum, and does the same for looptype.
        if (tween.args["easetype"] is EaseType ease)
        {
            tween.ease = ease;
        }
        if (tween.args["looptype"] is LoopType loop)
        {
            tween.loop = loop;
        }
        running.Add(tween);
        if (kind == Kind.MoveFrom || kind == Kind.ScaleFrom)
        {
            // A From tween puts the object at the given value at once and goes back to where it was.
            Vector3 now = kind == Kind.MoveFrom ? target.transform.position : target.transform.localScale;
            tween.to = now;
            tween.from = tween.Target(now, kind == Kind.MoveFrom ? "position" : "scale");
            tween.Apply(tween.from);
        }
    }

    private float Float(string key, float otherwise)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    private Vector3 Target(Vector3 current, string key)
    {
        object value = key == null ? null : args[key];
        if (value is Transform t)
        {
            current = key == "scale" ? t.localScale : t.position;
        }
        else if (value is Vector3 v)
        {
            current = v;
        }
        return new Vector3(Float("x", current.x), Float("y", current.y), Float("z", current.z));
    }

    private void Begin()
    {
        started = true;
        foreach (var other in running.ToArray())
        {
            // A new tween of the same sort replaces the one already running on the object.
            if (other != this && other.started && other.gameObject == gameObject && Sort(other.kind) == Sort(kind))
            {
                other.Dispose();
            }
        }
        Transform tr = transform;
        switch (kind)
        {
            case Kind.MoveTo:
                // Moves always use the world position because the islocal key is never read;
                // iTween moves localPosition when islocal is true.
                from = tr.position;
                to = Target(from, "position");
                break;
            case Kind.ScaleTo:
                from = tr.localScale;
                to = Target(from, "scale");
                break;
            case Kind.RotateTo:
                from = tr.rotation.eulerAngles;
                // The rotation key is never read, so only x, y and z set the target, and a
                // RotateTo given only rotation ends where it began; iTween takes its target from
                // rotation as a Vector3 or Transform.
                to = Target(from, null);
                to = new Vector3(from.x + Angle(from.x, to.x), from.y + Angle(from.y, to.y), from.z + Angle(from.z, to.z));
                break;
            case Kind.RotateBy:
                from = Vector3.zero;
                to = new Vector3(Float("x", 0f) * 360f, Float("y", 0f) * 360f, Float("z", 0f) * 360f);
                break;
            case Kind.ValueTo:
                // When both ends are ints, onupdate gets a rounded int here, but iTween turns int
                // arguments into floats first, so its onupdate gets a float. Only numbers are
                // handled here, while iTween's ValueTo also tweens Vector2, Vector3, Color and
                // Rect.
                intValue = args["from"] is int && args["to"] is int;
                from = new Vector3(Float("from", 0f), 0f, 0f);
                to = new Vector3(Float("to", 0f), 0f, 0f);
                break;
        }
        if (!args.Contains("time") && args.Contains("speed"))
        {
            Vector3 d = to - from;
            time = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z) / Float("speed", 1f);
        }
    }

    private static int Sort(Kind k)
    {
        return k == Kind.MoveFrom ? (int)Kind.MoveTo : k == Kind.ScaleFrom ? (int)Kind.ScaleTo : k == Kind.RotateBy ? (int)Kind.RotateTo : (int)k;
    }

    private static float Angle(float from, float to)
    {
        float d = (to - from) % 360f;
        return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
    }

    private void Update()
    {
        if (stopped)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (!started)
        {
            if (elapsed < delay)
            {
                return;
            }
            elapsed -= delay;
            Begin();
        }
        bool end = time <= 0f || elapsed >= time;
        float t = end ? 1f : elapsed / time;
        Step(reverse ? 1f - Ease(ease, t) : Ease(ease, t));
        if (!end)
        {
            return;
        }
        if (loop == null)
        {
            Dispose();
            string name = args["oncomplete"] as string;
            if (name != null)
            {
                GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
                receiver.SendMessage(name, args["oncompleteparams"]);
            }
            return;
        }
        elapsed = time > 0f ? elapsed - time : 0f;
        if (loop == LoopType.pingPong)
        {
            reverse = !reverse;
        }
        else if (kind == Kind.RotateBy)
        {
            lastProgress = 0f;
        }
    }

    private void Step(float p)
    {
        Vector3 value = new Vector3(from.x + (to.x - from.x) * p, from.y + (to.y - from.y) * p, from.z + (to.z - from.z) * p);
        if (kind == Kind.RotateBy)
        {
            float d = p - lastProgress;
            lastProgress = p;
            transform.Rotate(to.x * d, to.y * d, to.z * d);
        }
        else if (kind == Kind.ValueTo)
        {
            string name = args["onupdate"] as string;
            if (name != null)
            {
                GameObject receiver = args["onupdatetarget"] as GameObject ?? gameObject;
                receiver.SendMessage(name, intValue ? (object)(int)Math.Round(value.x) : value.x);
            }
        }
        else
        {
            Apply(value);
        }
    }

    private void Apply(Vector3 value)
    {
        switch (kind)
        {
            case Kind.MoveTo:
            case Kind.MoveFrom:
                transform.position = value;
                break;
            case Kind.ScaleTo:
            case Kind.ScaleFrom:
                transform.localScale = value;
                break;
            case Kind.RotateTo:
                transform.rotation = Quaternion.Euler(value.x, value.y, value.z);
                break;
        }
    }

    private void Dispose()
    {
        stopped = true;
        running.Remove(this);
        Destroy(this);
    }

    private void OnDestroy()
    {
        stopped = true;
        running.Remove(this);
    }

    private static float Ease(EaseType type, float t)
    {
        const float c1 = 1.70158f;
        const float c3 = c1 + 1f;
        switch (type)
        {
            case EaseType.easeInBack:
                return c3 * t * t * t - c1 * t * t;
            case EaseType.easeOutBack:
                return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
            case EaseType.easeInBounce:
                return 1f - Bounce(1f - t);
            case EaseType.easeInExpo:
                return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2 * t + 2, 3) / 2f;
            case EaseType.easeOutCubic:
                return 1f - (float)Math.Pow(1 - t, 3);
            case EaseType.easeInQuart:
                return t * t * t * t;
            case EaseType.easeOutQuart:
                return 1f - (float)Math.Pow(1 - t, 4);
            case EaseType.easeOutQuint:
                return 1f - (float)Math.Pow(1 - t, 5);
            case EaseType.easeInSine:
                return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeOutElastic:
                return t <= 0f ? 0f : t >= 1f ? 1f : (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
            default:
                return t;
        }
    }

    private static float Bounce(float t)
    {
        const float n = 7.5625f;
        const float d = 2.75f;
        if (t < 1f / d)
        {
            return n * t * t;
        }
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return n * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return n * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
