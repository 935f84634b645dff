/*
 * Configures a larger and longer-lived effect than the others here, with up to 2000 particles and
 * a four-second lifetime. One bound of the vertical velocity is not fixed but comes from a Random
 * that all instances of the class share.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    class NevicataParticleSystem : ParticleSystem
    {

        public NevicataParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "neveParticle";

            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.DurationRandomness = 4;

            settings.MinHorizontalVelocity = -80;
            settings.MaxHorizontalVelocity = 80f;

            settings.MinVerticalVelocity = 280;
            // Random.Next(20, 50) excludes its upper bound, so this is an integer from 20 to 49,
            // drawn anew each time InitializeSettings runs.
            settings.MaxVerticalVelocity = rndGen.Next(20, 50);

            settings.Gravity = new Vector3(0, 50, 0);
            settings.MinColor = new Color(255, 255, 255, 255);
            settings.MaxColor = new Color(255, 255, 255, 55);
            settings.MaxRotateSpeed = 1.5f;


            settings.MinStartSize = 1;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 5;
            settings.MaxEndSize = 15;

            settings.BlendState = BlendState.AlphaBlend;
        }

        /// <summary>
        /// Because the field is static, it is initialised before any instance exists, so it is
        /// ready when InitializeSettings uses it.
        /// </summary>
        static Random rndGen = new Random();
    }
}
