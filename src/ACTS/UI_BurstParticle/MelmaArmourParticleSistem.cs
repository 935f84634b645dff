/*
 * Configures a second effect in the same way, with fixed values set in the InitializeSettings
 * override and no state beyond what ParticleSystem holds. It differs from the "fire" system by its
 * texture, its NonPremultiplied blending, its negative gravity and a nonzero MaxRotateSpeed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    class MelmaArmourParticleSystem : ParticleSystem
    {

        public MelmaArmourParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "neveParticle";

            settings.MaxParticles = 600;

            // The lifetime is half a second, 500 milliseconds, with DurationRandomness of .5.
            settings.Duration = TimeSpan.FromSeconds(.5);

            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = -60;
            settings.MaxHorizontalVelocity = 60f;

            settings.MinVerticalVelocity = 20;
            settings.MaxVerticalVelocity = -20;

            settings.Gravity = new Vector3(0, -15f, 0);
            settings.MaxRotateSpeed = .1f;

            // Both bounds are LightGray, so the colour range collapses to that one value.
            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.LightGray;
            

            settings.MinStartSize = 20;
            settings.MaxStartSize = 30;

            settings.MinEndSize = 4;
            settings.MaxEndSize = 1;

            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
