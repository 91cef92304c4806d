// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// no renderer and no physics, only the object model, the messages and the copy that the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        private static bool Dead(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            return (Dead(a) && Dead(b)) || ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !Dead(o);
        }

        public override bool Equals(object other)
        {
            // Plain reference identity here; Unity's Equals uses the same null-aware test as ==,
            // so there a destroyed object's Equals(null) is true, while here it is false.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            return Instantiate(original, source.transform.position, source.transform.rotation);
        }

        /// <summary>
        /// Copies the whole hierarchy; references inside it, in fields, arrays and UnityEvent
        /// listeners, point at the copies. Awake runs once the copy is complete.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            if (copy.activeInHierarchy)
                Engine.Activated(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.parentTransform = parent;
            if (parent != null)
                parent.children.Add(copy.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // Only what Unity serializes is copied: public fields and those marked SerializeField.
        private static void CopyFields(object source, object copy, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked NonSerialized, or of types Unity cannot serialize such
                    // as Dictionary, are copied here too; Unity leaves those at the new instance's
                    // initial values.
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(copy, Remap(f.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value == null)
                return null;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            UnityEventBase e = value as UnityEventBase;
            if (e != null)
                return e.Copy(target => Remap(target, map));
            // A List or serializable class held in a field is handed over as the same object, so
            // original and copy share it; Unity gives the copy its own instance.
            return value;
        }

        public static void Destroy(Object obj)
        {
            GameObject g = obj as GameObject;
            // A component passed in is ignored here; Unity's Destroy removes that component from
            // its GameObject.
            if (g != null)
                Engine.Destroy(g);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy)
                    continue;
                T found = g.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? ((Component)target).gameObject;
            g.dontDestroy = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dontDestroy;

        public string tag = "Untagged";

        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            Engine.Changed(this, was);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                    return (T)(object)c;
            }
            return default(T);
        }

        internal T[] GetComponents<T>()
        {
            return components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in components)
            {
                if (c is T)
                    found.Add((T)(object)c);
            }
            foreach (Transform child in transform.children)
                child.gameObject.Collect(found);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && activeInHierarchy)
                Engine.Awake(b);
            return c;
        }

        /// <summary>
        /// Calls the named method, whatever its access, on each MonoBehaviour of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null)
                    Engine.Call(b, methodName, value);
            }
        }

        /// <summary>
        /// An active object of that name anywhere, or a path from it down its children.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split(new[] { '/' }, 2);
            foreach (GameObject g in Engine.objects)
            {
                if (g.name != parts[0] || !g.activeInHierarchy)
                    continue;
                Transform t = parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it runs no OnEnable or OnDisable, as Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Engine.Routine> routines = new List<Engine.Routine>();

        /// <summary>
        /// Runs the routine at once up to its first yield; it ends with its object's active state.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // The object's active state is not checked; Unity refuses to start a coroutine on an
            // inactive GameObject and logs an error.
            var r = new Engine.Routine { body = routine };
            if (r.Advance())
                routines.Add(r);
        }
    }
}
