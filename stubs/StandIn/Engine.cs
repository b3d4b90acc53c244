// The host's side of the engine stand-in (its own class, not the engine's): it steps frames
// (Start, Update, coroutines, Invoke, pending destroys, a pending scene load), keeps the scene
// builders and the named prefabs, marks prefabs, and takes the input of the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> behaviours = new List<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

        internal static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        internal static bool BuildingPrefab;
        public static string PendingScene { get; internal set; }

        public static readonly List<string> PlayedClips = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool LogToConsole = true;
        public static bool QuitRequested { get; internal set; }
        public static string CurrentScene { get; private set; }

        /// <summary>Empties the world: objects, prefabs, scenes, input, services and the loaded PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            started.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            scenes.Clear();
            Resources.Clear();
            PlayedClips.Clear();
            Errors.Clear();
            PendingScene = null;
            CurrentScene = null;
            QuitRequested = false;
            Time.deltaTime = 0;
            Time.realtimeSinceStartup = 0;
            ClearInput();
            Input.acceleration = Vector3.zero;
            Event.current = null;
            UnityEngine.Random.generator = new System.Random(0);
            PlayerPrefs.Unload();
            UnityEngine.Analytics.Analytics.SentEvents.Clear();
            GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();
            UnityEngine.Advertisements.Advertisement.SetReadyForTest(false);
            Facebook.Unity.FB.Reset();
        }

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        /// <summary>Registers an asset that Resources.Load finds by this name.</summary>
        public static void RegisterResource(string name, Object asset)
        {
            Resources[name] = asset;
        }

        /// <summary>Builds a prefab: its objects are not in the scene and get no Awake, Start or Update.</summary>
        public static T Prefab<T>(Func<T> build)
        {
            BuildingPrefab = true;
            try
            {
                return build();
            }
            finally
            {
                BuildingPrefab = false;
            }
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        /// <summary>The device tilt, kept until set again.</summary>
        public static void SetAcceleration(Vector3 tilt)
        {
            Input.acceleration = tilt;
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.frameTouches = touches;
        }

        static void ClearInput()
        {
            Input.frameTouches = new Touch[0];
            Input.keysDown.Clear();
            Input.mouseDown = false;
            Input.mouseUp = false;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => !go.isPrefab && !go.destroyed && go.activeInHierarchy).ToList();
        }

        /// <summary>Every scene object that is not destroyed, active or not.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(go => !go.isPrefab && !go.destroyed).ToList();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Awake(Component c)
        {
            if (c is Behaviour)
                behaviours.Add(c);
            Call(c, "Awake");
        }

        static MethodInfo Find(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            return m;
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Errors.Add(error);
                Console.Error.WriteLine(error);
            }
        }

        /// <summary>
        /// A Start or other message declared as IEnumerator is invoked, and the enumerator it
        /// returns is dropped, so its body never runs, unlike Unity, which runs such a method as a
        /// coroutine.
        /// </summary>
        static void Call(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m != null)
                Guard(() => m.Invoke(c, null));
        }

        static bool Running(Component c)
        {
            return !c.destroyed && !c.gameObject.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        internal static void SendMessage(GameObject go, string methodName)
        {
            // A method name that no component has is passed over in silence, while Unity's
            // SendMessage logs an error by default when it finds no receiver.
            foreach (Component c in go.components.OfType<MonoBehaviour>().ToList())
                Call(c, methodName);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            bool more = false;
            Guard(() => more = routine.MoveNext());
            if (more)
                coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            coroutines.Remove(co);
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            // A method name that is not found gives an invoke that does nothing when due, while
            // Unity logs an error that the method could not be called.
            MethodInfo m = Find(owner.GetType(), methodName);
            invokes.Add(new KeyValuePair<float, Action>(time, () =>
            {
                if (owner != null && m != null)
                    m.Invoke(owner, null);
            }));
        }

        public static int PendingInvokes
        {
            get { return invokes.Count; }
        }

        /// <summary>Running behaviours whose Start has not been called yet.</summary>
        public static int PendingStarts
        {
            get { return behaviours.Count(c => !started.Contains(c) && Running(c)); }
        }

        /// <summary>Calls a message such as OnApplicationQuit on every running behaviour.</summary>
        public static void SendMessageToAll(string methodName)
        {
            foreach (Component c in behaviours.ToList())
            {
                if (Running(c))
                    Call(c, methodName);
            }
        }

        internal static void RequestDestroy(Object obj)
        {
            pendingDestroys.Add(obj);
        }

        /// <summary>Runs one frame of FrameTime seconds.</summary>
        public static void Step()
        {
            // Both clocks advance by exactly FrameTime each step, whatever time has passed, while
            // in Unity deltaTime and realtimeSinceStartup follow real time.
            Time.deltaTime = FrameTime;
            Time.realtimeSinceStartup += FrameTime;

            foreach (Component c in behaviours.ToList())
            {
                if (!started.Contains(c) && Running(c))
                {
                    started.Add(c);
                    Call(c, "Start");
                }
            }
            foreach (Component c in behaviours.ToList())
            {
                if (started.Contains(c) && Running(c))
                    Call(c, "Update");
            }
            // Whatever a routine yields, a WaitForSeconds or a nested coroutine included, it
            // resumes on the next step, so WaitForSeconds(2) waits one frame here where Unity
            // waits two seconds.
            foreach (Coroutine co in coroutines.ToList())
            {
                bool more = false;
                if (Running(co.owner) && coroutines.Contains(co))
                    Guard(() => more = co.routine.MoveNext());
                if (!more)
                    coroutines.Remove(co);
            }
            for (int i = 0; i < invokes.Count; i++)
            {
                float left = invokes[i].Key - FrameTime;
                if (left > 0)
                {
                    invokes[i] = new KeyValuePair<float, Action>(left, invokes[i].Value);
                    continue;
                }
                Action call = invokes[i].Value;
                invokes.RemoveAt(i--);
                Guard(call);
            }
            foreach (Object obj in pendingDestroys.ToList())
                DestroyNow(obj);
            pendingDestroys.Clear();
            ClearInput();

            if (PendingScene != null)
                LoadScene();
        }

        static void LoadScene()
        {
            string name = PendingScene;
            PendingScene = null;
            // The old scene's root objects go before the name is looked up, so an unknown name
            // leaves an empty scene, while Unity logs an error and keeps the scene it has.
            foreach (GameObject go in objects.ToList())
            {
                if (!go.isPrefab && !go.destroyed && go.transform.parent == null && !go.persistent)
                    DestroyNow(go);
            }
            CurrentScene = name;
            Action builder;
            if (scenes.TryGetValue(name, out builder))
                builder();
            else
                Debug.Log("No scene named " + name);
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components)
                    c.destroyed = true;
                go.destroyed = true;
                go.transform.SetParent(null, false);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            if (obj is Component || obj is GameObject)
            {
                behaviours.RemoveAll(b => b.destroyed);
                coroutines.RemoveAll(co => co.owner.destroyed);
            }
        }

        /// <summary>Deep-copies a GameObject with its children and components; fields that point inside the
        /// copied hierarchy are pointed at the copies. For a component, returns the same component of the copy.</summary>
        internal static T Copy<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var created = new List<Component>();
            bool wasBuilding = BuildingPrefab;
            BuildingPrefab = false;
            GameObject copy = CopyObject(source, map, created);
            BuildingPrefab = wasBuilding;
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            }
            // Awake runs on every copied component even when its object is inactive, while Unity
            // calls Awake only once the object becomes active.
            foreach (Component c in created)
                Awake(c);
            return (T)map[original];
        }

        static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map, List<Component> created)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = go;
            if (source.transform is RectTransform)
                go.AddComponent<RectTransform>();
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (go.transform is RectTransform rt)
            {
                rt.sizeDelta = ((RectTransform)source.transform).sizeDelta;
                rt.pivot = ((RectTransform)source.transform).pivot;
            }
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
                created.Add(nc);
            }
            foreach (Transform child in source.transform.children.ToList())
                CopyObject(child.gameObject, map, created).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // As the engine does: only the serialized fields are copied, the rest start anew.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsStatic)
                        f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o && map.TryGetValue(o, out mapped))
                return mapped;
            if (value is Material m)
                return new Material { color = m.color };
            if (value is UnityEngine.Events.UnityEvent e)
                return e.Copy(o => Remap(o, map));
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            return value;
        }
    }
}
