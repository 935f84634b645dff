/*
 * Drives the player-controlled character. It loads the character's sprite sets and sound pools,
 * and turns keyboard, gamepad and touch input into movement, jumps, shots and charged magic.
 * Motion is integrated with a fixed per-frame factor and resolved against line-segment ground
 * tiles. The integer armourWear (0 to 3) is the central switch: SwitchArmour copies the matching
 * animations, hit points, run sound and cast timing into shared fields, which Update, GetInput,
 * BackOff and ExecuteMagic then play without checking the armour again. Projectiles come from a
 * pool: AddWeapon moves entries from offWeapons into weapons, and UpdateWeapons and the
 * Draw*Weapons methods walk that list by drawing layer. Update runs input then physics, while
 * HandleCollisions, UpdateWeapons and the drawing methods are separate public calls that read and
 * reset the same flags.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Reflection;
using System.IO;

#endregion

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Nearly all state lives in fields, many of them public, and the methods talk to each other
    /// through these flags rather than through parameters. A flag set in one method (isBackoffing,
    /// isWearingArmour, isMagicExecuting) decides which branch Update takes on later frames. Flags
    /// are cleared by hand in SetUp, Reset, LoseLife and the hit handling, and each of those places
    /// keeps its own list.
    /// </summary>
    class Player
    {
        #region Constants

        // Player Key constants
        public const int KANDAR_DEFAULT_LIVES = 5; // change here for default lives with Kandar in levels
        private const float MaxInvincibleTime = 2f;
        /// <summary>
        /// LoadContent stores these four bindings once, from the constructor arguments. GetInput
        /// tests only these for jumping and shooting; running, ducking and aiming use fixed D-pad,
        /// left-stick and arrow-key inputs.
        /// </summary>
        private Buttons jumpButton;
        private Buttons shotButton;
        private Keys jumpKey;
        private Keys shotKey;

        //PLAYER TEST
        public FamiglioMorte FamiglioMorte;
        /// <summary>
        /// The companions are built in the constructor, three of them with the shared
        /// weaponManager. Update repositions each active one relative to the player every frame,
        /// DrawFamiglio draws them, and LoseLife deactivates all four. While no armour is worn,
        /// FamiglioMorte also serves as one extra hit before a life is lost, as the hit handling in
        /// Update shows.
        /// </summary>
        public FamiglioDraghetto FamiglioDraghetto;
        public FamiglioGazza FamiglioGazza;
        public FamiglioBlackDemon FamiglioBlackDemon;

        /// <summary>
        /// GetInput raises isOmbraShooting each time a shot is fired, and HandleCollisions lowers
        /// isOmbraResetPosition at the start of every pass. This class does not read either of
        /// them.
        /// </summary>
        public bool isOmbraShooting = false;
        public bool isOmbraResetPosition = false;

        /// <summary>
        /// SwitchArmour sets this together with mustDrawGodImage when armourWear becomes 2 or 3.
        /// This class does not draw it.
        /// </summary>
        public Texture2D txtGodImage;

        // BLACK FIRE DEMON
        private float blackFloatY = 0;
        /// <summary>
        /// prevBlackPosY takes position.Y at the end of each normal Update. SetUp, LoseLife and
        /// SwitchArmour reset it and blackFloatY/blackFloatDir to 0, 0 and -1. Update also resets
        /// the last two whenever the player is airborne.
        /// </summary>
        private float prevBlackPosY = 0;

        //WEAPONS TO LAUNCH
        public WeaponManager weaponManager;
        /// <summary>
        /// weapons holds the live projectiles and offWeapons the spare ones. The constructor fills
        /// offWeapons with 30 inactive Weapon objects, and AddWeapon moves one entry across for
        /// each projectile launched. UpdateWeapons hands both lists to weaponManager.Update.
        /// </summary>
        public List<Weapon> weapons;
        public List<Weapon> offWeapons;
        /// <summary>
        /// Shot type 1 to 3, combined with armourWear by ManageAnimationShooting, GetMagic and
        /// GetTimeToChargeMana. In god mode the 1, 3 and 4 keys set it to 1, 2 and 3. With
        /// armourWear 2, type 3 skips the shot animation and lets the player keep moving while
        /// firing. ExecuteMagic returns early when it is 99.
        /// </summary>
        public int weaponToLaunch = 1;
        private int MAX_WEAP_ON_SCREEN = 3;
        /// <summary>
        /// Scratch list shared by Shoot, ExecuteMagic and UpdateWeapons. Each of them clears it and
        /// then receives a new list through weaponManager.Add's out parameter, so its contents only
        /// mean something straight after that call.
        /// </summary>
        public List<Weapon> Arma;
        //END WEAPONS TO LAUNCH

        //ANIMATIONS START
        // Animation representing the player when he prepares the magic spell
        private Animation prePiantaFrusteAnimation;
        /// <summary>
        /// ExecuteMagic adds elapsed seconds to timeBeingExecMagic and ends the cast when it
        /// reaches maxTimeBeingExecMagic. SwitchArmour sets that limit to 1 s for armour 3, 1.2 s
        /// for armour 2 and 0 for the others. GetInput only starts a cast for armour 2 or 3.
        /// </summary>
        private float timeBeingExecMagic = 0f;
        private float maxTimeBeingExecMagic = 0f;
        private Vector2 traiettoriaH = Vector2.Zero, traiettoriaU = Vector2.Zero, traiettoriaD = Vector2.Zero;

        //Runes animations
        private Animation runaAnimation, runaFuocoAnimation, runaPiagheAnimation;

        /// <summary>
        /// WearArmour plays both of these on spriteLampo and spriteFulmine for as long as the
        /// armour-wearing sequence runs.
        /// </summary>
        private Animation lampoVestizioneAnimation;
        private Animation fulmineFXWearAnimation;

        // Animation representing the player when he's executing a magic spell
        public Animation magicExecAnimation;
        /// <summary>
        /// Both come from the same texture, with frame times of 0.02 s and 0.04 s. ExecuteMagic
        /// hands both to cine at the same point on the first frame of a cast, so the effect plays
        /// at two speeds over each other.
        /// </summary>
        public Animation magicExecAnimation2;

        // Animation representing the player when he's blinking in victory
        public Animation blinkAnimation;

        // Animation representing the player when he's wearing an armour
        public Animation wearAnimation;

        // Animation representing the player when he's idle (standing still)
        public Animation idleAnimation;

        // Animation representing the player when he is running
        private Animation runAnimation;

        // Animation representing the player when he jumps
        private Animation jumpAnimation;

        // Animation representing the player when he shots
        private Animation shotAnimation;
        /// <summary>
        /// Reset or SwitchArmour points these generic shot fields at one armour's set, and
        /// ManageAnimationShooting chooses among them. For armours 2 and 3, SwitchArmour points
        /// shotSwordAnimation at the regular shot animation.
        /// </summary>
        private Animation shotSwordAnimation;
        private Animation upShotAnimation;
        private Animation duckShotAnimation;

        // Animation representing the player when he ducks
        private Animation duckAnimation;
        /// <summary>
        /// ManageAnimationShooting returns this for a downward shot (verticalShotDirection 1),
        /// which GetInput only allows while airborne. Upward shots use upShotAnimation, not
        /// jumpShotUpAnimation.
        /// </summary>
        private Animation jumpShotDownAnimation;
        private Animation jumpShotUpAnimation;

        // Animation representing the player when he's falling down.
        private Animation fallAnimation;
        /// <summary>
        /// Public and reassigned by SwitchArmour, so a caller reading it gets the victory animation
        /// of whatever armour is worn at that moment.
        /// </summary>
        public Animation winAnimation;
        private Animation dieAnimation;
        /// <summary>
        /// ExecuteMagic plays this on the first frame of a cast. SwitchArmour sets it for every
        /// armour value from 0 to 3; Reset does not.
        /// </summary>
        private Animation magicDropAnimation;
        /// <summary>
        /// BackOff plays this every frame of a knockback, except that with armour 3 it replaces it
        /// with jumpAnimation in the same frame.
        /// </summary>
        private Animation backOffAnimation;

        // Animation representing the player when he dies
        private Animation deathAnimation;
        /// <summary>
        /// deathAnimation, above, is what LoseLife starts from frame 0. deathOnFloorAnimation is
        /// loaded alongside it and exposed publicly.
        /// </summary>
        public Animation deathOnFloorAnimation;

        // Animation representing the player when he's in Leather Armour
        public Animation cuoioIdleAnimation;
        public Animation cuoioRunWithBabyAnimation;
        public Animation cuoioBreathWithBabyAnimation;
        /// <summary>
        /// The idle used without armour while FamiglioMorte is active. The hit handling in Update
        /// installs it when that companion appears, and SwitchArmour picks it for armour 0 whenever
        /// the companion is still active.
        /// </summary>
        private Animation cuoioSickIdleAnimation;
        public Animation cuoioRunAnimation;
        public Animation cuoioJumpAnimation;
        private Animation cuoioShotAnimation;
        private Animation cuoioShotSwordAnimation;
        private Animation cuoioUpShotAnimation;
        private Animation cuoioDuckShotAnimation;
        private Animation cuoioDuckAnimation;
        private Animation cuoioJumpShotDownAnimation;
        private Animation cuoioJumpShotUpAnimation;
        public Animation cuoioFallAnimation;
        private Animation cuoioWinAnimation;
        private Animation cuoioDieAnimation;
        /// <summary>
        /// Knockback animation for armour 0, installed as backOffAnimation by Reset and
        /// SwitchArmour.
        /// </summary>
        public Animation cuoioColpito;

        //Animations represeting the player when he's in Silver Armour
        private Animation silverWearAnimation;
        /// <summary>
        /// SwitchArmour copies the silver fields in for armourWear 1. silverJumpShotUpAnimation
        /// reuses the upward-shot texture with a shorter frame time.
        /// </summary>
        private Animation silverIdleAnimation;
        private Animation silverRunAnimation;
        private Animation silverJumpAnimation;
        private Animation silverShotAnimation;
        private Animation silverShotSwordAnimation;
        private Animation silverUpShotAnimation;
        private Animation silverDuckShotAnimation;
        private Animation silverDuckAnimation;
        private Animation silverJumpShotDownAnimation;
        private Animation silverJumpShotUpAnimation;
        private Animation silverFallAnimation;
        private Animation silverWinAnimation;
        private Animation silverDieAnimation;
        private Animation silverColpito;

        //Animations represeting the player when he's in Blood Armour
        private Animation piagheWearAnimation;
        /// <summary>
        /// The piaghe fields are the set for armourWear 2. Several of them (mega drop, magic drop,
        /// win) load the same texture with different frame times, so only the playback speed tells
        /// them apart.
        /// </summary>
        private Animation piagheIdleAnimation;
        private Animation piagheRunAnimation;
        private Animation piagheJumpAnimation;
        private Animation piagheShotAnimation;
        private Animation piagheUpShotAnimation;
        private Animation piagheDuckShotAnimation;
        private Animation piagheDuckAnimation;
        private Animation piagheJumpShotDownAnimation;
        private Animation piagheJumpShotUpAnimation;
        private Animation piagheFallAnimation;
        private Animation piagheWinAnimation;
        private Animation piagheDieAnimation;
        private Animation piagheMegaDropAnimation;
        private Animation piagheMagicDropAnimation;
        private Animation piagheFallLikeBulletAnimation;
        /// <summary>
        /// Played instead of duckAnimation when armour 2 is worn and the player moves while
        /// ducking. HitBox and LeftHead check for it and use a lower, flatter box.
        /// </summary>
        private Animation piagheCrawlAnimation;
        private Animation piagheColpito;

        //Animations represeting the player when he's in Fire Armour
        private Animation fuocoWearAnimation;
        /// <summary>
        /// The fuoco fields are the set for armourWear 3. fuocoJumpAnimation loads the fall
        /// texture, and the magic, wall-drop and win entries share one texture played at different
        /// speeds.
        /// </summary>
        private Animation fuocoIdleAnimation;
        private Animation fuocoRunAnimation;
        private Animation fuocoJumpAnimation;
        private Animation fuocoShotAnimation;
        private Animation fuocoUpShotAnimation;
        private Animation fuocoDuckShotAnimation;
        private Animation fuocoDuckAnimation;
        private Animation fuocoJumpShotDownAnimation;
        private Animation fuocoJumpShotUpAnimation;
        private Animation fuocoFallAnimation;
        private Animation fuocoWinAnimation;
        private Animation fuocoDieAnimation;
        private Animation fuocoMagicDropAnimation;
        private Animation fuocoWallDropAnimation;
        private Animation fuocoGetHitAnimation;
        private Animation fuocoColpito;

        // Animation representing the player's aura animation when he investigates
        private Animation auraChargeAnimation;
        /// <summary>
        /// auraChargeAnimation1 starts as the same object as auraChargeAnimation. DrawAura switches
        /// auraChargeAnimation between the two variants according to the charge, which changes what
        /// GetInput plays on auraSprite on the next frame.
        /// </summary>
        private Animation auraChargeAnimation1;
        private Animation auraChargeAnimation2;

        // Animation representing the player when he gets in contact with enemy or villans
        private Animation armaturaColpitaEsplosioneAnimation;

        //Brandistocco anim
        private Animation BrandistoccoAnimation, BrandistoccoHitAnimation, BrandistoccoHitMissAnimation;
        private Animation normalBrandistoccoAnimation, normalBrandistoccoHitAnimation, normalBrandistoccoHitMissAnimation;
        private Animation ghiaccioBrandistoccoAnimation, ghiaccioBrandistoccoHitAnimation, ghiaccioBrandistoccoHitMissAnimation;
        

        // Animation that contains the player's animation based on state
        public AnimationPlayer sprite;

        // Animation that contains the player's animation based on state
        private AnimationPlayer auraSprite;
        private AnimationPlayer auraBlackBackSprite;
        private AnimationPlayer auraBlackFrontSprite;

        /// <summary>
        /// Copy of the cameraPosition passed to Update. ExecuteMagic places the blink effect there,
        /// and FamiglioGazza receives it.
        /// </summary>
        public Vector2 cameraPos = Vector2.Zero;

        #endregion

        #region Effects

        // Animation representing the player spell
        private AnimationPlayer spriteLampo = default(AnimationPlayer);
        private AnimationPlayer spriteFulmine = default(AnimationPlayer);
        private AnimationPlayer spriteMagicExec = default(AnimationPlayer);
        private AnimationPlayer spriteimgView = default(AnimationPlayer);
        /// <summary>
        /// Draw writes this from facing, and DrawAura reads it afterwards, so the aura is mirrored
        /// according to the last Draw call of the frame.
        /// </summary>
        private SpriteEffects flip = SpriteEffects.None;
        /// <summary>
        /// Public effect player. The hit handling in Update starts it with the armour-break
        /// explosion and passes it to cine.
        /// </summary>
        public AnimationPlayer spriteEffect = default(AnimationPlayer);
        private AnimationPlayer auraArmSprite = default(AnimationPlayer);
        private AnimationPlayer spriteFoglia = default(AnimationPlayer);

        /// <summary>
        /// Display name chosen by GetTimeToChargeMana for the current shot type and armour. It
        /// stays empty for combinations with no entry, such as armours 0 and 1.
        /// </summary>
        public string nomeMagia = "";

        #endregion

        #region Sounds

        // Sound effects made by the player.

        // Player Sounds
        private SoundEffect killedSound;
        private SoundEffect jumpSound;
        private SoundEffect fallSound;

        // Projectile Sounds
        private SoundEffect weaponFliesSound, fireWeaponFliesSound, iceWeaponFliesSound, piagheWeaponFliesSound, insettiWeaponFliesSound, bloodWeaponFliesSound, piagheSciameWeaponFliesSound, rospiWeaponFliesSound, piagheSpadaFliesSound;
        private SoundEffect demoneFuocoFliesSound, dragoFuocoFliesSound, piagheSpettroFliesSound, fuocoBombaFliesSound, piagheTsunamiFliesSound;

        // Walking sound
        public SoundEffectInstance kandarNormalRunSoundInstance;
        /// <summary>
        /// kandarRunSoundInstance is the only walking sound that Update starts and ShutWalkSound
        /// stops. LoadContent and SwitchArmour repoint it at one of the other sounds, and for
        /// armours 1 to 3 SwitchArmour creates a fresh instance on every call.
        /// </summary>
        private SoundEffect kandarRunSound, kandarNormalRunSound, kandarFastRunSound, kandarSilverRunSound;
        private SoundEffect kandarDeathSound;
        public SoundEffectInstance kandarRunSoundInstance, kandarFastRunSoundInstance, kandarSilverRunSoundInstance;

        // Magic charge sound
        public SoundEffectInstance magicChargeSoundInstance;
        /// <summary>
        /// The pitch of the charge loop tracks charge progress. GetInput sets it to the charged
        /// fraction while the button is held, and every place that stops the loop puts the pitch
        /// back to -1, the bottom of the SoundEffectInstance pitch range.
        /// </summary>
        private SoundEffect magicChargeSound;

        // Magic on air sound
        private SoundEffect magicalDropExecutionSound;
        
        //wear armour sound
        private SoundEffect wearArmourSound;

        //hitted sound
        public SoundEffectInstance wearArmourSoundInstance;
        /// <summary>
        /// Update plays this when a hit is taken outside invincibility.
        /// </summary>
        private SoundEffect kandarHittedSound;

        //Legno rotto
        private SoundEffect assiRotte;
        /// <summary>
        /// HandleCollisions plays this when a break-on-touch tile is stepped on during level 2.
        /// </summary>
        private SoundEffectInstance assiRotteSoundInstance;

        /// <summary>
        /// Each array is a fixed pool of instances made from one sound, so overlapping shots or
        /// jumps can each be heard without restarting one another. A counter cycles through the
        /// pool and wraps to 0 when it reaches the array length.
        /// </summary>
        private SoundEffectInstance[] jumpSoundSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] weaponFliesSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] fireWeaponFliesSoundInstance = new SoundEffectInstance[6];

        /// <summary>
        /// These pools hold 2 instances while most hold 6. AddWeapon shares one counter across all
        /// weapon pools and wraps it against whichever pool it is about to use.
        /// </summary>
        private SoundEffectInstance[] piagheTsunamiWeaponFliesSoundInstance = new SoundEffectInstance[2];
        private SoundEffectInstance[] piagheSciameWeaponFliesSoundInstance = new SoundEffectInstance[2];
        private SoundEffectInstance[] piagheWeaponFliesSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] piagheSpettroFliesSoundInstance = new SoundEffectInstance[2];
        private SoundEffectInstance[] iceWeaponFliesSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] insettiWeaponFliesSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] bloodWeaponFliesSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] rospiWeaponFliesSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] piagheSpadaFliesSoundInstance = new SoundEffectInstance[6];

        private SoundEffectInstance[] demoneFuocoFliesSoundInstance = new SoundEffectInstance[2];
        private SoundEffectInstance[] dragoFuocoFliesSoundInstance = new SoundEffectInstance[2];
        private SoundEffectInstance[] fuocoBombaFliesSoundInstance = new SoundEffectInstance[6];
        private SoundEffectInstance[] magicalDropExecutionSoundInstance = new SoundEffectInstance[3];

        #endregion

        #region Armours and Godsends info

        #region Runes and Runa

        //max charge of player kandar
        public float maxManaCharge = 12;
        /// <summary>
        /// manaCharged grows by 0.1 per frame while the shot button is held with armour 2 or 3 and
        /// no magic marble. GetInput casts when the button is released with the charge at
        /// maxManaCharge, which GetTimeToChargeMana sets for each magic. A maximum of 12 therefore
        /// takes 120 held frames, two seconds at 60 frames per second. If the button is released
        /// early, the charge drains by 0.5 per frame.
        /// </summary>
        public float manaCharged = 0;

        //Says if magic has been shot during player animation
        private bool magicHasShot = false;

        //Says if animation has been started
        private bool magicAnimStarted = false;

        //player armours ability
        public int HPArmor = 0;
        /// <summary>
        /// The number of hits an armour can absorb. SwitchArmour sets maxHPArmor to 1 for armours 1
        /// to 3 and to 0 for armour 0, and copies it into HPArmor. Without a shield, a hit with
        /// HPArmor above 0 only decrements it, so an armour survives its first hit and is stripped
        /// on the second.
        /// </summary>
        public int maxHPArmor = 0;
        
        //max charge of armour
        public float maxManaArmourCharge = 4;
        /// <summary>
        /// This fills only while hasMagicMarble is true, at 0.1 per held frame up to
        /// maxManaArmourCharge (40 frames for a maximum of 4). At the maximum, switchRuna cycles
        /// every 0.65 s, and releasing the button there puts on armour switchRuna + 2.
        /// </summary>
        public float manaArmourCharged = 0;

        //magic marble switch
        private float maxTimeForSwapArmour = 0.65f;
        /// <summary>
        /// Seconds the armour charge has been held at its maximum. GetInput advances switchRuna
        /// each time this passes 0.65 and then restarts it.
        /// </summary>
        private float timeForSwapArmour = 0f;

        //Sequenza RUNE
        public RuneToArmature[] runeToArmature = new RuneToArmature[6];

        /// <summary>
        /// Records which runes were worn, in order. ResetSequenzaRune fills it with -1 as the empty
        /// marker, and GetInput stores switchRuna in the first empty slot when an armour is put on.
        /// Once all three slots are filled, further armours are not recorded.
        /// </summary>
        public int[] armourTaken = new int[3];

        /// <summary>
        /// Selects the armour the marble will grant (armourWear = switchRuna + 2, so 0 gives 2 and
        /// 1 gives 3) and the rune Update shows. WearArmour sets it to -1 when an armour is
        /// finished, which hides DrawSymbols and blocks GetInput's wearing branch. The cycle wraps
        /// back to 0 only when magicMarbleWear is 1.
        /// </summary>
        public int switchRuna = 0;
        #endregion

        #region Godsends
        
        /// <summary>
        /// HandleCollisions sets this on each landing frame. It is false when the feet hang over
        /// the first or last segment of a run of tiles, or when the tile has drawShadow off. Draw
        /// draws the flipped shadow, only in its invincible blinking branch, while on ground, alive
        /// and with this true.
        /// </summary>
        public bool hasShadow = false;
        /// <summary>
        /// GetInput toggles this when jump is pressed in mid-air outside flight and vines. Draw
        /// clears it whenever velocity.Y is not positive, and nothing else here reads it.
        /// </summary>
        private bool canStopPlan = false;

        /// <summary>
        /// A shield absorbs a hit. With armour, the first shield held among gold, silver and bronze
        /// is removed and Update returns before the armour loses HP; without armour only bronze is
        /// checked. Each shield also expires on its own timer in Update.
        /// </summary>
        public bool hasGoldShield = false;
        public bool hasSilverShield = false;
        public bool hasBronzeShield = false;

        public bool hasTalismano = false;
        public bool hasGreenRing = false;
        public bool hasRedRing = false;
        public bool hasCyanRing = false;
        public bool hasCintura = false;
        /// <summary>
        /// While this is held, most godsend and companion timers in Update run 4 s longer (the
        /// magpie 5 s). The flag is also passed to weaponManager.Add for every shot and magic.
        /// </summary>
        public bool hasGiroScopio = false;
        public bool hasQuadrifoglio = false;
        public bool hasClessidra = false;

        /// <summary>
        /// Expires after maxTimeCornucopia (20 s, plus 4 with hasGiroScopio). LoseLife clears it.
        /// </summary>
        public bool hasCornucopia = false;

        private float bonusShoot = 0f;
        private float bonusSpeed = 0f;
        /// <summary>
        /// bonusJump is 0.003 while hasGreenRing is held and 0 otherwise. DoJump subtracts it from
        /// the fixed 0.019266667 added to jumpTime each frame, so the rising phase lasts longer.
        /// With the 0.464 s limit and a 0.1 start, that is about 19 frames normally and about 23
        /// with the ring.
        /// </summary>
        private float bonusJump = 0f;

        /// <summary>
        /// Seconds each ring stays active before Update clears it; hasGiroScopio adds 4 to each.
        /// </summary>
        public float maxTimeBonusShoot = 15f;
        public float maxTimeBonusSpeed = 15f;
        public float maxTimeBonusJump = 15f;

        public float maxTimeCornucopia = 20f;
        public float maxTimeGoldShield = 20f;
        public float maxTimeSilverShield = 15f;
        public float maxTimeBronzeShield = 8f;
        public float maxTimeCintura = 8f;
        public float maxTimeGiroScopio = 8f;
        public float maxTimeQuadrifoglio = 8f;
        public float maxTimeToDrawRedRing = 0.05f;
        public float maxTimeToDrawCyanRing = 0.05f;
        public float maxTimeToDrawGreenRing = 0.05f;
        public float maxTimeToDrawCornucopia = 0.05f;
        public float maxTimeToDrawGoldShield = 0.05f;
        public float maxTimeToDrawSilverShield = 0.05f;
        public float maxTimeToDrawBronzeShield = 0.05f;
        public float maxTimeToDrawGiroScopio = 0.05f;
        public float maxTimeToDrawQuadrifoglio = 0.05f;
        public float maxTimeToDrawCintura = 0.05f;

        /// <summary>
        /// Update accumulates seconds here while the matching godsend is held, and sets each back
        /// to 0 when its limit passes.
        /// </summary>
        public float timeCornucopia;
        public float timeGoldShield;
        public float timeSilverShield;
        public float timeBronzeShield;
        public float timeBonusShoot;
        public float timeBonusSpeed;
        public float timeBonusJump;
        public float timeCintura;
        public float timeGiroscopio;
        public float timeQuadrifoglio;

        public float timeToDrawRedRing;
        public float timeToDrawCyanRing;
        public float timeToDrawGreenRing;
        public float timeToDrawCornucopia;
        public float timeToDrawGoldShield;
        public float timeToDrawSilverShield;
        public float timeToDrawBronzeShield;
        public float timeToDrawGiroScopio;
        public float timeToDrawQuadrifoglio;
        public float timeToDrawCintura;

        //Magical marble
        public bool hasMagicMarble = false;
        /// <summary>
        /// Compared only in GetInput, where a value of 1 makes the rune cycle wrap from 1 back to
        /// 0. It is set to 0 whenever the marble is cleared.
        /// </summary>
        public int magicMarbleWear = 0;
        /// <summary>
        /// The third of the charge requirement that hasTalismano removes, set by
        /// GetTimeToChargeMana. DrawAura subtracts it from its scale divisors, so the aura still
        /// reaches a similar size at the lower maximum.
        /// </summary>
        private float bonusManaCharge = 0f;

        //TIME TO SHUT FAMIGLIO
        private float maxTimeToFly = 3f;
        /// <summary>
        /// Outside level 7, flight ends once timeToFly passes 3 s. On level 7 Update forces
        /// isFlying on every frame and does not advance this timer.
        /// </summary>
        private float timeToFly;

        /// <summary>
        /// Speed magic ends after 5 s, at which point Update restores normal speed through
        /// GetSpeedAndJump.
        /// </summary>
        private float maxTimeToSpeedWind = 5f;
        private float timeToSpeedWind;

        /// <summary>
        /// The dragon companion is deactivated after 15 s (19 with hasGiroScopio). During its last
        /// stretch DrawFamiglio draws it only when timeToDrawDraghetto passes 0.05 s, which makes
        /// it flicker.
        /// </summary>
        private float maxTimeToDraghetto = 15f;
        private float timeToDraghetto;
        private float maxTimeToDrawDraghetto = 0.05f;
        private float timeToDrawDraghetto;

        /// <summary>
        /// The magpie companion lasts 12 s (17 with hasGiroScopio) and flickers the same way from
        /// 10 s on.
        /// </summary>
        private float maxTimeToGazza = 12f;
        private float timeToGazza;
        private float maxTimeToDrawGazza = 0.05f;
        private float timeToDrawGazza;
        #endregion

        #region ArmourMagic
        /// <summary>
        /// 0 is the unarmoured state and 1 to 3 are the armours SwitchArmour knows. It is set from
        /// the marble, by god-mode keys, by hit handling and by LoseLife, and SwitchArmour must run
        /// after each change to bring the animation fields in line.
        /// </summary>
        public int armourWear = 0;

        // Freezed
        public bool isLBlocked = false;
        /// <summary>
        /// HandleCollisions and HandleFlyScreenLimits set these every frame. ApplyPhysics zeroes
        /// horizontal velocity when movement points into a blocked side, and BackOff will not push
        /// the player into one.
        /// </summary>
        public bool isRBlocked = false;

        // Says if the player is running in the current frame.
        public bool isRunning = false;

        // Says if the player is Freezed in the current frame.
        public bool isFreezed = false;

        // Says if the player is backing off in the current frame.
        public bool isBackoffing = false;

        // Says if the player is backed off by moving platform
        public bool isBackByMovingPlatform = false;

        // Says the distance of backoff pixels in the Y
        public float backOffDistY = -14;

        // Says if the player is wearing an armour in the current frame
        public bool isWearingArmour = false;

        //Says if player is pushed by a fan
        public bool isPushedByWind = false;
        
        // Says if the player is sliding on ice
        public bool isSlidingOnIce = false;

        /// <summary>
        /// True on frames when HandleCollisions lets a tile carry the player sideways by its
        /// movingPlayerSpeed.
        /// </summary>
        public bool isSlidingOnPlatform = false;
        
        /// <summary>
        /// HandleCollisions sets this on a slowing tile and clears it at the start of every
        /// collision pass.
        /// </summary>
        public bool isSlowed = false;
        /// <summary>
        /// Vine states. isJumpingAfterVine makes GetInput and HandleCollisions return at once and
        /// makes Update stop after physics. Each knockback, armour-wearing sequence or magic cast
        /// clears all four.
        /// </summary>
        public bool isPlayinVineShot = false;
        public bool isShootingVine = false;
        public bool isClimbingVine = false;
        public bool isJumpingAfterVine = false;
        // Says if player is flying 
        public bool isFlying = false;
        public bool isFlyingUp = false;
        public bool isFlyingDown = false;
        /// <summary>
        /// Hover bob for an idle flying player. Each such frame, Update moves position.Y by dirFlyY
        /// * accelFlyY and shrinks accelFlyY; when it drops below 0 it is reset to startFlyY and
        /// dirFlyY flips. Starting from 2.5 at 60 frames per second, the first step shrinks it by
        /// about 0.158 (0.0167 / 8 + 2.5 / 16).
        /// </summary>
        float startFlyY = 2.5f, accelFlyY = 0f;
        float dirFlyY = -1;

        // Says if player is using the wind magic for movement
        public bool isInSpeedMagic = false;

        // Says if magic of wind has disposed any enemy in this frame 
        public bool isMagiaVentoSpazzaExecuted = false;

        //   ADVANCED MAGIC
        public bool isChronoTraumaOn = false;
        /// <summary>
        /// While ChronoTrauma or BeastOfBlood is on, Update clears isGettingHit every frame, so
        /// hits are ignored; they last 5 s (9 with hasGiroScopio) and 1 s. BlackHole lasts
        /// maxTimeToBlackHole seconds and does not block hits. Any of the three stops mana
        /// charging.
        /// </summary>
        public bool isBeastOfBloodOn = false;
        public bool isBlackHoleOn = false;
        private float maxTimeToChronoTrauma = 5f;
        private float maxTimeToBeastOfBlood = 1f;
        public float maxTimeToBlackHole = 3f;
        private float timeToChronoTrauma;
        private float timeToBeastOfBlood;
        public float timeToBlackHole;

        /// <summary>
        /// Ceiling and floor contact while flying, set only by the flight checks in
        /// HandleCollisions.
        /// </summary>
        private bool isUpBlocked;
        private bool isDownBlocked = false;
        private float oldFlyY, posFlyY;

        #endregion

        #endregion

        #region Images and Shadows

        // Image to show player's shadow in the next frame
        public Vector2 blackHolePos = Vector2.Zero;
        private Vector2 posBlackShadow = Vector2.Zero;

        #endregion        

        #region Movements and Points

        // Says if player is jumping in the same direction
        public int directionY = 0;

        /// <summary>
        /// Edge detector for jump. It becomes true only on a frame with every jump input released,
        /// and starting a jump clears it, so holding the button gives a single jump.
        /// </summary>
        private bool pushJump;
        /// <summary>
        /// GetInput copies this from wasJumping on every call. DoJump clears both at the top of the
        /// jump, and BackOff clears them when a knockback ends.
        /// </summary>
        public bool isJumping;
        private bool wasJumping;
        /// <summary>
        /// Seconds into the current jump. GetInput starts it at 0.1, and DoJump advances it by a
        /// fixed amount per call, independent of real elapsed time.
        /// </summary>
        private float jumpTime;
        /// <summary>
        /// Horizontal push during a jump, used only when jumpAirControl is false. jumpAirControl
        /// starts true, and nothing in this class changes it.
        /// </summary>
        private float jumpDirection;
        /// <summary>
        /// Edge detector for the shot button. Release sets it, the first held frame fires and
        /// clears it, and later held frames charge mana instead. It is static, so all Player
        /// instances share one value.
        /// </summary>
        private static bool pushFire;
        /// <summary>
        /// Vertical tolerance below a tile's line within which HandleCollisions still seats the
        /// player: 25 px, or 50 on rotating tiles.
        /// </summary>
        private float margin;

        /// <summary>
        /// Top-left corner of the 128-pixel sprite frame. The feet are at Y + 128, and every hit
        /// box and foot point is derived from this position.
        /// </summary>
        private Vector2 position;
        private Vector2 leftFoot;
        private Vector2 rightFoot;
        private Vector2 leftHead;
        private Vector2 rightHead;
        private static float lastpos;
        private float previousBottom;
        private Vector2 velocity;
        /// <summary>
        /// Cleared at the start of each HandleCollisions and set only when a tile seats the feet or
        /// isOnGroundHammer is true, so it reflects the last collision pass.
        /// </summary>
        private bool isOnGround;
        /// <summary>
        /// When true, HandleCollisions zeroes vertical velocity and treats the player as grounded
        /// without testing any tile.
        /// </summary>
        public bool isOnGroundHammer;
        /// <summary>
        /// -1, 0 or 1 from GetInput. ApplyPhysics and HandleCollisions read it, and Update resets
        /// it to 0 at the end of its normal branch.
        /// </summary>
        private float movement;
        /// <summary>
        /// Viewport captured by the constructor; its Width sets the right screen limit.
        /// </summary>
        private Viewport view;
        private Animation chosenShotAnimation;
        /// <summary>
        /// Length of the rising phase, recomputed by DoJump on each call.
        /// </summary>
        private float MaxTime;
        private bool hasPiantaCarnivoraShot;
        private float timeToShotShroom;
        private float maxTimeToShotShroom = 0.3f;

        /// <summary>
        /// Scratch positions, recomputed each frame from position before being passed to the
        /// companions' Update.
        /// </summary>
        private Vector2 posFamiglioMorte = Vector2.Zero;
        private Vector2 posFamiglioDraghetto = Vector2.Zero;
        private Vector2 posFamiglioGazza = Vector2.Zero;
        private Vector2 posFamiglioAquila = Vector2.Zero;
        /// <summary>
        /// WearArmour stores the player's Y here when the armour sequence finishes.
        /// </summary>
        private Vector2 posFulmineWear = Vector2.Zero;
        private Vector2 posFamiglioElettro = Vector2.Zero;
        private Vector2 posFamiglioBlackDemon = Vector2.Zero;
        /// <summary>
        /// Reused within one ExecuteMagic call: first it holds the shock-wave point 50 px right of
        /// and 40 px below the player's origin, then it is overwritten with the camera position for
        /// the blink effect.
        /// </summary>
        private Vector2 posMagicOndaUrto = Vector2.Zero;

        #endregion

        #region Bools

        // Sates if the player is alive or in death state.
        bool isAlive = true;
        /// <summary>
        /// Copied from Update's godMode every frame. It enables the companion, weapon and armour
        /// keys in GetInput.
        /// </summary>
        public bool isGodMode = false;
        
        // List to represent all the hit tiles in the next frame
        public List<GroundTile> grToCheck = new List<GroundTile>(100);
        /// <summary>
        /// Update caps it at 999999999.
        /// </summary>
        public int scorePoints = 0;

        //Rectangle for collisions
        private Rectangle headHitBox;
        /// <summary>
        /// Backing fields that the box and point properties overwrite on every read. The properties
        /// return copies, so editing a returned Rectangle or Vector2 does not move the player.
        /// </summary>
        private Rectangle hitBox;
        private Rectangle hitFootBox;
        private Vector2 headPointScrolling;

        #endregion

        #region Movements speed and fix

        // Says if the player is going up or down
        public int direction = 1;

        
        // Constants for controlling player movement
        public float MoveAcceleration = 16000.0f;
        /// <summary>
        /// Horizontal push added per frame during a jump without air control; LoseLife restores it
        /// to 650.
        /// </summary>
        private float JumpAcceleration = 650;
        private float MaxJumpTime = 0.65f;
        /// <summary>
        /// Starting value for DoJump's vertical curve. HandleCollisions sets it on each landing
        /// frame from the slope under the feet: -4500 on level ground, down to -6500 uphill, and
        /// 2000 more negative during speed magic. DoJump sets -6500 when jumping in the slope
        /// direction.
        /// </summary>
        private float JumpLaunchVelocity = -4500.0f;
        /// <summary>
        /// Knockback speed multiplier and remaining seconds. BackOff counts BackOffTime down and
        /// restores both to 1 and 0.24 when the knockback ends.
        /// </summary>
        public float backOffSpeed = 1f;
        public float BackOffTime = 0.24f;
        private const float GroundDragFactor = 0.48f;
        /// <summary>
        /// ApplyPhysics multiplies horizontal velocity by AirDragFactor on every moving frame, on
        /// the ground as well as in the air. With MoveAcceleration 16000 and the 0.019666666
        /// factor, velocity settles near 435, about 9 px per frame.
        /// </summary>
        private const float AirDragFactor = 0.58f;
        /// <summary>
        /// Positive bound of the horizontal clamp; the negative bound is written as -1750 at each
        /// clamp.
        /// </summary>
        private const float MaxMoveSpeed = 1750.0f;
        /// <summary>
        /// The per-frame vertical change is GravityAcceleration * 0.019666666, about 67, capped at
        /// MaxFallSpeed 550. ApplyPhysics turns that into at most 11 px of fall per frame.
        /// </summary>
        private const float GravityAcceleration = 3400.0f;
        private const float MaxFallSpeed = 550.0f;
        /// <summary>
        /// With air control the jump is shorter (MaxJumpTime / 1.4) and left/right keep steering.
        /// Without it, the jump direction is fixed at take-off and isFreezeJump blocks input until
        /// landing.
        /// </summary>
        private bool jumpAirControl = true;
        /// <summary>
        /// Set when a jump without air control starts. GetInput returns at once while it is true,
        /// and ApplyPhysics clears it on the ground.
        /// </summary>
        public bool isFreezeJump = false;

        // This feauture is useful to know on which action
        // player is working
        public int facing= 1;

        /// <summary>
        /// Exponent of DoJump's rise curve. Upward speed is JumpLaunchVelocity * (1 - (jumpTime /
        /// MaxTime)^0.14), so it is largest early and falls toward 0 at the top.
        /// </summary>
        private const float JumpControlPower = 0.14f;
        const float MoveStickScale = 1.0f;
        /// <summary>
        /// HandleCollisions uses this as the steepness threshold for walls: a tile narrower than
        /// 250 px counts as a wall when its height difference exceeds 1.5 times its width.
        /// </summary>
        const float AccelerometerScale = 1.5f;
        /// <summary>
        /// HandleCollisions sets both values. fattorePendenza divides horizontal speed at jump time
        /// (1.2 on slopes of 0.46 or more, otherwise 1). direzionePendenza is 1 or -1 on slopes
        /// steeper than 0.25 and 0 otherwise.
        /// </summary>
        float fattorePendenza = 1;
        int direzionePendenza = 0;
        /// <summary>
        /// -1 for an upward shot, 1 for a downward one (airborne only) and 0 otherwise. Update
        /// resets it to 0 once the shot animation ends.
        /// </summary>
        private int verticalShotDirection = 0;
        /// <summary>
        /// Update reads this to start hit handling. Update clears it while invincible, in god mode,
        /// during ChronoTrauma or BeastOfBlood, and during a vine jump.
        /// </summary>
        public bool isGettingHit = false;

        // Says if player is shooting in the current frame
        public bool isShooting = false;

        // Says if player is executing magical spell in the current frame
        public bool isMagicExecuting = false;

        /// <summary>
        /// GetInput sets this while down is held on the ground outside flight, and clears it on
        /// release. It changes the hit boxes and the shot animation, and unless armour 2 is worn it
        /// stops horizontal movement.
        /// </summary>
        public bool isDucking = false;

        #endregion

        #region Dimension and Invincibility

        // Dimensions for drawing player on screen
        public int kandarWidth = 128;
        public int kandarHeight = 128;

        // Playes is invincible or invincibility timer is up.
        public bool isInvincible = false;
        /// <summary>
        /// Seconds of invincibility left. Update counts it down and clears isInvincible one frame
        /// after it reaches 0.
        /// </summary>
        public float invincibleTimer = 0.0f;
        /// <summary>
        /// Countdown between visible frames while invincible. Draw resets it to MaxBlinkTime when
        /// it draws, and Update lowers it by the elapsed time.
        /// </summary>
        private float blinkTimer = 0.0f;

        // This value represent the class of blink. The more the blinkTimer is closer
        // to MaxBlinkTime, the more visibile principle Sprite is (in the opposite
        // of shadow sprite).
        private float MaxBlinkTime = 0.05f;
        #endregion

        #region Edit and Set
        // Says if the player can shot or not in this Sequence
        public bool isAbleToShoot = true;

        private bool frustaPianteShot = false;
        private Vector2 posFrustaPiante = Vector2.Zero;

        /// <summary>
        /// The player position, lowered 10 px while ducking, refreshed at the start of every
        /// Update.
        /// </summary>
        private Vector2 posMantello = Vector2.Zero;

        /// <summary>
        /// isAlive becomes false only in LoseLife and true again in Reset and SetUp. While it is
        /// false, GetInput, ApplyPhysics and HandleCollisions do nothing.
        /// </summary>
        public bool IsAlive
        {
            get { return isAlive; }
        }

        public Vector2 Position
        {
            get { return position; }

            set { position = value; }
        }
        /// <summary>
        /// Cleared whenever an armour is lost in the hit handling.
        /// </summary>
        public List<Action> Actions = new List<Action>();
        public Action actionDone = default(Action);

        // Get Point for Left and Right foot bottom for detecting collisions
        public Vector2 LeftFoot
        {
            get
            {
                // The foot points are fixed offsets from the frame's top-left: the left foot is 45
                // px in and 128 px down. For example, Position (100, 200) gives (145, 328).
                leftFoot.X = Position.X + 45f;
                leftFoot.Y = Position.Y + 128f;

                return leftFoot;
            }
        }

        /// <summary>
        /// The right foot is 75 px in when direction is 1 and 85 px in when it is -1, so the foot
        /// span is 30 or 40 px wide depending on direction.
        /// </summary>
        public Vector2 RightFoot
        {
            get
            {
                if (direction == 1)
                {
                    rightFoot.X = Position.X + 75f;
                    rightFoot.Y = Position.Y + 128f;

                    return rightFoot;
                }
                else
                {
                    rightFoot.X = Position.X + 85f;
                    rightFoot.Y = Position.Y + 128f;

                    return rightFoot;
                }

            }
        }

        /// <summary>
        /// Frame height of the current animation. HandleCollisions subtracts it when seating the
        /// player, so an animation with a different frame height changes where the player stands.
        /// </summary>
        public int Height
        {
            get { return sprite.Animation.FrameHeight; }
        }

        public Rectangle HeadHitBox
        {
            get
            {
                // Armours 2 and 3 use the whole body box as the head box.
                if (armourWear > 1) return hitBox;

                // Example: LeftHead (145, 220) facing right gives a 20 x 25 box at (150, 214);
                // facing left, the box starts 3 px further right.
                headHitBox.X = (int)LeftHead.X + (facing == 1 ? 5 : 8);
                headHitBox.Y = (int)LeftHead.Y - 6;
                headHitBox.Width = 20;
                headHitBox.Height = 25;

                // Ducking moves the head box 25 px right and 16 px lower, measured from
                // LeftHead.Y, which is itself already 20 px lower when ducking. Facing left, the
                // box starts 15 px left of LeftHead instead.
                if (isDucking)
                {
                    headHitBox.X = (int)LeftHead.X + 25;
                    headHitBox.Y = (int)LeftHead.Y + 10;
                    headHitBox.Width = 25;
                    headHitBox.Height = 25;

                    if (facing == -1)
                        headHitBox.X = (int)LeftHead.X - 15;
                }

                return headHitBox;
            }
        }

        /// <summary>
        /// Body box from the head point down to 20 px above the feet, 35 px wide. Example: Position
        /// (100, 200) standing gives X 145, Y 235 and height 328 - 220 - 20 = 88.
        /// </summary>
        public Rectangle HitBox
        {
            get
            {
                hitBox.X = (int)LeftHead.X;
                hitBox.Y = (int)LeftHead.Y + 15;
                hitBox.Width = 35;
                hitBox.Height = (int)(LeftFoot.Y - LeftHead.Y) - 20;

                // Airborne, the box loses 40 px of height, leaving 48 in the example.
                if(!isOnGround)
                    hitBox.Height -= 40;

                if (isDucking)
                {
                    hitBox.X = (int)LeftHead.X + 5;
                    hitBox.Y = (int)LeftHead.Y + 25;
                    hitBox.Width = (int)(RightHead.X - LeftHead.X + 10f);
                    hitBox.Height = 60;

                    if (facing == -1)
                        hitBox.X = (int)LeftHead.X - 15;
                }

                // Crawling replaces the ducking box with a 35 px tall one that starts 15 px left
                // of the head point in both directions.
                if (isDucking && sprite.Animation == piagheCrawlAnimation)
                {
                    hitBox.X = (int)LeftHead.X - 15;
                    hitBox.Y = (int)LeftHead.Y + 25;
                    hitBox.Width = (int)(RightHead.X - LeftHead.X + 10f);
                    hitBox.Height = 35;

                    if (facing == -1)
                        hitBox.X = (int)LeftHead.X - 15;
                }

                return hitBox;
            }
        }

        /// <summary>
        /// A 10 px strip across the bottom of the feet, widened by 15 px on each side.
        /// HandleCollisions intersects it with break-on-touch tiles.
        /// </summary>
        public Rectangle HitFootBox
        {
            get
            {
                hitFootBox.X = (int)LeftHead.X - 15;
                hitFootBox.Y = (int)LeftFoot.Y - 10;
                hitFootBox.Width = (int)(RightHead.X - LeftHead.X) + 30;
                hitFootBox.Height = 10;

                return hitFootBox;
            }
        }

        /// <summary>
        /// Point at the left foot's X, 20 px below the top of the frame.
        /// </summary>
        public Vector2 HeadPointScrolling
        {
            get
            {
                headPointScrolling.X = LeftFoot.X;
                headPointScrolling.Y = Position.Y + 20f;

                return headPointScrolling;
            }
        }

        private Vector2 dest = Vector2.Zero;
        // Get point for Left and Right head of player for detecting collisions
        public Vector2 LeftHead
        {
            get
            {
                // The head point sits at the left foot's X, 20 px below the top of the frame. It
                // is lowered by 20 more when ducking and by 40 when crawling with armour 2.
                int a = isDucking ? 20 : 0;

                if (isDucking && sprite.Animation == piagheCrawlAnimation)
                    a = 40;

                if (direction == 1)
                {
                    leftHead.X = LeftFoot.X;
                    leftHead.Y = Position.Y + 20f + a;

                    return leftHead;
                }
                else
                {
                    leftHead.X = LeftFoot.X;
                    leftHead.Y = Position.Y + 20f + a;

                    return leftHead;
                }
            }
        }

        public Vector2 RightHead
        {
            get
            {
                // The right head point drops 40 px when ducking, twice the left head's drop.
                int a = isDucking ? 40 : 0;

                if (direction == 1)
                {
                    rightHead.X = RightFoot.X;
                    rightHead.Y = Position.Y + 20f + a;

                    return rightHead;
                }
                else
                {
                    rightHead.X = RightFoot.X;
                    rightHead.Y = Position.Y + 20f + a;

                    return rightHead;
                }
            }
        }

        // Property for handling the player on screen movements
        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        // Methods for handling if player is on Ground or not.
        public bool IsOnGround
        {
            get { return isOnGround; }
            set { isOnGround = value; }
        }

        #endregion

        #region Counters
        /// <summary>
        /// Decremented by one on each LoseLife call, including those made by HandleCollisions for
        /// killing tiles.
        /// </summary>
        public int lives = KANDAR_DEFAULT_LIVES;
        #endregion

        #region Player Manager
        /// <summary>
        /// Raised by SwitchArmour for armours 2 and 3 and by ExecuteMagic when a cast starts. This
        /// class does not lower it.
        /// </summary>
        public bool mustDrawGodImage = false;
        /// <summary>
        /// Cleared by LoseLife; not otherwise used here.
        /// </summary>
        public bool isInSmartBomb = false;
        public bool mustDrawSmartBomb = false;
        private int blackFloatDir = -1;
        #endregion

        #region String Builder
        //score board string builder
        private StringBuilder s = new StringBuilder(20);
        #endregion

        #region Animations Arrays
        public Animation[] runaBlackAnimation = new Animation[3];
        #endregion

        /// <summary>
        /// Builds a player in a fixed order: draw a loading screen, LoadContent, Reset at the given
        /// position, draw another loading screen, build the 30-weapon pool, then create the four
        /// companions. Reset depends on the animations LoadContent has just loaded. Arma is created
        /// last, so no shot can be made before the constructor returns.
        /// </summary>
        public Player(ContentManager cm, Vector2 position, ScreenManager scr, SpriteFont font, Buttons jB, Buttons sB, Keys jK, Keys sK)
        {
            // Loads player viewport
            view = scr.GraphicsDevice.Viewport;
            // Draws and presents frames directly while loading, outside the normal game draw loop.
            scr.GraphicsDevice.Clear(Color.Black);
            
            Vector2 loadPos = new Vector2(550, 383);
            Vector2 loadPos2 = new Vector2(595, 343);
            SpriteBatch sb = new SpriteBatch(scr.GraphicsDevice);
            sb.Begin();
            sb.DrawString(font, "Loading Player : Please Wait ...", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            //initiate a player
            direction = 1;
            directionY = 0;

            armourWear = 0;

            //load the player
            LoadContent(cm, scr, font, jB, sB, jK, sK);
            // Reset installs the armour-0 animations and plays idle, so it must come after
            // LoadContent.
            Reset(position);
            scr.GraphicsDevice.Clear(Color.Black);

            sb.Begin();
            sb.DrawString(font, "Loading Weapons ", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            //Load max number of weapons onscreen
            int MAX_WEAPONS_ON_SCREEN = 30;
            weaponManager = new WeaponManager(cm);
            weapons = new List<Weapon>(MAX_WEAPONS_ON_SCREEN);
            offWeapons = new List<Weapon>(MAX_WEAPONS_ON_SCREEN);

            // Pool entries are created inactive at the origin. AddWeapon overwrites each slot with
            // the projectile weaponManager supplies, so these entries only keep offWeapons filled.
            for (int i = 0; i < MAX_WEAPONS_ON_SCREEN; i++)
            {
                Weapon w = new Weapon(new Vector2(0, 0), BrandistoccoAnimation, BrandistoccoHitAnimation, BrandistoccoHitMissAnimation);
                w.isActive = false;
                offWeapons.Add(w);
            }

            // direction was set to 1 just above, so the companions start at position.X + 60 - 70,
            // 10 px left of the player.
            this.FamiglioMorte = new FamiglioMorte(cm, new Vector2(position.X + 60 + 70 * (-direction), position.Y), weaponManager);
            this.FamiglioDraghetto = new FamiglioDraghetto(cm, new Vector2(position.X + 60 + 70 * (-direction), position.Y), weaponManager);
            this.FamiglioGazza = new FamiglioGazza(cm, new Vector2(position.X + 60 + 70 * (-direction), position.Y));
            this.FamiglioBlackDemon = new FamiglioBlackDemon(cm, new Vector2(position.X + 60 + 70 * (-direction), position.Y), weaponManager);

            Arma = new List<Weapon>(30);
        }

        #region Setup functions

        // This function starts off the player.
        public void SetUp()
        {
            // Prepares the player for a new level. It re-enables shooting, deactivates live
            // projectiles (they stay in weapons), returns an unarmoured player to armour 0's idle
            // and refills armour HP. It also clears the state flags and timers and places the
            // player at (509, 300). Lives, score and held godsends are left untouched.
            isAbleToShoot = true;

            foreach (Weapon w in weapons)
                w.isActive = false;

            // FamiglioMorte is deactivated before SwitchArmour so that armour 0 picks the normal
            // idle rather than the sick one.
            if (armourWear == 0)
            {
                this.FamiglioMorte.Deactivate();
                SwitchArmour();
                idleAnimation = cuoioIdleAnimation;
                sprite.PlayAnimation(idleAnimation);
            }

            // An armoured player starts the level with full armour HP.
            if (armourWear > 0) HPArmor = maxHPArmor;

            isChronoTraumaOn = false;
            isBeastOfBloodOn = false;
            isBlackHoleOn = false;
            frustaPianteShot = false;
            isShootingVine = false;
            isClimbingVine = false;
            isJumpingAfterVine = false;
            isPlayinVineShot = false;
            prevBlackPosY = 0;
            blackFloatY = 0;
            blackFloatDir = -1;
            isMagiaVentoSpazzaExecuted = false;
            isAlive = true;
            isOnGroundHammer = false;
            direction = 1;
            facing = 1;
            isWearingArmour = false;
            isInvincible = false;
            isGettingHit = false;
            isBackoffing = false;
            isFlying = false;
            isFlyingDown = false;
            isFlyingUp = false;
            isSlowed = false;
            isInSpeedMagic = false;
            backOffSpeed = 1.0f;
            BackOffTime = 0.24f;
            isMagicExecuting = false;
            magicHasShot = false;
            isSlidingOnIce = false;
            isFreezed = false;
            magicAnimStarted = false;
            timeBeingExecMagic = 0f;
            timeToFly = 0f;
            timeToSpeedWind = 0f;
            isDownBlocked = false;
            manaCharged = 0;
            invincibleTimer = 0;

            // Fixed start point; it overrides whatever position Reset set.
            position.X = 509;
            position.Y = 300;

            sprite.FrameIndex = 0;

            sprite.PlayAnimation(idleAnimation);
            GetSpeedAndJump();
        }

        // load the contents for the player
        public void LoadContent(ContentManager cm, ScreenManager scr, SpriteFont font, 
                                Buttons jumpB, Buttons shotB, Keys jumpK, Keys shotK)
        {
            // Loads everything in groups, clearing the screen and presenting a countdown between
            // groups. Each animation takes a texture, the seconds per frame and a flag that is
            // true for repeating cycles such as run, idle and duck and false for one-shot actions.
            // Sounds that may overlap get arrays of instances, while looping sounds get one
            // instance each.
            GraphicsDevice GraphicsDevice = scr.GraphicsDevice;
            jumpButton = jumpB;
            shotButton = shotB;
            jumpKey = jumpK;
            shotKey = shotK;
            Vector2 loadPos = new Vector2(550, 383);
            Vector2 loadPos2 = new Vector2(595, 343);
            SpriteBatch sb = new SpriteBatch(scr.GraphicsDevice);

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 9", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();
            // runaAnimation starts on the piaghe rune; Update switches it by switchRuna every
            // frame.
            runaFuocoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Rune/runaFuoco"), 0.07f, true);
            runaPiagheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Rune/runaPiaghe"), 0.07f, true);
            runaAnimation = runaPiagheAnimation;

            fulmineFXWearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Thunder_Falling"), 0.1f, false);

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 8", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            cuoioRunAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Run"), 0.06f, true);
            cuoioRunWithBabyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_RunWithBebe"), 0.06f, true);
            cuoioBreathWithBabyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/KandarBreathWithBoy"), 0.25f, true);
            cuoioJumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Jump"), 0.05f, false);
            cuoioShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/KandarLeatherDrop"), 0.07f, false);
            cuoioShotSwordAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Cuoio_Sword"), 0.09f, false);
            cuoioUpShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Drop_Up"), 0.09f, false);
            cuoioIdleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Breath"), 0.2f, true);
            cuoioSickIdleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Breath_KO"), 0.2f, true);
            cuoioDuckAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Down"), 0.2f, true);
            cuoioDuckShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/kandar_Down_Drop"), 0.03f, false);
            cuoioFallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Fall"), 0.2f, false);
            cuoioJumpShotDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/KandarJumphitFront"), 0.06f, false);
            cuoioJumpShotUpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Jump_Hit_Up"), 0.06f, false);
            cuoioColpito = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Colpito"), 0.06f, false);
            cuoioWinAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/KandarLeatherWin"), 0.1f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_Death"), 0.1f, false);
            deathOnFloorAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Cuoio/Kandar_OnFloor"), 0.1f, false);
            // winAnimation starts on the armour-0 victory animation; SwitchArmour replaces it.
            winAnimation = cuoioWinAnimation;

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 7", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            silverWearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Vestizione"), 0.06f, false);
            silverRunAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Run"), 0.06f, true);
            silverJumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Jump"), 0.05f, false);
            silverShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Drop"), 0.07f, false);
            silverShotSwordAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Sword"), 0.09f, false);
            silverUpShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Drop_Up"), 0.09f, false);
            silverIdleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Breath"), 0.2f, true);
            silverDuckAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Down"), 0.2f, true);
            silverDuckShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/kandar_SILVER_Down_Drop"), 0.03f, false);
            silverFallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Fall"), 0.2f, false);
            silverJumpShotDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Jump_Down_Hit"), 0.06f, false);
            silverJumpShotUpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Drop_Up"), 0.06f, false);
            silverWinAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Win"), 0.1f, false);
            silverColpito = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Silver/Kandar_SILVER_Backoff"), 0.06f, false);

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 6", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 5", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            piagheWearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Vestizione"), 0.12f, false);
            piagheRunAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Run"), 0.05f, true);
            piagheJumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Jump"), 0.1f, false);
            piagheShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Drop"), 0.09f, false);
            piagheUpShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Drop_Up"), 0.09f, false);
            piagheIdleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Breath"), 0.2f, true);
            piagheDuckAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Down"), 0.2f, true);
            piagheDuckShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Down_Drop"), 0.03f, false);
            piagheFallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Fall"), 0.1f, false);
            piagheJumpShotDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Jump_Hit_Down"), 0.06f, false);
            piagheJumpShotUpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Drop_Up"), 0.06f, false);
            piagheMegaDropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Magia"), 0.06f, false);
            piagheMagicDropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Magia"), 0.14f, false);
            piagheCrawlAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Crawl"), 0.05f, true);
            piagheWinAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_Magia"), 0.05f, false);
            piagheColpito = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Piaghe/Kandar_Piaghe_BackOff"), 0.06f, false);

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 4", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            fuocoWearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Vestizione"), 0.1f, false);
            fuocoRunAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Run"), 0.05f, true);
            fuocoJumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Fall"), 0.1f, false);
            fuocoShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Drop"), 0.09f, false);
            fuocoUpShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Drop_Up"), 0.09f, false);
            fuocoIdleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Breath"), 0.2f, true);
            fuocoDuckAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Down"), 0.2f, true);
            fuocoDuckShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Down_Drop"), 0.03f, false);
            fuocoFallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Fall"), 0.1f, false);
            fuocoJumpShotDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Jump_Hit_Down"), 0.06f, false);
            fuocoJumpShotUpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Drop_Up"), 0.06f, false);
            fuocoMagicDropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Magic"), 0.06f, false);
            fuocoWallDropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Magic"), 0.14f, false);
            fuocoWinAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_Magic"), 0.05f, false);
            fuocoColpito = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Fuoco/Kandar_FIRE_BackOff"), 0.06f, false);

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 3", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Player : 2", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.DrawString(font, "Loading Effects ", loadPos, Color.White);
            sb.DrawString(font, "Loading ...", loadPos2, Color.White);
            sb.End();
            scr.GraphicsDevice.Present();

            //Player Effects
            // attach effects
            ResetSequenzaRune();

            // Aura, cast and hit effects, attached to sprite players at draw time.
            auraChargeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Nuova_AURA_Charge"), 0.13f, true);
            auraChargeAnimation1 = auraChargeAnimation;
            auraChargeAnimation2 = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Aura_Charge"), 0.06f, true);
            magicExecAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/BlinkLanciomagia"), 0.02f, false);
            magicExecAnimation2 = new Animation(cm.Load<Texture2D>("Graphics/Kandar/BlinkLanciomagia"), 0.04f, false);
            blinkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/blink"), 0.04f, false);
            armaturaColpitaEsplosioneAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/EsplosioneAura"), 0.07f, false);
            lampoVestizioneAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/ImplosioneAura"), 0.07f, false);

            // load sound instances.
            jumpSound = cm.Load<SoundEffect>("Sounds/Player/KandarJumpSound");
            // Six jump instances, so that rapid jumps overlap instead of cutting each other off.
            for (int i = 0; i < jumpSoundSoundInstance.Length; i++)
                jumpSoundSoundInstance[i] = jumpSound.CreateInstance();

            weaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/WeaponWhoosh");
            for (int i = 0; i < weaponFliesSoundInstance.Length; i++)
                weaponFliesSoundInstance[i] = weaponFliesSound.CreateInstance();

            iceWeaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/WeaponWhoosh");
            for (int i = 0; i < iceWeaponFliesSoundInstance.Length; i++)
                iceWeaponFliesSoundInstance[i] = iceWeaponFliesSound.CreateInstance();
            fireWeaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Fire_Shot_3");
            for (int i = 0; i < fireWeaponFliesSoundInstance.Length; i++)
                fireWeaponFliesSoundInstance[i] = fireWeaponFliesSound.CreateInstance();
            rospiWeaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Rospi");
            for (int i = 0; i < rospiWeaponFliesSoundInstance.Length; i++)
                rospiWeaponFliesSoundInstance[i] = rospiWeaponFliesSound.CreateInstance();
            demoneFuocoFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Demone_Fiamme");
            for (int i = 0; i < demoneFuocoFliesSoundInstance.Length; i++)
                demoneFuocoFliesSoundInstance[i] = demoneFuocoFliesSound.CreateInstance();
            dragoFuocoFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Drago_Fiamme");
            for (int i = 0; i < dragoFuocoFliesSoundInstance.Length; i++)
                dragoFuocoFliesSoundInstance[i] = dragoFuocoFliesSound.CreateInstance();
            piagheSpettroFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Piaghe_Spettro");
            for (int i = 0; i < piagheSpettroFliesSoundInstance.Length; i++)
                piagheSpettroFliesSoundInstance[i] = piagheSpettroFliesSound.CreateInstance();
            piagheSciameWeaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Piaghe_Sciame");
            for (int i = 0; i < piagheSciameWeaponFliesSoundInstance.Length; i++)
                piagheSciameWeaponFliesSoundInstance[i] = piagheSciameWeaponFliesSound.CreateInstance();
            piagheTsunamiFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Piaghe_Tsunami");
            for (int i = 0; i < piagheTsunamiWeaponFliesSoundInstance.Length; i++)
                piagheTsunamiWeaponFliesSoundInstance[i] = piagheTsunamiFliesSound.CreateInstance();
            piagheWeaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/WeaponWhoosh");
            for (int i = 0; i < piagheWeaponFliesSoundInstance.Length; i++)
                piagheWeaponFliesSoundInstance[i] = piagheWeaponFliesSound.CreateInstance();
            piagheSpadaFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Piaghe_Spada");
            for (int i = 0; i < piagheSpadaFliesSoundInstance.Length; i++)
                piagheSpadaFliesSoundInstance[i] = piagheSpadaFliesSound.CreateInstance();
            insettiWeaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Api_2");
            for (int i = 0; i < insettiWeaponFliesSoundInstance.Length; i++)
                insettiWeaponFliesSoundInstance[i] = insettiWeaponFliesSound.CreateInstance();
            bloodWeaponFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/Blosh");
            for (int i = 0; i < bloodWeaponFliesSoundInstance.Length; i++)
                bloodWeaponFliesSoundInstance[i] = bloodWeaponFliesSound.CreateInstance();
            fuocoBombaFliesSound = cm.Load<SoundEffect>("Sounds/Weapons/SpadaFuocoEsplosa");
            for (int i = 0; i < fuocoBombaFliesSoundInstance.Length; i++)
                fuocoBombaFliesSoundInstance[i] = fuocoBombaFliesSound.CreateInstance();

            kandarDeathSound = cm.Load<SoundEffect>("Sounds/Player/KandarDeath");

            // Load walk Sound
            kandarNormalRunSound = cm.Load<SoundEffect>("Sounds/Player/KandarNormalRunSoundf");
            // Looped, so Update can call PlaySound on every walking frame and still produce one
            // continuous loop until ShutWalkSound stops it.
            kandarNormalRunSoundInstance = kandarNormalRunSound.CreateInstance();
            kandarNormalRunSoundInstance.IsLooped = true;

            kandarFastRunSound = cm.Load<SoundEffect>("Sounds/Player/KandarNormalRunSound");
            kandarFastRunSoundInstance = kandarFastRunSound.CreateInstance();
            kandarFastRunSoundInstance.IsLooped = true;

            kandarSilverRunSound = cm.Load<SoundEffect>("Sounds/Player/KandarSilverRunSound");
            kandarSilverRunSoundInstance = kandarNormalRunSound.CreateInstance();
            kandarSilverRunSoundInstance.IsLooped = true;

            // Armour 0 walks with the normal loop until SwitchArmour picks another.
            kandarRunSound = kandarNormalRunSound;
            kandarRunSoundInstance = kandarNormalRunSoundInstance;

            // load magic charging sound
            manaCharged = 0;
            magicChargeSound = cm.Load<SoundEffect>("Sounds/Player/MagicCharge");
            magicChargeSoundInstance = magicChargeSound.CreateInstance();
            magicChargeSoundInstance.IsLooped = true;
            // -1 is the lowest pitch SoundEffectInstance accepts; charging raises it toward 1.
            magicChargeSoundInstance.Pitch = -1f;
            magicChargeSoundInstance.Volume = 1f;

            // load magical drop execution sound
            magicalDropExecutionSound = cm.Load<SoundEffect>("Sounds/Player/MagicalDrop");
            for (int i = 0; i < magicalDropExecutionSoundInstance.Length; i++)
                magicalDropExecutionSoundInstance[i] = magicalDropExecutionSound.CreateInstance();

            // load wear armour sound
            wearArmourSound = cm.Load<SoundEffect>("Sounds/Player/WearArmour");
            wearArmourSoundInstance = wearArmourSound.CreateInstance();

            //load hitted sound
            kandarHittedSound = cm.Load<SoundEffect>("Sounds/Player/KandarHitted");

            // Load crack ground sound
            assiRotte = cm.Load<SoundEffect>("Sounds/Levels/AssiLegnoCrack");
            assiRotteSoundInstance = assiRotte.CreateInstance();
        }

        /// <summary>
        /// Places the player, zeroes velocity, clears flight and speed magic, and installs the
        /// armour-0 animations and idle directly without touching armourWear. It also clears
        /// invincibility and restores normal speed and jump. SwitchArmour is what makes the
        /// animation fields match a non-zero armourWear.
        /// </summary>
        public void Reset(Vector2 position)
        {
            Position = position;
            Velocity = Vector2.Zero;
            isAlive = true;

            isFlying = false;
            isFlyingDown = false;
            isFlyingUp = false;
            isInSpeedMagic = false;
            timeToFly = 0f;
            timeToSpeedWind = 0f;
            isDownBlocked = false;
            runAnimation = cuoioRunAnimation;
            jumpAnimation = cuoioJumpAnimation;
            shotAnimation = cuoioShotAnimation;
            shotSwordAnimation = cuoioShotSwordAnimation;
            upShotAnimation = cuoioUpShotAnimation;
            idleAnimation = cuoioIdleAnimation;
            duckAnimation = cuoioDuckAnimation;
            duckShotAnimation = cuoioDuckShotAnimation;
            fallAnimation = cuoioFallAnimation;
            jumpShotDownAnimation = cuoioJumpShotDownAnimation;
            jumpShotUpAnimation = cuoioJumpShotUpAnimation;
            backOffAnimation = cuoioColpito;
            BrandistoccoAnimation = normalBrandistoccoAnimation;
            BrandistoccoHitAnimation = normalBrandistoccoHitAnimation;
            BrandistoccoHitMissAnimation = normalBrandistoccoHitMissAnimation;
            invincibleTimer = 0;
            isInvincible = false;
            sprite.PlayAnimation(idleAnimation);
            GetSpeedAndJump();
        }

        /// <summary>
        /// Stops every walking loop and the charge loop, whereas ShutWalkSound stops only the
        /// current walking instance.
        /// </summary>
        public void ShutSounds()
        {
            if (kandarRunSoundInstance.State == SoundState.Playing) kandarRunSoundInstance.Stop();
            if (kandarFastRunSoundInstance.State == SoundState.Playing) kandarFastRunSoundInstance.Stop();
            if (kandarNormalRunSoundInstance.State == SoundState.Playing) kandarNormalRunSoundInstance.Stop();
            if (kandarSilverRunSoundInstance.State == SoundState.Playing) kandarSilverRunSoundInstance.Stop();
            if (magicChargeSoundInstance.State == SoundState.Playing) magicChargeSoundInstance.Stop();
        }

        /// <summary>
        /// Kills the player. It stops sounds and plays the death sound, resets speed, jump and
        /// magic states, and strips every godsend and the armour, running SwitchArmour with armour
        /// 0. It then deactivates all companions, resets mana to the default 12, starts
        /// deathAnimation and takes one life. Setting isAlive false freezes input, physics and
        /// collisions until Reset or SetUp.
        /// </summary>
        public void LoseLife(AudioManager audio)
        {
            ShutWalkSound();

            audio.PlaySound(kandarDeathSound);

            ResetSequenzaRune();
            isAbleToShoot = true;

            if (magicChargeSoundInstance.State == SoundState.Playing)
            {
                magicChargeSoundInstance.Stop();
                magicChargeSoundInstance.Pitch = -1f;
            }

            // Restores the movement constants that slowing tiles and speed magic may have changed.
            MoveAcceleration = 16000;
            JumpAcceleration = 650;
            jumpTime = 0f;

            isChronoTraumaOn = false;
            isBeastOfBloodOn = false;
            isBlackHoleOn = false;
            isInSmartBomb = false;
            frustaPianteShot = false;
            isShootingVine = false;
            isClimbingVine = false;
            isJumpingAfterVine = false;
            isPlayinVineShot = false;
            hasCornucopia = false;
            hasGoldShield = false;
            hasSilverShield = false;
            hasBronzeShield = false;
            hasTalismano = false;
            hasGreenRing = false;
            hasRedRing = false;
            hasCyanRing = false;
            hasCintura = false;
            hasGiroScopio = false;
            hasQuadrifoglio = false;
            hasClessidra = false;

            timeBonusShoot = 0f;
            timeBonusJump = 0f;
            timeBonusSpeed = 0f;
            timeToDraghetto = 0f;

            timeCornucopia = 0f;
            timeGoldShield = 0f;
            timeSilverShield = 0f;
            timeToDrawRedRing = 0f;
            timeToDrawCyanRing = 0f;
            timeToDrawGreenRing = 0f;
            timeToDrawGoldShield = 0f;
            timeToDrawSilverShield = 0f;

            prevBlackPosY = 0;
            blackFloatY = 0;
            blackFloatDir = -1;
            isAlive = false;
            isOnGroundHammer = false;
            isBackoffing = false;
            isRunning = false;
            isWearingArmour = false;
            isInvincible = false;
            isJumping = false;
            isMagicExecuting = false;
            isShooting = false;
            isPushedByWind = false;
            isDucking = false;
            isFlying = false;
            isFlyingDown = false;
            isFlyingUp = false;
            isInSpeedMagic = false;
            timeToFly = 0f;
            timeToSpeedWind = 0f;
            isDownBlocked = false;

            bonusManaCharge = 0;
            armourWear = 0;
            SwitchArmour();
            this.FamiglioMorte.Deactivate();
            this.FamiglioDraghetto.Deactivate();
            this.FamiglioGazza.Deactivate();
            this.FamiglioBlackDemon.Deactivate();
            timeToDraghetto = 0f;
            hasMagicMarble = false;
            magicMarbleWear = 0;
            manaCharged = 0;
            manaArmourCharged = 0;
            // Back to the default maximum; GetTimeToChargeMana sets it again when an armour that
            // allows magic is worn.
            maxManaCharge = 12;

            sprite.FrameIndex = 0;
            sprite.PlayAnimation(deathAnimation);

            // Set after the companions are deactivated. It overrides the sick idle that
            // SwitchArmour may have chosen while FamiglioMorte was still active.
            idleAnimation = cuoioIdleAnimation;

            lives--;
        }

        public void ShutWalkSound()
        {
            if (kandarRunSoundInstance.State == SoundState.Playing) kandarRunSoundInstance.Stop();
        }
        #endregion

        #region Funzione Update e Input grafico e effetti fisici
        /// <summary>
        /// Runs one frame in this order: clamp the score, update the walk sound, and advance the
        /// timed magic, companions and godsends. It then counts down invincibility and takes one
        /// branch. The branch either finishes wearing armour, continues a knockback, or handles a
        /// new hit, runs the flight and speed timers, reads input, applies physics and picks an
        /// animation. HandleCollisions and UpdateWeapons are not called from here.
        /// </summary>
        public void Update(GameTime gameTime, KeyboardState keyboardState,
                            GamePadState gamePadState,
                            TouchCollection touchState, AccelerometerState accelState,
                            DisplayOrientation orientation, Vector2 cameraPosition, float minCameraPositionX,
                            float maxCameraPositionX, float zoom, Cinemation cine, AudioManager audio,
                            LevelBonusManager levelBonus, ImageViewer imgview, TextPointDraw txt,
                            int levelNumber, bool godMode, Difficulty difficulty)
        {
            if (scorePoints > 999999999) scorePoints = 999999999;

            cameraPos = cameraPosition;

            // A vine jump cancels any pending hit.
            if (isJumpingAfterVine)
                isGettingHit = false;

            posMantello = Position;
            if (isDucking) posMantello.Y += 10;

            // Usually only one of the two charges is non-zero, so this sets the pitch back to -1
            // at the start of most frames. GetInput's charging branch then sets it again later in
            // the same call.
            if (manaArmourCharged == 0 || manaCharged == 0)
                if (magicChargeSoundInstance.Pitch > -1f)
                    magicChargeSoundInstance.Pitch = -1f;

            // God mode swallows hits before they are processed.
            if (godMode == true) isGettingHit = false;
            isGodMode = godMode;

            // Level 7 keeps the player permanently flying, and the flight timer below is skipped
            // there.
            if (levelNumber == 7) isFlying = true;

            // The walking loop plays only while the player is alive and running on the ground, and
            // is neither ducking nor wearing armour, so crawling is silent.
            if (isAlive && isRunning && isOnGround && !isWearingArmour && !isDucking)
            {
                // Walking Sounds
                audio.PlaySound(kandarRunSoundInstance);
            }
            else
            {
                // Audio turn Off if needed
                ShutWalkSound();
            }

            // Each timed effect adds the elapsed seconds and switches itself off past its limit;
            // hasGiroScopio extends most limits.
            if (isChronoTraumaOn)
            {
                isGettingHit = false;
                timeToChronoTrauma += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToChronoTrauma > maxTimeToChronoTrauma + (hasGiroScopio ? 4 : 0))
                {
                    timeToChronoTrauma = 0f;
                    isChronoTraumaOn = false;
                }
            }

            if (isBeastOfBloodOn)
            {
                isGettingHit = false;
                timeToBeastOfBlood += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeastOfBlood > maxTimeToBeastOfBlood)
                {
                    timeToBeastOfBlood = 0f;
                    isBeastOfBloodOn = false;
                }
            }
            if (isBlackHoleOn)
            {
                timeToBlackHole += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBlackHole > maxTimeToBlackHole)
                {
                    timeToBlackHole = 0f;
                    isBlackHoleOn = false;
                }
            }
            // The death companion trails 40 px behind the direction of travel, at X + 33 - 40 *
            // direction. That is X - 7 when moving right and X + 73 when moving left, 10 px above
            // the top of the frame.
            if (this.FamiglioMorte.isActive)
            {
                posFamiglioMorte.X = position.X + 33 - 40 * direction;
                posFamiglioMorte.Y = position.Y - 10;
                this.FamiglioMorte.Update(posFamiglioMorte, facing);
            }
            if (this.FamiglioGazza.isActive)
            {
                posFamiglioGazza.X = position.X + 33 - 120 * direction;
                posFamiglioGazza.Y = position.Y - 90;

                // While returning, the magpie is steered toward the player's own position instead
                // of its trailing point.
                if (this.FamiglioGazza.isReturning) this.FamiglioGazza.Update(Position, cameraPos, facing, levelBonus, gameTime);
                else this.FamiglioGazza.Update(posFamiglioGazza, cameraPos, facing, levelBonus, gameTime);

                timeToGazza += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToGazza > maxTimeToGazza + (hasGiroScopio ? 5 : 0))
                {
                    timeToGazza = 0f;
                    this.FamiglioGazza.Deactivate();
                }
            }
            if (this.FamiglioBlackDemon.isActive)
            {
                posFamiglioBlackDemon.X = position.X + 33 - 120 * direction;
                posFamiglioBlackDemon.Y = position.Y - 150;
                this.FamiglioBlackDemon.Update(posFamiglioBlackDemon, facing, isRunning, isJumping, isOnGround, gameTime, audio);
            }
            if (this.FamiglioDraghetto.isActive)
            {
                // The dragon sits 40 px to the left when facing right and 120 px to the right when
                // facing left, 50 px above the frame.
                if (facing == 1) posFamiglioDraghetto.X = position.X - 40;
                else posFamiglioDraghetto.X = position.X + 120;

                posFamiglioDraghetto.Y = position.Y - 50;
                this.FamiglioDraghetto.Update(posFamiglioDraghetto, facing, gameTime);

                timeToDraghetto += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToDraghetto > maxTimeToDraghetto + (hasGiroScopio ? 4 : 0))
                {
                    timeToDraghetto = 0f;
                    this.FamiglioDraghetto.Deactivate();
                }
            }

            // Each godsend below counts up while held and clears itself past its limit; LoseLife
            // clears them all.
            if (hasCornucopia)
            {
                timeCornucopia += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeCornucopia > maxTimeCornucopia + (hasGiroScopio ? 4 : 0))
                {
                    timeCornucopia = 0f;
                    hasCornucopia = false;
                }
            }

            if (hasGoldShield)
            {
                timeGoldShield += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeGoldShield > maxTimeGoldShield + (hasGiroScopio ? 4 : 0))
                {
                    timeGoldShield = 0f;
                    hasGoldShield = false;
                }
            }

            if (hasSilverShield)
            {
                timeSilverShield += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeSilverShield > maxTimeSilverShield + (hasGiroScopio ? 4 : 0))
                {
                    timeSilverShield = 0f;
                    hasSilverShield = false;
                }
            }
            if (hasBronzeShield)
            {
                timeBronzeShield += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeBronzeShield > maxTimeBronzeShield + (hasGiroScopio ? 4 : 0))
                {
                    timeBronzeShield = 0f;
                    hasBronzeShield = false;
                }
            }

            if (hasRedRing)
            {
                timeBonusShoot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeBonusShoot > maxTimeBonusShoot + (hasGiroScopio ? 4 : 0))
                {
                    timeBonusShoot = 0f;
                    hasRedRing = false;
                }
            }

            // The green ring keeps bonusJump at 0.003 on every frame it is held, and the else
            // below puts it back to 0 as soon as the ring is gone.
            if (hasGreenRing)
            {
                bonusJump = 0.003f;

                timeBonusJump += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeBonusJump > maxTimeBonusJump + (hasGiroScopio ? 4 : 0))
                {
                    timeBonusJump = 0f;
                    hasGreenRing = false;
                }
            }
            else bonusJump = 0f;

            if (hasCyanRing)
            {
                timeBonusSpeed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeBonusSpeed > maxTimeBonusSpeed + (hasGiroScopio ? 4 : 0))
                {
                    timeBonusSpeed = 0f;
                    hasCyanRing = false;
                }
            }


            if (hasQuadrifoglio)
            {
                timeQuadrifoglio += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeQuadrifoglio > maxTimeQuadrifoglio + (hasGiroScopio ? 4 : 0))
                {
                    timeQuadrifoglio = 0f;
                    hasQuadrifoglio = false;
                }
            }

            // Elapsed seconds for the invincibility, blink and knockback timers; the other timers
            // read gameTime again directly.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (switchRuna == 0) runaAnimation = runaPiagheAnimation;
            if (switchRuna == 1) runaAnimation = runaFuocoAnimation;

            // handle invincibilty timer.
            if (invincibleTimer <= 0f)
            {
                // Once the timer reaches 0, invincibility ends and the blink countdown resets.
                // Otherwise the timer counts down, but never below 0.
                blinkTimer = 0f;
                isInvincible = false;
            }
            else invincibleTimer = Math.Max(0f, invincibleTimer - elapsed);

            // handle blink timer
            if (isInvincible)
                blinkTimer = Math.Max(0f, blinkTimer - elapsed);

            #region Movement

            // Wearing armour and knockback each take the whole frame: input, physics and animation
            // selection are skipped until they end.
            if (isWearingArmour)
            {
                // Player is wearing an armour
                WearArmour();
            }
            else if (isBackoffing)
            {
                // Player gets hit, then he backoff for X millis
                isShootingVine = false;
                isClimbingVine = false;
                isPlayinVineShot = false;
                isJumpingAfterVine = false;
                BackOff(elapsed);
            }
            else // Limits of player movements in level world
            {
                // Handles the input to set the player's movements
                if (isGettingHit)
                {
                    // Player gets hit by an enemy or object
                    // of the screen, meanwhile he's disposed and 
                    // objects like coins are in jump mode
                    if (!isInvincible)
                    {
                        // Player is no more in mana cooldown
                        manaCharged = 0;
                        // A hit outside invincibility drops both charges to 0 and starts a 0.24 s
                        // knockback. It cancels flight, speed magic, vines and any cast, and 2 s
                        // of invincibility follow. What the hit costs beyond that depends on the
                        // armour and the shields held.
                        manaArmourCharged = 0;

                        // Player goes backoff
                        isBackoffing = true;
                        backOffSpeed = 1.0f;
                        BackOffTime = 0.24f;
                        isMagicExecuting = false;
                        timeToFly = 0f;
                        timeToSpeedWind = 0f;
                        isDownBlocked = false;
                        isFlying = false;
                        isFlyingDown = false;
                        isFlyingUp = false;
                        isInSpeedMagic = false;

                        isShootingVine = false;
                        isClimbingVine = false;
                        isPlayinVineShot = false;
                        timeBeingExecMagic = 0f;

                        // Only the first live weapon whose name is 35 is deactivated.
                        for (int i = 0; i < weapons.Count; i++)
                        {
                            if (weapons[i].name == 35)
                            {
                                weapons[i].isActive = false;
                                break;
                            }
                        }

                        if (magicChargeSoundInstance.State == SoundState.Playing)
                        {
                            magicChargeSoundInstance.Stop();
                            magicChargeSoundInstance.Pitch = -1f;
                        }

                        // The hit sound plays before shields are checked, so it sounds even when a
                        // shield absorbs the hit.
                        audio.PlaySound(kandarHittedSound);

                        // Two seconds of invincibility with a 0.05 s blink. isGettingHit stays
                        // set, and the invincible path clears it on a later frame.
                        SetInvincibilityOn(2.0f, 0.05f);
                        isFreezed = false;


                        // With armour, a held shield takes the hit first. The early return skips
                        // the rest of Update for this frame, but the knockback already started
                        // continues on the next frame.
                        if (armourWear != 0)
                        {
                           
                            if (hasGoldShield)
                            {
                                hasGoldShield = false;
                                return;
                            }
                            else if (hasSilverShield)
                            {
                                hasSilverShield = false;
                                return;
                            }//player has gold or silver shield, return
                            else if (hasBronzeShield)
                            {
                                hasBronzeShield = false;
                                return;
                            }
                            // At 0 HP the armour is stripped; on level 7 the player dies instead.
                            // Above 0 HP the hit costs one point, so with SwitchArmour's value of
                            // 1 the first hit lowers HP to 0 and the second strips the armour.
                            if (HPArmor <= 0)//HP EMPTY IN ARMOUR
                            {
                                //player is a player
                                if (levelNumber == 7) LoseLife(audio);
                                else
                                {
                                    // Stripping the armour also removes the magic marble and
                                    // hasGiroScopio.
                                    hasMagicMarble = false;
                                    magicMarbleWear = 0;
                                    hasGiroScopio = false;

                                    if (hasGoldShield)
                                    {
                                        hasGoldShield = false;
                                        return;
                                    }
                                    else if (hasSilverShield)
                                    {
                                        hasSilverShield = false;
                                        return;
                                    }//player has gold or silver shield, return
                                    else if (hasBronzeShield)
                                    {
                                        hasBronzeShield = false;
                                        return;
                                    }
                                    // From armour 2 or 3, a held hasCintura is spent to drop to
                                    // armour 1 instead of losing the armour altogether.
                                    if (armourWear > 1)
                                    {
                                        //the player has talismano or not: if not, then he go out of armour
                                        if (hasCintura) { hasCintura = false; Actions.Clear(); hasTalismano = false; armourWear = 1; SwitchArmour(); return; }
                                    }

                                    //player has the cintura ?
                                    hasTalismano = false;
                                    // Losing the armour plays an explosion at the player and
                                    // returns to armour 0. It also summons the death companion
                                    // beside the player and switches to the sick idle.
                                    spriteEffect.PlayAnimation(armaturaColpitaEsplosioneAnimation);
                                    cine.Add(armaturaColpitaEsplosioneAnimation, Position,
                                            spriteEffect, facing, 1, Color.White);
                                    Actions.Clear();
                                    armourWear = 0;
                                    SwitchArmour();
                                    this.FamiglioMorte.Deactivate();
                                    // Deactivate followed by setting isActive is the same pattern
                                    // the unarmoured first hit uses below.
                                    this.FamiglioMorte.isActive = true;
                                    cine.Add(this.FamiglioMorte.AppearAnimation, new Vector2(position.X + 40 + 70 * (-direction), position.Y - 10),
                                                         this.FamiglioMorte.sprite, facing, 1, Color.White);

                                    idleAnimation = cuoioSickIdleAnimation;
                                }
                            }
                            else HPArmor--;
                        }
                        else
                        {
                            // Without armour only the bronze shield protects. Otherwise the first
                            // hit summons the death companion, and a hit while it is active costs
                            // a life, so an unarmoured player survives one hit for each summon.
                            if (hasBronzeShield)
                            {
                                hasBronzeShield = false;
                                return;
                            }

                            if (!this.FamiglioMorte.isActive)
                            {
                                this.FamiglioMorte.Deactivate();
                                this.FamiglioMorte.isActive = true;
                                cine.Add(this.FamiglioMorte.AppearAnimation, new Vector2(position.X + 40 + 70 * (-direction), position.Y - 10),
                                                this.FamiglioMorte.sprite, facing, 1, Color.White);
                                idleAnimation = cuoioSickIdleAnimation;
                            }
                            else
                            {
                                LoseLife(audio);
                            }
                        }

                        // Restores speed and jump for the armour now worn.
                        GetSpeedAndJump();
                    }
                    else
                    {
                        // Hits during invincibility are discarded, along with any freeze.
                        isGettingHit = false;
                        isFreezed = false;
                    }
                }

                // SET LIMIT SPEED BACK TO NORMAL
                if (isInSpeedMagic)
                {
                    // Speed magic runs for 5 s, after which normal speed returns.
                    timeToSpeedWind += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeToSpeedWind > maxTimeToSpeedWind)
                    {
                        timeToSpeedWind = 0f;
                        isInSpeedMagic = false;
                        GetSpeedAndJump();
                    }
                }
                if (isFlying)
                {
                    if (!(levelNumber == 7))
                    {
                        timeToFly += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeToFly > maxTimeToFly)
                        {
                            timeToFly = 0f;
                            isFlying = false;
                            isDownBlocked = false;

                            GetSpeedAndJump();
                        }
                    }
                }

                //                  VICTORY RUN FUNCTION            
                if (levelNumber == 8 || levelNumber == 0)
                {
                    // Levels 8 and 0 show only the idle animation; no input or physics runs.
                    sprite.PlayAnimation(idleAnimation);
                    return;
                }
                // Input must run before physics because it sets the movement, jump state and
                // ducking that ApplyPhysics consumes in this same frame.
                GetInput(keyboardState, gamePadState, touchState, accelState,
                                    orientation, cameraPosition, audio, txt, gameTime);

                ApplyPhysics(gameTime);

                // Questo IF è verificato solo se la funzione GetInput(...) non cambia la condizone    
                if (IsAlive)
                {
                    // A cast takes over the frame: ExecuteMagic drives its own animation, so the
                    // animation choice and movement reset below are skipped.
                    if (isMagicExecuting)
                    {
                        isShootingVine = false;
                        isClimbingVine = false;
                        isJumpingAfterVine = false;
                        isPlayinVineShot = false;
                        ExecuteMagic(gameTime, cameraPosition, zoom, cine, audio);
                        return;
                    }
                    else
                    {
                        if (isWearingArmour)
                        {
                            isShootingVine = false;
                            isClimbingVine = false;
                            isJumpingAfterVine = false;
                            isPlayinVineShot = false;
                            WearArmour();
                            return;
                        }

                        // On Vine jump
                        if (isJumpingAfterVine)
                        {
                            // During a vine jump nothing below runs, which leaves the vine
                            // animation untouched.
                            return;
                        }

                        if (isShooting)
                        {

                            // With armour 2 and shot type 3, shooting ends in the same frame, so
                            // the player can run while firing. Otherwise shooting lasts until
                            // checkForStopAnimation reports that the shot animation has finished.
                            if (armourWear == 2 && weaponToLaunch == 3)
                            {
                                isShooting = false;
                            }
                            else
                                isShooting = checkForStopAnimation(ManageAnimationShooting());
                        }
                        // Aiming is reset once the shot animation ends, so the next shot starts
                        // level.
                        if (!isShooting) verticalShotDirection = 0;

                        // Armour 2 can crawl: moving while ducking counts as running and plays the
                        // crawl animation.
                        if (movement != 0 && isDucking && !isBackoffing && armourWear == 2)
                        {
                            //on rune armour, player run also with isDucking
                            isRunning = true;
                            sprite.PlayAnimation(piagheCrawlAnimation);
                        }
                        else if (movement != 0 && (isOnGround || isFlying) && !isShooting && !isDucking && !isBackoffing && !isShootingVine && !isClimbingVine && !isJumpingAfterVine)
                        {
                            // The branches are tried in order, so running beats falling, falling
                            // beats ducking, and idle is the fallback.
                            isRunning = true;
                            sprite.PlayAnimation(runAnimation);
                        }
                        else if (!isShooting && !isJumping && !isOnGround && !isBackoffing && !isFlying)
                        {
                            // Falling without jumping sets directionY to 1, meaning downward.
                            sprite.PlayAnimation(fallAnimation);
                            directionY = 1;
                        }
                        else if (!isShooting && !isJumping && isOnGround && isDucking && !isBackoffing)
                        {
                            sprite.PlayAnimation(duckAnimation);
                            isRunning = false;
                        }
                        else
                        {
                            isRunning = false;

                            if (!isShooting && !isJumping && !isDucking && isOnGround && !isBackoffing && !isPlayinVineShot)
                            {
                                // Standing idle on the ground also zeroes horizontal velocity, so
                                // drag does not slide the player.
                                sprite.PlayAnimation(idleAnimation);
                                velocity.X = 0;
                            }
                            if (isFlying && !isShooting)
                            {
                                if (isFlying && movement == 0 && !gamePadState.IsButtonDown(Buttons.DPadUp) &&
                                    !gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) &&
                                    keyboardState.IsKeyUp(Keys.Up) &&
                                    !gamePadState.IsButtonDown(Buttons.DPadDown) &&
                                    !gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) &&
                                    keyboardState.IsKeyUp(Keys.Down))
                                {
                                    // Idle hover; see startFlyY for the bobbing arithmetic.
                                    sprite.PlayAnimation(jumpAnimation);
                                    position.Y -= dirFlyY * accelFlyY;
                                    accelFlyY -= ((float)gameTime.ElapsedGameTime.TotalSeconds) / 8 + accelFlyY / 16;
                                    if (accelFlyY < 0)
                                    {
                                        accelFlyY = startFlyY;
                                        dirFlyY *= -1;
                                    }
                                }
                            }
                        }
                    }
                }

                // movement holds only this frame's input and is cleared, so the next frame starts
                // without a push.
                movement = 0;

                // spriteimgView receives the sprite state every frame.
                spriteimgView = sprite;

                // BLACK FIRE DEMON
                prevBlackPosY = position.Y;

                // blackFloatY and blackFloatDir restart whenever the player leaves the ground.
                if (!isOnGround)
                {
                    blackFloatY = 0;
                    blackFloatDir = -1;
                }
            }

            #endregion
        }

        // CONTROL SCREEN
        private bool isTouchUp()
        {
            // Each touch helper polls TouchPanel.GetState() itself, ignoring the touchState passed
            // to Update. It returns true if any pressed or moved touch lies in its fixed screen
            // rectangle. Up covers X 120 to 250 and Y 5 to 133.
            TouchCollection ts = TouchPanel.GetState();

            foreach (TouchLocation loc in ts)
            {
                if (loc.State == TouchLocationState.Pressed || loc.State == TouchLocationState.Moved)
                {
                    if (loc.Position.X >= 120 && loc.Position.Y >= 5 &&
                        loc.Position.X < 250 && loc.Position.Y < 133)
                        return true;
                }
            }
            return false;
        }
        private bool isTouchDown()
        {
            // Down covers X 120 to 250 and Y 265 to 395.
            TouchCollection ts = TouchPanel.GetState();

            foreach (TouchLocation loc in ts)
            {
                if (loc.State == TouchLocationState.Pressed || loc.State == TouchLocationState.Moved)
                {
                    if (loc.Position.X >= 120 && loc.Position.Y >= 265 &&
                        loc.Position.X < 250 && loc.Position.Y < 395)
                        return true;
                }
            }
            return false;
        }
        private bool isTouchLeft()
        {
            // Left covers X -20 to 180 and Y 138 to 265, which does not overlap the right
            // rectangle.
            TouchCollection ts = TouchPanel.GetState();

            foreach (TouchLocation loc in ts)
            {
                if (loc.State == TouchLocationState.Pressed || loc.State == TouchLocationState.Moved)
                {
                    if (loc.Position.X >= -20 && loc.Position.Y >= 138 &&
                        loc.Position.X < 180 && loc.Position.Y < 265)
                        return true;
                }
            }
            return false;
        }
        private bool isTouchRight()
        {
            // Right covers X 185 to 375 and Y 138 to 266. GetInput tests right before left, so
            // right wins if both are touched.
            TouchCollection ts = TouchPanel.GetState();

            foreach (TouchLocation loc in ts)
            {
                if (loc.State == TouchLocationState.Pressed || loc.State == TouchLocationState.Moved)
                {
                    if (loc.Position.X >= 185 && loc.Position.Y >= 138 &&
                        loc.Position.X < 375 && loc.Position.Y < 266)
                        return true;
                }
            }
            return false;
        }
        private bool isTouchJump()
        {
            // Jump covers X 755 to 880 and Y 377 to 508.
            TouchCollection ts = TouchPanel.GetState();

            foreach (TouchLocation loc in ts)
            {
                if (loc.State == TouchLocationState.Pressed || loc.State == TouchLocationState.Moved)
                {
                    if (loc.Position.X >= 755 && loc.Position.Y >= 377 &&
                        loc.Position.X < 880 && loc.Position.Y < 508)
                        return true;
                }
            }
            return false;
        }
        private bool isTouchShoot()
        {
            // Shoot covers X 845 to 1000 and Y 232 to 365.
            TouchCollection ts = TouchPanel.GetState();

            foreach (TouchLocation loc in ts)
            {
                if (loc.State == TouchLocationState.Pressed || loc.State == TouchLocationState.Moved)
                {
                    if (loc.Position.X >= 845 && loc.Position.Y >= 232 &&
                        loc.Position.X < 1000 && loc.Position.Y < 365)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Round-robin indices into the sound instance pools.
        /// </summary>
        int jumpSoundCounter = 0;
        int soundWeaponCounter = 0, magicSoundCounter = 0;
        /// <summary>
        /// Turns the frame's input into state, in order: jump start, facing and movement, ducking,
        /// god-mode debug switches, then the shot button. Releasing the shot button resolves
        /// charges, either putting on an armour or starting a cast; pressing it fires on the first
        /// frame, and holding it charges. It returns at once during a vine jump, a cast, a frozen
        /// jump or death.
        /// </summary>
        private void GetInput(KeyboardState keyboardState, GamePadState gamePadState,
                                TouchCollection touchState, AccelerometerState accelState,
                                DisplayOrientation orientation, Vector2 cameraPosition, AudioManager audio, TextPointDraw txt,
                                GameTime gt)
        {
            // Doesn't get input under certain conditions
            if (isJumpingAfterVine || isMagicExecuting || isFreezeJump || !isAlive)
                return;
            // These god-mode toggles fire on every frame the key is held, not once per press.
            if (isGodMode)
            {
                if (keyboardState.IsKeyDown(Keys.Y))
                {
                    if (this.FamiglioDraghetto.isActive) this.FamiglioDraghetto.Deactivate();
                    else this.FamiglioDraghetto.isActive = true;

                    if (this.FamiglioGazza.isActive) this.FamiglioGazza.Deactivate();
                    else this.FamiglioGazza.isActive = true;
                }
            }

            //smobilizza joystick del pad fisico
            if (Math.Abs(movement) < 0.1f) movement = 0f;

            // pushJump becomes true only once every jump input is released.
            if (!keyboardState.IsKeyDown(jumpKey) && !gamePadState.IsButtonDown(jumpButton) &&
                !isTouchJump()) pushJump = true;

            if (!isOnGround && !isFlying && !isJumping && !isJumpingAfterVine &&
                !isShootingVine && !isClimbingVine &&
                (gamePadState.IsButtonDown(jumpButton) ||
                (keyboardState.IsKeyDown(jumpKey) && pushJump)))
            {
                // The keyboard needs a fresh press here while the pad button does not, so holding
                // the pad button toggles canStopPlan on every airborne frame.
                canStopPlan = !canStopPlan;
                pushJump = false;
            }

            if (!isFlying && !isShootingVine &&
                    (gamePadState.IsButtonDown(jumpButton) || keyboardState.IsKeyDown(jumpKey) || isTouchJump()) &&
                    isOnGround &&
                    pushJump)
            {
                // A jump starts only on the ground, outside flight and vines, with a fresh press.
                // jumpTime starts at 0.1 and wasJumping is set, but the lift-off happens on the
                // following frames through HandleCollisions and DoJump.
                jumpDirection = 0f;

                if (!jumpAirControl)
                {
                    if (gamePadState.IsButtonDown(Buttons.DPadRight) ||
                        gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) ||
                        keyboardState.IsKeyDown(Keys.Right)) jumpDirection = 1f;

                    if (gamePadState.IsButtonDown(Buttons.DPadLeft) ||
                        gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) ||
                        keyboardState.IsKeyDown(Keys.Left)) jumpDirection = -1f;

                    isFreezeJump = true;
                }

                jumpTime = 0.1f;
                wasJumping = true;
                pushJump = false;

                if (audio.soundOn)
                {
                    // Plays the next of the six jump instances and advances the index, wrapping to
                    // 0 after the last.
                    jumpSoundSoundInstance[jumpSoundCounter].Play();
                    jumpSoundCounter++;
                    if (!(jumpSoundCounter < jumpSoundSoundInstance.Length)) jumpSoundCounter = 0;
                }
            }
            // isJumping mirrors wasJumping, which DoJump and BackOff clear.
            isJumping = wasJumping;

            // Movements on air and speed are always constant
            if (gamePadState.IsButtonDown(Buttons.DPadRight) ||
                gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) ||
                keyboardState.IsKeyDown(Keys.Right) || isTouchRight())
            {
                // Facing changes even when movement is not allowed. Movement is allowed unless the
                // player is jumping without air control; while ducking it is allowed only with
                // armour 2, which crawls.
                facing = 1;

                if (((isJumping && jumpAirControl) || !isJumping) &&
                (!isDucking && armourWear != 2 || armourWear == 2 ))
                {
                    direction = 1;
                    movement = 1.0f;
                }
            }
            else if (gamePadState.IsButtonDown(Buttons.DPadLeft) ||
                     gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) ||
                     keyboardState.IsKeyDown(Keys.Left) || isTouchLeft())
            {
                facing = -1;

                if (((isJumping && jumpAirControl) || !isJumping) &&
                    (!isDucking && armourWear != 2 || armourWear == 2 ))
                {
                    direction = -1;
                    movement = -1.0f;
                }
            }

            // Ducking exists only outside flight. Pressing down while jumping clears it, pressing
            // it on the ground sets it, and releasing down clears it.
            if (!isFlying)
            {
                if (gamePadState.IsButtonDown(Buttons.DPadDown) ||
                gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) ||
                keyboardState.IsKeyDown(Keys.Down) || isTouchDown())
                {
                    if (isJumping) isDucking = false;

                    if (!isJumping && isOnGround) isDucking = true;
                }
                if ((gamePadState.IsButtonUp(Buttons.DPadDown) &&
                     gamePadState.IsButtonUp(Buttons.LeftThumbstickDown) &&
                     keyboardState.IsKeyUp(Keys.Down) && !isTouchDown()))
                {
                    isDucking = false;
                }
            }

            // Weapons Switching
            if (isGodMode)
            {
                // God-mode keys 1, 3 and 4 choose shot types 1, 2 and 3.
                if (keyboardState.IsKeyDown(Keys.D1)) weaponToLaunch = 1;
                if (keyboardState.IsKeyDown(Keys.D3)) weaponToLaunch = 2;
                if (keyboardState.IsKeyDown(Keys.D4)) weaponToLaunch = 3;
            }

            // In god mode, the left shoulder or W toggles between armour 0 and 2, and the right
            // shoulder or E between 0 and 3, once per frame held.
            if (isGodMode && (gamePadState.IsButtonDown(Buttons.LeftShoulder) || keyboardState.IsKeyDown(Keys.W)))
            {
                //wear Piaghe's armour
                if (armourWear == 2) armourWear = 0;
                else if (armourWear != 2) armourWear = 2;
                SwitchArmour();
            }

            if (isGodMode && (gamePadState.IsButtonDown(Buttons.RightShoulder) || keyboardState.IsKeyDown(Keys.E)))
            {
                //wear Fuoco's armour
                if (armourWear == 3) armourWear = 0;
                else if (armourWear != 3) armourWear = 3;
                SwitchArmour();
            }

            // Weapons Shooting
            if ((gamePadState.IsButtonUp(shotButton) && keyboardState.IsKeyUp(shotKey)) && !isTouchShoot())
            {
                //stop charging when releasing the shot magic button
                if (magicChargeSoundInstance.State == SoundState.Playing)
                {
                    // The rest of this branch runs on every frame the shot button is up, not just
                    // on the release frame.
                    magicChargeSoundInstance.Stop();
                    magicChargeSoundInstance.Pitch = -1f;
                }

                // Partial charges drain by 0.5 per frame, while a full charge is kept so the
                // release can use it. For example, 6 of 12 drains to 0 in 12 frames.
                if (manaCharged < maxManaCharge && manaCharged > 0f)
                    manaCharged -= 0.5f;
                if (manaCharged < 0f) manaCharged = 0;

                if (manaArmourCharged < maxManaArmourCharge && manaArmourCharged > 0f)
                    manaArmourCharged -= 0.5f;
                if (manaArmourCharged < 0f) manaArmourCharged = 0;

                // Arms the next press to fire.
                pushFire = true;

                // Clamping first lets the equality test below succeed even if the charge overshot.
                if (hasMagicMarble && manaArmourCharged > maxManaArmourCharge)
                    manaArmourCharged = maxManaArmourCharge;
                //check if player has 3 runes or if player has Marmo, player can wear armour
                if (hasMagicMarble && manaArmourCharged == maxManaArmourCharge && switchRuna > -1)
                {
                    //set off the magic marble and vestizione
                    hasMagicMarble = false;
                    // Putting on armour from the marble consumes the marble and both charges, then
                    // sets armourWear from switchRuna. For example, switchRuna 1 gives armourWear
                    // 3.
                    magicMarbleWear = 0;
                    timeForSwapArmour = 0f;
                    manaArmourCharged = 0;
                    manaCharged = 0;

                    int prevWear = armourWear; // Prendo il valore del precedente armour prima di cambiarlo

                    armourWear = switchRuna + 2;

                    // Salvo le rune prese all'interno del vettore ordinatamente (only armaturas)
                    if (armourWear > 1)
                    {
                        // Records the rune in the first free one of the three slots.
                        if (armourTaken[0] == -1) armourTaken[0] = switchRuna;
                        else if (armourTaken[1] == -1) armourTaken[1] = switchRuna;
                        else if (armourTaken[2] == -1) armourTaken[2] = switchRuna;
                    }

                    // The wear sound starts before SwitchArmour, which stops only walking sounds.
                    audio.PlaySound(wearArmourSoundInstance);
                    SwitchArmour();

                    // Se l'armatura precedente è uguale all'attuale, si ricarica la vita dell'armatura
                    if (armourWear == prevWear && !hasMagicMarble)
                    {
                        // Questo codice permette di ricaricare la barra della vita anche se la runa è già stata presa e si indossa l'armatura nuovamente
                        if (!(HPArmor == maxHPArmor))
                        {
                            HPArmor = maxHPArmor;
                            s.Clear();
                            s.Append("RECHARGED");
                            txt.Add(s, 1f, Position, true, 2f, 10f, Color.Yellow, true, false);
                        }
                    }

                    // isWearingArmour makes Update call WearArmour until the wear animation
                    // reaches frame 6. The player is invincible for 1.5 s with a 0.002 s blink,
                    // which is short enough that the sprite is drawn on every frame.
                    isWearingArmour = true;
                    sprite.FrameIndex = 0; sprite.PlayAnimation(wearAnimation);
                    SetInvincibilityOn(1.5f, 0.002f);
                    spriteLampo.FrameIndex = 0; spriteFulmine.FrameIndex = 0;
                    return;
                }
                //else check if player is kandar in combat mode, he can execute magic
                else if (!hasMagicMarble && (armourWear == 2 || armourWear == 3) && manaCharged > maxManaCharge) manaCharged = maxManaCharge;

                // On release, a full charge with armour 2 or 3 and no marble starts a cast, and
                // ExecuteMagic takes over from the next Update.
                if (!hasMagicMarble && (armourWear == 2 || armourWear == 3) && manaCharged >= maxManaCharge)
                {
                    // Sta lanciando la magia, è invincibile in questo frame e l'animazione è al primo frame
                    sprite.FrameIndex = 0;
                    isMagicExecuting = true;
                    spriteMagicExec.FrameIndex = 0;
                    manaCharged = 0;
                }
            }

            // && binds tighter than ||, so a touch on the shoot area enters here even when
            // isAbleToShoot is false.
            if (isAbleToShoot &&(gamePadState.IsButtonDown(shotButton) || keyboardState.IsKeyDown(shotKey)) || isTouchShoot())
            {
                if (pushFire)
                {
                    // Active death and dragon companions fire along with each player shot.
                    if (this.FamiglioMorte.isActive)
                        this.FamiglioMorte.Shoot(ref this.FamiglioMorte.weapons, 0);
                    if (this.FamiglioDraghetto.isActive)
                        this.FamiglioDraghetto.Shoot(ref this.FamiglioDraghetto.weapons, 0);
                    
                    // Down plus fire aims downward only in the air. Up plus fire aims upward
                    // anywhere, and is checked second, so it wins if both are held.
                    if (gamePadState.IsButtonDown(Buttons.DPadDown) ||
                            gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) ||
                            keyboardState.IsKeyDown(Keys.Down) || isTouchDown())
                    {
                        if (!isOnGround)
                            verticalShotDirection = 1;
                    }
                    if (gamePadState.IsButtonDown(Buttons.DPadUp) ||
                        gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) ||
                        keyboardState.IsKeyDown(Keys.Up) || isTouchUp())
                    {
                        verticalShotDirection = -1;
                    }

                    // Firing also refreshes facing from the held direction before the shot spawns.
                    if (gamePadState.IsButtonDown(Buttons.DPadRight) ||
                        gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) ||
                        keyboardState.IsKeyDown(Keys.Right) || isTouchRight()) facing = 1;

                    if (gamePadState.IsButtonDown(Buttons.DPadLeft) ||
                        gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) ||
                        keyboardState.IsKeyDown(Keys.Left) || isTouchLeft()) facing = -1;

                    // Shoot receives verticalShotDirection both through the field and as its
                    // VerticalShotDir argument.
                    Shoot(ref weapons, cameraPosition, verticalShotDirection, audio);

                    //FAMIGLIO SHOOT
                    isOmbraShooting = true;


                    pushFire = false;
                }
                else
                {
                    // Holding the button after the firing frame charges mana by 0.1 per frame. It
                    // does so only with armour 2 or 3, no marble, and no speed magic or timed
                    // advanced magic running.
                    if (!hasMagicMarble && armourWear > 1 && manaCharged < maxManaCharge && !isInSpeedMagic && !isChronoTraumaOn && !isBeastOfBloodOn && !isBlackHoleOn)
                        manaCharged += 0.1f;

                    // The aura animation starts once the charge passes 4.
                    if (!hasMagicMarble && manaCharged > 4)
                        auraSprite.PlayAnimation(auraChargeAnimation);

                    // With the marble, the armour charge rises instead, by 0.1 per frame up to its
                    // maximum.
                    if (hasMagicMarble && manaArmourCharged < maxManaArmourCharge) manaArmourCharged += 0.1f;

                    if (manaArmourCharged > 4)
                    {
                        auraSprite.PlayAnimation(auraChargeAnimation);
                    }

                    //manages the charge of armours
                    if (manaArmourCharged >= maxManaArmourCharge)
                    {
                        // At full armour charge, switchRuna advances every 0.65 s of holding,
                        // cycling the armour the release will give.
                        manaArmourCharged = maxManaArmourCharge;
                        timeForSwapArmour += (float)gt.ElapsedGameTime.TotalSeconds;
                        if (timeForSwapArmour > maxTimeForSwapArmour)
                        {
                            timeForSwapArmour = 0f;
                            switchRuna++;
                            if (magicMarbleWear == 1 && switchRuna > 1) switchRuna = 0;
                        }
                    }

                    if (manaArmourCharged >= 0.5f) auraSprite.PlayAnimation(auraChargeAnimation);

                    // gestion of charge sound for charging
                    if (manaArmourCharged >= 0.5f || manaCharged >= 0.5f)
                    {
                        float targetPitch;
                        // The pitch follows the charged fraction; for example, 6 of 12 gives 0.5.
                        // Once it reaches 0.99 it is held there until something resets it to -1.
                        if (magicChargeSoundInstance.Pitch >= 0.99f)
                            magicChargeSoundInstance.Pitch = 0.99f;
                        else
                        {
                            targetPitch = magicChargeSoundInstance.Pitch;

                            if (hasMagicMarble)
                                targetPitch = 1f * ((manaArmourCharged / maxManaArmourCharge * 100) / 100);
                            else
                                targetPitch = 1f * ((manaCharged / maxManaCharge * 100) / 100);
                            if (targetPitch < -1f) targetPitch = -1f;
                            if (targetPitch > 1f) targetPitch = 1f;

                            magicChargeSoundInstance.Pitch = targetPitch;
                        }

                        // PlaySound is called on every charging frame, on the same looped
                        // instance.
                        audio.PlaySound(magicChargeSoundInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Integrates one frame with a fixed factor of 0.019666666 rather than gameTime's elapsed
        /// time. Horizontally: velocity += movement * MoveAcceleration * factor, then drag, clamp
        /// and bonuses. Vertically: gravity, then DoJump while airborne. From rest with movement 1,
        /// velocity goes 182.5, 288.4 and so on toward 435, moving round(435 * 0.0197) = 9 px per
        /// frame.
        /// </summary>
        public void ApplyPhysics(GameTime gameTime)
        {
            // Frozen (during a cast), wearing armour or dead: no movement at all.
            if (isFreezed || isWearingArmour || !isAlive) return;

            float factor = 0.019666666f;

            // On the ground, shooting, ducking without armour 2, casting and vine actions stop
            // horizontal motion. Armour 2 with shot type 3 is exempt, so that shot can be fired
            // while running.
            if (isOnGround && (isShooting || (isDucking && armourWear != 2 || isMagicExecuting || isShootingVine || isClimbingVine) || isJumpingAfterVine))
            {
                if (armourWear != 2 || weaponToLaunch != 3)
                    velocity.X = 0;
            }
            else if (!isOnGround && (isClimbingVine || isJumpingAfterVine))
            {
                // In the air, climbing or jumping off a vine also stops horizontal motion.
                velocity.X = 0;
            }
            else
            {
                velocity.X += movement * MoveAcceleration * factor;
                velocity.X *= AirDragFactor;
                velocity.X = MathHelper.Clamp(velocity.X, -1750.0f, MaxMoveSpeed);

                // The crawl and cyan-ring boosts apply after the clamp, so together they allow
                // 1.1025 times the clamped speed.
                if (isDucking && armourWear == 2)
                {
                    velocity.X *= 1.05f;
                }
                if (hasCyanRing)
                {
                    velocity.X *= 1.05f;
                }
            }

            if (!isFlying)
            {
                if (!isOnGround)
                {
                    // Vertical velocity is clamped to ±550, then DoJump may replace the result
                    // during the rising phase.
                    velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * factor, -550f, MaxFallSpeed);
                    velocity.Y = DoJump(velocity.Y, gameTime);
                }
                else
                {

                    // Landing ends a frozen jump.
                    isFreezeJump = false;

                    // Without air control, a jump that DoJump reports as no longer rising is ended
                    // here; this DoJump call also advances jumpTime.
                    if (!jumpAirControl && isJumping && DoJump(velocity.Y, gameTime) >= 0f)
                        wasJumping = false;

                }
            }

            // Movement into a blocked side is cancelled before position is updated.
            if (movement <= -1f && isLBlocked)
            {
                velocity.X = 0;
            }
            if (movement >= 1f && isRBlocked)
            {
                velocity.X = 0;
            }

            // Positions move by whole pixels: velocity times the factor, rounded.
            position.X += (float)Math.Round(velocity.X * factor);
            // Vertical position is not integrated while flying or on vines; hover and collision
            // code move it instead.
            if (!isFlying && !isClimbingVine && !isJumpingAfterVine)
            {
                position.Y += (float)Math.Round(velocity.Y * factor);
            }
        }

        /// <summary>
        /// Starts invincibility for timerToStay seconds with a blink interval of timeBlink, which
        /// Draw uses as the gap between visible frames.
        /// </summary>
        public void SetInvincibilityOn(float timerToStay, float timeBlink)
        {
            invincibleTimer = timerToStay;
            MaxBlinkTime = timeBlink;
            isInvincible = true;
        }

        /// <summary>
        /// Called every frame while isWearingArmour. It plays the flash effects and blocks
        /// knockback, casting and shooting until the body animation reaches frame 6. Then it ends
        /// the sequence and sets switchRuna to -1.
        /// </summary>
        private void WearArmour()
        {
            spriteLampo.PlayAnimation(lampoVestizioneAnimation);
            spriteFulmine.PlayAnimation(fulmineFXWearAnimation);

            if (sprite.FrameIndex >= 6)
            {
                isWearingArmour = false;
                switchRuna = -1;
                spriteLampo.FrameIndex = 0;
                spriteFulmine.FrameIndex = 0;
                posFulmineWear.Y = position.Y;
            }
            else
            {
                // Player can't do otehr already when using magic spells
                // or wearing an armour
                isBackoffing = false;
                isMagicExecuting = false;
                isShooting = false;
            }
        }

        /// <summary>
        /// Fires the current shot type. It marks shooting and plays the shot animation, except for
        /// armour 2 with shot type 3. It skips firing if the last projectile asks to keep its
        /// distance; otherwise it asks weaponManager for the projectiles and adds them, with only
        /// the first one playing a sound.
        /// </summary>
        public void Shoot(ref List<Weapon> weapons, Vector2 cameraPosition, int VerticalShotDir, AudioManager audio)
        {
            // Player is shooting, can't draw other Sprites until this animation is down.
            isShooting = true;

            if (armourWear != 2 || weaponToLaunch != 3) sprite.PlayAnimation(ManageAnimationShooting());

            // Limit the number of weapons on screen only for Ray normal.
            if (weapons.Count > 0)
            {
                // Rate limit: no new shot spawns if the newest projectile has wantsToKeepDistance
                // and is 100 to 1000 px away horizontally and within 10 px vertically. For
                // example, one 400 px ahead on the same row blocks the shot; one 50 px or 1200 px
                // away does not.
                if (Math.Abs(weapons[weapons.Count - 1].Position.X - position.X) < 1000 &&
                    Math.Abs(weapons[weapons.Count - 1].Position.X - position.X) > 100 &&
                    Math.Abs(weapons[weapons.Count - 1].Position.Y - position.Y) < 10 &&
                    weapons[weapons.Count - 1].wantsToKeepDistance) return;
            }

            Arma.Clear();
            weaponManager.Add(true, Position,
                                   cameraPosition, 1, facing,
                                   weaponToLaunch, armourWear, isDucking, hasGiroScopio, verticalShotDirection, VerticalShotDir,
                                   out Arma);

            // One sound per volley, even when weaponManager returns several projectiles.
            for (int i = 0; i < Arma.Count; i++) AddWeapon(Arma[i], i > 0 ? false : true, audio);
        }

        /// <summary>
        /// Launches one projectile and moves it into the live list. The new weapon overwrites
        /// offWeapons[0], is appended to weapons, and that slot is removed, so offWeapons shrinks
        /// by one per projectile and must hold at least one entry. The sound is chosen by weapon
        /// name first, then by armourKind.
        /// </summary>
        public void AddWeapon(Weapon armaDaLanciare, bool mustPlaySound, AudioManager audio)
        {
            // Add the new Sprite into the player weapons vector and remove
            // the sprites offscreen after 3 times (useful when weapons vectir count
            // has reached the MAX_WEAP_ON_SCREEN).            
            armaDaLanciare.sprite.PlayAnimation(armaDaLanciare.bulletAnimation);
            armaDaLanciare.Shoot(armaDaLanciare.Position,
                                       facing, armaDaLanciare.verticalDirection);

            // Overwriting and then moving keeps the counts matched: one entry leaves offWeapons
            // for each one added to weapons.
            offWeapons[0] = armaDaLanciare;
            weapons.Add(offWeapons[0]);
            offWeapons.RemoveAt(0);

            // Does not play shot sound bfor or grafter magic spell is executed.
            if (mustPlaySound && audio.soundOn)
            {
                // The specific sounds for names 21, 24, 20, 33, 30 and 36 take precedence over the
                // armour-kind sounds below.
                if (armaDaLanciare.name == 21)
                {
                    // soundWeaponCounter is shared by pools of 6 and of 2, and is wrapped against
                    // the pool about to play. For example, if a 6-instance pool left it at 3, the
                    // next 2-instance pool sound first wraps it to 0.
                    if (!(soundWeaponCounter < piagheSciameWeaponFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    piagheSciameWeaponFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
                else if (armaDaLanciare.name == 24)
                {
                    if (!(soundWeaponCounter < piagheSpettroFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    piagheSpettroFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
                else if (armaDaLanciare.name == 20)
                {
                    if (!(soundWeaponCounter < piagheTsunamiWeaponFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    piagheTsunamiWeaponFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
                else if (armaDaLanciare.name == 33)
                {
                    if (!(soundWeaponCounter < demoneFuocoFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    demoneFuocoFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
                else if (armaDaLanciare.name == 30)
                {
                    if (!(soundWeaponCounter < dragoFuocoFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    dragoFuocoFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
                else if (armaDaLanciare.name == 36)
                {
                    if (!(soundWeaponCounter < fuocoBombaFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    fuocoBombaFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
                else if (armaDaLanciare.armourKind == 3)
                {
                    // Armour kind 3 uses the fire pool, and kind 2 picks its pool by name;
                    // everything else uses the plain whoosh pool.
                    if (!(soundWeaponCounter < fireWeaponFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    fireWeaponFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
                else if (armaDaLanciare.armourKind == 2)
                {
                    if (armaDaLanciare.name == 2)
                    {
                        if (!(soundWeaponCounter < insettiWeaponFliesSoundInstance.Length)) soundWeaponCounter = 0;
                        insettiWeaponFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                    }
                    else if (armaDaLanciare.name == 1)
                    {
                        if (!(soundWeaponCounter < bloodWeaponFliesSoundInstance.Length)) soundWeaponCounter = 0;
                        bloodWeaponFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                    }
                    else if (armaDaLanciare.name == 3)
                    {
                        if (!(soundWeaponCounter < piagheSpadaFliesSoundInstance.Length)) soundWeaponCounter = 0;
                        piagheSpadaFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                    }
                    else
                    {
                        if (!(soundWeaponCounter < piagheWeaponFliesSoundInstance.Length)) soundWeaponCounter = 0;
                        piagheWeaponFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                    }
                }
                else
                {
                    if (!(soundWeaponCounter < weaponFliesSoundInstance.Length)) soundWeaponCounter = 0;
                    weaponFliesSoundInstance[soundWeaponCounter].Play(); soundWeaponCounter++;
                }
            }
        }

        /// <summary>
        /// Runs every frame while isMagicExecuting. It refreshes the charge settings and waits
        /// until the player is on the ground. On the first frame it freezes the player, plays the
        /// cast sound and effects and grants 2 s of invincibility. When the body animation reaches
        /// frame 4 it spawns the magic once, and once maxTimeBeingExecMagic has passed it releases
        /// the player.
        /// </summary>
        private void ExecuteMagic(GameTime gt, Vector2 cameraPosition,
            float zoom, Cinemation cine, AudioManager audio)
        {
            // Called every frame of the cast, so maxManaCharge and nomeMagia follow the current
            // shot type and armour.
            GetTimeToChargeMana();

            // Shot type 99 leaves the cast pending without any effect.
            if (weaponToLaunch == 99) return;

            // Frame index on which the magic leaves the player.
            int MP_FRAME = 4; // main picture frame where kandar shots at  

            // An airborne cast waits: isMagicExecuting stays set, and physics keeps running until
            // the player lands.
            if (!isOnGround && !magicAnimStarted)
            {
                return;
            }
            // Freezing stops ApplyPhysics for the rest of the cast.
            isFreezed = true;
            ShutWalkSound();

            if (!magicAnimStarted)
            {
                audio.PlaySound(magicalDropExecutionSoundInstance[magicSoundCounter]);
                magicSoundCounter++; if (!(magicSoundCounter < magicalDropExecutionSoundInstance.Length)) magicSoundCounter = 0;
                sprite.PlayAnimation(magicDropAnimation);
                posMagicOndaUrto.X = Position.X + 50;
                posMagicOndaUrto.Y = Position.Y + 40;
                // Both shock-wave effects go to cine at the same point, offset from the player's
                // origin.
                cine.Add(magicExecAnimation, posMagicOndaUrto, spriteMagicExec, 1, 2f, Color.White);
                cine.Add(magicExecAnimation2, posMagicOndaUrto, spriteMagicExec, 1, 2f, Color.White);
                // The blink effect is placed at the camera position.
                posMagicOndaUrto = cameraPos;
                cine.Add(blinkAnimation, posMagicOndaUrto, spriteMagicExec, 1, 5f, Color.White);
                magicAnimStarted = true;
                // Two seconds of invincibility with a 0.01 s blink; Draw does not blink the sprite
                // during a cast.
                invincibleTimer = 2f;
                SetInvincibilityOn(invincibleTimer, 0.01f);
                timeBeingExecMagic = 0f;
                mustDrawGodImage = true;
            }
            timeBeingExecMagic += (float)gt.ElapsedGameTime.TotalSeconds;
            // A cast that reaches its time limit ends here, even if frame 4 was never reached.
            if (timeBeingExecMagic >= maxTimeBeingExecMagic)
            {
                isMagicExecuting = false;
                magicHasShot = false;
                isFreezed = false;
                magicAnimStarted = false;
                timeBeingExecMagic = 0f;
            }
            else if (sprite.FrameIndex >= MP_FRAME && !magicHasShot)
            {
                // The magic id comes from GetMagic and is spawned once per cast, guarded by
                // magicHasShot.
                Arma.Clear();
                weaponManager.Add(true, Position,
                                   cameraPosition, zoom, facing,
                                   GetMagic(), armourWear, isDucking, hasGiroScopio,
                                   0, 0,
                                   out Arma);

                for (int i = 0; i < Arma.Count; i++) AddWeapon(Arma[i], i > 0 ? false : true, audio);

                magicHasShot = true;
            }
        }

        // Manages the animation of kandar according to the animation chosen
        public Animation ManageAnimationShooting()
        {
            // Picks the shot animation: ducking on the ground first, then downward aim, then
            // upward aim, then the plain shot. Shot type 3 overrides this with the sword
            // animation, which aim still replaces, so a ducking sword shot uses the sword
            // animation.
            if (isDucking && !isJumping && isOnGround)
            {
                chosenShotAnimation = duckShotAnimation;
            }
            else
                if (verticalShotDirection > 0)
                {
                    chosenShotAnimation = jumpShotDownAnimation;
                }
                else
                    if (verticalShotDirection < 0)
                    {
                        chosenShotAnimation = upShotAnimation;
                    }
                    else
                    {
                        chosenShotAnimation = shotAnimation;
                    }
            // Only shot type 3 takes this override.
            if (weaponToLaunch == 3)
            {
                chosenShotAnimation = shotSwordAnimation;
                if (verticalShotDirection < 0)
                {
                    chosenShotAnimation = upShotAnimation;
                }
                else if (verticalShotDirection > 0)
                {
                    chosenShotAnimation = jumpShotDownAnimation;
                }
            }
            return chosenShotAnimation;
        }

        /// <summary>
        /// Returns false once the shot animation is on its last frame and sprite.time is within
        /// 0.02 s of the frame time or below 0.01 s. For example, with a 0.07 s frame time it stops
        /// when sprite.time exceeds 0.05 or is under 0.01.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1 && (chosenAnimation.FrameTime - sprite.time < 0.02 || chosenAnimation.FrameTime - sprite.time > chosenAnimation.FrameTime - 0.01))
            {
                return false;
            }
            else
                return true;
        }

        /* INTERNAL FUNCTIONS FOR CONTROLLING THE MOVEMENT      
         * AND SET SCREEN BOUNDARIES*/
        private float DoJump(float velocityY, GameTime gameTime)
        {
            // Computes vertical velocity for the rising phase. jumpTime advances by a fixed amount
            // per call (less with the green ring), and while it is below MaxTime the speed follows
            // the JumpLaunchVelocity curve. Past MaxTime the jump ends and the gravity-applied
            // velocity passed in is returned. When not jumping, jumpTime is reset.
            if (isJumping)
            {
                // With air control, the rising phase lasts 0.65 / 1.4, about 0.464 s of jumpTime.
                MaxTime = (jumpAirControl) ? MaxJumpTime / 1.4f : MaxJumpTime;
                directionY = -1;
                // Begin Or Continue A Jump
                if ((!wasJumping && IsOnGround) || jumpTime > 0.0f)
                {
                    // The first call happens with jumpTime already at 0.1 from GetInput, so it
                    // keeps climbing from there.
                    jumpTime += 0.019266667f - bonusJump;
                    if (!isShooting) sprite.PlayAnimation(jumpAnimation);
                }
                // The horizontal adjustments and the curve apply only inside the rising window.
                if (0.0f < jumpTime && jumpTime <= MaxTime)
                {
                    if (jumpDirection != 0 && !jumpAirControl)
                    {
                        velocity.X += jumpDirection * JumpAcceleration;
                        velocity.X *= AirDragFactor;
                        velocity.X = MathHelper.Clamp(velocity.X, -1750.0f, MaxMoveSpeed);
                    }

                    // On steep slopes, a fattorePendenza of 1.2 slows horizontal speed on each
                    // rising frame.
                    velocity.X /= fattorePendenza;

                    // Jumping in the slope direction on gentle ground (fattorePendenza 1) trades
                    // horizontal speed for a stronger -6500 launch.
                    if (direction == direzionePendenza && fattorePendenza == 1)
                    {
                        velocity.X /= 1.2f;
                        JumpLaunchVelocity = -6500;
                    }


                    // Example with -4500: jumpTime 0.119 of 0.464 gives 1 - 0.257^0.14 ≈ 0.173, so
                    // about -780. ApplyPhysics turns that into a 15 px rise, and near the top the
                    // speed approaches 0.
                    if (jumpAirControl)
                    {
                        velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxTime, JumpControlPower));
                    }
                    else
                    {
                        // Without air control, the curve covers the first half of the jump. The
                        // speed is then 0 until MaxTime / 1.6, and after that a fixed downward
                        // value of about 199.
                        if (jumpTime < MaxTime / 2) velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxTime, JumpControlPower));
                        else if (jumpTime >= MaxTime / 2 && jumpTime < MaxTime / 1.6) velocityY = 0;
                        else velocityY = GravityAcceleration * (1.0f - (float)Math.Pow(MaxTime, JumpControlPower));
                    }
                }
                else
                {
                    // Reached Apex Os jump
                    jumpTime = 0.0f;
                    // Past the window the jump is over, and gravity alone acts from the next
                    // frame.
                    wasJumping = false;
                    isJumping = false;
                }
            }
            else
            {
                // Continues not jumping or cancels a jump in progress
                jumpTime = 0.0f;
            }
            return velocityY;
        }

        /// <summary>
        /// One frame of knockback. It pushes the player 3 * backOffSpeed px away from facing unless
        /// that side is blocked, and counts BackOffTime down. When time runs out it clears
        /// shooting, jumping and velocity. At 60 frames per second the default 0.24 s gives about
        /// 15 frames, roughly 45 px.
        /// </summary>
        private void BackOff(float elapsed)
        {
            // Shut walk Sound
            ShutWalkSound();

            // Facing right pushes left, so only isLBlocked matters; facing left, only isRBlocked
            // does.
            if ((facing != 1 || !isLBlocked) && (facing != -1 || !isRBlocked)) position.X -= 3 * facing * backOffSpeed;

            BackOffTime -= elapsed;

            sprite.PlayAnimation(backOffAnimation);
            // Armour 3 shows its jump animation during knockback.
            if (armourWear == 3) sprite.PlayAnimation(jumpAnimation);

            // When the knockback ends, its speed, time and vertical distance return to their
            // defaults for the next hit.
            if (BackOffTime <= 0f)
            {
                isBackoffing = false;
                BackOffTime = 0.24f;
                backOffSpeed = 1f;
                backOffDistY = -14;
                isShooting = false;
                isJumping = false;
                wasJumping = false;
                velocity.X = 0;
                velocity.Y = 0;
            }
        }

        // Reproduce the player death animation and makes it
        // lower to bottom till he fades off the screen
        public bool PlayDead(GameTime gt, float cameraPosY)
        {
            // Moves the player upward on screen (Y decreases) at 480 px per second, about 8 px per
            // frame at 60 frames per second. Returns true once the player is 300 px above the
            // camera's Y.
            position.Y -= 480 * (float)gt.ElapsedGameTime.TotalSeconds;

            if (position.Y <= cameraPosY - 300) return true;
            return false;
        }

        // FLY KANDAR LIMIT
        public void HandleFlyScreenLimits(float zoom, float minCameraPositionX, float maxCameraPositionX)
        {
            // Screen limits used in flight. The player is blocked on the right when the right foot
            // plus 30 px, scaled by zoom, reaches the right edge of the camera range (100 px short
            // on viewports narrower than 1280), and on the left at minCameraPositionX. Example:
            // zoom 1, maximum 2000 and width 1280 block at RightFoot.X 3250.
            isLBlocked = false;
            isRBlocked = false;

            if ((RightFoot.X + 30f) * zoom >=
                maxCameraPositionX * zoom + view.Width - (view.Width < 1280 ? 100 : 0)) isRBlocked = true;

            if (Position.X <= minCameraPositionX) isLBlocked = true;
        }

        /* COLLISIONS METHODS*/
        public void HandleCollisions(ref GroundTile[] grounds, float minCameraPositionX, float maxCameraPositionX,
                                    float zoom, int levelNumber, AudioManager audio, GameTime gameTime)
        {
            // Resolves the player against ground tiles. It resets the contact flags, picks the
            // tiles under the feet, and handles walls, screen edges and, in flight, the ceiling.
            // Finally it seats the feet on the first tile whose line they touch. Tiles are line
            // segments from pointA to pointB, and slopes are height over width.
            if (isJumpingAfterVine || isClimbingVine) return;

            // Foot snapshots taken before any correction; later code mixes these with fresh
            // LeftFoot/RightFoot reads after position changes.
            Vector2 lFoot = LeftFoot;
            Vector2 rFoot = RightFoot;
            
            if (!isAlive)
                return;

            // Player starts off not being on the ground
            isOnGround = false;
            // The contact flags are rebuilt from scratch on every pass.
            isLBlocked = false;
            isRBlocked = false;
            isDownBlocked = false;
            isOmbraResetPosition = false;
            isSlowed = false;

            // The hammer pin overrides every tile test.
            if (isOnGroundHammer)
            {
                velocity.Y = 0;
                isOnGround = true;
                return;
            }

            #region Player Ground Collisions Levels
            // Entries are nulled before Clear, and the list keeps its capacity of 100.
            for (int i = 0; i < grToCheck.Count; i++)
                grToCheck[i] = null;
            grToCheck.Clear();

            // Candidates are live tiles that overlap the foot span horizontally; cannotWalk tiles
            // count only while flying.
            foreach (GroundTile ground in grounds)
            {
                // Manage collisions underneath player Kandar   
                if (!ground.isOff &&
                    (!isFlying ? !ground.cannotWalk : true) &&
                    ((ground.pointA.X >= lFoot.X && ground.pointA.X <= rFoot.X) ||
                     (ground.pointA.X <= lFoot.X && ground.pointB.X >= rFoot.X) ||
                     (ground.pointB.X <= rFoot.X && ground.pointB.X >= lFoot.X)))
                {
                    grToCheck.Add(ground);
                }
            }

            #region Left Right and Bottom collisions

            for (int i = 0; i < grToCheck.Count; i++)
            {
                GroundTile groundToModify = grToCheck[i];

                float slopeToModify = (groundToModify.pointB.Y - groundToModify.pointA.Y) /
                                      (groundToModify.pointB.X - groundToModify.pointA.X);

                // Flying into a short, steep tile blocks movement toward it, unless the tile
                // blocks the other side. The pass then ends at once, skipping the screen limits
                // and seating.
                if (isFlying && !isShooting && movement != 0)
                    if (!groundToModify.isRotating &&
                        groundToModify.pointB.X - groundToModify.pointA.X < 250 &&
                        Math.Abs(groundToModify.pointB.Y - groundToModify.pointA.Y) >
                        (groundToModify.pointB.X - groundToModify.pointA.X) * AccelerometerScale)
                    {
                        if (groundToModify.hitTouchBox.Intersects(HitBox))
                        {
                            if (direction == -1)
                            {
                                isLBlocked = true;

                                if (groundToModify.blocksRight)
                                    isLBlocked = false;
                            }
                            else
                            {
                                isRBlocked = true;

                                if (groundToModify.blocksLeft)
                                    isRBlocked = false;
                            }

                            return;
                        }
                    }

                // hitting the surface of the ground with player, backoff case
                //      GROUND |_|P______
                if ((isSlidingOnIce || direction == 1 ||
                    (direction == -1 && isBackoffing || isBackByMovingPlatform)) &&
                    !groundToModify.isRotating &&
                    rFoot.X >= groundToModify.pointA.X &&
                    rFoot.X < groundToModify.pointA.X + 20 &&
                    groundToModify.pointB.X - groundToModify.pointA.X < 250 &&
                    groundToModify.pointA.Y < rFoot.Y - 5 &&
                    groundToModify.pointB.Y > RightHead.Y &&
                    Math.Abs(groundToModify.pointB.Y - groundToModify.pointA.Y) >
                        (groundToModify.pointB.X - groundToModify.pointA.X) * AccelerometerScale)
                {
                    // Wall to the right: the right foot is within 20 px past the tile's left end,
                    // the tile is narrower than 250 px and steeper than 1.5, and it spans the body
                    // height. The player is blocked and pushed back by the overlap when that is
                    // under 40 px. For example, rFoot.X 512 against pointA.X 500 moves the player
                    // 12 px left.
                    if (!groundToModify.notBlockJump)
                    {
                        if (!groundToModify.blocksLeft)
                        {
                            isRBlocked = true;

                            if (rFoot.X - groundToModify.pointA.X > 0 && rFoot.X - groundToModify.pointA.X < 40)
                                position.X -= rFoot.X - groundToModify.pointA.X;
                        }
                    }
                    else
                    {
                        // notBlockJump tiles let a jumping or falling player pass through.
                        if (isJumping || (sprite.Animation == fallAnimation))
                            continue;

                        if (!groundToModify.blocksLeft)
                        {
                            isRBlocked = true;

                            if (rFoot.X - groundToModify.pointA.X > 0 && RightFoot.X - groundToModify.pointA.X < 40)
                                position.X -= rFoot.X - groundToModify.pointA.X;
                        }
                    }
                }

                // hitting the surface of the ground with player, backoff case
                // P|_| GROUND
                if ((isSlidingOnIce || direction == -1 ||
                    (direction == 1 && (isBackoffing || isPushedByWind) || isBackByMovingPlatform)) &&
                    !groundToModify.isRotating &&
                    lFoot.X <= groundToModify.pointB.X &&
                    lFoot.X > groundToModify.pointB.X - 20 &&
                    groundToModify.pointB.X - groundToModify.pointA.X < 250 &&
                    groundToModify.pointA.Y < lFoot.Y - 5 &&
                    groundToModify.pointB.Y > LeftHead.Y &&
                    groundToModify.pointB.Y - groundToModify.pointA.Y >
                        (groundToModify.pointB.X - groundToModify.pointA.X) * AccelerometerScale)
                {
                    // Wall to the left, mirrored, except that the height test is signed: only
                    // tiles whose pointB is lower on screen than pointA count.
                    if (!groundToModify.notBlockJump)
                    {
                        if (!groundToModify.blocksRight)
                        {
                            isLBlocked = true;

                            if (groundToModify.pointB.X - lFoot.X >= 0 && groundToModify.pointB.X - LeftFoot.X < 40)
                                position.X += groundToModify.pointB.X - LeftFoot.X;
                        }
                    }
                    else
                    {
                        if (isJumping || (sprite.Animation == fallAnimation))
                            continue;

                        if (!groundToModify.blocksRight)
                        {
                            isLBlocked = true;

                            if (groundToModify.pointB.X - lFoot.X >= 0 && groundToModify.pointB.X - LeftFoot.X < 40)
                                position.X += groundToModify.pointB.X - LeftFoot.X;
                        }
                    }
                }
            }

            // No longer moveable by a moving platform
            isBackByMovingPlatform = false;

            // The screen edges apply on every pass, as in HandleFlyScreenLimits.
            if ((rFoot.X + 30) * zoom >=
                maxCameraPositionX * zoom + view.Width - (view.Width < 1280 ? 100 : 0))
            {
                isRBlocked = true;                    
            }

            if (Position.X <= minCameraPositionX)
            {
                isLBlocked = true;
            }

            #region Hitting ground above player

            // Manage collisions above the player's head                

            isUpBlocked = false;
            // In flight, a ceiling tile that touches the body box ends the pass.
            if (isFlying)
            {
                foreach (GroundTile groundToModify in grToCheck)
                {
                    if (groundToModify.blocksUp)
                        if (groundToModify.hitTouchBox.Intersects(HitBox))
                        {
                            isUpBlocked = true;
                            return;
                        }
                }
            }

            #endregion

            // Kandar is already flying from another terrain   
            if (wasJumping && velocity.Y <= 0) return;

            #endregion

            #region Collisions on the Terrain, when player is jumping or standing on ground and kandar must fly
            // The line above returns while a jump is still rising. Because grounding is skipped on
            // the frame a jump starts, this is also what lets the jump leave the ground. Seating
            // itself runs only when not jumping.
            if (!isJumping)
            {

                foreach (GroundTile groundToModify in grToCheck)
                {
                    // For a tile whose ends share the same X, float division gives an infinite or
                    // NaN slope, and every comparison below is then false, so such a tile never
                    // seats the player.
                    float slopeToModify = (groundToModify.pointB.Y - groundToModify.pointA.Y) /
                                          (groundToModify.pointB.X - groundToModify.pointA.X);

                    // Landing band: the left foot may sit up to 25 px above the tile's line at its
                    // X, or up to margin px below it. For example, a flat tile at Y 400 catches a
                    // foot anywhere from 375 to 425.
                    margin = 25;

                    if (groundToModify.isRotating) margin = 50;

                    //controlla se kandar è dentro range di terreno inclinazione e corde
                    if ((lFoot.Y >= (float)Math.Round(groundToModify.pointA.Y +
                        slopeToModify * (lFoot.X - (float)groundToModify.pointA.X)) &&
                        lFoot.Y <= (float)Math.Round(groundToModify.pointA.Y +
                        slopeToModify * (lFoot.X - (float)groundToModify.pointA.X)) + margin)
                        ||
                        (lFoot.Y <= (float)Math.Round(groundToModify.pointA.Y +
                        slopeToModify * (lFoot.X - (float)groundToModify.pointA.X)) &&
                        lFoot.Y >= (float)Math.Round(groundToModify.pointA.Y +
                        slopeToModify * (lFoot.X - (float)groundToModify.pointA.X)) - 25))
                    {
                        // Se kandar sta sopra il terreno sia all'inizio che alla fine
                        // succube del terreno, prima colonna if, e metà del corpo sopra il terreno alla fine righe
                        if ((lFoot.X < groundToModify.pointA.X && Math.Abs(slopeToModify) <= .5f && rFoot.X > (float)groundToModify.pointA.X && rFoot.X <= groundToModify.pointB.X) ||
                            (lFoot.X >= (float)groundToModify.pointA.X && LeftFoot.X <= groundToModify.pointB.X && rFoot.X >= (float)groundToModify.pointB.X) ||
                            (lFoot.X >= (float)groundToModify.pointA.X && rFoot.X <= groundToModify.pointB.X))
                        {
                            if (isFlying)
                            {
                                isDownBlocked = true;
                                return;
                            }
                            velocity.Y = 0;

                            if (groundToModify.isKillingPlayer)
                            {
                                LoseLife(audio);
                                return;
                            }

                            if (groundToModify.isOffOnTouch && HitFootBox.Intersects(groundToModify.hitTouchBox))
                            {
                                groundToModify.isOff = true;
                                if (levelNumber == 2) audio.PlaySound(assiRotteSoundInstance);
                            }

                            isSlidingOnPlatform = false;

                            if (groundToModify.isMovingPlayer && !isMagicExecuting)
                            { position.X += groundToModify.movingPlayerSpeed.X; isSlidingOnPlatform = true; }

                            if (groundToModify.isMoving)
                            {
                                if (isRunning && !(isRunning && isDucking) && !isMagicExecuting)
                                {
                                    if (direction + groundToModify.direction.X == 0)
                                    {
                                        velocity.X = 0;
                                    }
                                    else
                                    {
                                        if (groundToModify.speed.X >= 10)
                                        {
                                            velocity.X += direction * 400;
                                        }
                                        else
                                        {
                                            velocity.X += direction * 50;
                                        }
                                    }
                                }
                                else
                                {
                                    position.X += groundToModify.direction.X * groundToModify.speed.X;
                                }
                            }

                            position.Y = groundToModify.pointA.Y +
                                          slopeToModify *
                                          (LeftFoot.X - (float)groundToModify.pointA.X) -
                                         (float)Height;

                            if (groundToModify.isRotatingFixed && !isRunning)
                            { position.X += groundToModify.prevDist; }

                            posBlackShadow = position;

                            if (groundToModify.isRotatingFixed || groundToModify.isMoving)
                                isBackByMovingPlatform = true;

                            GetSpeedAndJump();
                            if (groundToModify.isSlowing)
                            {
                                MoveAcceleration /= 2.25f;
                                MaxJumpTime = 0.55f;
                                isSlowed = true;
                            }

                            // Set an image of player that follow the terrain line
                            // on which Kandar is moving

                            hasShadow = true;
                            if ((groundToModify.isFirstSegment && LeftFoot.X < (float)groundToModify.pointA.X &&
                               Math.Abs(slopeToModify) <= .5f && RightFoot.X > (float)groundToModify.pointA.X && RightFoot.X <= groundToModify.pointB.X) ||
                               (groundToModify.isLastSegment && (LeftFoot.X >= (float)groundToModify.pointA.X && LeftFoot.X + 10 <= groundToModify.pointB.X && RightFoot.X >= (float)groundToModify.pointB.X)))
                                hasShadow = false;

                            if (!groundToModify.drawShadow)
                                hasShadow = false;

                            if (Math.Abs(slopeToModify) < 0f ||
                                 Math.Abs(slopeToModify) > 0.25f)
                            {
                                if (groundToModify.pointB.Y < groundToModify.pointA.Y)
                                    direzionePendenza = 1;
                                else
                                    direzionePendenza = -1;
                            }
                            else
                                direzionePendenza = 0;

                            if ((Math.Abs(slopeToModify) < 0f ||
                                 Math.Abs(slopeToModify) > 0.20f) &&
                                ((direction == 1 &&
                                  groundToModify.pointB.Y < groundToModify.pointA.Y) ||
                                (direction == -1 &&
                                 groundToModify.pointA.Y < groundToModify.pointB.Y)))
                            {
                                if (Math.Abs(slopeToModify) >= 0.25f)
                                {
                                    if (Math.Abs(slopeToModify) >= 0.6f)
                                        JumpLaunchVelocity = -6500;
                                    else if (Math.Abs(slopeToModify) >= 0.45f && Math.Abs(slopeToModify) < .59f)
                                        JumpLaunchVelocity = -6500;
                                    else if (Math.Abs(slopeToModify) >= 0.3f && Math.Abs(slopeToModify) < .45f)
                                        JumpLaunchVelocity = -5000;
                                    else if (Math.Abs(slopeToModify) >= 0.25f && Math.Abs(slopeToModify) < .29f)
                                        JumpLaunchVelocity = -5000;

                                    if (isInSpeedMagic) JumpLaunchVelocity -= 2000;
                                }

                                if (Math.Abs(slopeToModify) >= 0.46f)
                                    fattorePendenza = 1.2f;

                            }
                            else
                            {
                                JumpLaunchVelocity = -4500;
                                if (isInSpeedMagic) JumpLaunchVelocity -= 2000;
                                fattorePendenza = 1;
                            }

                            if (groundToModify.pointA.Y == groundToModify.pointB.Y)
                                position.Y = groundToModify.pointA.Y - Height;

                            isOnGround = true;
                            directionY = 0;
                            break;
                        }
                    }
                }
            }
            #endregion

            #endregion
        }

        private void GetSpeedAndJump()
        {
            // Kandar accelerated speed movement with runes armours
            if (armourWear == 2)
            {
                MaxJumpTime = 0.65f;
                MoveAcceleration = 14655f;
            }
            else
            {
                MaxJumpTime = 0.65f;
                MoveAcceleration = 16000f;
            }
        }
        #endregion

        public void DrawFamiglio(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites)
        {
            if (this.FamiglioMorte.isActive)
            {
                this.FamiglioMorte.Draw(gameTime, spriteBatch, isGameAnimatingSprites);
                this.FamiglioMorte.DrawWeapons(gameTime, spriteBatch, isGameAnimatingSprites);
            }
            if (this.FamiglioBlackDemon.isActive)
                this.FamiglioBlackDemon.Draw(gameTime, spriteBatch, isGameAnimatingSprites);
            if (this.FamiglioGazza.isActive)
            {
                if (timeToGazza > maxTimeToGazza - 2)
                {
                    timeToDrawGazza += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeToDrawGazza > maxTimeToDrawGazza)
                    {
                        timeToDrawGazza = 0f;
                        this.FamiglioGazza.Draw(gameTime, spriteBatch, isGameAnimatingSprites);
                    }
                }
                else this.FamiglioGazza.Draw(gameTime, spriteBatch, isGameAnimatingSprites);
            }
            if (this.FamiglioDraghetto.isActive)
            {
                if (timeToDraghetto > maxTimeToDraghetto - 2)
                {
                    timeToDrawDraghetto += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeToDrawDraghetto > maxTimeToDrawDraghetto)
                    {
                        timeToDrawDraghetto = 0f;
                        this.FamiglioDraghetto.Draw(gameTime, spriteBatch, isGameAnimatingSprites);
                    }
                }
                else this.FamiglioDraghetto.Draw(gameTime, spriteBatch, isGameAnimatingSprites);
                 this.FamiglioDraghetto.DrawWeapons(gameTime, spriteBatch, isGameAnimatingSprites);
            }
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites, bool isInCharDialog)
        {
            Color drawColor = Color.White;

            if (velocity.Y <= 0)
            {
                spriteFoglia.FrameIndex = 0;
                canStopPlan = false;
            }

            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            // Draws kandar player. If the Kandar Sprite is Invincible,
            // it's drawn every blinkTimer values to make the sprite
            // blink. Otherwise, it's shadow is draw until the player it's alive.
            if (isInvincible && !isMagicExecuting && !isInCharDialog)
            {
                // If player is blinking
                if (blinkTimer <= 0f)
                {
                    if (IsOnGround && hasShadow && isAlive)
                    {
                        drawColor.R = 0;
                        drawColor.B = 0;
                        drawColor.G = 0;
                        drawColor.A = 180;

                        if (facing == -1) flip = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                        else flip = SpriteEffects.FlipVertically;
                        sprite.DrawShadow(gameTime, spriteBatch, Position, 0.25f, flip, drawColor);
                    }
                    if (facing < 0) flip = SpriteEffects.FlipHorizontally;
                    else if (facing > 0) flip = SpriteEffects.None;

                    drawColor = Color.White;

                    sprite.Draw(gameTime, spriteBatch, Position, 0f, flip, drawColor, isGameAnimatingSprites);
                    blinkTimer = MaxBlinkTime;
                    if (isWearingArmour && spriteLampo.FrameIndex < spriteLampo.Animation.FrameCount - 1)
                        spriteLampo.Draw(gameTime, spriteBatch, Position, 0f,
                                flip, drawColor, isGameAnimatingSprites);
                }
            }
            else
            {
                if (IsOnGround && hasShadow && isAlive)
                {
                    drawColor.R = 0;
                    drawColor.B = 0;
                    drawColor.G = 0;
                    drawColor.A = 180;

                    if (facing == -1) flip = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    else flip = SpriteEffects.FlipVertically;
                }

                if (facing < 0) flip = SpriteEffects.FlipHorizontally;
                else if (facing > 0) flip = SpriteEffects.None;

                drawColor = Color.White;

                if (manaCharged > 2f || manaArmourCharged > 0.3f)
                {
                    drawColor.R = 0;
                    drawColor.B = 250;
                    drawColor.G = (byte)(55 + (int)manaCharged * 50);
                }

                if (manaCharged >= maxManaCharge || manaArmourCharged > maxManaArmourCharge)
                {
                    drawColor.R = 100;
                    drawColor.B = 200;
                    drawColor.G = 100;
                }

                drawColor = Color.White;

                sprite.Draw(gameTime, spriteBatch, Position, 0f, flip, drawColor, isGameAnimatingSprites);
            }
        }
        
        public void DrawSymbols(SpriteBatch spriteBatch, GameTime gameTime, bool isGameAnimatingSprites)
        {
            if (switchRuna == -1) return;
            if (hasMagicMarble && manaArmourCharged == maxManaArmourCharge)
            {
                runaAnimation.mustAnimate = true;
                auraArmSprite.PlayAnimation(runaAnimation);
                auraArmSprite.Draw(gameTime, spriteBatch, new Vector2(Position.X + 50, Position.Y),
                                    0f, 0.6f, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            }
        }
        
        public void DrawBlackBackAura(SpriteBatch spriteBatch, GameTime gameTime, bool isGameAnimatingSprites)
        {
        }
        public void DrawBlackFrontAura(SpriteBatch spriteBatch, GameTime gameTime, bool isGameAnimatingSprites)
        {
        }
        public void DrawAura(SpriteBatch spriteBatch, GameTime gameTime, bool isGameAnimatingSprites)
        {
            Color color = Color.Cyan; // Waiting and not started charging      
            if (hasMagicMarble) color = Color.Yellow;

            #region Sprite Red Aura with particles
            if (manaCharged >= maxManaCharge - 0.2f)
            {
                color = Color.Orange; // Start charging from 6 to 11 of charge     
                if (manaCharged >= maxManaCharge) auraChargeAnimation = auraChargeAnimation2; // Last charging from 11 to 12 of charge     
                else
                    auraChargeAnimation = auraChargeAnimation1;
            }
            else auraChargeAnimation = auraChargeAnimation1; // First charging from 0 to 6 of charge 

            if (manaCharged >= maxManaCharge && !hasMagicMarble)
            {
                if (auraSprite.FrameIndex == 0 || auraSprite.FrameIndex == 2 ||
                auraSprite.FrameIndex == 4 || auraSprite.FrameIndex == 6) color = Color.Yellow;

                // Draw second blurry aura Sprite
                auraSprite.Draw(gameTime, spriteBatch,
                    new Vector2(Position.X - 60, Position.Y - 60), 0f,
                    1f, flip, color, isGameAnimatingSprites);
                // Draw first aura Sprite and overdraw it
                auraSprite.Draw(gameTime, spriteBatch,
                    new Vector2(Position.X - 60, Position.Y - 60), 0f,
                    1f, flip, color, isGameAnimatingSprites);

            }
            else
            {
                if (manaCharged >= maxManaCharge / 1.5f)
                {
                    // Draw second blurry aura Sprite with Scales
                    auraSprite.Draw(gameTime, spriteBatch,
                        new Vector2(Position.X + 60, Position.Y + 60), manaCharged,
                        manaCharged / (16 - bonusManaCharge), flip, color, isGameAnimatingSprites);

                    // Draw first aura Sprite and overdraw it
                    auraSprite.Draw(gameTime, spriteBatch,
                        new Vector2(Position.X + 60, Position.Y + 60), manaCharged,
                        manaCharged / (16 - bonusManaCharge), flip, color, isGameAnimatingSprites);

                }
                else if (manaCharged >= 0.75f)
                {
                    auraSprite.Draw(gameTime, spriteBatch,
                        new Vector2(Position.X + 60, Position.Y + 60), manaCharged,
                        manaCharged / (20 - bonusManaCharge), flip, color, isGameAnimatingSprites);

                    // Draw first aura Sprite and overdraw it
                    auraSprite.Draw(gameTime, spriteBatch,
                        new Vector2(Position.X + 60, Position.Y + 60), manaCharged,
                        manaCharged / (20 - bonusManaCharge), flip, color, isGameAnimatingSprites);
                }
                if (manaArmourCharged > 0.3f)
                {
                    auraSprite.Draw(gameTime, spriteBatch,
                                          new Vector2(Position.X + 60, Position.Y + 60),
                                            manaArmourCharged,
                                            manaArmourCharged / 8, flip, color, isGameAnimatingSprites);

                    // Draw first aura Sprite and overdraw it
                    auraSprite.Draw(gameTime, spriteBatch,
                        new Vector2(Position.X + 60, Position.Y + 60), manaCharged,
                        manaCharged / 20, flip, color, isGameAnimatingSprites);
                }
            }
            #endregion

        }

        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool front, bool isGameAnimatingSprites)
        {
            foreach (Weapon arma in weapons)
            {
                if (arma.idleBeforeStart == 0 && !arma.mustDrawAdditive && !arma.isDrawOverAlpha)
                {
                    if (!front && arma.isBackDrawToKandar) arma.Draw(sb, gameTime, isGameAnimatingSprites);
                    if (front && !arma.isBackDrawToKandar) arma.Draw(sb, gameTime, isGameAnimatingSprites);
                }
            }
        }
        public void DrawFrontWeapons(GameTime gameTime, SpriteBatch sb, bool front, bool isGameAnimatingSprites)
        {
            foreach (Weapon arma in weapons)
            {
                if (arma.idleBeforeStart == 0 && !arma.mustDrawAdditive && arma.isBackDrawToKandar && !arma.isDrawOverAlpha)
                {
                    if (!front && arma.isBackDrawToKandar) arma.Draw(sb, gameTime, isGameAnimatingSprites);
                    if (front && !arma.isBackDrawToKandar) arma.Draw(sb, gameTime, isGameAnimatingSprites);
                }
            }
        }
        public void DrawAdditiveWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            if (this.FamiglioDraghetto.isActive)
            {
                this.FamiglioDraghetto.DrawAdditiveWeapons(gameTime, sb, isGameAnimatingSprites);
            }
            foreach (Weapon arma in weapons)
            {
                if (arma.idleBeforeStart == 0 && arma.mustDrawAdditive && arma.isBackDrawToKandar && !arma.isDrawOverAlpha)
                    arma.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }
        public void DrawAdditiveFrontWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon arma in weapons)
            {
                if (arma.idleBeforeStart == 0 && arma.mustDrawAdditive && !arma.isBackDrawToKandar && !arma.isDrawOverAlpha)
                    arma.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }
        public void DrawOverAlphaWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon arma in weapons)
            {
                if (arma.idleBeforeStart == 0 && !arma.mustDrawAdditive && !arma.isBackDrawToKandar && arma.isDrawOverAlpha)
                    arma.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        #region Weapons Manager
        List<Weapon> tempSpecial = new List<Weapon>(20);
        public int countAdditiveWeaps = 0;
        public int countAdditiveFrontWeaps = 0;
        public int countOverAlphaWeaps = 0;

        // Update weapons on screen
        public void UpdateWeapons(GameTime gameTime, ref GroundTile[] grounds, ref GroundTile[] groundsWalls,
            float maxCameraPositionY, Cinemation cine, float zoom, Vector2 cameraPosition, AudioManager audio, int levelNumber)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            tempSpecial.Clear();
            countAdditiveWeaps = 0;
            countAdditiveFrontWeaps = 0;
            countOverAlphaWeaps = 0;
            Weapon w;

            if (this.FamiglioDraghetto.isActive)
            {
                foreach (Weapon w2 in this.FamiglioDraghetto.weapons)
                {
                    w = w2;
                    if (w.mustDrawAdditive) countAdditiveWeaps++;
                }
            }

            foreach (Weapon w1 in weapons)
            {
                w = w1;

                if (w.isDrawOverAlpha) countOverAlphaWeaps++;
                else if (w.mustDrawAdditive && !w.isBackDrawToKandar) countAdditiveFrontWeaps++;
                else if (w.mustDrawAdditive) countAdditiveWeaps++;

                // Magic Weapon
                if (w.isMagicWeapon) manaCharged = 0;

                // Weapon Idling management
                if (w.idleBeforeStart > 0) w.idleBeforeStart--;
                else
                {
                    if (w.sprite.Animation != w.bulletAnimation2)
                        w.sprite.PlayAnimation(w.bulletAnimation);
                    if (w.bulletAnimation2 != null)
                    {
                        if (w.sprite.Animation == w.bulletAnimation && w.sprite.FrameIndex >= w.bulletAnimation.FrameCount - 1)
                            w.sprite.PlayAnimation(w.bulletAnimation2);
                    }

                    w.Move(elapsed, cine);
                    if (!w.isWallPassable) w.checkCollision(ref groundsWalls, cine, audio);

                    // Binding offset weapon position with Kandar Sprite Position
                    if (w.isAttachedToKandar)
                    {
                        if (facing == 1)
                        {
                            // Standing
                            w.position.X = Position.X + w.offsetStartPosStandLeftX;
                            w.position.Y = Position.Y + w.offsetStartPosStandLeftY;

                            if (w.directionY == 0) w.directionX = 1;

                            // Ducking
                            if ((isDucking || (isDucking && isRunning)) && w.directionY == 0)
                            {
                                w.position.X = Position.X + w.offsetStartPosDuckLeftX;
                                w.position.Y = Position.Y + w.offsetStartPosDuckLeftY;
                            }
                        }
                        else
                        {
                            // Standing
                            w.position.X = Position.X + w.offsetStartPosStandRightX;
                            w.position.Y = Position.Y + w.offsetStartPosStandRightY;

                            if (w.directionX == 0) w.directionX = 1;
                            else
                                if (w.directionY == 0) w.directionX = -1;

                            // Ducking
                            if ((isDucking || (isDucking && isRunning)) && w.directionY == 0)
                            {
                                w.position.X = position.X + w.offsetStartPosDuckRightX;
                                w.position.Y = position.Y + w.offsetStartPosDuckRightY;
                            }
                        }
                    }
                }

                if (w.isActive && w.mustGoOverGround > 0) w.FollowGround(ref grounds, gameTime, maxCameraPositionY, cine, zoom);
                if (w.isActive && w.isBouncing) w.Bounce(ref grounds, gameTime, maxCameraPositionY, zoom);

                if (w.armourKind == 3 && w.name == 3)
                {
                    if (w.explodesOnEnemies && !w.isActive && (w.explodedOnEnemy || w.isOnGround))
                    {
                        w.isActive = false;
                        w.explodesOnEnemies = false;
                        w.explodedOnEnemy = false;
                        w.isOnGround = false;
                        tempSpecial.Add(w);
                    }
                }
            }

            foreach (Weapon w3 in tempSpecial)
            {
                w = w3;

                Arma.Clear();
                weaponManager.Add(true, w.position, cameraPosition, 1, w.directionX,
                                    (int)Armi.FUOCO_SPADA_ESPLOSO, armourWear, isDucking, hasGiroScopio, verticalShotDirection, 0,
                                    out Arma);

                for (int i = 0; i < Arma.Count; i++) AddWeapon(Arma[i], i > 0 ? false : true, audio);
            }

            weaponManager.Update(offWeapons, weapons);

            if (this.FamiglioMorte.isActive) this.FamiglioMorte.UpdateWeapons(gameTime, maxCameraPositionY, cine);

            this.FamiglioDraghetto.UpdateWeapons(gameTime, maxCameraPositionY, cine);
        }
        public void DisableWeapons()
        {
            foreach (Weapon w in weapons)
                w.isActive = false;
        }
        #endregion

        #region Other

        private Vector2 RotateAboutOrigin(Vector2 point, Vector2 origin, float rotation)
        {
            return Vector2.Transform(point - origin, Matrix.CreateRotationZ(rotation)) + origin;
        }

        private List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm)
        {
            List<Vector2> ListTemp = new List<Vector2>();
            TextReader read = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));

            string line;

            while ((line = read.ReadLine()) != null)
            {
                string[] fields = line.Split(new char[] { ',' });
                float x = float.Parse(fields[0]);
                float y = float.Parse(fields[1]);

                ListTemp.Add(new Vector2(x, y));
            }

            read.Close(); read.Dispose();

            return ListTemp;
        }

        public bool RunToEndLevel(float targetX, GameTime gt)
        {
            if (Math.Abs(targetX - RightFoot.X) < 50) return true;
            else
            {
                if (!isOnGround)
                {
                    ApplyPhysics(gt);
                    sprite.PlayAnimation(fallAnimation);
                    return false;
                }

                if (targetX > rightFoot.X)
                {
                    facing = 1;
                    position.X += 10;
                }
                if (targetX < rightFoot.X)
                {
                    position.X -= 10;
                    facing = -1;
                }
                sprite.PlayAnimation(runAnimation);
                ApplyPhysics(gt);
                return false;
            }
        }

        private int GetMagic()
        {
            if (armourWear == 2)
            {
                if (weaponToLaunch == 1) return 20;
                else if (weaponToLaunch == 2) return 21;
                else if (weaponToLaunch == 3) return 24;
            }
            else if (armourWear == 3)
            {
                if (weaponToLaunch == 1) return 32;
                else if (weaponToLaunch == 2) return 30;
                else if (weaponToLaunch == 3) return 31;
            }
            return 31;
        }

        public void GetTimeToChargeMana()
        {
            nomeMagia = "";

            switch (weaponToLaunch)
            {
                case 1:
                    switch (armourWear)
                    {
                        case 3:
                            maxManaCharge = 12;
                            nomeMagia = "FIRE MIRRORS";
                            break;
                        case 2:
                            maxManaCharge = 16;
                            nomeMagia = "BLOOD TSUNAMI";
                            break;
                    }
                    break;
                case 2:
                    switch (armourWear)
                    {
                        case 3:
                            maxManaCharge = 16;
                            nomeMagia = "FIRE DRAGON";
                            break;
                        case 2:
                            maxManaCharge = 12;
                            nomeMagia = "THE SWARM";
                            break;
                    }
                    break;
                case 3:
                    switch (armourWear)
                    {
                        case 3:
                            maxManaCharge = 12;
                            nomeMagia = "FIRE STORM";
                            break;
                        case 2:
                            maxManaCharge = 12;
                            nomeMagia = "VENOM SPIRIT";
                            break;
                    }
                    break;
            }

            bonusManaCharge = 0;
            if (hasTalismano)
            {
                bonusManaCharge = (int)(maxManaCharge / 3);
                maxManaCharge -= bonusManaCharge;
            }
        }

        public void UpdateMana(float prevMana)
        {
            if (manaCharged > 0.1f)
            {
                manaCharged -= prevMana - maxManaCharge;
                if (magicChargeSoundInstance.State == SoundState.Playing) magicChargeSoundInstance.Stop();
            }
        }

        public void ResetSequenzaRune()
        {
            for (int i = 0; i < armourTaken.Length; i++)
                armourTaken[i] = -1;
        }

        public void SwitchArmour()
        {
            float prevMana = maxManaCharge;

            hasMagicMarble = false;
            magicMarbleWear = 0;

            prevBlackPosY = 0;
            blackFloatDir = -1;
            blackFloatY = 0;

            ShutWalkSound();
            kandarRunSound = kandarFastRunSound;
            kandarRunSoundInstance = kandarFastRunSoundInstance;

            if (armourWear != 0)
            {
                if (this.FamiglioMorte.isActive)
                {
                    this.FamiglioMorte.Deactivate();
                }
            }


            if (armourWear == 3)
            {
                mustDrawGodImage = true;
                txtGodImage = Art.imgGodFuoco;
                wearAnimation = fuocoWearAnimation;
                runAnimation = fuocoRunAnimation;
                jumpAnimation = fuocoJumpAnimation;
                shotAnimation = fuocoShotAnimation;
                shotSwordAnimation = fuocoShotAnimation;
                upShotAnimation = fuocoUpShotAnimation;
                idleAnimation = fuocoIdleAnimation;
                duckAnimation = fuocoDuckAnimation;
                duckShotAnimation = fuocoDuckShotAnimation;
                fallAnimation = fuocoFallAnimation;
                jumpShotDownAnimation = fuocoJumpShotDownAnimation;
                jumpShotUpAnimation = fuocoJumpShotUpAnimation;
                magicDropAnimation = fuocoMagicDropAnimation;
                backOffAnimation = fuocoColpito;
                winAnimation = fuocoWinAnimation;
                maxHPArmor = 1;
                BrandistoccoAnimation = ghiaccioBrandistoccoAnimation;
                maxTimeBeingExecMagic = 1f;
                ShutWalkSound();
                kandarRunSound = kandarSilverRunSound;
                kandarRunSoundInstance = kandarRunSound.CreateInstance();
            }
            else if (armourWear == 2)
            {


                mustDrawGodImage = true;
                txtGodImage = Art.imgGodPiaghe;
                wearAnimation = piagheWearAnimation;
                runAnimation = piagheRunAnimation;
                jumpAnimation = piagheJumpAnimation;
                shotAnimation = piagheShotAnimation;
                shotSwordAnimation = piagheShotAnimation;
                upShotAnimation = piagheUpShotAnimation;
                idleAnimation = piagheIdleAnimation;
                duckAnimation = piagheDuckAnimation;
                duckShotAnimation = piagheDuckShotAnimation;
                fallAnimation = piagheFallAnimation;
                jumpShotDownAnimation = piagheJumpShotDownAnimation;
                jumpShotUpAnimation = piagheJumpShotUpAnimation;
                magicDropAnimation = piagheMagicDropAnimation;
                backOffAnimation = piagheColpito;
                winAnimation = piagheWinAnimation;
                maxHPArmor = 1;
                BrandistoccoAnimation = ghiaccioBrandistoccoAnimation;
                maxTimeBeingExecMagic = 1.2f;
                ShutWalkSound();
                kandarRunSound = kandarSilverRunSound;
                kandarRunSoundInstance = kandarRunSound.CreateInstance();
            }
            else if (armourWear == 1)
            {
                // Silver armour Animation
                wearAnimation = silverWearAnimation;
                runAnimation = silverRunAnimation;
                jumpAnimation = silverJumpAnimation;
                shotAnimation = silverShotAnimation;
                shotSwordAnimation = silverShotSwordAnimation;
                upShotAnimation = silverUpShotAnimation;
                idleAnimation = silverIdleAnimation;
                duckAnimation = silverDuckAnimation;
                duckShotAnimation = silverDuckShotAnimation;
                fallAnimation = silverFallAnimation;
                jumpShotDownAnimation = silverJumpShotDownAnimation;
                jumpShotUpAnimation = silverJumpShotUpAnimation;
                magicDropAnimation = piagheMagicDropAnimation;
                backOffAnimation = silverColpito;
                winAnimation = silverWinAnimation;
                maxHPArmor = 1;
                BrandistoccoAnimation = normalBrandistoccoAnimation;
                maxTimeBeingExecMagic = 0f;
                ShutWalkSound();
                kandarRunSound = kandarSilverRunSound;
                kandarRunSoundInstance = kandarRunSound.CreateInstance();
            }
            else if (armourWear == 0)
            {
                manaCharged = 0;
                // Leather armour Animation
                runAnimation = cuoioRunAnimation;
                jumpAnimation = cuoioJumpAnimation;
                shotAnimation = cuoioShotAnimation;
                shotSwordAnimation = cuoioShotSwordAnimation;
                upShotAnimation = cuoioUpShotAnimation;
                if (this.FamiglioMorte.isActive) idleAnimation = cuoioSickIdleAnimation;
                else idleAnimation = cuoioIdleAnimation;
                duckAnimation = cuoioDuckAnimation;
                duckShotAnimation = cuoioDuckShotAnimation;
                fallAnimation = cuoioFallAnimation;
                jumpShotDownAnimation = cuoioJumpShotDownAnimation;
                jumpShotUpAnimation = cuoioJumpShotUpAnimation;
                magicDropAnimation = piagheMagicDropAnimation;
                backOffAnimation = cuoioColpito;
                winAnimation = cuoioWinAnimation;
                maxHPArmor = 0;
                BrandistoccoAnimation = normalBrandistoccoAnimation;
                maxTimeBeingExecMagic = 0f;
                MoveAcceleration = 16000.0f;
                ShutWalkSound();
                kandarRunSound = kandarNormalRunSound;
                kandarRunSoundInstance = kandarNormalRunSoundInstance;
            }
            HPArmor = maxHPArmor;

            GetTimeToChargeMana();

            UpdateMana(prevMana);
        }

        private static Random r = new Random();
        #endregion
    }
}
