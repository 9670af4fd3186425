// Stand-in for the Unity engine: only the members that the game's scripts and the example call,
// so that the scripts build and run on .NET. Not a rebuilt engine: no rendering, physics or audio;
// a host (the example) sends the engine's messages and plays the physics' part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Takes effect at once: the object leaves the scene list and tests false straight away,
        /// whereas Unity destroys it at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            GameObject.scene.Remove(obj as GameObject);
        }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        // Active objects only; the array is made with the asked element type.
        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = GameObject.scene.Where(g => g.activeInHierarchy)
                .SelectMany<GameObject, Object>(g => type == typeof(GameObject) ? new[] { g } : g.components.Where(type.IsInstanceOfType)).ToArray();
            Array result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // The object itself first, then its children in order, depth first.
        public T[] GetComponentsInChildren<T>() =>
            gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Console.WriteLine(message);
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => scene.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        // Calls the method, private or public, on each enabled script of this object that has it.
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no script has is skipped silently, whereas Unity by default logs an
            // error for a message with no receiver.
            foreach (var script in components.OfType<Behaviour>().Where(b => b.enabled).ToArray())
            {
                var method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(script, value == null ? null : new[] { value });
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        // Turns the object's forward (z) axis toward the point.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            rotation.q = System.Numerics.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(d.x, d.z), -MathF.Asin(d.y / d.magnitude), 0);
        }

        // Moves in the object's own space.
        public void Translate(Vector3 translation) => position = position + rotation * translation;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        internal System.Numerics.Quaternion q;
        public static Quaternion identity => new Quaternion { q = System.Numerics.Quaternion.Identity };

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var v = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(point.x, point.y, point.z), rotation.q);
            return new Vector3(v.X, v.Y, v.Z);
        }
    }

    public static class Mathf
    {
        public static float Floor(float f) => MathF.Floor(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => ints.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
    }

    public enum ScreenOrientation { LandscapeLeft, LandscapeRight }

    public static class Screen
    {
        public static ScreenOrientation orientation;
    }

    public static class Application
    {
        /// <summary>
        /// Only prints a line, where Unity ends a built player.
        /// </summary>
        public static void Quit() => Console.WriteLine("Application: quit");
        public static void OpenURL(string url) => Console.WriteLine("Application: open " + url);
    }

    public class AudioClip : Object { }
    public class Sprite : Object { }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Does nothing here; Unity's Stop halts the source's playback.
        /// </summary>
        public void Stop() { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (AudioListener.volume > 0)
                Console.WriteLine("Sound: " + clip.name);
        }
    }

    [Flags]
    public enum RigidbodyConstraints { FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        public Vector3 velocity;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Button : Behaviour { public bool interactable = true; }
    public class Image : Behaviour { public Sprite sprite; }
    public class Slider : Behaviour { public float value; }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene to build next, read by the host. Static fields live on, as in the engine.
        public static string sceneToLoad;

        /// <summary>
        /// Destroys every object at once and builds nothing, whereas Unity replaces the scene with
        /// the named one after the current frame. Here the host builds it.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var go in GameObject.scene.ToArray())
                Object.Destroy(go);
            sceneToLoad = sceneName;
        }
    }
}

// Empty, only so that the scripts' using directives resolve.
namespace UnityEngine.EventSystems { public class EventSystem { } }
namespace UnityEngine.Advertisements { public static class Advertisement { } }
