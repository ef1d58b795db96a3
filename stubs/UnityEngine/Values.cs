// Stand-in for the Unity engine (UnityEngine): value types and static services (Vector2, Vector3, Quaternion,
// Color, Mathf, Random, Time, Input, KeyCode, Debug, Application). Plain replacements written from the game's calls.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        /// <summary>
        /// Equals here uses the approximate ==, unlike Unity, where Equals compares the components
        /// exactly and only == allows a small error; Assert.Equal on two Vector3 values goes
        /// through this Equals.
        /// </summary>
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    /// <summary>Kept on transforms but not applied to positions.</summary>
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Rotation by z, then x, then y, as Unity orders Euler angles.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double rad = Math.PI / 360;
            double cx = Math.Cos(x * rad), sx = Math.Sin(x * rad);
            double cy = Math.Cos(y * rad), sy = Math.Sin(y * rad);
            double cz = Math.Cos(z * rad), sz = Math.Sin(z * rad);
            return new Quaternion(
                (float)(sx * cy * cz + cx * sy * sz),
                (float)(cx * sy * cz - sx * cy * sz),
                (float)(cx * cy * sz - sx * sy * cz),
                (float)(cx * cy * cz + sx * sy * sz));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        /// <summary>Turns the vector by the rotation.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);

        public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    /// <summary>Seedable with InitState.</summary>
    public static class Random
    {
        private static System.Random _random = new();

        public static void InitState(int seed) => _random = new System.Random(seed);

        /// <summary>Both ends included; reversed bounds are allowed.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(_random.Next(0, (1 << 24) + 1) / (double)(1 << 24));

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Members are numbered from zero here, unlike Unity's KeyCode, where Tab is 9, so casting
    /// these keys to or from int does not give Unity's key codes.
    /// </summary>
    public enum KeyCode
    {
        Tab,
        Space,
        A,
        D,
        RightArrow,
        LeftArrow
    }

    /// <summary>The keys the host holds; a key pressed this frame is "down" until the frame ends.</summary>
    public static class Input
    {
        private static readonly System.Collections.Generic.HashSet<KeyCode> _held = new();
        private static readonly System.Collections.Generic.HashSet<KeyCode> _down = new();

        public static bool GetKey(KeyCode key) => _held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && _held.Add(key))
                _down.Add(key);
            else if (!pressed)
                _held.Remove(key);
        }

        internal static void EndFrame() => _down.Clear();
    }

    /// <summary>Writes to the console.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.WriteLine("[Error] " + message);

        /// <summary>
        /// Prints only the type name and message, unlike Unity, which logs the whole exception with
        /// its stack trace.
        /// </summary>
        public static void LogException(Exception exception) => Console.WriteLine($"[Exception] {exception.GetType().Name}: {exception.Message}");
    }

    public static class Application
    {
        /// <summary>
        /// Settable here and set by default to the test's base directory, unlike Unity, where
        /// dataPath is read-only and points at the project's or player's data folder.
        /// </summary>
        public static string dataPath { get; set; } = AppContext.BaseDirectory;

        public static string absoluteURL { get; set; } = "";

        /// <summary>The host hears of Quit through this event.</summary>
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting and leaves the process running, unlike Unity, where Quit shuts the
        /// player down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }
}
