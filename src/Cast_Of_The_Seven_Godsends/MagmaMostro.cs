/*
 * Runs one lava enemy that walks along sloped ground tiles, melts into a fast blob form on a
 * timer, and lobs a rotating projectile at the Player kandar. LoadContent builds the animations
 * and caches nearby wall and floor tiles, and startUp resets the per-spawn state; both must run
 * before Update. Each Update moves the projectile, resolves bullet and contact hits, snaps the
 * body to ground through HandleCollisions, and then runs a small state machine: normal walking,
 * shooting, melting, blob walking and standing back up. Draw reads the flags set there (isFreezed,
 * isDying, isBlob, isTransforming) to choose tint and animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    class MagmaMostro : Enemy
    {
        Animation normalWalkAnimation, blobWalkAnimation;
        Animation transformAnimation, deathAnimation, shotAnimation;
        public AnimationPlayer sprite;
        AnimationPlayer shadowSprite;
        /// <summary>
        /// Freeze-shake state: vFrz is the horizontal jolt in pixels and sFrz is a sign that flips
        /// every update, so the jolt is applied only on alternate updates.
        /// </summary>
        float vFrz, sFrz;
        Animation spitAnimation;
        Animation spitHitAnimation;
        Animation spitMissAnimation;
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;
        /// <summary>
        /// Walkable, non-vertical tiles filtered once in LoadContent, so HandleCollisions scans
        /// fewer tiles each frame.
        /// </summary>
        GroundTile[] groundLocal;
        SpriteEffects flip;
        public Vector2 Position { get { return position; } set { position = value; } }
        /// <summary>
        /// Left foot sits 70 px right of and 230 px below the sprite origin; 230 matches Height, so
        /// the feet lie on the bottom edge.
        /// </summary>
        Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = position.X + 70;
                leftFoot.Y = position.Y + 230;
                return leftFoot;
            }
        }
        Vector2 leftFoot;
        /// <summary>
        /// Right foot is 16 px right of the left foot; the span from 70 to 86 is the width tested
        /// against tiles in HandleCollisions.
        /// </summary>
        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = position.X + 70 + 16;
                rightFoot.Y = position.Y + 230;
                return rightFoot;
            }
        }
        Vector2 rightFoot;
        public int Height { get { return 230; } }
        /// <summary>
        /// A blob tests hits with the flat low box and a standing body with the tall damage box;
        /// used for contact damage to kandar and for blob bullet blocking.
        /// </summary>
        public Rectangle CollisionBoxToCompare { get { if (isBlob) return LowCollisionBox; else return DamageCollisionBox; } }
        public Rectangle collisionBox;
        /// <summary>
        /// Upper 90x60 area at offset (64,27); the only region that takes bullet and famiglio
        /// damage while standing.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 64;
                collisionBox.Y = (int)position.Y + 27;
                collisionBox.Width = 90;
                collisionBox.Height = 60;
                return collisionBox;
            }
        }
        public Rectangle damageCollisionBox;
        /// <summary>
        /// Same origin as CollisionBox but 160 tall, covering the whole standing body; also used to
        /// detect the cached wall rectangles.
        /// </summary>
        public Rectangle DamageCollisionBox
        {
            get
            {
                damageCollisionBox.X = (int)position.X + 64;
                damageCollisionBox.Y = (int)position.Y + 27;
                damageCollisionBox.Width = 90;
                damageCollisionBox.Height = 160;
                return damageCollisionBox;
            }
        }
        Rectangle collisionMissBox;
        /// <summary>
        /// Lower body area from y+128 to y+248; active bullets that reach it without hitting
        /// CollisionBox are stopped with a miss animation.
        /// </summary>
        Rectangle CollisionMissBox
        {
            get
            {
                collisionMissBox.X = (int) position.X + 64;
                collisionMissBox.Y = (int)position.Y + 128;
                collisionMissBox.Width = 90;
                collisionMissBox.Height = 120;
                return collisionMissBox;
            }
        }
        /// <summary>
        /// Writes into the collisionBox field shared with CollisionBox; each getter sets all four
        /// members, so either one returns consistent values whichever ran last.
        /// </summary>
        public Rectangle LowCollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 40;
                collisionBox.Y = (int)position.Y + 140;
                collisionBox.Width = 150;
                collisionBox.Height = 60;
                return collisionBox;
            }
        }
        public Vector2 LeftHead
        {
            get { return new Vector2(position.X + 20, position.Y + 20); }
        }
        public Vector2 RightHead { get { return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y); } }
        int maxMoves;
        float timeForStayNormal, maxTimeForStayNormal;
        float timeForStayBlob, maxTimeForStayBlob;
        float timeBeforeShot, maxTimeBeforeShot;
        /// <summary>
        /// Reused scratch list of candidate tiles, cleared at the start of each HandleCollisions
        /// call.
        /// </summary>
        List<GroundTile> grToCheck = new List<GroundTile>(50);
        Vector2 shadowPos = Vector2.Zero;
        Vector2 dest = Vector2.Zero;
        float rotation = 0;
        float scale = 1;
        public Weapon spit = new Weapon();
        int dim = 230;
        /// <summary>
        /// A single ring fire system that leaves a trail behind the spit while it flies.
        /// </summary>
        RingFireParticleSystem[] fireParticles = new RingFireParticleSystem[1];
        Vector3 posParticle = new Vector3();
        bool isTransforming = false;
        bool isBlob = false;
        bool isShooting = false;
        Animation hitDieAnim;
        /// <summary>
        /// Death sequence timing: for 0.8 s, a hit effect is spawned whenever more than 0.025 s has
        /// built up since the last one.
        /// </summary>
        float timeToDie = 0,timeToPutHitDieAnim=0,maxTimeToDie = 0.8f,maxTimeToPutHitDieAnim=0.025f;
        Vector2 posHitDie;
        /// <summary>
        /// Five-pixel-wide rectangles built from vertical tiles; touching one bounces the enemy
        /// back.
        /// </summary>
        List<Rectangle> rVList = new List<Rectangle>(50);
        Rectangle rVertical = new Rectangle(0,0,0,0);
        /// <summary>
        /// Recomputed each live update; it gates walking, bullet checks, ground checks and drawing
        /// of the body.
        /// </summary>
        bool isKandarClose = false;
        /// <summary>
        /// Lets HandleCollisions run while kandar is far away until the first landing, so a freshly
        /// spawned enemy still settles onto the ground.
        /// </summary>
        bool hasTouchGroundOnce = false;
        public MagmaMostro()
        {
            sprite = new AnimationPlayer();
            sprite.PlayAnimation(normalWalkAnimation);
        }
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game)
        {
            // The walking, blob, melt, death and shot animations are created here; startUp, Update
            // and Draw all expect them to exist.
            LoadAnimations(cm);
            normalWalkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Vilgoros/Vilgoros_walk"), 0.15f, true);
            blobWalkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Vilgoros/Vilgoros_meltedmove"), 0.08f, true);
            transformAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Vilgoros/Vilgoros_melt"), 0.08f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Vilgoros/Vilgoros_death"), 0.1f, false);
            shotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Vilgoros/Vilgoros_drop"), 0.11f, false);
            sprite.PlayAnimation(normalWalkAnimation);
            shadowSprite.PlayAnimation(Art.ShadowAnimation);
            spitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Vilgoros/rockTr"), 0.08f, true);
            spitHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GocciaLava/ColataGocciaSplash"), 0.08f, true);
            spitMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GocciaLava/ColataGocciaSplash"), 0.08f, true);
            spit.isActive = false;
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();
            // Each particle system is added to game.Components, so the game drives its update and
            // draw; this class only feeds it particles and sets its camera.
            for (int i = 0; i < fireParticles.Length; i++)
            {
                fireParticles[i] = new RingFireParticleSystem(game, cm);
                fireParticles[i].Initialize();
                game.Components.Add(fireParticles[i]);
            }
            rVList.Clear();
            // Only vertical tiles (equal X at both ends) left of x=4000 become wall rectangles,
            // running from pointA.Y down by pointB.Y minus pointA.Y.
            foreach (GroundTile g in ground){
                if(g.pointA.X<4000 && g.pointA.X==g.pointB.X)
                {
                    rVertical.X=(int)g.pointA.X;
                    rVertical.Y=(int)g.pointA.Y;
                    rVertical.Width=5;
                    rVertical.Height=(int)g.pointB.Y-(int)g.pointA.Y;
                    rVList.Add(rVertical);
                }
            }
            // Floor tiles must end at or before x=4000, must not be vertical and must start above
            // y=5000.
            groundLocal=ground.Where(i => i.pointB.X<=4000 && i.pointA.X!=i.pointB.X && i.pointA.Y<5000).ToArray();
        }
        public override void Unloadcontent(Game game)
        {
        }
        public override void ShutSounds()
        {
        }
        /// <summary>
        /// Resets every flag and timer for a new spawn. Defaults are 150 hit points, a 2 s shot
        /// delay, melting after 8 s and a 2.5 s blob phase; Easy lowers hit points to 70 and
        /// doubles the shot delay to 4 s.
        /// </summary>
        public void startUp(Difficulty diff)
        {
            StartUp();
            isEnemyActive = true;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            rotation = 0;
            scale = 1;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isDying = false;
            timeToDie = 0;
            timeToPutHitDieAnim = 0;
            isEnemyActive = true;
            isGettinHit = false;
            isFreezed = false;
            isKandarClose = false;
            hasTouchGroundOnce = false;
            // Starts facing right, with facing kept equal to direction.
            direction = 1;
            facing = direction;
            hitPoints = 150;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;
            sprite.FrameIndex = 0;
            speed = 80;
            timeForStayNormal = 0;
            maxTimeForStayNormal = 8;
            timeForStayBlob = 0;
            maxTimeForStayBlob = 2.5f;
            timeBeforeShot = 0;
            maxTimeBeforeShot = 2;
            if (diff == Difficulty.Easy) { hitPoints = 70; maxTimeBeforeShot = 4;}
            isTransforming = false;
            isShooting = false;
            isBlob = false;
            // Shake starts with a -4 px jolt; the sign is flipped before the first use, so the
            // first move is +4.
            vFrz = -4; sFrz = -1;
        }
        /// <summary>
        /// Called each update while isDying. For 0.8 s it scatters the stored hit animation at
        /// random points over the body, with X offset in [-50,140) and Y offset in [-10,230) since
        /// Random.Next excludes the upper bound, and plays the die sound. After that it adds the
        /// death animation, cancels the spit, deactivates the enemy and asks for a bonus with
        /// factor 15.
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
                    posHitDie.X = position.X + n.Next(-50, 140);
                    posHitDie.Y = position.Y + n.Next(-10, 230);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, deathColor, 0);
                spit.isActive = false;
                isEnemyActive = false; mustReleaseBonus = true; bonusFactor = 15;
                timeToDie = 0;
            }
        }
        /// <summary>
        /// Moves only while kandar is close. Speed 80 px/s, so at dt=1/60 s a step is about 1.33
        /// px; a blob moves four times that (about 5.33 px), poison halves it, and being winded
        /// multiplies the move by zero while the animation still switches.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (!isKandarClose) return;
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isBlob) velocity.X *= 4;
            if (isPoisoned) velocity.X /= 2;
            position.X += (velocity.X * direction)*(isWinded?0:1);
            if (isBlob) sprite.PlayAnimation(blobWalkAnimation); else sprite.PlayAnimation(normalWalkAnimation);
        }
        public override void Attack(){
        }
        /// <summary>
        /// Melting ends once the melt animation is on frame 3 or later and reports done; only then
        /// does the blob form take over.
        /// </summary>
        private void TransformInMelt()
        {
            if (sprite.FrameIndex >= 3 && sprite.bAnimationDone){
                isTransforming = false;
                isBlob = true;
            }
        }
        /// <summary>
        /// Standing up starts at frame 3 and is drawn with DrawInverseAnimation; it ends when the
        /// frame index drops below 1.
        /// </summary>
        private void TransformInStand()
        {
            if (sprite.FrameIndex <1 ){
                isTransforming = false;
                isBlob = false;
            }
        }
        /// <summary>
        /// Damage from famiglio attacks is tested only against the upper CollisionBox, even for a
        /// blob; the floating number shows damage times 10. Dying is flagged only while the enemy
        /// is still active, so repeated hits at zero hit points don't restart the death sequence.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);
                sHit.Clear(); sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red,true,1, true);
                audio.PlaySound(hitSoundI);
                if (hitPoints <= 0 && isEnemyActive)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                }
            }
        }
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // isFlamed is cleared on every call and set again only by a flaming hit in this pass,
            // so the red tint lasts only on updates that land one.
            isFlamed = false;
            if (!isEnemyActive) return;
            foreach (Weapon b in lb)
            {
                // A blob is immune: bullets touching its low box are stopped with the miss
                // animation unless block-passable. The return ends the whole scan, so at most one
                // bullet is bounced per call.
                if (b.isActiveAndReady() && isBlob &&  b.HitBox.Intersects(CollisionBoxToCompare))
                {

                    if (!b.isEnemyBlockPassable)
                    {
                        cine.Add(b.bulletMissAnimation, b.Position, b.sprite, facing, b.scale, Color.White, 0);
                        b.isActive = false;
                        b.PlayMissSound(audio); return;
                    }
                }
                if (!isBlob)
                {
                    // A hit is either a ready bullet on the upper box, or a ready, enemy-passable
                    // magic bullet on the lower miss box.
                    if ((b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox)) ||
                    (b.isActiveAndReady() && b.isEnemyPassable && b.isMagicWeapon && b.HitBox.Intersects(CollisionMissBox)))
                    {
                        if (!b.isEnemyBlockPassable) b.isActive = false;
                        isGettinHit = true;
                        float dmg = b.damage;
                        // armourKind 5 halves and 3 doubles the damage, with a floor of 1.
                        // Example: damage 3 with armourKind 5 gives 1.5, shown as -10 since
                        // (int)1.5 is 1 before the multiply by 10.
                        if (b.armourKind == 5) dmg /= 2; else if (b.armourKind == 3) dmg *= 2;
                        if (dmg < 1) dmg = 1;
                        hitPoints -= dmg;
                        cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);
                        if (b.isEnemyPassable && b.isEnemyBlockPassable)
                        {
                            if (b.hitPassableSoundInstance != null)
                                audio.PlaySound(b.hitPassableSoundInstance);
                        }
                        else b.PlayHitSound(audio);
                        if (b.damage > 0)
                        {
                            // Score uses the raw bullet damage, not the adjusted one: damage 3
                            // gives 30, or 60 with hasQuadrifoglio.
                            kandar.scorePoints += (int)b.damage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                            sHit.Clear(); sHit.Append("-" + (int)dmg * 10);
                            txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5, Color.Red, true, b.facing, true);
                        }
                        deathColor = Color.White;
                        if (b.mustElectric) deathColor = Color.LightBlue;
                        // Later checks override earlier ones, so freezing (cyan) beats electric
                        // (light blue), and a flame further down replaces both with red.
                        if(b.mustFreeze || isFreezed || b.armourKind == 3) deathColor = Color.Cyan;
                        if (hitPoints <= 0 && isEnemyActive)
                        {
                            kandar.scorePoints += 50 * (kandar.hasQuadrifoglio ? 2 : 1);
                            isDying = true;
                            hitDieAnim = b.bulletHitAnimation;
                        }
                        if (b.mustFlame)
                        {
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        // A frozen enemy is not refrozen, so a second freezing hit doesn't reset
                        // freezeTime.
                        if (b.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                            strEffect.Clear(); strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Blue, true, b.facing, true);
                        }
                    }
                    // Runs after the hit test, so a block-passable bullet that already dealt
                    // damage keeps going, while any other bullet still active here is stopped on
                    // the lower body.
                    if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionMissBox))
                    {
                        if (!b.isEnemyBlockPassable)
                        {
                            cine.Add(b.bulletMissAnimation, b.Position, b.sprite, facing, b.scale, Color.White, 0);
                            b.isActive = false;
                            b.PlayMissSound(audio);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// One frame of behaviour. The spit is processed first and keeps flying after the body
        /// dies; the black hole pull replaces all other movement; otherwise the enemy dies, or
        /// resolves hits and ground contact and advances its walk, shoot and transform state
        /// machine.
        /// </summary>
        public override void Update(GameTime gameTime,List<Weapon> lb, ref GroundTile[] grounds,ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine,TextPointDraw txtToDraw,AudioManager audio)
        {
            isSpawning = false;
            // The object stays active until both the body and its projectile are gone.
            if (!isEnemyActive && !spit.isActive) 
            { 
                isActive = false;
                return;
            }
            if (isWinded)
            {
                // Wind destroys a flying spit at once, with its hit animation.
                if (spit.isActive) { spit.isActive = false; cine.Add(spit.bulletHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0); }
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded) { timeToBeWinded = 0; isWinded = false; }
            }
            if (spit.isActive)
            {
                spit.Move((float)gameTime.ElapsedGameTime.TotalSeconds,cine);
                posParticle.X = spit.position.X+10;
                posParticle.Y = spit.position.Y+10;
                // Two particles per update at a 10 px offset from the spit position make the fire
                // trail.
                fireParticles[0].AddParticle(posParticle, Vector3.Zero);
                fireParticles[0].AddParticle(posParticle, Vector3.Zero);
                if (spit.isActive && spit.bulletAnimation != null)
                {
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (spit.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            spit.isActive = false;
                            cine.Add(spit.bulletHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0);
                        }
                    }
                }
                if (spit.isActive)
                {
                    // The spit is destroyed by any of the listed weapon names and armour kinds
                    // when they overlap it, and by every weapon without an overlap test when
                    // isMagiaVentoSpazzaExecuted is set.
                    foreach (Weapon b in lb)
                        if (kandar.isMagiaVentoSpazzaExecuted || (b.name == 5 && b.armourKind != 7 && b.armourKind != 5 && b.armourKind != 4 && b.armourKind != 8) || (b.name == 35 || b.name == 33 || b.name == 32 || b.name == 40) || b.name == 643)
                        {
                            if (kandar.isMagiaVentoSpazzaExecuted ||spit.HitBox.Intersects(b.HitBox))
                            {
                                spit.isActive = false;
                                cine.Add(spitHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0);
                            }
                        }
                    if (spit.isActive)
                    {
                        
                        // The spit hits kandar on either the body or the head box and is used up
                        // by the hit.
                        if (spit.HitBox.Intersects(kandar.HitBox) || spit.HitBox.Intersects(kandar.HeadHitBox))
                        {
                            spit.isActive = false;
                            kandar.isGettingHit = true;
                            cine.Add(spitHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0);
                        }
                    }
                }
            }
            // These locals hide the static Random n inside this method only; Dies and Draw still
            // use the field.
            float y, n;
            int d;
            if (isBlackHoled)
            {
                isGettinHit = false;
                // Steps 10 px per update along the straight line to the black hole centre, snaps
                // onto it once the X step passes it, and deactivates within 80 px vertically and
                // 50 px horizontally.
                y = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                n = -position.X * y + position.Y;
                d = -1;
                if(kandar.blackHolePos.X > position.X) d=1;
                position.X+=10*d;
                position.Y = y*position.X+n;
                if ((kandar.blackHolePos.X - position.X) * d <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - position.Y ) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50) isEnemyActive=false;
            }
            else
            {
                // Beyond x=5000 kandar is treated as out of this enemy's area and the body is not
                // updated at all.
                if ((kandar.Position.X > 5000)) return;
                if (!isEnemyActive) return;
                if (isDying)
                {
                    Dies(cine, audio, gameTime);
                }
                else
                {
                    isKandarClose = false;
                    // Either axis is enough: within 1500 px horizontally or 1000 px vertically
                    // counts as close.
                    if (Math.Abs(kandar.Position.X - position.X) < 1500 || Math.Abs(kandar.Position.Y - position.Y) < 1000) isKandarClose = true;
                    shadowSprite.PlayAnimation(Art.ShadowAnimation);
                    if (isFreezed)
                    {
                        // Shakes only in the last 1.3333 s of the freeze. With sFrz flipping each
                        // update, the jolts go +4, skip, -4, skip, so over four updates the
                        // position returns to where it started.
                        if (freezeTime < 1.3333f)
                        {
                            if (sFrz <= 0)
                            {
                                vFrz *= -1;
                                position.X += vFrz;
                            }
                            sFrz *= -1;
                        }
                        if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        if (freezeTime <= 0) isFreezed = false;

                    }
                    deathColor = Color.White;
                    isGettinHit = false;
                    if (isKandarClose) UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                    // Contact damage uses the current form's box and is skipped while frozen or
                    // while kandar is invincible.
                    if ((CollisionBoxToCompare.Intersects(kandar.HitBox) && !isFreezed) && !kandar.isInvincible)
                    {
                        kandar.isGettingHit = true;
                    }
                    if (position.Y > 6400) isActive = false;
                    if (isKandarClose || !hasTouchGroundOnce)
                    HandleCollisions(groundLocal);
                    // While frozen nothing below runs: no falling, walking, shooting or transform
                    // timers.
                    if (!isFreezed)
                    {
                        if (!isOnGround)
                        {
                            // In the air the body drops 5 px per update and flips direction with a
                            // 30 px nudge each time, so consecutive airborne updates nudge in
                            // alternating directions.
                            position.Y+=5;
                            direction *= -1;
                            facing *= -1;
                            position.X += 30 * direction;
                            Walk(gameTime);
                        }
                        else
                        {
                            hasTouchGroundOnce = true;
                            if (!isBlob && !isTransforming)
                            {
                                // The shot timer runs only on the ground, in normal form, with no
                                // spit out, no shot in progress and no poison. Once past the delay
                                // it stays past it, so the shot fires on the first update kandar
                                // is 200 to 850 px away horizontally and within 360 px vertically.
                                if (!spit.isActive && !isShooting && !isPoisoned)
                                {
                                    timeBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                    if (timeBeforeShot > maxTimeBeforeShot)
                                        if (Math.Abs(kandar.Position.X - position.X) > 200 && Math.Abs(kandar.Position.X - position.X) < 850 && Math.Abs(kandar.Position.Y - position.Y) < 360)
                                            if (!isShooting)
                                            {
                                                if (kandar.Position.X < position.X) direction = -1; else direction = 1;
                                                facing = direction;
                                                isShooting = true;
                                                sprite.PlayAnimation(shotAnimation);
                                                timeBeforeShot = 0;
                                            }
                                }
                            }
                            // Shooting blocks transforming. Otherwise normal form melts after 8 s
                            // (the timer pauses while poisoned) and the blob stands back up after
                            // 2.5 s.
                            if (!isShooting)
                            {
                                if (isTransforming)
                                {
                                    if (isBlob) TransformInStand(); else TransformInMelt();
                                }
                                else
                                {
                                    if (isBlob)
                                    {
                                        timeForStayBlob += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                        if (timeForStayBlob >= maxTimeForStayBlob)
                                        {
                                            isTransforming = true;
                                            sprite.PlayAnimation(transformAnimation);
                                            // Standing up starts from frame 3 of the melt
                                            // animation, so TransformInStand sees it reach frame
                                            // 0.
                                            sprite.FrameIndex = 3;
                                            timeForStayBlob = 0;
                                        }
                                    }
                                    else
                                    {
                                        if (!isPoisoned)
                                        {
                                            timeForStayNormal += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                            if (timeForStayNormal >= maxTimeForStayNormal)
                                            {
                                                isTransforming = true;
                                                sprite.PlayAnimation(transformAnimation);
                                                timeForStayNormal = 0;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (!isBlob)
                                {
                                    sprite.PlayAnimation(shotAnimation);
                                    // The projectile leaves on frame 3 of the shot animation;
                                    // frame 4 and beyond also ends the shot.
                                    if (sprite.FrameIndex == 3 && !spit.isActive)
                                    {
                                        dest.X = kandar.HitBox.Center.X - 30; dest.Y = kandar.HitBox.Center.Y - 60;
                                        Shoot(kandar, gameTime, cine, audio);
                                        isShooting = false;
                                    }
                                    if (sprite.FrameIndex > 4) isShooting = false;
                                }
                            }
                            // Walking needs the enemy to be free of blocking, hitting,
                            // transforming and shooting; during a shot or a transform it stands
                            // still.
                            if (!isBlocking && !isHitting && !isTransforming && !isShooting) Walk(gameTime);
                        }
                    }
                    // Deactivates when kandar is more than 5000 px to the right or 1200 px below.
                    if (kandar.Position.X > Position.X + 5000 || kandar.Position.Y > Position.Y + 1200)
                        isActive = false;
                }
            }
        }
        /// <summary>
        /// Configures and launches the spit. The target is 30 px left of and 60 px above kandar's
        /// hitbox centre, taken relative to the spit's hitbox, and the signs of that offset set the
        /// spit's directions. Offsets under 1200 by 600 are multiplied by 10 and larger ones by
        /// 2.5; example: 400 right and 100 down gives (4000*facing, 1000). The launch point is then
        /// set 100 px right of and 30 px below the sprite origin.
        /// </summary>
        public void Shoot(Player kandar,GameTime gameTime, Cinemation cine, AudioManager audio)
        {
            // Rewinds the body animation to frame 0; because that is below 3 and isShooting is
            // cleared after this call, one shot animation releases only one projectile.
            sprite.FrameIndex = 0;
            spit.bulletAnimation = spitAnimation;
            spit.bulletHitAnimation = spitHitAnimation;
            spit.bulletMissAnimation = spitMissAnimation;
            // StartUp runs before the hitbox is read below, so the target offset is taken from the
            // spit's fresh start position.
            spit.StartUp(position);
            spit.speed = 15;
            spit.scale = 1.21f;
            spit.color = Color.Yellow;
            spit.mustDrawMissWhenEndsPath = true;
            spit.isRotatingFollowingAim = false;
            spit.isRotatingPerSe = true;
            spit.marginLeft = -10;
            spit.marginTop = -10;
            spit.marginRight = 20;
            spit.marginBottom = 20;
            spit.rotationDegree = 0.2f * direction;
            dest.X = kandar.HitBox.Center.X - 30; 
            dest.Y = kandar.HitBox.Center.Y - 60;
            dest.X = dest.X - spit.HitBox.X;
            dest.Y = dest.Y - spit.HitBox.Y; 
            if (dest.X < 0) spit.directionX = -1; else spit.directionX = 1;
            if (dest.Y < 0) spit.directionY = -1; else spit.directionY = 1;
            
            if (dest.X < 1200 && dest.Y < 600)
            {
                dest.X *= 10 * facing;
                dest.Y *= 10;
            }
            else
            {
                dest.X *= 2.5f * facing;
                dest.Y *= 2.5f;
            }
            spit.loadTraiettoria(dest, spit.directionX, 0);
            spit.isActive = true;
            spit.sprite.PlayAnimation(spitAnimation);
            dest.X = position.X + 100;
            dest.Y = position.Y + 30;
            spit.Shoot(dest, direction, 0);
            // One immediate Move so the projectile already advances on the frame it is fired.
            spit.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
            audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound2Instance);
        }
        /// <summary>
        /// Overlap with strict inequalities, so rectangles that only share an edge do not collide.
        /// </summary>
        bool collide(Rectangle r1, Rectangle r2)
        {
            return (r1.X < r2.X + r2.Width) &&
            (r2.X < r1.X + r1.Width) &&
            (r1.Y < r2.Y + r2.Height) &&
            (r2.Y < r1.Y + r1.Height);
        }
        /// <summary>
        /// True only while the sprite shows the last frame of the given animation.
        /// </summary>
        bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            else return false;
        }
        Vector2 lFoot = new Vector2();
        GroundTile u;
        /// <summary>
        /// Sets isOnGround and snaps the feet onto a sloped tile. By C# operator precedence, the
        /// vertical window of 100 px above to 50 px below the left foot gates only the first of the
        /// three horizontal overlap tests.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            lFoot.X = position.X + 70;
            lFoot.Y = position.Y + 230;
            isOnGround = false;
            grToCheck.Clear();
            for (int t = 0; t < ground.Length; t++)
            {
                u = ground[t];
                if ((u.pointA.Y < lFoot.Y + 50 && u.pointA.Y > lFoot.Y - 100) && (u.pointA.X >= lFoot.X && u.pointA.X <= RightFoot.X) || (u.pointA.X <= lFoot.X && u.pointB.X >= RightFoot.X) || (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X)) grToCheck.Add(u);
            }
            // Touching a wall pushes the body 50 px back against its direction and turns it
            // around; two walls touched at once flip it twice.
            foreach (Rectangle rc in rVList)
            {
                if (rc.Intersects(DamageCollisionBox))
                {
                    position.X -= 50 * direction;
                    direction *= -1;
                    facing = direction;
                }
            }
            float m;
            foreach (GroundTile t in grToCheck)
            {
                if (!t.isKillingPlayer && !t.cannotWalk)
                {
                    // Tile slope in Y per X. Example: tile (0,500) to (200,600) gives m=0.5; with
                    // position.X=30 the left foot is at X=100, the line there is at 550, and the
                    // foot counts if it lies within 35 px of that.
                    m = (t.pointB.Y - t.pointA.Y) / (t.pointB.X - t.pointA.X);
                    if ((lFoot.Y >= (float)Math.Round(t.pointA.Y + (m * (lFoot.X - t.pointA.X)))
                        && lFoot.Y <= (float)Math.Round(t.pointA.Y + (m * (lFoot.X - t.pointA.X))) + 35)
                        || (lFoot.Y <= (float)Math.Round(t.pointA.Y + (m * (lFoot.X - t.pointA.X)))
                        && lFoot.Y >= (float)Math.Round(t.pointA.Y + (m * (lFoot.X - t.pointA.X))) - 35))
                    {
                        // The feet must either overlap the tile's start on a shallow slope (|m| at
                        // most 0.5), straddle its end, or lie fully inside it.
                        if ((lFoot.X < t.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > t.pointA.X && RightFoot.X <= t.pointB.X)
                            || (lFoot.X >= t.pointA.X && lFoot.X <= t.pointB.X && RightFoot.X >= t.pointB.X)
                            || (lFoot.X >= t.pointA.X && RightFoot.X <= t.pointB.X))
                        {
                            Velocity = new Vector2(velocity.X, 0);
                            // Puts the left foot on the line: in the example above position.Y
                            // becomes 550 - 230 = 320. A flat tile uses pointA.Y exactly, without
                            // the slope expression; the first matching tile wins.
                            Position = new Vector2(Position.X, t.pointA.Y + (m * (lFoot.X - t.pointA.X)) - Height);
                            if (t.pointA.Y == t.pointB.Y) position.Y = t.pointA.Y - Height;
                            isOnGround = true;
                            break;
                        }
                    }
                }
            }
        }
        public override bool hasAdditiveWeapons()
        {
            return false;
        }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
        /// <summary>
        /// Draws the body only while kandar is close and the enemy is active; the spit and the
        /// particle camera are handled even when the body is hidden.
        /// </summary>
        public override void Draw(SpriteBatch sb,GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites){
            Color c;
            bool mustDraw;
            if ((isKandarClose && isEnemyActive))
            {
                if (facing < 0) flip = SpriteEffects.FlipHorizontally; else if (facing > 0) flip = SpriteEffects.None;
                c = new Color(0, 0, 0, 188);
                // The shadow sits below the left foot value from the latest HandleCollisions call,
                // shifted 20 px against the walking direction.
                shadowPos.X = position.X + 20 + (-20 * direction);
                shadowPos.Y = lFoot.Y - 85;
                shadowSprite.Animation.mustAnimate = true;
                if(!isBlackHoled)shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0, new Vector2(1.4f, 1), SpriteEffects.None, Color.White, isGameAnimatingSprites);
                c = Color.White;
                if (isFreezed && !isGettinHit)
                {
                    c = deathColor;
                }
                if (isFlamed && isGettinHit)
                {
                    c = Color.Red;
                }

                // Frozen bodies are drawn cyan on a still frame, and nothing after this is drawn.
                if (isFreezed)
                {
                    sprite.Animation.mustAnimate = false;
                    sprite.Draw(gameTime, sb, position, 0, flip, Color.Cyan, isGameAnimatingSprites);
                    return;
                }
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled)
                {
                    // Each draw while black-holed shrinks the sprite by 0.005, stopping once scale
                    // is no longer above 0, and spins it by 1 radian.
                    if (scale > 0) scale -= 0.005f;
                    rotation += 1;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, c, isGameAnimatingSprites);
                    return;
                }
                // The standing form is tinted sandy brown and the blob is left white; the hit,
                // death, poison, flame and burn tints below override in that order.
                c = Color.SandyBrown;
                if (isBlob) c = Color.White;
                mustDraw = true;
                if (isGettinHit)
                    c = deathColor;
                if (isDying)
                {
                    sprite.Animation.mustAnimate = false;
                    c = deathColor;
                    // While dying, each draw has a 1-in-4 chance to be skipped, which makes the
                    // body flicker.
                    if (n.Next(4) == 1) mustDraw = false;
                }
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    deathColor.R = (byte)n.Next(120, 155);
                    deathColor.B = (byte)n.Next(180,245);
                    c = deathColor;
                }
                if (isFlamed) c = Color.Red;
                if (isBurning)
                {
                    burnColor.G += 18;
                    deathColor = burnColor;
                    c = deathColor;
                }
                if (mustDraw)
                {
                    // While a blob stands back up the transform animation is drawn in reverse.
                    if (isTransforming && isBlob) sprite.DrawInverseAnimation(gameTime, sb, position, 0, 1, flip, c, isGameAnimatingSprites);
                    else sprite.Draw(gameTime, sb, position, 0, flip, c, isGameAnimatingSprites);
                }
            }
                if (spit.isActive)
                {
                    // Swaps the spit tint between yellow and red on every draw, so it flashes.
                    if (spit.color == Color.Yellow) spit.color = Color.Red;
                    else spit.color = Color.Yellow;
                    spit.Draw(sb, gameTime, isGameAnimatingSprites);
                }
                GraphicsDevice device = sb.GraphicsDevice;
                // The view shifts by the camera position, and the orthographic projection puts Y=0
                // at the top so particles share screen coordinates with the sprites.
                Matrix projection, view = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0);
                projection = Matrix.CreateOrthographicOffCenter
                 (0, device.Viewport.Width,     // left, right
                  device.Viewport.Height, 0,    // bottom, top
                  0, 1000);                     // near, far plane
                for (int i = 0; i < fireParticles.Length; i++)
                fireParticles[i].SetCamera(view, projection);
        }

        /// <summary>
        /// One generator shared by all instances, used for the death effect positions and the dying
        /// and poison flicker.
        /// </summary>
        static Random n = new Random();
    }
}
