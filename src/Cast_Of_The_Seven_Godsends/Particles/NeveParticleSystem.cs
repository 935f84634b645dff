/*
 * Sets up particles that are thrown up a little and then pulled down, spinning and shrinking as
 * they fade; the colour bounds can be replaced while the game runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for a burst of snow (neve); Yeti sets its colours before each burst.
    /// </summary>
    class NeveParticleSystem : ParticleSystem
    {
        public NeveParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "neveParticle";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            // Life is 1.5 / (1 + random), which falls between 0.75 s and 1.5 s.
            settings.DurationRandomness = 1f;

            settings.MinHorizontalVelocity = -60;
            settings.MaxHorizontalVelocity = 60;

            settings.MinVerticalVelocity = -80;
            settings.MaxVerticalVelocity = -20;

            // At 120 px/s² downward, an upward start of 20 to 80 px/s turns into a fall after 1/6
            // to 2/3 s.
            settings.Gravity = new Vector3(0, 120, 0);

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 2;

            // These colours are only the starting values: parameters["MinColor"] or
            // ["MaxColor"].SetValue overwrites them, and particles added afterwards take the new
            // colour.
            settings.MinColor = new Color(255, 255, 255, 255);
            settings.MaxColor = new Color(255, 255, 255, 150);

            settings.MinStartSize = 4;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 2;
            settings.MaxEndSize = 6;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
