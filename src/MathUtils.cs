using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Eases t (clamped to 0..1) so a transition starts and ends slowly.
    /// </summary>
    public static float SmoothAlpha(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * (3f - 2f * t);
    }
}
