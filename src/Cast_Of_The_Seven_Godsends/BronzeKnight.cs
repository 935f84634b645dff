/*
 * Runs one enemy that uses both melee and ranged attacks. It spawns at a random X high above the
 * level and falls onto a filtered set of ground tiles. It idles until the player comes near or
 * shoots at it, then charges, jumps toward platforms, slashes, and fires one recycled projectile
 * at a time. Update is the per-frame entry: it ticks the wind and combo timers, advances
 * projectiles through UpdateWeapons, applies player bullets through UpdateBulletCollision, steps
 * the movement and attack flags, and ends with HandleCollisions against groundLocal. Projectiles
 * move between a pool filled by LoadWeapons and the weapons list, and Draw reads the same flags to
 * tint, freeze or spin the sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Behaviour is driven by several boolean flags rather than a single mode value. Within Update,
    /// isShooting takes precedence over chasing. isChargingWeapon makes the following Update return
    /// right after the freeze handling, which skips movement and terrain for that frame.
    /// </summary>
    class BronzeKnight: Enemy
    {
        public Vector2 Position
        {          
            get { return position; }
            set { position = value; }
        }
        public Animation waitAnimation;
        public Animation walkAnimation;
        public Animation hitAnimation;
        public Animation dropAnimation;
        public Animation runAnimation;
        public Animation jumpAnimation;
        public Animation deathAnimation;
        public Animation weaponAnimation;
        /// <summary>
        /// CollisionBox, Attack and the shooting branch of Update all read this player's
        /// FrameIndex, so the hitbox reach and the shot timing follow whichever animation is
        /// playing.
        /// </summary>
        private AnimationPlayer sprite;
        private AnimationPlayer spriteShadow;
        private SpriteEffects flip;
        /// <summary>
        /// A one-element array. LoadWeapons creates and registers the system, Unloadcontent removes
        /// and disposes it, and Draw passes it camera matrices every frame.
        /// </summary>
        private BloodParticleSystem[] sangueParticles = new BloodParticleSystem[1];
        private Vector3 sanguePosition = new Vector3();

        /// <summary>
        /// Filled by LoadContent. HandleCollisions and the platform search use this subset instead
        /// of the grounds array passed to Update.
        /// </summary>
        public GroundTile[] groundLocal;
        List<GroundTile> groundToJump;
        
        int maxMoves;
        bool isJumping;
        bool isBlocked;
        float jumpStep;
        /// <summary>
        /// Starting per-frame vertical step of a jump; it is negative because screen Y grows
        /// downward, so the knight first rises.
        /// </summary>
        float maxJumpStep = -15f;
        /// <summary>
        /// Pixels per second used by Charge, which rewrites the speed field with this value on
        /// every call. See Charge for the airborne and poison adjustments.
        /// </summary>
        public float chargeSpeed = 500f;
        /// <summary>
        /// Static, so all instances share it. It drives the spawn X, the shot and drop chances, and
        /// the poison tint.
        /// </summary>
        static Random n = new Random();
        bool isChasing;
        bool isShooting;
        bool shotsUp;
        bool shotsDown;
        bool isChargingWeapon;
        float scale = 1.01f;
        float rotation = 0f;
        bool isLookinForPlatform = false;
        /// <summary>
        /// Projectiles in flight. Shoot refuses to fire while the list it is given is non-empty,
        /// and Update always passes this list, so at most one projectile flies at a time.
        /// </summary>
        public List<Weapon> weapons = new List<Weapon>(5);
        /// <summary>
        /// Pool of idle projectiles filled by LoadWeapons. Shoot takes the entry at index 0 and
        /// UpdateWeapons returns deactivated ones here.
        /// </summary>
        List<Weapon> offWeapons = new List<Weapon>(5);
        /// <summary>
        /// Accumulates seconds toward the periodic long-range shot check in Update, which runs once
        /// the total passes maxTimerBeforeShot.
        /// </summary>
        float timerBeforeShot;
        float maxTimerBeforeShot = 0.5f;
        float maxTimerToShot = 0.2f;
        float timerToShot;
        Weapon Arma;
        /// <summary>
        /// Horizontal and vertical shot directions handed to Shoot, each -1, 0 or 1.
        /// </summary>
        int h, v;
        /// <summary>
        /// Offset and phase sign for the shake of a freeze that is wearing off. startUp resets them
        /// to -4 and -1, and the freeze block in Update flips them.
        /// </summary>
        float vFrz, sFrz;
        /// <summary>
        /// Sums raw weapon damage taken while a combo window is open. Update closes the window
        /// maxTimerCombo seconds after the first hit, and UpdateBulletCollision checks the sum on
        /// death.
        /// </summary>
        float bottePrese = 0;
        float timerCombo;
        float maxTimerCombo = 0.5f;
        bool comboActive = false;
        /// <summary>
        /// True for projectiles that are no longer active; UpdateWeapons uses it to drop them from
        /// the active list.
        /// </summary>
        Predicate<Weapon> P = new Predicate<Weapon>(item => !item.isActive);
        /// <summary>
        /// Recomputes and caches the foot point at 50 px left of and 120 px below position; both
        /// facing branches give the same point. Example: position (9000, 300) gives (8950, 420).
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                if (facing == 1)
                {
                    leftFoot.X = position.X - 50;
                    leftFoot.Y = position.Y + 120;
                }
                else
                {
                    leftFoot.X = position.X - 50;
                    leftFoot.Y = position.Y + 120;
                }
                return leftFoot;
            }
        }
        /// <summary>
        /// Built from the cached leftFoot field, not the LeftFoot property, so it is current only
        /// if LeftFoot was read after position last changed. With that precondition it lies 70 px
        /// to the right at the same height, e.g. (9020, 420).
        /// </summary>
        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = leftFoot.X + 70;
                rightFoot.Y = leftFoot.Y;
                return rightFoot;
            }
        }
        /// <summary>
        /// HandleCollisions places position this far above the ground line. Because LeftFoot is 120
        /// px below position, a standing knight's foot sits 15 px above the line, inside the 25 px
        /// landing band.
        /// </summary>
        public int Height { get { return 135; } }
        /// <summary>
        /// Uses the same wide box as CollisionBox during slash frames 5 and later. Otherwise it
        /// returns a smaller 50 by 100 box shifted 30 px left and 40 px up from the foot and head
        /// points.
        /// </summary>
        public Rectangle CollisionBoxDoveHitta 
        {
            get 
            {
                if (isHitting && this.sprite.FrameIndex > 4)
                {
                    collisionBoxDoveHitta.X = (int)LeftFoot.X;
                    if (facing < 0) collisionBoxDoveHitta.X -= 40;
                    else collisionBoxDoveHitta.X += 30;
                    collisionBoxDoveHitta.Y = (int)LeftHead.Y;
                    collisionBoxDoveHitta.Width = 140;
                    collisionBoxDoveHitta.Height = 180;
                    return collisionBoxDoveHitta;
                }
                else
                {
                    collisionBoxDoveHitta.X = (int)LeftFoot.X - 30;
                    collisionBoxDoveHitta.Y = (int)LeftHead.Y - 40;
                    collisionBoxDoveHitta.Width = 50;
                    collisionBoxDoveHitta.Height = 100;
                    return collisionBoxDoveHitta;
                }
            } 
        }
        /// <summary>
        /// Backing rectangles that each property read overwrites. Rectangle is a struct, so a
        /// caller keeps the values it copied. Update also reads collisionBox directly, relying on
        /// an earlier CollisionBox read in the same frame.
        /// </summary>
        Rectangle collisionBoxDoveHitta = new Rectangle();
        Rectangle collisionBox = new Rectangle();
        /// <summary>
        /// From slash frame 5 onward the box widens to 140 px and moves 30 px ahead when facing
        /// right, or 40 px back when facing left. Otherwise it is 80 by 180 from the foot X and
        /// head Y. Example: position (9000, 300) gives (8950, 250, 80, 180); mid-slash facing right
        /// gives (8980, 250, 140, 180).
        /// </summary>
        public override Rectangle CollisionBox
        {
            get 
            {
                if (isHitting && this.sprite.FrameIndex > 4)
                {
                    collisionBox.X = (int)LeftFoot.X;
                    if (facing < 0) collisionBox.X -= 40;
                    else collisionBox.X += 30;
                    collisionBox.Y = (int)LeftHead.Y;
                    collisionBox.Width = 140;
                    collisionBox.Height = 180;
                }
                else
                {
                    collisionBox.X = (int)LeftFoot.X;
                    collisionBox.Y = (int)LeftHead.Y;
                    collisionBox.Width = 80;
                    collisionBox.Height = 180;
                    return collisionBox;
                }
                return collisionBox;
            } 
        }
        /// <summary>
        /// Reads LeftFoot, so it also refreshes the leftFoot cache that RightFoot depends on. The
        /// head point sits 170 px above the foot, e.g. (8950, 250).
        /// </summary>
        public Vector2 LeftHead
        {
            get 
            {
                leftHead.X = LeftFoot.X;
                leftHead.Y = LeftFoot.Y - 170;
                return leftHead;
            }
        }
        /// <summary>
        /// RightFoot is evaluated before LeftHead here, so its X reflects whatever leftFoot held
        /// when this getter was entered.
        /// </summary>
        public Vector2 RightHead
        {
            get
            {
                rightHead.X = RightFoot.X;
                rightHead.Y = LeftHead.Y;
                return rightHead;
            }
        }
        
        /// <summary>
        /// Scratch buffers reused by every HandleCollisions call. grToCheck holds tiles under the
        /// feet; resultV holds vertical wall tiles, and groundLocal must not contain more than 110
        /// of them.
        /// </summary>
        List<GroundTile> grToCheck = new List<GroundTile>(20);
        GroundTile[] resultV = new GroundTile[110];
        Vector2 leftFoot;
        Vector2 rightFoot;
        Vector2 leftHead;
        Vector2 rightHead;
        Vector2 shadowPos = new Vector2();
        /// <summary>
        /// Only the main animation player is created here. Animations and groundLocal come from
        /// LoadContent, the projectile pool and particles from LoadWeapons, and runtime state from
        /// startUp.
        /// </summary>
        public BronzeKnight()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;
        }
        /// <summary>
        /// Fills the pool with 30 inactive projectiles built from weaponAnimation as it stands at
        /// call time. Shoot assigns the animations again before every launch.
        /// </summary>
        public void LoadWeapons(ContentManager cm, Game game)
        {
            for (int i = 0; i < 30; i++)
            {
                Weapon Arma = new Weapon(new Vector2(0, 0), weaponAnimation, weaponAnimation, weaponAnimation);
                Arma.isActive = false;
                offWeapons.Add(Arma);
            }
            // Adding the particle system to game.Components hands its per-frame processing to the
            // game loop; Unloadcontent removes it again.
            sangueParticles[0] = new BloodParticleSystem(game, cm);
            game.Components.Add(sangueParticles[0]);
        }
        /// <summary>
        /// Walk and run use the same texture with frame times of 0.15 s and 0.07 s, so charging
        /// animates about twice as fast as walking. Slash, drop, jump and death do not loop.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game, int level)
        {
            jumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/bronzeKnight_Jump"), 0.08f, false);
            waitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/bronzeKnight_Breath"), 0.15f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/bronzeKnight_Run"), 0.15f, true);
            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/bronzeKnight_Slash"), 0.05f, false);
            dropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/bronzeKnight_Drop"), 0.07f, false);
            runAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/bronzeKnight_Run"), 0.07f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/bronzeKnight_death"), 0.10f, false);
            weaponAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BronzeKnight/MultiBeamDrop"), 0.1f, true);
            // Keeps only tiles that end at or beyond X 8240, the lower bound of the spawn range in
            // startUp. Terrain to the left of that point is never collided with.
            groundLocal = ground.Where(i => i.pointB.X >= 8240).ToArray();

        }
        /// <summary>
        /// Undoes the particle setup from LoadWeapons: the system leaves the component list before
        /// its effect is unloaded and it is disposed.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            game.Components.Remove(sangueParticles[0]);
            sangueParticles[0].unLoadParticleEffect();
            sangueParticles[0].Dispose();
        }
        public override void ShutSounds()
        {
        }
        /// <summary>
        /// Resets every flag, timer and stat so a pooled instance can be reused for a new spawn.
        /// </summary>
        public void startUp(Difficulty diff)
        {
            StartUp();
            isEnemyActive = true;
            scale = 1.15f;
            rotation = 0;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;

            comboActive = false;
            timerCombo = 0;
            bottePrese = 0;

            isChasing = false;
            isShooting = false;
            isLookinForPlatform = false;
            shotsUp = false;
            shotsDown = false;
            isChargingWeapon = false;
            isBlocked = false;
            // Spawns 700 px above the top of the screen at a random X in [8240, 13536). Gravity in
            // Update then drops the knight onto groundLocal. The first n.Next() result is
            // discarded.
            position.Y = -700f;
            n.Next();
            int casualX = n.Next(8240, 13536);
            position = new Vector2(casualX, position.Y);
            facing = -1;
            direction = -1;
            hitPoints = 160;
            isHitting = false;
            // Initial shake values consumed by the freeze wobble in Update.
            vFrz = -4;
            sFrz = -1;
            speed = 50;
            jumpStep = maxJumpStep;
            isJumping = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            // Easy halves hit points to 80 and lowers base speed to 35. Hard and any higher
            // Difficulty value raise hit points to 220, and Normal keeps 160. Charge replaces
            // speed with chargeSpeed, so the base speed does not affect charging.
            if (diff == Difficulty.Easy)
            {
                hitPoints = 80;
                speed = 35;                
            }
            if (diff >= Difficulty.Hard)
            {
                hitPoints = 220;
            }
        }
        /// <summary>
        /// Plays only the breathing idle animation and moves nothing. It returns early while
        /// blocked or shooting so those states keep their own animation.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (isBlocked || isShooting)
                return;
            sprite.PlayAnimation(waitAnimation);
        }
        /// <summary>
        /// Starts the slash animation if another one is playing, and clears isHitting once frame 11
        /// is reached. Update calls this every frame while isHitting, and CollisionBox reaches
        /// forward from frame 5.
        /// </summary>
        public override void Attack()
        {
            if (sprite.Animation != hitAnimation)
                sprite.PlayAnimation(hitAnimation);
            if (sprite.FrameIndex >= 11)
                isHitting = false;     
        }
        /// <summary>
        /// The list parameter is checked for occupancy and receives the projectile. The method
        /// configures pool entry 0, positions it, gives it a straight path, fires it, and moves it
        /// from the pool to the list.
        /// </summary>
        public void Shoot(List<Weapon> weapons, int HorizontalShotDir,int VerticalShotDir , AudioManager audio)
        {
            if (weapons.Count > 0)
                return;
            shotsDown = false;
            shotsUp = false;
            offWeapons[0].marginLeft = -27f;
            offWeapons[0].marginRight = 54f;
            offWeapons[0].marginTop = -27f;
            offWeapons[0].marginBottom = 54f;
            offWeapons[0].scale = 2f;
            offWeapons[0].StartUp(this.Position);
            offWeapons[0].isActive = true;
            offWeapons[0].isRotatingFollowingAim = false;
            offWeapons[0].isRotatingPerSe = true;
            offWeapons[0].rotation = 0.5f;
            offWeapons[0].rotationDegree = 0.5f;
            offWeapons[0].origin.X = 16;
            offWeapons[0].origin.Y = 16;
            offWeapons[0].bulletAnimation = weaponAnimation;
            offWeapons[0].bulletHitAnimation = weaponAnimation;
            offWeapons[0].bulletMissAnimation = weaponAnimation;
            offWeapons[0].mustDrawMissWhenEndsPath = true;
            offWeapons[0].mustDrawMissWhenEndsTTL = true;
            offWeapons[0].mustDrawAdditive = true;
            offWeapons[0].sprite.PlayAnimation(offWeapons[0].bulletAnimation);
            // StartUp placed the projectile at this position; its Y is now reset to the knight's Y
            // or 90 px lower, at even odds.
            if (n.Next(0, 2) == 1)
                offWeapons[0].position.Y = Position.Y;
            else
                offWeapons[0].position.Y = Position.Y + 90;
            // Vertical shots shift 30 px along direction, and horizontal shots rise 30 px.
            // Example: a knight at (9000, 400) firing horizontally starts the shot at Y 370, or at
            // 460 when the coin picks the lower row.
            if (VerticalShotDir != 0)
            {
                offWeapons[0].position.X += direction * 30;
            }
            if (VerticalShotDir == 0)
            {
                offWeapons[0].position.Y -= 30;
            }
            offWeapons[0].speed = 10f;
            // A 1500 px path points down for VerticalShotDir 1 and up for any other non-zero
            // value, since screen Y grows downward. Horizontal shots travel 1200 px right only for
            // HorizontalShotDir 1, so any other value goes left.
            if (VerticalShotDir != 0)
            {
                if (VerticalShotDir == 1)
                    offWeapons[0].loadTraiettoria(new Vector2(0, 1500f), 0, 1);
                else
                    offWeapons[0].loadTraiettoria(new Vector2(0, -1500f), 0, 1);
            }
            else
            {
                if (HorizontalShotDir == 1)
                    offWeapons[0].loadTraiettoria(new Vector2(1200f, 0), 1, 0);
                else
                    offWeapons[0].loadTraiettoria(new Vector2(-1200f, 0), 1, 0);
            }
            offWeapons[0].Shoot(offWeapons[0].Position, this.facing, offWeapons[0].verticalDirection);
            // The same object moves from pool index 0 to the active list, so offWeapons must hold
            // at least one entry when this runs.
            weapons.Add(offWeapons[0]);
            offWeapons.RemoveAt(0);
            audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound2Instance);
        }
        /// <summary>
        /// Each projectile in the list is checked against the player, advanced once its
        /// idleBeforeStart countdown reaches zero, then checked against the familiar and walls.
        /// Deactivated projectiles then return to the pool.
        /// </summary>
        public void UpdateWeapons(Player kandar, GameTime gameTime, ref GroundTile[] ground, ref GroundTile[] groundsWalls, float maxCameraPositionY,Cinemation cine)
        {
            float currentTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Weapon Arma in weapons)
            {
                // Touching the player sets kandar.isGettingHit and plays the impact animation;
                // this method subtracts nothing itself.
                if (Arma.HitBox.Intersects(kandar.HitBox))
                {
                    Arma.isActive = false;
                    kandar.isGettingHit = true;
                    cine.Add(Arma.bulletHitAnimation, Arma.position, Arma.sprite, Arma.facing, Arma.scale, Color.White, 0f);
                }
                // idleBeforeStart counts Update calls, not seconds. A projectile neither moves nor
                // is drawn by DrawAdditiveWeapon until the count reaches 0.
                if (Arma.idleBeforeStart > 0)
                    Arma.idleBeforeStart--;
                else
                {
                    Arma.sprite.PlayAnimation(Arma.bulletAnimation);
                    Arma.Move(currentTime,cine);
                }
                if (Arma.isActive && Arma.bulletAnimation != null)
                {
                    // An active familiar that overlaps the projectile cancels it and is flagged as
                    // slashing bullets.
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (Arma.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            Arma.isActive = false;
                            cine.Add(Arma.bulletHitAnimation, Arma.HitBoxPosition, Arma.sprite, this.direction, Arma.scale, Color.White, 0f);
                        }
                    }
                }
                if (Arma.isActive)
                {
                    // Any wall box overlap stops the projectile; every wall is still tested after
                    // the first match.
                    foreach (GroundTile wall in groundsWalls)
                    {
                        if (Arma.HitBox.Intersects(wall.hitWallBox))
                            Arma.isActive = false;
                    }
                }
            }
            // Two passes: inactive projectiles are first copied back to the pool, then removed
            // from the list. The removal walks backward so that RemoveAt does not shift entries
            // not yet visited.
            for (int i = 0; i < weapons.Count; i++)
            {
                if (!weapons[i].isActive)
                {
                    
                    offWeapons.Add(weapons[i]);
                    
                }
            }
            for (int i = weapons.Count - 1; i >= 0; i--)
            {
                if (P(weapons[i]))
                    weapons.RemoveAt(i);
            }
        }
        /// <summary>
        /// Handles damage from the player's familiar. Any overlap with CollisionBox subtracts
        /// damage and shows it times ten, e.g. damage 4 shows -40. There is no isGettinHit guard,
        /// so every overlapping call deals damage.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying)
                return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0f);
                sHit.Clear(); sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5.0f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);

                // Clearing isActive here means the death animation is queued only once, even if
                // later calls still overlap.
                if (hitPoints <= 0 && isActive)
                {
                    isActive = false;
                    cine.Add(deathAnimation, position, sprite, facing, 1.0f, deathColor, 0f);

                }
            }
        }
        /// <summary>
        /// Applies player bullets in lb: proximity can start the chase, contact deals damage and
        /// adds score, and touching bullets can apply burn, poison and freeze.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Until the chase starts, bullets are ignored entirely unless the player is at X 18000
            // or beyond.
            if (!isChasing)
            {
                if (kandar.Position.X < 18000)
                    return;
            }
            
            foreach (Weapon Arma in lb)
            {
                // A bullet within 650 px horizontally and 160 px vertically of the box, whose
                // directionX differs from this knight's direction, starts the chase without
                // touching it. This does not happen during a slash or shot.
                if ((Math.Abs(Arma.HitBox.X - CollisionBox.X) < 650) && (Math.Abs(Arma.HitBox.Y - CollisionBox.Y) < 160) && Arma.directionX != this.direction)
                {
                    if (!isHitting && !isShooting)
                    {
                        isChasing = true;
                    }
                }
                if (Arma.isActiveAndReady() && Arma.HitBox.Intersects(CollisionBox))
                {
                    // While shooting, a solid bullet is cancelled with its miss animation. The
                    // return also stops checking the rest of lb for this frame.
                    if (isShooting && !Arma.isEnemyPassable)
                    {
                        //faccio sparire
                        cine.Add(Arma.bulletMissAnimation, Arma.Position, Arma.sprite, facing, Arma.scale, Color.White, 0f);
                        Arma.isActive = false;
                        Arma.PlayMissSound(audio);
                        return;
                    }
                    // Update clears isGettinHit before calling this method, so only the first
                    // bullet touching in a frame deals damage. Later ones still reach the effect
                    // checks below.
                    if (!isGettinHit)
                    {
                        if (!Arma.isEnemyPassable) Arma.isActive = false;
                        if (!isChasing)
                            isChasing = true;
                        deathColor = Color.White;
                        if (kandar.armourWear == 3)
                        {
                            deathColor.R = 50;
                            deathColor.G = 250;
                            deathColor.B = 250;
                        }
                        float damage = Arma.damage;
                        // armourKind 9 doubles damage. Example: damage 3 becomes 6, which adds 60
                        // score (120 with hasQuadrifoglio) and shows -60.
                        if (Arma.armourKind == 9)
                            damage *= 2;
                        hitPoints -= damage;
                        cine.Add(Arma.bulletHitAnimation, Arma.Position, Arma.sprite, facing, Arma.scale, Color.White, 0f);
                        if (damage > 0)
                        {
                            kandar.scorePoints += (int)damage*10*(kandar.hasQuadrifoglio?2:1);
                            this.sHit.Clear();
                            this.sHit.Append("-" + ((int)damage * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(Arma.Position.X + Arma.directionX * 100f, Arma.Position.Y - 20), 5.0f, Color.Red, true, Arma.facing, true);
                        }
                        // This second label is centred on the box and is added for every damaging
                        // contact, including a damage of 0.
                        this.sHit.Clear();
                        this.sHit.Append("-" + ((int)damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + CollisionBox.Width/2, Arma.Position.Y - 20), 5.0f, Color.Red, true, Arma.facing, true);
                        if (Arma.isEnemyPassable)
                        {
                            if (Arma.hitPassableSoundInstance != null) audio.PlaySound(Arma.hitPassableSoundInstance);
                        }
                        else Arma.PlayHitSound(audio);
                        isGettinHit = true;
                        // The combo total adds the raw Arma.damage before the armourKind doubling.
                        // The first hit opens the window, and Update advances its timer.
                        if (!comboActive)
                        {
                            comboActive = true;
                            bottePrese += Arma.damage;
                        }
                        else
                        {
                            bottePrese += Arma.damage;
                        }
                    }
                    // Death is checked on every touching bullet. Clearing isActive limits the
                    // 1000-point bonus and the death animation to one time. FATAL appears only if
                    // the combo total exceeds 80.
                    if (hitPoints <= 0 && isActive)
                    {
                        kandar.scorePoints += 1000*(kandar.hasQuadrifoglio?2:1);
                        
                        cine.Add(deathAnimation, position, this.sprite, facing, 1.15f, deathColor, 0f);
                        isActive = false;
                        if (comboActive && bottePrese > 80)
                        {
                            this.sFatal.Clear(); this.sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                        }                        
                    }
                    if (Arma.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    // Burn and flame turn deathColor red. The BURNING! and POISONED! labels appear
                    // only when the status is first applied.
                    if (Arma.mustBurn)
                    {
                        if (!isBurning)
                        {
                            this.strEffect.Clear(); this.strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width/2, Arma.Position.Y - 40), 20f, Color.Red, true, Arma.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (Arma.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        {
                            this.strEffect.Clear(); this.strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, Arma.Position.Y - 40), 20f, Color.Violet, true, Arma.facing, true);
                        }
                        isPoisoned = true;
                    }
                    // Freeze applies only when not already frozen. It restarts freezeTime and the
                    // blink timer, which the freeze block in Update counts down.
                    if (Arma.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                        this.strEffect.Clear(); this.strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width/2, Arma.Position.Y - 40), 20f, Color.Blue, true, Arma.facing, true);
                    }
                }
            }
        }
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds,ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Nothing runs, not even projectile updates, until the player reaches X 10000.
            if (kandar.Position.X < 10000)
                return;
            // While winded, every flying projectile is cancelled each frame, and UpdateWeapons
            // later in this call returns them to the pool. The state ends after maxTimeToBeWinded
            // seconds.
            if (this.isWinded)
            {
                foreach (Weapon weapon in weapons)
                {
                    weapon.isActive = false;
                    cine.Add(weapon.bulletHitAnimation, weapon.HitBoxPosition, weapon.sprite, this.direction, weapon.scale, Color.White, 0f);
                }
                this.timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0f;
                    this.isWinded = false;
                }

            }
            // The window opens at the first hit, not at each hit. Example: hits of 30 and 30
            // within half a second total 60, which is above 55, so CRITICAL -60 shows when the
            // window closes.
            if (comboActive)
            {
                timerCombo += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timerCombo >= maxTimerCombo)
                {
                    if (bottePrese > 55)
                    {
                        this.sCritical.Clear(); this.sCritical.Append("CRITICAL\n  -" + bottePrese);
                        txtToDraw.Add(sCritical, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true,facing, true);
                    }
                    timerCombo = 0;
                    comboActive = false;
                    bottePrese = 0;
                }
            }
            // facing is reset to direction at the start of every frame, so facing-only changes
            // from the previous frame do not persist.
            this.facing = this.direction;
            UpdateWeapons(kandar, gameTime, ref groundLocal, ref groundsWalls, 0f, cine);
            // Because this is cleared here, the hit tint that Draw applies lasts from the hit
            // until the next Update.
            this.isGettinHit = false;
            //blacHole
            if (this.isBlackHoled)
            {
                // Moves along the line through the current point and the hole, with slope m and
                // intercept q, 10 px in X per frame. Example: position (1000, 500) and hole (1100,
                // 400) give m -1 and q 1500, so the next point is (1010, 490).
                float m = (kandar.blackHolePos.Y - Position.Y) / (kandar.blackHolePos.X - Position.X);
                float q = -Position.X * m + Position.Y;
                int d = -1;
                if (kandar.blackHolePos.X > Position.X)
                    d = 1;
                position.X += 10 * d;
                position.Y = m * Position.X + q;
                // Snaps onto the hole once a step would pass it, and deactivates within 50 px
                // horizontally and 80 px vertically. While pulled, bullets, gravity and terrain
                // are all skipped.
                if ((kandar.blackHolePos.X - position.X) * d <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - Position.X) < 50)
                    this.isActive = false;
            }
            else
            {
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                if (this.isFreezed)
                {
                    // During the last third of the freeze the knight shakes. sFrz flips every
                    // frame and vFrz flips on alternate frames, so X moves +4 on one frame, stays
                    // the next, then moves -4.
                    if (this.freezeTime < MaxFreezeTime / 3f)
                    {
                        if (sFrz <= 0)
                        {
                            vFrz *= -1f;
                            this.position.X += vFrz;
                        }
                        sFrz *= -1f;
                    }
                    // freezeTime counts down in seconds and is clamped at 0; the freeze ends when
                    // it reaches 0.
                    if (this.freezeTime > 0)
                        this.freezeTime = Math.Max(0, this.freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    this.blinkFreezeTimer = Math.Max(0, this.blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (this.freezeTime <= 0)
                        this.isFreezed = false;
                }
                if (!isFreezed)
                {
                    // Set when a shot finishes; ChargeWeapon clears it and this frame skips
                    // movement and HandleCollisions.
                    if (isChargingWeapon)
                    {
                        ChargeWeapon();
                        return;
                    }
                    // Adds 0.5 to the fall speed each Update, so falling accelerates per frame
                    // rather than per second. HandleCollisions zeroes velocity.Y on landing.
                    if (!isOnGround && !isJumping && !isShooting)
                    {
                        velocity.Y += 0.5f;
                        position.Y += velocity.Y;
                        if (isChasing && !isBlocked)
                            Charge(gameTime);
                        else
                            Walk(gameTime);
                        // With velocity.Y zeroed by landing, only the first airborne frame (0.5)
                        // passes the velocity test. This mid-air jump can therefore fire only
                        // right after the knight steps off a ledge.
                        if (isChasing && (Math.Abs(kandar.LeftFoot.X - LeftFoot.X) > 230 || kandar.LeftFoot.Y < LeftFoot.Y + 50))
                            if (!isJumping && velocity.Y < 1f)
                                GoJump();
                    }
                    else
                    {
                        {
                            if (isShooting)
                            {
                                if (sprite.Animation != dropAnimation)
                                    sprite.PlayAnimation(dropAnimation);
                                // Frame 3 can span several Update calls; the occupancy check in
                                // Shoot keeps that to a single projectile.
                                if (sprite.FrameIndex == 3)
                                {
                                    if (shotsUp)
                                        v = -1;
                                    if (shotsDown)
                                        v = 1;
                                    if (shotsDown || shotsUp)
                                        h = 0;
                                    // With neither vertical flag set, the shot goes horizontally
                                    // along facing.
                                    if (!shotsDown && !shotsUp)
                                    {
                                        h = this.facing;
                                        v = 0;
                                    }
                                    Shoot(weapons, h, v, audio);
                                }
                                // From frame 5 the shot ends, and isChargingWeapon stops the next
                                // Update early.
                                if (sprite.FrameIndex >= 5)
                                {
                                    isShooting = false;
                                    isChargingWeapon = true;
                                    
                                }
                            }
                            else if (isChasing && !isBlocked)
                            {

                                Charge(gameTime);
                                isLookinForPlatform = false;
                                // The player is within 40 px horizontally and lower than the
                                // knight. A 1 in 20 roll drops down through GoJumpDown; otherwise
                                // the nested else starts a downward shot if none is flying.
                                if (isChasing && (Math.Abs(kandar.LeftFoot.X - LeftFoot.X) < 40) && (kandar.LeftHead.Y > LeftFoot.Y + 50))
                                    if (n.Next(0, 20) == 1)
                                        GoJumpDown();
                                    else if (isChasing && !isShooting && !isHitting && weapons.Count == 0)
                                    {
                                        isShooting = true;
                                        shotsUp = false;
                                        shotsDown = true;
                                    }
                                // Runs when the player stands with the bottom of its hitbox above
                                // the knight's head: it looks for a reachable platform instead of
                                // chasing straight across.
                                if (kandar.IsOnGround && (kandar.HitBox.Y + kandar.HitBox.Height) < LeftHead.Y && !isJumping)
                                {
                                    // A candidate tile starts within 500 px of position.X and at
                                    // or after X 9860, lies inside a ±1200 px span around the
                                    // head, and starts 10 to 150 px above the cached right foot.
                                    // The list is then sorted by height distance from the box
                                    // bottom.
                                    groundToJump = groundLocal.Where(i => i.pointA.X >= LeftHead.X - 1200 && i.pointA.X >= 9860 && Math.Abs(position.X - i.pointA.X) < 500 && i.pointB.X <= LeftHead.X + 1200 && ((i.pointA.Y > this.rightFoot.Y - 150) && (i.pointA.Y < this.rightFoot.Y - 10))).ToList<GroundTile>();
                                    groundToJump = groundToJump.OrderBy(x => Math.Abs(x.pointA.Y - (this.CollisionBox.Y + this.CollisionBox.Height))).ToList<GroundTile>();
                                    if (groundToJump.Count == 0)
                                        CheckDirection(kandar);
                                    else
                                        isLookinForPlatform = true;
                                        // Faces toward the closest tile's start and jumps only if
                                        // that start is within 200 px. The break means only the
                                        // first tile counts, and an empty list skips the loop.
                                        foreach (GroundTile m in groundToJump)
                                        {
                                            
                                            if (m.pointA.X < LeftFoot.X && !isBlocked)
                                            {
                                                direction = -1;
                                                facing = -1;
                                            }
                                            else if (m.pointA.X > LeftFoot.X && !isBlocked)
                                            {
                                                direction = 1;
                                                facing = 1;
                                            }
                                            
                                   
                                            if (m.pointA.X > LeftFoot.X - 200 && m.pointA.X < LeftFoot.X && !isBlocked)
                                            {
                                                
                                                direction = -1;
                                                facing = -1;
                                                if (!isJumping && isOnGround)
                                                    GoJump();
                                            }
                                            else if (m.pointA.X < LeftFoot.X + 200 && m.pointA.X > LeftFoot.X && !isBlocked)
                                            {

                                                direction = 1;
                                                facing = 1;
                                                if (!isJumping && isOnGround)
                                                    GoJump();
                                            }
                                            break;
                                        }
                                        
                                }
                            }
                        }
                        // Jump is applied in the same frame it was started; HandleCollisions later
                        // ends it on landing.
                        if (isJumping)
                        {
                            Jump(gameTime);
                        }
                        // Uses the leftHead and collisionBox fields cached earlier this frame.
                        // Example facing left: knight foot X 9000 and player foot X 8950 differ by
                        // 50, which is within 70, so the slash starts if the heights are within 90
                        // px.
                        if ((((direction == -1) && ((LeftFoot.X - kandar.LeftFoot.X <= 70)) && LeftFoot.X > kandar.LeftFoot.X) || ((direction == 1) && (position.X - kandar.LeftFoot.X >= -100) && LeftFoot.X < kandar.LeftFoot.X)) && ((!isJumping && Math.Abs(kandar.HitBox.Y - leftHead.Y) <= 90) || (isJumping && Math.Abs(kandar.HitBox.Y - (CollisionBox.Y + collisionBox.Height)) <= 180)) && !isHitting && !isShooting)
                        {
                            // Restarting at frame 0 lets Attack and CollisionBox time the slash
                            // from its beginning.
                            sprite.FrameIndex = 0;
                            isHitting = true;
                        }
                        if (isHitting && !isShooting) Attack();
                        int verticalRange = 350;
                        if (!isBlocking && !isHitting && !isFreezed)
                        {
                            // A player within 350 px on both axes starts the chase. Otherwise, a
                            // knight that is neither chasing nor shooting plays its idle
                            // animation.
                            if ((Math.Abs(position.X - kandar.Position.X) <= 350f) && ((!isJumping && Math.Abs(position.Y - kandar.Position.Y) <= verticalRange) || (isJumping && Math.Abs(position.Y - kandar.Position.Y) <= 350f)))
                            {
                                if (!isChasing && !isShooting)
                                    isChasing = true;

                            }
                            else if (!isChasing && !isShooting)
                                Walk(gameTime);
                        }                    
                    }
                    // Far from the player (over 400 px across, under 200 px apart in height), each
                    // frame has a 1 in 5 chance to start a horizontal shot if none is flying.
                    if (isChasing && !isShooting && !isHitting && (Math.Abs(kandar.Position.X - Position.X) > 400) && (Math.Abs(kandar.Position.Y - Position.Y) < 200))
                    {
                        if (n.Next(0, 5) == 1 && weapons.Count == 0)
                        {
                            shotsUp = false;
                            shotsDown = false;
                            isShooting = true;
                        }
                    }
                    if (!isShooting && isChasing)
                    {
                        // Every 0.5 s, if the player is over 450 px away and within 100 px in
                        // height, the frame resets and a 1 in 10 roll starts a shot.
                        timerBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timerBeforeShot > maxTimerBeforeShot)
                        {
                            timerBeforeShot = 0;
                            if (Math.Abs(kandar.Position.X - Position.X) > 450 && Math.Abs(kandar.Position.Y - Position.Y) < 100 && !isHitting && !isShooting)
                            {
                                v = 0;
                                h = 1;
                                if (kandar.Position.X < Position.X)
                                    h = -1;
                                this.sprite.FrameIndex = 0;
                                if (n.Next(0, 10) == 1 && weapons.Count == 0)
                                {
                                    shotsUp = false;
                                    shotsDown = false;
                                    isShooting = true;
                                }
                            }
                        }
                        // Body contact while chasing spawns two blood particles 10 px apart and
                        // sets the player's hit flag.
                        if (this.CollisionBox.Intersects(kandar.HitBox))
                        {
                            sanguePosition.X = CollisionBox.X;
                            sanguePosition.Y = LeftHead.Y + 80;
                            sanguePosition.Z = -20;
                            sangueParticles[0].AddParticle(sanguePosition, Vector3.Zero);
                            sanguePosition.X += 10 * facing;
                            sangueParticles[0].AddParticle(sanguePosition, Vector3.Zero);
                            kandar.isGettingHit = true;
                        }
                    }
                }
                // Terrain is resolved after all movement this frame, using groundLocal rather than
                // the grounds passed in.
                HandleCollisions(ref groundLocal, kandar);
                if (isOnGround && isJumping)
                    isJumping = false;
                // Falling below Y 1000 removes the knight.
                if (position.Y > 1000)
                    isActive = false;
                // CheckDirection is skipped while the knight is steering toward a platform, so it
                // does not undo that heading.
                if (isOnGround && isChasing && !isLookinForPlatform)
                    CheckDirection(kandar);
            }
        }
        /// <summary>
        /// Only ends the pause after a shot; the frame in which it is called is still skipped by
        /// Update's return.
        /// </summary>
        private void ChargeWeapon()
        {
            this.isChargingWeapon = false;
        }
        /// <summary>
        /// Turns left when the player's right edge is left of the knight's head X, and right when
        /// the player's foot is past the right foot. Between the two there is a dead zone that
        /// keeps the heading. A blocked knight never turns.
        /// </summary>
        public void CheckDirection(Player kandar)
        {
            if (kandar.LeftFoot.X + kandar.HitBox.Width < LeftHead.X && !isBlocked)
            {
                direction = -1;
                facing = -1;
            }
            else if (kandar.LeftFoot.X > RightFoot.X && !isBlocked)
            {
                direction = 1;
                facing = 1;
            }
        }
        /// <summary>
        /// The step grows by 50 per second and is capped at 15 px per frame. At 60 fps it rises
        /// about 0.83 per frame, so the knight climbs for roughly 18 frames from -15 before
        /// falling.
        /// </summary>
        public void Jump(GameTime gameTime)
        {
            jumpStep += 50 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (jumpStep > 15)
                jumpStep = 15;
            position.Y += jumpStep;
            if (!isHitting)
                sprite.PlayAnimation(jumpAnimation);
        }
        /// <summary>
        /// A 26 px lift moves the foot from 15 px above the line to 41 px above it, outside the 25
        /// px band. This stops the next HandleCollisions from landing the knight at once.
        /// </summary>
        public void GoJump()
        {
            position.Y -= 26;
            jumpStep = maxJumpStep;

            isJumping = true;
        }
        /// <summary>
        /// Also starts a slash unless one is already under way. Drops 36 px and begins the jump
        /// with zero step, so the knight falls from rest.
        /// </summary>
        public void GoJumpDown()
        {
            if(!isHitting && !isShooting)
                isHitting = true;
            position.Y += 36;
            jumpStep = 0;

            isJumping = true;
        }
        /// <summary>
        /// Returns early when blocked, shooting, or slashing on the ground, so a slash in the air
        /// still moves. On the ground: 500 px/s, about 8.3 px per frame at 60 fps. In the air: 500
        /// / 1.3 × 2, about 769 px/s. Poison halves it, and wind stops it.
        /// </summary>
        public void Charge(GameTime gameTime)
        {

            if (isBlocked || isShooting || (isHitting && isOnGround))
                return;
            speed = chargeSpeed;
            if (isJumping)
                speed /= 1.3f;
            if (!isJumping && !isHitting)
            {
                sprite.PlayAnimation(runAnimation);
            }
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isJumping)
                velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds * 2f;
            if (isPoisoned)
                velocity.X /= 2f;
            position.X += velocity.X * direction * (isWinded ? 0 : 1);
        }
        
        /// <summary>
        /// True only while the current frame is the last frame of the given animation.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Recomputes isOnGround and isBlocked from scratch, pushes the knight out of vertical
        /// walls, then snaps the feet to the first floor line found.
        /// </summary>
        public void HandleCollisions(ref GroundTile[] ground, Player kandar)
        {
            isOnGround = false;

            isBlocked = false;
            int i;
            // Both buffers are emptied every call, so tiles from the previous frame can never be
            // matched again.
            for (i = 0; i < grToCheck.Count; i++) grToCheck[i] = null;
            for (i = 0; i < resultV.Length; i++) resultV[i] = null;
            grToCheck.Clear();
            for (i = 0; i < ground.Length; i++)
            {
                GroundTile pavimento = ground[i];

                // A tile is a floor candidate if it starts between the feet, spans both feet, or
                // ends between them.
                if (
                        ((pavimento.pointA.X >= LeftFoot.X && pavimento.pointA.X <= RightFoot.X) ||
                        (pavimento.pointA.X <= LeftFoot.X && pavimento.pointB.X >= RightFoot.X) ||
                        (pavimento.pointB.X <= RightFoot.X && pavimento.pointB.X >= LeftFoot.X))
                    )
                    grToCheck.Add(pavimento); 
                pavimento = null;
            }
            int k = 0;
            // Tiles with equal X at both ends are treated as walls; k counts how many have been
            // stored.
            for (i = 0; i < ground.Length; i++)
            {
                if (ground[i].pointA.X == ground[i].pointB.X)
                {
                    resultV[k] = ground[i];
                    k++;
                }
            }

            foreach (GroundTile pavimento in resultV)
            {
                GroundTile test = pavimento;
                if (test != null)
                {
                    float m = (test.pointB.Y - test.pointA.Y) / (test.pointB.X - test.pointA.X);
                    // Moving right, a wall within 40 px left of the right foot and spanning from
                    // the head to the foot pushes the knight back by the overlap plus 0.0005 px.
                    // Example: wall X 9010 and right foot 9020 push it back by 10.
                    if (
                    direction == 1 && !test.notBlockJump && ((test.pointA.X >= RightFoot.X - 40) && (test.pointA.X <= RightFoot.X) &&
                        (((test.pointA.Y <= (LeftHead.Y)) &&
                        (test.pointB.Y >= (RightFoot.Y))))))
                    {
                        this.position.X -= Math.Abs(test.pointA.X - RightFoot.X);
                        position.X -= 0.0005f;
                        isBlocked = true;
                        // While chasing, if the player is behind the knight it turns, steps 20 px
                        // and jumps. Otherwise it tries to jump the wall.
                        if ((isChasing && kandar.LeftFoot.X < this.LeftFoot.X - 50 && this.facing == 1) || (kandar.LeftFoot.X > LeftFoot.X + 50 && facing == -1))
                        {
                            if (!isJumping && velocity.Y < 1f)
                            {
                                direction *= -1;
                                facing *= -1;
                                position.X += 20 * (direction);
                                GoJump();
                            }
                        }
                        else if (!isJumping)
                            GoJump();
                    }
                    else if (
                    direction == -1 && !test.notBlockJump && ((test.pointA.X >= LeftHead.X && (test.pointA.X <= LeftHead.X + 40)) &&
                        (((test.pointA.Y <= (LeftHead.Y)) && (test.pointB.Y >= (RightFoot.Y))))))
                    {

                        this.position.X += Math.Abs(test.pointA.X - LeftFoot.X);
                        this.position.X += 0.0005f;

                        if ((isChasing && kandar.LeftFoot.X + 50 < this.LeftFoot.X && this.facing == 1) || (kandar.LeftFoot.X > LeftFoot.X + 50 && facing == -1))
                        {
                            if (!isJumping && velocity.Y < 1f)
                            {
                                direction *= -1;
                                facing *= -1;
                                position.X += 20 * (direction);
                                GoJump();
                            }
                        }
                        else if (!isJumping)
                            GoJump();

                    }
                }
            }
            // Floor candidates are tested in list order, and the first one whose line lies within
            // 25 px of the foot, with the feet placed on it, wins because of the break.
            foreach (GroundTile pavimento in grToCheck)
            {
                GroundTile test = pavimento;
                float m = (test.pointB.Y - test.pointA.Y) / (test.pointB.X - test.pointA.X);
                if (((LeftFoot.Y >= Math.Round(test.pointA.Y + m * (LeftFoot.X - test.pointA.X))) &&
                    (LeftFoot.Y <= Math.Round(test.pointA.Y + m * (LeftFoot.X - test.pointA.X)) + 25)) ||
                    ((LeftFoot.Y <= Math.Round(test.pointA.Y + m * (LeftFoot.X - test.pointA.X))) &&
                    (LeftFoot.Y >= Math.Round(test.pointA.Y + m * (LeftFoot.X - test.pointA.X)) - 25)))
                {
                    if ((((LeftFoot.X < test.pointA.X - 10) && Math.Abs(m) <= 0.5f && (RightFoot.X > test.pointA.X) && (RightFoot.X <= test.pointB.X)) ||
                        ((LeftFoot.X >= test.pointA.X) && (LeftFoot.X <= test.pointB.X) && (RightFoot.X >= test.pointB.X)) ||
                        ((LeftFoot.X >= test.pointA.X) && (RightFoot.X <= test.pointB.X))))
                    {
                        // Sets position from the line height at the foot. Example: tile (1000,
                        // 500) to (1200, 400) has m -0.5, so foot X 1100 gives line Y 450 and
                        // position.Y 315.
                        position.Y = test.pointA.Y + m * (LeftFoot.X - test.pointA.X) - Height;
                        // Flat tiles use pointA.Y directly, which avoids any rounding in the slope
                        // formula.
                        if (test.pointA.Y == test.pointB.Y) position.Y = test.pointA.Y - Height;
                        isOnGround = true;
                        velocity.Y = 0;
                        break;
                    }
                }
            }
        }
        public override bool hasAdditiveWeapons()
        {
            return true;
        }
        /// <summary>
        /// Only projectiles whose start countdown has finished and that are marked additive are
        /// drawn, which keeps them in step with movement in UpdateWeapons.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            foreach (Weapon weapon in weapons)
            {
                
                if (weapon.idleBeforeStart == 0 && weapon.mustDrawAdditive)
                {
                    weapon.Draw(sb, gameTime, isGameAnimatingSprites);
                }
            }
        }
        /// <summary>
        /// Picks the flip from facing and a tint from the status flags. Frozen knights are drawn
        /// paused and without a shadow. Pulled knights shrink and spin. Blood particles receive the
        /// camera matrices every call.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null)
                return;
            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;
            Color finalC = Color.White;
            // deathColor doubles as the hit and freeze tint, so it shows whatever colour the last
            // bullet or effect set.
            if (isGettinHit || isFreezed)
            {
                finalC = deathColor;
            }
            // Poison redraws the tint every frame with random red and blue values, making the
            // violet flicker.
            if (isPoisoned)
            {
                deathColor = Color.DarkViolet;
                deathColor.R = (byte)n.Next(120, 155);
                deathColor.B = (byte)n.Next(180, 245);
                finalC = deathColor;
            }
            // G is a byte, so adding 18 wraps. Example: 240 + 18 gives 2, which cycles the burn
            // colour.
            if (isBurning)
            {
                burnColor.G += 18;
                deathColor = burnColor;
                finalC = deathColor;
            }
            
            if (!isBlackHoled)
            {
                // The frozen sprite is drawn once with animation stopped, and the early return
                // skips the shadow.
                if (isFreezed)
                {
                    sprite.Animation.mustAnimate = false;
                    sprite.Draw(gameTime, sb, Position, 0, 1.15f, flip, finalC, isGameAnimatingSprites);
                    return;
                }
            }
            else
            {
                // Each Draw lowers scale by 0.005 until it is no longer positive, about 230 draws
                // from 1.15, and adds 1 to rotation.
                if (this.scale > 0f)
                    this.scale -= 0.005f;
                rotation++;
                this.sprite.Draw(gameTime, sb, this.position, rotation, this.scale, this.flip, finalC, isGameAnimatingSprites);
            }
            // Re-enables animation that the frozen path paused on an earlier frame.
            sprite.Animation.mustAnimate = true;
            this.shadowPos.X = this.position.X - 50;
            this.shadowPos.Y = this.LeftFoot.Y - 47;
            // The shadow is drawn only on the ground, 47 px above the foot line and 50 px left of
            // position.
            if (this.isOnGround)
            {
                this.spriteShadow.PlayAnimation(Art.ShadowAnimation);
                this.spriteShadow.Animation.mustAnimate = true;
                this.spriteShadow.Draw(gameTime, sb, shadowPos, 0f, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            }

            if(!isFreezed && !isBlackHoled)
                sprite.Draw(gameTime, sb, Position, 0, 1.15f, flip, finalC, isGameAnimatingSprites);
            GraphicsDevice device = sb.GraphicsDevice;
            // Camera translation and a top-left origin orthographic projection, which let the
            // particles draw in world coordinates matching the sprites.
            Matrix matrixx = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0);
            Matrix matrixK = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1000);
            for (int i = 0; i < this.sangueParticles.Length; i++)
                this.sangueParticles[i].SetCamera(matrixx, matrixK);
        }

    }
}
