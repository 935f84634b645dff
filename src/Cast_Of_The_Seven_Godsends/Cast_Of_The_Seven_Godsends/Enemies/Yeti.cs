/*
 * Runs a snow-throwing enemy that patrols sloped ground, chooses between a ground-slam that
 * launches a rolling snowball and a forward leap, and reacts to the player's weapons, status
 * effects and a black hole. LoadContent must run before startUp, because startUp fills a pool of
 * 30 idle snowballs with the loaded snow animation and Update collides against the ground
 * LoadContent filtered. Once the player is past X 13000, each Update moves in-flight snowballs and
 * then runs one of three branches: the black-hole pull, the death sequence, or normal behaviour
 * ending in damage intake, ground snapping and walking. Snowballs pass between the offBullet pool
 * and the Bullet list: Shoot takes from the pool's front, and UpdateWeapons hands spent ones back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Position, facing, hitPoints, speed and the status flags are not declared here; they are used
    /// as inherited from Enemy, whose update, collision and draw hooks this class overrides.
    /// </summary>
    class Yeti : Enemy
    {
        Animation walkAnimation, jumpAnimation, hitAnimation, deathAnimation;
        Animation snowAnimation, sbuffAnimation, shadowAnimation;
        /// <summary>
        /// sprite plays the body animations; shadowSprite only ever plays the shadow loop under the
        /// feet.
        /// </summary>
        AnimationPlayer sprite, shadowSprite;
        SoundEffect hitDiesSound;
        /// <summary>
        /// A single instance is kept per sound, so each PlaySound call goes to the same instance
        /// instead of stacking new ones.
        /// </summary>
        SoundEffectInstance hitDiesSoundInstance;
        SoundEffect bonkSound;
        SoundEffectInstance bonkSoundInstance;

        /// <summary>
        /// timerCombo counts seconds from the hit that opened a combo. Update closes the combo once
        /// the timer reaches maxTimerCombo (0.5 s).
        /// </summary>
        float timerCombo, maxTimerCombo = 0.5f;
        bool comboActive = false;
        bool isShooting, isWalking;

        bool isJumping;
        /// <summary>
        /// timeForWaitToShot counts seconds since the last attack or leap ended. Update considers a
        /// new one only after it reaches maxTimeForWaitToShot (1 s).
        /// </summary>
        float timeForWaitToShot, maxTimeForWaitToShot = 1;
        /// <summary>
        /// offBullet holds idle snowballs and Bullet holds those in flight. Shoot moves one from
        /// offBullet to Bullet, and UpdateWeapons returns inactive ones to offBullet and drops them
        /// from Bullet.
        /// </summary>
        public List<Weapon> offBullet, Bullet;
        Vector2 startBullet;

        Vector2 shadowPos;

        SpriteEffects flip;
        /// <summary>
        /// maxMoves counts Walk calls since the last turn. It is zeroed while attacking, so the
        /// patrol turn timer restarts after each slam.
        /// </summary>
        int maxMoves;
        /// <summary>
        /// vFrz is the freeze-shake step in pixels and sFrz a sign that alternates every frame; the
        /// trace is in Update's freeze block.
        /// </summary>
        float vFrz, sFrz;

        private GroundTile[] groundLocal;
        /// <summary>
        /// hitDieAnim keeps the animation of the killing hit, which Dies replays as a burst around
        /// the body.
        /// </summary>
        private Animation hitDieAnim;
        private float timeToDie = 0;
        private Color color;
        private Vector2 posHitDie = new Vector2();
        private float timeToPutHitDieAnim;
        private float maxTimeToDie = 0.8F;
        private float maxTimeToPutHitDieAnim = 0.025F;

        /// <summary>
        /// bottePrese sums the damage taken during the current combo. It decides whether CRITICAL
        /// or FATAL text is shown.
        /// </summary>
        private float bottePrese = 0F;

        /// <summary>
        /// One generator is shared by all instances and seeded from the clock's tick count. It
        /// drives spawn X, the attack-or-leap coin flip, death-burst offsets, draw flicker and
        /// poison tint.
        /// </summary>
        private static Random n = new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// Height is the vertical offset HandleCollisions subtracts from the ground line when it
        /// snaps the body onto a tile.
        /// </summary>
        public int Height
        {
            get { return 120; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Both branches give the same point: 55 px left of position and dim (100) px below it.
        /// With RightFoot, this spans a 100 px wide footprint used for ground tests.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                if (direction == 1)
                    return new Vector2(position.X - 55, position.Y + dim);
                else
                    return new Vector2(position.X - 55, position.Y + dim);
            }
        }

        public Vector2 RightFoot
        {
            get
            {
                if (direction == 1)
                    return new Vector2(position.X - 55 + 100, position.Y + dim);
                else
                    return new Vector2(position.X - 55 + 100, position.Y + dim);
            }
        }

        /// <summary>
        /// The box starts 55 px left of and 65 px above position. For example, position (10000,
        /// 2000) gives the rectangle (9945, 1935, 90, 170).
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                return new Rectangle((int)(position.X) - 55, (int)(position.Y) - 65, 90, 170);
            }
        }

        /// <summary>
        /// dim is the drop from position to the feet. Because snapping subtracts Height (120), the
        /// feet of a grounded yeti sit 20 px above the tile line.
        /// </summary>
        int dim = 100;

        public Vector2 LeftHead
        {
            get
            {
                return new Vector2(position.X, position.Y);
            }
        }

        /// <summary>
        /// Spans the width of the current animation frame from position, so it changes with
        /// whichever animation sprite is playing.
        /// </summary>
        public Vector2 RightHead
        {
            get
            {
                return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y);
            }
        }

        /// <summary>
        /// A single snow particle system is created in LoadContent. Update fills it with a puff
        /// each time a snowball is fired.
        /// </summary>
        NeveParticleSystem[] neveParticles = new NeveParticleSystem[1];
        Vector3 posParticle = new Vector3();

        /// <summary>
        /// rotation and scale change only while black-holed, in Draw. startUp restores them so a
        /// reused enemy is drawn upright at normal size.
        /// </summary>
        float rotation = 0, scale = 1.3F;
        /// <summary>
        /// jumpForAttack is the vertical step of the slam's hop. It starts at -20 (upward) and
        /// grows by 2 on each Attack call.
        /// </summary>
        int jumpForAttack = -20;

        /// <summary>
        /// Only the body player is created here. Content and state come from LoadContent and
        /// startUp.
        /// </summary>
        public Yeti()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;
        }

        /// <summary>
        /// Each particle system is taken out of the game's component collection before its effect
        /// is unloaded and it is disposed, so the game no longer holds it as a component once it is
        /// released.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            for (int i = 0; i < neveParticles.Length; i++)
            {
                game.Components.Remove(neveParticles[i]);
                neveParticles[i].unLoadParticleEffect();
                neveParticles[i].Dispose();
            }
        }

        public override void ShutSounds()
        {
        }

        /// <summary>
        /// P is true for inactive weapons. UpdateWeapons uses it to purge spent snowballs from the
        /// in-flight list.
        /// </summary>
        Predicate<Weapon> P = delegate(Weapon item) { return !item.isActive; };

        List<Vector2> traiettoriaAscia = new List<Vector2>();
        Vector2 dest = Vector2.Zero;

        /// <summary>
        /// Loads animations, sounds and the particle system, and caches this enemy's share of the
        /// ground. It must come before startUp and Update.
        /// </summary>
        public void LoadContent(ContentManager cm, List<GroundTile> ground, Game game)
        {
            LoadAnimations(cm);

            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Yeti/YetiWalk"), .1f, true);
            jumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Yeti/YetiJump"), .07f, false);
            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Yeti/YetiCulata"), .07f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Yeti/YetiDie"), .07f, false);
            snowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Yeti/YetiAttack"), .1f, true);
            sbuffAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Yeti/Sbuff"), .08f, false);
            shadowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Ombra"), .15f, true);

            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            bonkSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/Yeti_Bonk");
            bonkSoundInstance = bonkSound.CreateInstance();

            // Keeps only tiles strictly between X 15000 and 27000. It also drops tiles whose two
            // points share an X, since HandleCollisions divides by that difference to get the
            // slope.
            groundLocal = ground.Where(i => (i.pointA.X > 15000 && i.pointB.X < 27000 && i.pointA.X != i.pointB.X)).ToArray();

            // Each particle system is registered as a game component, so it is updated and drawn
            // with the game's components rather than by this class.
            for (int i = 0; i < neveParticles.Length; i++)
            {
                neveParticles[i] = new NeveParticleSystem(game, cm);
                neveParticles[i].Initialize();
                game.Components.Add(neveParticles[i]);
            }
        }

        /// <summary>
        /// Resets combat, status and combo state for a fresh spawn and rebuilds the snowball pool;
        /// it calls the base StartUp first.
        /// </summary>
        public void startUp()
        {
            StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;

            rotation = 0;
            scale = 1.3F;

            timeToDie = 0;
            timeToPutHitDieAnim = 0;

            isDying = false;
            isShooting = false;
            isJumping = false;

            mustReleaseBonus = false;

            comboActive = false;
            timerCombo = 0;
            bottePrese = 0;

            position.Y = -700;
            n.Next();
            // Spawns high above the level at a random X from 8240 to 13535, since Random.Next
            // excludes its upper bound. The bare n.Next() above only advances the generator.
            position = new Vector2(n.Next(8240,13536), position.Y);
            facing = -1;
            direction = -1;
            // 150 hit points; each point of damage shows as 10 on screen and in score.
            hitPoints = 150;

            isHitting = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

            // New lists replace the old ones, so snowballs still in flight from an earlier life
            // are abandoned rather than returned.
            offBullet = new List<Weapon>();
            Bullet = new List<Weapon>();

            // 30 idle snowballs are created up front and reconfigured by Shoot each time one is
            // fired.
            for (int j = 0; j < 30; j++)
            {
                offBullet.Add(new Weapon(Vector2.Zero, snowAnimation, snowAnimation, snowAnimation));
                offBullet[offBullet.Count - 1].isActive = false;
            }

            // These starting values make the first frozen frame shift the body +4 px; the full
            // trace is in Update.
            vFrz = -4;
            sFrz = -1;
        }

        /// <summary>
        /// Advances the patrol walk and plays the walk loop. The animation still plays while winded
        /// even though the body does not move.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (!isWinded)
            {
                // The patrol direction flips once the counter passes 300, so the yeti paces back
                // and forth on a call-count timer.
                if (maxMoves > 300)
                {
                    direction *= -1;
                    facing *= -1;
                    maxMoves = 0;
                }
                maxMoves++;

                // Speed is per second, scaled by frame time. Update sets speed to 50, so at 60 fps
                // this is about 0.83 px per frame, halved when poisoned.
                velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (isPoisoned)
                    velocity.X /= 2;

                position.X += velocity.X * direction;
            }

            sprite.PlayAnimation(walkAnimation);
        }

        /// <summary>
        /// Returns true only while the body is on the last frame of the given animation.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;

            }
            else
                return false;
        }

        /// <summary>
        /// Plays one frame of the ground-slam: a short hop with the slam animation. It ends the
        /// attack when the animation finishes.
        /// </summary>
        public override void Attack()
        {
            sprite.PlayAnimation(hitAnimation);

            // The hop keeps moving while rising (negative step), and after that only while
            // airborne, so a landing stops the fall.
            if (jumpForAttack < 0 || (jumpForAttack >= 0 && !isOnGround))
            {
                // Steps of -20, -18 … -2 lift the body 110 px over ten calls. Steps of 0, 2, 4 …
                // then bring it down until it lands.
                position.Y += jumpForAttack;
                jumpForAttack += 2;
            }

            // When the slam reaches frame 7 and has finished, the hop is reset and the shot
            // cooldown restarts. Clearing isHitting lets Update fire the snowball on this same
            // frame.
            if (sprite.FrameIndex >= 7 && sprite.bAnimationDone)
            {
                jumpForAttack = -20;
                isHitting = false;
                timeForWaitToShot = 0;
                position.Y -= 10;
            }
        }

        /// <summary>
        /// Applies a familiar's hit when its box overlaps the body: it subtracts damage, shows the
        /// damage times ten, spawns the hit effect and plays the sound.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine,
                                    TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;

                // The floating number is damage times ten; for example, damage 3 shows "-30".
                sHit.Clear();
                sHit.Append("-" + (damage * 10));

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);

                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5F, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true);

                audio.PlaySound(hitSoundI);

                // Only an active enemy starts dying. The familiar's hit animation is kept for the
                // death burst.
                if (hitPoints <= 0 && isActive)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                }
            }
        }

        /// <summary>
        /// Applies every overlapping player bullet: damage, turning, score, combo, kill and status
        /// effects. Only the first overlapping bullet in a call deals damage.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine,
            TextPointDraw txtToDraw, AudioManager audio)
        {
            // isFlamed is recomputed on each call and ends true only if a flaming bullet overlaps
            // during this call.
            isFlamed = false;
            float bulletDamage;
            foreach (Weapon b in lb)
            {
                if (b.HitBox.Intersects(CollisionBox))
                {
                    // Bullets that are not enemy-passable stop on the body. Passable ones carry on
                    // and may overlap again later.
                    if (!b.isEnemyPassable)
                        b.isActive = false;

                    // Update clears isGettinHit just before calling this, so the first overlapping
                    // bullet deals damage and sets the flag. Later overlapping bullets in the same
                    // call still apply colour and status effects.
                    if (!isGettinHit)
                    {
                        bulletDamage = b.damage;
                        // Armour kind 3 halves damage, with a floor of 1. For example, 1.5 becomes
                        // 0.75 and is then raised to 1.
                        if (b.armourKind == 3)
                            bulletDamage /= 2;
                        if (bulletDamage < 1)
                            bulletDamage = 1;

                        hitPoints -= bulletDamage;

                        // Equal signs mean the bullet is travelling the way the yeti faces, so it
                        // struck from behind. The yeti turns around unless it is mid-leap or
                        // mid-slam.
                        if (facing == b.directionX && !isJumping && !isHitting)
                        {
                            direction *= -1;
                            facing *= -1;
                        }

                        cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);

                        if (b.isEnemyPassable)
                        {
                            if (b.hitPassableSoundInstance != null)
                                audio.PlaySound(b.hitPassableSoundInstance);
                        }
                        else
                            b.PlayHitSound(audio);

                        if (bulletDamage > 0)
                        {
                            // Score is the damage truncated to an int, times 10, doubled with
                            // hasQuadrifoglio. For example, 7.8 gives 70, or 140 with the bonus.
                            kandar.scorePoints += (int)bulletDamage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);

                            sHit.Clear();
                            sHit.Append("-" + ((int)bulletDamage * 10));
                            txtToDraw.Add(sHit, 1.5F, new Vector2(b.Position.X + (b.directionX * 100), b.Position.Y - 20), 5, Color.Red, true, b.facing);
                        }

                        isGettinHit = true;

                        // Both branches add the damage. The first hit also opens the combo, which
                        // starts Update's 0.5 s window.
                        if (comboActive)
                        {
                            bottePrese += bulletDamage;
                        }
                        else
                        {
                            comboActive = true;
                            bottePrese += bulletDamage;
                        }
                    }
                    // Sets the tint used for hit flashes and the final death animation. Electric
                    // bullets give light blue, armour 3 gives cyan, and a flaming or burning
                    // bullet later overrides with red.
                    deathColor = Color.White;
                    if (b.mustElectric)
                        deathColor = Color.LightBlue;
                    if (kandar.armourWear == 3)
                        deathColor = Color.Cyan;

                    // A kill adds 50 score (100 with the bonus) and starts Dies on the following
                    // updates.
                    if (hitPoints <= 0 && isActive)
                    {
                        kandar.scorePoints += 50 * (kandar.hasQuadrifoglio ? 2 : 1);
                        isDying = true;
                        hitDieAnim = b.bulletHitAnimation;

                        // FATAL appears when the open combo has already dealt more than 80 damage
                        // at the moment of the kill.
                        if (comboActive && bottePrese > 80)
                        {
                            sFatal.Clear();
                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.20F, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20, Color.Orange, true, facing);
                        }
                    }

                    if (b.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    // The BURNING text appears only on the first application. After that the flag
                    // just stays set, and Draw cycles the burn colour.
                    if (b.mustBurn)
                    {
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing);

                        }

                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    // Poison is applied once. Update then halves walking speed and stops the
                    // attack cooldown from advancing.
                    if (b.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Violet, true, b.facing);
                        }

                        isPoisoned = true;
                    }
                }
            }
        }

        /// <summary>
        /// For 0.8 s, spawns the killing hit's animation at random spots around the body every
        /// 0.025 s with a sound. Then it plays the death animation and flags the enemy inactive and
        /// dead with a bonus factor of 10.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            isGettinHit = false;

            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim > maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;
                    // Random.Next excludes its upper bound, so bursts land from 150 px left to 39
                    // px right of position and from 150 px above to 59 px below it.
                    posHitDie.X = position.X - 100 + n.Next(-50, 140);
                    posHitDie.Y = position.Y - 120 + n.Next(-30, 180);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                cine.Add(deathAnimation, position, sprite, facing, 1.3F, deathColor, 0);
                isActive = false;

                mustReleaseBonus = true;
                bonusFactor = 10;

                isDead = true;
            }
        }

        /// <summary>
        /// Fires one snowball from the front of the pool, only if that snowball is idle. An empty
        /// pool fires nothing.
        /// </summary>
        public void Shoot(GameTime gameTime, Vector2 dest, Cinemation cine)
        {
            if (offBullet.Count > 0 && !offBullet[0].isActive)
            {
                offBullet[0].scale = 2;
                offBullet[0].marginLeft = 0;
                offBullet[0].marginRight = 50;
                offBullet[0].marginTop = 10;
                offBullet[0].marginBottom = 60;

                offBullet[0].bulletAnimation = snowAnimation;
                offBullet[0].bulletHitAnimation = sbuffAnimation;
                offBullet[0].bulletMissAnimation = sbuffAnimation;
                offBullet[0].feelsGravity = true;
                offBullet[0].mustGoOverGround = 1;
                offBullet[0].mustDrawMissWhenEndsPath = true;
                offBullet[0].mustDrawMissWhenEndsTTL = true;
                offBullet[0].distanceToKeepOverGround = 90;

                offBullet[0].margintToKeepGroundUp = 110;
                offBullet[0].margintToKeepGroundDown = 120;
                offBullet[0].marginToKeepLeftFootFollowGroundUp = 130;
                offBullet[0].marginToKeepLeftFootFollowGroundDown = 130;

                // The shot starts 40 px ahead on the facing side and 20 px below position.
                startBullet.X = Position.X + direction * 40;
                startBullet.Y = Position.Y + 20;
                offBullet[0].StartUp(startBullet);

                offBullet[0].speed = 8;
                offBullet[0].isRotatingFollowingAim = false;
                offBullet[0].color = Color.Azure;

                // The sign of the target relative to the box corner picks the horizontal
                // direction. For example, a player at X 9000 against a box at 9945 gives -945, so
                // the shot goes left.
                dest.X = dest.X - CollisionBox.X;
                dest.Y = dest.Y - CollisionBox.Y;
                if (dest.X < 0)
                    offBullet[0].directionX = -1;
                else
                    offBullet[0].directionX = 1;

                if (dest.Y < 0)
                    offBullet[0].directionY = -1;
                else
                    offBullet[0].directionY = 1;

                dest.X *= -2.5F;
                dest.Y *= 2.5F;

                // The path is a fixed 1200 px horizontal run in the chosen direction. Gravity and
                // FollowGround then keep it rolling along the ground.
                offBullet[0].loadTraiettoria(new Vector2(1200, 0), offBullet[0].directionX, 0);
                offBullet[0].isActive = true;
                offBullet[0].sprite.PlayAnimation(snowAnimation);

                offBullet[0].Shoot(startBullet, offBullet[0].directionX, 0);
                // A left-facing shot shifts its left margin so the hit box matches the flipped
                // art.
                if (offBullet[0].facing < 0)
                    offBullet[0].marginLeft = -50;

                offBullet[0].origin.X = 40;
                offBullet[0].origin.Y = 80;

                // One immediate step moves the snowball off its start point on the firing frame.
                offBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

                Bullet.Add(offBullet[0]);

                offBullet.RemoveAt(0);
            }
        }

        /// <summary>
        /// Moves every in-flight snowball along the ground and pops those that meet the demon
        /// familiar or a fixed world rectangle. It then returns inactive ones to the pool and
        /// removes them from the in-flight list.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, ref GroundTile[] grounds, Player kandar)
        {
            for (int i = 0; i < Bullet.Count; i++)
            {
                Bullet[i].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                // FollowGround uses the full ground array passed in, not groundLocal, so snowballs
                // can roll over tiles the yeti itself ignores.
                Bullet[i].FollowGround(ref grounds, gameTime, 4500, cine, 1);

                // While the player's black demon familiar is out, a snowball touching it is
                // destroyed and the familiar is flagged as slashing.
                if (kandar.FamiglioBlackDemon.isActive)
                {
                    if (Bullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                    {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        Bullet[i].isActive = false;
                        cine.Add(Bullet[i].bulletHitAnimation, Bullet[i].HitBoxPosition, Bullet[i].sprite, direction, Bullet[i].scale, Color.White, 0);
                    }
                }

                // Snowballs whose box, offset 50 px in X, enters X 24743–25204 and Y 4126–4335 are
                // popped with their hit effect.
                if (Bullet[i].isActive)
                    if (Bullet[i].HitBox.X + 50 > 24743 && Bullet[i].HitBox.Y > 4126 && Bullet[i].HitBox.X + 50 < 25204 && Bullet[i].HitBox.Y < 4335)
                    {
                        Bullet[i].isActive = false;
                        cine.Add(Bullet[i].bulletHitAnimation, Bullet[i].HitBoxPosition, Bullet[i].sprite, direction, Bullet[i].scale, Color.White, 0);
                    }

                // Inactive snowballs are queued back into the pool before the purge below removes
                // them from the in-flight list.
                if (!Bullet[i].isActive)
                    offBullet.Add(Bullet[i]);

                // A snowball more than 400 px above or below the yeti is switched off.
                if (Math.Abs(Bullet[i].Position.Y - Position.Y) > 400)
                    Bullet[i].isActive = false;
            }

            // Iterates backward so RemoveAt does not shift entries that have not been checked yet.
            for (int i = Bullet.Count - 1; i >= 0; i--)
                if (P(Bullet[i]))
                    Bullet.RemoveAt(i);
        }

        /// <summary>
        /// jumpElevation is the leap's vertical step. It starts at -20 and grows by 1 on each Jump
        /// call.
        /// </summary>
        int jumpElevation = -20;

        float timeJump, maxTimeJump = 1.5F;

        /// <summary>
        /// Plays one frame of the forward leap. The jump animation plays while rising and the slam
        /// animation while falling, and the leap ends on a time limit or when the slam finishes.
        /// </summary>
        public void Jump(GameTime gt)
        {
            if (jumpElevation > 0)
                sprite.PlayAnimation(hitAnimation);
            else
                sprite.PlayAnimation(jumpAnimation);

            // The step is incremented before it is applied, so the first call rises 19 px.
            // Nineteen calls lift the body 190 px in total, and it then falls until it lands.
            if (jumpElevation < 0 || (jumpElevation >= 0 && !isOnGround))
            {
                int velX = 8;

                if (isPoisoned)
                    velX = 8;

                // Moves 8 px per call in the facing direction. While winded it moves only
                // vertically.
                position.X += direction * velX * (isWinded ? 0 : 1);

                jumpElevation++;
                position.Y += jumpElevation;
            }

            timeJump += (float)(gt.ElapsedGameTime.TotalSeconds);

            // The leap ends after 1.5 s, or once the landing slam is past frame 6 and finished.
            // Either way the cooldown restarts.
            if (timeJump > maxTimeJump || (sprite.Animation == hitAnimation && sprite.FrameIndex > 6 && sprite.bAnimationDone))
            {
                jumpElevation = -20;
                timeJump = 0;
                isJumping = false;
                timeForWaitToShot = 0;
            }
        }

        /// <summary>
        /// Runs once per frame. It cancels snowballs, moves them, then runs the black-hole, death
        /// or normal branch; the normal branch handles AI, contact damage, bullet damage, ground
        /// and walking.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls,
                                ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // The yeti stays inert until the player reaches X 13000.
            if (kandar.Position.X < 13000)
                return;

            shadowSprite.PlayAnimation(shadowAnimation);

            Weapon b;
            // While winded, every snowball in flight is popped each frame, and the wind wears off
            // after maxTimeToBeWinded.
            if (isWinded)
            {
                foreach (Weapon a in Bullet)
                {
                    b = a;
                    b.isActive = false;
                    cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0);
                }

                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }

            // Some player weapons destroy snowballs they overlap: name 5 except armour kinds 4, 5,
            // 7 and 8, plus names 32, 33, 35, 40 and 643. While winded, every active snowball is
            // popped regardless of overlap.
            foreach (Weapon curWPN in lb)
            {
                foreach (Weapon a in Bullet)
                {
                    b = a;
                    if (b.isActive)
                    {
                        if (isWinded || (curWPN.name == 5 && curWPN.armourKind != 7 && curWPN.armourKind != 5 && curWPN.armourKind != 4 && curWPN.armourKind != 8) ||
                            curWPN.name == 35 || curWPN.name == 33 || curWPN.name == 32 || curWPN.name == 40 || curWPN.name == 643)
                        {
                            if (isWinded || b.HitBox.Intersects(curWPN.HitBox))
                            {
                                b.isActive = false;
                                cine.Add(sbuffAnimation, b.position, sprite, facing, 1.2F, Color.Azure, 0);
                            }
                        }
                    }
                }
            }

            // Snowballs move before the branch below, so they keep travelling while the yeti dies
            // or is pulled into a black hole.
            UpdateWeapons(gameTime, cine, ref grounds, kandar);

            // Pulls the body 10 px per frame in X toward the black hole, along the line through
            // its current position and the hole, and stops at the hole. Within 50 px horizontally
            // and 80 px vertically the enemy is switched off.
            if (isBlackHoled)
            {
                isGettinHit = false;
                float angular = (kandar.blackHolePos.Y - position.Y) / ((kandar.blackHolePos.X - position.X));
                // The line through the current position is rebuilt each frame as y = angular·x +
                // intercept.
                float intercept = (-position.X * angular) + position.Y;
                int dir = -1;
                if (kandar.blackHolePos.X > position.X)
                    dir = 1;

                position.X += 10 * dir;
                position.Y = angular * position.X + intercept;
                if ((kandar.blackHolePos.X - position.X) * dir <= 0) position = kandar.blackHolePos;

                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50)
                    isEnemyActive = false;
            }
            else if (isDying)
                Dies(cine, audio, gameTime);
            else
            {
                //COMBO
                if (comboActive)
                {
                    // The timer is not reset by later hits, so the combo closes 0.5 s after the
                    // hit that opened it. CRITICAL shows if more than 55 damage landed in that
                    // window.
                    timerCombo += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerCombo >= maxTimerCombo)
                    {
                        if (bottePrese > 55)
                        {
                            sCritical.Clear();
                            sCritical.Append("CRITICAL\n  -" + bottePrese);
                            txtToDraw.Add(sCritical, 1.20F, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20, Color.Orange, true, facing);
                        }
                        timerCombo = 0;
                        comboActive = false;
                        bottePrese = 0;
                    }
                }

                if (isFreezed)
                {
                    // The body shakes only while less than 4/3 s of freeze remains. From vFrz -4
                    // and sFrz -1, the frames go +4, none, -4, none, and so on.
                    if (freezeTime < 1.0F + +1.0F / 3.0F)
                    {
                        if (sFrz <= 0)
                        {
                            vFrz *= -1;
                            position.X += vFrz;
                        }
                        sFrz *= -1;
                    }

                    // Counts the freeze down to zero, clamped so it cannot go negative, then
                    // releases the freeze.
                    if (freezeTime > 0)
                        freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                    if (freezeTime <= 0)
                        isFreezed = false;
                }

                if (!isFreezed)
                {
                    // The cooldown advances only when not slamming and not poisoned, so a poisoned
                    // yeti never starts a new attack.
                    if (!isHitting && !isPoisoned)
                    {
                        timeForWaitToShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // After 1 s, an attack is considered only when the yeti and the player
                        // face each other with the player on the yeti's facing side. Facing right
                        // also needs the player within 200 px vertically.
                        if (timeForWaitToShot >= maxTimeForWaitToShot)
                            if (((facing == 1 && kandar.facing == -1 && kandar.Position.X > position.X && Math.Abs(kandar.Position.Y - position.Y) < 200) ||
                                (facing == -1 && kandar.facing == 1 && kandar.Position.X < position.X)))
                            {
                                // A coin flip picks slam or leap. Past X 21800 the slam branch is
                                // always taken.
                                if (n.Next(2) == 1 || position.X > 21800)
                                {
                                    // A slam needs no snowball in flight and the player more than
                                    // 300 px away.
                                    if (Bullet.Count == 0 && !isHitting && !isJumping && Math.Abs(kandar.Position.X - position.X) > 300)
                                    {
                                        timeForWaitToShot = 0;
                                        isHitting = true;
                                    }
                                }
                                else
                                {
                                    if (!isHitting && !isJumping && Math.Abs(kandar.Position.X - position.X) > 300)
                                    {
                                        timeForWaitToShot = 0;
                                        isJumping = true;
                                    }
                                }
                            }
                    }

                    // The puff is spawned when the leap's step reaches 18, which is during the
                    // fall.
                    if (isJumping)
                    {
                        Jump(gameTime);

                        if (jumpElevation == 18)
                            cine.Add(sbuffAnimation, new Vector2(position.X, position.Y + 80), sprite, facing, 1, Color.Azure, 0);
                    }

                    // While slamming and not leaping, the yeti runs Attack. On the frame the slam
                    // ends with no snowball out, it fires, plays the bonk and emits a snow puff.
                    if (!isJumping && isHitting)
                    {
                        maxMoves = 0;
                        if (isHitting)
                            Attack();

                        if (!isHitting && Bullet.Count == 0)
                        {
                            Shoot(gameTime, kandar.Position, cine);
                            audio.PlaySound(bonkSoundInstance);

                            // The puff is placed at a random X near the front edge of the
                            // collision box, 150 px below position.
                            for (int i = 0; i < neveParticles.Length; i++)
                            {
                                if (facing == 1)
                                    posParticle.X = n.Next(CollisionBox.X + CollisionBox.Width - 10, CollisionBox.X + CollisionBox.Width + 10);
                                else
                                    posParticle.X = n.Next(CollisionBox.X - 10, (int)RightFoot.X + 10);
                                posParticle.Y = position.Y + 150;
                                neveParticles[i].settings.MinColor = new Color(255, 255, 255, 100);
                                neveParticles[i].settings.MaxColor = new Color(255, 255, 255, 20);
                                neveParticles[i].AddParticle(posParticle, Vector3.Zero);
                            }
                        }

                        if (jumpForAttack == 20)
                        {
                            cine.Add(sbuffAnimation, new Vector2(position.X, position.Y + 80), sprite, facing, 1, Color.Azure, 0);
                        }
                    }
                    else
                    {
                        // Reached while leaping or when no slam is underway, so a leap clears any
                        // pending slam.
                        isHitting = false;
                        isWalking = true;
                    }

                        // Touching the body flags the player as hit.
                        if (CollisionBox.Intersects(kandar.HitBox))
                            kandar.isGettingHit = true;

                        // A snowball hurts the player only if the player is not already flagged as
                        // hit. At most one snowball lands per frame and is popped.
                        for (int i = 0; i < Bullet.Count; i++)
                            if (Bullet[i].HitBox.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                            {
                                Bullet[i].isActive = false;

                                if (!kandar.isGettingHit)
                                {
                                    kandar.isGettingHit = true;
                                    cine.Add(sbuffAnimation, new Vector2(Bullet[i].Position.X + (50 * Bullet[i].facing), Bullet[i].Position.Y + 16), sprite, facing, Bullet[i].scale, Color.Azure, 0);
                                }
                            }
                }

                // Cleared here so UpdateBulletCollision can accept one damaging hit this frame.
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                // Falling below Y 4800 removes the enemy.
                if (position.Y > 4800)
                    isActive = false;

                // Ground snapping uses only the cached local tiles. speed is then set to 50 px/s
                // for Walk.
                HandleCollisions(groundLocal);
                speed = 50;

                // Off the ground outside a leap or slam, the yeti treats the gap as a ledge: it
                // nudges down 5 px, turns, and steps 30 px back before walking.
                if (!isOnGround && !isJumping && !isHitting)
                {
                    position.Y += 5;
                    direction *= -1;
                    facing *= -1;
                    position.X += 30 * direction;

                    // It walks only while the player is no more than 2000 px to its left.
                    if (kandar.Position.X > Position.X - 2000)
                    {
                        Walk(gameTime);

                        // Step sounds play on walk frames 0, 3 and 7 when the player is within 350
                        // px.
                        if (sprite.FrameIndex == 0 || sprite.FrameIndex == 3 || sprite.FrameIndex == 7)
                            if (Math.Abs(kandar.Position.X - Position.X) < 350)
                               audio.PlaySound(WeaponAudioManager.CommonBossStepSoundInstance);
                    }
                }
                else
                {
                    if (!isHitting && !isFreezed && !isJumping)
                        if (kandar.Position.X > Position.X - 2000)
                        {
                            Walk(gameTime);

                            if (sprite.FrameIndex == 0 || sprite.FrameIndex == 3 || sprite.FrameIndex == 7)
                                if (Math.Abs(kandar.Position.X - Position.X) < 350)
                                    audio.PlaySound(WeaponAudioManager.CommonBossStepSoundInstance);
                        }
                }

                // Once the player passes X 27312, the yeti is removed without releasing a bonus.
                if (kandar.Position.X > 27312)
                {
                    mustReleaseBonus = false;
                    isActive = false;
                }
            }
        }

        /// <summary>
        /// Returns true for an active, ready weapon lying to the right of the yeti within 170 px
        /// and below it within 250 px, turning the yeti if it faced the weapon's direction of
        /// travel.
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
            if (b.isActiveAndReady() && position.X < b.Position.X && Math.Abs(position.X - b.Position.X) <= 130 + 40 &&
                b.Position.Y > position.Y && Math.Abs(b.Position.Y - position.Y) <= 200 + 50)
            {
                if (direction == b.directionX)
                {
                    direction *= -1;
                    facing = direction;
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Snaps the body onto the first local tile supporting the feet and sets isOnGround. It
        /// leaves isOnGround false if none does.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;

            // Keeps tiles whose span overlaps the footprint: a start inside it, a tile covering
            // it, or an end inside it.
            IEnumerable<GroundTile> X = ground.Where(u => ((u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) || (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X)
                                                    || (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X)));

            float angular;
            foreach (GroundTile u in X)
            {
                angular = (u.pointB.Y - u.pointA.Y) / ((u.pointB.X - u.pointA.X));
                // Accepts a tile when the left foot lies from 25 px above to 50 px below the
                // rounded line height at the left foot's X.
                if ((LeftFoot.Y >= (float)Math.Round(u.pointA.Y + angular * (LeftFoot.X - u.pointA.X)) && LeftFoot.Y <= (float)Math.Round(u.pointA.Y + angular * (LeftFoot.X - u.pointA.X)) + 50) ||
                    (LeftFoot.Y <= (float)Math.Round(u.pointA.Y + angular * (LeftFoot.X - u.pointA.X)) && LeftFoot.Y >= (float)Math.Round(u.pointA.Y + angular * (LeftFoot.X - u.pointA.X)) - 25))
                {
                    // Tests horizontal support with points 60 px inside each foot. The first form
                    // also requires a slope of at most 0.5.
                    if ((LeftFoot.X + 60 < u.pointA.X && Math.Abs(angular) <= 0.5F && RightFoot.X - 60 > u.pointA.X && RightFoot.X - 60 <= u.pointB.X)
                        || ((LeftFoot.X + 60 >= u.pointA.X && LeftFoot.X + 60 <= u.pointB.X && RightFoot.X - 60 >= u.pointB.X)
                        || (LeftFoot.X + 60 >= u.pointA.X && RightFoot.X - 60 <= u.pointB.X)))
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        // Places the body Height above the line at the left foot. For example, a
                        // flat tile at Y 3000 gives position.Y 2880 and feet at 2980.
                        Position = new Vector2(Position.X, u.pointA.Y + angular * (LeftFoot.X - u.pointA.X) - Height);
                        if (u.pointA.Y == u.pointB.Y)
                            position.Y = u.pointA.Y - Height;

                        isOnGround = true;
                        // The first matching tile wins; later tiles are not checked.
                        break;

                    }
                }
            }
        }

        /// <summary>
        /// Reports no additive-blend weapons, so DrawAdditiveWeapon draws nothing.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        /// <summary>
        /// Draws the snowballs, then the shadow and the body with a tint chosen from freeze, death,
        /// hit, poison, flame and burn state. It also hands camera matrices to the particle system.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null) return;

            // Snowballs are drawn first, so the body covers them.
            foreach (Bullet s in Bullet)
                s.Draw(sb, gameTime, isGameAnimatingSprites);

            color = Color.White;

            // While dying, about one frame in four skips the body (Next(4) == 1), which makes it
            // flicker.
            if (isDying)
            {
                color = deathColor;
                if (n.Next(4) == 1)
                    return;
            }

            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            if (isGettinHit)
                color = deathColor;

            // Frozen: the current frame is held still and tinted cyan at 1.3 scale, and no shadow
            // is drawn.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, 1.3F, flip, Color.Cyan, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;

                // The shadow is translucent black, squashed to 1.3 by 0.6 under the feet. It is
                // hidden while leaping, slamming or black-holed.
                color = new Color(0, 0, 0, 100);
                shadowPos.X = position.X - 80 + 10 * direction;
                shadowPos.Y = LeftFoot.Y - 20;
                shadowSprite.Animation.mustAnimate = true;
                if (!isJumping && !isHitting)
                    if (!isBlackHoled)
                        shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0f, new Vector2(1.3F, 0.6F), SpriteEffects.None, color, isGameAnimatingSprites);

                color = Color.White;

                if (isDying)
                    sprite.Animation.mustAnimate = false;

                // In a black hole, each frame adds 1 to rotation and removes 0.005 from scale
                // while scale stays above zero, so the body spins and shrinks.
                if (isBlackHoled)
                {
                    if (scale > 0)
                        scale -= 0.005F;
                    rotation += 1F;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, color, isGameAnimatingSprites);
                }
                else
                {
                    // Poison picks a new red and blue level every frame, so the violet tint
                    // shimmers.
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
                        // G is a byte, so adding 18 each frame wraps past 255 and cycles the burn
                        // colour.
                        burnColor.G += 18;
                        deathColor = burnColor;
                        color = deathColor;
                    }

                    sprite.Draw(gameTime, sb, position, 0f, 1.3F, flip, color, isGameAnimatingSprites);

                    shadowSprite.Animation.mustAnimate = true;
                    GraphicsDevice gd = sb.GraphicsDevice;
                    // The view matrix offsets by the camera. The orthographic projection maps the
                    // viewport with a top-left origin, so snow particles line up with the sprites.
                    Matrix viewMatrix = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, 0.0f);
                    Matrix projectionMatrix = Matrix.CreateOrthographicOffCenter(0, gd.Viewport.Width, gd.Viewport.Height, 0, 0, 1000);

                    for (int i = 0; i < neveParticles.Length; i++)
                        neveParticles[i].SetCamera(viewMatrix, projectionMatrix);
                }
            }
        }
    }
}
