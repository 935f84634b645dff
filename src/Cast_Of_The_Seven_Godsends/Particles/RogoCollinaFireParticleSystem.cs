/*
 * Sets up the hill-bonfire effect: the constructor forwards game and content to ParticleSystem,
 * and the override fills the ParticleSettings it is handed with fixed values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the big bonfires on the hill (rogo collina).
    /// </summary>
    class RogoCollinaFireParticleSystem : ParticleSystem
    {
        public RogoCollinaFireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 1200;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            settings.DurationRandomness = 1f;

            // Horizontal speeds span -40 to 40, so the fire spreads evenly to both sides.
            settings.MinHorizontalVelocity = -40;
            settings.MaxHorizontalVelocity = 40;

            // Both vertical bounds are negative, with magnitudes from 60 to 180.
            settings.MinVerticalVelocity = -60;
            settings.MaxVerticalVelocity = -180;

            // A gravity of -10 along y has the same sign as the vertical velocities, so it slowly
            // adds to their speed.
            settings.Gravity = new Vector3(0, -10, 0);

            settings.MinColor = new Color(255, 160, 80, 120);
            settings.MaxColor = new Color(255, 220, 150, 200);

            // Sizes of 60–120 shrinking to 20–40 make these the largest particles among the fire
            // systems here.
            settings.MinStartSize = 60;
            settings.MaxStartSize = 120;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 40;

            settings.BlendState = BlendState.Additive;
        }
    }
}
