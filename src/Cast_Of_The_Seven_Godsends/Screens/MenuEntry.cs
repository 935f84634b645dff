/*
 * Holds one menu line, drawn as text or, when isImage is set and an image is loaded, as that
 * picture. MenuScreen sets Position, calls Update and Draw each frame saying whether the entry is
 * highlighted, and calls OnSelectEntry to raise Selected. selectionFade eases the highlight and
 * drives both the colour and the scale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// One line of a MenuScreen: a text, or (isImage) a picture. Raises Selected when chosen.
    /// </summary>
    class MenuEntry
    {
        public string Text;
        public Texture2D image;
        public bool isImage = false;
        // Set by MenuScreen's layout: top-left corner.
        public Vector2 Position;
        // 0..1, rises while selected.
        float selectionFade;

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public MenuEntry(string text)
        {
            Text = text;
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        bool DrawsImage
        {
            get { return isImage && image != null; }
        }

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // The fade moves 4 units per second, so a full fade in or out takes 0.25 s, about 15
            // frames at 60 fps; the clamps keep it within 0..1.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
            selectionFade = isSelected ? Math.Min(selectionFade + fadeSpeed, 1) : Math.Max(selectionFade - fadeSpeed, 0);
        }

        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            // At full fade the pulse swings ±0.05, so a selected entry's scale oscillates between
            // 1.05 and 1.15.
            float pulse = isSelected ? (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) * 0.05f * selectionFade : 0f;
            float scale = 1f + 0.1f * selectionFade + pulse;
            Vector2 size = new Vector2(GetWidth(screen), GetHeight(screen));
            // Drawing at Position + origin with a centred origin keeps the unscaled top-left at
            // Position, while scaling grows around the middle.
            Vector2 origin = size / 2;

            if (DrawsImage)
            {
                Color color = Color.Lerp(Color.Gray, Color.White, selectionFade) * screen.TransitionAlpha;
                spriteBatch.Draw(image, Position + origin, null, color, 0f, origin, scale, SpriteEffects.None, 0f);
            }
            else
            {
                Color color = Color.Lerp(Color.White, Color.Yellow, selectionFade) * screen.TransitionAlpha;
                spriteBatch.DrawString(screen.ScreenManager.Font26, Text, Position + origin, color, 0f, origin, scale, SpriteEffects.None, 0f);
            }
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            // An image entry without a loaded image is measured with the font, matching Draw's
            // fallback to text.
            return DrawsImage ? image.Height : screen.ScreenManager.Font26.LineSpacing;
        }

        public virtual int GetWidth(MenuScreen screen)
        {
            return DrawsImage ? image.Width : (int)screen.ScreenManager.Font26.MeasureString(Text).X;
        }
    }
}
