/*
 * Sets up particles that burst out sideways and upward, then fall under strong gravity while
 * shrinking and fading, all fully opaque at birth.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for blood spurts (sangue) from hit enemies.
    /// </summary>
    class BloodParticleSystem : ParticleSystem
    {
        public BloodParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "bloodParticle";

            settings.MaxParticles = 400;

            // Life ranges from 0.8 / 1.5 ≈ 0.53 s up to 0.8 s.
            settings.Duration = TimeSpan.FromSeconds(.8);

            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = -80;
            settings.MaxHorizontalVelocity = 80;

            settings.MinVerticalVelocity = -150;
            settings.MaxVerticalVelocity = -50;

            // At 400 px/s² downward, a particle thrown up at 150 px/s stops rising after 150 / 400
            // = 0.375 s, which is within its life.
            settings.Gravity = new Vector3(0, 400, 0);

            settings.MinColor = new Color(120, 0, 0, 255);
            settings.MaxColor = new Color(200, 20, 20, 255);

            settings.MinStartSize = 6;
            settings.MaxStartSize = 12;

            settings.MinEndSize = 2;
            settings.MaxEndSize = 4;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
