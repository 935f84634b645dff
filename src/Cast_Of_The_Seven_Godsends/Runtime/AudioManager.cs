using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The game's sound gate: sounds play only when soundOn (Main sets the flags from the settings).
    /// </summary>
    class AudioManager
    {
        public bool musicOn = true;
        public bool soundOn = true;

        // Restarts the instance.
        public void PlaySound(SoundEffectInstance sound)
        {
            if (!soundOn || sound == null) return;
            sound.Stop();
            sound.Play();
        }

        public void PlaySound(SoundEffect sound)
        {
            if (!soundOn || sound == null) return;
            sound.Play();
        }

        public void StopMusic()
        {
            MediaPlayer.Stop();
        }
    }
}
