/*
 * Manages the level's bonus objects: large spheres placed per level, small spheres dropped by
 * monsters, lanterns, and the icons they release, whose effects are applied to the player when
 * collected. Init builds the sphere and lantern arrays for a level and positions the spheres
 * through PlaceSfere. Reset re-places them after a restart and returns pooled small spheres. Each
 * frame, Update lets weapon hits break lanterns and spheres; a break calls AddBonus, which takes
 * an icon from the fixed BonusArmature, BonusArmi or BonusVari pools and puts it into iconeBonus.
 * HandleCollisions settles falling objects on ground segments, while Draw and DrawAttractive
 * render objects and icons. Init must run before Update, Draw or SetUp, because sfereBonus is only
 * created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// LevelBonusManager: gestisce tutti i Bonus del livello: sfere, lanterne, vari, armi, ecc.
///                    E aggiorna quelli presenti nello schermo di gioco.
/// </summary>

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Lifecycle: the constructor builds the pooled small spheres, the icon pools, the implosion
    /// animation and the pickup sound once. Init(level, ...) then creates that level's spheres and
    /// lanterns, Reset restores them after a restart, SetUp hides icons and un-spawns spheres, and
    /// Update and Draw run every frame. Unload disposes textures and sets the lists, arrays and
    /// sounds to null, so Init, Reset, Update or Draw on the same instance afterwards would
    /// dereference null.
    /// </summary>
    class LevelBonusManager
    {
        /// <summary>
        /// Static, so it is seeded once and shared by every instance. The random choices made in
        /// this class draw from it: the rune order, the weapon flag of small spheres, the drop
        /// rolls in AddBonus and GetAlternatePowerUps, and the values picked by GetRandomWeapon and
        /// GetRandomArmour.
        /// </summary>
        static Random r = new Random();

        static Random armourToShow = new Random();
        
        public Vector2             posObj;
        /// <summary>
        /// Large spheres of the current level. Init replaces the array with one whose length
        /// depends on the level: 13, 12, 13, 10, 4 and 14 for levels 1 to 6, empty for 7 and 8, and
        /// 13 otherwise. PlaceSfere writes fixed indices into it, so a layout must not use an index
        /// beyond the length Init gave that level. Update, Draw, SetUp and Unload read it without a
        /// null check.
        /// </summary>
        public SferaBonus[]        sfereBonus;
        /// <summary>
        /// Lanterns of the current level, created in Init. It stays null until Init runs, which is
        /// why Update, Draw and Unload test it for null. On Retrogamer difficulty Init swaps it for
        /// an empty array.
        /// </summary>
        public Lanterna[]          lanterna;

        /// <summary>
        /// Three distinct values in 0..5, drawn once in the constructor and kept for the life of
        /// the instance; neither Reset nor Init redraws them. Only element 0 is read here: on level
        /// 6, with the talisman and armour above 1, GetAlternatePowerUps gives armour only when
        /// kandar.armourTaken[0] equals it.
        /// </summary>
        public int[] sequenzaStoneRune = new int[3];
        public Texture2D[] stoneRuna;

        /// <summary>
        /// Counts fallback calls in GetAlternatePowerUps. When it reaches 2, the pick is forced to
        /// armour. GetArmatura, Init and Reset set it back to 0, so among consecutive fallback
        /// calls the second gives armour unless the first already did.
        /// </summary>
        int countdownToGiveArmors = 0;
        /// <summary>
        /// Incremented on fallback calls while Kandar holds the talisman. It is cleared when a
        /// talisman is picked up, and in Init and Reset.
        /// </summary>
        int countdownAfterTalismano = 0;

        // Lista delle sfere "piccole" create a seguito dell'uccisione di un mostro regolare
        public List<SferaBonus> sferePiccolaMonsterBonus;
        /// <summary>
        /// Pool of inactive small spheres. The constructor creates thirteen, the only small spheres
        /// this class makes, so no more than thirteen can be in play at once.
        /// AddSferaPiccolaMonsterBonus takes from the front and does nothing when the pool is
        /// empty. Broken spheres are put back here, as are the spheres handled by Reset and Unload.
        /// </summary>
        List<SferaBonus> offSferePiccolaMonsterBonus;

        /// <summary>
        /// Scratch flag reused for each sphere in Update and recomputed before that sphere's weapon
        /// checks. It is true when Kandar is within 1500 px horizontally OR within 1000 px
        /// vertically, so being near on one axis is enough. Example: 3000 px away on x but 200 px
        /// on y counts as close.
        /// </summary>
        bool isKandarClose = false;

        /// <summary>
        /// Icons currently in play. The entries are references to objects in the three pools below,
        /// not new objects. AddBonus, GetAlternatePowerUps and GetArmatura add to it, Update
        /// applies effects and removes inactive entries, and DrawAttractive draws the active ones.
        /// </summary>
        List<Bonus> iconeBonus;
        /// <summary>
        /// Fixed icon pools: two armour slots, four weapon slots and four miscellaneous slots.
        /// AddBonus and GetAlternatePowerUps take the first slot whose isActive is false and add
        /// nothing when every slot is active. GetArmatura restarts the first armour slot without
        /// looking at isActive.
        /// </summary>
        BonusArmature[] bonusArmature;
        BonusArmi[] bonusArmi;
        BonusVari[] bonusVari;

        /// <summary>
        /// Scratch position for the hit flash passed to cine.Add. Each hit sets both coordinates
        /// before the position is used.
        /// </summary>
        Vector2 posAnimBull = new Vector2();

        /// <summary>
        /// Implosion animation, 0.07 s per frame with looping on. It is started through cine.Add
        /// when a great sphere spawns. The sprite field below is the AnimationPlayer passed along
        /// with it.
        /// </summary>
        Animation lampoVestizioneAnimation;
        AnimationPlayer sprite;

        SoundEffect generalBonusSound;
        /// <summary>
        /// A single playback instance of the general pickup sound, shared by every pickup effect in
        /// Update that plays the generic sound.
        /// </summary>
        SoundEffectInstance generalBonusSoundInstance;

        /// <summary>
        /// Reused text buffer for pickup messages. Each message clears it, appends its text, and
        /// passes the buffer to txtToDraw.Add.
        /// </summary>
        System.Text.StringBuilder s = new System.Text.StringBuilder(20);

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="cm">ContentManager per il caricamento delle risorse </param>
        public LevelBonusManager(ContentManager cm)
        {
            posObj = new Vector2();
            iconeBonus = new List<Bonus>(20);

            // The active list starts empty. A capacity of 14 leaves room for all thirteen pooled
            // spheres.
            sferePiccolaMonsterBonus = new List<SferaBonus>(14);
            offSferePiccolaMonsterBonus = new List<SferaBonus>(14);
            // The thirteen small spheres are built and have their content loaded here. A drop
            // during play therefore only moves a prepared sphere out of the pool instead of
            // creating one or loading content.
            for (int i = 0; i < 13; i++)
                offSferePiccolaMonsterBonus.Add(new SferaBonus());

            // Each pooled sphere is marked small and initialised. isActive is cleared after Init
            // so the sphere starts inactive, whatever Init set.
            for (int i = 0; i < 13; i++)
            {
                offSferePiccolaMonsterBonus[i].LoadContent(cm);
                offSferePiccolaMonsterBonus[i].isGreat = false;
                offSferePiccolaMonsterBonus[i].Init();
                offSferePiccolaMonsterBonus[i].isActive = false;
            }

            bonusArmature = new BonusArmature[2];
            bonusArmature[0] = new BonusArmature();
            bonusArmature[0].LoadContent(cm);
            bonusArmature[0].isActive = false;
            bonusArmature[1] = bonusArmature[0];

            // Four weapon icons and four miscellaneous icons, each with its own loaded content.
            // They stay inactive until AddBonus or GetAlternatePowerUps starts them.
            bonusArmi = new BonusArmi[4];
            bonusVari = new BonusVari[4];
            for (int i = 0; i < 4; i++)
            {
                bonusArmi[i] = new BonusArmi();
                bonusArmi[i].LoadContent(cm);
                bonusArmi[i].isActive = false;
                bonusVari[i] = new BonusVari();
                bonusVari[i].LoadContent(cm);
                bonusVari[i].isActive = false;
            }

            lampoVestizioneAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/ImplosioneAura"), 0.07f, true);
            
            // Draws three distinct rune indices from 0..5. The second is drawn above the first, or
            // below it when the first is 5; the third is chosen from the four values left.
            // Example: the first is 2, the second comes from 3..5, say 4. The candidates are then
            // 0, 1, 3 and 5; r.Next(0, 4) gives 2, so the third is 3 and the sequence is 2, 4, 3.
            sequenzaStoneRune[0] = r.Next(6);

            if (sequenzaStoneRune[0] == 5)
                sequenzaStoneRune[1] = r.Next(sequenzaStoneRune[0]);
            else
                sequenzaStoneRune[1] = r.Next(sequenzaStoneRune[0] + 1, 6);
            // candidates is a deferred query over 0..5 without the two values already used, and
            // ElementAt walks it to the chosen position. exclude always holds two values because
            // the first two draws differ, so rand lies in 0..3.
            var exclude = new HashSet<int> { sequenzaStoneRune[0], sequenzaStoneRune[1] }; var candidates = Enumerable.Range(0, 6).Where(i => !exclude.Contains(i));
            var rand = r.Next(0, 6 - exclude.Count); sequenzaStoneRune[2] = candidates.ElementAt(rand);

            stoneRuna = new Texture2D[3];

            // The pickup sound and its single instance are created once and kept until Unload
            // disposes them.
            generalBonusSound = cm.Load<SoundEffect>("Sounds/Bonus/GeneralBonus");
            generalBonusSoundInstance = generalBonusSound.CreateInstance();

            sprite = new AnimationPlayer();
        }
        /// <summary>
        /// Richiamato per resettare gli oggetti di gioco nella schermata
        /// </summary>
        /// <param name="livello">int indice livello di gioco</param>
        public void Reset(int livello)
        {
            // Restores the current level after a restart without rebuilding it. The counters go to
            // zero, small spheres return to the pool and the icon pools are switched off; then the
            // spheres and the broken lanterns are re-initialised. It assumes Init has already
            // built sfereBonus and lanterna for the same level.
            countdownAfterTalismano = 0;
            countdownToGiveArmors = 0;

            // Ci assicuriamo che le sfere piccole restino off
            for (int i = offSferePiccolaMonsterBonus.Count - 1; i >= 0; i--)
            {
                // Pooled spheres get the detached state: not grounded, inactive, and segment -1,
                // so HandleCollisions does not try to follow a ground segment for them.
                offSferePiccolaMonsterBonus[i].isOnGround = false;
                offSferePiccolaMonsterBonus[i].isActive = false;
                offSferePiccolaMonsterBonus[i].indexSegment = -1;
                offSferePiccolaMonsterBonus[i].xDistFromSeg = 0;
            }
            // The loop runs backwards so that RemoveAt(i) only shifts entries already handled.
            // Each active small sphere is cleared and moved back to the pool.
            for (int i = sferePiccolaMonsterBonus.Count - 1; i >= 0; i--)
            {
                sferePiccolaMonsterBonus[i].isOnGround = false;
                sferePiccolaMonsterBonus[i].isActive = false;
                sferePiccolaMonsterBonus[i].indexSegment = -1;
                sferePiccolaMonsterBonus[i].xDistFromSeg = 0;
                offSferePiccolaMonsterBonus.Add(sferePiccolaMonsterBonus[i]);
                sferePiccolaMonsterBonus.RemoveAt(i);
            }

            // The icon pools are switched off with segment 0 and distance 0. Entries still listed
            // in iconeBonus remain there as inactive objects until Update's removal passes drop
            // them.
            foreach (BonusArmature it in bonusArmature){it.indexSegment = 0; it.xDistFromSeg = 0; it.isActive = false;}
            foreach (BonusArmi it in bonusArmi) {it.indexSegment = 0; it.xDistFromSeg = 0; it.isActive = false;}
            foreach (BonusVari it in bonusVari) {it.indexSegment = 0; it.xDistFromSeg = 0; it.isActive = false;}

            // In base al livello, viene richiamata la funzione di caricamento
            switch (livello)
            {
                // Levels 1 to 6 follow one pattern. PlaceSfere writes the layout again and calls
                // Init on each sphere. Then only lanterns that are both active and broken are
                // re-initialised, with Init(false) whatever value Init used for them. Intact
                // lanterns keep their current state, including whether they are lit.
                case 1:
                    PlaceSfere(livello: 1);

                    for (int i = 0; i < lanterna.Length; i++)
                        if (lanterna[i].isActive && lanterna[i].isBroken)
                            lanterna[i].Init(false);

                    break;

                case 2:
                    PlaceSfere(livello: 2);

                    for (int i = 0; i < lanterna.Length; i++)
                        if (lanterna[i].isActive && lanterna[i].isBroken)
                            lanterna[i].Init(false);

                    break;

                case 3:
                    PlaceSfere(livello: 3);

                    for (int i = 0; i < lanterna.Length; i++)
                        if (lanterna[i].isActive && lanterna[i].isBroken)
                            lanterna[i].Init(false);

                    break;

                case 4:
                    PlaceSfere(livello: 4);
                    
                    for (int i = 0; i < lanterna.Length; i++)
                        if (lanterna[i].isActive && lanterna[i].isBroken)
                            lanterna[i].Init(false);
                    
                    break;

                case 5:
                    PlaceSfere(livello: 5);

                    for (int i = 0; i < lanterna.Length; i++)
                        if (lanterna[i].isActive && lanterna[i].isBroken)
                            lanterna[i].Init(false);
                    
                    break;

                case 6:
                    PlaceSfere(livello: 6);
                    
                    for (int i = 0; i < lanterna.Length; i++)
                        if (lanterna[i].isActive && lanterna[i].isBroken)
                            lanterna[i].Init(false);
                    
                    break;

                // Levels 7 and 8 have empty sphere and lantern arrays from Init, so there is
                // nothing to restore.
                case 7:
                    break;
                case 8:
                    // Nel mondo 8, non vi sono sfere
                    break;

                // Any other level value restores the built-in default layout that Init's default
                // branch creates, so sfereBonus must hold at least 13 entries. Indices 0 to 7 are
                // set as great; 8 to 12 keep whatever isGreat and containsWeapon values they
                // already had.
                default:
                    sfereBonus[0].posToSpawn = new Vector2(146, 342);
                    sfereBonus[0].position = new Vector2(1000, 445);
                    sfereBonus[0].isGreat = true;

                    sfereBonus[1].posToSpawn = new Vector2(2900, 505);
                    sfereBonus[1].position = new Vector2(3250, 240);
                    sfereBonus[1].isGreat = true;

                    sfereBonus[2].posToSpawn = new Vector2(7000, 142);
                    sfereBonus[2].position = new Vector2(7400, 45);
                    sfereBonus[2].isGreat = true;

                    sfereBonus[3].posToSpawn = new Vector2(10080, 280);
                    sfereBonus[3].position = new Vector2(9500, 205);
                    sfereBonus[3].isGreat = true;

                    sfereBonus[4].posToSpawn = new Vector2(11900, 29);
                    sfereBonus[4].position = new Vector2(11703, 0);
                    sfereBonus[4].isGreat = true;

                    sfereBonus[5].posToSpawn = new Vector2(15479, 312);
                    sfereBonus[5].position = new Vector2(14872, 200);
                    sfereBonus[5].isGreat = true;

                    sfereBonus[6].posToSpawn = new Vector2(19581, -509);
                    sfereBonus[6].position = new Vector2(20137, -709);
                    sfereBonus[6].isGreat = true;

                    sfereBonus[7].posToSpawn = new Vector2(22367, -1400);
                    sfereBonus[7].position = new Vector2(23048, -1600);
                    sfereBonus[7].isGreat = true;

                    sfereBonus[8].posToSpawn = new Vector2(8140, 111);
                    sfereBonus[8].position = new Vector2(8600, 60);

                    sfereBonus[9].posToSpawn = new Vector2(12200, 100);
                    sfereBonus[9].position = new Vector2(11200, 80);

                    sfereBonus[10].posToSpawn = new Vector2(17714, -540);
                    sfereBonus[10].position = new Vector2(17500, -540);

                    sfereBonus[11].posToSpawn = new Vector2(546, 382);
                    sfereBonus[11].position = new Vector2(1500, 445);

                    sfereBonus[12].posToSpawn = new Vector2(4120, 482);
                    sfereBonus[12].position = new Vector2(4262, 507);

                    // Init runs only after both positions are written, the same order used in
                    // every PlaceSfere case.
                    for (int i = 0; i < sfereBonus.Length; i++)
                        sfereBonus[i].Init();

                    break;
            }
        }
        /// <summary>
        /// Richiamato per piazzare le sfere nello schermo di gioco
        /// </summary>
        /// <param name="livello">int indice livello di gioco</param>
        void PlaceSfere(int livello)
        {
            // Writes one level's sphere layout. posToSpawn is the trigger point that Update
            // compares with Kandar's position, needing less than 100 px on both axes. position is
            // where the sphere starts falling once spawned. Init is then called on every sphere in
            // the array. Indices must stay below the length Init chose for that level. The flags
            // are set to true apart from a few explicit false values, so a sphere given no flag
            // keeps the value it had. Level values outside 1 to 6 leave the spheres untouched.
            switch (livello)
            {
                // Level 1: thirteen spheres. Indices 0 to 7 and 12 are great; 8 to 11 carry a
                // weapon.
                case 1:
                sfereBonus[0].posToSpawn = new Vector2(146, 342);
                sfereBonus[0].position = new Vector2(1000, 445);
                sfereBonus[0].isGreat = true;

                sfereBonus[1].posToSpawn = new Vector2(2900, 505);
                sfereBonus[1].position = new Vector2(3250, 240);
                sfereBonus[1].isGreat = true;

                sfereBonus[2].posToSpawn = new Vector2(7000, 142);
                sfereBonus[2].position = new Vector2(7400, 45);
                sfereBonus[2].isGreat = true;

                sfereBonus[3].posToSpawn = new Vector2(10080, 280);
                sfereBonus[3].position = new Vector2(9500, 205);
                sfereBonus[3].isGreat = true;

                sfereBonus[4].posToSpawn = new Vector2(11900, 29);
                sfereBonus[4].position = new Vector2(11703, 0);
                sfereBonus[4].isGreat = true;

                sfereBonus[5].posToSpawn = new Vector2(15479, 312);
                sfereBonus[5].position = new Vector2(14872, 200);
                sfereBonus[5].isGreat = true;

                sfereBonus[6].posToSpawn = new Vector2(19881, -509);
                sfereBonus[6].position = new Vector2(20137, -709);
                sfereBonus[6].isGreat = true;

                sfereBonus[7].posToSpawn = new Vector2(22367, -1400);
                sfereBonus[7].position = new Vector2(23048, -1600);
                sfereBonus[7].isGreat = true;

                sfereBonus[8].posToSpawn = new Vector2(12200, 100);
                sfereBonus[8].position = new Vector2(11200, 80);
                sfereBonus[8].containsWeapon = true;

                sfereBonus[9].posToSpawn = new Vector2(17714, -540);
                sfereBonus[9].position = new Vector2(17500, -540);
                sfereBonus[9].containsWeapon = true;

                sfereBonus[10].posToSpawn = new Vector2(4120, 482);
                sfereBonus[10].position = new Vector2(4262, 507);
                sfereBonus[10].containsWeapon = true;

                sfereBonus[11].posToSpawn = new Vector2(21273, -1512);
                sfereBonus[11].position = new Vector2(21545, -1512);
                sfereBonus[11].containsWeapon = true;

                sfereBonus[12].posToSpawn = new Vector2(21681, -2488);
                sfereBonus[12].position = new Vector2(21681, -2588);
                sfereBonus[12].isGreat = true;

                for (int i = 0; i < sfereBonus.Length; i++)
                    sfereBonus[i].Init();
                
                break;

                // Level 2: twelve spheres, indices 0 to 11. Spheres 3, 5 and 8 get neither flag
                // from this layout.
                case 2:
                sfereBonus[0].posToSpawn = new Vector2(-200, 600);
                sfereBonus[0].position = new Vector2(-150, 445);
                sfereBonus[0].isGreat = true;

                sfereBonus[1].posToSpawn = new Vector2(644, 605);
                sfereBonus[1].position = new Vector2(844, 405);
                sfereBonus[1].containsWeapon = true;

                sfereBonus[2].posToSpawn = new Vector2(3400, 542);
                sfereBonus[2].position = new Vector2(3450, 345);
                sfereBonus[2].isGreat = true;

                // Spheres 3 and 5 have almost the same trigger point (x 4853 and 4859, y -682).
                // Standing near x 4856, y -682 is within 100 px of both, so both appear together.
                sfereBonus[3].posToSpawn = new Vector2(4853, -682);
                sfereBonus[3].position = new Vector2(5253, -482);

                sfereBonus[4].posToSpawn = new Vector2(5508, 83);
                sfereBonus[4].position = new Vector2(5508, -10);
                sfereBonus[4].containsWeapon = true;

                sfereBonus[5].posToSpawn = new Vector2(4859, -682);
                sfereBonus[5].position = new Vector2(5443, -782);

                sfereBonus[6].posToSpawn = new Vector2(5989, -2451);
                sfereBonus[6].position = new Vector2(5729, -2551);
                sfereBonus[6].isGreat = true;

                sfereBonus[7].posToSpawn = new Vector2(6503, -6502);
                sfereBonus[7].position = new Vector2(6503, -6602);
                sfereBonus[7].isGreat = true;

                sfereBonus[8].posToSpawn = new Vector2(10960, -5864);
                sfereBonus[8].position = new Vector2(10576, -5964);

                sfereBonus[9].posToSpawn = new Vector2(13509, -7207);
                sfereBonus[9].position = new Vector2(13509, -7307);
                sfereBonus[9].isGreat = true;

                sfereBonus[10].posToSpawn = new Vector2(10650, -6690);
                sfereBonus[10].position = new Vector2(10450, -6790);
                sfereBonus[10].isGreat = true;

                sfereBonus[11].posToSpawn = new Vector2(5402, -3505);
                sfereBonus[11].position = new Vector2(5402, -3505);
                sfereBonus[11].isGreat = true;
                
                for (int i = 0; i < sfereBonus.Length; i++)
                    sfereBonus[i].Init();
                
                break;

                // Level 3: x values written as a difference are shifted 910 px left. For example,
                // 1753 - 910 gives 843 for both the trigger point and the position of sphere 0.
                case 3:
                sfereBonus[0].posToSpawn = new Vector2(1753 - 910, 762);
                sfereBonus[0].position = new Vector2(1753 - 910, 562);
                sfereBonus[0].isGreat = true;

                sfereBonus[1].posToSpawn = new Vector2(2310 - 910, 1500);
                sfereBonus[1].position = new Vector2(1480, 1400);
                sfereBonus[1].containsWeapon = true;

                sfereBonus[2].posToSpawn = new Vector2(3510 - 910, 1116);
                sfereBonus[2].position = new Vector2(3510 - 910, 816);
                sfereBonus[2].isGreat = true;
                
                sfereBonus[3].posToSpawn = new Vector2(1783, 2736);
                sfereBonus[3].position = new Vector2(1783, 2536);

                sfereBonus[4].posToSpawn = new Vector2(1783, 3300);
                sfereBonus[4].position = new Vector2(1783, 3100);
                sfereBonus[4].isGreat = true;

                sfereBonus[5].posToSpawn = new Vector2(1230, 4875);
                sfereBonus[5].position = new Vector2(1100, 4750);
                sfereBonus[5].isGreat = true;

                sfereBonus[6].posToSpawn = new Vector2(8197, 4742);
                sfereBonus[6].position = new Vector2(8197, 4702);
                sfereBonus[6].isGreat = true;

                // Sphere 7 is set to carry a weapon and is explicitly made not great. AddBonus
                // only reads containsWeapon when isGreat is false.
                sfereBonus[7].posToSpawn = new Vector2(18127, 4160);
                sfereBonus[7].position = new Vector2(18087, 4160);
                sfereBonus[7].containsWeapon = true;
                sfereBonus[7].isGreat = false;

                sfereBonus[8].posToSpawn = new Vector2(21062, 4315);
                sfereBonus[8].position = new Vector2(21062, 4215);
                sfereBonus[8].isGreat = true;

                sfereBonus[9].posToSpawn = new Vector2(24908, 4206);
                sfereBonus[9].position = new Vector2(24908, 4106);
                sfereBonus[9].isGreat = true;

                sfereBonus[10].posToSpawn = new Vector2(25117, 3270);
                sfereBonus[10].position = new Vector2(25117, 3170);
                sfereBonus[10].isGreat = true;

                sfereBonus[11].posToSpawn = new Vector2(1473, 2976);
                sfereBonus[11].position = new Vector2(1473, 2906);
                sfereBonus[11].isGreat = true;

                sfereBonus[12].posToSpawn = new Vector2(13350, 4160);
                sfereBonus[12].position = new Vector2(11925, 3720);
                sfereBonus[12].isGreat = true;
                
                for (int i = 0; i < sfereBonus.Length; i++)
                    sfereBonus[i].Init();
                
                break;

                // Level 4: ten spheres. Spheres 1, 4 and 9 carry weapons; the others are great.
                case 4:
                sfereBonus[0].posToSpawn = new Vector2(131, 402);
                sfereBonus[0].position = new Vector2(131, 302);
                sfereBonus[0].isGreat = true;

                sfereBonus[1].posToSpawn = new Vector2(2955, -515);
                sfereBonus[1].position = new Vector2(2955, -615);
                sfereBonus[1].containsWeapon = true;

                sfereBonus[2].posToSpawn = new Vector2(1600, -1379);
                sfereBonus[2].position = new Vector2(1600, -1479);
                sfereBonus[2].isGreat = true;

                sfereBonus[3].posToSpawn = new Vector2(4832, -1157);
                sfereBonus[3].position = new Vector2(4832, -1257);
                sfereBonus[3].isGreat = true;

                sfereBonus[4].posToSpawn = new Vector2(3414, 81);
                sfereBonus[4].position = new Vector2(3414, 31);
                sfereBonus[4].containsWeapon = true;

                sfereBonus[5].posToSpawn = new Vector2(7001, -5359);
                sfereBonus[5].position = new Vector2(7001, -5459);
                sfereBonus[5].isGreat = true;

                sfereBonus[6].posToSpawn = new Vector2(535, -300);
                sfereBonus[6].position = new Vector2(535, -400);
                sfereBonus[6].isGreat = true;

                sfereBonus[7].posToSpawn = new Vector2(13473, -5650);
                sfereBonus[7].position = new Vector2(13473, -5750);
                sfereBonus[7].isGreat = true;

                sfereBonus[8].posToSpawn = new Vector2(12696, -6700);
                sfereBonus[8].position = new Vector2(12696, -6800);
                sfereBonus[8].isGreat = true;

                sfereBonus[9].posToSpawn = new Vector2(11225, -5432);
                sfereBonus[9].position = new Vector2(11225, -5432);
                sfereBonus[9].containsWeapon = true;

                for (int i = 0; i < sfereBonus.Length; i++)
                    sfereBonus[i].Init();

                break;

                // Level 5: four spheres, matching the four-element array Init creates for this
                // level.
                case 5:
                sfereBonus[0].posToSpawn = new Vector2(24847, 426);
                sfereBonus[0].position = new Vector2(24447, 326);
                sfereBonus[0].isGreat = true;

                sfereBonus[1].posToSpawn = new Vector2(25575, 281);
                sfereBonus[1].position = new Vector2(25575, 381);
                sfereBonus[1].containsWeapon = true;

                sfereBonus[2].posToSpawn = new Vector2(28645, -220);
                sfereBonus[2].position = new Vector2(28645, -320);
                sfereBonus[2].isGreat = true;

                sfereBonus[3].posToSpawn = new Vector2(37544, -1465);
                sfereBonus[3].position = new Vector2(37099, -1565);
                sfereBonus[3].isGreat = true;
                
                for (int i = 0; i < sfereBonus.Length; i++)
                    sfereBonus[i].Init();
                
                break;

                // Level 6: fourteen spheres, the largest layout. Spheres 5 and 8 are explicitly
                // non-great and carry weapons; 6 and 10 are explicitly non-great.
                case 6:
                sfereBonus[0].posToSpawn = new Vector2(400, -1160);
                sfereBonus[0].position = new Vector2(400, -1300);
                sfereBonus[0].isGreat = true;

                sfereBonus[1].posToSpawn = new Vector2(14135, -4300);
                sfereBonus[1].position = new Vector2(14135, -4420);
                sfereBonus[1].isGreat = true;

                sfereBonus[2].posToSpawn = new Vector2(23135, -4100);
                sfereBonus[2].position = new Vector2(23135, -4200);
                sfereBonus[2].isGreat = true;

                sfereBonus[3].posToSpawn = new Vector2(25000, -5570);
                sfereBonus[3].position = new Vector2(25000, -5700);
                sfereBonus[3].isGreat = true;

                sfereBonus[4].posToSpawn = new Vector2(23156, -6666);
                sfereBonus[4].position = new Vector2(23200, -6900);
                sfereBonus[4].isGreat = true;

                sfereBonus[5].posToSpawn = new Vector2(22383, -5666);
                sfereBonus[5].position = new Vector2(22383, -6900);
                sfereBonus[5].isGreat = false;
                sfereBonus[5].containsWeapon = true;

                sfereBonus[6].posToSpawn = new Vector2(23537, -5280);
                sfereBonus[6].position = new Vector2(23537, -5400);
                sfereBonus[6].isGreat = false;

                sfereBonus[7].posToSpawn = new Vector2(14158, -5194);
                sfereBonus[7].position = new Vector2(14158, -5324);
                sfereBonus[7].isGreat = true;

                sfereBonus[8].posToSpawn = new Vector2(14158, -5194);
                sfereBonus[8].position = new Vector2(14258, -5324);
                sfereBonus[8].isGreat = false;
                sfereBonus[8].containsWeapon = true;

                sfereBonus[9].posToSpawn = new Vector2(1784, 600);
                sfereBonus[9].position = new Vector2(1784, 450);
                sfereBonus[9].isGreat = true;

                sfereBonus[10].posToSpawn = new Vector2(709, -320);
                sfereBonus[10].position = new Vector2(709, -470);
                sfereBonus[10].isGreat = false;

                sfereBonus[11].posToSpawn = new Vector2(5240, -1200);
                sfereBonus[11].position = new Vector2(5240, -1350);
                sfereBonus[11].isGreat = true;

                sfereBonus[12].posToSpawn = new Vector2(4852, -3173);
                sfereBonus[12].position = new Vector2(4852, -3303);
                sfereBonus[12].isGreat = true;

                sfereBonus[13].posToSpawn = new Vector2(510, -330);
                sfereBonus[13].position = new Vector2(510, -430);
                sfereBonus[13].isGreat = true;

                sfereBonus[13].posToSpawn = new Vector2(23028, -5230);
                sfereBonus[13].position = new Vector2(22800, -5300);
                sfereBonus[13].isGreat = true;
                
                for (int i = 0; i < sfereBonus.Length; i++)
                    sfereBonus[i].Init();
                
                break;
            }
        }
        /// <summary>
        /// Richiamato per inizializzare gli oggetti di gioco nel livello
        /// </summary>
        /// <param name="livello">int indice livello di gioco</param>
        /// <param name="cm">ContentManager per il caricamento delle risorse</param>
        /// <param name="diff">enum Difficulty: indica la difficoltà selezionata</param>
        public void Init(int livello, ContentManager cm, Difficulty diff)
        {
            // Builds a level. The counters are reset and the pooled spheres detached. Then a fresh
            // sphere array is created and, for levels 1 to 6, a fresh lantern array, with content
            // loaded for each new object. Calling it for another level replaces both arrays.
            countdownAfterTalismano = 0;
            countdownToGiveArmors = 0;

            // Creazione delle sfere "piccole" dalle sfere di mostro ucciso
            sferePiccolaMonsterBonus.Clear();
            // The active list has just been emptied; here the pooled spheres are returned to the
            // detached, inactive state.
            for (int i = offSferePiccolaMonsterBonus.Count - 1; i >= 0; i--)
            {
                offSferePiccolaMonsterBonus[i].isOnGround = false;
                offSferePiccolaMonsterBonus[i].isActive = false;
                offSferePiccolaMonsterBonus[i].indexSegment = -1;
                offSferePiccolaMonsterBonus[i].xDistFromSeg = 0;
            }

            switch (livello)
            {
                // Level 1: thirteen spheres and five lanterns. Each sphere loads its own content
                // before PlaceSfere positions and initialises it.
                case 1:
                    sfereBonus = new SferaBonus[13];
                    for (int i = 0; i < sfereBonus.Length; i++)
                    {
                        sfereBonus[i] = new SferaBonus();
                        sfereBonus[i].LoadContent(cm);
                    }

                    PlaceSfere(livello: 1); 

                    lanterna = new Lanterna[5];
                    for (int i = 0; i < lanterna.Length; i++)
                    {
                        lanterna[i] = new Lanterna();
                        lanterna[i].LoadContent(cm);
                    }

                    // Each lantern gets a levelPosition and a world position from LevelPosVectors
                    // before its Init. The levelPosition values rise along the level, from 1.1 to
                    // 1.6 here. Update passes its levelPos to lanterna.Update by reference, so a
                    // lantern can change the caller's value.
                    lanterna[0].levelPosition = 1.1f;
                    lanterna[0].position = LevelPosVectors.L1A_LANTERNA_DOPO_CATACOMBE;
                    lanterna[0].Init(true);
                    
                    lanterna[1].levelPosition = 1.2f;
                    lanterna[1].position = LevelPosVectors.L1A_PRIMA_TORRE;
                    lanterna[1].Init(true);
                    
                    lanterna[2].levelPosition = 1.3f;
                    lanterna[2].position = LevelPosVectors.L1A_PRIMA_DI_MAGO;
                    lanterna[2].Init(true);
                    
                    lanterna[3].levelPosition = 1.5f;
                    lanterna[3].position = LevelPosVectors.L1B_CIMA_COLLINA;
                    lanterna[3].Init(true);
                    
                    lanterna[4].levelPosition = 1.6f;
                    lanterna[4].position = LevelPosVectors.L1B_PRIMA_DI_BOSS;
                    // The value passed to Init here only matters for the first setup; Reset uses
                    // Init(false) for every broken lantern.
                    lanterna[4].Init(false);

                    break;

                // Level 2: twelve spheres, matching the twelve indices PlaceSfere writes, and five
                // lanterns.
                case 2:
                    sfereBonus = new SferaBonus[12];
                    for (int i = 0; i < sfereBonus.Length; i++)
                    {
                        sfereBonus[i] = new SferaBonus();
                        sfereBonus[i].LoadContent(cm);
                    }

                    PlaceSfere(livello: 2);

                    lanterna = new Lanterna[5];
                    for (int i = 0; i < lanterna.Length; i++)
                    {
                        lanterna[i] = new Lanterna();
                        lanterna[i].LoadContent(cm);
                    }

                    lanterna[0].levelPosition = 2.1f;
                    lanterna[0].position = LevelPosVectors.L2A_TORRE_BASE;
                    lanterna[0].Init(true);
                    
                    lanterna[1].levelPosition = 2.2f;
                    lanterna[1].position = LevelPosVectors.L2A_TORRE_MEDIA;
                    lanterna[1].Init(true);
                    
                    lanterna[2].levelPosition = 2.3f;
                    lanterna[2].position = LevelPosVectors.L2A_TORRE_ALTA;
                    lanterna[2].Init(false);
                    
                    lanterna[3].levelPosition = 2.7f;
                    lanterna[3].position = LevelPosVectors.L2C_MONTE_META;
                    lanterna[3].Init(true);
                    
                    lanterna[4].levelPosition = 2.8f;
                    lanterna[4].position = LevelPosVectors.L2C_MONTE_FINE;
                    lanterna[4].Init(false);
                    
                    break;

                // Level 3: thirteen spheres and six lanterns.
                case 3:
                    sfereBonus = new SferaBonus[13];
                    for (int i = 0; i < sfereBonus.Length; i++)
                    {
                        sfereBonus[i] = new SferaBonus();
                        sfereBonus[i].LoadContent(cm);
                    }

                    PlaceSfere(livello: 3);

                    lanterna = new Lanterna[6];
                    for (int i = 0; i < lanterna.Length; i++)
                    {
                        lanterna[i] = new Lanterna();
                        lanterna[i].LoadContent(cm);
                    }

                    lanterna[0].levelPosition = 3.1f;
                    lanterna[0].position = LevelPosVectors.L3A_VULCANO_META;
                    lanterna[0].Init(true);
                    
                    lanterna[1].levelPosition = 3.2f;
                    lanterna[1].position = LevelPosVectors.L3A_VULCANO_META_2;
                    lanterna[1].Init(true);
                    
                    lanterna[2].levelPosition = 3.3f;
                    lanterna[2].position = LevelPosVectors.L3A_VULCANO_FONDO;
                    lanterna[2].Init(true);
                    
                    lanterna[3].levelPosition = 3.6f;
                    lanterna[3].position = LevelPosVectors.L3B_LANDA;
                    lanterna[3].Init(true);
                    
                    lanterna[4].levelPosition = 3.7f;
                    lanterna[4].position = LevelPosVectors.L3B_GROTTA_INIZIO;
                    lanterna[4].Init(true);
                    
                    lanterna[5].levelPosition = 3.8f;
                    lanterna[5].position = LevelPosVectors.L3B_GROTTA_FINE;
                    lanterna[5].Init(false);
                    
                    break;

                // Level 4: ten spheres and five lanterns.
                case 4:
                    sfereBonus = new SferaBonus[10];
                    for (int i = 0; i < sfereBonus.Length; i++)
                    {
                        sfereBonus[i] = new SferaBonus();
                        sfereBonus[i].LoadContent(cm);
                    }

                    PlaceSfere(livello: 4);

                    lanterna = new Lanterna[5];
                    for (int i = 0; i < lanterna.Length; i++)
                    {
                        lanterna[i] = new Lanterna();
                        lanterna[i].LoadContent(cm);
                    }

                    lanterna[0].levelPosition = 4.1f;
                    lanterna[0].position = LevelPosVectors.L4A_GARDEN_META;
                    lanterna[0].Init(true);
                    
                    lanterna[1].levelPosition = 4.2f;
                    lanterna[1].position = LevelPosVectors.L4A_GARDEN_ALTO;
                    lanterna[1].Init(false);
                    
                    lanterna[2].levelPosition = 4.6f;
                    lanterna[2].position = LevelPosVectors.L4B_TEMPIO_META;
                    lanterna[2].Init(true);
                    
                    lanterna[3].levelPosition = 4.7f;
                    lanterna[3].position = LevelPosVectors.L4B_TEMPIO_META_2;
                    lanterna[3].Init(true);
                    
                    lanterna[4].levelPosition = 4.8f;
                    lanterna[4].position = LevelPosVectors.L4B_TEMPIO_FINE;
                    lanterna[4].Init(false);
                    
                    break;

                // Level 5: four spheres and two lanterns.
                case 5:
                    sfereBonus = new SferaBonus[4];
                    for (int i = 0; i < sfereBonus.Length; i++)
                    {
                        sfereBonus[i] = new SferaBonus();
                        sfereBonus[i].LoadContent(cm);
                    }

                    PlaceSfere(livello: 5);

                    lanterna = new Lanterna[2];
                    for (int i = 0; i < lanterna.Length; i++)
                    {
                        lanterna[i] = new Lanterna();
                        lanterna[i].LoadContent(cm);
                    }

                    lanterna[0].levelPosition = 5.1f;
                    lanterna[0].position = LevelPosVectors.L5A_DOPO_DRAGO;
                    lanterna[0].Init(true);
                    
                    lanterna[1].levelPosition = 5.7f;
                    lanterna[1].position = LevelPosVectors.L5B_FINE;
                    lanterna[1].Init(false);

                    break;

                // Level 6: fourteen spheres and eleven lanterns. The first four lantern
                // levelPosition values differ by only 0.02 (6.1, 6.12, 6.14, 6.16).
                case 6:
                    sfereBonus = new SferaBonus[14];
                    for (int i = 0; i < sfereBonus.Length; i++)
                    {
                        sfereBonus[i] = new SferaBonus();
                        sfereBonus[i].LoadContent(cm);
                    }

                    PlaceSfere(livello: 6);

                    lanterna = new Lanterna[11];
                    for (int i = 0; i < lanterna.Length; i++)
                    {
                        lanterna[i] = new Lanterna();
                        lanterna[i].LoadContent(cm);
                    }

                    lanterna[0].levelPosition = 6.1f;
                    lanterna[0].position = LevelPosVectors.L6A_PIANO_1;
                    lanterna[0].Init(true);
                    
                    lanterna[1].levelPosition = 6.12f;
                    lanterna[1].position = LevelPosVectors.L6A_PIANO_2;
                    lanterna[1].Init(true);
                    
                    lanterna[2].levelPosition = 6.14f;
                    lanterna[2].position = LevelPosVectors.L6A_PIANO_3;
                    lanterna[2].Init(true);
                    
                    lanterna[3].levelPosition = 6.16f;
                    lanterna[3].position = LevelPosVectors.L6A_PIANO_4;
                    lanterna[3].Init(true);
                    
                    lanterna[4].levelPosition = 6.2f;
                    lanterna[4].position = LevelPosVectors.L6A_ANTIRAD;
                    lanterna[4].Init(true);
                    
                    lanterna[5].levelPosition = 6.3f;
                    lanterna[5].position = LevelPosVectors.L6A_MAGO;
                    lanterna[5].Init(false);
                    
                    lanterna[6].levelPosition = 6.5f;
                    lanterna[6].position = LevelPosVectors.L6B_SECONDA_ALA_1;
                    lanterna[6].Init(true);
                    
                    lanterna[7].levelPosition = 6.6f;
                    lanterna[7].position = LevelPosVectors.L6B_SECONDA_ALA_2;
                    lanterna[7].Init(true);
                    
                    lanterna[8].levelPosition = 6.65f;
                    lanterna[8].position = LevelPosVectors.L6B_SECONDA_ALA_3;
                    lanterna[8].Init(true);
                    
                    lanterna[9].levelPosition = 6.7f;
                    lanterna[9].position = LevelPosVectors.L6B_TAPPETO;
                    lanterna[9].Init(false);
                    
                    lanterna[10].levelPosition = 6.8f;
                    lanterna[10].position = LevelPosVectors.L6B_SACERDOTE;
                    lanterna[10].Init(true);
                    
                    break;

                // Levels 7 and 8 use empty arrays rather than null, so the loops over sfereBonus
                // and lanterna in Update, Draw, SetUp and Unload run zero times.
                case 7:
                    lanterna = new Lanterna[0];
                    sfereBonus = new SferaBonus[0];
                    break;

                case 8:
                    lanterna = new Lanterna[0];
                    sfereBonus = new SferaBonus[0];
                    break;

                // Unknown level numbers build thirteen spheres with the same built-in layout that
                // Reset's default branch writes.
                default:

                    sfereBonus = new SferaBonus[13];
                    for (int i = 0; i < sfereBonus.Length; i++)
                    {
                        sfereBonus[i] = new SferaBonus();
                        sfereBonus[i].LoadContent(cm);
                    }

                    sfereBonus[0].posToSpawn = new Vector2(146, 342);
                    sfereBonus[0].position = new Vector2(1000, 445);
                    sfereBonus[0].isGreat = true;

                    sfereBonus[1].posToSpawn = new Vector2(2900, 505);
                    sfereBonus[1].position = new Vector2(3250, 240);
                    sfereBonus[1].isGreat = true;

                    sfereBonus[2].posToSpawn = new Vector2(7000, 142);
                    sfereBonus[2].position = new Vector2(7400, 45);
                    sfereBonus[2].isGreat = true;

                    sfereBonus[3].posToSpawn = new Vector2(10080, 280);
                    sfereBonus[3].position = new Vector2(9500, 205);
                    sfereBonus[3].isGreat = true;

                    sfereBonus[4].posToSpawn = new Vector2(11900, 29);
                    sfereBonus[4].position = new Vector2(11703, 0);
                    sfereBonus[4].isGreat = true;

                    sfereBonus[5].posToSpawn = new Vector2(15479, 312);
                    sfereBonus[5].position = new Vector2(14872, 200);
                    sfereBonus[5].isGreat = true;

                    sfereBonus[6].posToSpawn = new Vector2(19581, -509);
                    sfereBonus[6].position = new Vector2(20137, -709);
                    sfereBonus[6].isGreat = true;

                    sfereBonus[7].posToSpawn = new Vector2(22367, -1400);
                    sfereBonus[7].position = new Vector2(23048, -1600);
                    sfereBonus[7].isGreat = true;

                    sfereBonus[8].posToSpawn = new Vector2(8140, 111);
                    sfereBonus[8].position = new Vector2(8600, 60);

                    sfereBonus[9].posToSpawn = new Vector2(12200, 100);
                    sfereBonus[9].position = new Vector2(11200, 80);

                    sfereBonus[10].posToSpawn = new Vector2(17714, -540);
                    sfereBonus[10].position = new Vector2(17500, -540);

                    sfereBonus[11].posToSpawn = new Vector2(546, 382);
                    sfereBonus[11].position = new Vector2(1500, 445);

                    sfereBonus[12].posToSpawn = new Vector2(4120, 482);
                    sfereBonus[12].position = new Vector2(4262, 507);

                    for (int i = 0; i < sfereBonus.Length; i++)
                        sfereBonus[i].Init();

                    break;
            }

            // On Retrogamer difficulty, the lanterns just built are replaced by an empty array, so
            // no lantern is updated, hit or drawn.
            if (diff == Difficulty.Retrogamer)
                lanterna = new Lanterna[0];
        }
        /// <summary>
        /// Raccoglie spazzatura
        /// </summary>
        public void Unload()
        {
            // Releases the level's content. sfereBonus must exist, because its length is read
            // without a null check. A sphere's animation texture is disposed only when both the
            // animation and its texture are set; the slot is cleared afterwards.
            for (int i = sfereBonus.Length - 1; i >= 0; i--)
            {
                if (sfereBonus[i].sprite.Animation != null)
                    if (sfereBonus[i].sprite.Animation.Texture != null)
                        sfereBonus[i].sprite.Animation.Texture.Dispose();
                
                sfereBonus[i] = null;
            }

            // lanterna is created only by Init, so it is tested for null before the same
            // dispose-and-clear pass.
            if (lanterna != null)
            {
                for (int i = lanterna.Length - 1; i >= 0; i--)
                {
                    if (lanterna[i].sprite.Animation != null)
                        if (lanterna[i].sprite.Animation.Texture != null)
                            lanterna[i].sprite.Animation.Texture.Dispose();
                    
                    lanterna[i] = null;
                }
            }

            // Active small spheres are reset and appended to the pool, then both lists are set to
            // null. Init, Reset, Update and Draw read these lists, so the instance cannot serve
            // another level after this.
            for (int i = sferePiccolaMonsterBonus.Count - 1; i >= 0; i--)
            {
                sferePiccolaMonsterBonus[i].isActive = false;
                sferePiccolaMonsterBonus[i].isOnGround = false;
                sferePiccolaMonsterBonus[i].indexSegment = -1;
                offSferePiccolaMonsterBonus.Add(sferePiccolaMonsterBonus[i]);
                sferePiccolaMonsterBonus[i] = null;
                sferePiccolaMonsterBonus.RemoveAt(i);
            }
            sferePiccolaMonsterBonus = null;
            offSferePiccolaMonsterBonus = null;

            sfereBonus = null;

            // The three icon pools have their standing-animation textures disposed when present,
            // and their slots cleared.
            for (int i = bonusArmature.Length - 1; i >= 0; i--)
            {
                if (bonusArmature[i].stareAnimation != null)
                    if (bonusArmature[i].stareAnimation.Texture != null)
                        bonusArmature[i].stareAnimation.Texture.Dispose();
                
                bonusArmature[i] = null;
            }

            for (int i = bonusArmi.Length - 1; i >= 0; i--)
            {
                if (bonusArmi[i].stareAnimation != null)
                    if (bonusArmi[i].stareAnimation.Texture != null)
                        bonusArmi[i].stareAnimation.Texture.Dispose();

                bonusArmi[i] = null;
            }

            for (int i = bonusVari.Length - 1; i >= 0; i--)
            {
                if (bonusVari[i].stareAnimation != null)
                    if (bonusVari[i].stareAnimation.Texture != null)
                        bonusVari[i].stareAnimation.Texture.Dispose();
                
                bonusVari[i] = null;
            }
            
            // The icon list, the implosion animation and the pickup sound are released last. They
            // were created in the constructor, not in Init.
            iconeBonus.Clear();
            iconeBonus = null;

            lampoVestizioneAnimation.Texture.Dispose();
            lampoVestizioneAnimation.Texture = null;
            lampoVestizioneAnimation = null;

            generalBonusSound.Dispose();
            generalBonusSoundInstance.Dispose();
            generalBonusSound = null;
            generalBonusSoundInstance = null;
        }

        /// <summary>
        /// Hides every icon and marks every sphere as inactive and not spawned. Update's trigger
        /// check then spawns each sphere again once Kandar comes within 100 px of its trigger
        /// point. Hidden icons stay in iconeBonus until Update's removal passes drop them.
        /// </summary>
        public void SetUp()
        {
            for (int i = 0; i < iconeBonus.Count; i++)
                iconeBonus[i].isActive = false;

            for (int i = 0; i < sfereBonus.Length; i++)
            {
                sfereBonus[i].isActive = false;
                sfereBonus[i].hasSpawned = false;
            }
        }
        /// <summary>
        /// Aggiorna le icone e le sfere di bonus
        /// </summary>
        /// <param name="gameTime">GameTime del gioco</param>
        /// <param name="kandar">Player Kandar</param>
        /// <param name="levelPos">float: level position indica dove Kandar si trova nel livello</param>
        /// <param name="cine">Cinemation per creare animazioni</param>
        /// <param name="txtToDraw">TextPointDraw per stampare i testi</param>
        /// <param name="grz">GroundTile[] di terreno su cui i bonus appoggiano</param>
        /// <param name="audio">AudioManager per la creazione dei suoni</param>
        /// <param name="levelNumber">int indice livello di gioco</param>
        /// <param name="groundLength">int indice grz.Length</param>
        public void Update(GameTime gameTime, Player kandar, ref float levelPos, Cinemation cine, TextPointDraw txtToDraw, ref GroundTile[] grz, AudioManager audio, int levelNumber, int groundLength)
        {
            // Inactive icons are removed from the list before any lantern or sphere is processed.
            for (int i = 0; i < iconeBonus.Count; i++)
            {
                if (!iconeBonus[i].isActive)
                    iconeBonus.RemoveAt(i);
            }

            // Lanterns are processed only while they are active, intact and not lit. Each frame a
            // lantern first gets an Update with zero damage. Then each non-magic weapon
            // overlapping a non-gold lantern adds a hit. A lantern that breaks is switched off and
            // drops a bonus through AddBonus with wasSferaGreat set to true, the same path a great
            // sphere takes.
            if (lanterna != null)
            {
                for (int i = 0; i < lanterna.Length; i++)
                    if (lanterna[i].isActive && !lanterna[i].isBroken && !lanterna[i].isOn)
                    {
                        // Lanterna
                        lanterna[i].Update(kandar, ref levelPos, cine, audio, 0);

                        // Gold lanterns skip the weapon checks, so weapons cannot break them in
                        // this loop.
                        if (!lanterna[i].isGold)
                        {
                            for (int j = 0; j < kandar.weapons.Count; j++)
                            {
                                if (kandar.weapons[j].HitBox.Intersects(lanterna[i].boundBox) && !kandar.weapons[j].isMagicWeapon)
                                {
                                    // Weapons that are not enemy-passable are consumed on impact.
                                    // Passable weapons stay active and can hit again on later
                                    // frames.
                                    if (!kandar.weapons[j].isEnemyPassable)
                                        kandar.weapons[j].isActive = false;
                                    // Placing the hit flash: start at the hitbox's left edge and
                                    // vertical middle. Example: hitbox (100, 200, 40, 20) gives
                                    // (100, 210). A shot with non-zero directionY moves x to 120
                                    // and y to 200 when directionY is negative, or 220 when
                                    // positive. A horizontal shot with facing 1 that starts left
                                    // of the target moves x to 140, its right edge.
                                    posAnimBull.X = kandar.weapons[j].HitBox.X;
                                    posAnimBull.Y = kandar.weapons[j].HitBox.Y + kandar.weapons[j].HitBox.Height / 2;

                                    if (kandar.weapons[j].directionY != 0)
                                    {
                                        posAnimBull.X += kandar.weapons[j].HitBox.Width / 2;

                                        if (kandar.weapons[j].directionY < 0)
                                            posAnimBull.Y = kandar.weapons[j].HitBox.Y;
                                        else
                                            posAnimBull.Y = kandar.weapons[j].HitBox.Y + kandar.weapons[j].HitBox.Height;
                                    }
                                    else if (kandar.weapons[j].facing == 1)
                                        if (kandar.weapons[j].HitBox.X < lanterna[i].boundBox.X)
                                            posAnimBull.X += kandar.weapons[j].HitBox.Width;

                                    // The flash scale follows the weapon's scale but is capped at
                                    // 1.2. The great-sphere loop caps it at 1.1.
                                    float scale = kandar.weapons[j].scale;
                                    if (scale > 1.2f) scale = 1.2f;

                                    // Weapons attached to Kandar place the flash at the target's
                                    // center instead.
                                    if (kandar.weapons[j].isAttachedToKandar)
                                    {
                                        posAnimBull.X = lanterna[i].boundBox.Center.X;
                                        posAnimBull.Y = lanterna[i].boundBox.Center.Y;
                                    }
                                    cine.Add(kandar.weapons[j].bulletHitAnimation, posAnimBull, kandar.weapons[j].sprite, 1, scale, Color.White, 0);
                                    // Passable weapons play their own passable-hit sound, and only
                                    // if they have one; other weapons use PlayHitSound.
                                    if (kandar.weapons[j].isEnemyPassable) { if (kandar.weapons[j].hitPassableSoundInstance != null) audio.PlaySound(kandar.weapons[j].hitPassableSoundInstance); }
                                    else kandar.weapons[j].PlayHitSound(audio);

                                    // Damage passed to the lantern: 0.2 for passable or magic
                                    // weapons, 2 otherwise. Magic weapons are already excluded by
                                    // the overlap test, so in practice 0.2 applies to passable
                                    // weapons.
                                    lanterna[i].Update(kandar, ref levelPos, cine, audio, (kandar.weapons[j].isEnemyPassable || kandar.weapons[j].isMagicWeapon) ? 0.2f : 2);

                                    if (lanterna[i].isBroken)
                                    {
                                        lanterna[i].isOn = false;
                                        AddBonus(true, false, kandar, lanterna[i].position, levelNumber);
                                    } 
                                }                          
                            }
                        }
                    }
            }

            // Per ogni piccola sfera presente
            for (int i = 0; i < sferePiccolaMonsterBonus.Count; i++)
            {
                // Small monster spheres: only spawned, active ones are moved and can be hit. A
                // sphere that is inactive at the end of its pass is reset and returned to the pool
                // below.
                if (sferePiccolaMonsterBonus[i].hasSpawned && sferePiccolaMonsterBonus[i].isActive)
                {
                    isKandarClose = false;
                    // Si ottimizza il codice: solo se Kandar è vicino si chiamano le funzioni HandleCollision e Update sulla sfera
                    // in questione (questo accade chiaramente solo subito dopo che viene uccisa)
                    if (Math.Abs(kandar.Position.X - sferePiccolaMonsterBonus[i].position.X) < 1500f ||
                        Math.Abs(kandar.Position.Y - sferePiccolaMonsterBonus[i].position.Y) < 1000f)
                        isKandarClose = true;

                    // Ground handling runs every frame, whether or not Kandar is close. The
                    // SferaBonus overload of HandleCollisions keeps a grounded sphere on its
                    // segment and follows moving segments. A sphere that is not on the ground
                    // falls 10 px per frame. Here the check comes before the fall, the reverse of
                    // the order used for great spheres.
                    sferePiccolaMonsterBonus[i].isOnGround = HandleCollisions(sferePiccolaMonsterBonus[i],
                                                                              sferePiccolaMonsterBonus[i].position,
                                                                              sferePiccolaMonsterBonus[i].boundBox,
                                                                              sferePiccolaMonsterBonus[i].Height,
                                                                              grz);

                    if (!sferePiccolaMonsterBonus[i].isOnGround)
                        sferePiccolaMonsterBonus[i].position.Y += 10;
                    
                    if (isKandarClose)
                    {
                        // Weapon hits follow the lantern handling: the same consumption rule,
                        // flash placement with a 1.2 scale cap, choice of sound, and 0.2-or-2
                        // damage.
                        for (int j = 0; j < kandar.weapons.Count; j++)
                        {
                            // Se viene colpita da un arma di Kandar: la comportamento varia a seconda del tipo arma
                            if (kandar.weapons[j].HitBox.Intersects(sferePiccolaMonsterBonus[i].boundBox) &&
                                !kandar.weapons[j].isMagicWeapon &&
                                sferePiccolaMonsterBonus[i].isActive && sferePiccolaMonsterBonus[i].hasSpawned)
                            {
                                if (!kandar.weapons[j].isEnemyPassable)
                                    kandar.weapons[j].isActive = false;
                                posAnimBull.X = kandar.weapons[j].HitBox.X;
                                posAnimBull.Y = kandar.weapons[j].HitBox.Y + kandar.weapons[j].HitBox.Height / 2;

                                if (kandar.weapons[j].directionY != 0)
                                {
                                    posAnimBull.X += kandar.weapons[j].HitBox.Width / 2;

                                    if (kandar.weapons[j].directionY < 0)
                                        posAnimBull.Y = kandar.weapons[j].HitBox.Y;
                                    else
                                        posAnimBull.Y = kandar.weapons[j].HitBox.Y + kandar.weapons[j].HitBox.Height;
                                }
                                else if (kandar.weapons[j].facing == 1)
                                    if (kandar.weapons[j].HitBox.X < sferePiccolaMonsterBonus[i].boundBox.X)
                                        posAnimBull.X += kandar.weapons[j].HitBox.Width;

                                float scale = kandar.weapons[j].scale;
                                if (scale > 1.2f) scale = 1.2f;

                                if (kandar.weapons[j].isAttachedToKandar)
                                {
                                    posAnimBull.X = sferePiccolaMonsterBonus[i].boundBox.Center.X;
                                    posAnimBull.Y = sferePiccolaMonsterBonus[i].boundBox.Center.Y;
                                }
                                cine.Add(kandar.weapons[j].bulletHitAnimation, posAnimBull, kandar.weapons[j].sprite, 1, scale, Color.White, 0);
                                if (kandar.weapons[j].isEnemyPassable) { if (kandar.weapons[j].hitPassableSoundInstance != null) audio.PlaySound(kandar.weapons[j].hitPassableSoundInstance); }
                                else kandar.weapons[j].PlayHitSound(audio);

                                sferePiccolaMonsterBonus[i].Update(cine, audio, (kandar.weapons[j].isEnemyPassable || kandar.weapons[j].isMagicWeapon) ? 0.2f : 2);

                                // A small sphere made inactive by this hit drops its bonus at its
                                // position. Pooled spheres were created with isGreat false, so
                                // this normally goes through AddBonus's small-drop rolls, with
                                // containsWeapon passed as false.
                                if (!sferePiccolaMonsterBonus[i].isActive)
                                {
                                    AddBonus(sferePiccolaMonsterBonus[i].isGreat, false, kandar, sferePiccolaMonsterBonus[i].position, levelNumber);
                                }
                            }
                        }
                    }
                }

                // Se le sfere hanno raggiunto la "HP 0" vengono considerate "non-attive"
                if (!sferePiccolaMonsterBonus[i].isActive)
                {
                    // An inactive small sphere is detached from the ground and moved back to the
                    // pool, where AddSferaPiccolaMonsterBonus can reuse it.
                    sferePiccolaMonsterBonus[i].indexSegment = -1;
                    sferePiccolaMonsterBonus[i].xDistFromSeg = 0;
                    sferePiccolaMonsterBonus[i].isOnGround = false;
                    offSferePiccolaMonsterBonus.Add(sferePiccolaMonsterBonus[i]);
                    sferePiccolaMonsterBonus.RemoveAt(i);
                }
            }

            // Another pass removes inactive icons before effects are processed.
            for (int i = 0; i < iconeBonus.Count; i++)
            {
                if (!iconeBonus[i].isActive)
                    iconeBonus.RemoveAt(i);
            }

            // Icons not yet grounded fall 10 px. The Bonus overload of HandleCollisions then
            // either snaps them onto a segment or leaves them falling. Once grounded, an icon is
            // not checked again, and its own Update runs every frame.
            for (int i = 0; i < iconeBonus.Count; i++)
            {
                // Ogni icona non ancora a terra cade finché non tocca il terreno
                if (!iconeBonus[i].isOnGround)
                {
                    iconeBonus[i].Position.Y = iconeBonus[i].Position.Y + 10;
                    iconeBonus[i].isOnGround = HandleCollisions(iconeBonus[i], iconeBonus[i].Position, iconeBonus[i].HitBox, iconeBonus[i].Height, grz);
                }
                iconeBonus[i].Update(gameTime, kandar);

                // Effetti dei bonus raccolti da Kandar
                if ((iconeBonus[i].isTaken || !iconeBonus[i].isActive) && iconeBonus[i].timeToRest > 0 && iconeBonus[i].effect != 0)
                {
                    // Effect dispatch: an icon's effect is applied once the icon is taken or
                    // inactive, provided timeToRest is still positive and effect is not 0. The
                    // numeric effect code selects the branch, and most branches end by
                    // deactivating the icon.
                    if (iconeBonus[i].effect == 3) // Armature o Prisma mistico 
                    {
                        // Prisms carry effect value 101 or 102; 101 is the value AddBonus starts
                        // the prism icon with. Both grant hasMagicMarble, set a wear value and a
                        // rune index, and empty both mana charges.
                        if (iconeBonus[i].effectValue == 101 || iconeBonus[i].effectValue == 102) // Prismi: Rubino o Smeraldo
                        {
                            audio.PlaySound(generalBonusSoundInstance);
                            kandar.hasMagicMarble = true;

                            if (iconeBonus[i].effectValue == 101) // Rubino
                            {
                                kandar.magicMarbleWear = 1;
                                kandar.switchRuna = 0;
                            }
                            if (iconeBonus[i].effectValue == 102) // Smeraldo
                            {
                                kandar.magicMarbleWear = 2;
                                kandar.switchRuna = 3;
                            }

                            kandar.manaArmourCharged = 0;
                            kandar.manaCharged = 0;

                            s.Clear();
                            s.Append("HOLD SHOT TO INVOKE GODSEND");
                            txtToDraw.Add(s, 1.25f, new Vector2(60, 50), true, 0, 50f, Color.Gold, false, false);

                            iconeBonus[i].isActive = false;
                            return;
                        }
                        else
                        {
                            // armatura seme
                            if (kandar.armourWear != iconeBonus[i].effectValue)
                            {
                                // A different armour value: Kandar switches to it with a sound and
                                // the wear animation, and gets brief invincibility. From then on
                                // AddBonus treats him as armoured.
                                kandar.armourWear = iconeBonus[i].effectValue;
                                audio.PlaySound(kandar.wearArmourSoundInstance);
                                kandar.SwitchArmour();

                                // Armours above 1 are recorded in the first of the three
                                // armourTaken slots that is still -1, stored as the armour value
                                // minus 3. When all three slots are filled, nothing is recorded.
                                // Example: armour 3 with slots -1, -1, -1 leaves 0, -1, -1.
                                if (iconeBonus[i].effectValue > 1) // Vengono aggiunte solo le armature che succederanno a l'armatura base
                                {
                                    if (kandar.armourTaken[0] == -1)
                                        kandar.armourTaken[0] = kandar.armourWear - 3;
                                    else if (kandar.armourTaken[1] == -1)
                                        kandar.armourTaken[1] = kandar.armourWear - 3;
                                    else if (kandar.armourTaken[2] == -1)
                                        kandar.armourTaken[2] = kandar.armourWear - 3;
                                }

                                kandar.sprite.FrameIndex = 0;

                                kandar.isWearingArmour = true;
                                kandar.sprite.PlayAnimation(kandar.wearAnimation);
                                kandar.SetInvincibilityOn(1.5f, 0.002f);
                                // This icon is deactivated, and so is every active armour icon, so
                                // any other armour drop on screen disappears once one is worn.
                                iconeBonus[i].isActive = false;

                                // Distruzione di altre icone
                                foreach (BonusArmature it in bonusArmature)
                                    if (it.isActive)
                                        it.isActive = false;
                            }
                            else
                            {
                                // The same armour again: damaged armour is refilled to maxHPArmor,
                                // while full armour pays 5000 points, doubled to 10000 with the
                                // quadrifoglio. The message text matches the amount paid.
                                if (kandar.HPArmor != kandar.maxHPArmor)
                                {// Armatura rigenerata
                                    kandar.HPArmor = kandar.maxHPArmor;

                                    s.Clear();
                                    s.Append("RECHARGED");
                                    txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Yellow, false, kandar.facing, false);
                                    audio.PlaySound(kandar.wearArmourSoundInstance);
                                }
                                else
                                {// Punti se armatura completa o diamante
                                    kandar.scorePoints += 5000 * (kandar.hasQuadrifoglio ? 2 : 1);

                                    s.Clear();
                                    s.Append(kandar.hasQuadrifoglio ? "+10000" : "+5000");
                                    txtToDraw.Add(s, 2f, iconeBonus[i].Position, 10, Color.Yellow, true, kandar.facing, false);

                                    audio.PlaySound(generalBonusSoundInstance);
                                }

                                // Distruzione di altre icone
                                foreach (BonusArmature it in bonusArmature)
                                    if (it.isActive)
                                        it.isActive = false;
                            }
                        }
                    }

                    // Arma
                    if (iconeBonus[i].effect == 4)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        // A weapon icon sets the weapon Kandar launches and recomputes the mana
                        // charge time. When more than 0.1 mana is already charged, the old maximum
                        // is read before GetTimeToChargeMana changes it, and that old value is
                        // handed to UpdateMana.
                        kandar.weaponToLaunch = iconeBonus[i].effectValue;

                        if (kandar.manaCharged > 0.1f)
                        {
                            float oldMana = kandar.maxManaCharge;
                            kandar.GetTimeToChargeMana();
                            kandar.UpdateMana(oldMana);
                        }
                        else
                            kandar.GetTimeToChargeMana();

                        iconeBonus[i].isActive = false;
                    }

                    // Punti: Maschera / Pergamena
                    if (iconeBonus[i].effect == 5)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        // Points: effectValue, doubled with the quadrifoglio. For example, an icon
                        // worth 500 adds 1000 and shows +1000.
                        kandar.scorePoints += iconeBonus[i].effectValue * (kandar.hasQuadrifoglio ? 2 : 1);

                        s.Clear();
                        s.Append(kandar.hasQuadrifoglio ? "+" + (iconeBonus[i].effectValue * 2) : "+" + iconeBonus[i].effectValue);
                        txtToDraw.Add(s, 2f, iconeBonus[i].Position, 10, Color.Yellow, true, kandar.facing, false);
                        iconeBonus[i].isActive = false;
                    }

                    // FamiglioDraghetto
                    if (iconeBonus[i].effect == 6)
                    {
                        audio.PlaySound(generalBonusSoundInstance);

                        // The dragon familiar is enabled with an appear animation placed 40 + 70 ×
                        // -direction px from Kandar's x and 10 px above him. Direction 1 gives x -
                        // 30; direction -1 gives x + 110. If the familiar is already active, the
                        // icon pays points instead, with the same doubling.
                        if (!kandar.FamiglioDraghetto.isActive)
                        {
                            kandar.FamiglioDraghetto.isActive = true;
                            cine.Add(kandar.FamiglioDraghetto.AppearAnimation, 
                                new Vector2(kandar.Position.X + 40 + 70 * -kandar.direction, kandar.Position.Y - 10),
                                kandar.FamiglioDraghetto.sprite, kandar.facing, 1, Color.White, 0);
                        }
                        else
                        {
                            kandar.scorePoints += iconeBonus[i].effectValue * (kandar.hasQuadrifoglio ? 2 : 1);
                            s.Clear();
                            s.Append(kandar.hasQuadrifoglio ? "+" + (iconeBonus[i].effectValue * 2) : "+" + iconeBonus[i].effectValue);
                            txtToDraw.Add(s, 2f, iconeBonus[i].Position, 10, Color.YellowGreen, true, kandar.facing, false);

                        }

                        iconeBonus[i].isActive = false;
                    }

                    // 1UP
                    if (iconeBonus[i].effect == 7)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.lives++;

                        s.Clear();
                        s.Append("1UP");
                        txtToDraw.Add(s, 2f, iconeBonus[i].Position, 10, Color.White, false, kandar.facing, false);

                        iconeBonus[i].isActive = false;
                    }

                    // Vita
                    if (iconeBonus[i].effect == 8)
                    {
                        audio.PlaySound(generalBonusSoundInstance);

                        // A life icon adds one armour point only while armour is worn, and the
                        // result is clamped to maxHPArmor. With no armour, it only shows the HP+
                        // message.
                        if (kandar.armourWear > 0)
                            kandar.HPArmor += 1;
                        else
                        {
                            s.Clear();
                            s.Append("HP+");
                            txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Azure, false, kandar.facing, false);
                        }

                        if (kandar.HPArmor > kandar.maxHPArmor)
                            kandar.HPArmor = kandar.maxHPArmor;

                        iconeBonus[i].isActive = false;
                    }

                    // Talismano
                    if (iconeBonus[i].effect == 9)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        // The talisman clears countdownAfterTalismano and sets hasTalismano, which
                        // changes the choices made in GetAlternatePowerUps. It recomputes the mana
                        // charge time with the same old-maximum handling as the weapon icon.
                        countdownAfterTalismano = 0;
                        kandar.hasTalismano = true;

                        if (kandar.manaCharged > 0.1f)
                        {
                            float oldMana = kandar.maxManaCharge;
                            kandar.GetTimeToChargeMana();
                            kandar.UpdateMana(oldMana);
                        }
                        else
                            kandar.GetTimeToChargeMana();
                        
                        iconeBonus[i].isActive = false;
                    }

                    // Gold shield
                    if (iconeBonus[i].effect == 10)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        // Shields replace one another: taking one clears the other two flags. The
                        // gold and silver pickups also restart their timers; the bronze pickup
                        // resets no timer here.
                        kandar.hasSilverShield = false;
                        kandar.hasBronzeShield = false;
                        kandar.hasGoldShield = true;
                        kandar.timeGoldShield = 0;

                        s.Clear();
                        s.Append("HP+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 10, Color.Azure, false, kandar.facing, false);

                        iconeBonus[i].isActive = false;
                    }

                    // Silver shield
                    if (iconeBonus[i].effect == 11)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.hasBronzeShield = false;
                        kandar.hasGoldShield = false;
                        kandar.hasSilverShield = true;
                        kandar.timeSilverShield = 0;

                        s.Clear();
                        s.Append("HP+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Azure, false, kandar.facing, false);

                        iconeBonus[i].isActive = false;
                    }

                    // Bronze shield
                    if (iconeBonus[i].effect == 12)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.hasSilverShield = false;
                        kandar.hasGoldShield = false;
                        kandar.hasBronzeShield = true;

                        s.Clear();
                        s.Append("HP+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Azure, false, kandar.facing, false);

                        iconeBonus[i].isActive = false;
                    }

                    // RedRing
                    if (iconeBonus[i].effect == 13)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        // Each ring sets its flag and restarts the matching bonus timer. AddBonus
                        // checks these three ring flags before offering a ring.
                        kandar.hasRedRing = true;
                        kandar.timeBonusShoot = 0;

                        s.Clear();
                        s.Append("DAMAGE+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Azure, false, kandar.facing, false);

                        iconeBonus[i].isActive = false;
                    }

                    // CyanRing
                    if (iconeBonus[i].effect == 14)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.hasCyanRing = true;
                        kandar.timeBonusSpeed = 0;

                        s.Clear();
                        s.Append("SPEED+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Azure, false, kandar.facing, false);

                        iconeBonus[i].isActive = false;
                    }

                    // GreenRing
                    if (iconeBonus[i].effect == 15)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.hasGreenRing = true;
                        kandar.timeBonusJump = 0;

                        s.Clear();
                        s.Append("JUMP+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Azure, false, kandar.facing, false);

                        iconeBonus[i].isActive = false;
                    }

                    // FamiglioGazza
                    if (iconeBonus[i].effect == 16)
                    {
                        audio.PlaySound(generalBonusSoundInstance);

                        if (!kandar.FamiglioGazza.isActive)
                        {
                            kandar.FamiglioGazza.isActive = true;
                            cine.Add(kandar.FamiglioGazza.AppearAnimation, 
                                new Vector2(kandar.Position.X + 40 + 70 * -kandar.direction, kandar.Position.Y - 10),
                                kandar.FamiglioDraghetto.sprite, kandar.facing, 1, Color.White, 0);
                        }
                        else
                        {
                            kandar.scorePoints += iconeBonus[i].effectValue * (kandar.hasQuadrifoglio ? 2 : 1);
                            s.Clear();
                            s.Append(kandar.hasQuadrifoglio ? "+" + (iconeBonus[i].effectValue * 2) : "+" + iconeBonus[i].effectValue);
                            txtToDraw.Add(s, 2f, iconeBonus[i].Position, 10, Color.YellowGreen, true, kandar.facing, false);
                        }
                        iconeBonus[i].isActive = false;
                    }

                    // Continue+
                    if (iconeBonus[i].effect == 17)
                    {
                        // Continue+ only shows its text and plays the sound; nothing else changes
                        // in this class.
                        audio.PlaySound(generalBonusSoundInstance);

                        s.Clear();
                        s.Append("CONTINUE+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.White, false, kandar.facing, false); 

                        iconeBonus[i].isActive = false;
                    }

                    // Silver cintura
                    if (iconeBonus[i].effect == 18)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        // The belt, gyroscope, hourglass and quadrifoglio pickups only set a flag
                        // on Kandar and show a message. The belt and gyroscope flags steer
                        // GetAlternatePowerUps; the quadrifoglio doubles later point rewards and
                        // blocks the belt drop in AddBonus.
                        kandar.hasCintura = true;

                        s.Clear();
                        s.Append("SILVER+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.White, false, kandar.facing, false); 

                        iconeBonus[i].isActive = false;
                    }

                    // Giroscopio
                    if (iconeBonus[i].effect == 19)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.hasGiroScopio = true;

                        s.Clear();
                        s.Append("EXTEND+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.White, false, kandar.facing, false); 

                        iconeBonus[i].isActive = false;
                    }

                    // Clessidra
                    if (iconeBonus[i].effect == 20)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.hasClessidra = true;

                        s.Clear();
                        s.Append("TIME+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.White, false, kandar.facing, false); 

                        iconeBonus[i].isActive = false;
                    }

                    // Quadrifoglio
                    if (iconeBonus[i].effect == 21)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        kandar.hasQuadrifoglio = true;

                        s.Clear();
                        s.Append("POINTS+");
                        txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.White, false, kandar.facing, false); 

                        iconeBonus[i].isActive = false;
                    }

                    // SmartBomb
                    if (iconeBonus[i].effect == 22)
                    {
                        // The smart bomb only raises kandar.isInSmartBomb and plays the sound.
                        kandar.isInSmartBomb = true;
                        audio.PlaySound(generalBonusSoundInstance);
                        iconeBonus[i].isActive = false;
                    }

                    // Bonus di invincibilità: Zoccolo, Trappola per Tuoni
                    if (iconeBonus[i].effect == 23)
                    {
                        audio.PlaySound(generalBonusSoundInstance);
                        // The invincibility duration comes from the icon's effectValue.
                        kandar.SetInvincibilityOn(iconeBonus[i].effectValue, 0.1f);
                        iconeBonus[i].isActive = false;
                    }

                    // Cornucopia: una sola volta
                    if (iconeBonus[i].effect == 24)
                    {
                        // The cornucopia applies only once. If Kandar already has it, the icon is
                        // left active and unchanged.
                        if (!kandar.hasCornucopia)
                        {
                            audio.PlaySound(generalBonusSoundInstance);
                            kandar.hasCornucopia = true;

                            s.Clear();
                            s.Append("BONUS+");
                            txtToDraw.Add(s, 1.25f, iconeBonus[i].Position, 20f, Color.Yellow, false, kandar.facing, false); 
                            
                            iconeBonus[i].isActive = false;
                        }
                    }
                }
            }
            

            // Verifica se Kandar sta avvicinandosi ad una sfera, in questo caso deve apparire
            for (int i = 0; i < sfereBonus.Length; i++)
            {
                // Spawn trigger: a sphere not yet spawned appears when Kandar is within 100 px of
                // posToSpawn on both axes. Example: with trigger (146, 342) and Kandar at (200,
                // 300), the gaps are 54 and 42, so it spawns; at (260, 300) the x gap of 114 is
                // too large.
                if (Math.Abs(kandar.Position.X - sfereBonus[i].posToSpawn.X) < 100f
                    && Math.Abs(kandar.Position.Y - sfereBonus[i].posToSpawn.Y) < 100f && !sfereBonus[i].hasSpawned)
                {
                    // A great sphere also starts the implosion animation, 127 px right of and 120
                    // px below the sphere's position.
                    if (sfereBonus[i].isGreat)
                        // L'animazione di implosione viene fatta partire contemporaneamente allo spawn
                        cine.Add(lampoVestizioneAnimation, new Vector2(sfereBonus[i].position.X + 127, sfereBonus[i].position.Y + 120), sprite, kandar.facing, 1, Color.White, 0);

                    sfereBonus[i].Spawn(audio);
                }

                // Aggiornamento se la sfera è presente
                if (sfereBonus[i].hasSpawned && sfereBonus[i].isActive)
                {
                    isKandarClose = false;
                    // Si ottimizza il codice: solo se Kandar è vicino si chiamano le funzioni HandleCollision e Update sulla sfera
                    // in questione
                    if (Math.Abs(kandar.Position.X - sfereBonus[i].position.X) < 1500f ||
                        Math.Abs(kandar.Position.Y - sfereBonus[i].position.Y) < 1000f)
                        isKandarClose = true;

                    // A great sphere falls 10 px per frame and tests for ground until it lands.
                    // Once isOnGround is true, HandleCollisions is no longer called for it here,
                    // so unlike small spheres it does not ride moving segments.
                    if (!sfereBonus[i].isOnGround)
                    {
                        sfereBonus[i].position.Y += 10;
                        sfereBonus[i].isOnGround = HandleCollisions(sfereBonus[i],
                                                                    sfereBonus[i].position,
                                                                    sfereBonus[i].boundBox,
                                                                    sfereBonus[i].Height,
                                                                    grz);
                    }

                    // Se Kandar è vicino alla sfera, rimaniamo in ascolto se la sfera ha delle collisioni
                    if (isKandarClose)
                    {
                        // Weapon hits are handled as for lanterns and small spheres, except that
                        // the flash scale is capped at 1.1.
                        for (int j = 0; j < kandar.weapons.Count; j++)
                        {
                            // Se viene colpita da un arma di Kandar: la comportamento varia a seconda del tipo arma
                            if (kandar.weapons[j].HitBox.Intersects(sfereBonus[i].boundBox) && !kandar.weapons[j].isMagicWeapon && sfereBonus[i].hasSpawned && sfereBonus[i].isActive)
                            {
                                if (!kandar.weapons[j].isEnemyPassable)
                                    kandar.weapons[j].isActive = false;
                                posAnimBull.X = kandar.weapons[j].HitBox.X;
                                posAnimBull.Y = kandar.weapons[j].HitBox.Y + kandar.weapons[j].HitBox.Height / 2;

                                if (kandar.weapons[j].directionY != 0)
                                {
                                    posAnimBull.X += kandar.weapons[j].HitBox.Width / 2;

                                    if (kandar.weapons[j].directionY < 0)
                                        posAnimBull.Y = kandar.weapons[j].HitBox.Y;
                                    else
                                        posAnimBull.Y = kandar.weapons[j].HitBox.Y + kandar.weapons[j].HitBox.Height;
                                }
                                else if (kandar.weapons[j].facing == 1)
                                    if (kandar.weapons[j].HitBox.X < sfereBonus[i].boundBox.X)
                                        posAnimBull.X += kandar.weapons[j].HitBox.Width;

                                float scale = kandar.weapons[j].scale;
                                if (scale > 1.1f) scale = 1.1f;

                                if (kandar.weapons[j].isAttachedToKandar)
                                {
                                    posAnimBull.X = sfereBonus[i].boundBox.Center.X;
                                    posAnimBull.Y = sfereBonus[i].boundBox.Center.Y;
                                }
                                cine.Add(kandar.weapons[j].bulletHitAnimation, posAnimBull, kandar.weapons[j].sprite, 1, scale, Color.White, 0);
                                if (kandar.weapons[j].isEnemyPassable) { if (kandar.weapons[j].hitPassableSoundInstance != null) audio.PlaySound(kandar.weapons[j].hitPassableSoundInstance); }
                                else kandar.weapons[j].PlayHitSound(audio);

                                sfereBonus[i].Update(cine, audio, (kandar.weapons[j].isEnemyPassable || kandar.weapons[j].isMagicWeapon) ? 0.2f : 2);

                                if (!sfereBonus[i].isActive)
                                {
                                    // A broken great sphere passes both its isGreat and its
                                    // containsWeapon flags to AddBonus, at the sphere's position.
                                    AddBonus(sfereBonus[i].isGreat, sfereBonus[i].containsWeapon, kandar, sfereBonus[i].position, levelNumber);
                                }
                            } 
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Richiamato per aggiungere una sfere di bonus Piccola: droppata a seguito dell'uccisione di un mostro
        /// </summary>
        /// <param name="posToPlace">Vector2 posizione in cui la sfera deve aggettarsi</param>
        public void AddSferaPiccolaMonsterBonus(Vector2 posToPlace)
        {
            // Takes the first pooled sphere if one is left; with an empty pool the kill drops no
            // sphere. The sphere starts spawned and active at posToPlace with HP 16 and status 4,
            // and falls from there in Update. It has a 1-in-10 chance (r.Next(10) == 1) of being
            // flagged as carrying a weapon. getAnimations is called after all fields are set.
            if (offSferePiccolaMonsterBonus.Count > 0)
            {// Rispristiniamo la pallina, settando gli attributi della sfera off a quelli a cui devono corrispondere, e poi
                // rimuoviamola dalla lista delle palline "off" e aggiungiamola a quella delle attive

                offSferePiccolaMonsterBonus[0].isActive = true;
                offSferePiccolaMonsterBonus[0].indexSegment = -1;
                offSferePiccolaMonsterBonus[0].isOnGround = false;
                offSferePiccolaMonsterBonus[0].HP = 16;
                offSferePiccolaMonsterBonus[0].status = 4;
                offSferePiccolaMonsterBonus[0].hasSpawned = true;
                offSferePiccolaMonsterBonus[0].posToSpawn = posToPlace;
                offSferePiccolaMonsterBonus[0].position = posToPlace;
                offSferePiccolaMonsterBonus[0].containsWeapon = r.Next(10) == 1;
                offSferePiccolaMonsterBonus[0].getAnimations();

                // The same object moves from the front of the pool to the end of the active list.
                sferePiccolaMonsterBonus.Add(offSferePiccolaMonsterBonus[0]);
                offSferePiccolaMonsterBonus.RemoveAt(0);
            }
        }
        /// <summary>
        /// Richiamato per inserire una nuova icona nella lista delle icone
        /// </summary>
        /// <param name="wasSferaGreat">bool indica se la sfera era grande</param>
        /// <param name="containsWeapon">bool indica se l'item conteneva un'arma</param>
        /// <param name="kandar">Player Kandar</param>
        /// <param name="pos">Vector2 della posizione in cui appare l'item</param>
        /// <param name="levelNumber">int indice livello di gioco</param>
        public void AddBonus(bool wasSferaGreat, bool containsWeapon, Player kandar, Vector2 pos, int levelNumber)
        {
            // Great drops: with no armour, Kandar gets the seed armour icon 50 px to the right.
            // With armour 1 and no magic marble, he gets the prism (value 101) 100 px to the
            // right, for example x 1000 becomes 1100. With higher armour or the marble, the choice
            // passes to GetAlternatePowerUps. Every path goes through a free armour slot, so when
            // both armour slots are active nothing drops.
            if (wasSferaGreat)
            {
                // Armatura
                if (kandar.armourWear == 0)
                {   // Inserimento tra la armatura "seme" se kandar non ne ha
                    for (int i = 0; i < bonusArmature.Length; i++)
                    {
                        if (!bonusArmature[i].isActive)
                        {
                            pos.X += 50;
                            bonusArmature[i].StartUp(1, pos);

                            bonusArmature[i].isActive = true;
                            iconeBonus.Add(bonusArmature[i]);
                            return;
                        }
                    }
                }
                else if (kandar.armourWear >= 1)
                {   // Se Kandar ha solo l'armatura base viene inserito il prisma, altrimenti un power-up alternativo
                    for (int i = 0; i < bonusArmature.Length; i++)
                    {
                        if (!bonusArmature[i].isActive)
                        {
                            pos.X += 50;

                            int armatura = 101;
                            if (kandar.armourWear > 1 || kandar.hasMagicMarble)
                            { // Tutto il resto sono power-ups alternativi
                                GetAlternatePowerUps(kandar, pos, levelNumber);
                                return;
                            }
                            else
                                pos.X += 50;
                            bonusArmature[i].StartUp(armatura, pos);

                            bonusArmature[i].isActive = true;
                            iconeBonus.Add(bonusArmature[i]);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Small drops roll in sequence, with a fresh draw each time. A weapon is chosen
                // when the sphere carries one or on 1 in 15. Otherwise a miscellaneous icon on 1
                // in 6, otherwise the belt on 1 in 6, otherwise a ring on 1 in 4, otherwise the
                // value-4 icon on 1 in 50 or else the value-5 icon. Without containsWeapon, that
                // is about 6.7%, 15.6%, 13.0%, 16.2%, 1.0% and 47.6%.
                if (containsWeapon || r.Next(15) == 1)
                {// Armi
                    for (int i = 0; i < bonusArmi.Length; i++)
                    {
                        if (!bonusArmi[i].isActive)
                        {
                            pos.X += 25;

                            // GetRandomWeapon's upper bound is exclusive, so the weapon value is
                            // 1, 2 or 3. It differs from the weapon Kandar currently launches when
                            // that weapon is in 1..3.
                            int arma = GetRandomWeapon(kandar.weaponToLaunch, 1, 4);
                            bonusArmi[i].StartUp(arma, pos);

                            bonusArmi[i].isActive = true;
                            iconeBonus.Add(bonusArmi[i]);
                            return;
                        }
                    }
                }
                else if (r.Next(6) == 1)
                {// Balestra - removed
                    for (int i = 0; i < bonusVari.Length; i++)
                    {
                        if (!bonusVari[i].isActive)
                        {
                            // When Kandar wears armour but its HP is at or below 0, the
                            // miscellaneous drop is the value-5 icon; otherwise it is a value from
                            // 0 to 2.
                            if (kandar.armourWear >= 1 && kandar.HPArmor <= 0) // icona per piastrine armatura
                                bonusVari[i].StartUp(5, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);
                            else
                                bonusVari[i].StartUp(r.Next(0, 3), pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);
                            
                            bonusVari[i].isActive = true;
                            iconeBonus.Add(bonusVari[i]);
                            return;
                        }
                    }
                }
                else if (r.Next(6) == 1)
                {// Silver Cintura
                    // If the quadrifoglio is already owned, the belt roll gives a random 0..2
                    // miscellaneous icon instead.
                    if (!kandar.hasQuadrifoglio)
                    {
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                bonusVari[i].StartUp(18, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                bonusVari[i].StartUp(r.Next(0, 3), pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                }
                else if (r.Next(4) == 1)
                {// Ring - 25%
                    // Ring choice for each free slot: owning no ring gives a random value from 10,
                    // 11 and 12. Otherwise the value is 10 while the red ring is missing, else 11
                    // while cyan is missing, else 12 while green is missing. With all three owned,
                    // the loop ends without a drop.
                    for (int i = 0; i < bonusVari.Length; i++)
                    {
                        if (!kandar.hasRedRing && !kandar.hasGreenRing && !kandar.hasCyanRing)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                bonusVari[i].StartUp(r.Next(10, 13), pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);
                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }

                        if (!kandar.hasRedRing)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                bonusVari[i].StartUp(10, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);
                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }

                        if (!kandar.hasCyanRing)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                bonusVari[i].StartUp(11, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);
                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }

                        if (!kandar.hasGreenRing)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                bonusVari[i].StartUp(12, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);
                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Famiglio
                    if (r.Next(50) == 1)
                    {
                        // 1 in 50 of these rolls gives the value-4 icon. The rest give the value-5
                        // icon with its extra flag set, 25 px to the right.
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                bonusVari[i].StartUp(4, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);
                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                pos.X += 25;
                                bonusVari[i].StartUp(5, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, true, kandar.lives);
                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Richiamata per scegliere un'alternativa ai powerups (in caso di armatura high-level).
        /// </summary>
        /// <param name="kandar"></param>
        /// <param name="pos"></param>
        /// <param name="levelNumber"></param>
        void GetAlternatePowerUps(Player kandar, Vector2 pos, int levelNumber)
        {
            // Impregnatura: viene prima di tutto rilasciata se Kandar ha armatura high level e non prodotti magici, altrimenti
            // procede regolarmente
            if (!kandar.hasTalismano && kandar.armourWear > 1)
            {
                // Without the talisman and with armour above 1, the value-6 icon comes first, 50
                // px to the right, and the counters are not touched.
                for (int i = 0; i < bonusVari.Length; i++)
                {
                    if (!bonusVari[i].isActive)
                    {
                        pos.X += 50;
                        bonusVari[i].StartUp(6, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                        bonusVari[i].isActive = true;
                        iconeBonus.Add(bonusVari[i]);
                        return;
                    }
                }
            }
            else if (kandar.hasTalismano && kandar.armourWear > 1 && levelNumber == 6)
            {
                // On level 6 with the talisman, armour is given only when the first recorded
                // armour equals the first value of sequenzaStoneRune; otherwise this drop produces
                // nothing.
                if (kandar.armourTaken[0] == sequenzaStoneRune[0])
                    GetArmatura(kandar, pos);
            }
            else
            {
                // Fallback path: the counter rises on each call, and countdownAfterTalismano rises
                // too while Kandar holds the talisman. A pick from 0..5 chooses the bonus, but on
                // the second call since the last reset the pick is forced to 6, which goes to the
                // armour branch. Example: first call, counter 1, pick 4 gives the value-15 icon if
                // the belt is missing; second call, counter 2, armour.
                countdownToGiveArmors++;
                if (kandar.hasTalismano)
                    countdownAfterTalismano++;

                int randomBonus = r.Next(0, 6);

                if (countdownToGiveArmors >= 2 && kandar.hasCintura && !kandar.hasGiroScopio)
                {
                    randomBonus = 6;
                }

                // The counter is reset here as well as in GetArmatura, so the forced armour starts
                // a new count.
                if (countdownToGiveArmors >= 2)
                {
                    countdownToGiveArmors = 0;
                    randomBonus = 6;
                }

                // Picks 0, 1 and 2 offer the value-7, value-8 and value-9 icons only when Kandar
                // holds no shield at all; with any shield they give armour instead.
                if (randomBonus == 0)
                { // Scudo d'Oro
                    if ((kandar.hasGoldShield || kandar.hasBronzeShield || kandar.hasSilverShield))
                    {
                        GetArmatura(kandar, pos);
                    }
                    else
                    {
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                pos.X += 50;
                                bonusVari[i].StartUp(7, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                }
                else if (randomBonus == 1) // Scudo d'Argento
                {
                    if ((kandar.hasGoldShield || kandar.hasBronzeShield || kandar.hasSilverShield))
                    {
                        GetArmatura(kandar, pos);
                    }
                    else
                    {
                        // Scudo d'Argento
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                pos.X += 50;
                                bonusVari[i].StartUp(8, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                }
                else if (randomBonus == 2) // Scudo di Bronzo
                {
                    if ((kandar.hasGoldShield || kandar.hasBronzeShield || kandar.hasSilverShield))
                    {
                        GetArmatura(kandar, pos);
                    }
                    else
                    {
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                pos.X += 50;
                                bonusVari[i].StartUp(9, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                }
                else if (randomBonus == 3) // Vita o Armatura
                {
                    // Pick 3 gives the value-16 icon when armour is above 1, the belt is owned and
                    // the gyroscope is not; otherwise it gives armour.
                    if (kandar.armourWear > 1 && !kandar.hasGiroScopio && kandar.hasCintura)
                    { // Ha diritto per la prossima armatura (es:Cintura appena presa)
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                pos.X += 50;
                                bonusVari[i].StartUp(16, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                    else
                        GetArmatura(kandar, pos);
                }
                else if (randomBonus == 4) // Cintura o Famiglio
                {
                    // Pick 4 gives the value-15 icon while the belt is missing and armour once it
                    // is owned. Pick 5 and the forced 6 go straight to armour.
                    if (kandar.hasCintura)
                    {
                        GetArmatura(kandar, pos);
                    }
                    else
                    {
                        for (int i = 0; i < bonusVari.Length; i++)
                        {
                            if (!bonusVari[i].isActive)
                            {
                                pos.X += 50;
                                bonusVari[i].StartUp(15, pos, kandar.hasQuadrifoglio, kandar.FamiglioDraghetto.isActive, kandar.FamiglioGazza.isActive, false, kandar.lives);

                                bonusVari[i].isActive = true;
                                iconeBonus.Add(bonusVari[i]);
                                return;
                            }
                        }
                    }
                }
                else
                {// Armatura
                    GetArmatura(kandar, pos);
                }
            }
        }
        /// <summary>
        /// Funzione richiamata per inserire un'armatura casuale tra le icone
        /// </summary>
        /// <param name="kandar"></param>
        /// <param name="pos"></param>
        void GetArmatura(Player kandar, Vector2 pos)
        {
            // Only the first armour slot is used: setting i to the array length ends the loop
            // after one pass. The slot is restarted at pos, with no offset, using 2 or 3 from
            // GetRandomArmour and without looking at isActive. It is added to iconeBonus and the
            // armour countdown is cleared.
            for (int i = 0; i < bonusArmature.Length; i++)
            {
                bonusArmature[i].StartUp(GetRandomArmour(kandar.armourTaken, kandar.armourWear, 2, 3), pos);
                bonusArmature[i].isActive = true;
                iconeBonus.Add(bonusArmature[i]);
                i = bonusArmature.Length;
                countdownToGiveArmors = 0;
            }
        }
        /// <summary>
        /// Restituisce un'armatura casuale compresa tra min e max
        /// </summary>
        /// <param name="armourTaken"> int[] di interi ad indicare il counter delle armature già prese </param>
        /// <param name="kandarWear">  int interi ad indicare l'armatura indossata da Kandar </param>
        /// <param name="min">         int indice minimo dell'armatura distribuibile </param>
        /// <param name="max">         int indice massimo dell'armatura distribuibile </param>
        /// <returns></returns>
        int GetRandomArmour(int[] armourTaken, int kandarWear, int min, int max)
        {
            // Nuovo sorteggio
            return r.Next(min, max + 1);
        }
        /// <summary>
        /// Nell'eventualità di arma randomica, Kandar ne aveva una fissa, con questa funzione se ne otterrà una a caso ma che non ricada
        /// nelle casistiche di quella già presente
        /// </summary>
        /// <param name="actualWeapon"> int indicante l'arma presente </param>
        /// <param name="min">          int indicante l'arma minima riscontrabile </param>
        /// <param name="max">          int indicante l'arma massima riscontrabile </param>
        /// <returns></returns>
        int GetRandomWeapon(int actualWeapon, int min, int max)
        {
            // Draws from min to max - 1, because Random.Next excludes max. A draw equal to the
            // current weapon steps to the next value, wrapping 3 to 1. Example: current 3, draw 3,
            // becomes 4, then wraps to 1. With the (1, 4) used here, the result differs from any
            // current weapon in 1..3.
            int weaponToReturn = r.Next(min, max);
            if (weaponToReturn == actualWeapon)
            {
                weaponToReturn++;
                if (weaponToReturn > 3) weaponToReturn = 1;
            }

            return weaponToReturn;
        }

        /// <summary>
        /// Lands a falling icon on the ground. Walkable segments (not killing, walkable, not
        /// blocking upward) that overlap the box horizontally are tested in order. The first one
        /// that fits sets Position.Y so the box sits on it, records its index and distance, and
        /// returns true. The query is deferred and scans the whole ground array on each call.
        /// </summary>
        public bool HandleCollisions(Bonus bonus, Vector2 s, Rectangle b, int height, GroundTile[] ground)
        {
            const int off = 25;
            var localGround = from GroundTile u in ground
                              where u.isKillingPlayer == false && u.cannotWalk == false && u.blocksUp == false
                              && (((u.pointA.X >= b.X) && (u.pointA.X <= b.X + b.Width) || (u.pointA.X <= b.X) && (u.pointB.X >= b.X + b.Width)
                              || (u.pointB.X <= b.X + b.Width) && (u.pointB.X >= b.X)))
                              select u;

            foreach (GroundTile grd in localGround)
            {
                // Segment slope and the ground height under the box's left edge. Example: A (0,
                // 500) and B (200, 400) give m = -0.5; with b.X 100 the ground is at 450, so a
                // bottom between 425 and 475 passes the rounded ±25 test.
                float m = (grd.pointB.Y - grd.pointA.Y) / (grd.pointB.X - grd.pointA.X);

                if (((b.Bottom >= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) && b.Bottom <= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) + off) ||
                    (b.Bottom <= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) && b.Bottom >= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) - off)))
                {
                    // Horizontal fit: the box may overhang the left end only on gentle slopes (|m|
                    // at most 0.5), with its right edge inside the segment. It may also overhang
                    // the right end, or lie fully inside.
                    if ((b.X < grd.pointA.X && Math.Abs(m) <= 0.5f && b.X + b.Width > grd.pointA.X && b.X + b.Width <= grd.pointB.X) ||
                        (b.X >= grd.pointA.X && b.X <= grd.pointB.X && b.X + b.Width >= grd.pointB.X) ||
                        (b.X >= grd.pointA.X && b.X + b.Width <= grd.pointB.X))
                    {
                        // The unrounded height is used for placement; for example, ground 450 and
                        // height 40 give Position.Y 410. The stored distance is pointA.X minus the
                        // icon's X, the reverse of the sphere overload.
                        bonus.Position.Y = grd.pointA.Y + m * (b.X - grd.pointA.X) - height;

                        bonus.indexSegment = grd.index;
                        bonus.xDistFromSeg = grd.pointA.X - bonus.Position.X;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sphere version, which also tracks moving ground. A grounded sphere whose segment index
        /// is from 0 to ground.Length - 2 rides that segment. If the segment is switched off, the
        /// sphere detaches and the false result lets it fall. Otherwise x is pointA.X plus the
        /// stored distance and y follows the segment line. A grounded sphere without such an index
        /// stays grounded without a scan.
        /// </summary>
        public bool HandleCollisions(SferaBonus sfera, Vector2 s, Rectangle b, int height, GroundTile[] ground)
        {
            const int off = 25;

            // Viene scorso l'array solo per il terreno mobile
            if (sfera.isOnGround && sfera.indexSegment < ground.Length - 1 && sfera.indexSegment > -1)
            {
                if (ground[sfera.indexSegment].isOff)
                {
                    sfera.indexSegment = -1;
                    sfera.xDistFromSeg = 0;
                    return false;
                }

                // Example: a segment from (300, 500) to (500, 500) with xDistFromSeg 40 puts the
                // sphere at x 340. If the segment moves 20 px right, the sphere moves to 360.
                float m = (ground[sfera.indexSegment].pointB.Y - ground[sfera.indexSegment].pointA.Y) / (ground[sfera.indexSegment].pointB.X - ground[sfera.indexSegment].pointA.X);

                sfera.position.X = ground[sfera.indexSegment].pointA.X + sfera.xDistFromSeg;
                sfera.position.Y = ground[sfera.indexSegment].pointA.Y + m * (b.X - ground[sfera.indexSegment].pointA.X) - height;

                return true;
            }

            if (sfera.isOnGround)
                return true;

            // Viene scorso l'array solo per il terreno attivo
            var localGround = from GroundTile u in ground
                              where u.isKillingPlayer == false && u.cannotWalk == false && u.blocksUp == false && u.isRotating == false && u.isOff == false
                              && (((u.pointA.X >= b.X) && (u.pointA.X <= b.X + b.Width) || (u.pointA.X <= b.X) && (u.pointB.X >= b.X + b.Width)
                              || (u.pointB.X <= b.X + b.Width) && (u.pointB.X >= b.X)))
                              select u;

            // Scan for a new landing: the same filter and tests as the icon overload, except that
            // rotating and switched-off segments are also excluded.
            foreach (GroundTile grd in localGround)
            {
                float m = (grd.pointB.Y - grd.pointA.Y) / (grd.pointB.X - grd.pointA.X);

                if (((b.Bottom >= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) && b.Bottom <= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) + off) ||
                    (b.Bottom <= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) && b.Bottom >= (float)Math.Round(grd.pointA.Y + m * (b.X - grd.pointA.X)) - off)))
                {
                    if ((b.X < grd.pointA.X && Math.Abs(m) <= 0.5f && b.X + b.Width > grd.pointA.X && b.X + b.Width <= grd.pointB.X) ||
                        (b.X >= grd.pointA.X && b.X <= grd.pointB.X && b.X + b.Width >= grd.pointB.X) ||
                        (b.X >= grd.pointA.X && b.X + b.Width <= grd.pointB.X))
                    {
                        sfera.position.Y = grd.pointA.Y + m * (b.X - grd.pointA.X) - height;

                        // FOR MOVING
                        if ((grd.isMoving || grd.isRotatingFixed) && !grd.isOff)
                        {
                            // Only moving or fixed-rotating segments are recorded, with the
                            // distance measured from pointA.X, so the tracking branch above can
                            // carry the sphere along. On static ground, indexSegment keeps its
                            // earlier value.
                            sfera.indexSegment = grd.index;
                            sfera.xDistFromSeg = sfera.position.X - grd.pointA.X;
                        }

                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Disegna lanterne e sfere di bonus
        /// </summary>
        /// <param name="sb">SpriteBatch su cui disegnare</param>
        /// <param name="gameTime">GameTime del gioco</param>
        /// <param name="isGameAnimatingSprites">bool: se gli sprite sono in animazione</param>
        public void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            // Draws active, intact lanterns, active great spheres and active small spheres. Icons
            // are drawn only by DrawAttractive, so both methods must be called to show everything.
            if (lanterna != null)
            {
                for (int i = 0; i < lanterna.Length; i++)
                    if (lanterna[i].isActive && !lanterna[i].isBroken)
                        lanterna[i].Draw(sb, gameTime, isGameAnimatingSprites);
            }

            for (int i = 0; i < sfereBonus.Length; i++)
                if (sfereBonus[i].isActive)
                    sfereBonus[i].Draw(sb, gameTime, isGameAnimatingSprites);

            for (int i = 0; i < sferePiccolaMonsterBonus.Count; i++)
                if (sferePiccolaMonsterBonus[i].isActive)
                    sferePiccolaMonsterBonus[i].Draw(sb, gameTime, isGameAnimatingSprites);
        }

        public void DrawAttractive(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            // Draws only active icons; inactive entries that Update has not yet removed are
            // skipped.
            for (int i = 0; i < iconeBonus.Count; i++)
                if (iconeBonus[i].isActive)
                {
                    iconeBonus[i].Draw(sb, gameTime, isGameAnimatingSprites);
                }
        }
    }
}
