/*
 * Lays out and drives a vertical menu. ScreenManager's input reaches HandleInput, which moves
 * selectedEntry with wrap-around and forwards a choice to the chosen entry's Selected handlers, or
 * a cancel to OnCancel, which by default exits the screen. Update tells each entry whether it is
 * highlighted. Draw recomputes entry positions, then draws the picture strip, the entries and the
 * title, all faded by TransitionAlpha. Subclasses fill MenuEntries and hook entry events, often to
 * OnCancel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A screen with a title and a column of entries: up/down moves the selection, select raises the entry's Selected, cancel calls OnCancel.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        public int selectedEntry = 0;
        string menuTitle;
        // Pictures drawn above the entries, left to right.
        Texture2D[] images;

        public List<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        /// <summary>
        /// images is iterated in Draw, so it must not be null; an empty array draws no pictures.
        /// </summary>
        public MenuScreen(string menuTitle, Texture2D[] images)
        {
            this.menuTitle = menuTitle;
            this.images = images;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #region Input

        public override void HandleInput(InputState input)
        {
            // An attract video is playing over the menu: MainMenuScreen reads the key that stops it.
            if (ScreenManager.isAttractModePlaying || menuEntries.Count == 0)
                return;

            if (input.IsMenuUp(ControllingPlayer))
                selectedEntry = (selectedEntry + menuEntries.Count - 1) % menuEntries.Count;

            if (input.IsMenuDown(ControllingPlayer))
                selectedEntry = (selectedEntry + 1) % menuEntries.Count;

            PlayerIndex playerIndex;
            // Select is tested first, so a frame that reports both select and cancel only selects.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                OnSelectEntry(selectedEntry, playerIndex);
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        // For hooking an entry's Selected straight to cancel (Back, Exit, Resume Game).
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Update(this, IsActive && i == selectedEntry, gameTime);
        }

        // Centres the entries in a column; they slide in from below while the screen transitions.
        void UpdateMenuEntryLocations()
        {
            float total = 0;
            foreach (MenuEntry entry in menuEntries)
                total += entry.GetHeight(this);

            // The entries are centred as a block, moved 40 px down, plus a transition offset:
            // TransitionPosition 0 adds nothing, 0.5 adds 50 px, 1 adds 200 px.
            float y = ((int)GameRes.HEIGHT - total) / 2 + 40 + (float)Math.Pow(TransitionPosition, 2) * 200;
            foreach (MenuEntry entry in menuEntries)
            {
                entry.Position = new Vector2(((int)GameRes.WIDTH - entry.GetWidth(this)) / 2, y);
                y += entry.GetHeight(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (ScreenManager.isAttractModePlaying)
                return;

            // Positions are recomputed on every draw because the transition offset changes each
            // frame and entry sizes depend on their current text.
            UpdateMenuEntryLocations();

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            float x = 0;
            foreach (Texture2D image in images)
            {
                spriteBatch.Draw(image, new Vector2(x, 0), Color.White * TransitionAlpha);
                x += image.Width;
            }

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Draw(this, IsActive && i == selectedEntry, gameTime);

            if (!string.IsNullOrEmpty(menuTitle))
            {
                Vector2 size = ScreenManager.Font26.MeasureString(menuTitle);
                // The title is centred horizontally at y = 120 and drawn after the entries.
                spriteBatch.DrawString(ScreenManager.Font26, menuTitle, new Vector2(((int)GameRes.WIDTH - size.X) / 2, 120), Color.Yellow * TransitionAlpha);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
