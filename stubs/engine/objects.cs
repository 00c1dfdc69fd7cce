// Stand-in for the game engine (UnityEngine): objects, game objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool is_asset;
        // Destroy was called: the object lives to the end of the frame but gets no more Update.
        [NonSerialized] internal bool doomed;
        string object_name;

        public virtual string name { get => object_name; set => object_name = value; }

        // A destroyed object counts as null, as in the engine.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool a_gone = !a, b_gone = !b;
            if (a_gone || b_gone)
                return a_gone && b_gone;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => Engine.instantiate(original, null, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.instantiate(original, parent, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.instantiate(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Engine.destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
                Engine.kept.Add(go.transform.root.gameObject);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Engine.find_all<T>())
                return found;
            return null;
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.find_all<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active_self = true;
        Transform own_transform;

        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Engine.created(this);
            own_transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            own_transform.game_object = this;
            components.Add(own_transform);
            foreach (Type t in types)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
            }
        }

        public Transform transform => own_transform;
        public GameObject gameObject => this;
        public bool activeSelf => active_self;
        public bool activeInHierarchy => active_self && (own_transform.parent is null || own_transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active_self)
                return;
            bool was = activeInHierarchy;
            active_self = value;
            if (was != activeInHierarchy)
                Engine.activation_changed(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.game_object = this;
            c.is_asset = is_asset;
            components.Add(c);
            Engine.fill_serialised_defaults(c);
            Engine.component_added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                    return t;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            collect(found, false, true);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            collect(found, includeInactive, false);
            return found.ToArray();
        }

        void collect<T>(List<T> found, bool include_inactive, bool self_only)
        {
            if (!include_inactive && !self_only && !activeInHierarchy)
                return;
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                    found.Add(t);
            }
            if (self_only)
                return;
            foreach (Transform child in own_transform.children)
                child.gameObject.collect(found, include_inactive, false);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = own_transform; !(t is null); t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject game_object;

        public GameObject gameObject => game_object;
        public Transform transform => game_object.transform;
        public override string name { get => game_object.name; set => game_object.name = value; }
        public T GetComponent<T>() => game_object.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => game_object.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => game_object.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => game_object.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool is_enabled = true;

        public bool enabled
        {
            get => is_enabled;
            set
            {
                if (value == is_enabled)
                    return;
                is_enabled = value;
                if (this is MonoBehaviour mb)
                    Engine.enabled_changed(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool enable_sent;

        public void Invoke(string methodName, float time) => Engine.invoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.cancel_invoke(this);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parent_transform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parent_transform;
            set => SetParent(value, true);
        }

        public Transform root => parent_transform is null ? this : parent_transform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform new_parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parent_transform?.children.Remove(this);
            parent_transform = new_parent;
            new_parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = new_parent is null ? Vector3.one : new_parent.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (was != gameObject.activeInHierarchy)
                Engine.activation_changed(gameObject, !was);
        }

        public Vector3 position
        {
            get => parent_transform is null ? localPosition : parent_transform.TransformPoint(localPosition);
            set => localPosition = parent_transform is null ? value : parent_transform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent_transform is null ? localRotation : parent_transform.rotation * localRotation;
            set => localRotation = parent_transform is null ? value : Quaternion.Inverse(parent_transform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parent_transform is null ? localScale : Vector3.Scale(parent_transform.lossyScale, localScale);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parent_transform is null ? v : parent_transform.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parent_transform is null ? p : parent_transform.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero)
                rotation = Quaternion.LookRotation(dir);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public Transform Find(string n)
        {
            Transform at = this;
            foreach (string part in n.Split('/'))
            {
                at = at.children.Find(c => c.name == part);
                if (at is null)
                    return null;
            }
            return at;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 offsetMax;
    }
}
