/*
 * Builds the two-entry pause menu. Choosing Resume Game calls the base OnCancel handler directly.
 * Choosing Quit Game pushes a confirmation MessageBoxScreen for the controlling player. Accepting
 * that box sets ScreenManager.mustUnloadAndReturnToMainMenu, clears ScreenManager.isPaused and
 * then cancels this screen with PlayerIndex.One.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class PauseMenuScreen : MenuScreen
    {
		public PauseMenuScreen() : base("Paused", new Texture2D[0])
		{
			// Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
		}
		
		private void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");
            

			confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            // The confirmation box is tied to the same player who controls this menu.
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }
		
		private void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Both flags are set before OnCancel runs, so they already hold when this screen is
            // cancelled.
            ScreenManager.mustUnloadAndReturnToMainMenu = true;
            ScreenManager.isPaused = false;
            OnCancel(PlayerIndex.One);
        }
		
		
    }
}
