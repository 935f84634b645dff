/*
 * Sets up fast, small particles that fall almost straight down, slanted to the left, with sizes
 * that barely change and up to 2000 alive at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for heavy rain over the village (fitta pioggia), falling from far above Kandar.
    /// </summary>
    class FittaPioggiaParticleSystem : ParticleSystem
    {
        public FittaPioggiaParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "pioggiaParticle";

            settings.MaxParticles = 2000;

            // Life is 1.6 / (1 + 0.2 * random), which is about 1.33 s to 1.6 s.
            settings.Duration = TimeSpan.FromSeconds(1.6);

            settings.DurationRandomness = .2f;

            settings.MinHorizontalVelocity = -60;
            settings.MaxHorizontalVelocity = -30;

            // Positive vertical velocity points down: at 1000 px/s plus 200 px/s² gravity, a
            // particle covers 1000 * 1.6 + 200 * 1.6² / 2 = 1856 px in a full life.
            settings.MinVerticalVelocity = 900;
            settings.MaxVerticalVelocity = 1100;

            settings.Gravity = new Vector3(0, 200, 0);

            settings.MinColor = new Color(170, 180, 210, 140);
            settings.MaxColor = new Color(200, 210, 240, 220);

            settings.MinStartSize = 4;
            settings.MaxStartSize = 5;

            // Start and end sizes are drawn separately from the same 4–5 px range, so one particle
            // may still go from 4 to 5 px.
            settings.MinEndSize = 4;
            settings.MaxEndSize = 5;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
