/*
 * Configures a purple-tinted effect with the "neveParticle" texture through the same
 * InitializeSettings override pattern, adding no fields or logic of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    class PiagheParticleSystem : ParticleSystem
    {

        public PiagheParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "neveParticle";

            settings.MaxParticles = 500;

            // It uses the same 500-particle cap, 2.8-second lifetime and DurationRandomness of 1
            // as the petalo system.
            settings.Duration = TimeSpan.FromSeconds(2.8);

            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = -15;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 15;
            settings.MaxVerticalVelocity = -15;

            settings.Gravity = new Vector3(0, -15, 0);


            settings.MinRotateSpeed = 3;
            // Both bounds use RGB 128, 0, 128 with alpha 20. Additive blending scales by source
            // alpha, so each particle adds only about 20/255, roughly 8 percent, of that colour.
            settings.MinColor = new Color(128, 0, 128, 20);
            settings.MaxColor = new Color(128, 0, 128, 20);
           

            settings.MinStartSize = 30;
            settings.MaxStartSize = 60;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 10;

            settings.BlendState = BlendState.Additive;
        }
    }
}
