/*
 * Drives one blade-throwing rogue enemy per instance. It has a spawn reset, a per-frame AI and
 * physics update, a fixed pool of thrown blades, damage intake from player projectiles and a
 * familiar, and sprite drawing. The expected order is LoadContent, then LoadWeapons, then startUp;
 * after that, Update runs each frame and Draw renders. Update moves through a fixed chain of
 * states: dying, frozen, recharging blades, falling, shooting, charging at the player, seeking a
 * platform, and melee. It ends by snapping the rogue onto the level slice it was given. Blades
 * move between offWeapons (idle) and weapons (in flight), so at most one blade is ever active at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Enemy whose hit boxes are fixed offsets from position: the feet sit 180 px below it, and the
    /// body and arm boxes change with facing and with whether the run animation is playing.
    /// </summary>
    class Rogue : Enemy
    {
        public Animation walkAnimation;
        public Animation hitAnimation;
        public Animation runAnimation;
        public Animation jumpAnimation;
        public Animation deathAnimation;
        public Animation chargeWeaponAnimation;
        public Animation weaponAnimation;
        /// <summary>
        /// Plays whichever animation the current state selects; the Attack, Shoot and ChargeWeapon
        /// states end by reading its FrameIndex.
        /// </summary>
        private AnimationPlayer sprite;
        private AnimationPlayer spriteShadow;
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;
        /// <summary>
        /// Tiles of the level limited to this rogue's arena by LoadContent; both collision and
        /// platform searches use only this subset.
        /// </summary>
        public GroundTile[] groundLocal;
        /// <summary>
        /// Candidate platforms found during a chase, sorted so the tile whose Y is nearest the
        /// rogue's feet comes first.
        /// </summary>
        private List<GroundTile> groundToJump;
        public int levNumber;
        private SpriteEffects flip = SpriteEffects.None;
        private int maxMoves;
        private bool isJumping;
        private float jumpStep;
        private bool isChasing;
        private bool isShooting;
        private bool shotsUp;
        private bool shotsDown;
        private bool isChargingWeapon;
        private float timerBeforeShot;
        private float timerToShot;
        private Weapon Arma;
        /// <summary>
        /// Horizontal and vertical shot directions handed to Shoot; -1, 0 or 1.
        /// </summary>
        private int h = 0;
        private int v = 0;
        /// <summary>
        /// Freeze jitter state: vFrz is the pixel shift, flipped in sign each time it is applied,
        /// and sFrz toggles between -1 and 1 so the shift runs only every other frame.
        /// </summary>
        private float vFrz;
        private float sFrz;
        private float timerCombo;
        private Difficulty difficulty;
        /// <summary>
        /// Hit effect that the killing blow used; Dies scatters copies of it over the body.
        /// </summary>
        private Animation hitDieAnim;
        /// <summary>
        /// Single blood emitter, registered as a game component in LoadWeapons and removed in
        /// Unloadcontent.
        /// </summary>
        BloodParticleSystem[] sangueParticles = new BloodParticleSystem[1];
        private Vector3 sanguePosition = new Vector3();

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        
        /// <summary>
        /// Shared by every rogue; it drives the spawn X, shot height, random attack choices and the
        /// flicker while dying.
        /// </summary>
        private static Random n = new Random();
       
        private bool isBlocked = false;
        /// <summary>
        /// Initial jumpStep for a normal jump; a negative value moves the rogue up, because screen
        /// Y grows downward.
        /// </summary>
        private float maxJumpStep = -15;

        /// <summary>
        /// Running speed in pixels per second; Charge turns it into a per-frame step.
        /// </summary>
        public float chargeSpeed = 500;

        private bool isLookinForPlatform = false;
        /// <summary>
        /// Seconds between the timed long-range shot rolls in Update.
        /// </summary>
        private float maxTimerBeforeShot = 0.5f;
        private float maxTimerToShot = 0.2f;

        /// <summary>
        /// Blades in flight; Shoot adds to it only while it is empty, and UpdateWeapons removes
        /// inactive ones.
        /// </summary>
        public List<Weapon> weapons = new List<Weapon>(5);
        /// <summary>
        /// Pool of idle blades that LoadWeapons fills with 30 entries; Shoot takes index 0 and
        /// UpdateWeapons returns spent blades here.
        /// </summary>
        private List<Weapon> offWeapons = new List<Weapon>(5);

        /// <summary>
        /// True for blades that are no longer active; UpdateWeapons uses it to prune the in-flight
        /// list after recycling.
        /// </summary>
        private Predicate<Weapon> P = new Predicate<Weapon>(item => !item.isActive);

        private Vector2 leftFoot;
        private Vector2 rightFoot;
        private Vector2 leftHead;
        private Vector2 rightHead;

        public Vector2 LeftFoot
        {
            get
            {
                // Facing right puts the foot point 60 px right of position, otherwise 46 px; with
                // position (1000, 200) and facing 1 the result is (1060, 380).
                if (facing == 1)
                {
                    leftFoot.X = position.X + 60;
                    leftFoot.Y = position.Y + 180;
                }
                else
                {
                    leftFoot.X = position.X + 46;
                    leftFoot.Y = position.Y + 180;
                }
                return leftFoot;
            }

        }

        public Vector2 RightFoot
        {
            get
            {
                // Reads the cached leftFoot field instead of the LeftFoot property, so its value
                // depends on the last LeftFoot read; continuing the example, it gives (1130, 380),
                // a 70 px foot span.
                rightFoot.X = leftFoot.X + 70;
                rightFoot.Y = position.Y + 180;
                return rightFoot;
            }
        }

        public int Height
        {
            // Distance from position down to the feet; HandleCollisions subtracts it from a ground
            // Y to place the rogue on top.
            get { return 180; }
        }

        private Rectangle collisionBoxArms = new Rectangle();
        public Rectangle CollisionBoxArms
        {
            get
            {
                // While a melee hit is under way, the box is 100x40 at chest height and moves 32
                // px left when facing left, so it reaches the target in front.
                if (isHitting)
                {
                    collisionBoxArms.X = (int)LeftFoot.X;
                    if (facing == -1)
                        collisionBoxArms.X = (int)LeftFoot.X - 32;
                    collisionBoxArms.Y = (int)Position.Y + 55;
                    collisionBoxArms.Width = 100;
                    collisionBoxArms.Height = 40;
                    return collisionBoxArms;
                }
                else
                    if (sprite.Animation != runAnimation)
                    {
                        collisionBoxArms.X = (int)LeftFoot.X - 10;
                        collisionBoxArms.Y = (int)Position.Y + 35;
                        collisionBoxArms.Width = 100;
                        collisionBoxArms.Height = 40;
                        return collisionBoxArms;
                    }
                    else
                        if (facing == -1)
                        {
                            collisionBoxArms.X = (int)LeftFoot.X - 30;
                            collisionBoxArms.Y = (int)Position.Y + 35;
                            collisionBoxArms.Width = 90;
                            collisionBoxArms.Height = 70;
                            return collisionBoxArms;
                        }
                        else
                        {
                            collisionBoxArms.X = (int)LeftFoot.X + 10;
                            collisionBoxArms.Y = (int)Position.Y + 35;
                            collisionBoxArms.Width = 90;
                            collisionBoxArms.Height = 70;
                            return collisionBoxArms;
                        }
            }
        }

        private Rectangle collisionBox = new Rectangle();
        public override Rectangle CollisionBox
        {
            get
            {
                // The body is always 50x140 starting 35 px below position; only the right-facing
                // run pose shifts it from LeftFoot.X+20 to LeftFoot.X+10. With position (1000,
                // 200) and facing 1 while idle, this gives (1080, 235, 50, 140).
                if (sprite.Animation != runAnimation)
                {
                    collisionBox.X = (int)LeftFoot.X + 20;
                    collisionBox.Y = (int)Position.Y + 35;
                    collisionBox.Width = 50;
                    collisionBox.Height = 140;
                    return collisionBox;
                }
                else
                    if (facing == -1)
                    {
                        collisionBox.X = (int)LeftFoot.X + 20;
                        collisionBox.Y = (int)Position.Y + 35;
                        collisionBox.Width = 50;
                        collisionBox.Height = 140;
                        return collisionBox;
                    }
                    else
                    {
                        collisionBox.X = (int)LeftFoot.X + 10;
                        collisionBox.Y = (int)Position.Y + 35;
                        collisionBox.Width = 50;
                        collisionBox.Height = 140;
                        return collisionBox;
                    }
            }
        }

        public Vector2 LeftHead
        {
            get
            {
                leftHead.X = LeftFoot.X;
                // Uses the top of the body box, not position.Y, so the head is 35 px below
                // position.
                leftHead.Y = CollisionBox.Y;
                return leftHead;
            }
        }

        public Vector2 RightHead
        {
            get
            {
                rightHead.X = RightFoot.X;
                // Unlike LeftHead, this uses position.Y directly.
                rightHead.Y = position.Y;
                return rightHead;
            }
        }

        public Rogue()
            : base()
        {
            // Only the main sprite is created here; the animations it plays come from LoadContent.
            sprite = new AnimationPlayer();
            isInCycle = false;
        }

        public void LoadWeapons(ContentManager cm, Game game)
        {
            // Prebuilds 30 blades so firing never allocates; Shoot reassigns bulletAnimation on
            // every shot, so the animation passed here only sets the starting value.
            for (int i = 0; i < 30; i++)
            {
                Weapon w = new Weapon(new Vector2(0, 0), weaponAnimation, weaponAnimation, weaponAnimation);
                w.isActive = false;
                offWeapons.Add(w);
            }
            //Loading sangue particle system
            sangueParticles[0] = new BloodParticleSystem(game, cm);
            // The blood emitter must be in game.Components to be updated and drawn by the
            // framework; Unloadcontent removes it again.
            game.Components.Add(sangueParticles[0]);
        }

        public override void ShutSounds()
        {

        }

        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game, int level)
        {
            // The base class loads its shared animations first; the rogue-specific ones loaded
            // below are kept in this class's own fields.
            LoadAnimations(cm);
            jumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Rogue/RogueJump"), 0.08f, false);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Rogue/RogueBreath"), 0.15f, true);
            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Rogue/RogueDrop"), 0.07f, false);
            runAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Rogue/RogueRun"), 0.07f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Rogue/RogueDeath"), 0.1f, false);
            chargeWeaponAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Rogue/RogueTakeNewWeapons"), 0.1f, false);
            // Blade sprite; Shoot assigns it to each blade as it is fired.
            weaponAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Rogue/SpinBlade"), 0.1f, true);

            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            // One reusable instance, so Dies can play the death-hit sound through the audio
            // manager.
            hitDiesSoundInstance = hitDiesSound.CreateInstance();
            levNumber = level;
            // Level 6 keeps the tiles whose right end is at X 6800 or less; any other level keeps
            // tiles ending in [6800, 15398). HandleCollisions and the platform search work only on
            // this slice.
            if (level == 6)
                groundLocal = ground.Where(i => i.pointB.X <= 6800).ToArray();
            else
                groundLocal = ground.Where(i => i.pointB.X >= 6800 && i.pointB.X < 15398).ToArray();
                
        }

        public override void Unloadcontent(Game game)
        {            
            // Reverses the registration done in LoadWeapons before disposing the emitter.
            game.Components.Remove(sangueParticles[0]);
            sangueParticles[0].unLoadParticleEffect();
            sangueParticles[0].Dispose();
        }

        public void startUp(Difficulty diff)
        {
            // Base reset runs first, so the fields set below override whatever it leaves.
            StartUp();
            isEnemyActive = true;
            rotation = 0;
            scale = 1;
            isBoss = isMidBoss = isBossBeaten = false;
            comboActive = false;
            timerCombo = 0;
            bottePrese = 0;
            difficulty = diff;
            isChasing = false;
            isShooting = false;
            isLookinForPlatform = false;
            shotsUp = false;
            shotsDown = false;
            isChargingWeapon = false;
            isBlocked = false;
            // Spawns well above the screen, so the rogue drops in through the falling branch of
            // Update until HandleCollisions lands it.
            position.Y = -700;
            n.Next();
            // Random.Next has an exclusive upper bound, so the spawn X is in [8240, 13535].
            position = new Vector2(n.Next(8240, 13536), position.Y);
            facing = -1;
            direction = -1;
            // Hit points start at 160, drop to 100 below Hard, then to 70 on Easy; for Easy both
            // checks pass and the last one wins.
            hitPoints = 16*10;
            if (difficulty < Difficulty.Hard)
                hitPoints = 10*10;
            if (difficulty == Difficulty.Easy)
                hitPoints = 7*10;
            isHitting = false;
            isBlackHoled = isGettinHit = isFreezed = isFlamed = isWinded = isPoisoned = isBleeding = isBurning = false;
            // Starting values for the freeze jitter: the first shift moves 4 px right.
            vFrz = -4;
            sFrz = -1;
            speed = 50;
            // Resets the jump arc so a leftover jumpStep from a previous life does not carry over.
            jumpStep = maxJumpStep;
            isJumping = false;
            isDying = false;
            timeToDie = 0;
            timeToPutHitDieAnim = 0;
        }

        /// <summary>
        /// Death lasts maxTimeToDie seconds of hit effects before the rogue is removed and drops
        /// its bonus.
        /// </summary>
        float timeToDie = 0;
        float maxTimeToDie = 0.8f;
        float timeToPutHitDieAnim = 0;
        float maxTimeToPutHitDieAnim = 0.5f;
        Vector2 posHitDie = new Vector2();
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            isGettinHit = false;
            // Accumulates real elapsed seconds, so the death sequence lasts the same time at any
            // frame rate.
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim < maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;
                    // Scatters the hit effect over a box from 50 px left to 150 px right and from
                    // 30 px above to 180 px below position, which roughly covers the sprite.
                    posHitDie.X = position.X + n.Next(-50, 150);
                    posHitDie.Y = position.Y + n.Next(-30, 180);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                // Leaves a death animation behind in the shared Cinemation, because the rogue
                // stops drawing itself once isEnemyActive is false.
                cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, deathColor, 0);
                isEnemyActive = false;
                // mustReleaseBonus and bonusFactor are left for code outside this class to read
                // when spawning the drop.
                mustReleaseBonus = true;
                bonusFactor = 20;
                timeToDie = 0;
            }
        }

        public override void Walk(GameTime gameTime)
        {
            // Does nothing while pushed against a wall or mid-throw, so the throw animation is not
            // replaced by the idle one.
            if (this.isBlocked || this.isShooting)
                return;
            sprite.PlayAnimation(walkAnimation);
        }

        public override void Attack()
        {
            // Restarts hitAnimation only when switching to it, so calling this each frame does not
            // reset the frame index.
            if (sprite.Animation != hitAnimation)
                sprite.PlayAnimation(hitAnimation);
            // Frame 5 ends the hit window; CollisionBoxArms reverts to its non-hitting shape from
            // then on.
            if (sprite.FrameIndex >= 5)
                isHitting = false;
        }

        public void Shoot(List<Weapon> weapons, int HorizontalShotDir, int VerticalShotDir, AudioManager audio)
        {
            // At most one blade in flight: the call does nothing while the passed list is
            // non-empty. This is also why the repeated call while the frame index stays 3 fires
            // only once.
            if (weapons.Count > 0)
                return;
            // Clears the up/down request flags once the throw they asked for has started.
            shotsDown = shotsUp = false;
            // Margins shrink the blade's hit box inside its sprite; the values are fixed for every
            // rogue blade.
            offWeapons[0].marginLeft = -27;
            offWeapons[0].marginRight = 54;
            offWeapons[0].marginTop = -27;
            offWeapons[0].marginBottom = 54;
            offWeapons[0].StartUp(Position);
            offWeapons[0].isActive = true;
            offWeapons[0].isRotatingFollowingAim = true;
            offWeapons[0].bulletAnimation = weaponAnimation;
            offWeapons[0].bulletHitAnimation = Art.FiottoSangueAnimation1;
            offWeapons[0].bulletMissAnimation = Art.CommonBulletMissAnimation;
            offWeapons[0].mustDrawMissWhenEndsPath = true;
            offWeapons[0].mustDrawMissWhenEndsTTL = true;
            offWeapons[0].origin.Y = 16;
            offWeapons[0].sprite.PlayAnimation(offWeapons[0].bulletAnimation);

            // Coin flip between a throw from 100 or 170 px below position.
            if (n.Next(0, 2) == 1)
                offWeapons[0].position.Y = Position.Y + 100;
            else
                offWeapons[0].position.Y = Position.Y + 170;


            // Vertical throws move 30 px toward the direction of travel; horizontal ones are
            // raised 30 px instead.
            if (VerticalShotDir != 0)
                offWeapons[0].position.X += direction * 30;
            if (VerticalShotDir == 0)
                offWeapons[0].position.Y -= 30;
            offWeapons[0].speed = 15;
            offWeapons[0].acceleration = 0;

            // Lower difficulties slow the blade (15, then 13 below Hard, then 10 on Easy) and
            // lengthen each frame of hitAnimation, which also slows the melee and throw wind-up.
            if (difficulty < Difficulty.Hard)
            {
                offWeapons[0].speed = 13;
                hitAnimation.FrameTime = 0.075f;
            }
            if (difficulty == Difficulty.Easy)
            {
                offWeapons[0].speed = 10;
                hitAnimation.FrameTime = 0.08f;
            }
            // The trajectory target is a fixed offset: 1500 px straight down or up for vertical
            // throws, and 1200 px left or right for horizontal ones, by HorizontalShotDir.
            if (VerticalShotDir != 0)
            {
                if (VerticalShotDir == 1)
                    offWeapons[0].loadTraiettoria(new Vector2(0, 1500), 0, 1);
                else
                    offWeapons[0].loadTraiettoria(new Vector2(0, -1500), 0, 1);
            }
            else
            {
                if (HorizontalShotDir == 1)
                    offWeapons[0].loadTraiettoria(new Vector2(1200, 0), 1, 0);
                else
                    offWeapons[0].loadTraiettoria(new Vector2(-1200, 0), 1, 0);
            }
            offWeapons[0].Shoot(offWeapons[0].Position, facing, offWeapons[0].verticalDirection);
            // Moves the blade from the idle pool to the in-flight list; this must come before the
            // RemoveAt so the blade is not lost.
            weapons.Add(offWeapons[0]);
            offWeapons.RemoveAt(0);
            audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
        }

        public void UpdateWeapons(Player kandar, GameTime gameTime, ref GroundTile[] ground, ref GroundTile[] groundsWalls, float maxCameraPositionY, Cinemation cine)
        {
            // Seconds since the last frame, handed to each blade's Move so travel does not depend
            // on frame rate.
            float lastFrameElapsedGameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (Weapon w in weapons)
            {
                // Touching the player ends the blade and flags the player as hit; the blade still
                // runs the rest of this loop body for this frame.
                if (w.HitBox.Intersects(kandar.HitBox))
                {
                    w.isActive = false;
                    kandar.isGettingHit = true;
                    cine.Add(w.bulletHitAnimation, w.position, w.sprite, w.facing, w.scale, Color.White, 0);
                }
                // Counts frames, not seconds, before the blade starts moving and animating.
                if (w.idleBeforeStart > 0)//Delay dynamic to control gun rate of fire
                    w.idleBeforeStart--;
                else
                {
                    w.sprite.PlayAnimation(w.bulletAnimation);
                    w.Move(lastFrameElapsedGameTime, cine);
                }
                // Any wall the blade touches ends it.
                foreach (GroundTile gr in groundsWalls)
                {
                    if (w.isActive && w.HitBox.Intersects(gr.hitWallBox))
                        w.isActive = false;
                }
                if (w.isActive && w.bulletAnimation != null)
                {
                    // An active familiar that overlaps the blade slashes it: the blade is
                    // cancelled and a hit effect plays at its hit box.
                    if (kandar.FamiglioBlackDemon.isActive)
                        if (w.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            w.isActive = false;
                            cine.Add(w.bulletHitAnimation, w.HitBoxPosition, w.sprite, direction, w.scale, Color.White, 0);
                        }
                }
            }
            // Two passes: inactive blades are first copied back to the idle pool, then removed
            // from the in-flight list.
            for (int i = 0; i < weapons.Count; i++)
            {
                if (!weapons[i].isActive)
                {
                    offWeapons.Add(weapons[i]);
                }
            }
            // Iterates backwards so RemoveAt does not shift the indices still to be visited.
            for (int i = weapons.Count - 1; i >= 0; i--)
            {
                if (P(weapons[i]))
                    weapons.RemoveAt(i);
            }
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite,
    Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // A dying rogue takes no more familiar damage.
            if (isDying)
                return;
            if (Intersects(CollisionCheckBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0f);
                sHit.Clear();
                // Floating text shows damage times 10, the same scale used for bullet hits below.
                sHit.Append("-").Append(damage * 10);
                txtToDraw.Add(sHit, 1.5f, new Vector2((float)CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                // Death is triggered only while isActive is still set, and remembers the
                // familiar's hit animation for the death scatter.
                if (hitPoints <= 0 && isActive)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                }
            }
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine,
            TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isDying)
                return;
            // Both flags are recomputed from this frame's hits; isGettinHit also gates damage, so
            // each call deals damage at most once.
            isFlamed = false;
            isGettinHit = false;
            // Until aggravated, the rogue ignores projectiles while the player is outside its
            // arena: X in [6800, 15600] on level 2, or X at most 7800 on level 6.
            if (!isChasing)
            {
                if (levNumber == 2)
                    if (kandar.Position.X < 6800 || kandar.Position.X > 15600)
                        return;
                if (levNumber == 6)
                    if (kandar.Position.X > 7800)
                        return;
            }
            foreach (Weapon w in lb)
            {
                // A projectile within 650 px horizontally and 160 px vertically that travels
                // against the rogue's direction aggravates it, whether or not it hits.
                if (Math.Abs(w.HitBox.X - CollisionBox.X) < 650)
                    if (Math.Abs(w.HitBox.Y - CollisionBox.Y) < 160)
                        if (w.directionX != direction)
                        {
                            if (!isHitting && !isShooting)
                            {
                                isChasing = true;
                            }
                        }
                if (w.isActiveAndReady())
                {
                    if (Intersects(w.HitBox))
                    {
                        // While throwing and not frozen, the rogue deflects a solid projectile: it
                        // plays the miss effect, destroys it and returns, so no other projectile
                        // is checked this frame.
                        if (isShooting && !isFreezed && !w.isEnemyPassable)
                        {
                            cine.Add(w.bulletMissAnimation, w.Position, w.sprite, facing, w.scale, Color.White, 0);
                            w.isActive = false;
                            w.PlayMissSound(audio);
                            return;
                        }
                        else
                        {
                            if (!isGettinHit)
                            {
                                // Passable projectiles go through and stay alive; solid ones are
                                // consumed by the hit.
                                if (!w.isEnemyPassable)
                                    w.isActive = false;
                                if (!isChasing)
                                    isChasing = true;
                                // The death tint is chosen in order, so a later rule wins: white,
                                // light blue for electric, (50, 250, 250) for armourWear 3, red
                                // for flame.
                                deathColor = Color.White;
                                if (w.mustElectric)
                                    deathColor = Color.LightBlue;
                                if (kandar.armourWear == 3)
                                {
                                    deathColor.R = 50;
                                    deathColor.G = 250;
                                    deathColor.B = 250;
                                }
                                if (w.mustFlame)
                                    deathColor = Color.Red;
                                isGettinHit = true;
                                hitPoints -= w.damage;
                                //Draw an explosion animation at the bullet position
                                cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, 1, Color.White, 0);

                                sHit.Clear();
                            // The damage is cast to int before scaling, so fractional damage is
                            // shown rounded down.
                            sHit.Append("-").Append((int)w.damage * 10);
                            txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), w.Position.Y - 20f), 5f, Color.Red, true, w.facing, true);

                            if (w.isEnemyPassable)
                            {
                                if (w.hitPassableSoundInstance != null)
                                    audio.PlaySound(w.hitPassableSoundInstance);
                            }
                            else
                                w.PlayHitSound(audio);

                               // Adds the damage to bottePrese; the combo window opened on the
                               // first hit is closed after maxTimerCombo by Update.
                               if(!isJumping)
                                isGettinHit = true;
                                if (comboActive)
                                {
                                    bottePrese += w.damage;
                                }
                                else
                                {
                                    comboActive = true;
                                    bottePrese += w.damage;
                                }
                            }
                            // Checked after every hit that overlaps, including ones in the same
                            // frame that dealt no damage; isEnemyActive stops the score from being
                            // counted twice.
                            if (hitPoints <= 0)
                            {
                                if (isEnemyActive)
                                {
                                    // Awards 50 points, or 100 when the player has
                                    // hasQuadrifoglio.
                                    kandar.scorePoints += 50 * (kandar.hasQuadrifoglio ? 2 : 1);
                                    isDying = true;
                                    hitDieAnim = w.bulletHitAnimation;
                                    if (comboActive)
                                    {
                                        // A kill ends the combo with FATAL text only if its damage
                                        // exceeds 80; under that, nothing is shown at death.
                                        if (bottePrese > 80)
                                        {
                                            sFatal.Clear();
                                            sFatal.Append("FATAL !!\n  -").Append(bottePrese);
                                            txtToDraw.Add(sFatal, 1.2f, new Vector2((float)CollisionBox.X, (float)CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                                        }
                                    }
                                }
                            }
                        }
                        // Status effects apply on every overlapping projectile that was not
                        // deflected, even when isGettinHit stopped it from dealing damage.
                        if (w.mustFlame)
                        {
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        if (w.mustBurn)
                        {
                            // The BURNING! label appears only on the first burning hit; later hits
                            // just keep the flags set.
                            if (!isBurning)
                            {
                                strEffect.Clear();
                                strEffect.Append("BURNING!");
                                txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), w.Position.Y - 40f), 20f, Color.Red, true, w.facing, true);
                            }
                            isBurning = true;
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        if (w.mustBleed)
                        {
                            if (!isBleeding)
                            {
                                strEffect.Clear();
                                strEffect.Append("BLEEDS!");
                                txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), w.Position.Y - 40f), 20f, Color.Red, true, w.facing, true);
                            }
                            isBleeding = true;
                        }
                        // The inner isPoisoned check is already guaranteed by the outer condition,
                        // so the label shows once per poisoning.
                        if (w.mustPoison && ! isPoisoned)
                        {
                            if (!isPoisoned)
                            {
                                strEffect.Clear();
                                strEffect.Append("POISONED!");
                                txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), w.Position.Y - 40f), 20f, Color.Violet, true, w.facing, true);
                            }
                            isPoisoned = true;
                        }
                        // Freezing restarts both freeze timers at their maximum; a rogue that is
                        // already frozen is not refrozen.
                        if (w.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                            strEffect.Clear();
                            strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), w.Position.Y - 40f), 20f, Color.Blue, true, w.facing, true);
                        }
                    }
                }
            }
        }

        private bool Intersects(Rectangle x)
        {
            // A hit on either the body or the arms box counts, so the reach grows during a melee
            // swing and while running.
            if (x.Intersects(CollisionBox) || x.Intersects(CollisionBoxArms))
                return true;
            else
                return false;
        }

        Vector2 shadowPos = new Vector2();

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, 
            ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Once defeated, the rogue stays active (isActive) only while one of its blades is
            // still in flight, so those blades keep updating.
            if (!isEnemyActive)
            {
                bool remove = false;
                foreach (Weapon w in weapons)
                {
                    if (w.isActive)
                        remove = true;
                }
                if (!remove)
                    isActive = false;
            }
            #region isWinded
            // While winded, every blade in flight is destroyed each frame, until maxTimeToBeWinded
            // seconds have passed.
            if (isWinded)
            {
                foreach (Weapon w in weapons)
                {
                    w.isActive = false;
                    cine.Add(w.bulletHitAnimation, w.HitBoxPosition, w.sprite, direction, w.scale, Color.White, 0);
                }
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }
            #endregion
            foreach (Weapon w in lb)
            {
                // Certain player weapons, picked by name and armourKind, destroy any rogue blade
                // they overlap; while winded, every blade is destroyed.
                if (isWinded || (w.name == 5 && w.armourKind != 7 && w.armourKind != 5 && w.armourKind != 4 && w.armourKind != 8) || //The trikee Master or Otzi's Tornado
                       w.name == 35 || w.name == 33 || w.name == 32 || w.name == 40 || w.name == 643/*Nazgul*/)//Canon & hydra & star tornado
                    foreach (Weapon wHydra in weapons)
                        if (isWinded || (wHydra.HitBox.Intersects(w.HitBox) && wHydra.isActive))
                        {
                            wHydra.isActive = false;
                            cine.Add(wHydra.bulletHitAnimation, wHydra.HitBoxPosition, wHydra.sprite, direction, wHydra.scale, Color.White, 0);
                        }
            }

            // Blades update before the rogue's own logic and even when the early returns below
            // skip it.
            UpdateWeapons(kandar, gameTime, ref groundLocal, ref groundsWalls, 0, cine);
       
            if (isBlackHoled)
            {
                isGettinHit = false;
                // Pulls the rogue along the straight line from its position to the black hole: it
                // moves 10 px in X per frame and recomputes Y from the slope m and intercept q.
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float q = -position.X * m + (position.Y);
                int factorX = -1;
                if (kandar.blackHolePos.X > position.X)
                    factorX = 1;
                position.X += 10 * factorX;
                position.Y = m * position.X + q;
                // If the step overshoots the hole in X, the rogue snaps onto it; within 50 px in X
                // and 80 px in Y it is consumed.
                if ((kandar.blackHolePos.X - position.X) * factorX <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50)
                    isEnemyActive = false;
            }
            else
            {
                // The AI freezes while the player is outside the active range: X in [6000, 15600]
                // on level 2, or X at most 10000 on level 6.
                if (levNumber == 2)
                    if (kandar.Position.X < 6000 || kandar.Position.X > 15600)
                        return;
                if (levNumber == 6)
                    if (kandar.Position.X > 10000)
                        return;
                // Keeps a level-2 rogue from moving left of X 6820.
                if (levNumber == 2 && position.X < 6820)
                    position.X = 6820;
                if (comboActive)
                {
                    timerCombo += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // When the combo window closes, a total above 55 shows a CRITICAL label; then
                    // the combo resets.
                    if (timerCombo >= maxTimerCombo)
                    {
                        if (bottePrese > 55)
                        {
                            sCritical.Clear();
                            sCritical.Append("CRITICAL\n  -").Append(bottePrese);
                            txtToDraw.Add(sCritical, 1.2f, new Vector2((float)CollisionBox.X, (float)CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                        }
                        timerCombo = 0;
                        comboActive = false;
                        bottePrese = 0;
                    }
                }

                // Facing follows the movement direction each frame, before any branch uses it for
                // hit boxes.
                facing = direction;
                if (isDying)
                {
                    Dies(cine, audio, gameTime);
                }
                else
                {
                    if (!isEnemyActive)
                        return;
                    // Cleared here so UpdateBulletCollision can set it again for this frame's
                    // hits.
                    isGettinHit = false;
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                    //Update Freeze
                    if (isFreezed)
                    {
                        // In the last third of the freeze the rogue shakes: with vFrz 4 and sFrz
                        // -1 the X shifts go +4, 0, -4, 0 and so on.
                        if (freezeTime < MaxFreezeTime / 3f)
                        {
                            if (sFrz <= 0)
                            {
                                vFrz *= -1;
                                position.X += vFrz;
                            }
                            sFrz *= -1;
                        }
                        if (freezeTime > 0)
                            freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        // Thawing happens on the frame the freeze time reaches zero.
                        if (freezeTime <= 0)
                            isFreezed = false;
                    }

                    if (!isFreezed)
                    {
                        // Recharging blades takes over the whole frame and returns before
                        // HandleCollisions, so the rogue holds its position until the animation
                        // reaches frame 9.
                        if (isChargingWeapon)
                        {
                            ChargeWeapon();
                            return;
                        }
                        // Falling: gravity adds 0.5 px per frame to the fall speed, capped at 12
                        // px per frame, while the rogue keeps running or walking in the air.
                        if (!isOnGround && !isJumping && !isShooting)
                        {
                            velocity.Y += 0.5f;
                            if (velocity.Y > 12)
                                velocity.Y = 12;
                            position.Y += velocity.Y;
                            if (isChasing && !isBlocked)
                                Charge(gameTime);
                            else
                                Walk(gameTime);
                            // During a chase, a fall near its start (velocity.Y below 1) becomes a
                            // jump when the player is more than 230 px away or is not at least 50
                            // px below the rogue's feet.
                            if (isChasing && (Math.Abs(kandar.LeftFoot.X - this.LeftFoot.X) > 230 || kandar.LeftFoot.Y < this.LeftFoot.Y + 50))
                                if (!isJumping && velocity.Y < 1)
                                    GoJump();
                        }
                        else
                        {
                            if (isShooting)
                            {
                                if (sprite.Animation != hitAnimation)
                                    sprite.PlayAnimation(hitAnimation);
                                // The blade is released on frame 3 of the throw; Shoot's
                                // empty-list check stops repeats while the frame index stays 3.
                                if (sprite.FrameIndex == 3)
                                {
                                    if (shotsUp)
                                        v = -1;
                                    if (shotsDown)
                                        v = 1;
                                    if (shotsDown || shotsUp)
                                        h = 0;
                                    // With no up or down request, the throw is horizontal toward
                                    // the facing.
                                    if (!shotsDown && !shotsUp)
                                    {
                                        h = facing;
                                        v = 0;
                                    }
                                    Shoot(weapons, h, v, audio);
                                }
                                // After frame 5 the throw ends; on the ground the rogue then plays
                                // the recharge animation.
                                if (sprite.FrameIndex >= 5)
                                {
                                    isShooting = false;
                                    if (isOnGround)
                                        isChargingWeapon = true;
                                }
                            }
                            else
                                if (isChasing && !isBlocked)
                                {
                                    Charge(gameTime);
                                    isLookinForPlatform = false;
                                    // When the player is within 40 px horizontally and more than
                                    // 50 px below, a 1 in 20 roll makes the rogue drop through,
                                    // and otherwise it throws straight down if free to.
                                    if (isChasing && (Math.Abs(kandar.LeftFoot.X - LeftFoot.X) < 40 && kandar.LeftHead.Y > LeftFoot.Y + 50))
                                        if (n.Next(0, 20) == 1)
                                            GoJumpDown();
                                        else
                                            if (isChasing && !isWinded && !isPoisoned && !isShooting && !isHitting && weapons.Count == 0)
                                            {
                                                isShooting = true;
                                                shotsUp = false;
                                                shotsDown = true;
                                            }
                                    // When the player stands above the rogue's head, it looks for
                                    // a platform to climb. Level 6 considers tiles starting at X
                                    // 6860 or less, within 500 px and 10 to 150 px above the feet;
                                    // other levels use tiles from X 6860 on, within 1000 px and 10
                                    // to 100 px above.
                                    if (kandar.IsOnGround && kandar.HitBox.Y + kandar.HitBox.Height < LeftHead.Y && !isJumping)
                                    {
                                        if (levNumber == 6)
                                            groundToJump = groundLocal.Where(i => i.pointA.X >= LeftHead.X - 1200 &&
                                                i.pointA.X <= 6860
                                                && Math.Abs(position.X - i.pointA.X) < 500 &&
                                                i.pointB.X <= LeftHead.X + 1200 &&
                                                i.pointA.Y > rightFoot.Y - 150 &&
                                                i.pointA.Y < rightFoot.Y - 10).ToList();
                                        else
                                            groundToJump = groundLocal.Where(i => i.pointA.X >= LeftHead.X - 1200 && 
                                                i.pointA.X >= 6860 &&
                                                Math.Abs(position.X - i.pointA.X) < 1000 &&
                                                i.pointB.X <= LeftHead.X + 1200 &&
                                                i.pointA.Y > rightFoot.Y - 100 &&
                                                i.pointA.Y < rightFoot.Y - 10).ToList();
                                        // Orders the candidates by how close their starting Y is
                                        // to the bottom of the body box, so the loop below handles
                                        // the nearest one.
                                        groundToJump = groundToJump.OrderBy(x => Math.Abs(x.pointA.Y - (CollisionBox.Y + CollisionBox.Height))).ToList();
                                        // With no platform, the rogue just turns toward the
                                        // player; otherwise isLookinForPlatform stops the
                                        // end-of-frame CheckDirection from undoing the turn.
                                        if (groundToJump.Count == 0)
                                            CheckDirection(kandar);
                                        else
                                            isLookinForPlatform = true;
                                        // Only the first candidate is used (the loop always
                                        // breaks); the rogue turns toward its start and jumps once
                                        // it is within 200 px.
                                        foreach (GroundTile g in groundToJump)
                                        {
                                            if (g.pointA.X < LeftFoot.X && !isBlocked)
                                            {
                                                direction = -1;
                                                facing = -1;
                                            }
                                            else
                                                if (g.pointA.X > LeftFoot.X && !isBlocked)
                                                {
                                                    direction = 1;
                                                    facing = 1;
                                                }
                                            if (g.pointA.X > LeftFoot.X - 200 && g.pointA.X < LeftFoot.X && !isBlocked)
                                            {
                                                direction = -1;
                                                facing = -1;
                                                if (!isJumping && isOnGround)
                                                    GoJump();
                                            }
                                            else
                                            {
                                                if (g.pointA.X < LeftFoot.X + 200 && g.pointA.X > LeftFoot.X && !isBlocked)
                                                {
                                                    direction = 1;
                                                    facing = 1;
                                                    if (!isJumping && isOnGround)
                                                        GoJump();
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            // Advances the jump arc in any non-falling state, including during a
                            // chase.
                            if (isJumping)
                            {
                                Jump(gameTime);
                            }
                            //check possible attack
                            if ((
                                (direction == -1 && LeftFoot.X - kandar.LeftFoot.X <= 70 && LeftFoot.X > kandar.LeftFoot.X) ||
                                (direction == 1 && position.X - kandar.LeftFoot.X >= -100 && LeftFoot.X < kandar.LeftFoot.X)) &&
                                ((!isJumping && Math.Abs(LeftHead.Y - kandar.HitBox.Y) <= 90) ||
                                (isJumping && Math.Abs(CollisionBox.Y + collisionBox.Height - kandar.HitBox.Y) <= 150)) &&
                                (!isHitting && !isShooting))
                            {
                                // Resetting the frame index here matters because Attack ends the
                                // swing at frame 5.
                                sprite.FrameIndex = 0;
                                isHitting = true;
                            }
                            if (isHitting && !isShooting)
                                Attack();
                            //========NORMAL WALKING
                            int jump = 60;
                            if (levNumber == 6)
                                jump = 350;
                            if (!isBlocking && !isHitting && !isFreezed)
                            {
                                // The player within 350 px horizontally and within that vertical
                                // range turns an idle rogue into a chaser; otherwise it keeps
                                // walking in place.
                                if (Math.Abs(position.X - kandar.Position.X) <= 350 &&
                                    ((!isJumping && Math.Abs(position.Y - kandar.Position.Y) <= jump) ||
                                    (isJumping && Math.Abs(position.Y - kandar.Position.Y) <= 350)))
                                {
                                    if (!isChasing && !isShooting)
                                        isChasing = true;
                                }
                                else
                                    if (!isChasing && !isShooting)
                                        Walk(gameTime);
                            }
                        }
                        //========NORMAL WEAPON
                        if (isChasing && !isShooting && !isWinded && !isPoisoned && !isHitting &&
                            (Math.Abs(kandar.Position.X - Position.X) > 400 && (Math.Abs(kandar.Position.Y - Position.Y) < 100)))
                        {
                            if (n.Next(0, 15) == 1 &&
                                weapons.Count == 0)
                            {
                                shotsUp = false;
                                shotsDown = false;
                                isShooting = true;
                            }
                        }
                        if (!isShooting && isChasing && !isWinded && !isPoisoned && !isWinded)
                        {
                            // A second, timed roll: every 0.5 s, with the player more than 450 px
                            // away, there is a 1 in 10 chance to throw.
                            timerBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (timerBeforeShot > maxTimerBeforeShot)
                            {
                                timerBeforeShot = 0;
                                if ((Math.Abs(kandar.Position.X - Position.X) > 450 && (Math.Abs(kandar.Position.Y - Position.Y) < 100)) && !isHitting && !isShooting)
                                {
                                    v = 0;
                                    h = 1;
                                    if (kandar.Position.X < Position.X)
                                        h = -1;
                                    sprite.FrameIndex = 0;
                                    if (n.Next(0, 10) == 1 && weapons.Count == 0)
                                    {
                                        shotsUp = false;
                                        shotsDown = false;
                                        isShooting = true;
                                    }
                                }
                            }
                            // Body contact during a chase damages the player and sprays two blood
                            // particles 10 px apart toward the facing side.
                            if (Intersects(kandar.HitBox))
                            {
                                sanguePosition.X = CollisionBox.X;
                                sanguePosition.Y = LeftHead.Y + 80f;
                                sanguePosition.Z = -20;
                                sangueParticles[0].AddParticle(sanguePosition, Vector3.Zero);
                                sanguePosition.X += 10 * facing;
                                sangueParticles[0].AddParticle(sanguePosition, Vector3.Zero);
                                kandar.isGettingHit = true;
                            }
                        }
                    }
                    // Collision runs last, so every move made above this frame is corrected
                    // against the arena tiles.
                    HandleCollisions(ref groundLocal, kandar);
                    // Landing ends a jump, so the next frame's Jump call does not keep adding
                    // jumpStep.
                    if (isOnGround && isJumping)
                        isJumping = false;
                    // Falling below Y 1000 removes the rogue.
                    if (position.Y > 1000)
                        isActive = false;
                    // Grounded chasers turn to face the player unless a platform search has
                    // already picked a direction.
                    if(isOnGround && isChasing && !isLookinForPlatform)
                         CheckDirection(kandar);
                }
            }
        }

        private void ChargeWeapon()
        {
            if (sprite.Animation != chargeWeaponAnimation)
                sprite.PlayAnimation(chargeWeaponAnimation);
            // The recharge animation runs through frame 9 before the AI resumes.
            if (sprite.FrameIndex >= 9)
                isChargingWeapon = false;
        }

        public void CheckDirection(Player kandar)
        {
            // The rogue turns only when the player's body is clearly past its head on the left or
            // past its right foot on the right; inside that band it keeps its direction, and while
            // blocked it never turns.
            if (kandar.LeftFoot.X + kandar.HitBox.Width < LeftHead.X && !isBlocked)
            {
                direction = -1;
                facing = -1;
            }
            else
            {
                if (kandar.LeftFoot.X > RightFoot.X && !isBlocked)
                {
                    direction = 1;
                    facing = 1;
                }
            }
        }

        public void Jump(GameTime gameTime)
        {
            // jumpStep rises by 50 px per second each frame and is capped at 15. With 1/60 s
            // frames it goes from -15 up to 0 in about 18 frames, so the rogue rises, then falls
            // at up to 15 px per frame.
            jumpStep += 50f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (jumpStep > 15)
                jumpStep = 15;
            position.Y += jumpStep;

            // The jump pose is skipped during a swing, so a jumping melee keeps the hit animation.
            if(!isHitting)
                sprite.PlayAnimation(jumpAnimation);
        }

        public void GoJump()
        {
            // The 26 px lift gets the feet out of HandleCollisions' 25 px snap band, so the rogue
            // is not put back on the ground this frame.
            position.Y -= 26f;
            jumpStep = this.maxJumpStep;
            isJumping = true;
        }

        public void GoJumpDown()
        {
            // Dropping down doubles as a dive attack. The 36 px drop clears the current platform's
            // snap band, and a zero jumpStep starts the fall from rest.
            if(!isHitting && !isShooting)
                isHitting = true;
            position.Y += 36f;
            jumpStep = 0;
            isJumping = true;
        }

        public void Charge(GameTime gameTime)
        {
            // No movement while blocked, mid-throw, or swinging on the ground.
            if (isBlocked || isShooting || (isHitting && isOnGround))
                return;
            speed = chargeSpeed;
            // In the air the base speed is divided by 1.3 and then doubled below, so a jump covers
            // about 769 px/s against 500 on the ground. With 1/60 s frames that is about 12.8 px
            // and 8.3 px per frame.
            if (isJumping)
                speed /= 1.3f;
            if(!isJumping && !isHitting)
                sprite.PlayAnimation(runAnimation);
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isJumping)
                velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
            if (isPoisoned)
                velocity.X /= 2;
            // Poison halves the step and being winded cancels it, so a winded rogue runs in place.
            position.X += velocity.X * direction * (isWinded ? 0 : 1);
        }

        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            // True only on the last frame of the given animation, compared against the sprite's
            // current frame index.
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reused between calls and cleared at the start of each, so per-frame collision does not
        /// build new lists.
        /// </summary>
        private List<GroundTile> grToCheck = new List<GroundTile>(50);
        private List<GroundTile> resultV = new List<GroundTile>(20);
        private List<GroundTile> resultH = new List<GroundTile>(50);

        public void HandleCollisions(ref GroundTile[] ground, Player kandar)
        {
            // Both flags are rebuilt every call and stay false unless a tile below sets them.
            isOnGround = false;
            isBlocked = false;
            for (int i = 0; i < grToCheck.Count; i++)
            {
                grToCheck[i] = null;
            }
            grToCheck.Clear();
            // A tile is kept if it kills the player or overlaps the foot span [LeftFoot.X,
            // RightFoot.X] horizontally; all others are ignored.
            for (int i = 0; i < ground.Length; i++)
                if (ground[i].isKillingPlayer || (ground[i].pointA.X >= LeftFoot.X && ground[i].pointA.X <= RightFoot.X) ||
                    (ground[i].pointA.X <= LeftFoot.X && ground[i].pointB.X >= RightFoot.X) ||
                    (ground[i].pointB.X <= RightFoot.X && ground[i].pointB.X >= LeftFoot.X))
                    grToCheck.Add(ground[i]);
            for (int i = 0; i < resultV.Count; i++)
            {
                resultV[i] = null;
            }
            resultV.Clear();
            // Tiles with equal X at both ends are walls; all the rest, flat or sloped, are floors.
            foreach (GroundTile gr in grToCheck)
                if (gr.pointA.X == gr.pointB.X)
                    resultV.Add(gr);
            for (int i = 0; i < resultH.Count; i++)
            {
                resultH[i] = null;
            }
            resultH.Clear();
            foreach (GroundTile gr in grToCheck)
                if (gr.pointA.X != gr.pointB.X)
                    resultH.Add(gr);
            foreach (GroundTile gr in resultV)
            {
                float angularCoefV = (gr.pointB.Y - gr.pointA.Y) / (gr.pointB.X - gr.pointA.X);
                // Moving right, a wall within 40 px to the left of the right foot that spans the
                // body height pushes the rogue back, marks it blocked and starts a jump to climb.
                if (direction == 1 && !gr.notBlockJump &&
                    gr.pointA.X >= RightFoot.X - 40 && gr.pointA.X <= RightFoot.X
                    && (gr.pointA.Y <= LeftHead.Y && gr.pointB.Y >= RightFoot.Y))
                {
                    position.X -= Math.Abs(gr.pointA.X - RightFoot.X);
                    // The extra 0.0005 px keeps the foot strictly off the wall's X after the push.
                    position.X -= 0.0005f;
                    isBlocked = true;
                    if (!isJumping)
                        GoJump();
                }
                else
                    if (direction == -1 && !gr.notBlockJump &&
                        gr.pointA.X >= LeftHead.X && gr.pointA.X <= LeftHead.X + 40
                        && (gr.pointA.Y <= LeftHead.Y && gr.pointB.Y >= RightFoot.Y))
                    {
                        position.X += Math.Abs(gr.pointA.X - LeftFoot.X);
                        position.X += 0.0005f;
                        if (!isJumping)
                            GoJump();
                    }
            }
            foreach (GroundTile gr in resultH)
            {
                float angularCoefH = (gr.pointB.Y - gr.pointA.Y) / (gr.pointB.X - gr.pointA.X);
                // The floor's Y under the left foot comes from the tile's slope. The foot counts
                // as on it when within 25 px above or below that Y, rounded. For a tile from
                // (1000, 500) to (1200, 600) and a foot at X 1060, the floor Y is 530.
                if (LeftFoot.Y >= (float)Math.Round(gr.pointA.Y + angularCoefH * (LeftFoot.X - gr.pointA.X)) &&
                    LeftFoot.Y <= (float)Math.Round(gr.pointA.Y + angularCoefH * (LeftFoot.X - gr.pointA.X)) + 25 ||
                    LeftFoot.Y <= (float)Math.Round(gr.pointA.Y + angularCoefH * (LeftFoot.X - gr.pointA.X)) &&
                    LeftFoot.Y >= (float)Math.Round(gr.pointA.Y + angularCoefH * (LeftFoot.X - gr.pointA.X)) - 25)
                    if ((LeftFoot.X < gr.pointA.X - 10 && Math.Abs(angularCoefH) <= 0.5f && RightFoot.X > gr.pointA.X &&
                        RightFoot.X <= gr.pointB.X) || ((LeftFoot.X >= gr.pointA.X) && (LeftFoot.X <= gr.pointB.X)
                        && (RightFoot.X >= gr.pointB.X)) || ((LeftFoot.X >= gr.pointA.X) && (RightFoot.X <= gr.pointB.X)))
                    {
                        // Places the feet exactly on the line. For a flat tile at Y 500 and Height
                        // 180, position.Y becomes 320; the flat case skips the float slope
                        // product.
                        position.Y = gr.pointA.Y + angularCoefH * (LeftFoot.X - gr.pointA.X) - Height;
                        if (gr.pointA.Y == gr.pointB.Y)
                            position.Y = gr.pointA.Y - Height;
                        isOnGround = true;
                        velocity.Y = 0;
                        // The first tile that fits decides the landing; later tiles are not
                        // checked.
                        break;
                    }
            }
        }

        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool front, bool isGameAnimatingSprites)
        {
            foreach (Weapon w in weapons)
            {
                // Blades still in their start delay stay hidden, and blades marked additive are
                // left for the additive pass, which draws nothing for this rogue.
                if (w.idleBeforeStart == 0 && !w.mustDrawAdditive)
                {
                    w.Draw(sb, gameTime, isGameAnimatingSprites);
                }
            }
        }

        public override bool hasAdditiveWeapons()
        {
            // This rogue never draws additive blades, so the additive pass can skip it.
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        /// <summary>
        /// rotation and scale are changed only by the black hole spin in Draw; startUp resets them.
        /// </summary>
        float rotation = 0;
        float scale = 1;
        /// <summary>
        /// Damage added up over the current combo window; it feeds the CRITICAL and FATAL labels.
        /// </summary>
        float bottePrese = 0;
        float maxTimerCombo = 0.5f;
        bool comboActive = false;
        

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Blades are drawn before the body, so the rogue appears over its own blades.
            DrawWeapons(gameTime, sb, false, isGameAnimatingSprites);
            if (sprite.Animation == null)
                return;

            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else
                if (facing > 0)
                    flip = SpriteEffects.None;

            Color color = Color.White;
            // A frozen rogue that was not hit this frame takes the death tint; a flamed rogue that
            // was hit shows red.
            if (isFreezed && !isGettinHit)
            {
                color = deathColor;
            }
            if (isFlamed && isGettinHit)
                color = Color.Red;
            if (isEnemyActive)
            {
                bool doDraw = true;
                // While dying, the sprite stops animating and is hidden on about 1 in 4 frames,
                // which makes it flicker.
                if (isDying)
                {
                    sprite.Animation.mustAnimate = false;
                    color = deathColor;
                    if (n.Next(4) == 1)
                        doDraw = false;
                }
                if (doDraw)
                {
                    // Frozen rogues are drawn paused and tinted cyan, and the shadow and other
                    // tints are skipped.
                    if (isFreezed)
                    {
                        sprite.Animation.mustAnimate = false;
                        sprite.Draw(gameTime, sb, position, 0, 1, flip, Color.Cyan, isGameAnimatingSprites);
                        return;
                    }
                    sprite.Animation.mustAnimate = true;
                    shadowPos.X = position.X + 30;
                    shadowPos.Y = LeftFoot.Y - 70f;
                    // A ground shadow is drawn only on level 6 and only while the rogue stands on
                    // a tile.
                    if (levNumber == 6 && isOnGround)
                    {
                        spriteShadow.PlayAnimation(Art.ShadowAnimation);
                        spriteShadow.Animation.mustAnimate = true;
                        spriteShadow.Draw(gameTime, sb, shadowPos, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
                    }
                    // Inside a black hole the sprite spins 1 radian and shrinks by 0.005 per draw;
                    // scale can overshoot to slightly below zero.
                    if (isBlackHoled)
                    {
                        if (scale > 0)
                            scale -= 0.005f;
                        rotation += 1;
                        sprite.Draw(gameTime, sb, position, rotation, scale, flip, color, isGameAnimatingSprites);
                        return;
                    }
                    // Poison picks a new random violet each draw (red 120 to 154, blue 180 to
                    // 244), so the tint shimmers.
                    if (isPoisoned)
                    {
                        deathColor = Color.DarkViolet;
                        deathColor.R = (byte)n.Next(120, 155);
                        deathColor.B = (byte)n.Next(180, 245);
                        color = deathColor;
                    }
                    if (isFlamed)
                        color = Color.Red;
                    if (isBurning)
                    {
                        // The green channel is a byte, so adding 18 each draw wraps past 255 and
                        // cycles the burn tint.
                        burnColor.G += 18;
                        deathColor = burnColor;
                        color = deathColor;
                    }
                    sprite.Draw(gameTime, sb, position, 0, 1, flip, color, isGameAnimatingSprites);

                    GraphicsDevice device = sb.GraphicsDevice;
                    // The blood emitter gets a camera each frame: a world matrix that shifts by
                    // the camera position, and an orthographic projection with Y pointing down, so
                    // particles line up with the sprite's pixel coordinates.
                    Matrix world = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0);
                    Matrix projection = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1000);
                    for (int i = 0; i < sangueParticles.Length; i++)
                        sangueParticles[i].SetCamera(world, projection);
                }
            }
        }
    }
}
