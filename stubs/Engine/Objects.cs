// Stand-in for the game engine's objects: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, position, rotation);
        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault(c => c);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isPrefab;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was == activeInHierarchy || isPrefab) return;
            foreach (var c in Subtree().SelectMany(g => g.components).ToList())
                if (value) Engine.Wake(c);
                else Engine.Disable(c);
        }

        internal IEnumerable<GameObject> Subtree() => new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Subtree()));

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && !isPrefab) Engine.Wake(c);
            return c;
        }

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            Subtree().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        public bool CompareTag(string t) => tag == t;
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                if (!value) Engine.Disable(this);
                _enabled = value;
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool dead;
    }

    /// <summary>Position, rotation and scale; a child follows its parent's position, z rotation and scale.</summary>
    public class Transform : Component
    {
        Vector3 localPos, localEuler, scale = Vector3.one;
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Vector3 lossyScale => _parent == null ? scale : Mul(_parent.lossyScale, scale);
        float parentZ => _parent == null ? 0 : _parent.eulerAngles.z;

        public Vector3 position
        {
            get => _parent == null ? localPos : _parent.TransformPoint(localPos);
            set => localPos = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => localEuler + new Vector3(0, 0, parentZ);
            set => localEuler = value - new Vector3(0, 0, parentZ);
        }

        public Vector3 localEulerAngles
        {
            get => new Vector3(Wrap(localEuler.x), Wrap(localEuler.y), Wrap(localEuler.z));
            set => localEuler = value;
        }

        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform p)
        {
            Vector3 pos = position, euler = eulerAngles, lossy = lossyScale;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            position = pos;
            eulerAngles = euler;
            scale = p == null ? lossy : Div(lossy, p.lossyScale);
        }

        public void Rotate(Vector3 axis, float angle) => localEuler += axis * angle;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = Mul(lossyScale, p);
            float a = eulerAngles.z * Mathf.PI / 180, cos = (float)Math.Cos(a), sin = Mathf.Sin(a);
            return position + new Vector3(s.x * cos - s.y * sin, s.x * sin + s.y * cos, s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position;
            float a = -eulerAngles.z * Mathf.PI / 180, cos = (float)Math.Cos(a), sin = Mathf.Sin(a);
            return Div(new Vector3(d.x * cos - d.y * sin, d.x * sin + d.y * cos, d.z), lossyScale);
        }

        static float Wrap(float a) => ((a % 360) + 360) % 360;
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));
        static float D(float a, float b) => b == 0 ? 0 : a / b;
    }
}
