/*
 * Base of each screen in ScreenManager's stack, plus static settings shared by every screen.
 * Update drives a per-screen transition: TransitionPosition moves toward 0 while the screen is
 * uncovered and toward 1 while it is covered or exiting, and ScreenState follows from where the
 * position is. ExitScreen either removes the screen at once or sets IsExiting, so that Update
 * removes it when the off transition ends. ScreenManager must be set before either of them runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// One layer of the screen stack kept by ScreenManager (menus, popups, the game itself).
    /// Also holds the game-wide settings: MainMenuScreen reads them from the settings file, the option screens change them, Main passes them on.
    /// </summary>
    public abstract class GameScreen
    {
        #region Settings

        public static bool Fullscreen = false;
        public static bool Aliasing = false;
        public static GFXquality GFXQuality = GFXquality.Maximum;
        public static Difficulty GetDifficulty = Difficulty.Normal;
        public static bool godmode = false;
        /// <summary>
        /// GodMode and the public godmode field hold the same value, so writing either one changes
        /// both.
        /// </summary>
        public static bool GodMode
        {
            get { return godmode; }
            set { godmode = value; }
        }
        public static bool musicOn = true;
        public static bool sfxOn = true;
        public static Buttons ShotButton = Buttons.X;
        public static Buttons JumpButton = Buttons.A;
        public static Keys ShotKey = Keys.Z;
        public static Keys JumpKey = Keys.Space;

        #endregion

        #region Properties

        // A popup leaves the screens below it drawn.
        public bool IsPopup = false;
        public TimeSpan TransitionOnTime = TimeSpan.Zero;
        public TimeSpan TransitionOffTime = TimeSpan.Zero;
        // 1 = fully off, 0 = fully on.
        public float TransitionPosition = 1f;
        public ScreenState ScreenState = ScreenState.TransitionOn;
        public bool IsExiting = false;
        public ScreenManager ScreenManager;
        public PlayerIndex? ControllingPlayer;
        bool otherScreenHasFocus;

        /// <summary>
        /// Opacity for drawing: with TransitionPosition 0.25, alpha is 0.75.
        /// </summary>
        public float TransitionAlpha
        {
            get { return 1f - TransitionPosition; }
        }

        public bool IsActive
        {
            // A screen still fading in counts as active. A hidden or leaving screen does not, and
            // neither does any screen while another has focus.
            get { return !otherScreenHasFocus && (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active); }
        }

        #endregion

        #region Methods

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                // Transition returns false once the position reaches 1, and only then is the
                // screen removed.
                if (!Transition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = Transition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = Transition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        // Moves TransitionPosition towards 0 (direction -1) or 1 (+1); false once it is there.
        bool Transition(GameTime gameTime, TimeSpan time, int direction)
        {
            // A zero duration covers the whole way in one call. Otherwise the step is the elapsed
            // share of the duration: 16.67 ms of a 500 ms fade moves 0.033.
            float delta = time == TimeSpan.Zero ? 1f : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            TransitionPosition = MathHelper.Clamp(TransitionPosition + delta * direction, 0f, 1f);
            return direction < 0 ? TransitionPosition > 0f : TransitionPosition < 1f;
        }

        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Leaves the stack after the off transition.
        /// </summary>
        public void ExitScreen()
        {
            // With no off transition there is nothing to animate, so the screen is removed
            // immediately.
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }

        #endregion
    }
}
