/*
 * Runs a flying dragon boss. StartUp resets its state and builds an entry spline, LoadContent
 * loads its art and sounds, Update drives each frame, and Draw renders wings, body, flame and
 * fireballs. Update first cancels fireballs that wind or certain player weapons touch. It then
 * runs exactly one of these: the death sequence in Dies, the rise in Spawn, the spawn trigger, or
 * the fight step. The fight step covers bullet damage, contact damage, timed volleys through Shoot
 * and ShootFireBall, and movement phases through Walk. Bullets and contact test the ten
 * CollisionRects, while familiar attacks test the smaller CollisionBox.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Boss enemy whose state is set by StartUp rather than the constructor. StartUp creates
    /// fballShot and splinePoints, which Update and Draw read, so it must run before the boss is
    /// used.
    /// </summary>
    class BossDrago : Enemy
    {
        //Animations
        Animation hitAnimation;
        Animation walkAnimation;
        Animation deathAnimation;

        Animation fireBallAnimation;
        Animation fireBallHitAnimation;

        /// <summary>
        /// Played on spriteSpitFire; its current frame index selects the shapes of SpitFireBox and
        /// SpitFireBox2.
        /// </summary>
        Animation fireSpitAnimation;

        /// <summary>
        /// Wing animations play on their own players so Draw can layer them behind and in front of
        /// the body.
        /// </summary>
        Animation leftWingAnimation;
        Animation rightWingAnimation;
        //AnimationPlayer
        AnimationPlayer sprite;

        AnimationPlayer lwingsprite;
        AnimationPlayer rwingsprite;

        //Variabili
        public Vector2 Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
            }
        }
        /// <summary>
        /// Sign multipliers for the normal-phase drift in Walk. directionY flips at the vertical
        /// band limits and directionX is set at the horizontal bounds.
        /// </summary>
        float directionX = 1;
        float directionY = 1;
        /// <summary>
        /// Small fixed box, 40 wide and 130 tall, starting 20 left of and 40 above position.
        /// Familiar attacks and status-text placement use it, while bullets and contact use
        /// CollisionRects through Hits.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                return new Rectangle((int)position.X - 20, (int)position.Y - 40, 40, 130);
            }
        }
        /// <summary>
        /// Per-call step sizes for the normal phase. Walk ramps them with elapsed time, caps X at 2
        /// and Y at 6, and resets Y to 1.2 at each vertical turn.
        /// </summary>
        float accelerazioneX;
        float accelerazioneY;
        float limiteDX;
        float limiteSX;
        /// <summary>
        /// Vertical band for the normal phase. Walk turns at these limits and widens the band by
        /// 0.02 on each side per call. They are set only here, so the widening carries across
        /// StartUp calls on the same instance.
        /// </summary>
        float limiteBassoSalto = -6250;
        float limiteAltoSalto = -7200;
        /// <summary>
        /// Chosen in StartUp; it sets the hit points and the fireball speed.
        /// </summary>
        Difficulty difficulty;
        /// <summary>
        /// Keeps its previous value when facing is 0, because Draw assigns it only for negative or
        /// positive facing.
        /// </summary>
        SpriteEffects flip;
        bool isAttacking;
        /// <summary>
        /// Set in Update when an attack is due. It stays true across calls while Shoot waits for
        /// the pose to pass frame 2, and Shoot clears it once a volley fires or no volley group is
        /// free.
        /// </summary>
        bool isShooting;
        /// <summary>
        /// True while Spawn raises the boss. Update sets it when the player passes X 15800 and
        /// Spawn clears it at the top.
        /// </summary>
        public bool spawnOn;

        /// <summary>
        /// Seven control points for the Catmull-Rom path. The first two equal the current position,
        /// so the first sampled segment starts where the boss is.
        /// </summary>
        Vector2[] points;
        /// <summary>
        /// Samples that Walk steps through one per call in the catmull and catflame phases;
        /// walkCountCatmull indexes them.
        /// </summary>
        Vector2[] splinePoints;
        /// <summary>
        /// Nine fireballs used as three volleys of three (0–2, 3–5, 6–8). Shoot fires only into a
        /// group whose three shots are all inactive.
        /// </summary>
        Weapon[] fballShot;
        Weapon[] fbreathShot;

        //suoni
        SoundEffect hitDiesSound;
        SoundEffectInstance hitDiesSoundInstance;

        SoundEffect screamSound;
        SoundEffectInstance screamSoundInstance;

        SoundEffect fireballSound;
        /// <summary>
        /// Four instances played in turn through soundCounter, so consecutive volleys each start a
        /// different instance instead of restarting one.
        /// </summary>
        SoundEffectInstance[] fireBallSoundInstance = new SoundEffectInstance[4];
        int soundCounter = 0;

        //varie

        Vector2 posHit = Vector2.Zero;

        /// <summary>
        /// Origin for the body rectangles and the muzzle, 370 left of and 327 above position. For
        /// example, position (16000, -6500) gives (15630, -6827). It rewrites the posHit field and
        /// returns a copy of it.
        /// </summary>
        Vector2 PosHit
        {
            get
            {
                posHit.X = position.X - 370;
                posHit.Y = position.Y - 327;

                return posHit;
            }
        }
        /// <summary>
        /// Accumulates in Draw to time the flame flicker before the flame becomes harmful.
        /// </summary>
        float timeToDrawFlame;
        /// <summary>
        /// Shake step and toggle for the freeze wobble. Update flips sFrz on every call and, on
        /// calls where it was not positive, flips vFrz and moves X by it.
        /// </summary>
        float vFrz;
        float sFrz;
        /// <summary>
        /// Seconds spent in the current movement phase. It also gates the flame, which becomes
        /// harmful only after 1 s of catflame.
        /// </summary>
        float timeToSwitchMovement;
        /// <summary>
        /// Accumulates until maxTimeToAttack, when Update decides whether to start a volley; Shoot
        /// resets it.
        /// </summary>
        float timeToAttack;
        /// <summary>
        /// Multiplies every sprite-space offset in CollisionRects and the muzzle. Draw passes a
        /// literal 1.5f, so changing this alone moves hitboxes and muzzle but not the drawn sprite.
        /// </summary>
        float scale = 1.5f;
        /// <summary>
        /// Static, so every instance draws from the same random sequence.
        /// </summary>
        static Random n = new Random();

        /// <summary>
        /// Muzzle position shared by ShootFireBall and by the distance check in Update.
        /// </summary>
        Vector2 vectorShot = Vector2.Zero;

        Rectangle[] collisionRects = new Rectangle[10];
        /// <summary>
        /// Rebuilds the ten body rectangles from PosHit on each get and returns the same array
        /// instance, so a caller holding it sees it overwritten by the next get. Offsets are sprite
        /// pixels times scale. For example, rect 0 sits at PosHit + (186, 427) with size 27×135,
        /// because 285 × 1.5 = 427.5 truncates to 427.
        /// </summary>
        Rectangle[] CollisionRects
        {
            get
            {
                collisionRects[0] = new Rectangle((int)PosHit.X + (int)(124 * scale), (int)PosHit.Y + (int)(285 * scale), (int)(18 * scale), (int)(90 * scale));
                collisionRects[1] = new Rectangle((int)PosHit.X + (int)(147 * scale), (int)PosHit.Y + (int)(380 * scale), (int)(58 * scale), (int)(22 * scale));
                collisionRects[2] = new Rectangle((int)PosHit.X + (int)(210 * scale), (int)PosHit.Y + (int)(348 * scale), (int)(33 * scale), (int)(33 * scale));
                collisionRects[3] = new Rectangle((int)PosHit.X + (int)(261 * scale), (int)PosHit.Y + (int)(146 * scale), (int)(35 * scale), (int)(86 * scale));
                collisionRects[4] = new Rectangle((int)PosHit.X + (int)(296 * scale), (int)PosHit.Y + (int)(316 * scale), (int)(44 * scale), (int)(94 * scale));
                collisionRects[5] = new Rectangle((int)PosHit.X + (int)(263 * scale), (int)PosHit.Y + (int)(279 * scale), (int)(42 * scale), (int)(168 * scale));
                collisionRects[6] = new Rectangle((int)PosHit.X + (int)(246 * scale), (int)PosHit.Y + (int)(206 * scale), (int)(129 * scale), (int)(70 * scale));
                collisionRects[7] = new Rectangle((int)PosHit.X + (int)(283 * scale), (int)PosHit.Y + (int)(285 * scale), (int)(45 * scale), (int)(37 * scale));
                collisionRects[8] = new Rectangle((int)PosHit.X + (int)(364 * scale), (int)PosHit.Y + (int)(222 * scale), (int)(66 * scale), (int)(63 * scale));

                collisionRects[9] = new Rectangle((int)PosHit.X + (int)(400 * scale), (int)PosHit.Y + (int)(242 * scale), (int)(68 * scale), (int)(43 * scale));
                // In the diving pose, rects 9 and 4 take other offsets and sizes.
                if (sprite.Animation == hitAnimation)
                {
                    collisionRects[9] = new Rectangle((int)PosHit.X + (int)(375 * scale), (int)PosHit.Y + (int)(267 * scale), (int)(50 * scale), (int)(87 * scale));
                    collisionRects[4] = new Rectangle((int)PosHit.X + (int)(246 * scale), (int)PosHit.Y + (int)(316 * scale), (int)(44 * scale), (int)(94 * scale));
                }
                // Facing left mirrors each rectangle's X with its own offset. Y and sizes are kept
                // from above, so a rect changed for the diving pose keeps that size.
                if (facing == -1)
                {
                    collisionRects[0].X = (int)PosHit.X + (int)(355 * scale);
                    collisionRects[1].X = (int)PosHit.X + (int)(291 * scale);
                    collisionRects[2].X = (int)PosHit.X + (int)(255 * scale);
                    collisionRects[3].X = (int)PosHit.X + (int)(198 * scale);
                    collisionRects[4].X = (int)PosHit.X + (int)(157 * scale);
                    collisionRects[5].X = (int)PosHit.X + (int)(215 * scale);
                    collisionRects[6].X = (int)PosHit.X + (int)(118 * scale);
                    collisionRects[7].X = (int)PosHit.X + (int)(167 * scale);
                    collisionRects[8].X = (int)PosHit.X + (int)(46 * scale);
                    collisionRects[9].X = (int)PosHit.X + (int)(26 * scale);

                    // Facing left in the diving pose, rects 8, 4 and 7 are replaced, rect 9 gets
                    // another X, and rect 5 shrinks to height 231. Rect 4 is rebuilt with the same
                    // values as the facing-right dive, overriding the mirrored X set just above.
                    if (sprite.Animation == hitAnimation)
                    {
                        collisionRects[8] = new Rectangle((int)PosHit.X + (int)(394 * scale), (int)PosHit.Y + (int)(222 * scale), (int)(36 * scale), (int)(120 * scale));
                        collisionRects[9].X = (int)PosHit.X + (int)(76 * scale);
                        collisionRects[5].Height = (int)(154 * scale);
                        collisionRects[4] = new Rectangle((int)PosHit.X + (int)(246 * scale), (int)PosHit.Y + (int)(316 * scale), (int)(44 * scale), (int)(94 * scale));

                        collisionRects[7] = new Rectangle((int)PosHit.X + (int)(253 * scale), (int)PosHit.Y + (int)(285 * scale), (int)(45 * scale), (int)(37 * scale));
                    }

                }

                return collisionRects;
            }
        }

        Vector2 spitFirePlace = new Vector2();
        /// <summary>
        /// Where the flame sprite is drawn: 550 right of and 160 below position, or 560 left when
        /// facing -1. For example, position (16000, -6500) gives (16550, -6340), or (15440, -6340)
        /// facing left.
        /// </summary>
        Vector2 SpitFirePlace
        {
            get
            {
                spitFirePlace.X = (int)position.X + 550;
                spitFirePlace.Y = (int)position.Y + 160;
                if (facing == -1) spitFirePlace.X = (int)position.X - 560;

                return spitFirePlace;
            }
        }
        AnimationPlayer spriteSpitFire = new AnimationPlayer();
        Rectangle spitFireBox = new Rectangle();
        /// <summary>
        /// Hit area of the flame for its current frame. Update hurts the player if this or
        /// SpitFireBox2 intersects while isSpitingFlame is set. Each frame case sets offsets from
        /// SpitFirePlace, then the box is raised and shifted for facing.
        /// </summary>
        public Rectangle SpitFireBox
        {
            get
            {
                switch (spriteSpitFire.FrameIndex)
                {
                    case 0:
                        {
                            spitFireBox.X = (int)SpitFirePlace.X + 85;
                            spitFireBox.Y = (int)SpitFirePlace.Y + 280;
                            spitFireBox.Width = 106;
                            spitFireBox.Height = 117;

                            break;
                        }
                    case 1:
                        {
                            spitFireBox.X = (int)SpitFirePlace.X + 103;
                            spitFireBox.Y = (int)SpitFirePlace.Y + 338;
                            spitFireBox.Width = 80;
                            spitFireBox.Height = 60;

                            break;
                        }
                    case 2:
                        {
                            spitFireBox.X = (int)SpitFirePlace.X + 125;
                            spitFireBox.Y = (int)SpitFirePlace.Y + 350;
                            spitFireBox.Width = 198;
                            spitFireBox.Height = 75;

                            break;
                        }
                    case 3:
                        {
                            spitFireBox.X = (int)SpitFirePlace.X + 170;
                            spitFireBox.Y = (int)SpitFirePlace.Y + 400;
                            spitFireBox.Width = 295;
                            spitFireBox.Height = 52;

                            break;
                        }
                    case 4:
                        {
                            spitFireBox.X = (int)SpitFirePlace.X + 210;
                            spitFireBox.Y = (int)SpitFirePlace.Y + 396;
                            spitFireBox.Width = 240;
                            spitFireBox.Height = 66;

                            break;
                        }
                    case 5:
                        {
                            spitFireBox.X = (int)SpitFirePlace.X + 240;
                            spitFireBox.Y = (int)SpitFirePlace.Y + 376;
                            spitFireBox.Width = 30;
                            spitFireBox.Height = 42;

                            break;
                        }
                }
                // Shared upward shift for all frames. For frame 0 facing right with place (16550,
                // -6340), Y = -6340 + 280 - 150 = -6210 and X = 16635 - 300 = 16335.
                spitFireBox.Y -= 150;
                // Facing left mirrors the box's left edge about SpitFirePlace.X + 128. For frame 0
                // with place X 15440, X starts at 15525, d = 85, and X = 15440 + 256 - 85 - 106 =
                // 15505.
                if (facing == -1)
                {
                    int d = spitFireBox.X - (int)SpitFirePlace.X;
                    spitFireBox.X = (int)(SpitFirePlace.X + 256 - d);
                    spitFireBox.X -= spitFireBox.Width;
                }
                else
                {
                    spitFireBox.X -= 300;
                }

                return spitFireBox;
            }
        }

        Rectangle spitFireBox2 = new Rectangle();
        /// <summary>
        /// Second flame hit shape, built the same way as SpitFireBox from the same flame frame with
        /// its own offsets. Update tests the player against both.
        /// </summary>
        public Rectangle SpitFireBox2
        {
            get
            {
                switch (spriteSpitFire.FrameIndex)
                {
                    case 0:
                        {
                            spitFireBox2.X = (int)SpitFirePlace.X + 120;
                            spitFireBox2.Y = (int)SpitFirePlace.Y + 310;
                            spitFireBox2.Width = 110;
                            spitFireBox2.Height = 115;

                            break;
                        }
                    case 1:
                        {
                            spitFireBox2.X = (int)SpitFirePlace.X + 180;
                            spitFireBox2.Y = (int)SpitFirePlace.Y + 370;
                            spitFireBox2.Width = 90;
                            spitFireBox2.Height = 135;

                            break;
                        }
                    case 2:
                        {
                            spitFireBox2.X = (int)SpitFirePlace.X + 180;
                            spitFireBox2.Y = (int)SpitFirePlace.Y + 400;
                            spitFireBox2.Width = 200;
                            spitFireBox2.Height = 75;

                            break;
                        }
                    case 3:
                        {
                            spitFireBox2.X = (int)SpitFirePlace.X + 310;
                            spitFireBox2.Y = (int)SpitFirePlace.Y + 335;
                            spitFireBox2.Width = 235;
                            spitFireBox2.Height = 150;

                            break;
                        }
                    case 4:
                        {
                            spitFireBox2.X = (int)SpitFirePlace.X + 270;
                            spitFireBox2.Y = (int)SpitFirePlace.Y + 407;
                            spitFireBox2.Width = 180;
                            spitFireBox2.Height = 85;

                            break;
                        }
                    case 5:
                        {
                            spitFireBox2.X = (int)SpitFirePlace.X + 240;
                            spitFireBox2.Y = (int)SpitFirePlace.Y + 370;
                            spitFireBox2.Width = 300;
                            spitFireBox2.Height = 75;

                            break;
                        }
                }
                spitFireBox2.Y -= 150;
                // Same mirroring as SpitFireBox. For example, frame 3 facing right with place X
                // 16550 gives X = 16550 + 310 - 300 = 16560 and width 235.
                if (facing == -1)
                {
                    int d = spitFireBox2.X - (int)SpitFirePlace.X;
                    spitFireBox2.X = (int)(SpitFirePlace.X + 256 - d);
                    spitFireBox2.X -= spitFireBox2.Width;
                }
                else
                {
                    spitFireBox2.X -= 300;
                }

                return spitFireBox2;
            }
        }

        enum Attacks
        {
            fireball,
            firebreath,
            dive
        }
        /// <summary>
        /// The order matters: Update advances with movement += 1, giving normal, catmull, circle,
        /// normalagain, catflame and then normal again. normalagain has no case in Walk, so it uses
        /// the default drift.
        /// </summary>
        enum Movement
        {
            normal,
            catmull,
            circle,
            normalagain,
            catflame
        }
        Movement movement = Movement.normal;
        /// <summary>
        /// Index into splinePoints. It stops at the last index, so reaching Length - 1 means the
        /// path is finished, which lets attacks resume during catmull.
        /// </summary>
        int walkCountCatmull = 0;
        /// <summary>
        /// Starts at eight full turns, so the first circle step rotates by whole turns and leaves
        /// the position in place. Walk then sets it to 0.02 rad per call.
        /// </summary>
        double angle = (2 * Math.PI) * 4;
        float radius = 0;
        float rheight = 0;

        Attacks attack = Attacks.fireball;
        bool isSpitingFlame = false;

        /// <summary>
        /// Before the flame becomes harmful, Draw shows the flame sprite only on calls where this
        /// much time has built up, which makes it flicker.
        /// </summary>
        float maxTimeToDrawFlame = 0.08f;
        /// <summary>
        /// Length of the current phase. It is reassigned at each change: 3–7 s for circle, 3.5 s
        /// for catmull, 6 s for catflame and 5 s for normal.
        /// </summary>
        float maxTimeToSwitchMovement = 5;
        /// <summary>
        /// Seconds between attack checks in Update.
        /// </summary>
        float maxTimeToAttack = 0.5f;

        Vector2 startChasePos = Vector2.Zero;
        Vector2 targetChasePos = Vector2.Zero;

        ////HITDIES
        Vector2 posHitDie = new Vector2();
        /// <summary>
        /// Animation repeated by Dies during the death sequence, taken from the hit that brought
        /// hit points to zero or below.
        /// </summary>
        Animation hitDieAnim;
        /// <summary>
        /// The death sequence lasts 3 s with a hit effect every 0.5 s, so about six effects appear.
        /// </summary>
        float maxTimeToDie = 3f;
        float timeToDie = 0f;
        float timeToPutHitDieAnim = 0f;
        float maxTimeToPutHitDieAnim = 0.5f;

        /// <summary>
        /// Creates the three body animation players; LoadContent gives them their animations, and
        /// the flame player comes from its field initializer.
        /// </summary>
        public BossDrago()
        {
            sprite = new AnimationPlayer();
            lwingsprite = new AnimationPlayer();
            rwingsprite = new AnimationPlayer();
            isInCycle = false;
            timeToAttack = 0;
            startChasePos = Vector2.Zero;
            targetChasePos = Vector2.Zero;
            isAttacking = false;
        }
        /// <summary>
        /// Returns the boss to its waiting state at a fixed start position and builds the entry
        /// spline toward dest, with three randomized points near it. Hit points are 500, or 1000
        /// from Hard upward; the nine fireballs are recreated inactive.
        /// </summary>
        public void StartUp(Vector2 dest, Difficulty diff)
        {
            // Runs the inherited reset first, so every assignment below overrides anything it set.
            StartUp();
            vFrz = -4;
            sFrz = -1;
            difficulty = diff;
            isBoss = true;
            isMidBoss = false;
            isBossBeaten = false;
            isDead = false;
            isDying = false;
            isEnemyActive = true;
            movement = Movement.normal;
            attack = Attacks.fireball;
            isAttacking = false;
            isShooting = false;
            isSpawning = true;
            spawnOn = false;
            isGettinHit = false;
            timeToDie = 0;
            isSpitingFlame = false;
            timeToDrawFlame = 0;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            zorder = 0;
            isInCycle = false;
            timeToAttack = 0;
            startChasePos = Vector2.Zero;
            targetChasePos = Vector2.Zero;
            isAttacking = false;

            // Draw skips the boss while Y is exactly -4050, so it stays hidden here until Spawn
            // first moves it.
            position = new Vector2(16996, -4050);
            accelerazioneX = 0;
            accelerazioneY = 0;
            timeToAttack = 0;
            timeToSwitchMovement = 0;
            direction = -1;
            facing = -1;
            // Next(-1, 2) returns -1, 0 or 1, and 0 is mapped to 1. The first vertical drift is
            // therefore toward larger Y two times in three.
            directionY = n.Next(-1, 2);
            if (directionY == 0) directionY = 1;
            hitPoints = 500;
            if (difficulty == Difficulty.Easy) hitPoints = 500;
            // Relies on the order of Difficulty: every value at or above Hard gets 1000.
            if (difficulty >= Difficulty.Hard) hitPoints = 1000;
            isHitting = false;
            isFreezed = false;
            vFrz = -4;
            sFrz = -1;
            limiteDX = position.X + 1500;
            limiteSX = position.X - 1500;
            points = new Vector2[7];
            // Points 0 and 1 both equal the start, so the path begins at the boss. Points 4–6
            // jitter around dest by -200..199 or -400..399 in X and -300..299 in Y, because Next
            // excludes its upper bound.
            points[0] = position;
            points[1] = position;
            points[2] = new Vector2(15456, -7211);
            points[3] = dest;
            points[4] = new Vector2(dest.X + n.Next(-200, 200), dest.Y + n.Next(-300, 300));
            points[5] = new Vector2(dest.X + n.Next(-400, 400), dest.Y + n.Next(-300, 300));
            points[6] = new Vector2(dest.X + n.Next(-400, 400), dest.Y + n.Next(-300, 300));
            // Seven points at 50 samples per segment give 4 × 50 + 1 = 201 samples. isPoisoned was
            // cleared above, so the count is not doubled here.
            splinePoints = GeneratePath(points, 50);

            timeToSwitchMovement = 0;
            timeToAttack = 0;

            // Shoot addresses these by fixed indices in groups of three, so the array must hold
            // nine.
            fballShot = new Weapon[9];

            for (int i = 0; i < fballShot.Length; i++)
            {
                fballShot[i] = new Weapon();
                fballShot[i].isActive = false;
            }
        }
        /// <summary>
        /// Loads textures and sounds and starts the wing and flame animations; Update picks the
        /// body animation each frame. WeaponAudioManager.CommonEnemyBulletSound2 must already be
        /// loaded, because CreateInstance is called on it.
        /// </summary>
        public void LoadContent(ContentManager cm)
        {
            LoadAnimations(cm);

            leftWingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossDrago/LeftWing"), 0.1f, true);
            rightWingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossDrago/RightWing"), 0.1f, true);

            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossDrago/DragonBreath"), 0.1f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossDrago/DragonDeath"), 0.1f, true);

            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossDrago/DragonDivingPart2Loop"), 0.1f, true);

            fireBallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Fiamma"), 0.04f, true);
            fireSpitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossDrago/FiammataDragone"), 0.06f, true);

            fireBallHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Shot_Dissolve"), 0.07f, false);

            spriteSpitFire.PlayAnimation(fireSpitAnimation);
            lwingsprite.PlayAnimation(leftWingAnimation);
            rwingsprite.PlayAnimation(rightWingAnimation);
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            screamSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/Drago");
            screamSoundInstance = screamSound.CreateInstance();

            fireballSound = WeaponAudioManager.CommonEnemyBulletSound2;

            // One instance per slot; Shoot cycles through them with soundCounter.
            for (int i = 0; i < fireBallSoundInstance.Length; i++)
            {
                fireBallSoundInstance[i] = fireballSound.CreateInstance();
            }
        }
        public override void Unloadcontent(Microsoft.Xna.Framework.Game game)
        {
        }
        public override void ShutSounds()
        {
        }

        /// <summary>
        /// Runs each Update while isDying. For 3 s it adds a hit effect and sound every 0.5 s at a
        /// random spot, then plays the death animation, deactivates the boss and records the
        /// achievement.
        /// </summary>
        void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            isGettinHit = false;
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim > maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;
                    // X lands from 130 left to 99 right of position and Y from 110 above to 209
                    // below it, since Next excludes its upper bound.
                    posHitDie.X = position.X - 180 + n.Next(50, 280);
                    posHitDie.Y = position.Y - 120 + n.Next(10, 330);
                    cine.AddFirstPlan(hitDieAnim, posHitDie, sprite, facing, 1, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }

            }
            else
            {
                cine.Add(deathAnimation, position, sprite, facing, 1.5f, deathColor, 0);
                // Clearing isActive and setting isDead ends the sequence; timeToDie is reset so a
                // later death starts a fresh count.
                isActive = false;
                isDead = true;
                timeToDie = 0;
                SteamAchievs.SetAchiev("DRAGON_KILLER");
            }
        }

        /// <summary>
        /// Standard 2D rotation by radians. For example, (10, 0) rotated by 0.2 gives about (9.80,
        /// 1.99); ShootFireBall uses ±0.2 to fan the outer shots.
        /// </summary>
        public static Vector2 RotateVector2(Vector2 point, float radians)
        {
            float cosRadians = (float)Math.Cos(radians);
            float sinRadians = (float)Math.Sin(radians);

            return new Vector2(
                (point.X * cosRadians) - (point.Y * sinRadians),
                (point.X * sinRadians) + (point.Y * cosRadians));
        }

        /// <summary>
        /// Fires shots f through h inclusive, so they must be consecutive with g between them. All
        /// three get the same setup and start at the muzzle; f is aimed at the player and g and h
        /// are rotated by -0.2 and +0.2 rad. Each is then activated, shot and moved once so it
        /// leaves on this frame.
        /// </summary>
        public void ShootFireBall(int f, int g, int h, Player kandar, GameTime gameTime, Cinemation cine)
        {
            Vector2 playerPos = kandar.Position;

            for (int i = f; i < h + 1; i++)
            {
                playerPos = kandar.Position;
                fballShot[i].mustDrawMissWhenEndsPath = true;
                fballShot[i].mustDrawMissWhenEndsTTL = true;
                fballShot[i].timeToLive = 5f;
                fballShot[i].bulletAnimation = fireBallAnimation;
                fballShot[i].bulletHitAnimation = fireBallHitAnimation;
                fballShot[i].bulletMissAnimation = fireBallHitAnimation;
                // The muzzle is PosHit + (144, 462) facing left, or X = PosHit.X + 600 facing
                // right; these are 96, 308 and 400 times scale.
                vectorShot.X = PosHit.X + 96 * scale;
                vectorShot.Y = PosHit.Y + 308 * scale;
                if (facing == 1) vectorShot.X = PosHit.X + 400 * scale;
                // StartUp is given the muzzle before HitBox is read below for aiming.
                fballShot[i].StartUp(vectorShot);
                fballShot[i].speed = 14;
                if (difficulty == Difficulty.Easy) fballShot[i].speed = 12;
                if (difficulty >= Difficulty.Hard) fballShot[i].speed = 16;
                // Speed is 14, 12 on Easy and 16 from Hard up, halved while the boss is poisoned;
                // for example, 16 becomes 8.
                if (isPoisoned) fballShot[i].speed /= 2f;
                fballShot[i].scale = 1.01f;
                fballShot[i].isRotatingFollowingAim = true;
                fballShot[i].isRotatingPerSe = false;
                fballShot[i].marginLeft = -10;
                fballShot[i].marginRight = 30;
                fballShot[i].marginTop = -10;
                fballShot[i].marginBottom = 30;
                fballShot[i].rotationDegree = 0f;
            }
            // Aim runs from the shot's hitbox corner to the player. The horizontal sign goes into
            // directionX and the X magnitude is made positive, while Y keeps its sign, and both
            // are scaled by 10. For example, the player 300 left and 100 below gives directionX -1
            // and vector (3000, 1000).
            playerPos = kandar.Position;
            playerPos.X -= fballShot[f].HitBox.X;
            playerPos.Y -= fballShot[f].HitBox.Y;
            if (playerPos.X < 0)
                fballShot[f].directionX = -1;
            else fballShot[f].directionX = 1;
            if (playerPos.Y < 0) fballShot[f].directionY = -1;
            else fballShot[f].directionY = 1;
            playerPos.X = Math.Abs(playerPos.X) * 10f;
            playerPos.Y *= 10f;
            fballShot[f].loadTraiettoria(playerPos, fballShot[f].directionX, 0);

            playerPos = kandar.Position;
            playerPos.X -= fballShot[g].HitBox.X;
            playerPos.Y -= fballShot[g].HitBox.Y;
            if (playerPos.X < 0)
                fballShot[g].directionX = -1;
            else fballShot[g].directionX = 1;
            if (playerPos.Y < 0) fballShot[g].directionY = -1;
            else fballShot[g].directionY = 1;
            playerPos.X = Math.Abs(playerPos.X) * 10f;
            playerPos.Y *= 10f;
            // Rotating the already mirrored vector by -0.2 rad, about 11.5°, spreads this shot
            // away from the center one; h uses +0.2 for the other side.
            fballShot[g].loadTraiettoria(RotateVector2(playerPos, -0.2f), fballShot[g].directionX, 0);

            playerPos = kandar.Position;
            playerPos.X -= fballShot[h].HitBox.X;
            playerPos.Y -= fballShot[h].HitBox.Y;
            if (playerPos.X < 0)
                fballShot[h].directionX = -1;
            else fballShot[h].directionX = 1;
            if (playerPos.Y < 0) fballShot[h].directionY = -1;
            else fballShot[h].directionY = 1;
            playerPos.X = Math.Abs(playerPos.X) * 10f;
            playerPos.Y *= 10f;
            fballShot[h].loadTraiettoria(RotateVector2(playerPos, 0.2f), fballShot[h].directionX, 0);

            // Activated only after all three have their trajectories loaded.
            for (int i = f; i < h + 1; i++)
            {
                fballShot[i].isActive = true;
                fballShot[i].sprite.PlayAnimation(fireBallAnimation);
                fballShot[i].Shoot(vectorShot, facing, 0);
                fballShot[i].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
            }

        }

        /// <summary>
        /// Called every Update while isShooting. It holds the diving pose until its frame index
        /// passes 2, then fires into the first group whose three shots are all inactive, rewinds
        /// the pose and moves to the next sound instance. If every group is busy, the attack is
        /// dropped; in catflame it is dropped at once.
        /// </summary>
        public void Shoot(Player kandar, GameTime gameTime, Cinemation cine, AudioManager audio)
        {
            sprite.PlayAnimation(hitAnimation);
            if (movement == Movement.catflame)
            {
                isShooting = false;
                return;
            }

            // Until the pose passes frame 2, isShooting stays true, so Update calls this again
            // next frame and the wind-up spans several calls.
            if (sprite.FrameIndex > 2)
            {
                if (!fballShot[0].isActive && !fballShot[1].isActive && !fballShot[2].isActive)
                {
                    sprite.FrameIndex = 0;
                    isShooting = false;

                    ShootFireBall(0, 1, 2, kandar, gameTime, cine);

                    audio.PlaySound(fireBallSoundInstance[soundCounter]);
                    soundCounter++;
                    // Wraps after the last of the four instances: 0, 1, 2, 3, 0.
                    if (soundCounter > fireBallSoundInstance.Length - 1) soundCounter = 0;

                    timeToAttack = 0;
                }
                else if (!fballShot[3].isActive && !fballShot[4].isActive && !fballShot[5].isActive)
                {
                    sprite.FrameIndex = 0;
                    isShooting = false;

                    ShootFireBall(3, 4, 5, kandar, gameTime, cine);

                    audio.PlaySound(fireBallSoundInstance[soundCounter]);
                    soundCounter++;
                    if (soundCounter > fireBallSoundInstance.Length - 1) soundCounter = 0;

                    timeToAttack = 0;
                }
                else if (!fballShot[6].isActive && !fballShot[7].isActive && !fballShot[8].isActive)
                {
                    sprite.FrameIndex = 0;
                    isShooting = false;

                    ShootFireBall(6, 7, 8, kandar, gameTime, cine);

                    audio.PlaySound(fireBallSoundInstance[soundCounter]);
                    soundCounter++;
                    if (soundCounter > fireBallSoundInstance.Length - 1) soundCounter = 0;

                    timeToAttack = 0;
                }
                else
                {
                    // No free group, so this attack ends; the next attack is considered after
                    // another maxTimeToAttack.
                    isShooting = false;
                    timeToAttack = 0;
                }

            }
        }

        /// <summary>
        /// Moves every active fireball and then removes it if it touches the player's
        /// FamiglioBlackDemon, which is flagged as slashing, or the player, who is flagged
        /// isGettingHit. The familiar check comes first, so a shot touching both is removed without
        /// hitting the player.
        /// </summary>
        void UpdateFireballs(Player kandar, Cinemation cine, GameTime gameTime)
        {
            for (int i = 0; i < fballShot.Length; i++)
            {
                if (fballShot[i].isActive)
                    fballShot[i].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                if (kandar.FamiglioBlackDemon.isActive && fballShot[i].isActive)
                {
                    if (fballShot[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                    {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        fballShot[i].isActive = false;
                        cine.Add(fballShot[i].bulletHitAnimation, fballShot[i].HitBoxPosition, fballShot[i].sprite, direction, fballShot[i].scale, Color.White, 0);
                    }
                }
                if (fballShot[i].isActive && fballShot[i].HitBox.Intersects(kandar.HitBox))
                {
                    fballShot[i].isActive = false;
                    kandar.isGettingHit = true;
                    cine.Add(fireBallHitAnimation, fballShot[i].HitBoxPosition, fballShot[i].sprite, direction, 1, Color.White, 0);
                }
            }
        }
        /// <summary>
        /// Applies a familiar's attack box against the small CollisionBox rather than
        /// CollisionRects, showing damage × 10; for example, 3 shows -30. The parameter
        /// hitAnimation hides the field of the same name, so here it is the familiar's effect,
        /// which also becomes hitDieAnim.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying)
                return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0f);
                sHit.Clear();
                sHit.Append("-" + damage * 10);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                // Setting isDying makes later calls return at the top; all fireballs are cleared
                // when death starts.
                if (hitPoints <= 0 && isActive && !isDying)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                    foreach (var v in fballShot) v.isActive = false;
                }
            }
        }

        /// <summary>
        /// Tests every player weapon against the ten CollisionRects through Hits and applies
        /// damage, score, floating text, status effects and tint. isGettinHit and isFlamed are
        /// cleared first, so they describe only this call's hits.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isGettinHit = false;
            isFlamed = false;
            foreach (var v in lb)
            {
                if (Hits(v.HitBox) )
                {
                    float trueDamage = v.damage;
                    if (v.armourKind == 7) trueDamage *= 2;
                    hitPoints -= trueDamage;
                    isGettinHit = true;
                    if (v.isEnemyPassable == false) v.isActive = false;
                    cine.Add(v.bulletHitAnimation, v.Position, v.sprite, facing, 1.2f, Color.White, 0f);
                    if (trueDamage > 0)
                    {
                        // The cast binds before the multiply: damage 4.5 gives (int)4.5 × 10 = 40
                        // points, or 80 with hasQuadrifoglio.
                        kandar.scorePoints += (int)trueDamage * 10 * (kandar.hasQuadrifoglio ? 2 : 1); //punteggio
                        sHit.Clear();
                        sHit.Append("-" + (int)trueDamage * 10);
                        txtToDraw.Add(sHit, 1.5f, new Vector2(v.Position.X + (v.directionX * 100), v.Position.Y - 20), 5f, Color.Red, true, v.facing, true);
                    }
                    // Passable weapons stay active and play no hit sound here.
                    if (v.isEnemyPassable) { }
                    else
                        v.PlayHitSound(audio);

                    // Later assignments win: White, then LightBlue for electric, Cyan for
                    // armourWear 3, and Red for flame or burn further down. Draw uses deathColor
                    // as the hit tint.
                    deathColor = Color.White;
                    if (v.mustElectric) deathColor = Color.LightBlue;
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;

                    // The text appears only on the hit that first poisons the boss.
                    if (v.mustPoison == true && isPoisoned == false)
                    {

                        if (isPoisoned == false)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, v.Position.Y - 40), 20f, Color.Violet, true, v.facing, true);
                        }
                        isPoisoned = true;
                    }

                    if (v.mustFlame == true)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (v.mustBleed == true)
                    {
                        if (isBleeding == false)
                        {
                            strEffect.Clear();
                            strEffect.Append("BLEEDS!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, v.Position.Y - 40), 20f, Color.Red, true, v.facing, true);
                        }
                        isBleeding = true;
                    }
                    if (v.mustBurn == true)
                    {
                        if (isBurning == false)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, v.Position.Y - 40), 20f, Color.Red, true, v.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    // The kill bonus is 50 × 60 = 3000, doubled to 6000 with hasQuadrifoglio. The
                    // hitting weapon's effect becomes the death animation and all fireballs are
                    // cleared.
                    if (hitPoints <= 0 && isActive)
                    {
                        kandar.scorePoints += 50*60*(kandar.hasQuadrifoglio?2:1); //punteggio
                        isDying = true;
                        hitDieAnim = v.bulletHitAnimation;
                        foreach (Bullet b in fballShot) b.isActive = false;
                    }
                    // Freeze timers start only when the boss is not already frozen, so repeated
                    // freeze hits do not extend the freeze.
                    if (v.mustFreeze == true && isFreezed == false)
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the boss 50 per call. From the start Y of -4050, it takes 54 calls to pass -6700;
        /// then the scream plays and spawnOn clears.
        /// </summary>
        void Spawn(AudioManager audio)
        {
            position.Y -= 50;
            if (position.Y < -6700)
            {
                spawnOn = false;
                audio.PlaySound(screamSound);
            }

        }
        /// <summary>
        /// Per-frame driver. Fireball cancellation runs first, even while dying or spawning; then
        /// exactly one of Dies, Spawn, the spawn trigger or the fight step runs.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // While winded, every active fireball is destroyed each call until the wind timer
            // passes maxTimeToBeWinded.
            if (isWinded)
            {
                foreach (Weapon m in fballShot)
                {
                    if (m.isActive)
                    {
                        m.isActive = false;
                        cine.Add(m.bulletHitAnimation, m.HitBoxPosition, m.sprite, direction, m.scale, Color.White, 0f);
                    }
                }
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }
            foreach (var v in lb)
            {
                // Player weapons matching these name and armourKind codes cancel the fireballs
                // they overlap; when winded, the overlap test is skipped and every active shot
                // goes.
                if (isWinded || (v.name == 5 && v.armourKind != 7 && v.armourKind != 5 && v.armourKind != 4 && v.armourKind != 8) ||
                    v.name == 35 || v.name == 33 || v.name == 32 || v.name == 40 || v.name == 643)
                {
                    foreach (Weapon m in fballShot)
                    {
                        if (m.isActive)
                        {
                            if (isWinded || m.HitBox.Intersects(v.HitBox))
                            {
                                m.isActive = false;
                                cine.Add(m.bulletHitAnimation, m.HitBoxPosition, m.sprite, direction, m.scale, Color.White, 0f);
                            }
                        }
                    }
                }
            }

            if (isDying)
            {
                Dies(cine, audio, gameTime);
            }
            else
            {
                // Uses the walk pose unless a shot is winding up; Shoot and Walk may switch to
                // hitAnimation later in the call.
                if (!isShooting) sprite.PlayAnimation(walkAnimation);
                if (spawnOn)
                {
                    Spawn(audio);
                }
                else if (isSpawning)
                {
                    // The boss stays idle until the player crosses X 15800, which starts Spawn.
                    if (kandar.Position.X > 15800)
                    {
                        spawnOn = true;
                    }
                }
                else
                {
                    //per l'ICE
                    if (isFreezed)
                    {
                        // With sFrz at -1 and vFrz at -4, the first call sets vFrz to 4, moves X
                        // by 4 and sets sFrz to 1. The second call does not move and sets sFrz
                        // back to -1, and the third moves X by -4. The boss jitters in place
                        // during the last third of the freeze.
                        if (freezeTime < (MaxFreezeTime / 3.0f)) //se inizia ad essere prossimo a un terzo del freeze timer
                        {
                            if (sFrz <= 0)
                            {
                                vFrz *= -1;
                                position.X += vFrz;
                            }
                            sFrz *= -1;
                        }
                        // Clamped at zero; reaching zero ends the freeze on this call.
                        if (freezeTime > 0)
                            freezeTime = Math.Max(0.0f, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        blinkFreezeTimer = Math.Max(0.0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        if (freezeTime <= 0)
                            isFreezed = false;
                    }
                    else { if (sprite.Animation != null) sprite.Animation.mustAnimate = true; }

                    isGettinHit = false;
                    // Bullet damage still applies while frozen; only movement, attacks and contact
                    // damage stop.
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                    if (!isFreezed)
                    {
                        // Contact damage comes from either flame box or the body rects.
                        // isSpitingFlame still holds the previous call's value here, since it is
                        // recomputed below. The check is skipped while the player is invincible or
                        // already being hit.
                        if (((isSpitingFlame && (kandar.HitBox.Intersects(SpitFireBox) || kandar.HitBox.Intersects(SpitFireBox2))) || Hits(kandar.HitBox)) && !(isFreezed || kandar.isInvincible || kandar.isGettingHit))
                        {
                            kandar.isGettingHit = true;
                        }
                        // The attack timer runs in every phase except catmull, where it waits for
                        // the path end. With 193 samples, walkCountCatmull must reach 192, which
                        // is above Length - 2 = 191.
                        if ((movement == Movement.catmull && walkCountCatmull > splinePoints.Length - 2) || movement != Movement.catmull) timeToAttack += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        isSpitingFlame = false;
                        if (movement == Movement.catflame)
                        {
                            // The first second of catflame is a warm-up: the flame flickers in
                            // Draw but cannot hurt until timeToSwitchMovement passes 1.
                            if (timeToSwitchMovement > 1) isSpitingFlame = true;
                        }
                        if (timeToAttack > maxTimeToAttack)
                        {
                            timeToAttack = 0;
                            if ((movement == Movement.catmull && walkCountCatmull > splinePoints.Length - 2) || movement != Movement.catmull)
                            {
                                vectorShot.X = PosHit.X + 96 * scale;
                                vectorShot.Y = PosHit.Y + 308 * scale;
                                if (facing == 1) vectorShot.X = PosHit.X + 400 * scale;

                                // A volley starts only when the player is more than 200
                                // horizontally from the muzzle.
                                if (Math.Abs(vectorShot.X - kandar.Position.X) > 200 && Math.Abs(vectorShot.X - kandar.Position.X) > 200)
                                    isShooting = true;
                            }
                        }
                        if (isShooting)
                        {
                            Shoot(kandar, gameTime, cine, audio);
                        }

                        timeToSwitchMovement += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeToSwitchMovement >= maxTimeToSwitchMovement)
                        {
                            timeToSwitchMovement = 0;
                            // Moves to the next Movement value; the branches below set up the new
                            // phase and its length.
                            movement += 1;
                            if (movement == Movement.circle)
                            {
                                angle = (2 * Math.PI) * 4;
                                radius = (int)Math.Abs(16400 - position.X);
                                rheight = (int)Math.Abs(-6800 - position.Y);
                                // Next(3, 8) gives 3 to 7 s. normalagain keeps this length too,
                                // since it has no branch of its own.
                                maxTimeToSwitchMovement = n.Next(3, 8);
                            }
                            else if (movement == Movement.catmull)
                            {
                                // Builds a path from the current spot, over a fixed waypoint, to
                                // the player. It ends 400 right of and 200 above the player, or at
                                // X 17000 when the player is at or past 16600. Repeating points
                                // 4–6 makes the path end exactly there.
                                points[0] = position;
                                points[1] = position;
                                points[2] = new Vector2(15456, -7211);
                                points[3] = kandar.Position;
                                if (kandar.Position.X < 16600)
                                {
                                    points[4] = new Vector2(kandar.Position.X + 400, kandar.Position.Y - 200);
                                    points[5] = new Vector2(kandar.Position.X + 400, kandar.Position.Y - 200);
                                    points[6] = new Vector2(kandar.Position.X + 400, kandar.Position.Y - 200);
                                }
                                else
                                {
                                    points[4] = new Vector2(17000, kandar.Position.Y - 200);
                                    points[5] = new Vector2(17000, kandar.Position.Y - 200);
                                    points[6] = new Vector2(17000, kandar.Position.Y - 200);
                                }
                                // 48 samples per segment give 4 × 48 + 1 = 193 samples, or 385
                                // while poisoned.
                                splinePoints = GeneratePath(points, 48);
                                walkCountCatmull = 0;
                                maxTimeToSwitchMovement = 3.5f;
                            }
                            else if (movement == Movement.catflame)
                            {
                                points[0] = position;
                                points[1] = position;
                                // A sweep at the player's height from X 15056 to 17500, with a
                                // rise and a dip between; 95 per segment gives 381 samples.
                                points[2] = new Vector2(15056, kandar.Position.Y);
                                points[3] = new Vector2(16056, kandar.Position.Y);
                                points[4] = new Vector2(16550, kandar.Position.Y - 500);
                                points[5] = new Vector2(17000, kandar.Position.Y + 200);
                                points[6] = new Vector2(17500, kandar.Position.Y);
                                splinePoints = GeneratePath(points, 95);
                                walkCountCatmull = 0;
                                maxTimeToSwitchMovement = 6;
                            }
                            else if (movement > Movement.catflame)
                            {
                                movement = Movement.normal;
                                maxTimeToSwitchMovement = 5;
                            }
                        }

                        Walk(gameTime);
                        // Faces left when the player's right edge is left of position.X.
                        if (kandar.Position.X + kandar.HitBox.Width < position.X) facing = -1;
                        else facing = 1;
                    }
                    // Shots keep moving and hitting while the boss is frozen, since this runs
                    // outside the !isFreezed block.
                    UpdateFireballs(kandar, cine, gameTime);
                }

            }
        }

        /// <summary>
        /// Rotates point about origin by moving it to the origin, applying a Z rotation matrix and
        /// moving it back.
        /// </summary>
        public Vector2 RotateAboutOrigin(Vector2 point, Vector2 origin, float rotation)
        {
            return (Vector2.Transform(point - origin, Matrix.CreateRotationZ(rotation)) + origin);
        }
        /// <summary>
        /// Moves the boss one step per call for the current phase. Steps are per call, not per
        /// second, except for the acceleration ramp in the default case.
        /// </summary>
        public override void Walk(GameTime gt)
        {
            if (isWinded) return;
            switch (movement)
            {
                case Movement.circle:
                    {
                        Vector2 origin = new Vector2(16400, -6800);
                        // Each call rotates the current position by angle around (16400, -6800),
                        // keeping its distance to the center. At 0.02 rad, a full circle takes
                        // about 314 calls.
                        position = RotateAboutOrigin(position, origin, (float)angle);
                        angle = 0.02f;
                        break;
                    }
                case Movement.catmull:
                case Movement.catflame:
                    {
                        // The position jumps to the next sample, so speed is one sample per call;
                        // doubling the samples while poisoned halves it. The index stops at the
                        // last sample, holding the boss at the path end.
                        position = splinePoints[walkCountCatmull];
                        if (walkCountCatmull < splinePoints.Length - 1)
                            walkCountCatmull++;
                        // Shows the diving pose until two samples before the end, unless a shot is
                        // winding up.
                        if (!isShooting && walkCountCatmull <= splinePoints.Length - 3) sprite.PlayAnimation(hitAnimation);
                    }
                    break;
                default:
                    {
                        // Y acceleration grows twice as fast as X. For example, after 1 s of calls
                        // X reaches 1 and Y reaches 2 units per call.
                        accelerazioneY += (float)gt.ElapsedGameTime.TotalSeconds * 2f;
                        accelerazioneX += (float)gt.ElapsedGameTime.TotalSeconds;
                        if (accelerazioneX > 2f) accelerazioneX = 2f;
                        if (accelerazioneY > 6f) accelerazioneY = 6f;
                        position = new Vector2(Position.X + (accelerazioneX * directionX), Position.Y + (accelerazioneY * directionY));
                        // Turns at the band limits and restarts vertical speed at 1.2 after each
                        // turn. More negative Y is higher, so -6250 is the lower limit.
                        if (Position.Y >= limiteBassoSalto)
                        {
                            directionY = -1;
                            accelerazioneY = 1.2f;
                        }
                        if (Position.Y <= limiteAltoSalto)
                        {
                            directionY = 1;
                            accelerazioneY = 1.2f;
                        }
                        // The band grows 0.02 per side per call, for example by 20 after 1000
                        // calls.
                        limiteAltoSalto -= 0.02f;
                        limiteBassoSalto += 0.02f;
                        if (Position.X < 15558)
                        {
                            directionX = 1;
                        }
                        if (Position.X > 17500)
                        {
                            directionX--;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Samples a Catmull-Rom spline through points. Each window of four points gives a segment
        /// from points[i+1] to points[i+2], sampled at t = j / numPoints with t = 1 left out, and
        /// the end of the last segment is appended. The result has (Length - 3) × numPoints + 1
        /// samples, for example 201 for seven points at 50. numPoints is doubled while poisoned.
        /// </summary>
        private Vector2[] GeneratePath(Vector2[] points, int numPoints)
        {
            if (isPoisoned) numPoints *= 2;

            List<Vector2> path = new List<Vector2>();
            for (int i = 0; i < points.Length - 3; i++)
                for (int j = 0; j < numPoints; j++)
                {
                    path.Add(PointOnCurve(points[i], points[i + 1], points[i + 2], points[i + 3], (1f / numPoints) * j));
                }

            // push last point
            path.Add(points[points.Length - 2]);

            return path.ToArray();
        }

        /// <summary>
        /// Uniform Catmull-Rom between p1 and p2, with p0 and p3 shaping the tangents; t = 0
        /// returns p1 and t = 1 returns p2. For example, X values 0, 10, 20 and 30 at t = 0.5 give
        /// 15.
        /// </summary>
        public static Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 result = new Vector2();
            float t2 = t * t;
            float t3 = t2 * t;

            result.X = 0.5f * ((2.0f * p1.X) +
                              (-p0.X + p2.X) * t +
                              (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * t2 +
                              (-p0.X + 3.0f * p1.X - 3.0f * p2.X + p3.X) * t3);
            result.Y = 0.5f * ((2.0f * p1.Y) +
                              (-p0.Y + p2.Y) * t +
                              (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * t2 +
                              (-p0.Y + 3.0f * p1.Y - 3.0f * p2.Y + p3.Y) * t3);
            return result;
        }
        public override void Attack()
        {

        }
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex >= (chosenAnimation.FrameCount) - 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True if r overlaps any of the ten body rectangles, stopping at the first match.
        /// CollisionRects is rebuilt on each call.
        /// </summary>
        bool Hits(Rectangle r)
        {

            foreach (Rectangle item in CollisionRects)
            {
                if (item.Intersects(r))
                    return true;
            }
            return false;
        }
        public override bool hasAdditiveWeapons()
        {
            return false;
        }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
        /// <summary>
        /// Draws the wings and body at scale 1.5 with one tint, plus the flame during catflame and
        /// the active fireballs. Frozen overrides everything with cyan and pauses the body.
        /// Otherwise tints apply in the order hit, flamed, burning and poisoned, with the last one
        /// winning.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Stays hidden until spawned; StartUp places the boss at exactly this Y.
            if (sprite.Animation == null || position.Y == -4050) return;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            Color spriteColor = Color.White;
            if (isGettinHit) spriteColor = deathColor;

            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                lwingsprite.Draw(gameTime, sb, position, 0, 1.5f, flip, Color.Cyan, isGameAnimatingSprites);
                sprite.Draw(gameTime, sb, position, 0, 1.5f, flip, Color.Cyan, isGameAnimatingSprites);
                rwingsprite.Draw(gameTime, sb, position, 0, 1.5f, flip, Color.Cyan, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isDying)
                {
                    // Dying holds all three animations on their current frame while Dies adds the
                    // hit effects.
                    sprite.Animation.mustAnimate = false;
                    lwingsprite.Animation.mustAnimate = false;
                    rwingsprite.Animation.mustAnimate = false;
                }
                if (movement == Movement.catflame && !isDying)
                {
                    // Before the flame becomes harmful it is drawn only on calls where 0.08 s has
                    // built up, so it flickers; once harmful, it is drawn every call.
                    if (!isSpitingFlame)
                    {
                        timeToDrawFlame += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeToDrawFlame > maxTimeToDrawFlame)
                        {
                            timeToDrawFlame = 0f;
                            spriteSpitFire.Draw(gameTime, sb, SpitFirePlace, 0, 1.5f, flip, spriteColor, isGameAnimatingSprites);
                        }
                    }
                    else spriteSpitFire.Draw(gameTime, sb, SpitFirePlace, 0, 1.5f, flip, spriteColor, isGameAnimatingSprites);
                }
                if (isFlamed)
                    spriteColor = Color.Red;
                if (isBurning)
                {
                    // G is a byte, so adding 18 wraps past 255, for example 250 becomes 12, which
                    // cycles the burn tint.
                    burnColor.G += 18;
                    deathColor = burnColor;
                    spriteColor = deathColor;
                }
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    // A new random violet on each draw makes the poison tint flicker.
                    deathColor.R = (byte)n.Next(120, 155);
                    deathColor.B = (byte)n.Next(180, 245);
                    spriteColor = deathColor;
                }
                // Drawn as left wing, body, then right wing, so each later draw covers the earlier
                // ones.
                lwingsprite.Draw(gameTime, sb, position, 0, 1.5f, flip, spriteColor, isGameAnimatingSprites);
                sprite.Draw(gameTime, sb, position, 0, 1.5f, flip, spriteColor, isGameAnimatingSprites);
                rwingsprite.Draw(gameTime, sb, position, 0, 1.5f, flip, spriteColor, isGameAnimatingSprites);

                // Fireballs are drawn only in this branch, so they do not appear while the boss is
                // frozen.
                foreach (var v in fballShot)
                {
                    if (v.isActive)
                        v.Draw(sb, gameTime, isGameAnimatingSprites);
                }
            }
        }
    }
}
