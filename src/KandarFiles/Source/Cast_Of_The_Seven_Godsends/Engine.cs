/*
 * Runs one frame of level play and the sequence that ends a level. Each frame Update takes one of
 * four branches. If the player is dead, it keeps colliding and falling while the music stops.
 * After a boss dies and a delay, the player is stripped of powers and auto-run off screen, or on
 * levels 6 and 7 the level is flagged to change. Once the exit is reached, the remaining clock is
 * turned into score one second per frame; otherwise input, weapons, the homing arrow, wind magic,
 * enemies and scene helpers update. The boss flag, timers and bonus total live across frames, so
 * SetUp must run before each level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Cast_Of_The_Seven_Godsends.Enemies;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Built once with a ContentManager and reused across levels; SetUp clears the per-level flags
    /// and timers that Update accumulates.
    /// </summary>
    internal class Engine
    {
        /// <summary>
        /// Points added per tally frame, each frame also consuming one second of clock, so 30
        /// seconds left yields 300 points.
        /// </summary>
        private const int PointsPerSecond = 10;

        public int Score { get { return score; } }

        /// <summary>
        /// Set once the post-boss auto-run reaches its target X; while true, Update runs only the
        /// score tally.
        /// </summary>
        public bool ReachedExit
        {
            get { return reachedExit; }
            set { reachedExit = value; }
        }

        /// <summary>
        /// Set after the boss delay on levels 6 and 7, and after the tally's closing pause on other
        /// levels except 1, 3 and 4.
        /// </summary>
        public bool ChangeLevel
        {
            get { return changeLevel; }
            set { changeLevel = value; }
        }

        /// <summary>
        /// Reduced by elapsed game time on every normal-play frame.
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get { return timeRemaining; }
        }

        /// <summary>
        /// Loaded once in the constructor; the single instance lets Update check whether the jingle
        /// is already playing before starting it.
        /// </summary>
        private SoundEffect endLevelVictorySound;
        private SoundEffectInstance endLevelVictorySoundInstance;

        /// <summary>
        /// Clock seconds copied from the caller during the exit run, then counted down by one per
        /// tally frame and written back to passedSeconds.
        /// </summary>
        private int localPassedSeconds;

        private int score; // score complessivo

        private bool reachedExit;
        private bool changeLevel; // visto che l'engine unico non passa da un oggetto Level
        /// <summary>
        /// Per-frame flag: cleared at the start of every Update and set only on tally frames of
        /// levels below 6.
        /// </summary>
        public bool isCountingScoreAtLevelEnd = false;
        private TimeSpan timeRemaining;

        private GroundTile[] groundsToPass;

        private Vector2 posNemicoSparoRicerca = new Vector2();
        /// <summary>
        /// Grows by one frame's elapsed time per wind-magic cast; only SetUp zeroes it.
        /// </summary>
        public float timeToFolata;
        /// <summary>
        /// Tally points as text, cleared and refilled in place on every tally frame.
        /// </summary>
        public StringBuilder strBonusLevelScore = new StringBuilder();
        /// <summary>
        /// Running tally total; zeroed on every normal-play frame and by SetUp.
        /// </summary>
        private int bonusLevelScoreComplete = 0;
        /// <summary>
        /// Becomes true once the tally and its closing pause are both over, on every level.
        /// </summary>
        public bool isScoreCounted = false; // solo per levello attuale
        /// <summary>
        /// Seconds since the boss was found dead: the first second is the victory-jingle window,
        /// and passing maxTimeBeforeReachExit starts the exit sequence.
        /// </summary>
        public float timeBeforeReachExit;
        /// <summary>
        /// Latched by Update once a dead boss is seen; only SetUp clears it.
        /// </summary>
        public bool isBossBeaten = false;
        public float maxTimeToFolata = 0.9f;



        /// <summary>
        /// True when any enemy is both a boss and dead; an empty list gives false.
        /// </summary>
        public bool IsBossBeaten(List<Enemy> enemies)
        {
            foreach (Enemy e in enemies)
            {
                if (e.isBoss && e.isDead)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Homing-arrow candidates, rebuilt on each frame the arrow is equipped.
        /// </summary>
        private List<Enemy> enemyNear = new List<Enemy>(20);

        /// <summary>
        /// Read by the caller to decide on level music: false once the player dies or the exit
        /// sequence starts, true again on each normal-play frame.
        /// </summary>
        public bool mustPlayMainAudio = true;

        /// <summary>
        /// Delay in seconds between the boss death and the exit sequence; Update lowers it to 1 on
        /// level 7, and neither SetUp nor anything else here raises it back.
        /// </summary>
        public float maxTimeBeforeReachExit = 3f;

        public Engine(Microsoft.Xna.Framework.Content.ContentManager cm)
        {
            endLevelVictorySound = cm.Load<SoundEffect>("Sounds/EndLevel");
            endLevelVictorySoundInstance = endLevelVictorySound.CreateInstance();
        }
        /// <summary>
        /// Closing pause after the tally reaches zero; at 60 frames per second, 3 seconds is about
        /// 180 frames.
        /// </summary>
        float timeBeforeChangeLevel;
        float maxTimeBeforeChangeLevel = 3f;

        /// <summary>
        /// Must run before each level, or the latched boss flag, ReachedExit and timers from the
        /// last level would skip play straight into the exit or tally branches.
        /// </summary>
        public void SetUp()
        {
            reachedExit = false;
            changeLevel = false;
            isBossBeaten = false;
            isScoreCounted = false;
            isCountingScoreAtLevelEnd = false;
            bonusLevelScoreComplete = 0;
            timeToFolata = 0;
            timeBeforeReachExit = 0;
            timeBeforeChangeLevel = 0f;
            localPassedSeconds = 0;

        }

        /// <summary>
        /// Drops charged mana, active magic, flight and pose flags, turns on running with facing 1,
        /// and deactivates both familiars, so the player is in a plain running state before the
        /// exit run.
        /// </summary>
        private void ResetPlayer(Player Player)
        {
            Player.manaCharged = 0;
            Player.manaArmourCharged = 0;
            Player.isInvincible = false;
            Player.isFlying = false;
            Player.isFlyingDown = false;
            Player.isBlackHoleOn = false;
            Player.isFreezed = false;
            Player.isShooting = false;
            Player.isRunning = true;
            Player.isMagicExecuting = false;
            Player.isDucking = false;
            Player.isBackoffing = false;
            Player.facing = 1;

            Player.FamiglioDraghetto.Deactivate();
            Player.FamiglioMorte.Deactivate();

            Player.isBeastOfBloodOn = false;
            Player.isChronoTraumaOn = false;
            Player.isBlackHoleOn = false;
        }

        /// <summary>
        /// Updates the state of the game.  This method checks for collisions,
        /// gives the player input to the player, and checks to see if the level is
        /// completed.
        /// </summary>
        public void Update(int levelNumber, float levelPosition, Player Player, GameTime gameTime, KeyboardState keyboardState, GamePadState gamePadState, TouchCollection touchState, float maxCameraPositionX, float maxCameraPositionY, float minCameraPositionX, float zoom, ref int passedSeconds, ref int timeMainMinutes, Vector2 cameraPosition, AccelerometerState accelState, DisplayOrientation orientation,
            ref GroundTile[] grounds, ref GroundTile[] blocksWeaponGround, EnemyManager enemyPool, LevelEventManager levelEvents, LightingManager fulminiManager, Cinemation cine, ImageViewer imgview, TextPointDraw txtToDraw, LevelBonusManager levelBonus, Difficulty difficulty, bool godMode, bool charDialogIsOnAir, AudioManager audioManager)
        {
            // Runs every frame whatever branch follows.
            WeaponAudioManager.Update();
            isCountingScoreAtLevelEnd = false;
            // Latched rather than reassigned, so the flag stays true even if the dead boss later
            // leaves the enemy list.
            if (IsBossBeaten(enemyPool.Enemies))
                isBossBeaten = true;
            if (isBossBeaten)
            {
                timeBeforeReachExit += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The jingle only plays with music enabled and on levels below 6.
                if (audioManager.musicOn && levelNumber < 6)
                {
                    if (timeBeforeReachExit < 1f)
                    {
                        // Checked every frame of the first second, so the state test keeps the
                        // jingle from restarting while it plays.
                        if (endLevelVictorySoundInstance.State != SoundState.Playing)
                        {
                            audioManager.StopMusic();
                            audioManager.PlaySound(endLevelVictorySoundInstance);
                        }
                    }
                }
                // Repeated every frame after the boss dies, so no vine move, charge or magic can
                // be carried into the exit sequence.
                Player.isShootingVine = false;
                Player.isClimbingVine = false;
                Player.isJumpingAfterVine = false;
                Player.manaCharged = 0;
                Player.manaArmourCharged = 0;
                Player.isBeastOfBloodOn = false;
                Player.isBlackHoleOn = false;
                Player.isChronoTraumaOn = false;
            }
            if (levelNumber == 7) maxTimeBeforeReachExit = 1f;
            // A dead player still gets collisions and physics so the body settles, while level
            // sounds and music stop.
            if (!Player.IsAlive)
            {
                Player.HandleCollisions(ref grounds, minCameraPositionX, maxCameraPositionX, zoom, levelNumber, audioManager, gameTime);
                Player.ApplyPhysics(gameTime); // per file basicMovement di Player
                levelEvents.StopSounds(levelNumber);
                audioManager.StopMusic();
                mustPlayMainAudio = false;
            }
            else
            {
                // Exit sequence starts only after the boss delay has passed and the exit is not
                // yet reached.
                if (isBossBeaten && !ReachedExit && timeBeforeReachExit > maxTimeBeforeReachExit)
                {
                    // On these levels there is no auto-run or tally: the player is reset, weapons
                    // disabled, and changeLevel is set on each frame of this branch.
                    if (levelNumber == 6 || levelNumber == 7)
                    {
                        mustPlayMainAudio = false;
                        audioManager.StopMusic();
                        levelEvents.StopSounds(levelNumber);
                        ResetPlayer(Player);
                        Player.HandleCollisions(ref grounds, minCameraPositionX, maxCameraPositionX, zoom, levelNumber, audioManager, gameTime);
                        Player.DisableWeapons();
                        Player.UpdateWeapons(gameTime, ref grounds, ref blocksWeaponGround, maxCameraPositionY, cine, zoom, cameraPosition, audioManager, levelNumber);
                        imgview.ResetAnimations();
                        imgview.Update(gameTime);
                        changeLevel = true;
                    }
                    else
                    {
                        // Other levels: reset the player, then drive it with RunToEndLevel until
                        // it reports arrival.
                        Player.isShootingVine = false;
                        Player.isClimbingVine = false;
                        Player.isJumpingAfterVine = false;
                        mustPlayMainAudio = false;
                        audioManager.StopMusic();
                        levelEvents.StopSounds(levelNumber);
                        ResetPlayer(Player);
                        Player.HandleCollisions(ref grounds, minCameraPositionX, maxCameraPositionX, zoom, levelNumber, audioManager, gameTime);
                        Player.DisableWeapons();
                        Player.UpdateWeapons(gameTime, ref grounds, ref blocksWeaponGround, maxCameraPositionY, cine, zoom, cameraPosition, audioManager, levelNumber);
                        imgview.ResetAnimations();
                        imgview.Update(gameTime);
                        // Copied every frame of the run, so the tally starts from the clock value
                        // at the moment the exit is reached.
                        localPassedSeconds = passedSeconds;
                        if (levelNumber == 6 || levelNumber == 7)
                            ReachedExit = true;
                        else
                        {
                            // Run target lies past the right camera limit: 400 units beyond on
                            // level 3, 800 beyond elsewhere.
                            if (levelNumber == 3)
                                ReachedExit = Player.RunToEndLevel(maxCameraPositionX + 400, gameTime);
                            else
                                ReachedExit = Player.RunToEndLevel(maxCameraPositionX + 800, gameTime);
                        }
                        if (ReachedExit)
                        {
                            Player.DisableWeapons();
                            Player.UpdateWeapons(gameTime, ref grounds, ref blocksWeaponGround, maxCameraPositionY, cine, zoom, cameraPosition, audioManager, levelNumber);
                        }
                        cine.Update();
                        txtToDraw.Update(gameTime);
                    }
                }
                else
                {
                    // Tally branch: the player plays the win animation while remaining time
                    // becomes score.
                    if (ReachedExit)  // finale livello
                    {
                        Player.ShutWalkSound();
                        levelEvents.StopSounds(levelNumber);
                        if (levelNumber < 6)
                            isCountingScoreAtLevelEnd = true;
                        // Points only while seconds remain; once seconds hit zero with no minutes
                        // left, later frames add nothing during the closing pause.
                        if (timeMainMinutes >= 0 && localPassedSeconds > 0)
                        {
                            Player.scorePoints += PointsPerSecond;
                            bonusLevelScoreComplete += PointsPerSecond;
                            audioManager.PlaySound(WeaponAudioManager.EndOfLevelPointSound);
                        }

                        strBonusLevelScore.Clear();
                        strBonusLevelScore.Append(bonusLevelScoreComplete);

                        Player.sprite.PlayAnimation(Player.winAnimation);
                        // With 2 seconds and 1 minute left: frames give 10, 10, then minutes
                        // becomes 0 and seconds 59; 59 more frames give 10 each, for 610 in all,
                        // then the pause begins.
                        localPassedSeconds--;
                        if (localPassedSeconds <= 0)
                        {
                            // Seconds exhausted with no minutes: hold seconds at 0 and count the
                            // closing pause; otherwise take a minute and refill seconds to 59.
                            if (timeMainMinutes == 0) // ultimo bonus
                            {
                                localPassedSeconds = 0;
                                timeBeforeChangeLevel += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (timeBeforeChangeLevel > maxTimeBeforeChangeLevel)
                                {
                                    timeBeforeChangeLevel = 0;
                                    isScoreCounted = true;
                                    // Levels 1, 3 and 4 only get isScoreCounted here; changeLevel
                                    // is not set for them.
                                    if (levelNumber != 1 && levelNumber != 3 && levelNumber != 4)
                                        changeLevel = true;
                                }
                            }
                            else
                            {
                                timeMainMinutes--;
                                localPassedSeconds = 59;
                            }
                        }
                        // Passes the counted-down seconds back to the caller's clock.
                        passedSeconds = localPassedSeconds;

                    }
                    else
                    {
                        // Normal play: clears any tally total and asks for level music again.
                        bonusLevelScoreComplete = 0;
                        mustPlayMainAudio = true;
                        // Level 7 uses screen-limit handling instead of ground collisions.
                        if (levelNumber != 7)
                        {
                            Player.HandleCollisions(ref grounds, minCameraPositionX, maxCameraPositionX, zoom, levelNumber, audioManager, gameTime);
                        }
                        else // livello egiziano
                            Player.HandleFlyScreenLimits(zoom, minCameraPositionX, maxCameraPositionX);
                        timeRemaining -= gameTime.ElapsedGameTime;

                      
                        // During a character dialog, the player, its weapons, the homing arrow and
                        // wind magic are frozen, but enemies and scene helpers below still update.
                        if (!charDialogIsOnAir)
                        {
                            Player.Update(gameTime, keyboardState, gamePadState, touchState, accelState, orientation, cameraPosition,
                                          minCameraPositionX, maxCameraPositionX, zoom, cine, audioManager, levelBonus, imgview, txtToDraw, levelNumber, godMode, difficulty);

                            Player.UpdateWeapons(gameTime, ref grounds, ref blocksWeaponGround, maxCameraPositionY, cine, zoom, cameraPosition, audioManager, levelNumber);


                            // Homing-arrow steering runs only with that armour and weapon selected
                            // and at least one weapon in flight.
                            if (Player.weapons.Count > 0)
                            {
                                if (Player.armourWear == 2 && Player.weaponToLaunch == 2) // freccia litto
                                {
                                    enemyNear.Clear();
                                    // Default search box is 600 by 400 around the player; the
                                    // level checks below widen or reshape it in set areas of
                                    // levels 2, 4 and 5.
                                    int xdist = 600;
                                    int ydist = 400;

                                    if (levelNumber == 2)
                                    {
                                        if (Player.Position.X < 7500)
                                        {
                                            xdist = 1600;
                                            ydist = 300;
                                        }
                                    }
                                    else if (levelNumber == 4)
                                    {
                                        if (Player.Position.X > LevelPosVectors.L4B_TEMPIO_FINE.X) // tempio di Seth
                                        {
                                            xdist = 2000;
                                            ydist = 1000;
                                        }
                                    }
                                    else if (levelNumber == 5)
                                    {
                                        if (Player.Position.X < 25000) // terremoto
                                        {
                                            xdist = 7600;
                                            ydist = 800;
                                        }
                                    }

                                    // Keeps only live, active, chaseable, non-obstacle enemies
                                    // whose collision box lies inside the search box around the
                                    // player's hitbox.
                                    enemyNear = enemyPool.Enemies.Where(item => !item.isSpawning && item.isActive && !item.isDying && !item.isWinded && !item.isDead && item.isEnemyActive && Math.Abs(item.CollisionBox.X - Player.HitBox.X) < xdist && Math.Abs(item.CollisionBox.Y - Player.HitBox.Y) < ydist
                                                                              && !item.isOstacolo && !item.isWaitingForKandar && item.canBeChased).ToList();
                                    if (enemyNear.Count > 0)
                                    {
                                        enemyNear.OrderByDescending(x => Math.Abs(x.position.X - Player.Position.X));
                                        foreach (Weapon fk in Player.weapons)
                                        {
                                            if (fk.armourKind == 2 && fk.name == 2)
                                            {

                                                // An arrow is re-aimed only once it is more than 200
                                                // units from the player on either axis.
                                                if (Math.Abs(fk.position.X - Player.Position.X) > 200 || Math.Abs(fk.position.Y - Player.Position.Y) > 200)
                                                {
                                                    fk.StartUp(fk.position);

                                                    // Takes the first candidate in pool order, aiming at
                                                    // the centre of its collision box.
                                                    Enemy enemyTarget = enemyNear.First();
                                                    posNemicoSparoRicerca.X = (enemyTarget.CollisionBox.X + enemyTarget.CollisionBox.Right) / 2;
                                                    posNemicoSparoRicerca.Y = (enemyTarget.CollisionBox.Y + enemyTarget.CollisionBox.Bottom) / 2;

                                                    // Fast arrows aim past the target: at speed 40, the
                                                    // aim point moves 80 units further along each axis
                                                    // away from the arrow, and an axis where the two are
                                                    // equal is left as is.
                                                    if (fk.speed > 30)
                                                    {
                                                        if (posNemicoSparoRicerca.Y < fk.Position.Y)
                                                            posNemicoSparoRicerca.Y -= fk.speed * 2;

                                                        if (posNemicoSparoRicerca.Y > fk.Position.Y)
                                                            posNemicoSparoRicerca.Y += fk.speed * 2;

                                                        if (posNemicoSparoRicerca.X < fk.Position.X)
                                                            posNemicoSparoRicerca.X -= fk.speed * 2;

                                                        if (posNemicoSparoRicerca.X > fk.Position.X)
                                                            posNemicoSparoRicerca.X += fk.speed * 2;
                                                    }

                                                    // The trajectory is given as the offset from the
                                                    // arrow to the aim point.
                                                    fk.loadTraiettoria(posNemicoSparoRicerca - fk.position, 1, fk.directionY);


                                                    enemyTarget = null;
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                            // A wind-magic cast winds enemies from the player's position in its
                            // facing direction once, then the flag is cleared so it is not applied
                            // again on the next frame.
                            if (Player.isMagiaVentoSpazzaExecuted == true)
                            {
                                enemyPool.SetEnemiesWinded(Player.Position, Player.facing);
                                timeToFolata += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                Player.isMagiaVentoSpazzaExecuted = false;
                            }
                        }
                        
                        // Enemies, cinematics, the image viewer and floating text update every
                        // normal-play frame, dialog or not.
                        enemyPool.Update(levelNumber, levelPosition, gameTime, ref grounds, ref blocksWeaponGround, Player, cine, audioManager, fulminiManager, txtToDraw, levelBonus, difficulty);
                        cine.Update();
                        imgview.Update(gameTime);
                        txtToDraw.Update(gameTime);
                    }
                }
            }
        }
    }
}
