/*
 * Sets up flame particles that rise and drift slightly to the right, shrinking as they fade and
 * adding light to what is behind them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the flame aura of the fire armour.
    /// </summary>
    class FireArmourParticleSystem : ParticleSystem
    {
        public FireArmourParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 400;

            settings.Duration = TimeSpan.FromSeconds(.8);

            settings.DurationRandomness = .3f;

            // The range -15 to 25 is not centred, so on average a particle also drifts 5 px/s to
            // the right of the velocity given to AddParticle.
            settings.MinHorizontalVelocity = -15;
            settings.MaxHorizontalVelocity = 25;

            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = -100;

            settings.Gravity = new Vector3(0, -5, 0);

            settings.MinColor = new Color(255, 200, 150, 150);
            settings.MaxColor = new Color(255, 255, 255, 230);

            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;

            settings.MinEndSize = 5;
            settings.MaxEndSize = 20;

            // Additive blending adds each particle's colour to what is behind it, so overlapping
            // flames brighten instead of covering one another.
            settings.BlendState = BlendState.Additive;
        }
    }
}
