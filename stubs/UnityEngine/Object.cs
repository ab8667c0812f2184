// Stands in for the Unity engine: Object (null when destroyed), Instantiate's deep copy, Destroy, finds and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string m_name;
        public virtual string name { get => m_name; set => m_name = value; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copy(original, position, rotation);

        public static void Destroy(Object obj) => Host.Destroy(obj);

        // A component stands for its GameObject; the root of the hierarchy is kept.
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            // Unity honours DontDestroyOnLoad only for a root GameObject or a component on one,
            // and logs a warning otherwise. Here a call on a child moves its whole root hierarchy
            // into the kept scene.
            if (g) g.transform.root.gameObject.scene = Host.KeptScene;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Host.objects.Where(g => g && g.activeInHierarchy).Cast<T>().ToArray();
            return Host.comps.Where(c => c && c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        }

        // Copies the whole hierarchy; fields point at the copies where they pointed inside it.
        static Object Copy(Object original, Vector3? position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = Clone(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (a, b) in pairs) CopyFields(a, b, a.GetType(), map);
            if (position != null)
            {
                root.transform.localPosition = position.Value;
                root.transform.localRotation = rotation;
            }
            foreach (var g in root.Tree()) foreach (var c in g.components.ToArray()) Host.Wake(c);
            return original is Component oc ? (Object)map[oc] : root;
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, m_active = src.m_active };
            Transform s = src.transform, t = g.transform;
            map[src] = g;
            map[s] = t;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            if (parent is not null) { t.m_parent = parent; parent.children.Add(t); }
            foreach (var c in src.components)
                if (!(c is Transform)) { var n = g.AddRaw(c.GetType()); map[c] = n; pairs.Add((c, n)); }
            foreach (var ch in s.children.ToArray()) Clone(ch.gameObject, t, map, pairs);
            return g;
        }

        static readonly object Skip = new object();

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var ty = type; ty != null && ty != typeof(Component) && ty != typeof(object); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    var v = CopyValue(f.GetValue(from), map, false);
                    if (v != Skip) f.SetValue(to, v);
                }
        }

        // Objects by reference (remapped), arrays by value; a field of another class keeps the copy's own value.
        static object CopyValue(object v, Dictionary<object, object> map, bool element)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, true), i);
                    return na;
            }
            // Unity deep-copies serializable class and List fields. Here any reference value other
            // than an Object, string or array returns Skip, so the clone keeps what its own
            // initializer made. Such a value inside an array is shared with the original.
            return v.GetType().IsValueType || element ? v : Skip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// Derives straight from Attribute here; Unity's HeaderAttribute and RangeAttribute derive
        /// from PropertyAttribute.
        /// </summary>
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class UnityException : Exception { }
}
