/*
 * Sets up rising flame particles with widely varying lives, tinted white so the texture's own
 * colours show, and drawn additively.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the fires along level 1 (torches, burning houses).
    /// </summary>
    class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(.8);

            // With randomness 1, a life is 0.8 / (1 + random), which falls between 0.4 s and 0.8
            // s.
            settings.DurationRandomness = 1f;

            settings.MinHorizontalVelocity = -15;
            settings.MaxHorizontalVelocity = 15;

            // The upward start speed of 40 to 100 px/s is further increased by the upward gravity
            // of 20 px/s² below.
            settings.MinVerticalVelocity = -40;
            settings.MaxVerticalVelocity = -100;

            settings.Gravity = new Vector3(0, -20, 0);

            settings.MinColor = new Color(255, 255, 255, 120);
            settings.MaxColor = new Color(255, 255, 255, 220);

            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;

            settings.MinEndSize = 5;
            settings.MaxEndSize = 15;

            settings.BlendState = BlendState.Additive;
        }
    }
}
