/*
 * Sets up the poison cloud: the constructor forwards game and content to ParticleSystem, and the
 * override fills the ParticleSettings it is handed with fixed values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Custom particle system for a poison cloud (venom cloud) that swells and slows down.
    /// </summary>
    class VenomCloudParticleSystem : ParticleSystem
    {
        public VenomCloudParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "venomParticle";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.DurationRandomness = 1f;

            // Horizontal and vertical ranges are both -20 to 20, so particles drift out in every
            // direction from the emit point.
            settings.MinHorizontalVelocity = -20;
            settings.MaxHorizontalVelocity = 20;

            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 20;

            // Zero gravity adds nothing to the initial drift.
            settings.Gravity = new Vector3(0, 0, 0);

            settings.EndVelocity = .3f;

            // Rotation speeds from -1 to 1 let particles spin either way.
            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // Green dominates both colours, and alpha falls from 120 in MinColor to 60 in
            // MaxColor.
            settings.MinColor = new Color(90, 200, 60, 120);
            settings.MaxColor = new Color(140, 230, 90, 60);

            // Sizes grow from 20–40 to 60–100; this is the only system here whose whole end range
            // lies above its start range.
            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;

            settings.MinEndSize = 60;
            settings.MaxEndSize = 100;

            settings.BlendState = BlendState.AlphaBlend;
        }
    }
}
