// A plain stand-in for the Unity engine: objects, components and the script base classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool Gone(Object o) => o is null || o.destroyed;
        // As in Unity, a destroyed object equals null and is false.
        public static implicit operator bool(Object o) => !Gone(o);
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be copied here, and a component passed in fails the cast,
            // whereas Unity clones the component's whole object and returns the copied component.
            var copy = EngineLoop.Copy((GameObject)original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
        // Destroyed at the end of the frame in which t seconds have passed.
        public static void Destroy(Object obj, float t = 0) => EngineLoop.doomed.Add((obj, Time.time + t));
        public static void DestroyObject(Object obj, float t = 0) => Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) =>
            ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject.ddol = true;
        public static T FindObjectOfType<T>() where T : Object =>
            EngineLoop.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c is not null);
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool ddol, asset;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            EngineLoop.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            EngineLoop.Awaken(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            c.Added();
            if (c is MonoBehaviour) EngineLoop.Awaken(this);
            return c;
        }
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        // Active objects only, this one first, depth first.
        public T[] GetComponentsInChildren<T>() =>
            !activeInHierarchy ? new T[0] : components.OfType<T>()
                .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList()) found |= EngineLoop.Send(mb, methodName);
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) => EngineLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void Added() { }
    }

    // Positions and scales follow the parents; rotations only add up (the game turns things about z alone).
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // The local values stay as they are.
        public Transform parent
        {
            get => parentT;
            // Unity's parent setter instead keeps the world position, rotation and scale by
            // recomputing the local values.
            set { parentT?.children.Remove(this); parentT = value; value?.children.Add(this); }
        }
        public Transform root => parentT is null ? this : parentT.root;
        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition);
            set
            {
                if (parentT is null) { localPosition = value; return; }
                Vector3 d = value - parentT.position, s = parentT.lossyScale;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }
        public Quaternion rotation
        {
            get => parentT is null ? localRotation : Quaternion.Euler(parentT.rotation.euler + localRotation.euler);
            set => localRotation = parentT is null ? value : Quaternion.Euler(value.euler - parentT.rotation.euler);
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    // Message methods (Awake, Start, Update, ...) are found by name; EngineLoop calls them.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => EngineLoop.invokes.Add(new EngineLoop.Call(this, methodName, Time.time + time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineLoop.invokes.Add(new EngineLoop.Call(this, methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => EngineLoop.invokes.RemoveAll(c => ReferenceEquals(c.mb, this));
        public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(c => ReferenceEquals(c.mb, this) && c.method == methodName);
        /// <summary>
        /// Returns nothing here, while Unity returns a Coroutine handle for the running routine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => EngineLoop.Step(this, routine);
        public static void print(object message) => Debug.Log(message);
    }
}
