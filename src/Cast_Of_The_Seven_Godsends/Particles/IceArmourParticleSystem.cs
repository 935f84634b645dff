/*
 * Sets up small bright particles that rise slowly, spin, and shrink while fading, drawn
 * additively.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the cold aura of the ice armour.
    /// </summary>
    class IceArmourParticleSystem : ParticleSystem
    {
        public IceArmourParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "iceParticle";

            settings.MaxParticles = 400;

            settings.Duration = TimeSpan.FromSeconds(.8);

            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = -20;
            settings.MaxHorizontalVelocity = 20;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = -60;

            settings.Gravity = new Vector3(0, -10, 0);

            // Move sets Rotation = RotateSpeed * age, so a particle spins at up to 2 rad/s,
            // turning about 1.6 rad over a 0.8 s life.
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 2;

            // The colour is Color.Lerp between these two with one random factor, alpha included,
            // so alpha starts between 120 and 200 and is then scaled by 1 - n as the particle
            // ages.
            settings.MinColor = new Color(150, 220, 255, 120);
            settings.MaxColor = new Color(220, 245, 255, 200);

            settings.MinStartSize = 10;
            settings.MaxStartSize = 25;

            settings.MinEndSize = 2;
            settings.MaxEndSize = 6;

            settings.BlendState = BlendState.Additive;
        }
    }
}
