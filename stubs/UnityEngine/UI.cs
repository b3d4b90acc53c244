// Stand-in for the Unity engine's UI parts (not the engine): UnityEngine.UI Text, Image and Button,
// UnityEngine.Events UnityAction/UnityEvent, and the namespaces that the game's using lines name
// (UnityEngine.SceneManagement, UnityEngine.SocialPlatforms). Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        // Calls wired in a scene or prefab: a copy made by Instantiate points them at the copied targets.
        readonly List<KeyValuePair<Object, System.Action<Object>>> persistent = new List<KeyValuePair<Object, System.Action<Object>>>();

        /// <summary>The host's wiring of a scene: calls <paramref name="call"/> on <paramref name="target"/>.</summary>
        public void AddPersistentListener<T>(T target, System.Action<T> call) where T : Object
        {
            persistent.Add(new KeyValuePair<Object, System.Action<Object>>(target, o => call((T)o)));
        }

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        internal UnityEvent Copy(System.Func<object, object> remap)
        {
            UnityEvent copy = new UnityEvent();
            foreach (var call in persistent)
                copy.persistent.Add(new KeyValuePair<Object, System.Action<Object>>((Object)remap(call.Key), call.Value));
            return copy;
        }

        public void Invoke()
        {
            foreach (var call in persistent.ToArray())
                call.Value(call.Key);
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Present for the using line only; scenes load through Application.LoadLevel.</summary>
    public static class SceneManager
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Present for the using line only.</summary>
    public interface ILocalUser
    {
    }
}
