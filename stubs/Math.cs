// Stand-in for the Unity engine: value types (Vector2, Vector3, Quaternion, Color), Mathf, Random,
// Time, Input and Debug, with only what the game's scripts, the host and the tests use.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 one => new Vector2(1f, 1f);

    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

    public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
    }

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public override string ToString() => "(" + x + ", " + y + ")";
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 down => new Vector3(0f, -1f, 0f);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
}

/// <summary>Stand-in: holds Euler angles only (the game rotates about z); no quaternion maths.</summary>
public struct Quaternion
{
    private Vector3 angles;

    internal Vector3 RawAngles => angles;

    public static Quaternion identity => new Quaternion();
    public static Quaternion Euler(Vector3 euler) => new Quaternion { angles = euler };

    /// <summary>Each angle in [0, 360), as Unity reports them.</summary>
    public Vector3 eulerAngles
    {
        get => new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z));
        set { angles = value; }
    }

    private static float Wrap(float a)
    {
        a %= 360f;
        return a < 0f ? a + 360f : a;
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new Color(1f, 1f, 1f, 1f);

    public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
}

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity;

    public static float Abs(float f) => Math.Abs(f);
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;
    public static int FloorToInt(float f) => (int)Math.Floor(f);

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

    public static bool Approximately(float a, float b)
    {
        return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
    }

    /// <summary>
    /// Eases toward target like a critically damped spring reaching it in about smoothTime
    /// seconds, no faster than maxSpeed, never overshooting.
    /// </summary>
    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
        if (deltaTime <= 0f) return current;
        smoothTime = Math.Max(0.0001f, smoothTime);
        float omega = 2f / smoothTime;
        float x = omega * deltaTime;
        float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x); // about e^-x
        float maxChange = maxSpeed * smoothTime;
        float change = Clamp(current - target, -maxChange, maxChange);
        float goal = current - change;
        float step = (currentVelocity + omega * change) * deltaTime;
        currentVelocity = (currentVelocity - omega * step) * decay;
        float result = goal + (change + step) * decay;
        if (target - current > 0f == result > target)
        {
            result = target;
            currentVelocity = 0f;
        }
        return result;
    }
}

public static class Random
{
    /// <summary>
    /// InitState seeds System.Random, so a given seed yields a different sequence here than the
    /// same seed does in Unity, which uses its own generator.
    /// </summary>
    private static System.Random random = new System.Random();

    /// <summary>Seeds the generator (tests).</summary>
    public static void InitState(int seed) => random = new System.Random(seed);

    /// <summary>In [0, 1).</summary>
    public static float value
    {
        get
        {
            float v = (float)random.NextDouble();
            // Never 1 here, unlike Unity, whose Random.value is inclusive and can return 1.0.
            return v < 1f ? v : 0.99999994f;
        }
    }

    /// <summary>max exclusive.</summary>
    public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;

    /// <summary>max inclusive.</summary>
    public static float Range(float min, float max) => min + (max - min) * value;
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float unscaledTime { get; internal set; }
    public static float timeScale { get; set; } = 1f;
}

public static class Input
{
    /// <summary>The host's clicks carry no pointer position, so this is always zero.</summary>
    public static Vector3 mousePosition => Vector3.zero;
}

/// <summary>Writes to standard error.</summary>
public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void LogFormat(string format, params object[] args) => Console.Error.WriteLine(format, args);
    /// <summary>
    /// Unity logs this at error level with no added prefix; here it is only marked with "Error: "
    /// on standard error.
    /// </summary>
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
}
