using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Glow of the main menu's lights, done with SpriteBatch alone: the lights are drawn into a render target, shrunk, blurred by
    /// drawing shifted copies additively, and stretched back additively into the caller's target.
    /// Call order (MainMenuScreen.Draw): BeginDraw, SpriteBatch.Begin, draw the lights, DrawFixedGlow, SpriteBatch.End.
    /// Because the deferred sprite batch only draws at End, the glow shows the lights of the frame before.
    /// </summary>
    class BloomComponent : DrawableGameComponent
    {
        #region Fields

        // Full glow (bloom "max"); otherwise a milder, one-pass glow.
        bool full;
        SpriteBatch spriteBatch;
        RenderTarget2D sceneTarget;
        RenderTarget2D smallTarget1, smallTarget2;

        #endregion

        public BloomComponent(Game game, bool full)
            : base(game)
        {
            this.full = full;
        }

        #region Load

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            int w = GraphicsDevice.Viewport.Width, h = GraphicsDevice.Viewport.Height;
            sceneTarget = new RenderTarget2D(GraphicsDevice, w, h, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            smallTarget1 = new RenderTarget2D(GraphicsDevice, w / 8, h / 8, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            smallTarget2 = new RenderTarget2D(GraphicsDevice, w / 8, h / 8, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        protected override void UnloadContent()
        {
            spriteBatch.Dispose();
            sceneTarget.Dispose();
            smallTarget1.Dispose();
            smallTarget2.Dispose();
        }

        #endregion

        #region Draw

        /// <summary>
        /// What is drawn from now on goes into the glow's own target.
        /// </summary>
        public void BeginDraw()
        {
            if (sceneTarget != null)
                GraphicsDevice.SetRenderTarget(sceneTarget);
        }

        /// <summary>
        /// Writes the glow into target (cleared first): the scene shrunk to 1/8 (downscaleSteps is not used), blurred blurPasses times with copies shifted by
        /// blurRadius pixels, and stretched back at the given intensity, passed through transform. Leaves the glow's own target bound and clear.
        /// </summary>
        public void DrawFixedGlow(GameTime gameTime, ref RenderTarget2D target, Matrix transform, float intensity, int blurPasses, int blurRadius, int downscaleSteps)
        {
            if (sceneTarget == null)
                return;

            if (!full)
            {
                intensity /= 2;
                blurPasses = 1;
            }

            // Shrink to 1/8.
            GraphicsDevice.SetRenderTarget(smallTarget1);
            GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearClamp, null, null);
            spriteBatch.Draw(sceneTarget, smallTarget1.Bounds, Color.White);
            spriteBatch.End();

            // Blur: shifted copies added at a quarter each.
            RenderTarget2D source = smallTarget1, dest = smallTarget2;
            for (int pass = 0; pass < blurPasses; pass++)
            {
                GraphicsDevice.SetRenderTarget(dest);
                GraphicsDevice.Clear(Color.Transparent);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.LinearClamp, null, null);
                foreach (Point offset in new[] { new Point(-blurRadius, 0), new Point(blurRadius, 0), new Point(0, -blurRadius), new Point(0, blurRadius) })
                    spriteBatch.Draw(source, new Rectangle(offset.X, offset.Y, dest.Width, dest.Height), Color.White * 0.25f);
                spriteBatch.End();
                RenderTarget2D swap = source; source = dest; dest = swap;
            }

            // Stretch back into the caller's target.
            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.LinearClamp, null, null, null, transform);
            spriteBatch.Draw(source, target.Bounds, Color.White * Math.Min(intensity, 1f));
            if (intensity > 1f)
                spriteBatch.Draw(source, target.Bounds, Color.White * (intensity - 1f));
            spriteBatch.End();

            // The caller's sprite batch flushes this frame's lights at End: into the scene target, for the next glow.
            GraphicsDevice.SetRenderTarget(sceneTarget);
            GraphicsDevice.Clear(Color.Transparent);
        }

        #endregion
    }
}
