/*
 * Sets up the black venom drops: the constructor forwards game and content to ParticleSystem, and
 * the override fills the ParticleSettings it is handed with fixed values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for black venom drops, the dark twin of VenomParticleSystem.
    /// </summary>
    class VenomBlackParticleSystem : ParticleSystem
    {
        public VenomBlackParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "venomParticle";

            settings.MaxParticles = 500;

            // At 0.8 seconds these drops are short-lived.
            settings.Duration = TimeSpan.FromSeconds(.8);

            settings.DurationRandomness = .5f;

            // Both horizontal bounds are 0, so drops get no x speed and move only along y.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            // Vertical speeds of 2 to 25, plus a small gravity of the same sign, keep the drops
            // slow.
            settings.MinVerticalVelocity = 2;
            settings.MaxVerticalVelocity = 25;

            settings.Gravity = new Vector3(0, 5, 0);

            settings.MinRotateSpeed = 3;

            // Both colours are near black, with no green and with red and blue of at most 40 out
            // of 255.
            settings.MinColor = new Color(30, 0, 40, 200);
            settings.MaxColor = new Color(10, 0, 10, 150);

            settings.MinStartSize = 9;
            settings.MaxStartSize = 1;

            settings.MinEndSize = 1;
            settings.MaxEndSize = 9;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
