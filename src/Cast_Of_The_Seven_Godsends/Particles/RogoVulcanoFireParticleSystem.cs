/*
 * Sets up the volcano-ember effect: the constructor forwards game and content to ParticleSystem,
 * and the override fills the ParticleSettings it is handed with fixed values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for embers rising from the volcano (rogo vulcano).
    /// </summary>
    class RogoVulcanoFireParticleSystem : ParticleSystem
    {
        public RogoVulcanoFireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 800;

            // Three seconds is the longest duration among the fire systems here, compared with 0.5
            // and 1.5.
            settings.Duration = TimeSpan.FromSeconds(3);

            settings.DurationRandomness = 1f;

            settings.MinHorizontalVelocity = -30;
            settings.MaxHorizontalVelocity = 30;

            // Both vertical bounds are negative, with magnitudes from 100 to 250, and the gravity
            // of -20 below has the same sign, so it adds to that speed.
            settings.MinVerticalVelocity = -100;
            settings.MaxVerticalVelocity = -250;

            settings.Gravity = new Vector3(0, -20, 0);

            // The green channel runs from 90 to 180, lower than the hill fire's 160 to 220, which
            // makes these particles redder.
            settings.MinColor = new Color(255, 90, 30, 160);
            settings.MaxColor = new Color(255, 180, 60, 230);

            // Small sizes of 10–30 shrink to 2–6.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 30;

            settings.MinEndSize = 2;
            settings.MaxEndSize = 6;

            settings.BlendState = BlendState.Additive;
        }
    }
}
