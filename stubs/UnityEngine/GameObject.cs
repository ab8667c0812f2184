// Stands in for the Unity engine: GameObject, Component and Transform (hierarchy, local and world placement).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_active = true;
        internal readonly bool isAsset;
        internal int scene;
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        /// <summary>
        /// While Host.BuildingPrefabs is set, a new object becomes an asset that belongs to no
        /// scene. In Unity this constructor always makes a scene object.
        /// </summary>
        public GameObject(string name) : this(name, Host.BuildingPrefabs) { }

        // An asset (a prefab built by the host) is in no scene and gets no messages.
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            scene = Host.TargetScene;
            transform = (Transform)AddRaw(typeof(Transform));
            if (!asset) Host.objects.Add(this);
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (!isAsset) Host.comps.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var c = AddRaw(componentType);
            Host.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray();

        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.m_parent is null || transform.m_parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            Host.RefreshTree(this);
        }

        // Calls the method on every behaviour of this object that has it (disabled ones too), as Unity does.
        public void SendMessage(string methodName, object value = null)
        {
            if (!this || !activeInHierarchy) return;
            bool found = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) found |= Host.Call(mb, methodName, value);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Only an exact name match is found here. Unity's GameObject.Find also accepts a
        /// slash-separated path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        /// <summary>
        /// Any tag string is accepted here, and an unknown one simply finds nothing. Unity throws
        /// for a tag that is not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.objects.FirstOrDefault(g => g && g.activeInHierarchy && g.tag == tag);

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var ch in transform.children.ToArray())
                foreach (var g in ch.gameObject.Tree()) yield return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root => m_parent is null ? this : m_parent.root;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // A direct child by name.
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        /// <summary>
        /// Both lookups here take only a direct child's name. Unity's Transform.Find also follows a
        /// slash-separated path to a deeper descendant.
        /// </summary>
        public Transform FindChild(string name) => Find(name);

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, m_parent)) return;
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            m_parent?.children.Remove(this);
            m_parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                localScale = parent is null ? s : Div(s, parent.lossyScale);
            }
            Host.RefreshTree(gameObject);
        }

        public Vector3 position
        {
            get => m_parent is null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent is null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent is null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = (localRotation * Quaternion.Euler(xAngle, yAngle, zAngle)).normalized;

        public Vector3 TransformPoint(Vector3 p)
        {
            p = localPosition + localRotation * Vector3.Scale(localScale, p);
            return m_parent is null ? p : m_parent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent is not null) p = m_parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}
