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

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        internal UnityEvent Copy()
        {
            UnityEvent copy = new UnityEvent();
            copy.listeners.AddRange(listeners);
            return copy;
        }

        public void Invoke()
        {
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
