/*
 * Lets the player rebind the shot and jump keys and pad buttons. Choosing a binding entry marks it
 * as waiting and adds a prompt. While it waits, HandleInput skips normal menu handling and takes
 * the next new key or button for that binding. An assignment or Escape clears the wait and
 * rebuilds all entry texts from the current bindings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Options, Redefine Input: select an entry, then the next key (or pad button) pressed becomes the shot or jump key (button). Esc while waiting keeps the old one.
    /// </summary>
    class RedefineKeysMenuScreen : MenuScreen
    {
        MenuEntry shotKeyMenuEntry, jumpKeyMenuEntry, shotButtonMenuEntry, jumpButtonMenuEntry;
        // The entry waiting for a key or button, or null.
        MenuEntry waiting;

        public RedefineKeysMenuScreen()
            : base("Redefine Input", new Texture2D[0])
        {
            shotKeyMenuEntry = new MenuEntry(string.Empty);
            jumpKeyMenuEntry = new MenuEntry(string.Empty);
            shotButtonMenuEntry = new MenuEntry(string.Empty);
            jumpButtonMenuEntry = new MenuEntry(string.Empty);
            MenuEntry backMenuEntry = new MenuEntry("Back");
            // Fills the four binding entries with their current values before they are added, so
            // layout measures real text.
            SetMenuEntryText();

            shotKeyMenuEntry.Selected += Wait;
            jumpKeyMenuEntry.Selected += Wait;
            shotButtonMenuEntry.Selected += Wait;
            jumpButtonMenuEntry.Selected += Wait;
            backMenuEntry.Selected += OnCancel;

            MenuEntries.Add(shotKeyMenuEntry);
            MenuEntries.Add(jumpKeyMenuEntry);
            MenuEntries.Add(shotButtonMenuEntry);
            MenuEntries.Add(jumpButtonMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }

        void Wait(object sender, PlayerIndexEventArgs e)
        {
            // sender is the entry itself, since MenuEntry raises Selected with this.
            waiting = (MenuEntry)sender;
            waiting.Text += "  (press a " + (waiting == shotKeyMenuEntry || waiting == jumpKeyMenuEntry ? "key" : "pad button") + ")";
        }

        void SetMenuEntryText()
        {
            shotKeyMenuEntry.Text = "Shot key: " + ShotKey;
            jumpKeyMenuEntry.Text = "Jump key: " + JumpKey;
            shotButtonMenuEntry.Text = "Shot button: " + ShotButton;
            jumpButtonMenuEntry.Text = "Jump button: " + JumpButton;
        }

        public override void HandleInput(InputState input)
        {
            if (waiting == null)
            {
                base.HandleInput(input);
                return;
            }

            Keys key = input.NewKeyPress();
            // Both are read on every waiting frame; only the one matching the waiting entry's kind
            // is used.
            Buttons? button = input.NewButtonPress(ControllingPlayer);

            // Escape is tested first, so it can never be bound and always cancels the wait.
            if (key == Keys.Escape)
                waiting = null;
            else if (waiting == shotKeyMenuEntry && key != Keys.None)
                ShotKey = key;
            else if (waiting == jumpKeyMenuEntry && key != Keys.None)
                JumpKey = key;
            else if (waiting == shotButtonMenuEntry && button.HasValue)
                ShotButton = button.Value;
            else if (waiting == jumpButtonMenuEntry && button.HasValue)
                JumpButton = button.Value;
            else
                return;

            waiting = null;
            // Rebuilding the texts also drops the prompt that Wait appended, including after
            // Escape.
            SetMenuEntryText();
        }
    }
}
