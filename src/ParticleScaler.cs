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

/// <summary>
/// Scales particle systems: start size and speed always, and the shape, velocity, clamp velocity and
/// force modules as the options allow.
/// </summary>
public static class ParticleScaler
{
    /// <summary>
    /// Scales the particle system and, if asked, every particle system below it. Null options scale
    /// every module.
    /// </summary>
    public static void Scale(ParticleSystem particles, float scale, bool includeChildren, ParticleScalerOptions options)
    {
        if (options == null)
        {
            options = new ParticleScalerOptions();
        }

        ScaleSystem(particles, scale, options);

        if (includeChildren)
        {
            foreach (ParticleSystem child in particles.GetComponentsInChildren<ParticleSystem>())
            {
                // GetComponentsInChildren includes the system itself, which is already scaled.
                if (child != particles)
                {
                    ScaleSystem(child, scale, options);
                }
            }
        }
    }

    /// <summary>
    /// Scales the system's transform. Child systems sit under that transform, so they follow it.
    /// </summary>
    public static void ScaleByTransform(ParticleSystem particles, float scale, bool includeChildren)
    {
        particles.transform.localScale = particles.transform.localScale * scale;
    }

    static void ScaleSystem(ParticleSystem particles, float scale, ParticleScalerOptions options)
    {
        // The modules are handles onto the system, so setting a value on the copy changes the system.
        ParticleSystem.MainModule main = particles.main;
        main.startSizeMultiplier *= scale;
        main.startSpeedMultiplier *= scale;

        if (options.shape)
        {
            ParticleSystem.ShapeModule shape = particles.shape;
            shape.radius *= scale;
            shape.scale *= scale;
        }

        if (options.velocity)
        {
            ParticleSystem.VelocityOverLifetimeModule velocity = particles.velocityOverLifetime;
            velocity.xMultiplier *= scale;
            velocity.yMultiplier *= scale;
            velocity.zMultiplier *= scale;
        }

        if (options.clampVelocity)
        {
            ParticleSystem.LimitVelocityOverLifetimeModule clampVelocity = particles.limitVelocityOverLifetime;
            clampVelocity.limitMultiplier *= scale;
        }

        if (options.force)
        {
            ParticleSystem.ForceOverLifetimeModule force = particles.forceOverLifetime;
            force.xMultiplier *= scale;
            force.yMultiplier *= scale;
            force.zMultiplier *= scale;
        }
    }
}
