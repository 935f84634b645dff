/*
 * Configures a particle effect by filling the ParticleSettings passed to its InitializeSettings
 * override with fixed values. The constructor only forwards the game and content manager to
 * ParticleSystem, and the class keeps no state of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    class MassoArmourParticleSystem : ParticleSystem
    {

        public MassoArmourParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 600;

            // Each particle lasts 0.6 seconds, or 600 milliseconds, before DurationRandomness of
            // .1 is applied.
            settings.Duration = TimeSpan.FromSeconds(.6);

            settings.DurationRandomness = .1f;

            settings.MinHorizontalVelocity = -20;
            settings.MaxHorizontalVelocity = 30;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = -120;

            settings.Gravity = new Vector3(0, 5, 0);

            // The two colours differ only in alpha, 100 versus 250 out of 255, so the colour range
            // varies opacity alone.
            settings.MinColor = new Color(255, 255, 255, 100);
            settings.MaxColor = new Color(255, 255, 255, 250);

            settings.MinStartSize = 10;
            settings.MaxStartSize = 50;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 80;

            settings.BlendState = BlendState.Additive;
        }
    }
}
