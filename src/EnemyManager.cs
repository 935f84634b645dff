/*
 * Builds and runs the enemies of a level. The constructor sets spawn intervals from the difficulty
 * and calls SetUpEnemies, which creates fixed-size arrays of enemy objects for each type and fills
 * them through LoadContent. In LoadContent the first object of a type loads the assets and the
 * rest take them from the object before. AddFixedEnemy puts enemies at fixed world coordinates.
 * AddSerialEnemy brings in recurring ones from timers and spawn points, and each entry it adds to
 * RecycleEnemies counts toward MAX_SERIAL_ENEMY. Every frame, Update removes inactive enemies from
 * the shared Enemies list, refills the recurring ones, then updates every remaining enemy and
 * applies burn, poison, bleeding and the player's powers; the Draw methods then render that same
 * list in separate layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Cast_Of_The_Seven_Godsends.Enemies;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Holds every pool, spawn timer and per-frame flag for the current level; Enemies is the one
    /// list that Update, the effect methods and all Draw passes iterate.
    /// </summary>
    class EnemyManager
    {
        /// <summary>
        /// One static generator serves every random choice below: spawn point, position jitter,
        /// effect placement, sprite flip and bonus drops.
        /// </summary>
        static Random random = new Random();

        //COSTANTI PER I NEMICI:
        //GRADO1:
        private const int TAURO=3;
        /// <summary>
        /// These type codes are the keys of LoadContent's switch. Only TAURO, TROLL, IMP, SKULL,
        /// DRIADE, MAGO and FUOCONEMICO have a case there, so any other code makes LoadContent do
        /// nothing.
        /// </summary>
        private const int TROLL = 7;
        private const int IMP = 2;
        private const int DRIADE = 4;

        private const int SKULL = 1;
        
        //GRADO2:
        private const int GREEN_SKULL=9;
        private const int CINGHIALEFUOCO=5;
        private const int ARBUSTOFUOCO=6;
        private const int MAGO=10;
        private const int FUOCONEMICO=11;
        private const int SEGHE_CIRCOLARI = 12;
        private const int PIANTA_BUCO = 13;
        private const int BOIA = 14;
        private const int INSETTO_PALUDE = 15;
        private const int BLOB = 16;
        private const int ROGUE = 17;

        private const int PUPAZZO = 28;
        private const int ARPIA = 18;
        private const int FANTASMA =19;
        private const int CAVALIERE=20;
        private const int ANTIRAD=21;

        private const int MASSO = 22;
        private const int MAGMA_MOSTRO = 23;
        private const int MOSTRO_FANGO = 211;
        private const int ROCKDEMON = 231;
        private const int LAPILLI = 24;
        private const int APE = 25;
        private const int BAT = 26;
        private const int DIAVOLETTO = 27;

        private const int LIZARD = 32;
        private const int GOCCIALAVA = 33;
        private const int FUOCOSFERANEMICA = 34;

        private const int LUPO = 29;
        private const int ALBERO_CADENTE = 31;
        private const int YETI = 35;
        private const int MOSTROGHIACCIO = 36;
        private const int SPUNTGHIACCIONEMICO = 37;

        //GRADO3
        private const int SALAMANDER = 41;
        private const int ROSPOGUSCIO = 42;
        private const int JACKSKEL = 43;
        private const int PALLACHIODOROTANTE = 44;
        private const int DRAKE = 45;
        private const int RUOTADORO = 46;
        private const int STATUADORO = 47;

        //GRADO4
        private const int ALIENDEMON = 61;
        private const int LAMACASTELLOFINALE = 62;
        private const int PIASTRELLEPUNTE = 63;
        private const int BRONZEKNIGHT = 64;
        private const int ANGELOSCURO = 65;


        /// <summary>
        /// Boss codes use three-digit values, so they stay apart from the one- and two-digit codes
        /// of the ordinary types.
        /// </summary>
        private const int BOSS_CINGHIALE = 101;
        private const int BOSS_ROCCIA = 201;
        private const int BOSS_GHIACCIO = 302;
        private const int BOSS_GOLBAR = 301;
        private const int BOSS_DRAGO = 401;
        private const int GUARDIAN = 501;
        private const int LORD_DEMON = 601;
        private const int SACERDOTE = 602;
        private const int EMPEROR = 701;

        /// <summary>
        /// Each timer counts elapsed seconds up toward its max partner, and the max values are set
        /// in the constructor from the difficulty. ResetEnemies sets every timer back to zero.
        /// </summary>
        private float timerSkullSpawn;
        private float maxTimerSkullSpawn;
        private float timerJackSkelSpawn;
        private float maxTimerJackSkelSpawn;
        private float timerStoneSpawn;
        private float maxTimerStoneSpawn;
        private float timerGhostSpawn;
        private float maxTimerGhostSpawn;
        private float timerArpiaSpawn;
        private float maxTimerArpiaSpawn;
        private float timerIceMonsterSpawn;
        private float maxTimerIceMonsterSpawn;


        /// <summary>
        /// Every enemy currently in play. Both predicates P and P1 together match any inactive
        /// enemy, so an enemy switched off anywhere is dropped from this list by the next Update.
        /// </summary>
        public List<Enemy> Enemies;
        /// <summary>
        /// Gets one entry for each recurring enemy spawned by AddSerialEnemy, holding that enemy's
        /// index in its own pool. Update drops one entry from the front for each recurring enemy it
        /// removes, and spawns more while the count is below MAX_SERIAL_ENEMY.
        /// </summary>
        public List<int> RecycleEnemies;
        public List<Bullet> EnemyShots;

        /// <summary>
        /// Cleared at the start of each Update and set again if any enemy reports
        /// isCausingShakeCamera, so it only reflects the latest frame.
        /// </summary>
        public bool shakeCamera = false;
        float timeToUpdateChronoTrauma;
        float maxTimeToUpdateChronoTrauma = 0.05f;

        /// <summary>
        /// Per-type pools, sized in SetUpEnemies. Only level 1 creates them; on other levels they
        /// stay null.
        /// </summary>
        public Tauro[] tauro;
        public Troll[] troll;
        public Imp[] imp;
        public Skull[] skull;
        public Driade[] driade;
        public Mago mago;
        //Grado2
        public FuocoNemico[] fuocoNemico;

        //livello 4
        public AngeloScuro[] angeloScuro;

        /// <summary>
        /// P matches inactive enemies outside the recurring cycle and P1 matches inactive ones
        /// inside it. Update removes both kinds, but only P1 matches can drop a bonus and be
        /// counted against RecycleEnemies.
        /// </summary>
        Predicate<Enemy> P = delegate(Enemy item) { return !item.isInCycle && !item.isActive; };
        Predicate<Enemy> P1 = delegate(Enemy item) { return item.isInCycle && !item.isActive; };
        /// <summary>
        /// Cap on RecycleEnemies entries; Update calls AddSerialEnemy only while the count is below
        /// this value.
        /// </summary>
        int MAX_SERIAL_ENEMY = 37;

        /// <summary>
        /// Pool sizes for each type. SetUpEnemies reads the level-1 ones when sizing the arrays,
        /// and AddFixedEnemy indexes those arrays up to these lengths, so lowering a value that
        /// fixed placement depends on breaks the index accesses there.
        /// </summary>
        private int MAX_TAURO = 4;

        private int MAX_TROLL = 7;

        private int MAX_IMP = 29;

        private int MAX_DRIADE = 2;

        private int MAX_SKULL = 1;

        private int MAX_GREEN_SKULL = 2;

        private int MAX_CINGHIALEFUOCO = 3;
        
        private int MAX_ARBUSTOFUOCO = 1;
        
        private int MAX_MAGO = 1;

        private int MAX_FUOCONEMICO = 71;

        private int MAX_SEGHE_CIRCOLARI = 8;
       
        private int MAX_PIANTA_BUCO = 3;
        
        private int MAX_BOIA = 3;

        private int MAX_INSETTO_PALUDE = 4;

        private int MAX_BLOB = 6;

        private int MAX_ROGUE = 7;

        
        private int MAX_PUPAZZO = 6;

        private int MAX_ARPIA = 2;

        private int MAX_FANTASMA = 4;

        private int MAX_CAVALIERE = 6;

        private int MAX_ANTIRAD = 1;


        private int MAX_MASSO = 1;
        
        private int MAX_MAGMA_MOSTRO = 11;

        private int MAX_MOSTRO_FANGO = 5;

        private int MAX_ROCKDEMON = 3;

        private int MAX_LAPILLI = 15;

        private int MAX_APE = 2;

        private int MAX_BAT = 4;

        private int MAX_DIAVOLETTO = 6;

       
        private int MAX_LIZARD = 8;

        private int MAX_GOCCIALAVA = 5;

        private int MAX_FUOCOSFERANEMICA = 5;


        private int MAX_LUPO = 8;

        private int MAX_ALBERO_CADENTE = 2;

        private int MAX_YETI = 7;
        
        private int MAX_MOSTROGHIACCIO = 6;

        private int MAX_SPUNTGHIACCIONEMICO = 14;

        private int MAX_SALAMANDER = 9;

        private int MAX_ROSPOGUSCIO = 8;

        private int MAX_JACKSKEL = 6;

        private int MAX_PALLACHIODOROTANTE = 11;

        private int MAX_DRAKE = 2;

        private int MAX_RUOTADORO = 3;

        private int MAX_STATUADORO = 15;

        private int MAX_ALIENDEMON = 6;

        private int MAX_LAMACASTELLOFINALE = 7;

        private int MAX_PIASTRELLEPUNTE = 6;

        private int MAX_BRONZEKNIGHT = 5;

        private int MAX_ANGELOSCURO = 2;

        private int MAX_BOSS_CINGHIALE = 1;

        private int MAX_BOSS_ROCCIA = 1;

        private int MAX_BOSS_GHIACCIO = 1;

        private int MAX_BOSS_GOLBAR = 1;

        private int MAX_BOSS_DRAGO = 1;

        private int MAX_GUARDIAN = 1;

        private int MAX_LORD_DEMON = 1;

        private int MAX_SACERDOTE = 1;

        private int MAX_EMPEROR = 1;

        /// <summary>
        /// Recounted from zero on every Update: enemies flagged as being hit, and enemies that
        /// report additive weapons.
        /// </summary>
        public int enemiesGettingHitCount = 0;
        public int enemiesAdditiveWeaponsCount = 0;

        /// <summary>
        /// Two reused vectors for the red-ring text position and the ends of the lightning bolt on
        /// dying enemies, so no new Vector2 is built per enemy per frame.
        /// </summary>
        Vector2 fulminePosA = new Vector2();
        Vector2 fulminePosB = new Vector2();

        /// <summary>
        /// One animation player per effect kind, shared by every enemy. Each tick replays the
        /// animation on it before handing it to the cinemation, so all burn, poison and blood
        /// bursts come from these four objects.
        /// </summary>
        AnimationPlayer spriteBlood = new AnimationPlayer();
        AnimationPlayer spritePoisonCloud = new AnimationPlayer();
        AnimationPlayer spriteBurn = new AnimationPlayer();
        AnimationPlayer spriteFreeze = new AnimationPlayer();
        /// <summary>
        /// Text buffer for the red-ring damage number; the other damage numbers use each enemy's
        /// own sHit.
        /// </summary>
        StringBuilder sHit = new StringBuilder();


        /// <summary>
        /// Set once in the constructor. SetUpEnemies, LoadContent and AddFixedEnemy read this
        /// field, not any difficulty argument.
        /// </summary>
        Difficulty difficulty;

        /// <summary>
        /// A candidate point where a dryad can appear. spawnPointNumber equals the point's index in
        /// driadeSpawn. The LINQ queries yield copies of this struct, so this number is the only
        /// way back to the real array slot when a flag must change.
        /// </summary>
        private struct DriadeSpawn
        {
            public Vector2 driadeSpawnPoint;
            public bool driadePointSpawning;
            public int spawnPointNumber;
        }
        /// <summary>
        /// driadeSpawn holds the fixed points. driadeChosenSpawnPoint is refilled for each spawn
        /// attempt with the points that pass the distance filter.
        /// </summary>
        DriadeSpawn[] driadeSpawn;
        List<DriadeSpawn> driadeChosenSpawnPoint;

        /// <summary>
        /// Spawn intervals are set first, then SetUpEnemies builds the pools, so every timer limit
        /// exists before any enemy is registered.
        /// </summary>
        public EnemyManager(Difficulty diff, ContentManager cm, int levelNumber, float levelPosition, ref GroundTile[] ground, Microsoft.Xna.Framework.Game game)
        {
            difficulty = diff;
            // Skull interval: 1.5 s by default, 0.5 s at Hard or above, 3 s on Easy. The two
            // checks cover separate enum ranges, so their order does not matter.
            maxTimerSkullSpawn = 1.5f; 
            if (difficulty >= Difficulty.Hard) maxTimerSkullSpawn = 0.5f;
            if (difficulty == Difficulty.Easy) maxTimerSkullSpawn = 3f;

            // The difficulty enum value is the divisor, so higher settings shorten the interval;
            // for a value of 2, 8f / 2 gives 4 s. Starting the timer one second past its limit
            // makes its first check pass at once.
            maxTimerJackSkelSpawn = 8f / (int)difficulty;
            timerJackSkelSpawn = maxTimerJackSkelSpawn + 1;

            maxTimerGhostSpawn = 4f / (int)difficulty;

            // Stone interval falls by 3 s per difficulty step from 120; for a value of 2 it is 114
            // s.
            maxTimerStoneSpawn = 120 - ((int)difficulty * 3);

            maxTimerArpiaSpawn = 8f / (int)difficulty;

            maxTimerIceMonsterSpawn = 4f / (int)difficulty;
            // Easy overrides the harpy interval computed above; this only works because it comes
            // after that division.
            if (difficulty == Difficulty.Easy) maxTimerArpiaSpawn = 5;


            // The constructor's arguments are passed through unchanged, so the constructor and a
            // later direct call to SetUpEnemies build the same set of enemies.
            SetUpEnemies(game,cm, levelNumber, levelPosition, ref ground);
        }

        /// <summary>
        /// Replaces both lists and, for level 1, builds every pool through LoadContent and then
        /// places the fixed enemies. On any other level number no pools are made, and AddFixedEnemy
        /// then finds only empty cases.
        /// </summary>
        public void SetUpEnemies(Microsoft.Xna.Framework.Game game,ContentManager cm, int levelNumber, float levelPosition, ref GroundTile[] ground)
        {
            // Both lists must exist before the MAGO case of LoadContent, which receives these
            // exact list objects.
            Enemies = new List<Enemy>();
            RecycleEnemies = new List<int>(MAX_SERIAL_ENEMY);
            switch (levelNumber)
            {
                case 1:
                      
                    //IMPOSTO I MAX PER I NEMICI
                    MAX_IMP = 29;
                    MAX_TAURO = 4;

                    // Fifteen fixed dryad spawn points in world coordinates, roughly ordered by X;
                    // AddSerialEnemy picks among them depending on the player's position.
                    driadeChosenSpawnPoint = new List<DriadeSpawn>(15);
                    driadeSpawn = new DriadeSpawn[15];
                    driadeSpawn[0].driadeSpawnPoint = new Vector2(6900, 185);
                    driadeSpawn[1].driadeSpawnPoint = new Vector2(7609, 130);
                    driadeSpawn[2].driadeSpawnPoint = new Vector2(9571, 465);
                    driadeSpawn[3].driadeSpawnPoint = new Vector2(9855, 465);
                    driadeSpawn[4].driadeSpawnPoint = new Vector2(10499, 466);
                    driadeSpawn[5].driadeSpawnPoint = new Vector2(10799, 456);
                    driadeSpawn[6].driadeSpawnPoint = new Vector2(11425, 419);
                    driadeSpawn[7].driadeSpawnPoint = new Vector2(11825, 409);
                    driadeSpawn[8].driadeSpawnPoint = new Vector2(13528, 349);
                    driadeSpawn[9].driadeSpawnPoint = new Vector2(14028, 329);
                    driadeSpawn[10].driadeSpawnPoint = new Vector2(14528, 300);
                    driadeSpawn[11].driadeSpawnPoint = new Vector2(14732, 275);
                    driadeSpawn[12].driadeSpawnPoint = new Vector2(15532, -30);
                    driadeSpawn[13].driadeSpawnPoint = new Vector2(16082, -254);
                    driadeSpawn[14].driadeSpawnPoint = new Vector2(16465, -347);
                    // Every point starts free. Storing its index lets the copies produced by the
                    // LINQ queries find their way back to this slot.
                    for (int i = 0; i < driadeSpawn.Length; i++)
                    {
                        driadeSpawn[i].driadePointSpawning = false;
                        driadeSpawn[i].spawnPointNumber = i;
                    }

                    //INIZIALIZZO I NEMICI
                    //tauro
                    tauro = new Tauro[MAX_TAURO];
                    LoadContent(game,cm, TAURO, ref ground, levelNumber);

                    troll = new Troll[MAX_TROLL];
                    LoadContent(game,cm, TROLL, ref ground, levelNumber);

                    imp = new Imp[MAX_IMP];
                    LoadContent(game,cm, IMP, ref ground, levelNumber);

                    // One skull more per difficulty step, so higher settings can keep more skulls
                    // alive at once.
                    skull = new Skull[MAX_SKULL + (int)difficulty];
                    LoadContent(game,cm, SKULL, ref ground, levelNumber);

                    driade = new Driade[MAX_DRIADE];
                    LoadContent(game,cm, DRIADE, ref ground, levelNumber);

                    // The mage is a single object, not an array, so AddSerialEnemy can only ever
                    // have one in play.
                    mago = new Mago();
                    LoadContent(game,cm, MAGO, ref ground, levelNumber);

                    fuocoNemico = new FuocoNemico[MAX_FUOCONEMICO];
                    LoadContent(game,cm, FUOCONEMICO, ref ground, levelNumber);

                    break;

                

                // Other levels leave every pool null; AddFixedEnemy and AddSerialEnemy have no
                // work for them either.
                default:
                    break;

            }
            // Fixed enemies are added only after every pool they index has been built.
            AddFixedEnemy(levelNumber, levelPosition, difficulty);
        }

        /// <summary>
        /// Fills the pool for one type code. The first object loads from the content manager and
        /// each later one takes its assets from the object before it, so the assets are loaded only
        /// once. Codes without a case leave everything unchanged.
        /// </summary>
        public void LoadContent(Microsoft.Xna.Framework.Game game,ContentManager cm, int enemyNumber, ref GroundTile[] ground, int level)
        {
            switch (enemyNumber)
            {
                case TAURO: //--> carico tauro

                    // Only tauro[0] gets the level and the ground array; the others take
                    // groundLocal and the animations from their predecessor.
                    tauro[0] = new Tauro();
                    tauro[0].LoadContent(cm, level, ref ground);
                    for (int i = 1; i < tauro.Length; i++)
                    {
                        tauro[i] = new Tauro();
                        tauro[i].groundLocal = tauro[i - 1].groundLocal;
                        tauro[i].idleAnimation = tauro[i - 1].idleAnimation;
                        tauro[i].walkAnimation = tauro[i - 1].walkAnimation;
                        tauro[i].hitAnimation = tauro[i - 1].hitAnimation;
                        tauro[i].flipAnimation = tauro[i - 1].flipAnimation;
                        tauro[i].blockAnimation = tauro[i - 1].blockAnimation;
                        tauro[i].deathAnimation = tauro[i - 1].deathAnimation;
                        tauro[i].tauroWalkSound = tauro[i - 1].tauroWalkSound;
                        tauro[i].tauroDeathSound = tauro[i - 1].tauroDeathSound;
                        // Each tauro builds its own sound instances from the shared sound effects,
                        // so one tauro's sound can play or stop without affecting another. The
                        // sound field must be copied before CreateInstance is called on it.
                        tauro[i].tauroDeathSoundInstance = tauro[i].tauroDeathSound.CreateInstance();
                        tauro[i].tauroWalkSoundInstance = tauro[i].tauroWalkSound.CreateInstance();
                        tauro[i].tauroAttack1Sound = tauro[i - 1].tauroAttack1Sound;
                        tauro[i].tauroAttack2Sound = tauro[i - 1].tauroAttack2Sound;
                        tauro[i].tauroAttack1SoundInstance = tauro[i].tauroAttack1Sound.CreateInstance();
                        tauro[i].tauroAttack2SoundInstance = tauro[i].tauroAttack2Sound.CreateInstance();
                        tauro[i].tauroHitDiesSound = tauro[i - 1].tauroHitDiesSound;
                        tauro[i].tauroHitDiesSoundInstance = tauro[i].tauroHitDiesSound.CreateInstance();
                    }

                    break;
                case TROLL://--> carico TROLL
                    // Trolls take their shot animations through their trollShot object and all the
                    // trajectory fields from the previous troll, so those are loaded only by
                    // troll[0].
                    troll[0] = new Troll();
                    troll[0].LoadContent(cm);
                    for (int i = 1; i < troll.Length; i++)
                    {
                        troll[i] = new Troll();
                        troll[i].idleAnimation = troll[i - 1].idleAnimation;
                        troll[i].walkAnimation = troll[i - 1].walkAnimation;
                        troll[i].hitAnimation = troll[i - 1].hitAnimation;
                        troll[i].blockAnimation = troll[i - 1].blockAnimation;
                        troll[i].blockDownAnimation = troll[i - 1].blockDownAnimation;
                        troll[i].deathAnimation = troll[i - 1].deathAnimation;
                        troll[i].trollShot.bulletAnimation = troll[i - 1].trollShot.bulletAnimation;
                        troll[i].trollShot.bulletHitAnimation = troll[i - 1].trollShot.bulletHitAnimation;
                        troll[i].trollShot.bulletMissAnimation = troll[i - 1].trollShot.bulletMissAnimation;
                        troll[i].traiettoriaTroll = troll[i - 1].traiettoriaTroll;
                        troll[i].traiettoriaTrollMedia = troll[i - 1].traiettoriaTrollMedia;
                        troll[i].traiettoriaTrollMedia2 = troll[i - 1].traiettoriaTrollMedia2;
                        troll[i].traiettoriaTrollBassa = troll[i - 1].traiettoriaTrollBassa;
                        troll[i].traiettoriaTrollLunga = troll[i - 1].traiettoriaTrollLunga;
                        troll[i].trollHitDiesSound = troll[i - 1].trollHitDiesSound;
                        // Like the tauri, each troll gets its own death sound instance from the
                        // shared effect.
                        troll[i].trollHitDiesSoundInstance = troll[i].trollHitDiesSound.CreateInstance();
                        

                    }
                    break;

                case IMP: //--> carico Imps
                    // Imps load no sounds here; only animations are passed along the array.
                    imp[0] = new Imp();
                    imp[0].LoadContent(cm);
                    for (int i = 1; i < imp.Length; i++)
                    {
                        imp[i] = new Imp();
                        imp[i].idleAnimation = imp[i - 1].idleAnimation;
                        imp[i].walkAnimation = imp[i - 1].walkAnimation;
                        imp[i].deathAnimation = imp[i - 1].deathAnimation;
                        imp[i].turnAnimation = imp[i - 1].turnAnimation;
                        imp[i].laughAnimation = imp[i - 1].laughAnimation;
                        imp[i].slimeBallAnimation = imp[i - 1].slimeBallAnimation;
                        imp[i].slimeBallCollideAnimation = imp[i - 1].slimeBallCollideAnimation;
                        imp[i].shotAnimation = imp[i - 1].shotAnimation;
                    }
                    break;

                case SKULL: //--> carico Skulls

                    // Skulls are created for the full array length, which is larger on higher
                    // difficulty.
                    skull[0] = new Skull();
                    skull[0].LoadContent(cm);
                    for (int i = 1; i < skull.Length; i++)
                    {
                        skull[i] = new Skull();
                        skull[i].spawnAnimation = skull[i - 1].spawnAnimation;
                        skull[i].walkAnimation = skull[i - 1].walkAnimation;
                        skull[i].fallAnimation = skull[i - 1].fallAnimation;
                        skull[i].hitAnimation = skull[i - 1].hitAnimation;
                        skull[i].deathAnimation = skull[i - 1].deathAnimation;
                        // The sound instance objects themselves are passed along here, so every
                        // skull plays through the same two instances.
                        skull[i].skullDieSoundInstance = skull[i - 1].skullDieSoundInstance;
                        skull[i].skullBornSoundInstance = skull[i - 1].skullBornSoundInstance;
                    }
                    break;

                case DRIADE: //-> carico DRIADI

                    // Only driade[0] gets the ground array; the others take groundLocal from their
                    // predecessor, as with the tauri.
                    driade[0] = new Driade();
                    driade[0].LoadContent(cm, ref ground);
                    for (int i = 1; i < driade.Length; i++)
                    {
                        driade[i] = new Driade();
                        driade[i].groundLocal = driade[i - 1].groundLocal;
                        driade[i].spawnAnimation = driade[i - 1].spawnAnimation;
                        driade[i].walkAnimation = driade[i - 1].walkAnimation;
                        driade[i].fallAnimation = driade[i - 1].fallAnimation;
                        driade[i].attackAnimation = driade[i - 1].attackAnimation;
                        driade[i].upAnimation = driade[i - 1].upAnimation;
                        driade[i].attackAnimation2 = driade[i - 1].attackAnimation2;
                        driade[i].attackAnimation3 = driade[i - 1].attackAnimation3;
                        driade[i].deathAnimation = driade[i - 1].deathAnimation;
                        driade[i].attackBraccioAnimation = driade[i - 1].attackBraccioAnimation;
                        // As with the skulls, every dryad shares one birth-sound instance and one
                        // attack instance.
                        driade[i].driadeBornSoundInstance = driade[i - 1].driadeBornSoundInstance;
                        driade[i].driadeAttackInstance = driade[i - 1].driadeAttackInstance;
                    }

                  
                    break;

                case MAGO: //--> carico MAGO

                    // Level 5 and above gives the mage levitation shoes; level 6 also sets the
                    // second flag.
                    bool hasLevitationShoes = false;
                    bool isGoingToSimona=false;
                    if (level >= 5) hasLevitationShoes = true;
                    if (level == 6) isGoingToSimona = true;

                    // The mage receives the manager's two lists, so it works on the same Enemies
                    // and RecycleEnemies objects the manager uses.
                    mago.LoadContent(cm,Enemies,RecycleEnemies,hasLevitationShoes,isGoingToSimona);

                    break;

                case FUOCONEMICO: //--> carico fuoconemici

                    // Unlike the other types, every enemy fire loads its own content and gets the
                    // ground array directly.
                    for (int i = 0; i < fuocoNemico.Length; i++)
                    {
                        fuocoNemico[i] = new FuocoNemico();
                        fuocoNemico[i].LoadContent(cm,ref ground);
                    }

                    break;


            }
        }

        /// <summary>
        /// Only enemies still in Enemies are unloaded, so any already removed from the list are
        /// skipped.
        /// </summary>
        public void UnloadEnemies(Microsoft.Xna.Framework.Game game)
        {
            for (int i = Enemies.Count - 1; i >= 0; i--)
            {
                Enemies[i].Unloadcontent(game);
            }
        }

        /// <summary>
        /// Returns the level to its start state. Every listed enemy is switched off, both lists are
        /// emptied in place, all timers are zeroed, then fixed and recurring enemies are added
        /// again.
        /// </summary>
        public void ResetEnemies(GameTime gt, int levelNumber, float levelPosition, Player kandar, Difficulty difficulty)
        {
            // Switching them off first matters because AddFixedEnemy only re-adds pooled enemies
            // whose isActive is false.
            foreach (Enemy e in Enemies)
                e.isActive = false;
            int removedItems;
            // The lists are emptied element by element rather than replaced, so the list objects
            // handed to the mage in LoadContent stay the same ones the manager uses.
            removedItems = Enemies.Count-1;
            while (removedItems >= 0)
            {
                Enemies.RemoveAt(removedItems);
                removedItems--;
            }
            removedItems = RecycleEnemies.Count - 1;
            while (removedItems >= 0)
            {
                RecycleEnemies.RemoveAt(removedItems);
                removedItems--;
            }
            timerSkullSpawn = 0;
            timerJackSkelSpawn = 0;
            timerStoneSpawn = 0;
            timerGhostSpawn = 0;
            timerArpiaSpawn = 0;
            timerIceMonsterSpawn = 0;
            // Fixed enemies are added before the recurring ones. AddSerialEnemy gets this method's
            // difficulty argument, while AddFixedEnemy uses the stored field.
            AddFixedEnemy(levelNumber, levelPosition, difficulty);
            AddSerialEnemy(gt, levelNumber, levelPosition, kandar, difficulty);
        }

        /// <summary>
        /// Hits every non-boss enemy within 1000 px horizontally and 800 px vertically of the
        /// player's position, whether or not it is visible.
        /// </summary>
        public void DoSmartBombOnEnemies(TextPointDraw txtToDraw, Player kandar, Vector2 cameraPosition, Cinemation cine, SoundEffectInstance hitSound, AudioManager audio)
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                if ((Math.Abs(Enemies[i].position.X - kandar.Position.X) < 1000f)
                    && (Math.Abs(Enemies[i].position.Y - kandar.Position.Y) < 800f)
                    && !Enemies[i].isBoss
                   )
                {
                    int power;
                    // Weak enemies lose all their hit points; stronger ones lose a third plus one.
                    // For example, 90 hit points gives 90 / 3 + 1 = 31, while 40 hit points gives
                    // 40.
                    if (Enemies[i].hitPoints <= 40) power = (int)Enemies[i].hitPoints; else power = (int)(Enemies[i].hitPoints / 3f) + 1;
                    Enemies[i].hitPoints -= power;
                    Enemies[i].sHit.Clear();
                    // The displayed number is ten times the hit points removed, so 31 hit points
                    // shows as 310.
                    Enemies[i].sHit.Append((power * 10).ToString());
                    // Passes a 1280×720 rectangle anchored at the camera position, together with
                    // the power, to the enemy's familiar-collision handling, which receives the
                    // shared blood animation player.
                    Enemies[i].UpdateFamiglioCollision(new Microsoft.Xna.Framework.Rectangle((int)cameraPosition.X, (int)cameraPosition.Y, 1280, 720), power,
                        Art.CommonBulletHitAnimation, spriteBlood, cine, txtToDraw, hitSound, audio);
                    // The text appears at the top-left corner of the enemy's collision box.
                    txtToDraw.AddBleedingText(Enemies[i].sHit, 1.5f, new Vector2(Enemies[i].CollisionBox.X, Enemies[i].CollisionBox.Y), 5f, Microsoft.Xna.Framework.Color.Red, true, 1);

                }
            }
        }

        /// <summary>
        /// Runs in a fixed order each frame: prune inactive enemies, drop bonuses and recycle
        /// entries, top up recurring enemies, then update each enemy and apply effects and powers.
        /// Pruning first means effects never touch an enemy that is already inactive.
        /// </summary>
        public void Update(int levelNumber, float levelPosition, GameTime gameTime, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, Player kandar, Cinemation cine,
            AudioManager audio, LightingManager fulminiManager, TextPointDraw txtToDraw,LevelBonusManager levelBonus, Difficulty difficulty)
        {
            
            // Set again further down if any enemy asks for a camera shake this frame.
            shakeCamera = false;

            int enemyRemoved = 0;

            //togliamo i nemici morti dalla ciclicità
            int i = Enemies.Count - 1;
            // Walking backwards lets RemoveAt run without skipping the element that would slide
            // into the current index.
            while (i >= 0)
            {
                if (P.Invoke(Enemies[i])) Enemies.RemoveAt(i);
                i--;

            }



            // Second backward pass, for enemies of the recurring cycle that have gone inactive.
            i = Enemies.Count - 1;
            while (i >= 0)
            {
                if (P1.Invoke(Enemies[i]))
                {
                    // A bonus is only considered while at most five small monster orbs exist.
                    if (levelBonus.sferePiccolaMonsterBonus.Count <= 5)
                    {
                        // random.Next(bonusFactor) == 0 gives a one-in-bonusFactor chance; with
                        // the cornucopia, random.Next(1) is always 0, so every eligible enemy
                        // drops its bonus. The orb is centred on the box and raised to its top,
                        // e.g. X 100 and Right 160 gives 100 + 30 - 10 = 120.
                        if (Enemies[i].mustReleaseBonus &&
                        (random.Next(kandar.hasCornucopia ? 1 : Enemies[i].bonusFactor) == 0))
                            levelBonus.AddSferaPiccolaMonsterBonus(
                                new Vector2(Enemies[i].CollisionBox.X + (Enemies[i].CollisionBox.Right - Enemies[i].CollisionBox.X) / 2 - 10,
                                Enemies[i].CollisionBox.Y));
                    }
                    Enemies.RemoveAt(i);
                    
                    enemyRemoved++;
                }
                i--;
            }
            // One entry is taken from the front for each cycled enemy removed. This lowers the
            // count compared below, whichever indices the entries held.
            RecycleEnemies.RemoveRange(0, enemyRemoved);



            //se ho tolto qualcosa rimetto i nemici in ciclicità
            if (RecycleEnemies.Count < MAX_SERIAL_ENEMY)
            {
                // The recurring enemies are only topped up while the count of cycled entries is
                // below the cap.
                AddSerialEnemy(gameTime, levelNumber, levelPosition, kandar, difficulty);
            }

            // Both counters start again at zero and are rebuilt in the loop below.
            enemiesGettingHitCount = 0;
            enemiesAdditiveWeaponsCount = 0;
            for (i = 0; i < Enemies.Count; i++)
            {
                // The enemy's own update runs before the status effects, so this frame's hits can
                // already have set the burn, poison or bleed flags handled below.
                Enemies[i].Update(gameTime, kandar.weapons, ref grounds, ref groundsWalls, ref kandar, cine, txtToDraw, audio);

                timeToUpdateChronoTrauma = 0f;

                
                //BRUCIATURA
                if (Enemies[i].isBurning)
                {
                    // Two clocks per effect: one for the total length of the effect, one for the
                    // gap between ticks.
                    Enemies[i].timeToBurning += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    Enemies[i].timeToSingleBurn += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // The end check comes before the tick, so on the frame a burn expires a
                    // pending tick can still fire.
                    if (Enemies[i].timeToBurning > Enemies[i].maxTimeToBurning)
                    {
                        Enemies[i].timeToBurning = 0;
                        Enemies[i].isBurning = false;
                    }
                    // Each tick places a burn animation at a random point inside the collision
                    // box, kept 10 px in from the right and bottom edges, with a random horizontal
                    // flip.
                    if (Enemies[i].timeToSingleBurn > Enemies[i].maxTimeToSingleBurn)
                    {
                        Enemies[i].timeToSingleBurn = 0;
                        spriteBurn.PlayAnimation(Art.BurnAnimation);

                        cine.Add(spriteBurn.Animation,
                                    new Vector2(random.Next(Enemies[i].CollisionBox.X, Enemies[i].CollisionBox.X + Enemies[i].CollisionBox.Width - 10),
                                        random.Next(Enemies[i].CollisionBox.Y, Enemies[i].CollisionBox.Y + Enemies[i].CollisionBox.Height - 10))
                                    , spriteBurn, (random.Next(2) == 1 ? 1 : -1)
                                    , 1f, Microsoft.Xna.Framework.Color.White, 0);

                        // Burning takes one hit point per tick (shown as -10) and only while at
                        // least 2 remain, so it cannot bring an enemy below 1.
                        if (Enemies[i].hitPoints >= 2)
                        {
                            Enemies[i].hitPoints -= 1f;

                            Enemies[i].sHit.Clear();
                            Enemies[i].sHit.Append("-"+10.ToString());

                            txtToDraw.AddBleedingText(Enemies[i].sHit, 1.5f, new Vector2(Enemies[i].CollisionBox.X, Enemies[i].CollisionBox.Y),
                                                        5f, Microsoft.Xna.Framework.Color.Red, true, 1);
                        }
                    }
                }
                //VELENO
                if (Enemies[i].isPoisoned)
                {
                    // Poison here only spawns cloud animations; this loop changes no hit points.
                    Enemies[i].timeToPoison += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    Enemies[i].timeToSinglePoisonCloud += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (Enemies[i].timeToPoison > Enemies[i].maxTimeToPoison)
                    {
                        Enemies[i].timeToPoison = 0;
                        Enemies[i].isPoisoned = false;
                    }
                    if (Enemies[i].timeToSinglePoisonCloud > Enemies[i].maxTimeToSinglePoisonCloud)
                    {
                        Enemies[i].timeToSinglePoisonCloud = 0;
                        spritePoisonCloud.PlayAnimation(Art.PoisonAnimation);

                        cine.Add(spritePoisonCloud.Animation,
                                    new Vector2(random.Next(Enemies[i].CollisionBox.X, Enemies[i].CollisionBox.X + Enemies[i].CollisionBox.Width - 10),
                                        random.Next(Enemies[i].CollisionBox.Y, Enemies[i].CollisionBox.Y + Enemies[i].CollisionBox.Height - 10))
                                    , spritePoisonCloud, (random.Next(2) == 1 ? 1 : -1)
                                    , 1f, Microsoft.Xna.Framework.Color.White, 0);

                    }
                }
                //SANGUINAMENTO
                if (Enemies[i].isBleeding)
                {
                    // Blood gushes tick on the same two-clock pattern as burning.
                    Enemies[i].timeToBleed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    Enemies[i].timeToSingleBloodGosh += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Bleeding also stops when the enemy is down to fewer than 2 hit points or is
                    // waiting for the player.
                    if (Enemies[i].timeToBleed > Enemies[i].maxTimeToBleed||
                        Enemies[i].hitPoints < 2||Enemies[i].isWaitingForKandar)
                    {
                        Enemies[i].timeToBleed = 0;
                        Enemies[i].isBleeding = false;
                    }

                    if (Enemies[i].timeToSingleBloodGosh > Enemies[i].maxTimeToSingleBloodGosh)
                    {
                        Enemies[i].timeToSingleBloodGosh = 0;
                        spriteBlood.PlayAnimation(Art.GetFiottoSangueAnimation());

                        cine.Add(spriteBlood.Animation, 
                                    new Vector2(random.Next(Enemies[i].CollisionBox.X, Enemies[i].CollisionBox.X + Enemies[i].CollisionBox.Width-10),
                                        random.Next(Enemies[i].CollisionBox.Y, Enemies[i].CollisionBox.Y + Enemies[i].CollisionBox.Height-10))
                                    , spriteBlood, (random.Next(2) == 1 ? 1 : -1)
                                    , 1f, Microsoft.Xna.Framework.Color.White, 0);

                        // Each gush takes 2 hit points (shown as -20) when at least 2 remain. From
                        // 3 it leaves 1, which ends the bleeding on the next frame; from 2 it
                        // leaves 0.
                        if (Enemies[i].hitPoints >= 2)
                        {
                            Enemies[i].hitPoints -= 2;

                            Enemies[i].sHit.Clear();
                            Enemies[i].sHit.Append("-20");

                            txtToDraw.AddBleedingText(Enemies[i].sHit, 1.5f, new Vector2(Enemies[i].CollisionBox.X, Enemies[i].CollisionBox.Y),
                                                        5f, Microsoft.Xna.Framework.Color.Red, true, 1);
                        }
                    }
                }


                // During the first 1.5 s of the black hole, every enemy whose box corner is within
                // 1000 by 800 px of the player is flagged; nothing here clears the flag.
                if (kandar.isBlackHoleOn)
                {
                    if (kandar.timeToBlackHole < 1.5f)
                    {

                        if ((Math.Abs(kandar.Position.X - Enemies[i].CollisionBox.X) < 1000f)
                            && (Math.Abs(kandar.Position.Y - Enemies[i].CollisionBox.Y) < 800f))
                        {
                            if (!Enemies[i].isBlackHoled)
                                Enemies[i].isBlackHoled = true;
                        }
                    }
                }
                //GH BESTIA DEL SANGUE
                if (kandar.isBeastOfBloodOn)
                {
                    // The blood beast power starts bleeding on nearby enemies that can take it.
                    // Because isBleeding is among the exclusions, the "BLEEDS!" text appears once
                    // per bleeding spell, not every frame.
                    if ((Math.Abs(kandar.Position.X - Enemies[i].CollisionBox.X) < 1000f)
                    && (Math.Abs(kandar.Position.Y - Enemies[i].CollisionBox.Y) < 800f))
                    {
                        if (!Enemies[i].isFreezed&&
                       !Enemies[i].isBleeding&&
                       !Enemies[i].isSpawning&&
                       !Enemies[i].isDying&&
                       !Enemies[i].isOstacolo&&
                        Enemies[i].hitPoints>=2)
                        {
                            Enemies[i].sHit.Clear();
                            Enemies[i].sHit.Append("BLEEDS!");
                            txtToDraw.AddBleedingText(Enemies[i].sHit, 1f, new Vector2(Enemies[i].CollisionBox.X, Enemies[i].CollisionBox.Y),
                                                    5f, Microsoft.Xna.Framework.Color.Red, true, 1);
                            Enemies[i].isBleeding = true;
                        }
                    }
                }

                // Counts enemies with additive weapons; the same weapons are drawn later by
                // DrawFrontWeapons.
                if (Enemies[i].hasAdditiveWeapons()) enemiesAdditiveWeaponsCount++;

                // The familiars' shots are tested against the enemy only when the familiar has
                // shots in flight.
                if (kandar.FamiglioMorte.weapons.Count > 0)
                    Enemies[i].UpdateBulletCollision(kandar.FamiglioMorte.weapons,ref grounds,kandar,cine,txtToDraw,audio);

                if(kandar.FamiglioDraghetto.weapons.Count>0)
                    Enemies[i].UpdateBulletCollision(kandar.FamiglioDraghetto.weapons, ref grounds, kandar, cine, txtToDraw, audio);

                // The counter includes every enemy flagged as hit, whether or not the red ring
                // applies.
                if (Enemies[i].isGettinHit)
                {
                    enemiesGettingHitCount++;

                    // With the red ring, an enemy that is being hit loses one more hit point on
                    // each frame it stays flagged, but never its last one. The manager's own sHit
                    // carries the "-10" text.
                    if (kandar.hasRedRing 
                        && Enemies[i].isActive 
                        && Enemies[i].hitPoints>1)
                    {
                        Enemies[i].hitPoints -= 1f;
                        sHit.Clear();
                        sHit.Append("-10");

                        fulminePosA.X = Enemies[i].CollisionBox.X;
                        fulminePosA.Y = Enemies[i].CollisionBox.Y;
                        txtToDraw.AddRedRingText(sHit, 1.5f, fulminePosA,
                                                    5f, Microsoft.Xna.Framework.Color.Orange, true, 1);
                    }
                }

                // One enemy asking for it is enough to shake the camera for this frame.
                if (Enemies[i].isCausingShakeCamera) shakeCamera = true;

                // Dying enemies whose death colour is light blue get a new lightning bolt every
                // frame while they die.
                if (Enemies[i].isDying&&Enemies[i].deathColor==Microsoft.Xna.Framework.Color.LightBlue)
                {
                    // The bolt's X falls between 20 px left of the box and 39 px past its right
                    // edge, since Next excludes its upper bound. It runs straight down from the
                    // box top to 0 to 39 px below the box bottom.
                    fulminePosA.X = Enemies[i].CollisionBox.X + random.Next(-20, Enemies[i].CollisionBox.Width + 40);
                    fulminePosA.Y = Enemies[i].CollisionBox.Y;
                    fulminePosB.X=fulminePosA.X;
                    fulminePosB.Y=Enemies[i].CollisionBox.Y+Enemies[i].CollisionBox.Height+random.Next(40);
                    fulminiManager.Add(gameTime, fulminePosA, fulminePosB, true);
                }
            }
            
        }

        
        /// <summary>
        /// For level 1, registers the tauri, trolls and imps at fixed spots, then switches some off
        /// by difficulty and levelPosition, and lays out the enemy fire groups. Enemies switched
        /// off here are still added to Enemies, and the next Update removes them through the
        /// predicates.
        /// </summary>
        public void AddFixedEnemy(int levelNumber, float levelPosition, Difficulty difficultys)
        {

            switch (levelNumber)
            {
                case 1:
                    //legge i fascioni di tauri
                    for (int i = 0; i < tauro.Length; i++)
                    {

                        // Only pooled enemies that are not yet active are started and added, so a
                        // second call without a reset does not add them twice.
                        if (!tauro[i].isActive)
                        {
                            tauro[i].startUp(difficulty);
                            tauro[i].isActive = true;
                            Enemies.Add(tauro[i]);
                        }
                    }

                    // The positions are written after startUp, so they override any position
                    // startUp may set.
                    tauro[0].position = new Vector2(8375, 0);
                    tauro[1].position = new Vector2(17480, -600);
                    tauro[2].position = new Vector2(20614, -2341);
                    tauro[3].position = new Vector2(24220, -2039);

                    for (int i = 0; i < troll.Length; i++)
                    {

                        if (!troll[i].isActive)
                        {
                            troll[i].startUp(difficulty);
                            troll[i].isActive = true;
                            Enemies.Add(troll[i]);
                        }
                    }
                    //easy non li carico
                    if (difficulty < Difficulty.Normal)
                    {
                        // The difficulty tests here read the stored field: below Normal only the
                        // first tauro stays.
                        tauro[1].isActive = false;
                        tauro[2].isActive = false;
                        tauro[3].isActive = false;
                    }

                    // From a levelPosition of 1.3 on, the first two tauri are off whatever the
                    // difficulty.
                    if (levelPosition >= 1.3f)
                    {
                        tauro[0].isActive = false;
                        tauro[1].isActive = false;
                    }

                    //Normal collego i fascioni di cinghiali
                    if (difficulty == Difficulty.Normal)
                    {
                        // At Normal, later thresholds switch off the remaining tauri in turn. At
                        // 1.55, for example, tauri 0, 1 and 2 are off and only tauro 3 remains.
                        if (levelPosition >= 1.5f) tauro[2].isActive = false;
                        if (levelPosition >= 1.6f) tauro[3].isActive = false;
                    }

                    troll[0].position = new Vector2(9947, 100);
                    troll[1].position = new Vector2(10548, 35);
                    
                    // Below Hard the first two trolls are off; isEnemyActive is cleared along with
                    // isActive.
                    if (difficulty < Difficulty.Hard)
                    {
                        troll[0].isActive = false;
                        troll[0].isEnemyActive = false;
                        troll[1].isActive = false;
                        troll[1].isEnemyActive = false;
                    }
                    troll[2].position = new Vector2(10707, -159);
                    troll[3].position = new Vector2(12580, 101);
                    troll[4].position = new Vector2(15220, -105);
                    troll[5].position = new Vector2(23300, -2312);
                    troll[6].position = new Vector2(22719, -1427);
                    
                    // Every imp is started and added before the difficulty filter below switches
                    // some off.
                    for (int i = 0; i < imp.Length; i++)
                    {

                        if (!imp[i].isActive)
                        {
                            imp[i].startUp(difficulty);
                            imp[i].isActive = true;
                            Enemies.Add(imp[i]);
                        }
                    }

                    imp[0].position = new Vector2(5742, 270);
                    imp[1].position = new Vector2(6100, 250);
                    imp[2].position = new Vector2(6200, 200);
                    imp[3].position = new Vector2(6400, 50);
                    imp[4].position = new Vector2(6700, 50);
                    imp[5].position = new Vector2(6800, 150);
                    imp[7].position = new Vector2(6300, -100);
                    imp[8].position = new Vector2(6500, -150);
                    imp[9].position = new Vector2(7000, -250);
                    imp[10].position = new Vector2(7500, -100);
                    imp[11].position = new Vector2(8500, -100);
                    imp[12].position = new Vector2(9440, -30);
                    imp[13].position = new Vector2(10000, 50);
                    imp[14].position = new Vector2(10500, 100);
                    imp[15].position = new Vector2(11000, -50);
                    imp[16].position = new Vector2(11500, 180);
                    imp[17].position = new Vector2(11800, -150);
                    imp[18].position = new Vector2(12000, -100);
                    imp[19].position = new Vector2(12500, 165);
                    imp[20].position = new Vector2(13000, 100);
                    imp[21].position = new Vector2(13800, 50);
                    imp[22].position = new Vector2(16000, -400);
                    imp[23].position = new Vector2(16300, -500);
                    imp[24].position = new Vector2(16600, -550);
                    imp[25].position = new Vector2(16800, -600);
                    imp[26].position = new Vector2(17200, -650);
                    imp[27].position = new Vector2(17300, -600);
                    imp[28].position = new Vector2(17600, -700);
                    
                    // Below Hard every even-indexed imp from 0 to 26 is switched off, 14 in all;
                    // imp 28 stays.
                    if (difficulty < Difficulty.Hard)
                    {
                        
                        imp[0].isActive = false;
                        imp[0].isEnemyActive = false;
                        imp[2].isActive = false;
                        imp[2].isEnemyActive = false;
                        imp[4].isActive = false;
                        imp[4].isEnemyActive = false;
                        imp[6].isActive = false;
                        imp[6].isEnemyActive = false;
                        imp[8].isActive = false;
                        imp[8].isEnemyActive = false;
                        imp[10].isActive = false;
                        imp[10].isEnemyActive = false;
                        imp[12].isActive = false;
                        imp[12].isEnemyActive = false;
                        imp[14].isActive = false;
                        imp[14].isEnemyActive = false;
                        imp[16].isActive = false;
                        imp[16].isEnemyActive = false;
                        imp[18].isActive = false;
                        imp[18].isEnemyActive = false;
                        imp[20].isActive = false;
                        imp[20].isEnemyActive = false;
                        imp[22].isActive = false;
                        imp[22].isEnemyActive = false;
                        imp[24].isActive = false;
                        imp[24].isEnemyActive = false;
                        imp[26].isActive = false;
                        imp[26].isEnemyActive = false;
                        
                    }

                    // Enemy fire is laid out in six groups. Within a group every member starts
                    // from the same spot and has the same bounding rectangle, its idle delay grows
                    // by 0.16 s per member and its maxMovesX shrinks by 10. In this first group
                    // the third member waits 0.32 s and has 160.
                    for (int i = 0; i < 12; i++)
                    {
                        fuocoNemico[i].position.X = 20452f;
                        fuocoNemico[i].position.Y = -660f;
                        fuocoNemico[i].idleToStart = i * 0.16f;
                        // Each fire gets its pool index and the difficulty. Enemy fire is added
                        // without an isActive check, unlike the tauri, trolls and imps.
                        fuocoNemico[i].startUp(new Microsoft.Xna.Framework.Rectangle(20700, -960, 1800, 720), i, difficulty);
                        fuocoNemico[i].maxMovesX = 180 - i * 10;
                        fuocoNemico[i].direction = 1;
                        Enemies.Add(fuocoNemico[i]);
                    }

                    // Second group, indices 13 to 24, moving in the opposite direction.
                    for (int i = 13; i < 25; i++)
                    {
                        fuocoNemico[i].position.X = 21852f;
                        fuocoNemico[i].position.Y = -1060f;
                        fuocoNemico[i].idleToStart = (i - 13) * 0.16f;
                        fuocoNemico[i].startUp(new Microsoft.Xna.Framework.Rectangle(20562, -1280, 1250, 420), i, difficulty);
                        fuocoNemico[i].maxMovesX = 160 - (i - 13) * 10;
                        fuocoNemico[i].direction = -1;
                        Enemies.Add(fuocoNemico[i]);
                    }

                    // Third group, indices 26 to 33, in a narrow 150×220 rectangle.
                    for (int i = 26; i < 34; i++)
                    {
                        fuocoNemico[i].position.X = 20632f;
                        fuocoNemico[i].position.Y = -1300f;
                        fuocoNemico[i].idleToStart = (i - 26) * 0.16f;
                        fuocoNemico[i].startUp(new Microsoft.Xna.Framework.Rectangle(20932, -1320, 150, 220), i, difficulty);
                        fuocoNemico[i].maxMovesX = 80 - (i - 26) * 10;
                        fuocoNemico[i].direction = 1;
                        Enemies.Add(fuocoNemico[i]);
                    }

                    // Fourth group, indices 35 to 41, also moving in the negative direction.
                    for (int i = 35; i < 42; i++)
                    {
                        fuocoNemico[i].position.X = 21521f;
                        fuocoNemico[i].position.Y = -1700f;
                        fuocoNemico[i].idleToStart = (i - 35) * 0.16f;
                        fuocoNemico[i].startUp(new Microsoft.Xna.Framework.Rectangle(21410, -1820, 150, 180), i, difficulty);
                        fuocoNemico[i].maxMovesX = 95 - (i - 35) * 10;
                        fuocoNemico[i].direction = -1;
                        Enemies.Add(fuocoNemico[i]);
                    }

                    // Fifth and largest group, indices 43 to 60: 18 fires sharing one rectangle.
                    for (int i = 43; i < 61; i++)
                    {
                        fuocoNemico[i].position.X = 21900f;
                        fuocoNemico[i].position.Y = -2448f;
                        fuocoNemico[i].idleToStart = (i - 43) * 0.16f;
                        fuocoNemico[i].startUp(new Microsoft.Xna.Framework.Rectangle(22210, -2400, 350, 320), i, difficulty);
                        fuocoNemico[i].maxMovesX = 140 - (i - 43) * 10;
                        fuocoNemico[i].direction = 1;
                        Enemies.Add(fuocoNemico[i]);
                    }

                    // Last group, indices 62 to 70, in a tall 150×720 rectangle.
                    for (int i = 62; i < 71; i++)
                    {
                        fuocoNemico[i].position.X = 25221f;
                        fuocoNemico[i].position.Y = -1674f;
                        fuocoNemico[i].idleToStart = (i - 62) * 0.16f;
                        fuocoNemico[i].startUp(new Microsoft.Xna.Framework.Rectangle(25510, -1600, 150, 720), i, difficulty);
                        fuocoNemico[i].maxMovesX = 120 - (i - 62) * 10;
                        fuocoNemico[i].direction = 1;
                        Enemies.Add(fuocoNemico[i]);
                    }
                    break;

                // Levels 2 to 7 place no fixed enemies.
                case 2:


                    break;

                case 3:
                    break;

                case 4:
                    break;

                case 5:
                    break;

                case 6:
                    break;

                case 7:
                    break;

            }
        }

        /// <summary>
        /// Adds recurring enemies for level 1 based on the player's X: skulls from a timer, at most
        /// one dryad per call from the free spawn points, and the mage once. Skulls and dryads also
        /// add their pool index to RecycleEnemies.
        /// </summary>
        public void AddSerialEnemy(GameTime gt, int levelNumber, float levelPosition, Player kandar, Difficulty difficulty)
        {
            switch (levelNumber)
            {
                case 1:
                    //ci metto una randomizzazione a seconda della difficoltà del gioco
                    if (kandar.Position.X < 12000)
                    {
                        // Skulls only come while the player is left of X 12000. When the timer
                        // passes its limit, the first inactive skull is started near the player.
                        if (timerSkullSpawn > maxTimerSkullSpawn)
                        {
                            // The break stops after one skull, so each interval adds at most one.
                            for (int i = 0; i < skull.Length; i++)
                            {
                                if (!skull[i].isActive)
                                {
                                    skull[i].isActive = true;
                                    skull[i].startUp(kandar.Position, levelNumber);
                                    Enemies.Add(skull[i]);
                                    RecycleEnemies.Add(i);
                                    break;
                                }
                            }
                            // The timer restarts even when every skull is already active, so a
                            // full pool waits a whole interval before the next try.
                            timerSkullSpawn = 0;
                        }
                        // The timer advances after the check, so it only reaches the limit on a
                        // later call.
                        timerSkullSpawn += (float)gt.ElapsedGameTime.TotalSeconds;

                    }


                    //DRIADE:
                    if ((kandar.Position.X > 6100) && (kandar.Position.X < 20000))
                    {
                        // Both queries are lazy: they read the array each time they are
                        // enumerated, so driadeOnStage counted later includes any dryad activated
                        // in between.
                        var driadePointInAction = from u in driadeSpawn where u.driadePointSpawning == true select u;
                        var driadeOnStage = from u in driade where u.isActive == true select u;
                        // Frees busy spawn points. A point is released when the dryad tied to it
                        // is inactive, or is active with its timeToNextSpawn run down, and that
                        // dryad then draws a new wait.
                        foreach (var u in driadePointInAction)
                        {
                            // Since && binds tighter than ||, both halves of the condition require
                            // the dryad's spawn point to match the busy point.
                            foreach (Driade d in driade)
                                if (d.spawnPointNumber == u.spawnPointNumber && !d.isActive ||
                                    d.spawnPointNumber == u.spawnPointNumber && d.isActive && d.timeToNextSpawn <= 0)
                                {
                                    driadeSpawn[d.spawnPointNumber].driadePointSpawning = false;
                                    d.timeToNextSpawn = d.GenerateNextSpawn(difficulty);

                                }
                        }


                        // Tries each inactive dryad in turn and stops after the first successful
                        // spawn.
                        for (int i = 0; i < driade.Length; i++)
                        {
                            if (!driade[i].isActive)
                            {
                                // A point qualifies when it lies from 400 px behind to 2800 px
                                // ahead of the player, more than 80 px outside the span between
                                // the player's feet, and is not already in use.
                                var DriadePointFilter = from u in driadeSpawn where (u.driadeSpawnPoint.X > kandar.Position.X - 400)
                                                        && (u.driadeSpawnPoint.X < kandar.Position.X +2800) && 
                                                        ((u.driadeSpawnPoint.X < kandar.LeftFoot.X - 80)
                                                        ||(u.driadeSpawnPoint.X > kandar.RightFoot.X + 80))
                                                        && u.driadePointSpawning == false select u;

                                driadeChosenSpawnPoint.Clear();
                                foreach (var u in DriadePointFilter) driadeChosenSpawnPoint.Add(u);


                                // If no point qualifies, this dryad stays inactive and the next
                                // inactive one tries the same filter.
                                if (driadeChosenSpawnPoint.Count != 0)
                                {
                                    
                                    driade[i].isActive = true;
                                    // Next's upper bound is exclusive, so every qualifying point
                                    // can be chosen.
                                    int chosenN = random.Next(0, driadeChosenSpawnPoint.Count);
                                    driade[i].position = driadeChosenSpawnPoint[chosenN].driadeSpawnPoint;
                                    int deltaX;
                                    // Points with X from 14000 to 17000 get a small sideways
                                    // offset (-50 to 49); all others get -250 to 249.
                                    if (driadeChosenSpawnPoint[chosenN].driadeSpawnPoint.X > 17000 || driadeChosenSpawnPoint[chosenN].driadeSpawnPoint.X < 14000) deltaX = random.Next(-250, 250); else deltaX = random.Next(-50, 50);
                                    driade[i].position.X += deltaX;
                                    // Horizontal speed ends up between 100 and 299.
                                    driade[i].velocity.X = random.Next(50, 250) + 50;
                                    driade[i].spawnPointNumber = driadeChosenSpawnPoint[chosenN].spawnPointNumber;
                                    // The real array slot is marked through the stored index,
                                    // because the chosen entry is a copy of the struct.
                                    driadeSpawn[driade[i].spawnPointNumber].driadePointSpawning = true;

                                    // The dryad faces toward the player: +1 when its point is left
                                    // of the player, otherwise -1.
                                    if (driadeChosenSpawnPoint[chosenN].driadeSpawnPoint.X < kandar.Position.X)
                                        driade[i].direction = 1;
                                    else
                                        driade[i].direction = -1;

                                    driade[i].startUp(difficulty);
                                    // While fewer than three dryads are active (this one included)
                                    // and the player is left of X 16000, the new dryad gets a
                                    // timeToSpawn of 10 s.
                                    if (driadeOnStage.Count() < 3 && kandar.Position.X < 16000) driade[i].timeToSpawn = 10f;

                                    // Registered both as an enemy and as a recycle entry, so its
                                    // removal later counts against the cap.
                                    Enemies.Add(driade[i]);
                                    RecycleEnemies.Add(i);
                                    DriadePointFilter = null;
                                    driadePointInAction = null;
                                    driadeOnStage = null;
                                    break;
                                }
                            }
                        }
                    }


                    //MAGO:
                    if (!mago.isActive && 
                        !mago.isDead && 
                        !mago.isBossBeaten)
                    {
                        // The mage is started at most once per life: not while active, and never
                        // again after dying or being beaten. It gets no RecycleEnemies entry.
                        mago.StartUp(levelNumber, difficulty);
                        mago.isActive = true;
                        Enemies.Add(mago);
                    }
                    break;

                case 2:


                    break;

                case 3:
                    break;

                case 4:
                    break;

                case 5:
                    break;

                case 6:
                    break;


            }

        }



        /// <summary>
        /// Silences every enemy still in the list; enemies already removed are not reached.
        /// </summary>
        public void ShutEnemySounds()
        {
            foreach (Enemy e in Enemies) 
            {
                e.ShutSounds();
            }
        }

        /// <summary>
        /// Marks enemies as caught by the wind around pos. Ordinary enemies react within 800 px
        /// horizontally, bosses not waiting for the player within 2000 px, and both only within 500
        /// px vertically.
        /// </summary>
        public void SetEnemiesWinded(Vector2 pos, int dir)
        {
            foreach (Enemy e in Enemies)
            {
                // The || isDrake sits outside every other test, so drakes are always winded, even
                // while spawning, dying or far away.
                if(!e.isOstacolo &&
                    !e.isSpawning &&
                    !e.isDying &&
                    (((Math.Abs(e.position.X - pos.X) < 800f)
                    || (e.isBoss && (Math.Abs(e.position.X - pos.X) < 2000f) && !e.isWaitingForKandar))
                    && (Math.Abs(e.position.Y - pos.Y) < 500))
                    ||
                    e.isDrake)
                { 
                        // Only cycled enemies and imps are turned to face the wind's direction.
                        e.isWinded = true;
                        //Gestione spostamento nello SPIRVENTO
                        if (e.isInCycle||e.isImp) e.facing = dir;
                }
            }
        }

        /// <summary>
        /// Back layer: active enemies with zorder 0 that are not being hit. Enemies being hit are
        /// drawn only by DrawHit.
        /// </summary>
        public void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (timeToUpdateChronoTrauma > 0 && timeToUpdateChronoTrauma < 0.1f) isGameAnimatingSprites = false;
            foreach (Enemy e in Enemies)
            {
                if (e.isActive && !e.isGettinHit&&e.zorder==0) e.Draw(sb, gameTime, cameraPosition,isGameAnimatingSprites);
            }
        }

        /// <summary>
        /// Front layer: same filter as Draw but for zorder above 0, so each active enemy not being
        /// hit falls into exactly one of the two layers.
        /// </summary>
        public void DrawFront(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition,bool isGameAnimatingSprites)
        {
            if (timeToUpdateChronoTrauma > 0 && timeToUpdateChronoTrauma < 0.1f) isGameAnimatingSprites = false;
            foreach (Enemy e in Enemies)
            {
                if (e.isActive && !e.isGettinHit && e.zorder > 0) e.Draw(sb, gameTime, cameraPosition,isGameAnimatingSprites);
            }
        }

        public void DrawBossRocciaWeapons(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (timeToUpdateChronoTrauma > 0 && timeToUpdateChronoTrauma < 0.1f) isGameAnimatingSprites = false;
        }

        /// <summary>
        /// Every enemy in the list draws its additive weapon, with no isActive filter.
        /// </summary>
        public void DrawFrontWeapons(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (timeToUpdateChronoTrauma > 0 && timeToUpdateChronoTrauma < 0.1f) isGameAnimatingSprites = false;
            foreach (Enemy e in Enemies)
            {
                e.DrawAdditiveWeapon(sb, gameTime, cameraPosition, isGameAnimatingSprites);
            }
        }
        
        /// <summary>
        /// Active enemies being hit, which both Draw and DrawFront skip, are drawn in this separate
        /// pass.
        /// </summary>
        public void DrawHit(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            foreach (Enemy e in Enemies)
            {
                if (e.isActive && e.isGettinHit)
                {
                    
                    e.Draw(sb, gameTime, cameraPosition, isGameAnimatingSprites);
                }
            }
        }

        /// <summary>
        /// Frozen enemies also pass the Draw or DrawFront filter, so when the caller runs both
        /// passes they are drawn a second time here.
        /// </summary>
        public void DrawFreezed(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            foreach (Enemy e in Enemies)
            {
                if (e.isActive && !e.isGettinHit&&e.isFreezed)
                {
                    e.Draw(sb, gameTime, cameraPosition, isGameAnimatingSprites);
                }
            }
        }

    }
}
