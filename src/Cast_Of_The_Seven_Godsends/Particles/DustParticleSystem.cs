/*
 * Sets up particles that drift up a little, slow down and grow as they fade, so each puff spreads
 * out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for dust (polvere) raised by Kandar's feet.
    /// </summary>
    class DustParticleSystem : ParticleSystem
    {
        public DustParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "dustParticle";

            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(.6);

            settings.DurationRandomness = .5f;

            settings.MinHorizontalVelocity = -30;
            settings.MaxHorizontalVelocity = 30;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = -40;

            settings.Gravity = new Vector3(0, 20, 0);

            // Move scales the start velocity from 1 down to 0.2 over the life, so a particle ends
            // at a fifth of its starting speed, with gravity still added on top.
            settings.EndVelocity = .2f;

            settings.MinColor = new Color(150, 130, 100, 150);
            settings.MaxColor = new Color(180, 160, 130, 100);

            settings.MinStartSize = 6;
            settings.MaxStartSize = 12;

            // End sizes above the start sizes make particles grow: a 6 px particle widens toward
            // 20–30 px, since Draw scales the texture to Size pixels wide.
            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
