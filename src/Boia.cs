/*
 * Drives a ground-walking enemy that patrols back and forth, throws an axe along a path read from
 * a resource file, and takes damage and status effects from the player's weapons. LoadContent and
 * startUp must both run before Update or Draw. startUp fills a pool of 30 weapons. Shoot moves a
 * weapon from that pool into the in-flight list, and UpdateWeapons returns it once it goes
 * inactive. Each frame, Update advances the axes, resolves hits on and by the player, ticks the
 * death, wind, freeze and combo timers, decides when to attack, and keeps the enemy on ground
 * tiles through HandleCollisions. Draw then renders the body, shadow and axes using the colour
 * state that the collision methods leave behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    class Boia : Enemy
    {
        /// <summary>
        /// One generator shared by every instance. It drives spawn position, shot delay,
        /// death-effect scatter, the dying flicker and the poison tint.
        /// </summary>
        static Random n = new Random();
        /// <summary>
        /// Damage added up during the current combo window. It is compared against 55 when the
        /// window closes and against 80 on a kill.
        /// </summary>
        private float bottePrese = 0.0f;

        public Animation walkAnimation;
        public Animation hitAnimation;
        public Animation deathAnimation;
        public Animation axeAnimation;

        public AnimationPlayer sprite;
        AnimationPlayer shadowSprite;

        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;

        /// <summary>
        /// Matches dim, so subtracting it from a ground height in HandleCollisions puts the feet
        /// exactly on the tile line.
        /// </summary>
        public int Height { get { return 195; } }

        /// <summary>
        /// Length in seconds of a combo window, counted from the first hit that opened it. Later
        /// hits do not extend it.
        /// </summary>
        private float maxTimerCombo = 0.85f;
        private float timerCombo;
        private bool comboActive = false;
        private int levelNumber = 0;

        /// <summary>
        /// Ground tiles used for standing. On level 2 this is only the tiles ending at or before X
        /// 7000.
        /// </summary>
        public GroundTile[] groundLocal;

        /// <summary>
        /// Seconds that must pass without attacking or being poisoned before an attack is armed.
        /// </summary>
        private float maxTimeForWaitToShot = 1.5f;
        private bool isShooting;
        private bool isWalking;

        private float timeForWaitToShot;

        /// <summary>
        /// Idle axes waiting to be thrown. Shoot always takes index 0, and UpdateWeapons appends
        /// returned axes.
        /// </summary>
        List<Weapon> offBullet;
        /// <summary>
        /// Axes in flight. Their count being zero is what allows a new attack and a new throw.
        /// </summary>
        List<Weapon> Bullet;

        public Vector2 Position { get { return position; } set { position = value; } }
        Vector2 startBullet;

        /// <summary>
        /// Offsets of the axe path, loaded once in LoadContent and handed to every thrown axe.
        /// </summary>
        List<Vector2> traiettoriaAscia = new List<Vector2>(16);

        Vector2 shadowPos;
        SpriteEffects flip;
        /// <summary>
        /// Counts Walk calls since the last turn. Above 300 the enemy reverses.
        /// </summary>
        int maxMoves;

        /// <summary>
        /// Horizontal shake step in pixels while freezing wears off. Its sign flips on each shake.
        /// </summary>
        float vFrz;
        /// <summary>
        /// Only its sign is used: it alternates every frame, so the shake happens on every other
        /// frame.
        /// </summary>
        float sFrz;

        private float scale = 1.0f;
        private float rotation = 0.0f;
        Vector2 dest = Vector2.Zero;

        Animation hitDieAnim;
        private int dim = 195;

        float timeToDie = 0.0f;
        Vector2 posHitDie = new Vector2();
        float maxTimeToDie = 0.8f;
        float timeToPutHitDieAnim = 0.0f;
        float maxTimeToPutHitDieAnim = 0.025f;
        /// <summary>
        /// True for weapons that are no longer active. Used to prune the in-flight list after their
        /// return to the pool.
        /// </summary>
        Predicate<Weapon> P = (Weapon item) => !item.isActive;

        private Vector2 shadowScale = new Vector2(1f, 0.5f);
        /// <summary>
        /// Black at alpha 188, so the shadow is partly see-through.
        /// </summary>
        private Color shadowColor = new Color(0, 0, 0, 188);

        /// <summary>
        /// Foot points sit 70 and 126 pixels right of position and dim pixels below it. Ground
        /// checks test the span between them.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                if (direction == 1) return new Vector2(position.X + 70, position.Y + dim);
                else return new Vector2(position.X + 70, position.Y + dim);
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                if (direction == 1) return new Vector2(position.X + 70 + 56, position.Y + dim);
                else return new Vector2((position.X + 70) + 56, position.Y + dim);
            }
        }

        /// <summary>
        /// Normally a 70 by 150 body box. When isHitting is set past frame 7 of the drop animation,
        /// the box grows toward the facing side: 60 wide when facing left, 150 wide when facing
        /// right. This lets the swing reach further than the body.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if (isHitting && sprite.FrameIndex > 7)
                {
                    if (facing == -1) return new Rectangle((int)position.X + 20, (int)position.Y + 64, 60, 140);
                    else return new Rectangle((int)position.X + 70, (int)position.Y + 64, 150, 140);
                }
                else return new Rectangle((int)position.X + 55, (int)position.Y + 45, 70, 150);
            }
        }
        public Vector2 LeftHead { get { return new Vector2(position.X, position.Y); } }
        /// <summary>
        /// The right edge depends on the current animation's frame width, so sprite must have an
        /// animation playing.
        /// </summary>
        public Vector2 RightHead { get { return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y); } }

        public Boia()
        {
            // Only sprite is created here. The animations, sounds and pools come from LoadContent
            // and startUp.
            sprite = new AnimationPlayer();
            isInCycle = false;
        }

        /// <summary>
        /// Loads the four animations and the axe path, picks the ground subset, and prepares one
        /// reusable instance of the hit/death sound. The ground array is only read here, never
        /// replaced.
        /// </summary>
        public void LoadContent(ContentManager cm,int lvNumber, ref GroundTile[] ground)
        {
            // Inherited loading runs first. The walk, hit, death and axe animations below are then
            // set from this enemy's own textures.
            LoadAnimations(cm);

            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boia/BoiaWalk"), 0.15f, true);
            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boia/BoiaDrop"), 0.07f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boia/BoiaDeath"), 0.1f, false);
            axeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boia/BoomerangAxe"), 0.06f, true);

            traiettoriaAscia = loadWeaponTraiettoria("trAsciaBoia.txt", cm);

            // On level 2, tiles whose right end passes X 7000 are left out, so the enemy cannot
            // stand on ground beyond that point.
            if (lvNumber == 2) groundLocal = ground.Where(i => i.pointB.X <= 7000).ToArray();
            else groundLocal = ground.ToArray();

            levelNumber = lvNumber;

            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();
        }

        public override void Unloadcontent(Game game)
        {
        }
        public override void ShutSounds()
        {
            
        }

        /// <summary>
        /// Reads an embedded resource line by line. Each line must be "x,y" and is parsed with
        /// float.Parse, which follows the current culture's decimal separator. A line with fewer
        /// than two fields, or a number that will not parse, throws. A missing resource gives a
        /// null stream, and the StreamReader constructor rejects it.
        /// </summary>
        public List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm)
        {
            List<Vector2> traiettoria = new List<Vector2>();
            TextReader tr;
            Assembly _assembly;
            StreamReader _textStreamReader;
            _assembly = Assembly.GetExecutingAssembly();
            _textStreamReader = new StreamReader(_assembly.GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));
            tr = _textStreamReader;
            string linea;
            while ((linea = tr.ReadLine()) != null)
            {
                string[] values = linea.Split(',');

                float x_ = float.Parse(values[0]);
                float y_ = float.Parse(values[1]);

                traiettoria.Add(new Vector2(x_, y_));
            }
            tr.Close(); tr.Dispose();

            return traiettoria;
        }

        /// <summary>
        /// Resets the enemy for a new life. It must run after LoadContent, because the pooled
        /// weapons are built with axeAnimation.
        /// </summary>
        public void startUp()
        {
            StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isEnemyActive = true;
            mustReleaseBonus = false;
            bonusFactor = 5;

            scale = 1.0f;
            rotation = 0.0f;

            isDying = false;
            timeToDie = 0.0f;
            timeToPutHitDieAnim = 0.0f;

            // The first attack can be armed after 0 to 2 seconds of waiting. Next(2) adds 0 or 1,
            // and NextDouble adds less than 1.
            timeForWaitToShot = n.Next(2) + (float)n.NextDouble();
            comboActive = false;
            timerCombo = 0.0f;
            bottePrese = 0.0f;

            // The enemy starts above the screen at Y -700 and falls onto groundLocal through the
            // not-on-ground branch of Update.
            position.Y = -700;
            int stepMaxMove = n.Next();
            // X is drawn from 8240 up to but not including 13536.
            position = new Vector2(n.Next(8240, 13536), position.Y);
            facing = -1;
            direction = -1;
            hitPoints = 150;

            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false; isFlamed = false; isWinded = false; isPoisoned = false; isBleeding = false;
            isBurning = false;

            vFrz = -4.0f;
            sFrz = -1.0f;

            // New lists on each call, so axes from an earlier life are dropped rather than reused.
            offBullet = new List<Weapon>();
            Bullet = new List<Weapon>();

            // All 30 pooled axes start inactive. Shoot only takes the head of the pool when it is
            // inactive.
            for (int i = 0; i < 30; i++)
            {
                offBullet.Add(new Weapon(Vector2.Zero, axeAnimation, axeAnimation, axeAnimation));
                offBullet[offBullet.Count - 1].isActive = false;
            }
        }
        /// <summary>
        /// Runs each frame while dying. For 0.8 seconds it scatters the killing hit animation at
        /// random points over the body, at most one every 0.025 seconds, each with the hit sound.
        /// It then plays the death animation once, deactivates the enemy and asks for a bonus drop.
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
                    timeToPutHitDieAnim = 0.0f;
                    // Offsets range from -50 to 139 across and -10 to 229 down, so the effects
                    // cover roughly the whole sprite.
                    posHitDie.X = position.X + n.Next(-50, 140);
                    posHitDie.Y = position.Y + n.Next(-10, 230);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1.0f, Color.White, 0.0f);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1.0f, deathColor, 0.0f);
                isEnemyActive = false;
                mustReleaseBonus = true;
                bonusFactor = 5;
                // The timer is reset, but isEnemyActive is now false, so Update stops calling
                // Dies.
                timeToDie = 0.0f;
            }

        }

        /// <summary>
        /// No additive weapons, in line with the empty DrawAdditiveWeapon.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        /// <summary>
        /// Moves 50 pixels per second in the current direction, or half that while poisoned. At 60
        /// frames per second that is about 0.83 pixels per frame. Wind stops the movement but not
        /// the animation.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            // After more than 300 calls the enemy turns around and steps 30 pixels the new way.
            // That bounds its patrol even on long ground.
            if (maxMoves > 300)
            {
                direction *= -1;
                facing *= -1;
                maxMoves = 0;
                position.X += 30 * direction;
            }

            maxMoves++;

            velocity.X = 50.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (isPoisoned) Velocity.X = Velocity.X / 2;
            // Multiplying by zero while winded keeps the timing and animation running without
            // moving the body.
            position.X += velocity.X * (isWinded ? 0 : 1) * direction;

            sprite.PlayAnimation(walkAnimation);
        }

        /// <summary>
        /// Plays the drop animation. isHitting is cleared from frame 7 on, which ends the attack,
        /// and Update then clears the flags again and goes back to walking.
        /// </summary>
        public override void Attack()
        {
            sprite.PlayAnimation(hitAnimation);
            if (sprite.FrameIndex >= 7) isHitting = false;
        }

        /// <summary>
        /// Handles a hit from the player's familiar. Damage is applied, a hit effect is shown, and
        /// the number displayed is ten times the damage. A kill starts Dies with the familiar's hit
        /// animation. A FATAL label is shown only if a combo is open with more than 80 damage in
        /// it.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying)
                return;

            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;


                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2((float)CollisionCheckBox.X, (float)CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0.0f);

                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2((float)CollisionCheckBox.X, (float)CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);

                audio.PlaySound(hitSoundI);

                // The isEnemyActive and isDying checks make sure death starts only once, even if
                // several hits land in the same frame.
                if (hitPoints <= 0 && isEnemyActive && !isDying)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                    if (comboActive && bottePrese > 80)
                    {
                        sFatal.Clear();
                        sFatal.Append("FATAL !!\n  -" + bottePrese);
                        txtToDraw.Add(sFatal, 1.2f, new Vector2((float)CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                    }
                }
            }
        }

        // collisione bullet
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // While dying, further hits are ignored. isGettinHit is cleared so that exactly one
            // bullet per call can deal damage.
            if (isDying) return;
            isGettinHit = false;

            float bulletDamage;

            foreach (Weapon bullet in lb)
            {
                if (bullet.HitBox.Intersects(CollisionBox))
                {
                    // Non-passable bullets stop on this enemy. Passable ones carry on, but still
                    // trigger the effects below.
                    if (!bullet.isEnemyPassable) bullet.isActive = false;

                    // Only the first intersecting bullet in the list deals damage and score on
                    // this call. Later ones can still apply colours and status effects.
                    if (!isGettinHit)
                    {
                        // armourKind 8 doubles the damage. For example, a bullet with damage 3
                        // removes 6 hit points and shows "-60".
                        bulletDamage = bullet.damage; if (bullet.armourKind == 8) bulletDamage *= 2.0f;

                        hitPoints -= bulletDamage;
                        cine.Add(bullet.bulletHitAnimation, bullet.Position, bullet.sprite, facing, 1.0f, Color.White, 0.0f);

                        if (bullet.isEnemyPassable)
                        {
                            if (bullet.hitPassableSoundInstance != null)
                                audio.PlaySound(bullet.hitPassableSoundInstance);
                        }
                        else
                            bullet.PlayHitSound(audio);

                        if (bulletDamage > 0f)
                        {
                            // Score is the truncated damage times 10, doubled when the player has
                            // the quadrifoglio. Damage 2.5 gives 20, or 40.
                            kandar.scorePoints += ((int)bulletDamage) * 10 * (kandar.hasQuadrifoglio ? 2 : 1);

                            sHit.Clear();
                            sHit.Append("-" + ((int)bulletDamage * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(bullet.Position.X + bullet.directionX * 100, bullet.Position.Y - 20), 5f, Color.Red, true, bullet.facing, true);
                        }
                        isGettinHit = true;
                        // Both branches add the damage to the combo. The else branch also opens
                        // the window, whose timer runs in Update.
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

                    // Colour priority goes from lowest to highest: white, then light blue for
                    // electric, cyan for armour 3, then red for flame.
                    deathColor = Color.White;
                    if (bullet.mustElectric) deathColor = Color.LightBlue;
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;
                    if (bullet.mustFlame) deathColor = Color.Red;

                    if (hitPoints <= 0 && isEnemyActive && !isDying)
                    {
                        // The kill bonus is 50, doubled with the quadrifoglio, on top of the
                        // per-hit score above.
                        kandar.scorePoints += 50 * (kandar.hasQuadrifoglio ? 2 : 1);
                        isDying = true;
                        hitDieAnim = bullet.bulletHitAnimation;
                        if (comboActive && bottePrese > 80)
                        {
                            sFatal.Clear();
                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.2f, new Vector2((float)CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                        }
                    }

                    if (bullet.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    // The BURNING label shows only on the first burn. Later burning bullets just
                    // keep the flags set.
                    if (bullet.mustBurn)
                    {
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20f, Color.Red, true, bullet.facing, true);
                        }
                        isBurning = true; isFlamed = true; deathColor = Color.Red;
                    }
                    if (bullet.mustBleed)
                    {
                        if (!isBleeding)
                        {
                            strEffect.Clear();
                            strEffect.Append("BLEEDS!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20f, Color.Red, true, bullet.facing, true);
                        }
                        isBleeding = true;
                    }
                    // Poison, like freeze below, is applied only if not already active. While
                    // poisoned, the enemy walks at half speed and cannot arm attacks.
                    if (bullet.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20f, Color.Violet, true, bullet.facing, true);
                        }
                        isPoisoned = true;
                    }

                    // Freezing starts the shared freeze and blink timers at their maximums. Update
                    // counts them down and shakes the body in the last third.
                    if (bullet.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;

                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20f, Color.Blue, true, bullet.facing, true);
                    }
                }
            }
        }

        /// <summary>
        /// Throws the axe at the head of the pool from 40 pixels below position, sends it along the
        /// loaded path with the current facing, advances it one step, and moves it into the
        /// in-flight list. It does nothing if the pool is empty or its head is still active.
        /// </summary>
        public void Shoot(GameTime gameTime, Vector2 dest, Cinemation cine, AudioManager audio)
        {
            if (offBullet.Count > 0 && !offBullet[0].isActive)
            {
                offBullet[0].marginLeft = -32;
                offBullet[0].marginRight = 90;
                offBullet[0].marginTop = -32;
                offBullet[0].marginBottom = 90;

                offBullet[0].bulletAnimation = axeAnimation;
                offBullet[0].bulletHitAnimation = axeAnimation;
                offBullet[0].bulletMissAnimation = axeAnimation;
                startBullet.X = Position.X; startBullet.Y = Position.Y + 40;

                offBullet[0].StartUp(startBullet);
                offBullet[0].speed = 0.8f;
                offBullet[0].isRotatingFollowingAim = false;

                // The target becomes an offset from the collision box. Only its signs set the
                // axe's horizontal and vertical direction.
                dest.X = dest.X - CollisionBox.X;
                dest.Y = dest.Y - CollisionBox.Y;


                if (dest.X < 0) offBullet[0].directionX = -1; else offBullet[0].directionX = 1;
                if (dest.Y < 0) offBullet[0].directionY = -1; else offBullet[0].directionY = 1;

                // The scaled offset is used only by the sound check below. The flight itself
                // follows the loaded path.
                dest.X *= -2.5f;
                dest.Y *= 2.5f;

                offBullet[0].loadTraiettoria(ref traiettoriaAscia, facing);

                offBullet[0].isActive = true;
                offBullet[0].sprite.PlayAnimation(axeAnimation);
                offBullet[0].Shoot(startBullet, offBullet[0].directionX, 0);
                offBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                Bullet.Add(offBullet[0]);
                offBullet.RemoveAt(0);

                // The throw sound plays only when the scaled offset, measured against position, is
                // under 300 on both axes.
                if (Math.Abs(dest.X - position.X) < 300f && Math.Abs(dest.Y - position.Y) < 300f)
                    audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
            }
        }

        /// <summary>
        /// Advances every in-flight axe by the elapsed milliseconds. An active axe that touches the
        /// player's active black-demon familiar is destroyed, and the familiar is flagged as
        /// slashing. Inactive axes go back into the pool first, and are then removed from the
        /// in-flight list in a second, backward loop, so the removal never skips an index.
        /// </summary>
        void UpdateWeapons(GameTime gameTime, Cinemation cine, Player kandar)
        {
            for (int i = 0; i < Bullet.Count; i++)
            {
                Bullet[i].Move(gameTime.ElapsedGameTime.Milliseconds, cine);

                if (Bullet[i].isActive && Bullet[i].bulletAnimation != null)
                {
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (Bullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            Bullet[i].isActive = false;
                            cine.Add(Bullet[i].bulletHitAnimation, Bullet[i].HitBoxPosition, Bullet[i].sprite, direction, Bullet[i].scale, Color.White, 0.0f);
                        }
                    }
                }

                if (!Bullet[i].isActive) offBullet.Add(Bullet[i]);
            }

            for (int i = Bullet.Count - 1; i >= 0; i--)
            {
                if (P(Bullet[i])) Bullet.RemoveAt(i);
            }
        }

        /// <summary>
        /// Runs once per frame. Axes always update first, so thrown axes keep flying even after the
        /// enemy itself is inactive.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            shadowSprite.PlayAnimation(Art.ShadowAnimation);
            UpdateWeapons(gameTime, cine, kandar);

            // After death or the black hole, the object stays alive until no axe is active any
            // more. Only then is isActive cleared.
            if (!isEnemyActive)
            {
                bool stillActive = false;
                foreach (Weapon b in Bullet)
                {
                    if (b.isActive) stillActive = true;
                }
                if (stillActive == false) isActive = false;
            }
            else
            {
                for (int i = 0; i < Bullet.Count; i++)
                {
                    // An axe hits the player only if the player is not already being hit. It is
                    // then destroyed with its hit animation.
                    if (Bullet[i].HitBox.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                    {
                        Bullet[i].isActive = false;
                        kandar.isGettingHit = true;
                        cine.Add(Bullet[i].bulletHitAnimation, Bullet[i].position, Bullet[i].sprite, Bullet[i].facing, Bullet[i].scale, Color.White, 0.0f);
                    }
                }

                foreach (Weapon item in lb)
                {
                    // The listed player weapons destroy any active axe they touch: name 5, unless
                    // its armourKind is 4, 5, 7 or 8, and names 32, 33, 35, 40 and 643. While the
                    // enemy is winded, every axe is destroyed for each player weapon, touching or
                    // not.
                    if (isWinded || (item.name == 5 && item.armourKind != 7 && item.armourKind != 5 && item.armourKind != 4 && item.armourKind != 8) ||
                        item.name == 35 || item.name == 33 || item.name == 32 || item.name == 40 || item.name == 643)
                        foreach (Weapon b in Bullet)
                        {
                            if (isWinded || (b.HitBox.Intersects(item.HitBox) && b.isActive))
                            {
                                b.isActive = false;
                                cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0.0f);
                            }
                        }
                }

                if (isDying)
                {
                    Dies(cine, audio, gameTime);
                }
                else
                {
                    if (isWinded)
                    {
                        // Wind lasts maxTimeToBeWinded seconds. All active axes are cleared every
                        // frame while it lasts.
                        timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeToBeWinded > maxTimeToBeWinded)
                        {
                            timeToBeWinded = 0;
                            isWinded = false;
                        }
                        foreach (Weapon b in Bullet)
                        {
                            if (b.isActive)
                            {
                                b.isActive = false;
                                cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0.0f);
                            }
                        }
                    }

                    if (isBlackHoled)
                    {
                        // Pulls the enemy along the straight line to the black hole, 10 pixels
                        // horizontally per frame. For example, from (0,0) toward (100,50): the
                        // slope is 0.5, so the next position is (10,5). Past the target it snaps
                        // onto it, and within 50 pixels across and 80 down it is removed without a
                        // death animation.
                        float m = (kandar.blackHolePos.Y - Position.Y) / (kandar.blackHolePos.X - Position.X);
                        float q = 0;
                        q = -Position.X * m + Position.Y;
                        int directionX = -1;
                        if (kandar.blackHolePos.X > Position.X) directionX = 1;
                        position.X += 10 * directionX;
                        position.Y = (m * Position.X) + q;
                        if ((kandar.blackHolePos.X - position.X) * directionX <= 0) position = kandar.blackHolePos;

                        if (Math.Abs(kandar.blackHolePos.Y - Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - Position.X) < 50) isEnemyActive = false;
                    }
                    else
                    {
                        if (isEnemyActive)
                        {
                            //combo hit points
                            if (comboActive)
                            {
                                // The window closes 0.85 seconds after it opened. More than 55
                                // damage shows a CRITICAL label. The total and timer are then
                                // reset for the next combo.
                                timerCombo += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (timerCombo >= maxTimerCombo)
                                {
                                    if (bottePrese > 55)
                                    {
                                        sCritical.Clear();
                                        sCritical.Append("CRITICAL\n  -" + bottePrese);
                                        txtToDraw.Add(sCritical, 1.2f, new Vector2((float)CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                                    }
                                    timerCombo = 0;
                                    comboActive = false;
                                    bottePrese = 0;
                                }
                            }

                            //stamordimento MaxBlinkFreezeTime
                            if (isFreezed)
                            {
                                // In the last third of the freeze, the body shakes 4 pixels.
                                // Starting from vFrz -4 and sFrz -1, X goes +4, then holds, then
                                // -4, then holds. The position returns to where it was every four
                                // frames.
                                if (freezeTime < MaxFreezeTime / 3f)
                                {
                                    if (sFrz <= 0)
                                    {
                                        vFrz *= -1.0f;
                                        position.X += vFrz;
                                    }
                                    sFrz *= -1.0f;
                                }

                                if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);

                                blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                                // Freeze ends when the timer reaches zero, and the not-frozen
                                // logic below runs in that same frame.
                                if (freezeTime <= 0) isFreezed = false;
                            }

                            if (!isFreezed)
                            {
                                //attack
                                if (!isHitting && !isPoisoned)
                                {
                                    // The wait only grows while not attacking and not poisoned. It
                                    // arms an attack only when no axe is in flight, so one axe at
                                    // a time is ever thrown.
                                    timeForWaitToShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                    if (timeForWaitToShot >= maxTimeForWaitToShot && Bullet.Count == 0)
                                    {
                                        timeForWaitToShot = 0f;
                                        isHitting = true;
                                    }
                                }
                                
                                // The attack runs only if the enemy and the player face each other
                                // and the player is on the side the enemy faces. If not, the armed
                                // attack is dropped and the wait restarts from zero.
                                if (isHitting && ((facing == 1 && kandar.facing == -1 && kandar.Position.X > position.X) ||
                                    (facing == -1 && kandar.facing == 1 && kandar.Position.X < position.X)))
                                {
                                    Attack();
                                    // The axe leaves on frame 5 of the drop animation. Checking
                                    // for an empty in-flight list stops a second throw while that
                                    // frame is held.
                                    if (sprite.FrameIndex == 5 && Bullet.Count == 0) Shoot(gameTime, kandar.Position, cine, audio);
                                }
                                else
                                {
                                    isHitting = false;
                                    isWalking = true;
                                }

                                // Touching the body box hurts the player even while no attack is
                                // running.
                                if (CollisionBox.Intersects(kandar.HitBox)) kandar.isGettingHit = true;
                            }

                            isGettinHit = false;
                            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                            // Falling below Y 1000 removes the enemy.
                            if (position.Y > 1000) isActive = false;
                            HandleCollisions(groundLocal);

                            // With no ground under the feet, the enemy drops 5 pixels, turns
                            // around and steps 40 pixels back, so at a ledge it turns rather than
                            // walks off. While falling from the spawn height, this turning repeats
                            // each frame until it lands.
                            if (!isOnGround)
                            {
                                position.Y += 5;
                                direction *= -1;
                                facing *= -1;
                                position.X += 40 * direction;
                                maxMoves = 0;
                                Walk(gameTime);
                            }
                            else
                            {

                                if (!isHitting && !isFreezed) Walk(gameTime);
                            }
                        }
                        else
                        {
                            // While not active, for example when removed by the black hole, hits
                            // are still processed.
                            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                        }

                        // Outside level 6, the enemy is dropped once the player is more than 3200
                        // pixels to its right. On level 6 it is dropped when the player reaches a
                        // fixed level point.
                        if (levelNumber != 6) if ((kandar.Position.X) > (position.X + 32 * 100)) isActive = false;

                        if (levelNumber == 6) if (kandar.Position.X >= LevelPosVectors.L6A_MAGO.X) isActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether a ready weapon lies within 170 pixels to the right and 250 pixels below.
        /// If that weapon moves the same way the enemy faces, the enemy turns to face against it.
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
                if (b.isActiveAndReady() &&
                    position.X < b.Position.X && Math.Abs(position.X - b.Position.X) <= 170 &&
                    b.Position.Y > position.Y && Math.Abs(b.Position.Y - position.Y) <= 250)
                {
                    if (direction == b.directionX)
                    {
                        direction *= -1;
                        facing = direction;
                    }

                    return true;
                }
                else return false;
        }

        /// <summary>
        /// True only on the last frame of the given animation. It assumes that animation is the one
        /// sprite is playing.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Looks for a tile the feet stand on and places the enemy on it. Candidates are tiles
        /// whose segment overlaps the span between the feet. The blocksWeapon and isKillingPlayer
        /// test is joined by &amp;&amp; only to the first of the three overlap tests. The first
        /// tile that passes both the height and the fit checks wins.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;

           

            var s = ground.Where(u =>
                        (((!u.blocksWeapon && !u.isKillingPlayer))
                        && (u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) || (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X) ||
                        (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X)));

            float m;
            foreach (GroundTile u in s)
            {
                // The tile's slope. A vertical tile with equal X ends divides by zero.
                m = (u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X);
                // The left foot must be within 25 pixels above or below the tile's height at its
                // X, rounded. This tolerance lets the enemy follow slopes and small steps.
                if (LeftFoot.Y >= (float)Math.Round(u.pointA.Y + m * (LeftFoot.X - u.pointA.X)) &&
                    LeftFoot.Y <= (float)Math.Round(u.pointA.Y + m * (LeftFoot.X - u.pointA.X)) + 25 ||
                    LeftFoot.Y <= (float)Math.Round(u.pointA.Y + m * (LeftFoot.X - u.pointA.X)) &&
                    LeftFoot.Y >= (float)Math.Round(u.pointA.Y + m * (LeftFoot.X - u.pointA.X)) - 25)
                {
                    // The feet must fit the tile in one of three ways. The left foot can be before
                    // the start on a shallow tile (slope at most 0.5) with the right foot inside.
                    // The left foot can be inside with the right foot past the end. Or both feet
                    // can be inside.
                    if ((LeftFoot.X < u.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > u.pointA.X && RightFoot.X <= u.pointB.X) ||
                       (LeftFoot.X >= u.pointA.X && LeftFoot.X <= u.pointB.X && RightFoot.X >= u.pointB.X) ||
                       (LeftFoot.X >= u.pointA.X && RightFoot.X <= u.pointB.X))
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        // Puts the feet on the line. For example, on a tile from (0,500) to
                        // (200,600) with the left foot at X 100, the slope is 0.5, the line height
                        // is 550, and position.Y becomes 355.
                        Position = new Vector2(Position.X, u.pointA.Y + m * (LeftFoot.X - u.pointA.X) - Height);
                        // Flat tiles use their stored height directly, so there is no rounding
                        // drift.
                        if (u.pointA.Y == u.pointB.Y)
                            position.Y = u.pointA.Y - Height;
                        isOnGround = true;
                        break;
                    }
                }
            }
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            
        }

        /// <summary>
        /// Draws nothing until an animation has been played. The colour comes from the hit, freeze,
        /// poison or burn state. The sprite and shadow are skipped once the enemy is inactive, but
        /// the axes in flight are always drawn.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null) return;

            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            Color color = Color.White;
            if (isGettinHit || isFreezed) color = deathColor;

            sprite.Animation.mustAnimate = true;
            // Freezing holds the current frame instead of animating.
            if (isFreezed) sprite.Animation.mustAnimate = false;
            bool mustDraw = true;

            if (isEnemyActive)
            {
                if (isDying)
                {
                    sprite.Animation.mustAnimate = false;
                    color = deathColor;

                    // While dying, about one frame in four is skipped, which makes the body
                    // flicker.
                    if (n.Next(4) == 1) mustDraw = false;
                }

                if (mustDraw)
                {
                    // The shadow sits 34 pixels above the feet, shifted 10 pixels against the walk
                    // direction. It is squashed to half height by shadowScale.
                    shadowPos.X = position.X + 30 + (-1 *10) * direction;
                    shadowPos.Y = LeftFoot.Y - 34.0f;

                    shadowSprite.Animation.mustAnimate = true;

                    if (!isBlackHoled) shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0.0f, shadowScale, SpriteEffects.None, shadowColor, isGameAnimatingSprites);

                    if (isPoisoned)
                    {
                        deathColor = Color.DarkViolet;
                        // Red and blue are re-rolled every frame, so a poisoned enemy shimmers in
                        // violet tones.
                        deathColor.R = (byte)(n.Next(120, 155));
                        deathColor.B = (byte)n.Next(180, 245);

                        color = deathColor;
                    }

                    if (isBurning)
                    {
                        // The green channel rises by 18 on each draw and wraps past 255, so the
                        // burning tint cycles.
                        burnColor.G += 18;

                        deathColor = burnColor;
                        color = deathColor;
                    }

                    if (isBlackHoled)
                    {
                        // The body shrinks by 0.005 and spins one radian on each draw until the
                        // black hole removes it.
                        if (scale > 0) scale -= 0.005f;
                        rotation += 1.0f;
                        sprite.Draw(gameTime, sb, position, rotation, scale, flip, color, isGameAnimatingSprites);
                    }
                    else
                        sprite.Draw(gameTime, sb, position, 0.0f, 1.0f, flip, color, isGameAnimatingSprites);
                }
            }
            // Axes are drawn even after the enemy is gone, matching Update, which keeps moving
            // them.
            foreach (Bullet b in Bullet) b.Draw(sb, gameTime, isGameAnimatingSprites);
        }
    }
}
