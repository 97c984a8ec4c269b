// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), which cannot run here:
// only the members that the game's scripts call, with the engine behaviour that the game over depends on, and
// StandIn, the stand-in's own frame driver that the host runs in place of the engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool m_destroyed;

        internal virtual bool Gone => m_destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsGone(a) ? IsGone(b) : !IsGone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool IsGone(Object target) => ReferenceEquals(target, null) || target.Gone;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // A copy of the original's object with copies of its components; shallow: the copy shares the child objects.
        public static T Instantiate<T>(T original) where T : Component
        {
            GameObject source = original.gameObject;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.m_active = false;
            copy.tag = source.tag;
            copy.transform.localScale = source.transform.localScale;
            foreach ( Component part in source.m_components.Skip(1) )
            {
                Component clone = (Component)part.MemberwiseClone();
                clone.gameObject = copy;
                copy.m_components.Add(clone);
            }
            copy.SetActive(source.m_active);
            return (T)copy.m_components[source.m_components.IndexOf(original)];
        }

        public static void Destroy(Object target) => Destroy(target, 0f);
        public static void Destroy(Object target, float delay) => StandIn.s_destroys.Add((target, Time.frameCount + StandIn.Steps(delay)));

        public static T FindObjectOfType<T>() where T : Component => StandIn.Components().OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        public string tag;

        public GameObject(string name)
        {
            this.name = name;
            StandIn.s_objects.Add(this);
            AddComponent<Transform>();
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)m_components[0];
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_active = value;
            StandIn.Refresh();
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component part = (Component)Activator.CreateInstance(type);
            part.gameObject = this;
            m_components.Add(part);
            StandIn.Refresh();
            return part;
        }

        /// <summary>
        /// Any string works as a tag here, and an undefined one gives null, unlike Unity, which
        /// throws for a tag that is not in its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => StandIn.s_objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Gone => m_destroyed || gameObject.m_destroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// This is a plain field here, so setting it adds no child and moves nothing, unlike
        /// Unity's parent setter, which reparents the transform.
        /// </summary>
        public Transform parent;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => StandIn.StartRoutine(this, routine);

        /// <summary>
        /// StandIn sends only Awake, Start and Update through this, so Unity's OnEnable, OnDisable,
        /// OnDestroy, LateUpdate and other messages are never called.
        /// </summary>
        internal void Call(string message)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            GetType().GetMethod(message, flags, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    // The stand-in's own frame driver, for the host: one call of Step is one frame of 1/60 s.
    public static class StandIn
    {
        class Routine
        {
            public MonoBehaviour Owner;
            public Stack<IEnumerator> Calls = new Stack<IEnumerator>();
            public int Due;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<(Object Target, int Due)> s_destroys = new List<(Object Target, int Due)>();
        static readonly List<Routine> s_routines = new List<Routine>();
        static readonly HashSet<MonoBehaviour> s_awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> s_started = new HashSet<MonoBehaviour>();

        internal static int Steps(float seconds) => (int)Math.Round(seconds / Time.deltaTime);
        internal static IEnumerable<Component> Components() => s_objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components);
        static List<MonoBehaviour> Behaviours() => Components().OfType<MonoBehaviour>().ToList();

        // Awake for what has become active; the coroutines of what is no longer active stop.
        internal static void Refresh()
        {
            s_routines.RemoveAll(routine => routine.Owner == null || !routine.Owner.gameObject.activeInHierarchy);
            foreach ( MonoBehaviour behaviour in Behaviours() )
            {
                if ( s_awoken.Add(behaviour) )
                {
                    behaviour.Call("Awake");
                }
            }
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine running = new Routine { Owner = owner };
            running.Calls.Push(routine);
            if ( Advance(running) )
            {
                s_routines.Add(running);
            }
        }

        // Runs the routine to its next wait; false when it has ended.
        static bool Advance(Routine routine)
        {
            while ( routine.Calls.Count > 0 )
            {
                IEnumerator call = routine.Calls.Peek();
                if ( !call.MoveNext() )
                {
                    routine.Calls.Pop();
                }
                else if ( call.Current is IEnumerator inner )
                {
                    routine.Calls.Push(inner);
                }
                else
                {
                    YieldInstruction wait = call.Current as YieldInstruction;
                    routine.Due = Time.frameCount + (wait == null ? 1 : wait.Steps);
                    return true;
                }
            }
            return false;
        }

        // One frame: Start and Update, the coroutines that are due, then the destroys that are due.
        // Returns how many coroutines still run.
        public static int Step()
        {
            Time.frameCount++;
            foreach ( MonoBehaviour behaviour in Behaviours().Where(b => b.enabled) )
            {
                if ( s_started.Add(behaviour) )
                {
                    behaviour.Call("Start");
                }
                behaviour.Call("Update");
            }
            foreach ( Routine routine in s_routines.ToList() )
            {
                if ( routine.Due <= Time.frameCount && s_routines.Contains(routine) && !Advance(routine) )
                {
                    s_routines.Remove(routine);
                }
            }
            foreach ( (Object Target, int Due) pending in s_destroys.Where(d => d.Due <= Time.frameCount).ToList() )
            {
                s_destroys.Remove(pending);
                pending.Target.m_destroyed = true;
                if ( pending.Target is Component part )
                {
                    part.gameObject.m_components.Remove(part);
                }
                // Objects whose transform.parent is the destroyed object stay in the list and only
                // turn inactive through activeInHierarchy, whereas Unity destroys the children
                // with their parent.
                s_objects.Remove(pending.Target as GameObject);
            }
            Refresh();
            return s_routines.Count;
        }

        // Forgets every object, routine and loaded scene, for the next run.
        public static void Reset()
        {
            s_objects.ForEach(o => o.m_destroyed = true);
            s_objects.Clear();
            s_destroys.Clear();
            s_routines.Clear();
            s_awoken.Clear();
            s_started.Clear();
            SceneManagement.SceneManager.s_scenes.Clear();
        }
    }

    public class YieldInstruction
    {
        internal int Steps = 1;
    }

    /// <summary>
    /// This waits one whole Step here, like a null yield, while Unity resumes it at the end of the
    /// same frame.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds) => Steps = Math.Max(1, StandIn.Steps(seconds));
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds)
        {
        }
    }

    public static class Time
    {
        /// <summary>
        /// It is fixed at 1/60 s, so WaitForSeconds and Destroy delays count whole Steps, while
        /// Unity's is the measured time of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        static int s_pressedFrame = -1;

        // Stand-in for a player's tap: the mouse is down during the next frame.
        public static void Press() => s_pressedFrame = Time.frameCount + 1;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_pressedFrame == Time.frameCount;
        /// <summary>
        /// This is true only on the press frame here, while Unity's stays true for as long as the
        /// button is held.
        /// </summary>
        public static bool GetMouseButton(int button) => GetMouseButtonDown(button);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public struct Keyframe
    {
        public float time, value;

        /// <summary>
        /// The tangents are dropped, so AnimationCurve is linear, while Unity keeps them and shapes
        /// the curve between keys with them.
        /// </summary>
        public Keyframe(float time, float value, float inTangent, float outTangent) => (this.time, this.value) = (time, value);
    }

    // Linear between its keys.
    public class AnimationCurve
    {
        readonly Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys) => m_keys = keys;

        public float Evaluate(float time)
        {
            int next = 1;
            while ( next < m_keys.Length - 1 && m_keys[next].time < time )
            {
                next++;
            }
            Keyframe from = m_keys[next - 1], to = m_keys[next];
            return from.value + (to.value - from.value) * Mathf.Clamp01((time - from.time) / (to.time - from.time));
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1080 by 1920 and writable here, while Unity's are read-only and give
        /// the real screen size.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public class Sprite : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color;
        public int resizeTextMinSize, resizeTextMaxSize;
    }

    public class Image : Component
    {
        public Color color;
        public Sprite sprite;
        public bool raycastTarget = true;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action m_listeners;

            public void AddListener(Action call) => m_listeners += call;
            public void Invoke() => m_listeners?.Invoke();
        }

        // Stand-in for a player's tap on the button: nothing happens unless it is shown and interactable.
        public void Click()
        {
            if ( interactable && gameObject.activeInHierarchy )
            {
                onClick.Invoke();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name;
    }

    // The names of the loaded scenes: the scenes themselves are not written.
    public static class SceneManager
    {
        internal static readonly List<string> s_scenes = new List<string>();

        public static Scene GetSceneAt(int index)
        {
            return new Scene { name = s_scenes[index] };
        }

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);

        public static void LoadScene(string name, LoadSceneMode mode)
        {
            // Loading here only records the name, at once, while Unity loads at the next frame
            // and, in Single mode, destroys the current scene's objects.
            if ( mode == LoadSceneMode.Single )
            {
                s_scenes.Clear();
            }
            s_scenes.Add(name);
        }
    }
}
