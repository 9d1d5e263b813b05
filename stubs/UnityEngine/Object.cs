// Stand-in for the engine's base object (UnityEngine.Object): names, ids, null semantics of destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed, dying;
        string objName = "";

        public string name
        {
            get { Component c = this as Component; return c != null && (object)c.go != null ? c.go.name : objName; }
            set { Component c = this as Component; if (c != null && (object)c.go != null) c.go.name = value; else objName = value; }
        }

        public int GetInstanceID() { return instanceId; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !Alive(this); }
        public override int GetHashCode() { return instanceId; }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            // Any two dead or null objects compare equal here, even two distinct destroyed ones;
            // Unity checks liveness only when one side is a real null reference and otherwise
            // compares instance ids, so two distinct destroyed objects are unequal there.
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Runtime.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.t + Math.Max(0f, t)));
        }
        public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).go : null);
            if (Alive(go)) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject go in Runtime.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, default(Vector3), default(Quaternion)); }

        // Copy of a hierarchy: each component is a new instance (initialisers run); game scripts get their serialized
        // (public) fields, engine components all their fields; references into the hierarchy point at the copies.
        static Object Clone(Object original, bool placed, Vector3 pos, Quaternion rot)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (srcGo == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<GameObject> srcs = new List<GameObject>();
            srcGo.Collect(srcs);
            foreach (GameObject s in srcs)
            {
                GameObject d = new GameObject(s.name, s == srcGo);
                d.tag = s.tag; d.selfActive = s.selfActive;
                map[s] = d; map[s.transform] = d.transform;
                d.transform.lp = s.transform.lp; d.transform.lr = s.transform.lr; d.transform.ls = s.transform.ls;
                if (s != srcGo) d.transform.SetParentRaw((Transform)map[s.transform.parentT]);
                foreach (Component c in s.components)
                    if (!(c is Transform) && !c.destroyed) map[c] = d.AddComponentRaw(c.GetType());
            }
            foreach (GameObject s in srcs)
                foreach (Component c in s.components)
                    if (!(c is Transform) && !c.destroyed) CopyFields(c, map[c], map, c.GetType().Assembly == typeof(Object).Assembly);
            GameObject root = (GameObject)map[srcGo];
            root.name = srcGo.name + "(Clone)";
            root.transform.position = placed ? pos : srcGo.transform.position;
            root.transform.rotation = placed ? rot : srcGo.transform.rotation;
            root.transform.localScale = srcGo.transform.localScale;
            root.building = false;
            root.Refresh();
            return (Object)map[original];
        }

        static readonly HashSet<Type> bookkeeping = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(GameObject), typeof(Transform) };
        static readonly object Skip = new object();

        static object NewInstance(Type t)
        {
            if (t.IsArray) return null;
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ci != null) return ci.Invoke(null);
            object o = RuntimeHelpers.GetUninitializedObject(t);
            if (o is Object) ((Object)o).instanceId = ++nextId;
            return o;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool engine)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (bookkeeping.Contains(t)) continue;
                bool engineType = engine || t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields of game scripts are skipped here even when marked
                    // [SerializeField], unlike Unity, whose copy carries those fields over.
                    if (!engineType && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic)) continue;
                    object v = CopyValue(f.GetValue(src), map, engineType);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engine)
        {
            // A null field stays null in the copy here; Unity's serializer gives a null field of a
            // serializable plain class a new default instance in the copy.
            if (v == null) return null;
            object m;
            if (map.TryGetValue(v, out m)) return m;
            Type t = v.GetType();
            if (v is Object || v is string || t.IsValueType || t.IsPointer) return v;
            if (v is Delegate) return engine ? v : Skip;
            Array a = v as Array;
            if (a != null)
            {
                if (a.Rank != 1) return engine ? a.Clone() : Skip;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, engine); na.SetValue(e == Skip ? a.GetValue(i) : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) { object c = CopyValue(e, map, engine); nl.Add(c == Skip ? e : c); }
                return nl;
            }
            bool ours = t.Assembly == typeof(Object).Assembly;
            if (engine && v is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in (IDictionary)v) { object c = CopyValue(e.Value, map, engine); nd[e.Key] = c == Skip ? e.Value : c; }
                return nd;
            }
            if (ours || t.IsDefined(typeof(SerializableAttribute), false) && !engine)
            {
                object n = NewInstance(t);
                // Registering the copy in the map lets every later reference to the same source
                // object reuse it, so shared instances stay shared; Unity's serializer copies a
                // plain serializable class per field, giving each field its own copy.
                map[v] = n;
                CopyFields(v, n, map, engine || ours);
                return n;
            }
            return engine ? v : Skip;
        }
    }
}
