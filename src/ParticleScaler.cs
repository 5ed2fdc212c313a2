using UnityEngine;

/// <summary>
/// Allows you to easily scale a particle system with a single function call.
/// </summary>
public static class ParticleExtensions
{
    #region Scale

    /// <summary>
    /// Scales the particle system
    /// </summary>
    public static void Scale(this ParticleSystem particles, float scale, bool includeChildren = true)
    {
        // Null options are passed, and child systems are included by default.
        ParticleScaler.Scale(particles, scale, includeChildren, null);
    }

    #endregion

    #region Scale By Transform

    /// <summary>
    /// Scales the particle system by its transform
    /// </summary>
    public static void ScaleByTransform(this ParticleSystem particles, float scale, bool includeChildren = true)
    {
        ParticleScaler.ScaleByTransform(particles, scale, includeChildren);
    }

    #endregion
}

/// <summary>
/// Switches for which parts of a particle system get scaled; each one defaults to on.
/// </summary>
public class ParticleScalerOptions
{
    public bool shape = true;
    public bool velocity = true;
    public bool clampVelocity = true;
    public bool force = true;
}
