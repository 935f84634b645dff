/*
 * Loads weapon, bonus and enemy sound effects and keeps four pools of reusable sound instances so
 * that several hits of the same kind can sound at the same time. Load must run first: it fills
 * each pool with 20 WeaponAudio entries whose name tag records which pool they belong to.
 * PlaySound chooses a pool by that tag, moves one idle entry into the shared soundInstances list
 * and hands it to the AudioManager to play. Update, called repeatedly, sends entries that have
 * stopped back to the pool matching their tag, and UnloadContent releases the loaded effects and
 * every pooled entry.
 */
namespace Cast_Of_The_Seven_Godsends
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;

    /// <summary>
    /// Manages the sound effects.
    /// </summary>
    internal static class WeaponAudioManager
    {
        #region field

        /// <summary>
        /// Source effects loaded by Load; the pools below create their own instances from these.
        /// </summary>
        public static SoundEffect CommonBulletHitSound; 
        public static SoundEffect CommonBulletMissSound;
        public static SoundEffect EndOfLevelPointSound;

        public static SoundEffect InsettiBulletHitSound;

        public static SoundEffect FuocoBulletHitSound;

        public static SoundEffect SplatBulletHitSound;

        /// <summary>
        /// Single shared instances created once in Load, separate from the pools and not returned
        /// by Update.
        /// </summary>
        public static SoundEffectInstance CommonBulletHitSoundInstance;
        public static SoundEffectInstance CommonBulletMissSoundInstance;
        public static SoundEffectInstance EndOfLevelPointSoundInstance;
        public static SoundEffectInstance FireBulletHitSoundInstance;

        public static SoundEffect CommonEnemyBulletSound2;
        /// <summary>
        /// Built directly from loaded effects; apart from EnemyBullet2, the SoundEffect itself is
        /// not kept in a field, so only the instance is reachable.
        /// </summary>
        public static SoundEffectInstance CommonBossStepSoundInstance, CommonEnemyBulletSoundInstance, CommonEnemyBulletSound2Instance, CommonEnemyBulletSound3Instance;
        public static SoundEffectInstance ElecBulletHitSoundInstance, IceBulletHitSoundInstance, IceFrozenSoundInstance;

        public static int soundHitCounter = 0;
        public static int soundMissCounter = 0;

        /// <summary>
        /// Idle entries waiting to be played, one pool per sound kind; an entry is either in one of
        /// these pools or in soundInstances.
        /// </summary>
        public static List<WeaponAudio> commonMissSounds;
        public static List<WeaponAudio> commonHitSounds;
        public static List<WeaponAudio> commonFuocoHitSounds;
        public static List<WeaponAudio> commonPiagheHitSounds;

        public static List<WeaponAudio> brandistoccoMissSounds;
        public static List<WeaponAudio> brandistoccoHitSounds;
        public static List<WeaponAudio> brandistoccoFuocoHitSounds;
        public static List<WeaponAudio> brandistoccoPiagheHitSounds;

        public static List<WeaponAudio> mazzafrustoMissSounds;
        public static List<WeaponAudio> mazzafrustoHitSounds;
        public static List<WeaponAudio> mazzafrustoFuocoHitSounds;
        public static List<WeaponAudio> mazzafrustoPiagheHitSounds;

        public static List<WeaponAudio> lamarotanteMissSounds;
        public static List<WeaponAudio> lamarotanteHitSounds;
        public static List<WeaponAudio> lamarotanteFuocoHitSounds;
        public static List<WeaponAudio> lamarotantePiagheHitSounds;

        /// <summary>
        /// Entries currently lent out by PlaySound; Update moves them back once they stop.
        /// </summary>
        public static List<WeaponAudio> soundInstances;
        #endregion

        #region method

        /// <summary>
        /// Load all the sound effects
        /// </summary>
        /// <param name="content"></param>
        public static void Load(ContentManager content)
        {
            // these are the effects to be played when the laser qw bullet hits and miss. Yes, they're terrible.
            CommonBulletHitSound = content.Load<SoundEffect>("Sounds/Weapons/BulletHitSound");
            CommonBulletMissSound = content.Load<SoundEffect>("Sounds/Weapons/BulletMissSound");
            EndOfLevelPointSound = content.Load<SoundEffect>("Sounds/Bonus/EndOfLevelPointCount");
            // These three instances are separate from the pooled ones created below from the same
            // effects.
            CommonBulletMissSoundInstance = CommonBulletMissSound.CreateInstance();
            EndOfLevelPointSoundInstance = EndOfLevelPointSound.CreateInstance();
            CommonBulletHitSoundInstance = CommonBulletHitSound.CreateInstance();

            InsettiBulletHitSound = content.Load<SoundEffect>("Sounds/Weapons/Api_3");
            FuocoBulletHitSound = content.Load<SoundEffect>("Sounds/Weapons/Fire_Hit");
            FireBulletHitSoundInstance = FuocoBulletHitSound.CreateInstance();
            SplatBulletHitSound = content.Load<SoundEffect>("Sounds/Weapons/Splat");
            CommonBossStepSoundInstance = content.Load<SoundEffect>("Sounds/Enemies/Common/BossStep").CreateInstance();
            CommonEnemyBulletSoundInstance = content.Load<SoundEffect>("Sounds/Enemies/Common/EnemyBullet").CreateInstance();
            CommonEnemyBulletSound2 = content.Load<SoundEffect>("Sounds/Enemies/Common/EnemyBullet2");
            CommonEnemyBulletSound2Instance = CommonEnemyBulletSound2.CreateInstance();
            CommonEnemyBulletSound3Instance = content.Load<SoundEffect>("Sounds/Enemies/Common/EnemyBullet3").CreateInstance();
            ElecBulletHitSoundInstance = content.Load<SoundEffect>("Sounds/Weapons/ElecHit").CreateInstance();
            IceBulletHitSoundInstance = content.Load<SoundEffect>("Sounds/Weapons/IceHit").CreateInstance();
            IceFrozenSoundInstance = content.Load<SoundEffect>("Sounds/Weapons/IceFrozen").CreateInstance();
            // puts all the WeaponAudioData in the Audio Lists, in 20 copies
            soundInstances = new List<WeaponAudio>();

            // The loop always adds 20 entries; the constructor argument only presizes the list and
            // does not limit it.
            commonMissSounds = new List<WeaponAudio>(20);
            for (int i = 0; i < 20; i++)
            {
                commonMissSounds.Add(new WeaponAudio());
                // The tag set here is what PlaySound and Update compare to route the entry to and
                // from this pool.
                commonMissSounds[i].name = (int)WeaponAudioData.Common;
                commonMissSounds[i].soundInstance = CommonBulletMissSound.CreateInstance();
            }

            commonHitSounds = new List<WeaponAudio>(30);
            for (int i = 0; i < 20; i++)
            {
                commonHitSounds.Add(new WeaponAudio());
                // This hit pool is tagged Brandistocco, so PlaySound with the Brandistocco value
                // plays the common hit sound.
                commonHitSounds[i].name = (int)WeaponAudioData.Brandistocco;
                commonHitSounds[i].soundInstance = CommonBulletHitSound.CreateInstance();
            }

            // Capacity 10 but 20 entries are added; the list grows as needed.
            commonFuocoHitSounds = new List<WeaponAudio>(10);
            for (int i = 0; i < 20; i++)
            {
                commonFuocoHitSounds.Add(new WeaponAudio());
                commonFuocoHitSounds[i].name = (int)WeaponAudioData.Fuoco;
                commonFuocoHitSounds[i].soundInstance = FuocoBulletHitSound.CreateInstance();
            }

            commonPiagheHitSounds = new List<WeaponAudio>(10);
            for (int i = 0; i < 20; i++)
            {
                commonPiagheHitSounds.Add(new WeaponAudio());
                commonPiagheHitSounds[i].name = (int)WeaponAudioData.Piaghe;
                commonPiagheHitSounds[i].soundInstance = SplatBulletHitSound.CreateInstance();
            }
        }
        /// <summary>
        /// Plays a sound of the type required
        /// </summary>
        /// <param name="nameSuono">Which kind of sound the weapon is going to do</param>
        public static void PlaySound(int nameSuono, AudioManager audio)
        {
            // The checks are separate ifs; a value matching none of them plays nothing.
            if (nameSuono == (int)WeaponAudioData.Common)
                Add(commonMissSounds, audio);

            if (nameSuono == (int)WeaponAudioData.Brandistocco)
                Add(commonHitSounds, audio);

            if (nameSuono == (int)WeaponAudioData.Fuoco)
                Add(commonFuocoHitSounds, audio);

            if (nameSuono == (int)WeaponAudioData.Piaghe)
                Add(commonPiagheHitSounds, audio);
        }
        /// <summary>
        /// Add a specific sound
        /// </summary>
        /// <param name="weaponAudio">Instance for a sound</param>
        /// <param name="audio">Audio effect Manager</param>
        private static void Add(List<WeaponAudio> weaponAudio, AudioManager audio)
        {
            // The body ends in break, so at most one entry, always index 0, is taken; for example
            // a pool of 20 drops to 19 and soundInstances grows by one. An empty pool plays
            // nothing, so a 21st request of one kind while all 20 are still playing is silently
            // skipped.
            for (int i = 0; i < weaponAudio.Count; i++)
            {
                soundInstances.Add(weaponAudio[i]);
                weaponAudio.RemoveAt(i);
                // The last element of soundInstances is the entry appended two lines above.
                audio.PlaySound(soundInstances[soundInstances.Count - 1].soundInstance);
                break;
            }
        }
        /// <summary>
        /// Returns the sound instances that are no longer playing to their lists
        /// </summary>
        public static void Update()
        {
            // Walking backward keeps RemoveAt from shifting entries that have not been checked
            // yet.
            for (int i = soundInstances.Count - 1; i >= 0; i--)
            {
                // Any state other than Playing, including Paused, counts as finished and sends the
                // entry back.
                if (soundInstances[i].soundInstance.State != Microsoft.Xna.Framework.Audio.SoundState.Playing)
                {
                    {
                        if (soundInstances[i].name == (int)WeaponAudioData.Common)
                            commonMissSounds.Add(soundInstances[i]);

                        if (soundInstances[i].name == (int)WeaponAudioData.Brandistocco)
                            commonHitSounds.Add(soundInstances[i]);

                        if (soundInstances[i].name == (int)WeaponAudioData.Fuoco)
                            commonFuocoHitSounds.Add(soundInstances[i]);

                        if (soundInstances[i].name == (int)WeaponAudioData.Piaghe)
                            commonPiagheHitSounds.Add(soundInstances[i]);
                    }
                    // The entry leaves soundInstances even when its tag matches no pool, in which
                    // case it is held by neither list.
                    soundInstances.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Dispose all the sounds
        /// </summary>
        public static void UnloadContent()
        {
            // Only these five effects are disposed here.
            CommonBulletHitSound.Dispose();
            CommonBulletMissSound.Dispose();
            InsettiBulletHitSound.Dispose();
            FuocoBulletHitSound.Dispose();
            SplatBulletHitSound.Dispose();

            // Idle entries in each pool are unloaded one by one.
            for (int i = 0; i < commonMissSounds.Count; i++)
                commonMissSounds[i].Unload();

            for (int i = 0; i < commonHitSounds.Count; i++)
                commonHitSounds[i].Unload();

            for (int i = 0; i < commonFuocoHitSounds.Count; i++)
                commonFuocoHitSounds[i].Unload();

            for (int i = 0; i < commonPiagheHitSounds.Count; i++)
                commonPiagheHitSounds[i].Unload();

            // Entries still lent out sit in neither pool, so they are unloaded from soundInstances
            // as well.
            for (int i = 0; i < soundInstances.Count; i++)
                soundInstances[i].Unload();
        } 
        #endregion
    }
}
