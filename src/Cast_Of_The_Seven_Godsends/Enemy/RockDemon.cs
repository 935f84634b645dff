/*
 * A ground-walking enemy that appears after a random delay by playing a spawn animation, then
 * patrols a band of ground tiles. Once killed by player bullets it fires its two glowing drops at
 * the player. LoadContent must run before startUp, Update or Draw, because it builds the
 * animations, the trajectory points read from an embedded resource, the particle components, both
 * Weapon slots and the filtered ground array those methods rely on. Each frame Update works
 * through spawning, wind, black-hole pull, the freeze shake, the combo tally, bullet hits, ground
 * snapping and walking, and Draw renders the sprite, shadow and drops and passes camera matrices
 * to the particle systems. Unloadcontent undoes the component registration made in LoadContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Reflection;
namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Hit points, status flags and text buffers come from Enemy. Several fields the methods use
    /// (Bullet, trBullet, dim, speed, maxMoves, groundLocal) are declared further down the class.
    /// </summary>
    class RockDemon : Enemy
    {

        public Animation walkAnimation ;
        public Animation spawnAnimation;
        public Animation deathAnimation;
        public Animation dropAnimation;
        public Animation dropExplosionAnimation;
        public Animation shadowAnimation;

        public AnimationPlayer sprite;
        AnimationPlayer shadowSprite;

        /// <summary>
        /// Static, so every RockDemon draws from one clock-seeded generator for its walk speed,
        /// spawn delay and poison tint.
        /// </summary>
        private static Random n =
            new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// While a drop is active, each of the two systems receives three particles per drop on
        /// every UpdateWeapons call.
        /// </summary>
        MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[2];
        Vector3 posParticle = new Vector3();
       
        public int spawnPointNumber;
        /// <summary>
        /// timeToSpawn counts up seconds while spawning. The spawn animation only starts once it
        /// exceeds timeToNextSpawn.
        /// </summary>
        public float timeToSpawn,timeToNextSpawn;

        /// <summary>
        /// Set when a bullet kills the demon. Update then fires the drops once timeToShot passes
        /// maxTimeToShot, and the flag keeps the instance active until they are spent.
        /// </summary>
        bool canShotAfterDeath = false;
        public float timeToShot;
        public float maxTimeToShot      = 0.1f;

        /// <summary>
        /// bottePrese sums bullet damage taken during one combo window of maxTimerCombo seconds. A
        /// total over 55 when the window closes shows CRITICAL, and a total over 80 at the moment
        /// of death shows FATAL.
        /// </summary>
        float bottePrese = 0;
        float timerCombo;
        float maxTimerCombo = .5f;
        bool comboActive = false;
        float maxTimeForWaitToShot = 1.5f;
        float timeForWaitToShot;
        Vector2 startBullet;
        private bool isShooting;
        private bool isWalking;

        public int Height
        {

            // HandleCollisions subtracts this from the ground height to place position, which
            // keeps the feet (dim = 85 below position) 5 px above the tile line.
            get { return 90; }

        }

        public Vector2 Position
        {

            get { return position; }

            set
            {

                position = value;

            }

        }

         public Vector2 LeftFoot
            {

                get

                {

                    // The left foot is 40 px left of position and dim px below it. With the right
                    // foot 25 px right of position, the two span the same 65 px as CollisionBox.
                    return new Vector2(position.X - 40, position.Y + dim);

                }

            }

            public Vector2 RightFoot
            {

                get

                {

                    return new Vector2(position.X - 40 + 65, position.Y + dim);

                }

            }

            public override Rectangle CollisionBox
            {

                get

                {

                    // Example: position (1000, 500) gives Rectangle(960, 435, 65, 160), covering X
                    // 960–1025 and Y 435–595.
                    return new Rectangle((int)position.X -40 , (int)position.Y - 65, 65, 160);

                }

            }

            public Vector2 LeftHead
            {

                get

                {

                    return new Vector2(position.X, position.Y);

                }

            }

            public Vector2 RightHead
            {

                get

                {

                    // Reads sprite.Animation, so an animation must have been played on sprite
                    // before this is used.
                    return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y);

                }

            }

        public RockDemon()
        {

            sprite                               = new AnimationPlayer();
            isInCycle                            = true;

        }

        public override void Unloadcontent(Game game)
        {
            // Each system is taken out of game.Components before it is unloaded and disposed, so
            // the game stops updating and drawing it. This needs LoadContent to have filled the
            // array.
            for (int i = 0; i < fireParticles.Length; i++)
            {
                game.Components.Remove(fireParticles[i]);
                fireParticles[i].unLoadParticleEffect();
                fireParticles[i].Dispose();
            }
        }

        public override void ShutSounds()
        {
        }

        public void LoadContent(ContentManager cm,ref GroundTile[] ground,Game game)
        {

            LoadAnimations(cm);

            // Update watches the spawn animation's frame index: hits count from frame 8 and
            // spawning ends at frame 14.
            walkAnimation                           = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RockDemon/RockDemonWalk"), 0.08f, true);
            spawnAnimation                          = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RockDemon/RockDemonBorn"),0.07f, false);
            dropAnimation                           = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RockDemon/RockDemonDrop"), 0.1f, true);
            deathAnimation                          = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RockDemon/RockDemonExplode"), 0.07f, false);
            dropExplosionAnimation                  = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RockDemon/RockDemonDropExplosion"), 0.04f, true);
            shadowAnimation                         = new Animation(cm.Load<Texture2D>("Graphics/Common/Ombra"), 0.15f, true);

            // The returned points are shared by reference with both drops in Shoot.
            trBullet                                = loadWeaponTraiettoria("trRockDemon.txt", cm);

            // Each system is initialized and then registered as a game component, so the game
            // updates and draws it alongside this enemy.
            for (int i = 0; i < fireParticles.Length; i++)
            {
                fireParticles[i]                    = new MassoArmourParticleSystem(game, cm);
                fireParticles[i].Initialize();
                game.Components.Add(fireParticles[i]);
            }

            shadowSprite.PlayAnimation(shadowAnimation);
            // Keeps only tiles with pointA.X above 11800 and pointB.X below 27000 that are not
            // vertical. Excluding vertical tiles keeps the slope division in HandleCollisions from
            // dividing by zero width.
            groundLocal = ground.Where(i => i.pointA.X > 11800 && i.pointB.X < 27000 && i.pointA.X != i.pointB.X).ToArray();


   

            // Both slots must exist before startUp, Update or Draw touch Bullet[0] and Bullet[1].
            Bullet[0]                               = new Weapon();
            Bullet[1]                               = new Weapon();
        }

        /// <summary>
        /// Each resource line is split on commas and its first two fields are parsed as X and Y, so
        /// an empty resource yields an empty list. A line with fewer than two fields makes the
        /// indexer throw.
        /// </summary>
        public List<Vector2> loadWeaponTraiettoria(String fileTraiet, ContentManager cm)
        {
            List<Vector2> lv = new List<Vector2>();
            TextReader reader;
            // The resource name is the namespace, then "traiettorie.", then the file name. If no
            // such resource exists, GetManifestResourceStream returns null and the StreamReader
            // constructor throws.
            reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));

            string linea;
            while ((linea = reader.ReadLine()) != null)
            {
                string[] contenuti = linea.Split(',');
                float x = float.Parse(contenuti[0]);
                float y = float.Parse(contenuti[1]);
                lv.Add(new Vector2(x, y));
            }

            reader.Close();
            reader.Dispose();
            return lv;
        }

        /// <summary>
        /// Resets all per-spawn state after calling the base StartUp, so these values override
        /// anything it sets. It loops over Bullet, so it must run after LoadContent.
        /// </summary>
        public void startUp()
        {

            StartUp();
            isEnemyActive             = true;

            isBoss                    = false;
            isMidBoss                 = false;
            isBossBeaten              = false;
            rotation                  = 0f;
            scale = 1f;
            isBlackHoled              = false;
            isGettinHit               = false;
            isFreezed                 = false;
            isFlamed                  = false;
            isWinded                  = false;
            isPoisoned                = false;
            isBleeding                = false;
            isBurning                 = false;
            canShotAfterDeath         = false;
            isGettinHit               = false;
            mustReleaseBonus          = false;
            isEnemyActive             = true;
            comboActive               = false;

            timerCombo                = 0;
            bottePrese                = 0f;

            facing                    = -1;
            direction                 = -1;

            hitPoints                 = 70;
            isHitting                 = false;

            isFreezed                 = false;

            // Next's upper bound is exclusive, so speed is 50–199. Update copies it into
            // velocity.X every frame.
            speed                     = n.Next(50, 200);

            timeToShot                = 0f;

            foreach (Weapon b in Bullet)
            {
                b.isActive = false;
            }

            isSpawning                = true;
            sprite.FrameIndex         = 0;
            timeToSpawn               = 0;
            // At Easy this is a whole number of seconds, 2–5.
            timeToNextSpawn           = GenerateNextSpawn(Difficulty.Easy);
            maxMoves                  = 0;
            // These restore the starting state of the freeze shake in Update: a 4 px step, with
            // sFrz starting negative so the first shaking frame moves.
            vFrz                      = -4;
            sFrz                      = -1;
        }

        /// <summary>
        /// Any difficulty below Hard returns n.Next(2, 6), which is 2–5. Hard and above return 1 or
        /// 2. Update always passes Easy.
        /// </summary>
        public float GenerateNextSpawn(Difficulty diff)    {
            if (diff < Difficulty.Hard) return n.Next(2, 6);
            else return n.Next(1, 3);
        }

        /// <summary>
        /// Direction is counted in calls, not time. Starting from 0, the first turn happens on the
        /// 302nd call and later turns every 300 calls. Poison halves velocity.X for this call only,
        /// because Update resets it from speed each frame. Wind multiplies the step by 0 while the
        /// counter keeps running. Example: speed 100, direction −1 at 1/60 s moves X by about −1.67
        /// px, or −0.83 px when poisoned.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (!isEnemyActive) return;
            if (maxMoves > 300)
            {
                direction *= -1;
                facing *= -1;
                maxMoves = 0;
            }
            maxMoves++;
            if (isPoisoned)
            {
                velocity.X /= 2;
            }
            position.X += velocity.X * direction * (float)gameTime.ElapsedGameTime.TotalSeconds * (isWinded ? 0 : 1);
            sprite.PlayAnimation(walkAnimation);
                
        }

        /// <summary>
        /// Attacks come from body contact and from Shoot in Update, not from here.
        /// </summary>
        public override void Attack()
        {
            
        }

        /// <summary>
        /// Hits from the player's familiar show damage × 10 and apply only while not dying. A kill
        /// here sets isDying and clears isActive without the drop volley, score or bonus used in
        /// UpdateBulletCollision.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);
                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);    
                if (hitPoints <= 0 && isActive)
                {
                    isDying = true;
                    cine.Add(deathAnimation, position, sprite, facing, 1.2f, deathColor, 0);
                    isActive = false;
                }
            }
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Both flags are cleared on every call, so isFlamed lasts only the frame of a flaming
            // hit.
            isGettinHit = false;
            isFlamed = false;
            // && binds tighter than ||, so bullets are ignored while the demon is not
            // enemy-active, or during the first 8 frames of its spawn animation.
            if (!isEnemyActive||isSpawning&&sprite.FrameIndex<8) return;
            float damageTemp;
            foreach (Weapon b in lb)
            {
                if (b.HitBox.Intersects(CollisionBox))
                {
                    // Solid bullets are consumed even when this call has already applied damage.
                    if (!b.isEnemyPassable) b.isActive = false;
                    // Only the first overlapping bullet per call deals damage. Later ones are
                    // still consumed and still apply flame or freeze.
                    if (!isGettinHit)
                    {
                        damageTemp = b.damage;
                        
                        // armourKind 5 halves damage and 3 doubles it, and the result is never
                        // below 1. Example: damage 1 with kind 5 gives 0.5, which is raised to 1.
                        if (b.armourKind == 5) damageTemp /= 2;
                        else if (b.armourKind == 3) damageTemp *= 2;
                        if (damageTemp < 1) damageTemp = 1;
                        hitPoints -= damageTemp;
                        cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);
                        if (b.isEnemyPassable)
                        {
                            if (b.hitPassableSoundInstance != null) audio.PlaySound(b.hitPassableSoundInstance);
                        }
                        else b.PlayHitSound(audio);
                        if (damageTemp > 0)
                        {
                            // The cast truncates before multiplying. Example: 7.5 damage scores
                            // 70, or 140 with hasQuadrifoglio.
                            kandar.scorePoints += (int)damageTemp * 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                            sHit.Clear();
                            sHit.Append("-" + ((int)damageTemp * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                        }
                        isGettinHit = true;
                        // Both branches add the damage. The first hit also opens the window that
                        // Update closes after maxTimerCombo seconds.
                        if (comboActive)
                        {
                            bottePrese += damageTemp;
                        }
                        else
                        {
                            comboActive = true;
                            bottePrese += damageTemp;
                        }
                    }
                    // deathColor tints the hit sprite and the death animations. It turns cyan when
                    // armourWear is 3.
                    deathColor = Color.White;
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;
                    // Clearing isEnemyActive makes this run once per life. It adds 30 points (60
                    // doubled), queues the after-death shot and requests a bonus drop with factor
                    // 20.
                    if (hitPoints <= 0 && isEnemyActive)
                    {
                        kandar.scorePoints += (30 *(kandar.hasQuadrifoglio ? 2:1));
                        cine.Add(deathAnimation, position, sprite, facing, 1.2f, deathColor, 0);
                        canShotAfterDeath = true;
                        cine.Add(dropExplosionAnimation, position, sprite, facing, 1.2f, deathColor, 0);
                        isEnemyActive = false;
                        mustReleaseBonus = true;
                        bonusFactor = 20;
                        if (comboActive &&  bottePrese > 80)
                        {
                            sFatal.Clear();
                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);

                        }
                    }
                   
                    // Runs after the colour choice above, so a flaming hit always ends with red.
                    if (b.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    } 
                    // An ongoing freeze is not refreshed by further freezing hits.
                    if (b.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X+CollisionBox.Width/2, b.Position.Y - 40), 20f, Color.Blue, true, b.facing, true); 
                    }
                      
                 
                }
            }
        }

        /// <summary>
        /// Fills every inactive slot, so both drops fly when both are idle. Each starts at (X − 12,
        /// Y + 12).
        /// </summary>
        public void Shoot(Vector2 dest, Cinemation cine)
        {
            for (int b = 0; b < Bullet.Length; b++)
            {
                if (!Bullet[b].isActive)
                {
                    Bullet[b].marginLeft = -10f;
                    Bullet[b].marginRight = 20f;
                    Bullet[b].marginTop = -10f;
                    Bullet[b].marginBottom = 20f;
                    Bullet[b].bulletAnimation = dropAnimation;
                    Bullet[b].bulletHitAnimation = dropExplosionAnimation;
                    Bullet[b].bulletMissAnimation = dropExplosionAnimation;
                    Bullet[b].isRotatingFollowingAim = false;
                    Bullet[b].isRotatingPerSe = true;
                    Bullet[b].rotationDegree = 5f;
                    startBullet.X = Position.X - 12;
                    startBullet.Y = Position.Y + 12;
                    Bullet[b].origin.X = 32;
                    Bullet[b].origin.Y = 32;
                    // StartUp runs before HitBox is read below, where the sign of the target
                    // offset picks directionX and directionY.
                    Bullet[b].StartUp(startBullet);
                    Bullet[b].speed = 10;
                    dest.X = dest.X - Bullet[b].HitBox.X;
                    dest.Y = dest.Y - Bullet[b].HitBox.Y;
                    if (dest.X < 0) Bullet[b].directionX = -1; else Bullet[b].directionX = 1;
                    if (dest.Y < 0) Bullet[b].directionY = -1; else Bullet[b].directionY = 1;
                    if (dest.X < 1200 && dest.Y < 600)
                    {
                        dest.X = dest.X * (10 * Bullet[b].directionX);
                        dest.Y = dest.Y * 10;
                    }
                    else
                    {
                        dest.X = dest.X * (2.5f * Bullet[b].directionX);
                        dest.Y = dest.Y * 2.5f;
                    }
                    // Both slots share trBullet by reference. Slot 0 passes −1 and slot 1 passes
                    // 1.
                    if (b == 0) Bullet[b].loadTraiettoria(ref trBullet, -1);
                    else Bullet[b].loadTraiettoria(ref trBullet, 1);
                    Bullet[b].scale = 2;
                    Bullet[b].mustDrawAdditive = true;
                    Bullet[b].mustDrawMissWhenEndsPath = true;
                    // Marked active only after configuration is complete. The last call launches
                    // the drop with its X direction and 0 for Y.
                    Bullet[b].isActive = true;
                    Bullet[b].color = Color.Yellow;
                    Bullet[b].sprite.PlayAnimation(dropAnimation);
                    Bullet[b].Shoot(startBullet, Bullet[b].directionX, 0);
                }
            }
        }

        Predicate<Weapon> P                             = item => item.isActive == false;

        public Weapon[] Bullet = new Weapon[2];

        /// <summary>
        /// Filled in LoadContent and shared by reference with both drops.
        /// </summary>
        public List<Vector2> trBullet = new List<Vector2>(14);

        int dim = 85;

        int speed = 100;

        /// <summary>
        /// Reused on every HandleCollisions call: it is emptied at the start and refilled with
        /// candidate tiles.
        /// </summary>
        List<GroundTile> grToCheck = new List<GroundTile>(10);

        /// <summary>
        /// Moves each active drop, cancels any drop touching the active BlackDemon familiar
        /// (telling the familiar it slashed a bullet), and leaves a trail. The trail is three
        /// particles at X + 16 and Y + 16, 21 and 26 in each of the two systems, added even for a
        /// drop cancelled in the same pass.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, ref GroundTile[] grounds, Player kandar)
        {
            foreach (Weapon b in Bullet)
            {
                if (b.isActive)
                {

                    b.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    if ((b.isActive) && b.bulletAnimation != null)
                    {
                        if (kandar.FamiglioBlackDemon.isActive)
                        {
                            if (b.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                            {
                                kandar.FamiglioBlackDemon.isSlashingBullets = true;
                                b.isActive = false;
                                cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0);
                            }
                        }
                    }
                    for (int i = 0; i < fireParticles.Count(); i++)
                    {
                        posParticle.X = b.Position.X + 16;
                        posParticle.Y = b.Position.Y + 16;
                        fireParticles[i].AddParticle(posParticle, Vector3.Zero);
                        posParticle.Y += 5;
                        fireParticles[i].AddParticle(posParticle, Vector3.Zero);
                        posParticle.Y += 5;
                        fireParticles[i].AddParticle(posParticle, Vector3.Zero);
                    }
                }
            }
        }

        Vector2 dest = Vector2.Zero;

        public override void Update(GameTime gameTime, List<Weapon> lb ,ref GroundTile[] grounds,ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {

            // velocity.X is reset from speed every frame, so Walk's poison halving never
            // compounds.
            velocity.X            = speed;
            facing                = direction;

            // The instance is retired only after death, with both drops spent and no shot still
            // pending.
            if (hitPoints <= 0 && !isEnemyActive  && isActive&&!Bullet[0].isActive&&!Bullet[1].isActive&&!canShotAfterDeath) isActive = false;

            // Nothing updates while the player is left of X 11000 or more than 2500 px away.
            // Example: player at 12000 and demon at 15000 differ by 3000, so the frame is skipped.
            if (kandar.Position.X < 11000 || Math.Abs(kandar.Position.X - position.X) > 2500) return;


            if (isSpawning)
            {
               

                // The spawn animation plays only after the delay. Reaching frame 14 ends spawning
                // and draws a new delay.
                timeToSpawn+= (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timeToSpawn > timeToNextSpawn)
                {
                    sprite.PlayAnimation(spawnAnimation);
                    if (sprite.FrameIndex >= 14)
                    {
                        timeToNextSpawn = GenerateNextSpawn(Difficulty.Easy);
                        isSpawning      = false;
                        timeToSpawn     = 0;
                    }
                }

            }
            
            else
            {
                // Wind cancels every drop in flight with its hit animation and lasts
                // maxTimeToBeWinded seconds.
                if (isWinded)
                {
                    foreach(Weapon b in Bullet)
                    {
                        if (!b.isActive) continue;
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
                // A drop that touches the player marks the player as hit and vanishes. This is
                // skipped while the player is already being hit.
                UpdateWeapons(gameTime, cine, ref grounds, kandar);
                foreach (Weapon b in Bullet)
                {
                    if (b.HitBox.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                    {
                        if (b.isActive)
                        {
                            kandar.isGettingHit = true;
                            b.isActive = false;
                        }
                    }
                }
                // Slides the demon 10 px per frame along the straight line to the black hole, with
                // GradAngle as the slope and k as the intercept. Example: position (100, 200) and
                // hole (300, 400) give slope 1 and k = 100, so the next position is (110, 210).
                // Overshooting snaps to the hole. Within 50 px horizontally and 80 px vertically
                // the demon stops being enemy-active.
                if (isBlackHoled)
                {
                    isGettinHit = false;
                    float GradAngle = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                    float k = (-(position.X * GradAngle) + position.Y);
                    int dirtemp = -1;
                    if (kandar.blackHolePos.X > position.X) dirtemp = 1;
                    position.X += 10 * dirtemp;
                    position.Y = (GradAngle * position.X) + k;
                    if ((kandar.blackHolePos.X - position.X) * dirtemp <= 0) position = kandar.blackHolePos;

                    if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50) isEnemyActive = false;



                }

                else
                {
                    if (timeToNextSpawn > 0) timeToNextSpawn -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // The volley waits maxTimeToShot seconds and for both slots to be free. The
                    // flag is cleared before firing, so it shoots once.
                    if (canShotAfterDeath)
                    {
                        timeToShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeToShot > maxTimeToShot && !Bullet[0].isActive && !Bullet[1].isActive)
                        {
                            canShotAfterDeath = false;

                            Shoot(kandar.Position, cine);
                        }
                    }
                        shadowSprite.PlayAnimation(shadowAnimation);
                    
                    // Closes the combo window after maxTimerCombo seconds, showing CRITICAL if
                    // more than 55 damage was taken, then resets the tally.
                    if (comboActive)
                    {
                        timerCombo += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (timerCombo >= maxTimerCombo)
                        {
                            if (bottePrese > 55)
                            {
                                sCritical.Clear();
                                sCritical.Append("CRITICAL\n  -" + bottePrese);
                                txtToDraw.Add(sCritical, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                            }
                            timerCombo  = 0f;
                            comboActive = false;
                            bottePrese  = 0;
                        }
                    }

                    // In the last third of the freeze, sFrz toggles sign every frame. On frames
                    // where it is not positive, vFrz flips and is added to X. Starting from vFrz
                    // −4 and sFrz −1, X moves +4, stays, moves −4, stays, and so on.
                    if (isFreezed)
                    {
                        if (freezeTime < MaxFreezeTime / 3)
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

                        if (freezeTime <= 0) isFreezed = false;

                    }


                    // Body contact hurts the player only while the demon is not frozen and still
                    // enemy-active.
                    if (!isFreezed && isActive)
                    {
                        isWalking = true;
                        if (CollisionBox.Intersects(kandar.HitBox) && isEnemyActive)
                        {
                           kandar.isGettingHit = true; 
                        }
                    }

                    isGettinHit = false;
                   
                    
                    UpdateBulletCollision(lb, ref grounds, kandar, cine,txtToDraw,audio);

                    // Falling below Y 4800 or drifting 2000 px from the player retires the demon
                    // and its drops. This is a tighter range than the 2500 px gate above.
                    if (position.Y > 4800 || Math.Abs(kandar.Position.X - position.X) >= 2000)
                    {

                        foreach (Weapon b in Bullet)
                            b.isActive = false;

                        isActive = false;

                    }


                    HandleCollisions(groundLocal);

                    if (isEnemyActive)
                    {
                        // When not on ground, the demon falls 5 px and flips direction every frame
                        // before walking.
                        if (!isOnGround)
                        {
                            position.Y += 5;
                            direction *= -1;
                            facing    *= -1;
                            Walk(gameTime);
                        }
                        else
                        {

                            if (!isHitting && !isFreezed)
                                Walk(gameTime);
                        }
                    }

                    // Past player X 27312 the demon and its drops shut down without releasing a
                    // bonus.
                    if (kandar.Position.X > 27312)
                    {
                        mustReleaseBonus = false;
                        isActive = false;
                        foreach (Weapon b in Bullet)
                            b.isActive = false;
                        isEnemyActive = false;
                    }

                
                    
                }
            }

        }

       

      

        /// <summary>
        /// Returns true when a ready weapon is within 170 px to the right of the demon and up to
        /// 250 px below it. If the demon is moving the same way as the weapon, it also turns
        /// around.
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
            if (b.isActiveAndReady() && position.X < b.Position.X && Math.Abs(position.X - b.Position.X) <= 170 && b.Position.Y > position.Y && Math.Abs(b.Position.Y - position.Y) <= 250)
            {
                if (direction == b.directionX)
                {
                    direction *= -1;
                    facing     = direction;
                }
               
                return true;
            }
            else return false;
        }

        /// <summary>
        /// True only while the sprite shows the last frame of the given animation.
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
        /// Collects non-lethal tiles that horizontally overlap the span between the feet. It then
        /// snaps onto the first tile whose line, evaluated at the left foot's X, lies within 35 px
        /// of the foot. Example: a flat tile at Y 600 sets position.Y to 510, placing the foot at
        /// 595. If no tile matches, isOnGround stays false.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            // Returns before clearing isOnGround, so that flag keeps its last value once the demon
            // stops being enemy-active.
            if (!isEnemyActive ) return;

            isOnGround = false;

            for (int i=0;i<grToCheck.Count;i++)
            {
                grToCheck[i] = null;
            }
            grToCheck.Clear();
        
            for (int i = 0; i < ground.Length; i++)
            {
                GroundTile G = ground[i];

                if ((!G.isKillingPlayer && (((G.pointA.X >= LeftFoot.X) && (G.pointA.X <= RightFoot.X)) || ((G.pointA.X <= LeftFoot.X) && (G.pointB.X >= RightFoot.X)) || (((G.pointB.X <= RightFoot.X) && (G.pointB.X >= LeftFoot.X))))))
                {
                    grToCheck.Add(G);
                }
                G = null;

            }

            foreach (var gr in grToCheck)
            {

                // This is safe because every tile passed in from groundLocal has distinct endpoint
                // X values.
                float angleCoef = (gr.pointB.Y - gr.pointA.Y) / (gr.pointB.X - gr.pointA.X);
                if ((LeftFoot.Y >= (float)Math.Round((double)(gr.pointA.Y + angleCoef * (LeftFoot.X - gr.pointA.X))) && LeftFoot.Y <= (float)Math.Round((double)(gr.pointA.Y + angleCoef * (LeftFoot.X - gr.pointA.X))) + 35)
                    || (LeftFoot.Y <= (float)Math.Round((double)(gr.pointA.Y + angleCoef * (LeftFoot.X - gr.pointA.X))) && LeftFoot.Y >= ((float)Math.Round((double)(gr.pointA.Y + angleCoef * (LeftFoot.X - gr.pointA.X)))) - 35))
                {
                    // The demon is accepted in three placements: left foot before the tile start
                    // on a gentle slope (|slope| ≤ 0.5) with the right foot on the tile; left foot
                    // on the tile with the right foot past its end; or both feet within the tile.
                    if (((LeftFoot.X < gr.pointA.X && Math.Abs(angleCoef) <= .5f && RightFoot.X > gr.pointA.X && RightFoot.X <= gr.pointB.X))
                        || ((LeftFoot.X >= gr.pointA.X && LeftFoot.X <= gr.pointB.X && RightFoot.X >= gr.pointB.X))
                        || ((LeftFoot.X >= gr.pointA.X && RightFoot.X <= gr.pointB.X)))
                    {
                        Velocity = new Vector2(velocity.X, 0f);

                        Position = new Vector2(Position.X, gr.pointA.Y + angleCoef * (LeftFoot.X - gr.pointA.X) - (float)Height);

                        // On a flat tile the height is set directly from pointA.Y.
                        if (gr.pointA.Y == gr.pointB.Y) position.Y = gr.pointA.Y - Height;

                        isOnGround = true;

                        break;
                    }
                }


            }

        }

        /// <summary>
        /// The drops already set mustDrawAdditive and are drawn from Draw, so this enemy reports no
        /// separate additive pass.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition,bool isGameAnimatingSprites)
        {
         
        }

        SpriteEffects flip;

        /// <summary>
        /// Walk counts its calls here and reverses direction once the count passes 300.
        /// </summary>
        int maxMoves = 0;

        float vFrz = -4, sFrz = -1;

        float rotation = 0; 
        float scale = 1;
        GroundTile[] groundLocal;
        Vector2 shadowPos;

        /// <summary>
        /// A frozen demon is drawn paused in cyan at scale 1.2. Otherwise the translucent black
        /// colour is used for the black-hole shrink or for the shadow, and the sprite then gets its
        /// status tint.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null) return;
            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            Color color  = Color.White;

            if (isGettinHit) color = deathColor;

            if (isFreezed && isEnemyActive)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, 1.2f, flip,Color.Cyan,isGameAnimatingSprites);
            }

            else
            {
                sprite.Animation.mustAnimate = true;
                // This half-transparent black is the colour for both the black-hole drawing and
                // the shadow.
                color = new Color(0, 0, 0, 180);
                if (isBlackHoled && isEnemyActive)
                {
                    // Each draw shrinks the sprite by 0.005 and adds 1 to the rotation, so the
                    // effect runs at draw rate.
                    if (scale > 0) scale -= 0.005f;
                    rotation++;
                    sprite.Draw(gameTime, sb, position, rotation,scale,  flip, color, isGameAnimatingSprites);
                } 
                else
                {
                    // The shadow sits 80 px left of position, shifted 10 px toward the facing, and
                    // 35 px above the foot line, squashed to 1.2 × 0.6.
                    shadowPos.X = position.X-80 + 10 * direction;
                    shadowPos.Y = LeftFoot.Y - 35;
                    shadowSprite.Animation.mustAnimate = true;
                    if (isEnemyActive &&!isBlackHoled) shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0, new Vector2(1.2f, 0.6f), SpriteEffects.None, color, isGameAnimatingSprites);
                    
                    
                    color = Color.White;

                    if (isPoisoned)
                    {
                        deathColor = Color.DarkViolet;
                        // The red and blue channels are re-randomized on every draw, which makes
                        // the poison tint flicker.
                        deathColor.R = (byte)n.Next(120, 155);
                        deathColor.B = (byte)n.Next(180, 245);
                        color = deathColor;
                    }

                    if (isFlamed) color = Color.Red;

                    if (isBurning)
                    {
                        // Adds 18 to burnColor's green channel on every draw while burning.
                        burnColor.G += 18;
                        deathColor  = burnColor;
                        color = deathColor;
                    } 



                    // The sprite stays hidden during the spawn delay and is drawn once the delay
                    // elapses or spawning has ended.
                    if (isEnemyActive) if ((timeToSpawn >= timeToNextSpawn) || !isSpawning) sprite.Draw(gameTime, sb, position, 0f, 1.2f, flip, color, isGameAnimatingSprites);

                    foreach (Weapon b in Bullet) if (b.isActive)
                        {
                            // Alternates each drop between orange and yellow on every draw so it
                            // flickers.
                            if (b.color == Color.Orange)
                                b.color = Color.Yellow;
                            else b.color = Color.Orange;
                            b.Draw(sb, gameTime, isGameAnimatingSprites);
                        }

                    GraphicsDevice gd = sb.GraphicsDevice;
                    // The translation by the negative camera position and a viewport-sized
                    // orthographic projection are handed to both particle systems each draw. This
                    // happens only in this branch.
                    var Tfactor = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0);
                    var projectionMatrix = Matrix.CreateOrthographicOffCenter(0, gd.Viewport.Width, gd.Viewport.Height, 0, 0, 1000);
                    for (int i = 0; i < fireParticles.Length; i++)
                        fireParticles[i].SetCamera(Tfactor, projectionMatrix);
                }

                
            }
            
        }

    }
}
