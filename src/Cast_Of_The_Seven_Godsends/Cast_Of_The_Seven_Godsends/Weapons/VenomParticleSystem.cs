/*
 * Configures a violet venom effect by filling in the ParticleSettings that the base ParticleSystem
 * reads. Particles move only vertically and are drawn with additive blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for creating a venom effect.
    /// </summary>
    class VenomParticleSystem : ParticleSystem
    {
        public VenomParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "venomParticle";
            // Caps how many particles this system can hold at once.
            settings.MaxParticles = 1500;

            settings.Duration = TimeSpan.FromSeconds(.8f);

            settings.DurationRandomness = 0.5f;

            // Zero on both horizontal bounds keeps particles on the vertical axis, starting at a
            // speed between 2 and 25.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 2;
            settings.MaxVerticalVelocity = 25;

            // Set gravity upside down, so the particles will 'fall' upward.
            settings.Gravity = new Vector3(0, 5, 0);

            settings.MinRotateSpeed = 3;

            // Set colors.
            settings.MinColor = Color.Violet;
            settings.MaxColor = Color.DarkViolet;

            settings.MinStartSize = 9;
            settings.MaxStartSize = 1;

            settings.MinEndSize = 1;
            settings.MaxEndSize = 9;

            // Additive blending brightens overlapping particles, so dense clusters glow instead of
            // covering each other.
            settings.BlendState = BlendState.Additive;
        }
    }
}
