// The host's side of the Unity stand-in (not a Unity name): what the Unity player does around the game's scripts.
// It wakes the scene, runs the frame loop (every frame is one 0.02 s fixed step: Start, FixedUpdate, contacts,
// Update, coroutines, end of frame), presses the pointer, and empties the world between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Every Debug.Log line of this run.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Store products marked paid by a test's own call; each buys once.</summary>
        public static readonly HashSet<string> Paid = new HashSet<string>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public double wake;
            public bool endOfFrame;
        }

        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        internal static readonly HashSet<Type> seen = new HashSet<Type>();
        static HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loaded;
        static double now;

        /// <summary>Empties the world, the game's singletons and the stand-ins, and loads the saves from prefsFile (null: none).</summary>
        public static void Init(string prefsFile)
        {
            foreach (FieldInfo f in seen.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
            GameObject.all.Clear();
            routines.Clear();
            doomed.Clear();
            contacts.Clear();
            Resources.prefabs.Clear();
            Log.Clear();
            Paid.Clear();
            loaded = false;
            now = Time.time = 0;
            Application.platform = RuntimePlatform.LinuxPlayer;
            AppodealAds.Unity.Api.Appodeal.Reset();
            PlayerPrefs.Load(prefsFile);
        }

        /// <summary>Takes an object out of the scene: it never wakes and is never found; its copies are.</summary>
        public static void Prefab(GameObject go, string resourceName = null)
        {
            go.prefab = true;
            if (resourceName != null)
            {
                Resources.prefabs[resourceName] = go;
            }
        }

        /// <summary>The scene is built: every active object in it wakes.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (GameObject go in GameObject.all.ToList())
            {
                Wake(go);
            }
        }

        public static void Advance(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>The pointer goes down at a point for one frame.</summary>
        public static void Tap(Vector3 point)
        {
            Input.mousePosition = point;
            Input.pressed = true;
            Frame();
            Input.pressed = false;
        }

        public static void Frame()
        {
            now += Time.fixedDeltaTime;
            Time.time = (float)now;
            foreach (MonoBehaviour m in Behaviours().Where(m => !m.started))
            {
                m.started = true;
                Call(m, "Start");
            }
            Send("FixedUpdate");
            Contacts();
            Send("Update");
            foreach (Routine r in routines.Where(r => !r.endOfFrame && r.wake <= now + 1e-6).ToList())
            {
                Resume(r);
            }
            foreach (Routine r in routines.Where(r => r.endOfFrame).ToList())
            {
                Resume(r);
            }
            foreach (var d in doomed.Where(d => d.at <= now + 1e-6).ToList())
            {
                doomed.Remove(d);
                Kill(d.obj);
            }
        }

        internal static List<GameObject> Live() => GameObject.all.Where(g => g.inScene && g.activeInHierarchy).ToList();

        static List<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.awoken).ToList();

        static void Send(string message)
        {
            foreach (MonoBehaviour m in Behaviours().Where(m => m.started))
            {
                Call(m, message);
            }
        }

        static void Call(MonoBehaviour m, string name, params object[] args)
        {
            if (!methods.TryGetValue((m.GetType(), name), out MethodInfo method))
            {
                methods[(m.GetType(), name)] = method = m.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (method != null && m.gameObject.activeInHierarchy && !m.gameObject.destroyed)
            {
                method.Invoke(m, method.GetParameters().Length == 0 ? null : args);
            }
        }

        /// <summary>Awake, once, for each behaviour of an active scene object and its active children.</summary>
        internal static void Wake(GameObject go)
        {
            if (!loaded || !go.inScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToList())
            {
                m.awoken = true;
                Call(m, "Awake");
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        /// <summary>Runs a coroutine to its next yield; it stops with its object.</summary>
        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            if (!r.owner.gameObject.activeInHierarchy || r.owner.gameObject.destroyed || !r.it.MoveNext())
            {
                return;
            }
            r.endOfFrame = r.it.Current is WaitForEndOfFrame;
            r.wake = now + (r.it.Current is WaitForSeconds w ? w.seconds : 1e-5);
            routines.Add(r);
        }

        /// <summary>Velocities move bodies; colliders that begin to overlap get OnCollisionEnter2D.</summary>
        static void Contacts()
        {
            List<GameObject> live = Live();
            // Bodies move only by their velocity here, with no gravity and no pushing apart; in
            // Unity, a Rigidbody2D falls under gravity by default and the physics engine separates
            // colliding bodies.
            foreach (Rigidbody2D body in live.SelectMany(g => g.components.OfType<Rigidbody2D>()))
            {
                body.transform.position += (Vector3)body.velocity * Time.fixedDeltaTime;
            }
            List<CircleCollider2D> colliders = live.SelectMany(g => g.components.OfType<CircleCollider2D>()).ToList();
            var touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Vector3.Distance(colliders[i].transform.position, colliders[j].transform.position) < colliders[i].radius + colliders[j].radius)
                    {
                        touching.Add((colliders[i], colliders[j]));
                    }
                }
            }
            // Each pair of circle colliders that has just begun to overlap gets
            // OnCollisionEnter2D, even when neither object has a Rigidbody2D, and other collider
            // shapes are never checked. In Unity, a collision message needs a rigidbody on at
            // least one side.
            foreach (var (a, b) in touching.Where(p => !contacts.Contains(p)).ToList())
            {
                foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    Call(m, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                }
                foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    Call(m, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
            contacts = touching;
        }

        /// <summary>
        /// Destroying an object here calls neither OnDisable nor OnDestroy on its behaviours,
        /// unlike Unity, which calls both.
        /// </summary>
        static void Kill(Object obj)
        {
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (obj is GameObject go)
            {
                go.transform.Attach(null);
                go.destroyed = true;
                GameObject.all.Remove(go);
                foreach (Transform child in go.transform.children.ToList())
                {
                    Kill(child.gameObject);
                }
            }
        }
    }
}
