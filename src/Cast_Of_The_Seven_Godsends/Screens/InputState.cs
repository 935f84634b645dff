/*
 * Keeps the keyboard state and four pad states for this frame and the previous one, and turns them
 * into edge tests: a key or button counts only on the frame it goes from up to down. Update must
 * run once per frame before any screen queries it, because each call shifts current into last. The
 * menu helpers combine these tests. The pad tests can be limited to one controlling player, while
 * keyboard presses are never filtered by player.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Keyboard and pad state of this frame and the last, read once per frame by ScreenManager and handed to the screens.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Matches the four PlayerIndex values; the loops cast 0 to 3 to PlayerIndex.
        /// </summary>
        public const int MaxInputs = 4;

        public KeyboardState CurrentKeyboardState, LastKeyboardState;
        public GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        // When set, player one's pad reads this instead of the real pad (the tests feed pad input this way).
        public GamePadState? injectedGamePad;

        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();
            for (int i = 0; i < MaxInputs; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                // Only pad slot 0 can be replaced by injectedGamePad. The last state still shifts
                // as usual, so an injected press is new only on the frame it first appears.
                CurrentGamePadStates[i] = (i == 0 && injectedGamePad.HasValue) ? injectedGamePad.Value : GamePad.GetState((PlayerIndex)i);
            }
        }

        public bool IsNewKeyPress(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key);
        }

        // The keyboard counts as player one's, or the controlling player's.
        bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The out value is only a label here: with no controlling player it reports player
            // one.
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return IsNewKeyPress(key);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;
                // A null controllingPlayer accepts any pad. The first pad with a new press wins
                // and is reported.
                if (controllingPlayer.HasValue && controllingPlayer.Value != playerIndex)
                    continue;
                if (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                    return true;
            }
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// The first key pressed this frame, or Keys.None.
        /// </summary>
        public Keys NewKeyPress()
        {
            // When several keys go down in the same frame, the order from GetPressedKeys decides
            // which one is returned. When none is new, FirstOrDefault yields the default Keys
            // value, which is Keys.None.
            return CurrentKeyboardState.GetPressedKeys().FirstOrDefault(k => LastKeyboardState.IsKeyUp(k));
        }

        /// <summary>
        /// The first pad button pressed this frame, if any.
        /// </summary>
        public Buttons? NewButtonPress(PlayerIndex? controllingPlayer)
        {
            PlayerIndex p;
            // Buttons are tried in enum order, so when several are newly pressed, the one earliest
            // in that order is returned.
            foreach (Buttons b in Enum.GetValues(typeof(Buttons)))
                if (IsNewButtonPress(b, controllingPlayer, out p))
                    return b;
            return null;
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The || chain stops at the first match, so playerIndex comes from the test that
            // succeeded. On no match, the last button test sets it to player one.
            return IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) || IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) || IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) || IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex p;
            return IsNewKeyPress(Keys.Up) || IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out p) || IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out p);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex p;
            return IsNewKeyPress(Keys.Down) || IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out p) || IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out p);
        }

        // Pause in game: Esc or Start.
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex p;
            return IsNewKeyPress(Keys.Escape) || IsNewButtonPress(Buttons.Start, controllingPlayer, out p);
        }
    }
}
