#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the sphere bonus effect.
    /// </summary>
    class SferaParticleSystem : ParticleSystem
    {
        public SferaParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Set up the constants that will control the look of this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "sferaParticle";

            settings.MaxParticles = 400;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.DurationRandomness = 1.0f;

            settings.MinHorizontalVelocity = 10;
            settings.MaxHorizontalVelocity = 40;

            settings.MinVerticalVelocity = -1;
            settings.MaxVerticalVelocity = -30;

            settings.Gravity = new Vector3(0, 15, 0);
            settings.MinColor = new Color(255,255,255,255);
            settings.MaxColor = new Color(255, 255, 255, 60);

            settings.MinStartSize = 1;
            settings.MaxStartSize = 5;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 40;

            // Use additive blending.
            settings.BlendState = BlendState.Additive;
        }
    }
}
