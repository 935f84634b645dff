/*
 * Fills ParticleSettings with fixed values for an effect using the "petalo" texture. The
 * constructor only forwards its arguments to ParticleSystem.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    class PetaloParticleSystem : ParticleSystem
    {

        public PetaloParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "petalo";

            settings.MaxParticles = 500;

            settings.Duration = TimeSpan.FromSeconds(2.8);

            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = -1;
            settings.MaxHorizontalVelocity = 1f;

            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 5;

            settings.Gravity = new Vector3(0, 15, 0);

            // Only the minimum rotate speed is set here, and MaxRotateSpeed keeps whatever value
            // it already has.
            settings.MinRotateSpeed = 3;

            // The start and end sizes each have equal bounds, so neither range has any spread: .01
            // at the start and 12 at the end.
            settings.MinStartSize = .01f;
            settings.MaxStartSize = .01f;

            settings.MinEndSize = 12;
            settings.MaxEndSize = 12;

            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
