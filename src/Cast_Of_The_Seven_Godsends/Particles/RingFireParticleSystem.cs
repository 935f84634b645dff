/*
 * Sets up the ring-of-fire effect: the constructor forwards game and content to ParticleSystem,
 * and the override fills the ParticleSettings it is handed with fixed values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the ring of fire around fire weapons and fire enemies.
    /// </summary>
    class RingFireParticleSystem : ParticleSystem
    {
        public RingFireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 800;

            settings.Duration = TimeSpan.FromSeconds(.5);

            settings.DurationRandomness = .5f;

            // Horizontal speeds span -30 to 30 around zero, so flames spread to both sides of the
            // emit point.
            settings.MinHorizontalVelocity = -30;
            settings.MaxHorizontalVelocity = 30;

            // Both vertical bounds are negative, the opposite sign to the rain's, with magnitudes
            // from 30 to 80.
            settings.MinVerticalVelocity = -30;
            settings.MaxVerticalVelocity = -80;

            // Zero gravity adds nothing to the initial velocities.
            settings.Gravity = new Vector3(0, 0, 0);

            settings.MinColor = new Color(255, 120, 40, 200);
            settings.MaxColor = new Color(255, 200, 80, 255);

            // Sizes go from 20–40 at the start to 5–10 at the end, so each flame shrinks as it
            // ages.
            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;

            settings.MinEndSize = 5;
            settings.MaxEndSize = 10;

            // Additive blending adds each flame's colour onto what is behind it, so overlapping
            // particles brighten.
            settings.BlendState = BlendState.Additive;
        }
    }
}
