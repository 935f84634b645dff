/*
 * Configures a particle system with the venomParticle texture: up to 1000 additive magenta
 * particles living about a second, growing from 5 to 10 in size to 10 to 20. InitializeSettings
 * fills the settings object the base class supplies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class BlackWeaponsParticleSystem: ParticleSystem
    {
        public BlackWeaponsParticleSystem(Game game, ContentManager content) : base(game, content)
        {

        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "venomParticle";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = 40;
            settings.MaxHorizontalVelocity = 20;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = -25;

            // Vertical gravity is a random whole number from -15 to 14, drawn each time settings
            // are initialized, so it can differ between instances.
            settings.Gravity = new Vector3(0, n.Next(-15,15), 0);

            settings.MinRotateSpeed = 3;

            settings.MinColor = new Color(222, 84, 184, 80);
            // Same magenta hue at both ends; only alpha varies, from 80 to 160.
            settings.MaxColor = new Color(222, 84, 184, 160);

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 20;

         

            settings.BlendState = BlendState.Additive;
        }

       /// <summary>
       /// Static, so every instance draws gravity from one shared generator.
       /// </summary>
       static Random n = new Random();
    }
}
