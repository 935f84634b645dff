using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Heat-haze post effect: BeginDraw sends the scene into a render target, Draw puts it back
    /// on the previous target in thin horizontal strips, each shifted sideways by a moving sine wave.
    /// Done with SpriteBatch only (no custom shader can be built here). Off while there is no
    /// Distorter, while !isActive, and for techniques other than HeatHaze.
    /// </summary>
    public class DistortionComponent : DrawableGameComponent
    {
        public enum DistortionTechnique
        {
            DisplacementMapped,
            HeatHaze,
            PullIn,
            ZeroDisplacement,
        }

        #region Fields

        // Height of a strip, in pixels; waves per pixel down the screen; radians per second.
        const int StripHeight = 4;
        const float WaveFrequency = 0.05f;
        const float WaveSpeed = 4;

        public ContentManager cmDistortion;
        public Distorter Distorter;
        public bool isActive = true;

        SpriteBatch spriteBatch;
        RenderTarget2D sceneTarget;
        RenderTargetBinding[] previousTargets;
        bool isDrawingScene = false;

        #endregion

        public DistortionComponent(Game game)
            : base(game)
        {
        }

        bool IsDistorting
        {
            get
            {
                return isActive && Distorter != null && Distorter.DistortionScale > 0
                    && Distorter.Technique == DistortionTechnique.HeatHaze;
            }
        }

        /// <summary>
        /// Call before drawing the scene: while distorting, the scene goes into the component's render target.
        /// </summary>
        public void BeginDraw()
        {
            if (!IsDistorting || isDrawingScene) return;

            Viewport viewport = GraphicsDevice.Viewport;
            if (sceneTarget == null || sceneTarget.Width != viewport.Width || sceneTarget.Height != viewport.Height)
            {
                Unload();
                sceneTarget = new RenderTarget2D(GraphicsDevice, viewport.Width, viewport.Height);
            }
            previousTargets = GraphicsDevice.GetRenderTargets();
            GraphicsDevice.SetRenderTarget(sceneTarget);
            GraphicsDevice.Clear(Color.Black);
            isDrawingScene = true;
        }

        /// <summary>
        /// Puts the scene drawn since BeginDraw back on the previous target, distorted. Does nothing
        /// without a BeginDraw (the game also calls it, as a component, after the level has).
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!isDrawingScene) return;
            isDrawingScene = false;

            GraphicsDevice.SetRenderTargets(previousTargets.Length > 0 ? previousTargets : null);
            if (spriteBatch == null) spriteBatch = new SpriteBatch(GraphicsDevice);

            float time = (float)gameTime.TotalGameTime.TotalSeconds * WaveSpeed;
            float amplitude = Distorter.DistortionScale * sceneTarget.Width;
            DrawStrips(BlendState.Opaque, time, amplitude, Color.White);
            if (Distorter.DistortionBlur)
                DrawStrips(BlendState.AlphaBlend, time, amplitude / 2, Color.White * 0.5f);
        }

        void DrawStrips(BlendState blend, float time, float amplitude, Color color)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, blend, SamplerState.PointClamp, null, null);
            for (int y = 0; y < sceneTarget.Height; y += StripHeight)
            {
                int shift = (int)Math.Round(Math.Sin(time + y * WaveFrequency) * amplitude);
                // Reading the strip 'shift' pixels to the left moves it right; the clamp fills the edge.
                Rectangle strip = new Rectangle(-shift, y, sceneTarget.Width, Math.Min(StripHeight, sceneTarget.Height - y));
                spriteBatch.Draw(sceneTarget, new Vector2(0, y), strip, color);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Frees the render target (the level is being torn down).
        /// </summary>
        public void Unload()
        {
            if (sceneTarget != null) sceneTarget.Dispose();
            sceneTarget = null;
            isDrawingScene = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unload();
                if (spriteBatch != null) spriteBatch.Dispose();
                spriteBatch = null;
            }
            base.Dispose(disposing);
        }
    }
}
