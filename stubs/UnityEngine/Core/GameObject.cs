// Stand-in for UnityEngine.GameObject: components, active flags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics GameObject with a component list whose first entry is the transform.
    /// activeInHierarchy combines the object's own active flag with its parents' flags, component
    /// lookups skip destroyed components, and Find, FindWithTag and SendMessage work through
    /// Engine's live objects and method lookup.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        /// <summary>A prefab asset: never awake, never part of a scene.</summary>
        [NonSerialized] internal bool m_IsAsset;
        bool m_ActiveSelf = true;

        /// <summary>
        /// Unlike Unity, where setting tag to a name that is not in the tag list throws, this plain
        /// field takes any string, and CompareTag only compares the strings.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            Engine.Register(this);
            foreach (var c in components)
            {
                if (c != typeof(Transform) && c != typeof(RectTransform)) AddComponent(c);
            }
        }

        /// <summary>Used by Instantiate: the copy gets its transform and components afterwards.</summary>
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            transform.m_GameObject = this;
            m_Components.Add(transform);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_Components[0]; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                var p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        /// <summary>
        /// Gives the active scene in this stub whichever object is asked, unlike Unity, which gives
        /// the scene this object belongs to.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.OnActivationChanged(this, now);
        }

        internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.Needed == typeof(RectTransform)) EnsureRectTransform();
                else if (GetComponent(req.Needed) == null) AddComponent(req.Needed);
            }
            if (type == typeof(RectTransform)) { EnsureRectTransform(); return transform; }
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.m_GameObject = this;
            m_Components.Add(comp);
            Engine.OnComponentAdded(comp);
            return comp;
        }

        /// <summary>UI components need a RectTransform: the plain Transform is swapped for one.</summary>
        void EnsureRectTransform()
        {
            if (transform is RectTransform) return;
            var old = transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyFrom(old);
            m_Components[0] = rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_Children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            var all = GetComponentsInParent<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Engine.FindMethod(mb.GetType(), methodName, value == null ? -1 : 1);
                if (m == null) continue;
                received = true;
                Engine.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Active objects only, by name or by a "parent/child" path.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }
    }
}
