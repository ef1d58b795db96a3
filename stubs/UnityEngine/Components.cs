// Stand-in for the Unity engine (UnityEngine): physics (overlap check only, no dynamics), camera, animation,
// particles (no simulation), renderers, lights, sound (printed), and assets (sprites, materials, clips, text,
// Resources). Plain replacements written from the game's calls; nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Physics.Check tests these world-axis boxes, which wrap the turned box. Two turned boxes
        /// can therefore count as touching here when Unity, which tests the exact oriented boxes,
        /// would find no contact.
        /// </summary>
        internal (Vector3 min, Vector3 max) Bounds()
        {
            var scale = transform.lossyScale;
            var turn = transform.rotation;
            var c = transform.position + turn * Vector3.Scale(scale, center);
            var half = Vector3.Scale(scale, size) * 0.5f;
            // The turned box's extent along each world axis.
            var (x, y, z) = (turn * new Vector3(half.x, 0, 0), turn * new Vector3(0, half.y, 0), turn * new Vector3(0, 0, half.z));
            half = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
                Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            return (c - half, c + half);
        }
    }

    /// <summary>Keeps velocities; nothing moves by itself.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public float mass = 1;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }

        public void AddTorque(Vector3 torque)
        {
            // Torque is divided by mass. Unity divides by the body's inertia tensor instead, so
            // the spin here can differ from Unity's for the same torque.
            angularVelocity += torque / mass * Time.fixedDeltaTime;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// Enabled box colliders on active objects whose boxes overlap, one of the two with a Rigidbody, get
        /// OnTriggerEnter (a trigger among them) or OnCollisionEnter once when the overlap starts.
        /// </summary>
        internal static void Check(HashSet<(Collider, Collider)> touching)
        {
            var boxes = new List<(BoxCollider collider, bool body, Vector3 min, Vector3 max)>();
            foreach (var root in PlayerLoop.RootObjects)
            {
                foreach (var c in root.GetComponentsInChildren<BoxCollider>())
                {
                    if (c.enabled)
                    {
                        var (min, max) = c.Bounds();
                        boxes.Add((c, null != c.GetComponent<Rigidbody>(), min, max));
                    }
                }
            }
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < boxes.Count; i++)
            {
                var (a, aBody, aMin, aMax) = boxes[i];
                if (!aBody)
                    continue;
                for (var j = 0; j < boxes.Count; j++)
                {
                    var (b, bBody, bMin, bMax) = boxes[j];
                    if (j == i || bBody && j < i)
                        continue;
                    if (aMax.x < bMin.x || bMax.x < aMin.x || aMax.y < bMin.y || bMax.y < aMin.y || aMax.z < bMin.z || bMax.z < aMin.z)
                        continue;
                    var pair = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    now.Add(pair);
                    // Only the start of an overlap sends a message. Unity also sends
                    // OnTriggerStay, OnTriggerExit, OnCollisionStay and OnCollisionExit, but none
                    // of these are sent here.
                    if (touching.Contains(pair))
                        continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendAll(a.gameObject, "OnTriggerEnter", b);
                        SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        var point = (Vector3.Max(aMin, bMin) + Vector3.Min(aMax, bMax)) * 0.5f;
                        var normal = Normal(point - b.transform.position, Vector3.Min(aMax, bMax) - Vector3.Max(aMin, bMin));
                        SendAll(a.gameObject, "OnCollisionEnter", Make(b.gameObject, point, normal));
                        SendAll(b.gameObject, "OnCollisionEnter", Make(a.gameObject, point, normal * -1));
                    }
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>The axis of least overlap, pointing from the other box to this one.</summary>
        private static Vector3 Normal(Vector3 towards, Vector3 overlap)
        {
            if (overlap.x <= overlap.y && overlap.x <= overlap.z)
                return new Vector3(towards.x < 0 ? 1 : -1, 0, 0);
            if (overlap.y <= overlap.z)
                return new Vector3(0, towards.y < 0 ? 1 : -1, 0);
            return new Vector3(0, 0, towards.z < 0 ? 1 : -1);
        }

        private static Collision Make(GameObject other, Vector3 point, Vector3 normal)
        {
            return new Collision { gameObject = other, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
        }

        private static void SendAll(GameObject go, string message, object argument)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                if (c._live)
                    PlayerLoop.Send(c, message, argument);
            }
        }
    }

    /// <summary>An orthographic view: the viewport spans 2 * orthographicSize high and aspect times that wide.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 16f / 9f;

        public static Camera main
        {
            get
            {
                foreach (var root in PlayerLoop.RootObjects)
                {
                    foreach (var camera in root.GetComponentsInChildren<Camera>())
                    {
                        if (camera.enabled && camera.tag == "MainCamera")
                            return camera;
                    }
                }
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var d = position - transform.position;
            // Only the camera's position is used. Its rotation and any perspective are ignored,
            // and z is the raw world z difference. Unity uses the camera's full view and
            // projection.
            return new Vector3(d.x / (2 * orthographicSize * aspect) + 0.5f, d.y / (2 * orthographicSize) + 0.5f, d.z);
        }
    }

    /// <summary>Keeps its speed and the triggers set on it.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public readonly HashSet<string> Triggers = new();

        /// <summary>
        /// A trigger stays set until ResetTrigger. In Unity, a trigger is also cleared when a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => Triggers.Add(name);

        public void ResetTrigger(string name) => Triggers.Remove(name);
    }

    public class Animation : Behaviour
    {
    }

    public enum ParticleSystemCullingMode
    {
        Automatic,
        PauseAndCatchup,
        Pause,
        AlwaysSimulate
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    /// <summary>Plays, pauses and stops; no particles are simulated, so particleCount stays 0.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private ParticleSystemCullingMode _cullingMode;
        [SerializeField] private float _simulationSpeed = 1;

        public float time;

        public bool isPlaying { get; private set; }

        public bool isPaused { get; private set; }

        public int particleCount => 0;

        public MainModule main => new MainModule(this);

        public void Play()
        {
            isPlaying = true;
            isPaused = false;
        }

        /// <summary>
        /// withChildren is ignored here, so only this system pauses. The same goes for Stop and its
        /// stopBehavior. In Unity, true also acts on child particle systems.
        /// </summary>
        public void Pause(bool withChildren = true)
        {
            isPaused = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            isPlaying = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public ParticleSystemCullingMode cullingMode
            {
                get => _system._cullingMode;
                set => _system._cullingMode = value;
            }

            public float simulationSpeed
            {
                get => _system._simulationSpeed;
                set => _system._simulationSpeed = value;
            }
        }
    }

    public class Renderer : Behaviour
    {
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
    }

    public class Light : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new();

        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>The sound device: prints what sounds.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop is called. In Unity it turns false on its own when a
            // clip that does not loop finishes.
            isPlaying = true;
            Console.WriteLine($"[sound] {clip?.name}{(loop ? " (loop)" : "")}");
        }

        public void Stop()
        {
            if (isPlaying)
                Console.WriteLine($"[sound] stop {clip?.name}");
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1)
        {
            Console.WriteLine($"[sound] {oneShot?.name} x{volumeScale:0.##}");
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }

        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    /// <summary>Assets the host registered by path, as Unity's Resources folders hold them.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new();

        public static void Register(string path, Object asset) => _assets[path] = asset;

        public static T Load<T>(string path) where T : Object => _assets.TryGetValue(path, out var asset) ? asset as T : null;
    }
}
