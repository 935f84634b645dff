/*
 * Supplies fixed particle settings to the ParticleSystem base: a smoke texture, a cap of 1600
 * particles, a 15-second duration, a constant gravity vector, and sizes that start small and end
 * much larger.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for creating a drifting smoke plume.
    /// </summary>
    class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";
            settings.MaxParticles = 1600;

            settings.Duration = TimeSpan.FromSeconds(15);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            // Equal minimum and maximum give every particle the same vertical velocity of -60,
            // while the horizontal component varies from 0 to 15.
            settings.MinVerticalVelocity = -60;
            settings.MaxVerticalVelocity = -60;

            settings.Gravity = new Vector3(-20, -5, 0);

            settings.EndVelocity = 0.75f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 4;
            settings.MaxStartSize = 7;

            // End sizes of 35 to 100 sit far above the 4 to 7 start range, so particles end much
            // larger than they start.
            settings.MinEndSize = 35;
            settings.MaxEndSize = 100;
        }
    }
}
