using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A layer of the level. ScrollSpeed is its parallax: below 1 background, 1 the play plane, above 1 foreground.
    /// Each draw opens its own SpriteBatch with the layer's camera, so call them outside any Begin/End.
    /// </summary>
    public class Layer
    {
        #region Level file data

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public bool Visible;

        public List<Item> Items;

        public Vector2 ScrollSpeed;

        #endregion

        #region Game data

        // the items with the isInFront / isLightEffected properties
        [XmlIgnore] public List<Item> ItemsFront;
        [XmlIgnore] public List<Item> ItemsLight;

        [XmlIgnore] public int level;

        // layers named ALPHA...
        [XmlIgnore] public bool mustDrawAlpha;

        // camera of the last update
        Vector2 camera;
        float zoom = 1f;

        #endregion

        public Layer()
        {
            Visible = true;
            Items = new List<Item>();
            ItemsFront = new List<Item>();
            ItemsLight = new List<Item>();
            ScrollSpeed = Vector2.One;
        }

        #region Update

        /// <summary>
        /// Keeps the camera for the draws and updates the items that Kandar touches.
        /// </summary>
        public void update(Vector2 cameraPosition, Viewport screen, bool mustZoom, float Zoom, Vector2 scrollSpeed, Vector2 kandarPos)
        {
            camera = cameraPosition;
            zoom = mustZoom ? Zoom : 1f;

            // Kandar's body: 128 px high, feet from X + 45 to X + 85
            Rectangle kandarBox = new Rectangle((int)kandarPos.X + 45, (int)kandarPos.Y, 40, 128);

            foreach (Item item in Items)
                item.update(kandarBox);
        }

        #endregion

        #region Draw

        // world -> screen for this layer: the camera moved by the parallax factor, then the zoom
        Matrix Transform(Vector2 cameraPosition, Vector2 scrollSpeed)
        {
            return Matrix.CreateTranslation(-cameraPosition.X * scrollSpeed.X, -cameraPosition.Y * scrollSpeed.Y, 0f) *
                Matrix.CreateScale(zoom, zoom, 1f);
        }

        void Begin(SpriteBatch sb, Effect effect, BlendState blend, Matrix transform)
        {
            // an AlphaTestEffect replaces SpriteBatch's own vertex transform
            AlphaTestEffect alphaTest = effect as AlphaTestEffect;
            if (alphaTest != null)
            {
                Viewport vp = sb.GraphicsDevice.Viewport;
                alphaTest.VertexColorEnabled = true;
                alphaTest.World = Matrix.Identity;
                alphaTest.View = transform;
                alphaTest.Projection = Matrix.CreateOrthographicOffCenter(0, vp.Width, vp.Height, 0, 0, 1);
            }

            sb.Begin(SpriteSortMode.Deferred, blend, null, null, null, effect, transform);
        }

        /// <summary>
        /// The layer's items, but those drawn in front of Kandar and the lights.
        /// </summary>
        public void draw(SpriteBatch sb, Vector2 cameraPosition, GameTime gt, Effect effect, BlendState blend, Color color)
        {
            if (!Visible)
                return;

            camera = cameraPosition;

            Begin(sb, effect, blend, Transform(cameraPosition, ScrollSpeed));
            foreach (Item item in Items)
            {
                if (!item.isInFront && !item.isLightEffected)
                    item.draw(sb, gt, color);
            }
            sb.End();
        }

        /// <summary>
        /// front: the isInFront items of the play plane; otherwise the whole (foreground) layer.
        /// Items over Kandar are drawn half transparent so he stays visible.
        /// </summary>
        public void drawFront(bool front, SpriteBatch sb, Vector2 scrollSpeed, AlphaTestEffect alphaEffect, GameTime gt,
            Vector2 kandarPos, bool tintPurple)
        {
            if (!Visible)
                return;

            Color color = tintPurple ? Color.MediumPurple : Color.White;
            Vector2 kandarCentre = new Vector2(kandarPos.X + 64, kandarPos.Y + 64);

            Begin(sb, alphaEffect, BlendState.NonPremultiplied, Transform(camera, scrollSpeed));
            foreach (Item item in front ? ItemsFront : Items)
            {
                if (item.isLightEffected)
                    continue;

                Rectangle bounds = item.Bounds;
                item.draw(sb, gt, bounds.Contains(kandarCentre) ? color * 0.5f : color);
            }
            sb.End();
        }

        /// <summary>
        /// The items of an ALPHA layer, blended over what is already drawn.
        /// </summary>
        public void drawAlpha(SpriteBatch sb, GameTime gt, Vector2 kandarPos)
        {
            if (!Visible)
                return;

            Begin(sb, null, BlendState.NonPremultiplied, Transform(camera, ScrollSpeed));
            foreach (Item item in Items)
                item.draw(sb, gt, Color.White);
            sb.End();
        }

        /// <summary>
        /// The isLightEffected items (those with isInFront == front), added to the light of the scene.
        /// lightLevel is their strength in percent (100 when not given); blinkColor makes them flicker.
        /// </summary>
        public void drawLights(SpriteBatch sb, AlphaTestEffect alphaEffect, bool front, GameTime gt, Vector2 kandarPos)
        {
            if (!Visible || ItemsLight.Count == 0)
                return;

            float time = (float)gt.TotalGameTime.TotalSeconds;

            Begin(sb, alphaEffect, BlendState.Additive, Transform(camera, ScrollSpeed));
            foreach (Item item in ItemsLight)
            {
                if (item.isInFront != front)
                    continue;

                float strength = item.lightLevel > 0 ? item.lightLevel / 100f : 1f;
                if (item.blinkColor)
                    strength *= 0.75f + 0.25f * (float)Math.Sin(time * 8f + item.Position.X);

                item.draw(sb, gt, Color.White * strength);
            }
            sb.End();
        }

        #endregion
    }
}
