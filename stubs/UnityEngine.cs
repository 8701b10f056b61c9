// Stand-in for the Unity engine API (UnityEngine), which cannot run here: only the members that the
// scripts in src/ and the example host call. Engine.Frame and Engine.Reset do the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Objects are removed from this list, unlike Unity, where Destroy takes effect only after
        /// the current Update loop; here the removal is immediate.
        /// </summary>
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(MonoBehaviour who, string method, double due, float repeat)> invokes =
            new List<(MonoBehaviour, string, double, float)>();
        internal static double clock;
        internal static bool click;

        /// <summary>One frame: time moves on, Start once and Update on each live behaviour, due Invokes.</summary>
        public static void Frame(float seconds, bool clickThisFrame = false)
        {
            clock += seconds;
            Time.time = (float)clock;
            Time.deltaTime = seconds;
            click = clickThisFrame;
            foreach (var b in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
                         .OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
            {
                if (!b.started)
                {
                    b.started = true;
                    b.Call("Start");
                }
                b.Call("Update");
            }
            while (true)
            {
                int i = invokes.FindIndex(v => v.due <= clock);
                if (i < 0)
                    break;
                var (who, method, due, repeat) = invokes[i];
                invokes.RemoveAt(i);
                if (!who)
                    continue;
                if (repeat > 0)
                    invokes.Add((who, method, due + repeat, repeat));
                who.Call(method);
            }
            click = false;
        }

        public static void Reset()
        {
            objects.Clear();
            invokes.Clear();
            clock = 0;
            Time.time = Time.deltaTime = 0;
        }
    }

    public static class Time
    {
        public static float time, deltaTime;
    }

    public class Object
    {
        public string name;

        internal virtual bool alive => true;

        public static implicit operator bool(Object o) => o != null && o.alive;

        /// <summary>
        /// Destroying a Component does nothing in this stub, whereas Unity removes that component.
        /// </summary>
        public static void Destroy(Object o) => (o as GameObject)?.Remove();

        public static void DestroyObject(Object o) => Destroy(o);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool destroyed;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal override bool alive => !destroyed;

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public void SendMessage(string method, object value = null)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                b.Call(method, value);
        }

        internal void Remove()
        {
            destroyed = true;
            Engine.objects.Remove(this);
            transform.SetParent(null);
            foreach (Transform child in transform)
                child.gameObject.Remove();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        internal override bool alive => gameObject.alive;

        public Transform transform => gameObject.transform;

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Calls a method by name, as the engine does for Start, Update, Invoke and SendMessage.</summary>
        internal void Call(string method, object value = null)
        {
            // GetMethod finds only public methods, while Unity also calls non-public Start, Update
            // and message methods. A missing receiver is silently skipped here, where Unity's
            // SendMessage logs an error.
            var m = GetType().GetMethod(method);
            m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
        }

        public void Invoke(string method, float time) => Engine.invokes.Add((this, method, Engine.clock + time, 0));

        public void InvokeRepeating(string method, float time, float repeatRate) =>
            Engine.invokes.Add((this, method, Engine.clock + time, repeatRate));

        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(v => v.who == this && v.method == method);
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        Vector3 angles;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // The parent's rotation and scale are ignored here, unlike Unity's world position,
            // which applies them.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 localEulerAngles
        {
            get => angles;
            set => angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        /// <summary>
        /// The assigned value is ignored and the angles reset to zero, while Unity sets the given
        /// rotation.
        /// </summary>
        public Quaternion rotation { set => localEulerAngles = Vector3.zero; }

        static float Wrap(float a) => (a % 360 + 360) % 360;

        public void Rotate(Vector3 by) => localEulerAngles = angles + by;

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void DetachChildren()
        {
            foreach (Transform child in this)
                child.SetParent(null);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        /// <summary>A ray from the camera's position the way its yaw faces.</summary>
        public Ray ScreenPointToRay(Vector3 point)
        {
            // The screen point is ignored and the ray follows the camera's yaw only, whereas Unity
            // casts through that point on the screen.
            double yaw = transform.localEulerAngles.y * Math.PI / 180;
            return new Ray { origin = transform.position, direction = new Vector3((float)Math.Sin(yaw), 0, (float)Math.Cos(yaw)) };
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;

        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.click;
    }

    public static class Physics
    {
        /// <summary>The nearest active collider within maxDistance; each a sphere of radius 0.5.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float nearest = maxDistance;
            foreach (var c in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider>()).Where(c => c))
            {
                Vector3 v = c.transform.position - ray.origin;
                float far = Vector3.Dot(v, v), along = Vector3.Dot(v, ray.direction), across = far - along * along;
                if (far <= 0.25f || across > 0.25f)
                    continue;
                float enter = along - (float)Math.Sqrt(0.25f - across);
                if (enter >= 0 && enter <= nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Light : Behaviour
    {
        public float intensity;
    }

    public class Renderer : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("plays " + clip.name);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class GUI
    {
        public static void Box(Rect position, string text) => Console.WriteLine("[ " + text + " ]");
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are discarded, unlike Unity's Rect, which keeps them.
        /// </summary>
        public Rect(float x, float y, float width, float height) { }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed width, unlike Unity, where it is the actual screen or window width.
        /// </summary>
        public static int width = 800;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public struct Quaternion
    {
        public static Quaternion identity;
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

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 down => new Vector3(0, -1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }
}
