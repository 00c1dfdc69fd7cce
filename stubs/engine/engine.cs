// Stand-in for the game engine (UnityEngine): the frame step and the life cycle of scripts, with time,
// input, logging, scenes, resources and saved preferences. The host drives it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        static readonly List<Object> to_destroy = new List<Object>();
        static readonly List<Action> next_frame_actions = new List<Action>();
        // Pending invokes, soonest first, and each script's own, for cancelling.
        static readonly PriorityQueue<invocation, (double, long)> invocations = new PriorityQueue<invocation, (double, long)>();
        static readonly Dictionary<MonoBehaviour, HashSet<invocation>> invocations_of = new Dictionary<MonoBehaviour, HashSet<invocation>>(ReferenceEqualityComparer.Instance);
        static long invocation_count;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        // While above zero, new components wait for the Awake of the whole scene or clone.
        static int holding_awake;
        static bool building_assets;

        public static bool quit_requested;

        class invocation
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        // Builds prefabs and other assets: they never run a life cycle and are never found.
        public static void build_asset(Action make)
        {
            building_assets = true;
            try
            {
                make();
            }
            finally
            {
                building_assets = false;
            }
        }

        // Builds a scene's objects, then runs Awake and OnEnable for each active one.
        internal static void build_scene(Action make)
        {
            int first = objects.Count;
            holding_awake++;
            try
            {
                make();
            }
            finally
            {
                holding_awake--;
            }
            wake(objects.GetRange(first, objects.Count - first));
        }

        internal static void created(GameObject go)
        {
            if (building_assets)
                go.is_asset = true;
            else
                objects.Add(go);
        }

        internal static void component_added(Component c)
        {
            if (holding_awake == 0 && c is MonoBehaviour mb && !c.is_asset && c.gameObject.activeInHierarchy)
                wake_behaviour(mb);
        }

        static void wake(List<GameObject> list)
        {
            foreach (GameObject go in list)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !go.destroyed && go.activeInHierarchy)
                        wake_behaviour(mb);
                }
            }
        }

        static void wake_behaviour(MonoBehaviour mb)
        {
            if (mb.destroyed)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                send(mb, "Awake");
            }
            if (mb.enabled && !mb.enable_sent && mb.gameObject.activeInHierarchy)
            {
                mb.enable_sent = true;
                send(mb, "OnEnable");
            }
        }

        static void disable_behaviour(MonoBehaviour mb)
        {
            if (!mb.enable_sent)
                return;
            mb.enable_sent = false;
            send(mb, "OnDisable");
        }

        static List<GameObject> subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform child in list[i].transform.children)
                    list.Add(child.gameObject);
            }
            return list;
        }

        internal static void activation_changed(GameObject go, bool now_active)
        {
            if (go.is_asset || go.destroyed || holding_awake > 0)
                return;
            List<GameObject> list = subtree(go).FindAll(g => g.activeSelf || g == go);
            if (now_active)
                wake(list);
            else
            {
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                            disable_behaviour(mb);
                    }
                }
            }
        }

        internal static void enabled_changed(MonoBehaviour mb)
        {
            if (mb.is_asset || !mb.awoken || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled)
                wake_behaviour(mb);
            else
                disable_behaviour(mb);
        }

        // A public or serialised array, list or string field left null gets an empty one, as the
        // engine's serialisation gives.
        internal static void fill_serialised_defaults(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null || f.IsInitOnly)
                    continue;
                Type t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(c, "");
                else if (t.IsArray)
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        internal static T instantiate<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            holding_awake++;
            try
            {
                copy = clone(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform))
                        copy_fields(from, (Component)pair.Value, map);
                }
                if (parent is null && !place)
                {
                    copy.transform.position = source.transform.position;
                    copy.transform.rotation = source.transform.rotation;
                }
                copy.transform.SetParent(parent, false);
                if (place)
                {
                    copy.transform.position = position;
                    copy.transform.rotation = rotation;
                }
            }
            finally
            {
                holding_awake--;
            }
            if (copy.activeInHierarchy)
                wake(subtree(copy).FindAll(g => g.activeInHierarchy));
            return (T)map[original];
        }

        static GameObject clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            go.active_self = source.active_self;
            map[source] = go;
            map[source.transform] = go.transform;
            copy_fields(source.transform, go.transform, map);
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                    map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject child_copy = clone(child.gameObject, map);
                child_copy.transform.parent_transform = go.transform;
                go.transform.children.Add(child_copy.transform);
            }
            return go;
        }

        static void copy_fields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        f.SetValue(to, remap(f.GetValue(from), map));
                }
            }
        }

        // Points references into the cloned hierarchy at their clones.
        internal static object remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(remap(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    IList new_list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        new_list.Add(remap(item, map));
                    return new_list;
                case Events.UnityEventBase e:
                    return e.copy(map);
                case Delegate d when d.Target is Object target && map.TryGetValue(target, out Object new_target):
                    return Delegate.CreateDelegate(d.GetType(), new_target, d.Method);
                default:
                    return value;
            }
        }

        internal static void destroy(Object obj)
        {
            if (obj && !obj.is_asset && !to_destroy.Contains(obj))
            {
                obj.doomed = true;
                to_destroy.Add(obj);
            }
        }

        static void destroy_now(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> list = subtree(go);
                bool active = go.activeInHierarchy;
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && active)
                            disable_behaviour(mb);
                    }
                }
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                            send(mb, "OnDestroy");
                        if (c is MonoBehaviour gone)
                            cancel_invoke(gone);
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                    kept.Remove(g);
                }
                go.transform.parent_transform?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    disable_behaviour(mb);
                    if (mb.awoken)
                        send(mb, "OnDestroy");
                    cancel_invoke(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        internal static List<T> find_all<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed)
                        found.Add(t);
                }
            }
            return found;
        }

        static List<MonoBehaviour> live_behaviours() => find_all<MonoBehaviour>();

        static bool doomed(MonoBehaviour mb)
        {
            for (Transform t = mb.transform; !(t is null); t = t.parent)
            {
                if (t.gameObject.doomed)
                    return true;
            }
            return mb.doomed;
        }

        internal static void invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invocation i = new invocation { target = target, method = method, due = Time.time_now + time, repeat = repeat };
            invocations.Enqueue(i, (i.due, invocation_count++));
            if (!invocations_of.TryGetValue(target, out HashSet<invocation> mine))
                invocations_of[target] = mine = new HashSet<invocation>();
            mine.Add(i);
        }

        internal static void cancel_invoke(MonoBehaviour target)
        {
            if (!invocations_of.Remove(target, out HashSet<invocation> mine))
                return;
            foreach (invocation i in mine)
                i.cancelled = true;
        }

        // Runs an action at the start of the next frame.
        internal static void next_frame(Action action) => next_frame_actions.Add(action);

        static MethodInfo find_method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        // Calls a script's message by name; an exception is written to stderr and the frame goes on.
        internal static void send(MonoBehaviour mb, string message, object argument = null)
        {
            MethodInfo m = find_method(mb.GetType(), message);
            if (m == null)
                return;
            try
            {
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        // Sends a message to every script on the object, enabled or not.
        internal static void send_to_object(GameObject go, string message, object argument)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken)
                    send(mb, message, argument);
            }
        }

        // One frame: queued actions, Start, physics contacts, Update, due invokes, then destroys and
        // scene loads at the end of the frame.
        public static void step()
        {
            Time.advance();
            Action[] actions = next_frame_actions.ToArray();
            next_frame_actions.Clear();
            foreach (Action a in actions)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
            foreach (MonoBehaviour mb in live_behaviours())
            {
                if (mb.enabled && !mb.started && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy && !doomed(mb))
                {
                    mb.started = true;
                    send(mb, "Start");
                }
            }
            Physics.simulate();
            // Update is the only per-frame message this method sends after Start. Unity also sends
            // LateUpdate after every Update, and this stub never does.
            foreach (MonoBehaviour mb in live_behaviours())
            {
                if (mb.enabled && mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy && !doomed(mb))
                    send(mb, "Update");
            }
            run_invocations();
            end_frame();
        }

        // Calls what is due, soonest first; what these calls invoke anew waits for the next frame.
        static void run_invocations()
        {
            long before = invocation_count;
            while (invocations.TryPeek(out invocation i, out (double due, long order) at) && at.due <= Time.time_now && at.order < before)
            {
                invocations.Dequeue();
                if (i.cancelled)
                    continue;
                if (i.repeat > 0)
                {
                    i.due += i.repeat;
                    invocations.Enqueue(i, (i.due, invocation_count++));
                }
                else
                    invocations_of[i.target].Remove(i);
                if (doomed(i.target))
                    continue;
                if (find_method(i.target.GetType(), i.method) == null)
                    Debug.Log("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else
                    send(i.target, i.method);
            }
        }

        static void end_frame()
        {
            while (to_destroy.Count > 0)
            {
                Object[] list = to_destroy.ToArray();
                to_destroy.Clear();
                foreach (Object o in list)
                    destroy_now(o);
            }
            SceneManagement.SceneManager.load_pending();
            Input.end_frame();
        }

        // Ends the scene for a scene load: every object not kept is destroyed.
        internal static void unload_scene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go && go.transform.parent is null && !kept.Contains(go))
                    destroy_now(go);
            }
        }

        // Sent when the host's loop ends.
        public static void quit()
        {
            foreach (MonoBehaviour mb in live_behaviours())
                send(mb, "OnApplicationQuit");
        }

        // Clears every object and timer, as a new run of the program starts.
        public static void reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go && go.transform.parent is null)
                    destroy_now(go);
            }
            kept.Clear();
            to_destroy.Clear();
            invocations.Clear();
            invocations_of.Clear();
            next_frame_actions.Clear();
            quit_requested = false;
            Time.timeScale = 1;
        }
    }

    public static class Time
    {
        internal static double time_now;
        internal static double real_now;
        public static float deltaTime { get; private set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;

        internal static void advance()
        {
            // deltaTime here is always a fixed sixtieth of a second times timeScale, whatever time
            // really passed, whereas Unity measures how long the last frame took. At timeScale 1
            // that gives about 0.0167 seconds every frame.
            deltaTime = timeScale / 60f;
            time_now += deltaTime;
            real_now += 1 / 60.0;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these keys exist in this stub, and their numbers follow their order here, unlike
        /// Unity's KeyCode, where for example Return is 13 and Escape is 27.
        /// </summary>
        Return, Escape, Alpha0, Alpha1, Alpha2, A, D, M, R, S, W, LeftShift, Mouse0, Mouse1,
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> held_before = new HashSet<KeyCode>();
        static Vector2 mouse;

        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !held_before.Contains(key);
        /// <summary>
        /// Any axis other than the two mouse ones gives 0 in this stub. Unity instead defines
        /// Horizontal and Vertical by default and throws for an axis name that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse X" ? mouse.x : axis == "Mouse Y" ? mouse.y : 0;

        // The host sets what is held, moved and turned for the coming frame.
        public static void set_frame(IEnumerable<KeyCode> keys, Vector2 mouse_move, float scroll)
        {
            held = new HashSet<KeyCode>(keys);
            mouse = mouse_move;
            mouseScrollDelta = new Vector2(0, scroll);
        }

        internal static void end_frame()
        {
            held_before = held;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit_requested = true;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object o) ? o as T : null;

        // The host registers what the game loads by path.
        public static void add(string path, Object asset) => assets[path] = asset;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file = "playerprefs.txt";

        // Reads what an earlier run saved; each line holds a type, a key and a value.
        public static void load(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t', 3);
                if (parts.Length < 3)
                    continue;
                values[parts[1]] = parts[0] == "int" ? int.Parse(parts[2], CultureInfo.InvariantCulture)
                    : parts[0] == "float" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (object)parts[2];
            }
        }

        /// <summary>
        /// Values reach the file only when Save is called in this stub. Unity also writes
        /// PlayerPrefs on its own when the application quits.
        /// </summary>
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                lines.Add(type + "\t" + pair.Key + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(file, lines);
        }

        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active = "";
        static string pending;

        // The host registers how each scene is built.
        public static void add(string name, Action build) => scenes[name] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        // The scene changes at the end of the frame.
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void load_pending()
        {
            if (pending == null)
                return;
            string name = pending;
            pending = null;
            Engine.unload_scene();
            active = name;
            // A scene name that was never added throws KeyNotFoundException here, after the old
            // scene has already been unloaded. Unity logs an error for such a name and keeps the
            // current scene.
            Engine.build_scene(scenes[name]);
        }
    }
}
