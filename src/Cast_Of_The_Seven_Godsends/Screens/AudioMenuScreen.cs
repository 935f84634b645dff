/*
 * A menu with two toggle entries and Back. Choosing Music or Sound flips the shared GameScreen
 * flag and rewrites both labels, and Back closes the screen through the base cancel handler.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Options, Audio: music and sound effects on/off (GameScreen.musicOn/sfxOn, saved by the Options menu's Back).
    /// </summary>
    class AudioMenuScreen : MenuScreen
    {
        MenuEntry musicMenuEntry, soundMenuEntry;

        public AudioMenuScreen()
            : base("Audio", new Texture2D[0])
        {
            musicMenuEntry = new MenuEntry(string.Empty);
            soundMenuEntry = new MenuEntry(string.Empty);
            MenuEntry backMenuEntry = new MenuEntry("Back");
            // The toggle entries start with empty text, so they get their labels here before the
            // first draw. With musicOn false, the first entry reads "Music: off".
            SetMenuEntryText();

            musicMenuEntry.Selected += delegate { GameScreen.musicOn = !GameScreen.musicOn; SetMenuEntryText(); };
            soundMenuEntry.Selected += delegate { GameScreen.sfxOn = !GameScreen.sfxOn; SetMenuEntryText(); };
            backMenuEntry.Selected += OnCancel;

            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(soundMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }

        void SetMenuEntryText()
        {
            musicMenuEntry.Text = "Music: " + (GameScreen.musicOn ? "on" : "off");
            soundMenuEntry.Text = "Sound: " + (GameScreen.sfxOn ? "on" : "off");
        }
    }
}
