/*
 * Drives the menus with key presses through the shared game and checks the top screen, entry
 * labels, GameScreen statics and the settings file beside the executable. Each test starts from
 * ToMainMenu, which restores the shipped settings file, so a file written by one test does not
 * carry into the next. Statics such as the difficulty and the redefined keys do carry over, and
 * the tests that depend on them set them first. Setting reads the file with System.Configuration,
 * independently of the game, so a test can see what Back wrote.
 */
#pragma warning disable CA1416 // File.SetUnixFileMode: the tests run on Linux
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // The main menu and its screens, driven with keys through the screen framework.
    [Collection("Game")]
    public class MenuTests
    {
        GameFixture fx;

        public MenuTests(GameFixture fx)
        {
            this.fx = fx;
        }

        // Moves the selection down n entries of the top menu and selects.
        void Choose(int n)
        {
            // Each Press is one frame held plus 40 frames for the menu to settle.
            for (int i = 0; i < n; i++)
                fx.Press(Keys.Down);
            fx.Press(Keys.Enter);
        }

        /// <summary>
        /// Options is the fourth main-menu entry, three below the top.
        /// </summary>
        OptionsMenuScreen OpenOptions()
        {
            fx.ToMainMenu();
            Choose(3);
            return fx.Top<OptionsMenuScreen>();
        }

        static string Setting(string key)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = GameFixture.SettingsPath;
            // Opens the mapped exe config fresh on every call, so it sees what the game has just
            // written; a missing key gives null.
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings[key]?.Value;
        }

        [Fact]
        public void UpDownMoveTheSelectionAndEnterSelects()
        {
            MainMenuScreen menu = fx.ToMainMenu();
            fx.Press(Keys.Down);
            fx.Press(Keys.Down);
            fx.Press(Keys.Up);
            // From entry 0, down twice and up once lands on 1.
            Assert.Equal(1, menu.selectedEntry);
            fx.Press(Keys.Up);
            fx.Press(Keys.Up);
            // Two more ups wrap from 1 through 0 to 4, the last entry.
            Assert.Equal(4, menu.selectedEntry);
        }

        [Fact]
        public void HowToPlayOpensAndCloses()
        {
            fx.ToMainMenu();
            // Entry 2 opens HowToPlayScreen, and Enter closes it back to the main menu.
            Choose(2);
            Assert.NotNull(fx.Top<HowToPlayScreen>());
            fx.Press(Keys.Enter);
            Assert.NotNull(fx.Top<MainMenuScreen>());
        }

        [Fact]
        public void EachOptionChangesItsLabel()
        {
            OptionsMenuScreen options = OpenOptions();
            string[] before = Array.ConvertAll(options.MenuEntries.ToArray(), e => e.Text);
            // Enter on each of the first four entries changes it once from the shipped settings,
            // and the labels show the new values.
            for (int i = 0; i < 4; i++)
            {
                options.selectedEntry = i;
                fx.Press(Keys.Enter);
            }
            Assert.Equal(new[] { "Fullscreen: on", "Antialiasing: on", "Bloom FX: Mild", "Difficulty: Hard" },
                         options.MenuEntries.GetRange(0, 4).ConvertAll(e => e.Text));
            Assert.NotEqual(before[0], options.MenuEntries[0].Text);
            options.selectedEntry = 0;
            // A second Enter on Fullscreen turns it off again, and this is checked on the graphics
            // device manager, not just the label.
            fx.Press(Keys.Enter);
            Assert.False(fx.Screens.graphics.IsFullScreen);
        }

        [Fact]
        public void RedefineInputTakesTheNextKeyAndButton()
        {
            OptionsMenuScreen options = OpenOptions();
            // Entry 4 of Options opens key redefinition. Enter on an entry waits for the next key,
            // here X, which becomes ShotKey.
            Choose(4);
            RedefineKeysMenuScreen keys = fx.Top<RedefineKeysMenuScreen>();
            fx.Press(Keys.Enter);
            fx.Press(Keys.X);
            Assert.Equal(Keys.X, GameScreen.ShotKey);
            Assert.Equal("Shot key: X", keys.MenuEntries[0].Text);

            keys.selectedEntry = 3;
            fx.Press(Keys.Enter);
            // Y is injected for one frame and then cleared, so both the press and the release
            // reach the input handling.
            fx.Screens.input.injectedGamePad = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.Y);
            fx.Step(1);
            fx.Screens.input.injectedGamePad = null;
            fx.Step(1);
            Assert.Equal(Buttons.Y, GameScreen.JumpButton);
            Assert.Equal("Jump button: Y", keys.MenuEntries[3].Text);
        }

        [Fact]
        public void AudioTurnsMusicAndSoundOnAndOff()
        {
            OpenOptions();
            // Entry 5 is Audio. Enter there turns music off, then one down and Enter turns sound
            // off.
            Choose(5);
            AudioMenuScreen audio = fx.Top<AudioMenuScreen>();
            fx.Press(Keys.Enter);
            Assert.False(GameScreen.musicOn);
            Choose(1);
            Assert.False(GameScreen.sfxOn);
            Assert.Equal("Music: off", audio.MenuEntries[0].Text);
            Assert.Equal("Sound: off", audio.MenuEntries[1].Text);
            // Escape closes Audio back to Options.
            fx.Press(Keys.Escape);
            Assert.NotNull(fx.Top<OptionsMenuScreen>());
        }

        [Fact]
        public void BackWritesTheSettingsAndTheMenuReadsThemBack()
        {
            OptionsMenuScreen options = OpenOptions();
            options.selectedEntry = 3;
            fx.Press(Keys.Enter);
            // Listing Down twice in one Step is still a single frame of Down held. Choose(2) then
            // moves on to the entry that writes the file and returns to the main menu.
            fx.Press(Keys.Down, Keys.Down);
            Choose(2);
            Assert.NotNull(fx.Top<MainMenuScreen>());
            Assert.Equal("h", Setting("difficulty"));
            // The jump key is written along with the changed difficulty.
            Assert.Equal("Space", Setting("jumpkey"));

            // Easy is set first, so reading Hard afterwards proves the new MainMenuScreen loaded
            // the difficulty from the file.
            GameScreen.GetDifficulty = Difficulty.Easy;
            fx.Run(() => fx.Screens.AddScreen(new MainMenuScreen(), null));
            Assert.Equal(Difficulty.Hard, GameScreen.GetDifficulty);
            // An OptionsMenuScreen built on the game thread labels entry 3 from the same value.
            Assert.Equal("Difficulty: Hard", fx.Run(() => new OptionsMenuScreen()).MenuEntries[3].Text);
        }

        [Fact]
        public void EscLeavesOptionsWithoutSaving()
        {
            OptionsMenuScreen options = OpenOptions();
            options.selectedEntry = 3;
            fx.Press(Keys.Enter);
            fx.Press(Keys.Escape);
            Assert.NotNull(fx.Top<MainMenuScreen>());
            // Escape does not write, so the file keeps the shipped "n".
            Assert.Equal("n", Setting("difficulty"));
        }

        [Fact]
        public void ExitAsksNoReturnsYesEnds()
        {
            fx.ToMainMenu();
            // Escape on the main menu asks with a MessageBoxScreen, and Escape there cancels
            // without requesting an exit.
            fx.Press(Keys.Escape);
            Assert.NotNull(fx.Top<MessageBoxScreen>());
            fx.Press(Keys.Escape);
            Assert.NotNull(fx.Top<MainMenuScreen>());
            Assert.False(fx.ExitRequested);
            // Up wraps from 0 to 4, Enter opens the box again, and a second Enter confirms.
            fx.Press(Keys.Up);
            fx.Press(Keys.Enter);
            fx.Press(Keys.Enter);
            Assert.True(fx.ExitRequested);
        }

        [Fact]
        public void PurchaseGameOpensTheStoreAndEnds()
        {
            // A shell script named xdg-open is put first on PATH and writes its first argument to
            // a file, so the opened address can be read back. PATH is restored in the finally.
            string dir = Directory.CreateTempSubdirectory().FullName;
            string opened = Path.Combine(dir, "opened");
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            File.SetUnixFileMode(Path.Combine(dir, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                fx.ToMainMenu();
                Choose(1);
                // The script runs as its own process, so the test polls every 100 ms for up to
                // five seconds.
                for (int i = 0; i < 50 && !File.Exists(opened); i++)
                    Thread.Sleep(100);
                Assert.Equal("http://store.steampowered.com/app/STEAM_APP_ID", File.ReadAllText(opened).Trim());
                // Choosing purchase also asks the game to exit.
                Assert.True(fx.ExitRequested);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void AttractModeStartsAfterTenIdleSecondsAndAnyKeyStopsIt()
        {
            MainMenuScreen menu = fx.ToMainMenu();
            // Nine idle seconds are not enough; the tenth second starts attract mode.
            fx.Step(9 * 60);
            Assert.False(fx.Screens.isAttractModePlaying);
            fx.Step(60);
            Assert.True(fx.Screens.isAttractModePlaying);
            // One frame of Down stops it, and the key does not reach the menu, so the selection
            // stays at 0.
            fx.Step(1, Keys.Down);
            fx.Step(2);
            Assert.False(fx.Screens.isAttractModePlaying);
            Assert.Equal(0, menu.selectedEntry);
        }

        [Fact]
        public void PlayGameReachesMainThroughLoadingAndPauseQuitReturns()
        {
            fx.ToMainMenu();
            // Enter held for one frame and two more frames leave a LoadingScreen among the
            // screens, not necessarily on top.
            fx.Step(1, Keys.Enter);
            fx.Step(2);
            Assert.Contains(fx.Screens.GetScreens(), s => s is LoadingScreen);
            fx.Step(60);
            Assert.NotNull(fx.Top<Main>());

            // Escape pauses. Choose(1) selects the second pause entry, the next Enter confirms,
            // and a second later the main menu is back with isPaused cleared.
            fx.Press(Keys.Escape);
            Assert.True(fx.Screens.isPaused);
            Choose(1);
            fx.Press(Keys.Enter);
            fx.Step(60);
            Assert.NotNull(fx.Top<MainMenuScreen>());
            Assert.False(fx.Screens.isPaused);
        }

        [Fact]
        public void AnUnknownDifficultyStaysAsItWasAndFullscreenOtherThanOnIsOff()
        {
            fx.ToMainMenu();
            // ToMainMenu has just restored the shipped file, and its difficulty "n" and fullscreen
            // "off" are replaced here with "x" and "maybe".
            File.WriteAllText(GameFixture.SettingsPath, File.ReadAllText(GameFixture.SettingsPath)
                .Replace("\"difficulty\" value=\"n\"", "\"difficulty\" value=\"x\"")
                .Replace("\"fullscreen\" value=\"off\"", "\"fullscreen\" value=\"maybe\""));
            GameScreen.GetDifficulty = Difficulty.Hard;
            GameScreen.Fullscreen = true;
            // The new menu reads the file. "x" leaves the Hard set beforehand, and "maybe" turns
            // fullscreen off.
            fx.Run(() => fx.Screens.AddScreen(new MainMenuScreen(), null));
            Assert.Equal(Difficulty.Hard, GameScreen.GetDifficulty);
            Assert.False(GameScreen.Fullscreen);
        }
    }
}
