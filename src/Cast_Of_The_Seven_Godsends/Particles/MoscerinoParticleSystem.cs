/*
 * Sets up tiny dark particles that move off in any direction without gravity, slow to a stop and
 * fade.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for a swarm of gnats (moscerini) buzzing around and stopping.
    /// </summary>
    class MoscerinoParticleSystem : ParticleSystem
    {
        public MoscerinoParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "moscerinoParticle";

            settings.MaxParticles = 300;

            settings.Duration = TimeSpan.FromSeconds(1.2);

            settings.DurationRandomness = .5f;

            // The horizontal and vertical ranges are the same, so the random start velocity lies
            // in a square of ±60 px/s around the velocity given to AddParticle.
            settings.MinHorizontalVelocity = -60;
            settings.MaxHorizontalVelocity = 60;

            settings.MinVerticalVelocity = -60;
            settings.MaxVerticalVelocity = 60;

            settings.Gravity = new Vector3(0, 0, 0);

            // With EndVelocity 0, Move scales the start velocity by 1 - n, so speed falls linearly
            // to zero and a particle covers half the distance it would at constant speed.
            settings.EndVelocity = 0;

            settings.MinColor = new Color(30, 30, 20, 255);
            settings.MaxColor = new Color(60, 60, 40, 220);

            settings.MinStartSize = 3;
            settings.MaxStartSize = 5;

            settings.MinEndSize = 3;
            settings.MaxEndSize = 5;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
