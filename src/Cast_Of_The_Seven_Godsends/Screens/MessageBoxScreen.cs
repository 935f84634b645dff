/*
 * Shows a modal question as a popup. The message gets the yes/no key hints appended, HandleInput
 * raises Accepted or Cancelled and then exits, and Draw dims everything drawn beneath it before
 * drawing a tinted box with the text centred on screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A yes/no question over the current screen: select (Enter, A) raises Accepted, cancel (Esc, B) raises Cancelled; either closes it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        string message;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public MessageBoxScreen(string message)
        {
            this.message = message + "\nEnter, A = Yes\nEsc, B = No";
            // As a popup it does not mark the screens below as covered, so they keep drawing under
            // the dimmed layer.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Handlers run before ExitScreen starts the transition off; with no handlers the
                // box just closes.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font26;

            // At full alpha the back buffer is darkened to two thirds black.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (new Vector2((int)GameRes.WIDTH, (int)GameRes.HEIGHT) - textSize) / 2;
            // The box pads the text by 32 px left and right and by 16 px above and below: 400×120
            // text gives a 464×152 box.
            Rectangle box = new Rectangle((int)textPosition.X - 32, (int)textPosition.Y - 16, (int)textSize.X + 64, (int)textSize.Y + 32);

            spriteBatch.Begin();
            spriteBatch.Draw(ScreenManager.blankTexture, box, new Color(20, 20, 60) * TransitionAlpha);
            spriteBatch.DrawString(font, message, textPosition, Color.White * TransitionAlpha);
            spriteBatch.End();
        }
    }
}
