// Stand-in for the Unity engine's parts that draw, play or animate (not the engine): they keep
// only the state that the game's scripts read back, and draw, play and send nothing.
// Renderer/Material, ParticleSystem, Animator, the audio parts, Camera, Canvas, CanvasGroup,
// Sprite, RectTransformUtility and the IMGUI pieces that GUILayoutx calls.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1;
        public float startSpeed = 1;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime;

        public bool IsName(string name)
        {
            return stateName == name;
        }
    }

    /// <summary>An event of an animation clip: once the state played (or the bool set true) named
    /// stateName has run for time seconds, functionName is called on the object's scripts.</summary>
    public class AnimationEvent
    {
        public string stateName;
        public float time;
        public string functionName;
    }

    /// <summary>Remembers the state last played; its normalized time runs one unit a second.</summary>
    public class Animator : Behaviour
    {
        public List<AnimationEvent> events = new List<AnimationEvent>();
        AnimatorStateInfo current;
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly List<KeyValuePair<float, string>> pending = new List<KeyValuePair<float, string>>();

        void Schedule(int trigger)
        {
            foreach (AnimationEvent e in events.Where(e => StringToHash(e.stateName) == trigger))
                pending.Add(new KeyValuePair<float, string>(e.time, e.functionName));
        }

        public string CurrentState
        {
            get { return current.stateName; }
        }

        public static int StringToHash(string name)
        {
            // Uses string.GetHashCode, which .NET randomizes for each process, so ids change
            // between runs and do not match Unity's hashes.
            return name.GetHashCode();
        }

        public void Play(string stateName)
        {
            // Always restarts at time 0; Unity's default time leaves a state that is already
            // playing where it is.
            Play(stateName, -1, 0);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            current = new AnimatorStateInfo { stateName = stateName, normalizedTime = normalizedTime };
            Schedule(StringToHash(stateName));
        }

        public void Stop()
        {
            current = new AnimatorStateInfo();
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
            if (value)
                Schedule(id);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored because this stub keeps a single state for all layers.
            return current;
        }

        void Update()
        {
            current.normalizedTime += Time.deltaTime;
            for (int i = 0; i < pending.Count; i++)
            {
                float left = pending[i].Key - Time.deltaTime;
                if (left > 0)
                {
                    pending[i] = new KeyValuePair<float, string>(left, pending[i].Value);
                    continue;
                }
                string functionName = pending[i].Value;
                pending.RemoveAt(i--);
                Engine.SendMessage(gameObject, functionName);
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Engine.PlayedClips.Add(clip == null ? name : clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            // Only records and logs the clip name, whereas Unity creates a temporary object with
            // an AudioSource to play the clip.
            Engine.PlayedClips.Add(clip.name);
            Debug.Log("sound: " + clip.name);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Ignores enabled, whereas Unity returns the first enabled camera tagged MainCamera.
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // cam, rotation and scale are ignored, and the rectangle comes from position,
            // sizeDelta and pivot alone; Unity maps the point through the camera.
            Vector3 p = rect.position;
            Vector2 size = rect.sizeDelta;
            return new Rect(p.x - size.x * rect.pivot.x, p.y - size.y * rect.pivot.y, size.x, size.y).Contains(screenPoint);
        }
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public string name;
        public float fixedHeight = 20;

        public static implicit operator GUIStyle(string styleName)
        {
            return new GUIStyle { name = styleName };
        }

        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
        }

        public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
        }
    }

    /// <summary>Stacks rows of one width from the top; the host starts a new layout with each event.</summary>
    public static class GUILayoutUtility
    {
        internal static float nextRowY;
        public static float width = 200;

        public static Rect GetRect(GUIContent content, GUIStyle style)
        {
            Rect r = new Rect(0, nextRowY, width, style.fixedHeight);
            nextRowY += style.fixedHeight;
            return r;
        }
    }

    public enum EventType
    {
        MouseDown,
        MouseUp,
        Repaint,
        Layout,
        Used
    }

    public class Event
    {
        static Event currentEvent;

        public EventType type;
        public Vector2 mousePosition;
        public int clickCount;

        public static Event current
        {
            get { return currentEvent; }
            set
            {
                currentEvent = value;
                GUILayoutUtility.nextRowY = 0;
            }
        }

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
