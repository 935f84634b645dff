/*
 * Sets up the rain effect: the constructor only forwards game and content to ParticleSystem, and
 * the override fills the ParticleSettings it is handed with fixed values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for rain over the castles (pioggia).
    /// </summary>
    class PioggiaParticleSystem : ParticleSystem
    {
        public PioggiaParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "pioggiaParticle";

            settings.MaxParticles = 1500;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            settings.DurationRandomness = .3f;

            // Both horizontal bounds are negative, so every drop gets a negative x speed of 10 to
            // 30, while its y speed of 600 to 800 is at least twenty times larger, giving a steep
            // slant.
            settings.MinHorizontalVelocity = -30;
            settings.MaxHorizontalVelocity = -10;

            settings.MinVerticalVelocity = 600;
            settings.MaxVerticalVelocity = 800;

            // Gravity points along +y, the same sign as the vertical velocities, so it adds to
            // their speed instead of slowing them.
            settings.Gravity = new Vector3(0, 200, 0);

            settings.MinColor = new Color(180, 190, 220, 120);
            settings.MaxColor = new Color(200, 210, 240, 200);

            // Start and end sizes share the same 3 to 4 range.
            settings.MinStartSize = 3;
            settings.MaxStartSize = 4;

            settings.MinEndSize = 3;
            settings.MaxEndSize = 4;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
