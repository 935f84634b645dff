/*
 * Sets up the largest of these fire systems: up to 1000 big orange-to-yellow particles thrown up
 * and out, rising faster as they go, drawn additively.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the fire storm magic (tempesta di fuoco).
    /// </summary>
    class FireTempestaParticleSystem : ParticleSystem
    {
        public FireTempestaParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            // Once 1000 particles are alive, AddParticle recycles the oldest one, so emitting
            // faster than that shortens the visible trail instead of failing.
            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = -60;
            settings.MaxHorizontalVelocity = 60;

            settings.MinVerticalVelocity = -150;
            settings.MaxVerticalVelocity = -50;

            // At -30 px/s², a particle launched up at 50 px/s is moving up at 80 px/s by the end
            // of a 1 s life.
            settings.Gravity = new Vector3(0, -30, 0);

            settings.MinColor = new Color(255, 80, 20, 180);
            settings.MaxColor = new Color(255, 190, 70, 255);

            settings.MinStartSize = 30;
            settings.MaxStartSize = 60;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 20;

            settings.BlendState = BlendState.Additive;
        }
    }
}
