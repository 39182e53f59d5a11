// A plain stand-in for the Unity engine, which can't be had here: only the members that src/,
// example/ and tests/ call, enough for the game scripts to run. The host (example/) builds the
// scene and calls Engine.Frame() for each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        // The active scene's objects; prefabs are assets outside it.
        internal static List<GameObject> scene = new List<GameObject>();

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform from = (original as GameObject).transform;
            return Instantiate(original, from.position, from.rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject from = original as GameObject;
            // Only this object's components are copied, each by a shallow clone; Unity's
            // Instantiate also copies child objects.
            GameObject copy = new GameObject(from.name + "(Clone)");
            copy.components.Clear();
            copy.active = from.active;
            foreach (Component component in from.components)
            {
                copy.components.Add(component.CopyTo(copy));
            }
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Wake();
            return copy as T;
        }

        /// <summary>
        /// The object leaves the scene at once; Unity's Destroy waits until the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gone = obj as GameObject;
            gone.inScene = false;
            scene.Remove(gone);
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return scene.Where(g => g.active).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        // Calls an engine message by name, private methods too, where the component has it.
        internal static void Call(Component component, string method, params object[] args)
        {
            MethodInfo found = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (found != null && found.GetParameters().Length == args.Length)
            {
                found.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool active = true, inScene = true;

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
            transform = AddComponent<Transform>();
        }

        public bool activeSelf => active;

        // Active and in the scene: what the engine wakes and steps.
        internal bool alive => active && inScene;

        public void SetActive(bool value)
        {
            active = value;
            Wake();
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Wake();
            return component;
        }

        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.active && g.name == name);

        /// <summary>
        /// A method that no component has is skipped silently here; Unity's SendMessage by default
        /// logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string method, object value)
        {
            foreach (Component component in components.ToList())
            {
                Call(component, method, value);
            }
        }

        // Awake runs once, when a component is alive on an active object in the scene.
        internal void Wake()
        {
            foreach (Component component in components.ToList())
            {
                if (alive && !component.awoken)
                {
                    component.awoken = true;
                    Call(component, "Awake");
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;

        /// <summary>
        /// Only the field is set: unlike in Unity, the position never follows the parent.
        /// </summary>
        public void SetParent(Transform parent) => this.parent = parent;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collision2D { }

    public class Camera : Component
    {
        public float orthographicSize = 5;
        public int pixelWidth, pixelHeight;

        /// <summary>
        /// Any camera counts here; Unity's Camera.main is the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        // Orthographic, centred on the camera's position; orthographicSize is half the view's height.
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float unitsPerPixel = orthographicSize * 2 / pixelHeight;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (point.x - pixelWidth / 2f) * unitsPerPixel, centre.y + (point.y - pixelHeight / 2f) * unitsPerPixel, centre.z + point.z);
        }
    }

    public static class Engine
    {
        // One frame: Start once before a component's first step, then FixedUpdate, the physics
        // (bodies move by their velocity) and Update, over the objects alive at its start.
        public static void Frame()
        {
            List<Component> alive = Object.scene.Where(g => g.active).SelectMany(g => g.components).ToList();
            foreach (Component component in alive.Where(c => Live(c) && !c.started))
            {
                component.started = true;
                Object.Call(component, "Start");
            }
            Step(alive, "FixedUpdate");
            foreach (Rigidbody2D body in alive.OfType<Rigidbody2D>().Where(Live))
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            Step(alive, "Update");
        }

        static bool Live(Component component) => component.gameObject.alive;

        static void Step(List<Component> alive, string method)
        {
            foreach (Component component in alive.Where(Live))
            {
                Object.Call(component, method);
            }
        }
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

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : this;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => ((Vector3)this).normalized;

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
        public static int Range(int min, int max) => source.Next(min, max);
    }

    /// <summary>
    /// deltaTime is always the fixed step here; in Unity it is the fixed step only inside
    /// FixedUpdate.
    /// </summary>
    public static class Time
    {
        // One fixed step.
        public static float deltaTime => 0.02f;
    }

    public static class Input
    {
        // The device's tilt; the host sets it.
        public static Vector3 acceleration;
    }

    public static class PlayerPrefs
    {
        // Kept in a small file of key=value lines, so the values persist from one run to the next.
        const string file = "PlayerPrefs.txt";

        static Dictionary<string, int> Read()
        {
            return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        }

        public static int GetInt(string key, int defaultValue) => Read().GetValueOrDefault(key, defaultValue);

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Read();
            values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Resources
    {
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// The type argument is ignored; Unity returns null when the named asset is not of that
        /// type.
        /// </summary>
        public static Object Load(string name, Type type) => prefabs.GetValueOrDefault(name);

        // The host makes an object a prefab: an asset outside the scene, loadable by name.
        public static void Add(string name, GameObject prefab)
        {
            prefab.inScene = false;
            Object.scene.Remove(prefab);
            prefabs[name] = prefab;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The name of the active scene, for the host to read.
        public static string activeScene;

        // Ends the current scene, its objects gone, and makes the named one active.
        public static void LoadScene(string name)
        {
            // The switch happens at once and creates none of the named scene's objects; Unity
            // loads the scene in the next frame.
            foreach (GameObject gone in Object.scene)
            {
                gone.inScene = false;
            }
            Object.scene.Clear();
            activeScene = name;
        }
    }
}
