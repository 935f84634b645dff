/*
 * Shows the game options as a menu, lets the player toggle fullscreen, antialiasing, bloom quality
 * and difficulty, opens sub-screens for input and audio, and writes every setting to the
 * executable's config file when Back is chosen. Entries are created with empty text and filled by
 * SetMenuEntryText, which each handler calls again after changing a value so the labels match the
 * current state. Fullscreen and antialiasing changes go to the graphics device at once, while the
 * file write happens only in Back, after which the screen exits and the game is unpaused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using System.Configuration;
using System.Reflection;
using System.IO;

namespace Cast_Of_The_Seven_Godsends
{
    class OptionsMenuScreen : MenuScreen
    {
        /// <summary>
        /// godModeMenuEntry gets a label in SetMenuEntryText but is not subscribed to a handler or
        /// added to MenuEntries.
        /// </summary>
        MenuEntry fullScreenMenuEntry, aliasingMenuEntry, gfxQualityMenuEntry, difficultyMenuEntry, redefineKeysMenuEntry, audioMenuEntry, godModeMenuEntry;
        /// <summary>
        /// Static, so the chosen difficulty is shared by every instance; the constructor reloads it
        /// from GetDifficulty each time.
        /// </summary>
        private static Difficulty currentDifficulty = Difficulty.Normal;	
		
		/// <summary>
		/// Empty title and an empty texture array are passed to the base menu.
		/// </summary>
		public OptionsMenuScreen() : base("", new Texture2D[0])
		{
			currentDifficulty = GetDifficulty;
			fullScreenMenuEntry = new MenuEntry(string.Empty);
            aliasingMenuEntry = new MenuEntry(string.Empty);
            gfxQualityMenuEntry = new MenuEntry(string.Empty);
            difficultyMenuEntry = new MenuEntry(string.Empty);
            redefineKeysMenuEntry = new MenuEntry(string.Empty);
            audioMenuEntry = new MenuEntry(string.Empty);
            godModeMenuEntry = new MenuEntry(string.Empty);

			// Runs before the entries are added so none of them is shown with empty text.
			SetMenuEntryText();

			MenuEntry backMenuEntry = new MenuEntry("Back");
			fullScreenMenuEntry.Selected += FullScreenMenuEntrySelected;
            aliasingMenuEntry.Selected += AliasingMenuEntrySelected;
            gfxQualityMenuEntry.Selected += GfxQualityMenuEntrySelected;
            difficultyMenuEntry.Selected += DifficultyMenuEntrySelected;
            redefineKeysMenuEntry.Selected += RedefineKeysMenuEntrySelected;
            audioMenuEntry.Selected += AudioMenuEntrySelected;
			backMenuEntry.Selected += Back;
			// Add order is display order, with Back last.
			MenuEntries.Add(fullScreenMenuEntry);
            MenuEntries.Add(aliasingMenuEntry);
            MenuEntries.Add(gfxQualityMenuEntry);
            MenuEntries.Add(difficultyMenuEntry);
            MenuEntries.Add(redefineKeysMenuEntry);
            MenuEntries.Add(audioMenuEntry);
			MenuEntries.Add(backMenuEntry);
		}

        public override void LoadContent()
        {
            base.LoadContent();

            // Refreshes the labels after base loading so they show the setting values current at
            // load time.
            SetMenuEntryText();
        }
			
		private void SetMenuEntryText()
		{
			fullScreenMenuEntry.Text = "Fullscreen: " + (Fullscreen ? "on" : "off") ;
			aliasingMenuEntry.Text = "Antialiasing: " + (Aliasing ? "on" : "off");
            gfxQualityMenuEntry.Text = "Bloom FX: " + GFXQuality; 
            difficultyMenuEntry.Text = "Difficulty: " + currentDifficulty;

            redefineKeysMenuEntry.Text = "Redefine Input ...";
            audioMenuEntry.Text = "Audio ... ";
            godModeMenuEntry.Text = "Godmode: " + (GameScreen.godmode ? "on" : "off");
		}
        private void godModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            GodMode = !GodMode;
            
            SetMenuEntryText();
        }
        private void DifficultyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Change the value by two because we want to have only Easy, Normal and Hard. We'll skip Retrogamer
            currentDifficulty += 2;

            // Once the stepped value passes Retrogamer it wraps back to Easy.
            if (currentDifficulty > Difficulty.Retrogamer)
                currentDifficulty = Difficulty.Easy;

            // Stores the choice back through GetDifficulty so it is read on the next visit and
            // saved by Back.
            GetDifficulty = currentDifficulty;

            SetMenuEntryText();
        }
        private void GfxQualityMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Steps bloom quality by one; any value whose underlying number exceeds 2 is set to
            // Maximum.
            GFXQuality++;

            if ((int)GFXQuality > 2)
                GFXQuality = GFXquality.Maximum;

            SetMenuEntryText();
        }

        private void RedefineKeysMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Pushes the key screen over this one for the same player index; this screen stays
            // underneath.
            ScreenManager.AddScreen(new RedefineKeysMenuScreen(), e.PlayerIndex);
        }
		private void FullScreenMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			Fullscreen = !Fullscreen;
			// Mirrors the flag into the graphics device manager, and ApplyChanges on the next line
			// commits the mode change.
			if (Fullscreen == true) ScreenManager.graphics.IsFullScreen = true; else ScreenManager.graphics.IsFullScreen = false;
            ScreenManager.graphics.ApplyChanges();
			SetMenuEntryText();
		}
		
		private void AliasingMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			Aliasing = !Aliasing;
            // PreferMultiSampling is only a request that the device may not honour.
            if (Aliasing == true) ScreenManager.graphics.PreferMultiSampling = true; else ScreenManager.graphics.PreferMultiSampling = false;
            ScreenManager.graphics.ApplyChanges();
			SetMenuEntryText();
		}

        private void AudioMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
			ScreenManager.AddScreen(new AudioMenuScreen(), e.PlayerIndex);
        }
		private void Back(object sender, PlayerIndexEventArgs e)
		{
            // Save preferences for future executions

            string varFullscr = "on", varAntiAlias = "off", varGFXquality = "max", varDiff = "n", varMusic, varSFX, varShotButton, varJumpButton, varShotKey, varJumpKey;
            
                 // Each setting is turned into the string form the config file holds, overwriting
                 // the initial values.
                 if (Fullscreen == true) varFullscr = "on"; else varFullscr = "off";
                 if (Aliasing == true) varAntiAlias = "on"; else varAntiAlias = "off";
            
                 // If the quality matches none of the three values, the initial "max" is kept;
                 // difficulty likewise keeps "n".
                 if (GFXQuality == GFXquality.Maximum) varGFXquality = "max";
            else if (GFXQuality == GFXquality.Mild) varGFXquality = "mild";
            else if (GFXQuality == GFXquality.None) varGFXquality = "none";
            
                 if (GetDifficulty == Difficulty.Easy) varDiff = "e";
            else if (GetDifficulty == Difficulty.Normal) varDiff = "n";
            else if (GetDifficulty == Difficulty.Hard) varDiff = "h";
            else if (GetDifficulty == Difficulty.Retrogamer) varDiff = "r";

            // Music and sound flags come from GameScreen's static fields, which the audio screen
            // can change.
            if (GameScreen.musicOn) varMusic = "on"; else varMusic = "off";
            if (GameScreen.sfxOn) varSFX = "on"; else varSFX = "off";
            // Buttons and keys are stored by their enum names via ToString.
            varShotButton = ShotButton.ToString();
            varJumpButton = JumpButton.ToString();
            varShotKey = ShotKey.ToString();
            varJumpKey = JumpKey.ToString();
                 

            // The config file is found next to the running assembly rather than in the working
            // directory.
            System.String directory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Set configuration file path

            System.String configPath = System.IO.Path.Combine(directory, "Cast_Of_The_Seven_Godsends.exe.config");
            ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap();

            // Get configuration file and assign new custom values
            configFileMap.ExeConfigFilename = configPath;
            // ConfigurationUserLevel.None opens the exe's own config file, not a per-user copy.
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);

            
            // Each key must already exist in appSettings; the indexer returns null for an absent
            // key.
            config.AppSettings.Settings["fullscreen"].Value = varFullscr;
            config.AppSettings.Settings["antialiasing"].Value = varAntiAlias;
            config.AppSettings.Settings["bloom"].Value = varGFXquality;
            config.AppSettings.Settings["difficulty"].Value = varDiff;
            config.AppSettings.Settings["music"].Value = varMusic;
            config.AppSettings.Settings["sound"].Value = varSFX;
            config.AppSettings.Settings["shotbutton"].Value = varShotButton;
            config.AppSettings.Settings["jumpbutton"].Value = varJumpButton;
            config.AppSettings.Settings["shotkey"].Value = varShotKey;
            config.AppSettings.Settings["jumpkey"].Value = varJumpKey;

            // Save this configuration
            config.Save();

            // Closes this options screen, then clears the pause flag so gameplay resumes.
            ExitScreen();
			ScreenManager.isPaused = false;
		}
	}
}
