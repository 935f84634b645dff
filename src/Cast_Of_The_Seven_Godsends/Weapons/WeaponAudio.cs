using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// One pooled sound slot of WeaponAudioManager.
    /// </summary>
    class WeaponAudio
    {
        public int name;
        public SoundEffectInstance soundInstance;

        public void Unload()
        {
            if (soundInstance != null) soundInstance.Dispose();
        }
    }
}
