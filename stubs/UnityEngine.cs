// Stand-in for the Unity engine (UnityEngine), which cannot run here: only the members the game's
// scripts call, plus Engine, the host's part that holds the scene and plays the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only GameObjects can be destroyed here, since a component fails the cast, while Unity
        /// removes just that component. As in Unity, the object goes at the end of the frame, here
        /// in EndFrame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

        // Copies the object and its components (fields copied as they are) into the scene.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject;
            var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
            copy.transform.position = position;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                // The copy ignores rotation, and each cloned component keeps the original's field
                // values as they are. References to the source's own components therefore still
                // point at the source, where Unity would remap them to the copy.
                copy.Attach((Component)component.MemberwiseClone());
            }
            return copy as T;
        }

        /// <summary>
        /// This also finds components of inactive objects, which Unity's FindObjectsOfType leaves
        /// out.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.scene.SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public readonly List<Component> components = new List<Component>();
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.scene.Add(this);
        }

        /// <summary>
        /// Only the flag changes here; Unity would also send OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            (component as MonoBehaviour)?.Call("OnEnable");
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public static GameObject FindWithTag(string tag) => Engine.scene.FirstOrDefault(o => o.activeSelf && o.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        // Calls the named method, private ones too, on every behaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
                behaviour.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invoke { behaviour = this, methodName = methodName, due = Time.time + time, repeatRate = repeatRate });

        internal void Call(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    // The host's part: the scene and its frames.
    public static class Engine
    {
        public class Invoke
        {
            public MonoBehaviour behaviour;
            public string methodName;
            public float due, repeatRate;
        }

        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();

        // Start once before a behaviour's first update, then FixedUpdate, Update and the invokes
        // that fall due; at the end, Time.time advances by Time.deltaTime.
        public static void Frame()
        {
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var method in new[] { "FixedUpdate", "Update" })
                foreach (var behaviour in Behaviours().Where(b => b.started))
                    behaviour.Call(method);
            foreach (var invoke in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invoke.due += invoke.repeatRate;
                invoke.behaviour.Call(invoke.methodName);
            }
            EndFrame();
            Time.time += Time.deltaTime;
        }

        static MonoBehaviour[] Behaviours() => scene.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();

        // Key presses and releases end, and destroyed objects leave the scene with their invokes.
        public static void EndFrame()
        {
            Input.down.Clear();
            Input.up.Clear();
            scene.RemoveAll(destroyed.Contains);
            invokes.RemoveAll(i => destroyed.Contains(i.behaviour.gameObject));
            destroyed.Clear();
        }
    }

    public class Rigidbody2D : Component
    {
        public float angularVelocity;
        public Vector2 velocity;
        public float drag;

        /// <summary>
        /// Torque goes straight into angularVelocity with no inertia, time step or simulation, so a
        /// torque of 50 gives exactly 50. Unity turns torque into acceleration over the physics
        /// step.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque;
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
    }

    public class HingeJoint2D : Component
    {
        public JointMotor2D motor;
        public bool useMotor;
    }

    public class Collider2D : Component
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    // Reports what it plays: played lists each clip started, isPlaying whether one still sounds.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying;
        public List<AudioClip> played = new List<AudioClip>();

        public void Play()
        {
            isPlaying = true;
            played.Add(clip);
        }

        public void PlayOneShot(AudioClip oneShot) => played.Add(oneShot);

        public void Stop() => isPlaying = false;
    }

    public enum KeyCode
    {
        C,
        Z,
        LeftArrow,
        RightArrow
    }

    // Key presses and releases last the frame they are set in.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool held) => (held ? down : up).Add(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    // Links are reported, not opened: lastOpenedURL holds the latest.
    public static class Application
    {
        /// <summary>
        /// This is a fixed identifier, unlike Unity, which gives the build's own.
        /// </summary>
        public static string identifier => "com.unity.standin";
        public static int targetFrameRate;
        public static string lastOpenedURL;

        public static void OpenURL(string url) => lastOpenedURL = url;
    }

    // No assets ship, so nothing is found.
    public static class Resources
    {
        public static Object Load(string path) => null;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static int GetInt(string key) => ints.TryGetValue(key, out var value) ? value : 0;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public Image image => GetComponent<Image>();
    }
}
