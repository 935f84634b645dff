/*
 * Sets up the wind-driven snowstorm: the constructor forwards game and content to ParticleSystem,
 * and the override fills the ParticleSettings it is handed with fixed values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for the snowstorm (tempesta di neve), driven by the wind.
    /// </summary>
    class TempestaNeveParticleSystem : ParticleSystem
    {
        public TempestaNeveParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "neveParticle";

            // 2000 is the largest particle cap of the systems here.
            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.DurationRandomness = 1f;

            // Horizontal speeds of -400 to -250 are larger than the vertical 80 to 200, so flakes
            // travel mostly sideways, along negative x.
            settings.MinHorizontalVelocity = -400;
            settings.MaxHorizontalVelocity = -250;

            settings.MinVerticalVelocity = 80;
            settings.MaxVerticalVelocity = 200;

            // Gravity along +y matches the sign of the vertical velocities and adds to them.
            settings.Gravity = new Vector3(0, 30, 0);

            // Both bounds are non-negative, so every flake spins the same way.
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 2;

            // Both colours are pure white and differ only in alpha, 255 against 120.
            settings.MinColor = new Color(255, 255, 255, 255);
            settings.MaxColor = new Color(255, 255, 255, 120);

            // Start and end sizes share the same 4 to 10 range.
            settings.MinStartSize = 4;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 4;
            settings.MaxEndSize = 10;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
