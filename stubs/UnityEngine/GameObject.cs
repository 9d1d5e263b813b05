// Stand-in for the engine's scene object (UnityEngine.GameObject): components, tag, activation, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject constructing;
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true, building, keepOnLoad;
        readonly Transform tr;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool building)
        {
            this.name = name;
            this.building = building;
            Runtime.objects.Add(this);
            tr = (Transform)AddComponentRaw(typeof(Transform));
        }

        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any string is taken as a tag here, while Unity throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && selfActive && !building && ((object)tr.parentT == null || tr.parentT.go.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } }
        public void SetActive(bool value) { if (selfActive == value) return; selfActive = value; Refresh(); }
        public void SetActiveRecursively(bool state)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(all);
            foreach (GameObject g in all) g.selfActive = state;
            Refresh();
        }

        internal void Collect(List<GameObject> into)
        {
            into.Add(this);
            foreach (Transform c in tr.children.ToArray()) c.go.Collect(into);
        }

        internal void Refresh()
        {
            List<GameObject> all = new List<GameObject>();
            Collect(all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour) Runtime.Refresh((MonoBehaviour)c);
        }

        /// <summary>
        /// A second Transform can be added here; Unity refuses to add a Transform to an object that
        /// already has one.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = AddComponentRaw(componentType);
            if (c is MonoBehaviour) Runtime.Refresh((MonoBehaviour)c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponentRaw(Type t)
        {
            GameObject prev = constructing;
            constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            finally { constructing = prev; }
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour) Runtime.pendingStart.Add((MonoBehaviour)c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (!c.destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : default(T); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            List<GameObject> all = new List<GameObject>();
            Collect(all);
            foreach (GameObject g in all)
                if (includeInactive || g.activeInHierarchy)
                    foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            return r.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public void SendMessage(string methodName, SendMessageOptions options) { Runtime.Send(this, methodName, null, false, options, false); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Runtime.Send(this, methodName, null, false, options, true); }

        // Active objects by name, or by path "a/b/c" ("/a/b" from a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in Runtime.objects.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.tr;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parentT;
                    ok = (object)t != null && t.go.name == parts[i];
                }
                if (ok && (!rooted || (object)t.parentT == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag)
        {
            // An undefined tag just finds nothing and gives null here, whereas Unity throws for
            // it.
            foreach (GameObject go in Runtime.objects.ToArray()) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
    }
}
