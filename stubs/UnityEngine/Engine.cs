// Stands in for the Unity engine: the player loop, scene building, messages and the typed commands.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string KeptScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        // While above zero (a scene builder, a copy being made) new objects get no Awake/OnEnable yet.
        internal static int suspend;
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame = -1;
        static bool focused;
        static int placed;

        public static string DataFolder { get; set; } = "./.data";

        public static float FixedStep { get; set; }

        public static bool Quitting { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        public static GameObject Build<T>(string name) where T : Component
        {
            return Build(name, typeof(T));
        }

        // A new root object with those components, each empty serialized field filled (see DESIGN.md).
        public static GameObject Build(string name, params Type[] components)
        {
            GameObject go;
            // Unity sends Awake and OnEnable inside AddComponent on an active object; here they
            // wait until every component is added and its empty fields are filled, so Awake
            // already sees them set.
            suspend++;
            try
            {
                go = new GameObject(name);
                Place(go);
                foreach (var t in components)
                {
                    go.AddComponent(t);
                }
                FillObject(go, 0);
            }
            finally
            {
                suspend--;
            }
            Wake(go);
            return go;
        }

        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
        }

        // Other threads (the network) hand work to the loop here; it runs at the start of the next frame.
        public static void Post(Action action)
        {
            posted.Enqueue(action);
        }

        public static void Step()
        {
            while (posted.TryDequeue(out var action))
            {
                Call(action);
            }
            SceneManager.LoadPending();
            double now = clock.Elapsed.TotalSeconds;
            float dt = FixedStep > 0 ? FixedStep : lastFrame < 0 ? 1f / 60 : (float)Math.Min(now - lastFrame, 1.0 / 3);
            lastFrame = now;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            Input.NextFrame();
            foreach (var c in Components())
            {
                if (!c.started && c.live && !c.destroyed)
                {
                    c.started = true;
                    if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            if (!focused)
            {
                focused = true;
                foreach (var c in Components())
                {
                    Send(c, "OnApplicationPause", false);
                    Send(c, "OnApplicationFocus", true);
                }
            }
            // Unity also sends FixedUpdate, physics and OnGUI callbacks; this loop sends only
            // Update and LateUpdate, with coroutines between and after them.
            Phase("Update");
            Coroutine.RunAll(false);
            Phase("LateUpdate");
            Coroutine.RunAll(true);
            while (doomed.Count > 0)
            {
                var list = doomed.ToArray();
                doomed.Clear();
                foreach (var o in list)
                {
                    DestroyNow(o);
                }
            }
        }

        static void Phase(string message)
        {
            foreach (var c in Components())
            {
                if (c.started && c.live && !c.destroyed)
                {
                    Send(c, message);
                }
            }
        }

        static List<Component> Components()
        {
            var list = new List<Component>();
            foreach (var go in objects.ToArray())
            {
                list.AddRange(go.components);
            }
            return list;
        }

        // Reads commands on a background thread and runs them between frames until quit (or the input ends).
        public static void Run(TextReader commands)
        {
            Quitting = false;
            var lines = new ConcurrentQueue<string>();
            bool ended = false;
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = commands.ReadLine()) != null)
                    {
                        lines.Enqueue(line);
                    }
                }
                catch (IOException)
                {
                }
                Volatile.Write(ref ended, true);
            });
            reader.IsBackground = true;
            reader.Start();
            while (!Quitting)
            {
                if (lines.TryDequeue(out var command))
                {
                    Execute(command);
                }
                else if (Volatile.Read(ref ended) && lines.IsEmpty)
                {
                    break;
                }
                else
                {
                    Frame();
                }
            }
        }

        // "tap NAME", "key Escape", "wait SECONDS", "show", "quit"; false (and a message) when it cannot be done.
        public static bool Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            if (line.Length == 0)
            {
                return true;
            }
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "tap":
                    if (Tap(argument))
                    {
                        return true;
                    }
                    Console.WriteLine("no such object");
                    return false;
                case "key":
                    if (Enum.TryParse(argument, true, out KeyCode key) && key != KeyCode.None)
                    {
                        Input.QueueKey(key);
                        Frame();
                        return true;
                    }
                    Console.WriteLine("no such key");
                    return false;
                case "wait":
                    if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        Wait(seconds);
                        return true;
                    }
                    break;
                case "show":
                    Console.WriteLine(Show());
                    return true;
                case "quit":
                    Quitting = true;
                    return true;
            }
            Console.WriteLine("unknown command: " + line);
            return false;
        }

        // Presses (one frame) and releases (the next frame) the mouse over the collider of the active object
        // with that name or path suffix (a/b/c), the latest made when several match.
        public static bool Tap(string nameOrPath)
        {
            Collider2D target = null;
            foreach (var go in objects.ToArray())
            {
                if (go.activeInHierarchy && OnScreen(go) && go.GetComponent<Collider2D>() is Collider2D c && c.enabled)
                {
                    string path = Path(go);
                    if (go.name == nameOrPath || path == nameOrPath || path.EndsWith("/" + nameOrPath, StringComparison.Ordinal))
                    {
                        target = c;
                    }
                }
            }
            if (target == null)
            {
                return false;
            }
            Input.QueueTap(target.center);
            Frame();
            Frame();
            return true;
        }

        public static void Wait(float seconds)
        {
            double passed = 0;
            while (passed < seconds - 1e-5 && !Quitting)
            {
                Frame();
                passed += Time.deltaTime;
            }
        }

        // One line per active object that shows a text ("path: text") or a sprite ("path [sprite]").
        public static string Show()
        {
            var text = new StringBuilder();
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Show(go.transform, "", text);
                }
            }
            return text.ToString().TrimEnd('\n');
        }

        static void Show(Transform t, string prefix, StringBuilder text)
        {
            var go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            string path = prefix + go.name;
            foreach (var c in OnScreen(go) ? go.components : new List<Component>())
            {
                var shown = c.ShowText;
                if (!string.IsNullOrEmpty(shown))
                {
                    text.Append(path).Append(": ").Append(shown.Replace("\r", "").Replace('\n', ' ')).Append('\n');
                }
                if (c.ShowSprite)
                {
                    text.Append(path).Append(" [sprite]\n");
                }
            }
            foreach (var child in t.children.ToArray())
            {
                Show(child, path + "/", text);
            }
        }

        // Objects placed farther than this from the origin are off screen (a menu moves the frames it hides there):
        // show leaves them out and tap does not reach them.
        const float ScreenExtent = 5000f;

        static bool OnScreen(GameObject go)
        {
            var p = go.transform.position;
            return Math.Abs(p.x) <= ScreenExtent && Math.Abs(p.y) <= ScreenExtent;
        }

        static string Path(GameObject go)
        {
            var t = go.transform;
            string path = go.name;
            while ((t = t.parent) != null)
            {
                path = t.gameObject.name + "/" + path;
            }
            return path;
        }

        // A frame at the loop's pace: about 60 a second in real time; with FixedStep a tenth of the step.
        static void Frame()
        {
            double start = clock.Elapsed.TotalSeconds;
            Step();
            double left = (FixedStep > 0 ? FixedStep / 10 : 1.0 / 60) - (clock.Elapsed.TotalSeconds - start);
            if (left > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(left));
            }
        }

        // Lifecycle.

        internal static void Wake(GameObject go)
        {
            if (suspend == 0 && go.activeInHierarchy)
            {
                WakeTree(go);
            }
        }

        static void WakeTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.destroyed)
                {
                    WakeComponent(c);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (go.activeInHierarchy && child.gameObject.activeSelf)
                {
                    WakeTree(child.gameObject);
                }
            }
        }

        internal static void WakeComponent(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.live && !c.destroyed && c.isOn && c.gameObject.activeInHierarchy)
            {
                c.live = true;
                Send(c, "OnEnable");
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
                Disable(c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Sleep(child.gameObject);
                }
            }
        }

        static void Disable(Component c)
        {
            if (c.live)
            {
                c.live = false;
                Send(c, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was && !now)
            {
                Sleep(go);
            }
            else if (!was && now)
            {
                Wake(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null)
            {
                return;
            }
            if (!b.enabledSelf)
            {
                Disable(b);
            }
            else if (suspend == 0 && b.awoken && b.gameObject.activeInHierarchy)
            {
                WakeComponent(b);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null)
            {
                return;
            }
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Sleep(go);
                }
                Kill(go);
                go.transform.parent?.children.Remove(go.transform);
                objects.RemoveAll(g => g.destroyed);
            }
            else if (o is Component c)
            {
                // Unity logs an error when asked to destroy a Transform; here the request is
                // skipped without a message.
                if (!(c is Transform))
                {
                    (c as MonoBehaviour)?.StopAllCoroutines();
                    Disable(c);
                    if (c.awoken)
                    {
                        Send(c, "OnDestroy");
                    }
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Kill(child.gameObject);
            }
            foreach (var c in go.components)
            {
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        // Messages: the most derived method of that name (any access) with that many parameters.

        internal static object Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); method == null && t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == message && m.GetParameters().Length == args.Length && !m.IsGenericMethodDefinition)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                messages[key] = method;
            }
            return method == null ? null : Invoke(method, c, args);
        }

        internal static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Log(e);
                return null;
            }
        }

        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        internal static void Log(Exception e)
        {
            Console.WriteLine(e.ToString());
        }

        // Scene filling.

        static void Place(GameObject go)
        {
            // Unity puts a new object at the origin; here each built or child object gets its own
            // grid spot, 3 units apart and 100 to a row, so the 101st (n = 100) lands at (0, -3,
            // 0).
            int n = placed++;
            go.transform.position = new Vector3(3f * (n % 100), -3f * (n / 100), 0f);
        }

        static void FillObject(GameObject go, int depth)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.GetType().Assembly != typeof(Engine).Assembly)
                {
                    Fill(c, go, depth);
                }
            }
        }

        static void Fill(object target, GameObject owner, int depth)
        {
            foreach (var f in Object.SerializedFields(target.GetType()))
            {
                var value = f.GetValue(target);
                if (value == null)
                {
                    value = f.FieldType == typeof(string) ? "" : Make(f.FieldType, f.Name, owner, depth);
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
                else if (Object.IsPlainSerializable(f.FieldType) && depth < 10)
                {
                    Fill(value, owner, depth + 1);
                }
            }
        }

        static object Make(Type type, string name, GameObject owner, int depth)
        {
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var item = typeof(Object).IsAssignableFrom(element) ? Make(element, name, owner, depth) : null;
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, item == null ? 0 : 1);
                    if (item != null)
                    {
                        array.SetValue(item, 0);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                if (item != null)
                {
                    list.Add(item);
                }
                return list;
            }
            if (type == typeof(GameObject))
            {
                return depth < 10 ? Child(name, owner) : null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                if (type.Assembly != typeof(Engine).Assembly)
                {
                    for (var t = owner.transform; t != null; t = t.parent)
                    {
                        var found = t.gameObject.GetComponent(type);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
                if (depth >= 10)
                {
                    return null;
                }
                var child = Child(name, owner);
                var component = child.AddComponent(type);
                FillObject(child, depth + 1);
                return component;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Placeholder(type, name, owner, depth);
            }
            if (Object.IsPlainSerializable(type) && depth < 10)
            {
                var plain = Object.Create(type);
                Fill(plain, owner, depth + 1);
                return plain;
            }
            return null;
        }

        static GameObject Child(string name, GameObject owner)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            Place(go);
            return go;
        }

        // Blank assets: a 100x100 texture, a sprite of it (1x1 unit), or the type's own empty instance.
        static Object Placeholder(Type type, string name, GameObject owner, int depth)
        {
            Object asset;
            if (type == typeof(Sprite))
            {
                asset = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = new Texture2D(100, 100);
            }
            else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                asset = (Object)Activator.CreateInstance(type, true);
                if (asset is ScriptableObject && depth < 10)
                {
                    Fill(asset, owner, depth + 1);
                }
            }
            else
            {
                return null;
            }
            asset.name = name;
            return asset;
        }
    }
}
