#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for creating a burst of fire that gradually
    /// floats upward while fading. This derives from the more generic
    /// ParticleSystem base class, which handles the loading and drawing
    /// of particle textures.
    /// </summary>
    class SecondFireArmourParticleSystem : ParticleSystem
    {
        public SecondFireArmourParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Set up the constants that will control the look of this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 300;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.DurationRandomness = 0.1f;

            settings.MinHorizontalVelocity = -20;
            settings.MaxHorizontalVelocity = 30;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = -120;

            settings.Gravity = new Vector3(0, 5, 0);
            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinStartSize = 30;
            settings.MaxStartSize = 60;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 30;

            // Use additive blending.
            settings.BlendState = BlendState.Additive;
        }
    }
}
