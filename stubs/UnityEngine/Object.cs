// Stand-in for the Unity engine (not on this machine): objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string m) : base(m) { }
    }

    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name, whereas Unity's ToString also appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) Host.QueueDestroy(obj, Time.time + t); }

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Host.Clone(original, parent, true);
            Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            Host.Wake(t.gameObject);
            return copy;
        }

        /// <summary>
        /// Takes the first match among all Host objects without checking whether it is active;
        /// Unity's FindObjectOfType skips inactive objects by default.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => Host.Objects.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfField = true, isAsset, woken;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Host.Add(this);
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform
        {
            get
            {
                if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
                return (Transform)components[0];
            }
        }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfField &&
            (components[0] is Transform t && (t.parent == null || t.parent.gameObject.activeInHierarchy));

        public void SetActive(bool value)
        {
            // Turning an object off only stores the flag and calls nothing, whereas Unity also
            // sends OnDisable to its scripts.
            if (activeSelfField == value) return;
            activeSelfField = value;
            if (value) Host.Wake(this);
        }

        public bool CompareTag(string t) => tag == t;

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && woken && activeInHierarchy) Host.Awake(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        public void SendMessage(string method, object value = null) => Host.Send(this, method, value, true);

        public static GameObject Find(string name)
        {
            // A path such as "A/B" is cut down to its last name, which then matches any active
            // object with that name anywhere; Unity instead follows the path through the
            // hierarchy.
            string n = name.Contains('/') ? name.Substring(name.LastIndexOf('/') + 1) : name;
            return Host.Objects.FirstOrDefault(g => g.name == n && g.activeInHierarchy);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        /// <summary>
        /// Only stores the flag, whereas Unity also calls OnEnable or OnDisable when a script's
        /// enabled state changes.
        /// </summary>
        public bool enabled { get => _enabled; set { _enabled = value; } }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => _parent;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }
        internal void Detach() { _parent?.children.Remove(this); _parent = null; }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public void Translate(Vector3 v) => position += rotation * v;
        public void LookAt(Transform t) => LookAt(t.position);
        public void LookAt(Vector3 p) { if (p != position) rotation = Quaternion.LookRotation(p - position); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == n);
                if (t == null) return null;
            }
            return t;
        }

        internal IEnumerable<Transform> SelfAndBelow(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (Transform c in children.ToList())
                foreach (Transform d in c.SelfAndBelow(includeInactive)) yield return d;
        }
        public new T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public new T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndBelow(includeInactive).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        public new T GetComponentInParent<T>()
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
}
