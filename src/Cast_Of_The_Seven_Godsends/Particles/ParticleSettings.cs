using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The look of a particle system, filled by each subclass in InitializeSettings.
    /// Positions are world pixels, Y down; velocities are pixels per second.
    /// </summary>
    public class ParticleSettings
    {
        // Texture, loaded from the system's ContentManager as Graphics/Particles/<TextureName>.
        public string TextureName = null;

        // Particles alive at once; adding one more recycles the oldest.
        public int MaxParticles = 100;

        // Life of a particle: Duration, shortened by a random amount down to Duration / (1 + DurationRandomness).
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        public float DurationRandomness = 0;

        // Random velocity added to the one given to AddParticle.
        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;

        // Acceleration, pixels per second squared.
        public Vector3 Gravity = Vector3.Zero;

        // Starting velocity multiplier reached at the end of life (1 = no change, 0 = comes to rest).
        public float EndVelocity = 1;

        // Each particle takes a colour between these; it fades out over its life.
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        // Radians per second.
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        // Size in pixels, from start size to end size over its life.
        public float MinStartSize = 100;
        public float MaxStartSize = 100;
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
