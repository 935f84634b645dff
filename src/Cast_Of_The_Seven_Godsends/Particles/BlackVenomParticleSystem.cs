/*
 * Sets up particles that rise slowly from where they are added, then shrink and fade over about a
 * second. ParticleSystem.Initialize calls InitializeSettings once and sizes its ring buffer from
 * MaxParticles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the black venom aura of the black armour.
    /// </summary>
    class BlackVenomParticleSystem : ParticleSystem
    {
        public BlackVenomParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "venomParticle";

            settings.MaxParticles = 800;

            settings.Duration = TimeSpan.FromSeconds(1);

            // Life is Duration / (1 + 0.5 * random), so each particle lives between about 0.67 s
            // and 1 s.
            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = -15;
            settings.MaxHorizontalVelocity = 15;

            // Y grows downward, so a vertical velocity drawn between -20 and -60 sends particles
            // upward; Lerp works with the bounds either way round.
            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = -60;

            settings.Gravity = new Vector3(0, -10, 0);

            settings.MinColor = new Color(20, 0, 30, 160);
            settings.MaxColor = new Color(60, 0, 60, 100);

            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;

            settings.MinEndSize = 5;
            settings.MaxEndSize = 10;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
