// Stand-in for the Unity engine's object model (not the engine): Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform and RectTransform. It keeps the state that the game's
// scripts read back; StandIn.Engine runs the frames, the coroutines and the scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
                return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            return Engine.Copy(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = copy is GameObject go ? go.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
                Engine.RequestDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // This stub marks the root of the target's hierarchy as kept across scene loads,
            // whatever part of that hierarchy is passed; Unity acts only on root objects and gives
            // a warning for a child.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (type.IsAssignableFrom(typeof(GameObject)))
                    found.Add(go);
                else
                    found.AddRange(go.components.Where(type.IsInstanceOfType));
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isPrefab;
        internal bool persistent;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            isPrefab = Engine.BuildingPrefab;
            Attach(new Transform());
            Engine.Register(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here: no OnEnable or OnDisable reaches the object's scripts or
            // its children, unlike Unity.
            active = value;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                Transform old = transform;
                transform = t;
                if (old != null)
                {
                    components[components.IndexOf(old)] = t;
                    t.TakeOver(old);
                    return;
                }
            }
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!isPrefab)
                Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!go.active && !includeInactive)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToList())
                Collect(child.gameObject, found, includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: setting it sends no OnEnable or OnDisable, which Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutine(routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal virtual void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            foreach (Transform child in old.children)
            {
                child.parentTransform = this;
                children.Add(child);
            }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                    return localPosition;
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                Vector3 s = parentTransform.lossyScale;
                localPosition = new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal override void TakeOver(Transform old)
        {
            base.TakeOver(old);
            if (old is RectTransform rt)
            {
                sizeDelta = rt.sizeDelta;
                pivot = rt.pivot;
            }
        }

        public Vector3 anchoredPosition3D
        {
            // Reads and writes localPosition directly, with anchors left out; Unity measures it
            // from the anchor reference point.
            get { return localPosition; }
            set { localPosition = value; }
        }
    }
}
