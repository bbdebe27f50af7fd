// Stand-in for the Unity engine (UnityEngine), not Unity itself: only the members that src/, example/ and tests/
// call. No renderer and no physics engine: a Rigidbody2D's velocity moves it and two CircleCollider2D that begin to
// overlap are told so; Host (Host.cs) runs the frame loop. Screen points are world points (there is no camera).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity classes that the game and tests call, keeping every GameObject in a
    /// static list and handing waking, coroutines and delayed destruction to Host, with a rotation
    /// about z only, preferences in a dictionary or file, and input set by the host.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>Copies a GameObject with its children and components; references to its own parts point at the copies.</summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // This casts the original to GameObject, so passing a component throws here; Unity
            // copies the component's object and returns the copied component.
            Copy((GameObject)(Object)original, map);
            foreach (Object copy in map.Values)
            {
                Relink(copy, map);
            }
            // The copy keeps the original's name here, while Unity appends "(Clone)" to it.
            var root = (GameObject)map[original];
            root.prefab = false;
            root.transform.Attach(parent);
            Host.Wake(root);
            return (T)(Object)root;
        }

        static void Copy(GameObject go, Dictionary<Object, Object> map)
        {
            map[go] = (GameObject)go.MemberwiseClone();
            GameObject.all.Add((GameObject)map[go]);
            foreach (Component c in go.components)
            {
                var copy = (Component)c.MemberwiseClone();
                if (copy is MonoBehaviour m)
                {
                    m.awoken = m.started = false;
                }
                map[c] = copy;
            }
            foreach (Transform child in go.transform.children)
            {
                Copy(child.gameObject, map);
            }
        }

        static void Relink(Object copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(copy, Remap(f.GetValue(copy), map));
                }
            }
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Events.UnityEventBase e)
            {
                return e.Copy(map);
            }
            Type t = value?.GetType();
            Type item = t == null ? null : t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
            if (value is IList list && typeof(Object).IsAssignableFrom(item))
            {
                IList copy = t.IsArray ? Array.CreateInstance(item, list.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < list.Count; i++)
                {
                    if (t.IsArray)
                    {
                        copy[i] = Remap(list[i], map);
                    }
                    else
                    {
                        copy.Add(Remap(list[i], map));
                    }
                }
                return copy;
            }
            return value;
        }

        /// <summary>Done at the end of the frame (after t seconds, if given).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                Host.doomed.Add((obj, Time.time + t));
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Host.Live().SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool inScene => !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.inScene);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Host.Wake(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>This object's and its active children's components.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = components.OfType<T>().ToList();
            foreach (Transform child in transform.children.Where(c => c.gameObject.activeSelf))
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        /// <summary>A Transform added to a new object replaces its own (as a RectTransform does).</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this, name = name };
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            if (c is MonoBehaviour)
            {
                Host.seen.Add(typeof(T));
                Host.Wake(this);
            }
            return c;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Live().Where(g => g.tag == tag).ToArray();

        /// <summary>
        /// A tag that no object carries gives null in this stub, unlike Unity, which throws for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs to the first yield now; the host resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => Host.Resume(new Host.Routine { owner = this, it = routine });

        public void StopCoroutine(IEnumerator routine) => Host.routines.RemoveAll(r => r.it == routine);

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>Position, scale and a rotation about z; a new parent keeps the world position and rotation.</summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
            }
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Euler(0, 0, value.eulerAngles.z - parent.rotation.eulerAngles.z);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? p : parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Euler(0, 0, -localRotation.eulerAngles.z) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }
    }

    /// <summary>The anchored position is the local position.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            return d.magnitude <= maxDistanceDelta ? target : current + d / d.magnitude * maxDistanceDelta;
        }
    }

    /// <summary>A rotation about z only (the game is 2D), kept as Euler angles.</summary>
    public struct Quaternion
    {
        /// <summary>
        /// Unity stores a full quaternion and reports angles in 0 to 360; here the angles are kept
        /// as given, and only z is used by multiplication and by Transform.
        /// </summary>
        public Vector3 eulerAngles;

        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };

        public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.eulerAngles.z + b.eulerAngles.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double r = q.eulerAngles.z * Math.PI / 180;
            return new Vector3((float)(v.x * Math.Cos(r) - v.y * Math.Sin(r)), (float)(v.x * Math.Sin(r) + v.y * Math.Cos(r)), v.z);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => rng.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max is never returned here, whereas Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed and read-only here; Unity lets it be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, OSXPlayer }

    public enum KeyCode { Mouse0 }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>Settable here (not in Unity) so that the host can play another platform.</summary>
        public static RuntimePlatform platform { get; set; }
    }

    public static class Input
    {
        internal static bool pressed;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Every key reads the same flag here; Unity answers for the key asked.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => pressed;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log.Add(message?.ToString());
            Console.WriteLine(message);
        }
    }

    /// <summary>Saved in the file that the host names (none: kept in memory).</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values = new Dictionary<string, string>();
        internal static string file;

        public static int GetInt(string key) => int.TryParse(GetString(key), out int v) ? v : 0;

        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            values[key] = value;
            if (file != null)
            {
                File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
            }
        }

        internal static void Load(string path)
        {
            file = path;
            values = path != null && File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }
    }

    /// <summary>TextAssets from the Resources folder beside the program; GameObjects that the host registers.</summary>
    public static class Resources
    {
        internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>
        /// A missing text file or unregistered prefab path throws here, unlike Unity, which returns
        /// null.
        /// </summary>
        public static Object Load(string path, Type type) => type == typeof(TextAsset)
            ? new TextAsset { name = path, text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) }
            : prefabs[path];

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    /// <summary>There is no settings server here: nothing is ever fetched.</summary>
    public static class RemoteSettings
    {
        public static void ForceUpdate()
        {
        }

        public static bool WasLastUpdatedFromServer() => false;

        public static int GetInt(string key) => 0;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioSource : Component
    {
        public bool mute;

        /// <summary>
        /// Empty in this stub: nothing plays, unlike Unity, which plays the clip.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class CircleCollider2D : Component
    {
        public float radius = 0.5f;
    }

    public class HingeJoint2D : Component
    {
        public Rigidbody2D connectedBody;
        public Vector2 anchor;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
