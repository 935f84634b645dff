/*
 * Runs one flying imp enemy in a level. startUp places it at a random point in a fixed band and
 * resets its state. Each Update then does four things in order: it moves or cancels the single
 * slime-ball shot the imp owns, applies black-hole or wind drift or normal flight, handles
 * freezing, and applies weapon hits. In normal flight Walk moves it sideways, bobs it vertically
 * and turns it on a frame counter. When the player is far enough below, Shoot launches the slime
 * ball, and hitting the player with it makes the imp laugh for a moment. LoadContent must run
 * before startUp and Update, because Shoot and Draw read the animations it fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class Imp : Enemy
    {
        /// <summary>
        /// One generator, seeded from the clock, is shared by every imp, so consecutive spawns draw
        /// different values from the same sequence.
        /// </summary>
        static Random n = new Random((int)DateTime.Now.Ticks); 
        public Animation idleAnimation;
        public Animation walkAnimation;
        public Animation deathAnimation;
        public Animation shotAnimation;
        public Animation slimeBallAnimation;
        public Animation laughAnimation;
        public Animation turnAnimation;
        public Animation slimeBallCollideAnimation;
        public AnimationPlayer sprite; 

        /// <summary>
        /// maxMovesX counts Walk calls since the last turn, and a turn starts once it passes 300.
        /// maxMovesY runs through a cycle of about a hundred values that drives the vertical
        /// bobbing.
        /// </summary>
        int maxMovesX, maxMovesY;
        SpriteEffects flip;
        bool isLaughing, isShooting;
        float timeForLaugh;
        /// <summary>
        /// The laugh lasts until more than 1.2 seconds of game time have built up in timeForLaugh.
        /// </summary>
        float maxTimeForLaugh=1.2f;
        /// <summary>
        /// There is one reusable projectile, so an imp never has more than one slime ball in
        /// flight, and a new shot waits until this one is inactive.
        /// </summary>
        public Weapon impShot;
        /// <summary>
        /// vFrz is the size of each shake step during the end of a freeze, and the sign of sFrz
        /// decides on which updates a step is taken.
        /// </summary>
        float vFrz, sFrz;
        float rotation, scale;

        
        Vector2 slimePos
        {
            get
            {
                // The spit leaves from the side the imp flies toward, 80 units right of position
                // when direction is 1 and 30 otherwise, always 140 below.
                if (direction == 1) return new Vector2(position.X + 80, position.Y + 140f);
                else return new Vector2(position.X + 30, position.Y + 140f);
            }
        }

        Vector2 impBox {
            get {
                // This reference point is used for every distance check against the player.
                return new Vector2(position.X + 50, position.Y + 70);
            }
        }

        Rectangle collisionBox;
        public override Rectangle CollisionBox {
            get {
                // The shared rectangle is rebuilt on every read. For position (1000,200) it gives
                // a 50×50 box at (1040,264).
                collisionBox.X=(int)position.X+40;
                collisionBox.Y=(int)position.Y+64;
                collisionBox.Width = 50;
                collisionBox.Height = 50;
                return collisionBox;
           
            }
        }

        /// <summary>
        /// Pivot used when the imp spins while blown by wind.
        /// </summary>
        Vector2 origin = new Vector2(50, 50);

        /// <summary>
        /// Only startUp changes this, setting it false on Easy, which stops the imp from ever
        /// starting a shot.
        /// </summary>
        bool attacks=true;

        public Imp()
        {
            sprite = new AnimationPlayer();
            // The shot is built before any animation is loaded. Shoot reassigns its animations
            // before every launch.
            impShot = new Weapon(new Vector2(0, 0), slimeBallAnimation, slimeBallAnimation, slimeBallAnimation);
            impShot.scale = 1.01f;
            impShot.isActive = false;
            isInCycle = false;
            isImp = true;
            
        }

        public void LoadContent(ContentManager cm)
        {
            // The base class animations load first. Turn, shot and collision sheets are
            // non-looping, so their frame index can be checked for an end point.
            LoadAnimations(cm);
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Imp_Fall"), 0.15f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Imp_Fly"), 0.15f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Imp_Death"), 0.1f, true);
            laughAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Imp_Sgn"), 0.05f, true);
            turnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Imp_Turn"), 0.1f, false);
            slimeBallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Spitter"), 0.05f, true);
            shotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Imp_Spitter"), 0.07f, false);
            slimeBallCollideAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Imp/Spitter_Collision"), 0.09f, false);
        }

        public override void Unloadcontent(Game game)
        {
        
        }

        public override void ShutSounds() { 
        
        }

        /// <summary>
        /// Resets every status flag and places the imp at X in [6240,14536) and Y in [-50,350),
        /// facing left with 100 speed and one hit point.
        /// </summary>
        public void startUp(Difficulty difficulty) {
            //inizializzazione di base
            StartUp();

            rotation = 0f;
            scale = 1;
            //STARTUP
            isGettinHit = false;
            isEnemyActive = true;
            isWinded = false;

            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;

            zorder = 1; 

            //dichiarazione di base
            isEnemyActive = true;
            position.Y = 200;
            // The returned value is discarded and only advances the shared generator.
            n.Next();
            // A random start between 0 and 99 keeps several imps from turning on the same update.
            maxMovesX = n.Next(100);
            int rndPos = n.Next(6240, 14536);
            
            
            position = new Vector2(rndPos, position.Y);
            n.Next();
            rndPos = n.Next(-50, 350);

            position = new Vector2(position.X, rndPos);
            facing = -1;
            direction = -1;
            velocity = new Vector2(150, 0);
            speed = 100f;
            hitPoints = 1;

            if (difficulty == Difficulty.Easy) attacks = false;
            isLaughing = false;
            // Starting values for the shake alternation done in Update while the freeze is ending.
            vFrz = -4;
            sFrz = -1;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        { 
	        // An imp already dying ignores further hits from this source.
	        if(isDying) return;
            if (CollisionCheckBox.Intersects(CollisionBox)) {
                isGettinHit = true;
                hitPoints-=damage;
                cine.Add(hitAnimation,new Vector2(CollisionCheckBox.X,CollisionCheckBox.Y),fsprite,facing,1,Color.White,0);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                // Checking isActive first means the death effect is queued only once, even if
                // later hits keep lowering hitPoints.
                if (hitPoints <= 0 && isActive) {
                    isActive = false;
                    cine.Add(deathAnimation, position, sprite, facing, 1, deathColor, 0);
                }
            }
        }

        /// <summary>
        /// Clears the hit flag and then tests every weapon in the list, so several bullets can land
        /// on the same update.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            isGettinHit=false;
            foreach (Weapon a in lb) { 
                 if(checkForHit(a)) {
                        hitPoints-=a.damage;
                        isGettinHit = true;
                        if (a.damage > 0) {
                            // The text shows damage times ten, so a bullet with damage 2 displays
                            // "-20".
                            sHit.Clear(); sHit.Append("-" + ((int)a.damage * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(a.Position.X+a.directionX*100, a.Position.Y - 20), 5, Color.Red, true, a.facing, true);
                        }
                        // Bullets that can't pass through enemies stop at this imp, while passable
                        // ones keep flying and use their own hit sound.
                        if (!a.isEnemyPassable) a.isActive = false;
                        cine.Add(a.bulletHitAnimation,a.Position,a.sprite,facing,a.scale,Color.White,0);
                        if (a.isEnemyPassable) { if (a.hitPassableSoundInstance != null) audio.PlaySound(a.hitPassableSoundInstance); }
                        else a.PlayHitSound(audio);
                        deathColor = Color.White;
                        // The isEnemyActive guard makes this kill branch run once per life. Each
                        // score addition is 10, or 20 when the player has hasQuadrifoglio.
                        if (hitPoints <= 0 && isEnemyActive){ 
                            kandar.scorePoints += 10 * (kandar.hasQuadrifoglio?2:1);
                            isEnemyActive = false; 
                            cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, deathColor,0);
                            kandar.scorePoints += 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        }
                        // A second freezing hit does not restart a freeze already running.
                        if(a.mustFreeze && !isFreezed) {
                            sHit.Clear(); sHit.Append("FROZEN!");
                            txtToDraw.Add(sHit, 1, new Vector2(CollisionBox.X+CollisionBox.Width/2, a.Position.Y - 40), 20, Color.Blue, true, a.facing, true);
                            isFreezed = true; freezeTime = MaxFreezeTime; blinkFreezeTimer = MaxBlinkFreezeTime;
                        }
                    }
                 
            }
        }

        /// <summary>
        /// Called on each update while isLaughing is set. At 60 updates per second the total passes
        /// 1.2 after about 73 calls, and then flying resumes.
        /// </summary>
        public void Laugh(GameTime gt)  {
            sprite.PlayAnimation(laughAnimation);
            timeForLaugh += (float)gt.ElapsedGameTime.TotalSeconds;
            if(timeForLaugh> maxTimeForLaugh) {
                isLaughing = false;             
                timeForLaugh = 0;
            }
        }

        /// <summary>
        /// Shot handling comes before the state branches, so the slime ball keeps moving even while
        /// the imp itself is frozen, blown or dying.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            // A dead imp stays active until its last shot is gone, so that shot can still update,
            // hit and be drawn.
            if (hitPoints <= 0 && !isEnemyActive && isActive && !impShot.isActive) isActive = false;
            if(impShot.isActive) {
                // Wind cancels the slime ball on the spot and plays its hit effect.
                if (isWinded) { impShot.isActive = false; cine.Add(impShot.bulletHitAnimation,impShot.HitBoxPosition,impShot.sprite,direction,impShot.scale,Color.White,0); }
                foreach (Weapon w in lb) {
                   
                    // Only the weapon names and armour kinds listed here destroy the slime ball on
                    // contact. Any other weapon passes through it.
                    if ((w.name == 3 && w.armourKind != 2 && w.armourKind != 3) || (w.name == 35||w.name==33)  || w.name==32) {
                        if(impShot.HitBox.Intersects(w.HitBox)) {
                            impShot.isActive = false;
                            cine.Add(impShot.bulletHitAnimation, impShot.HitBoxPosition, impShot.sprite, direction, impShot.scale, Color.White, 0);
                        }
                    }
               }
            }
            //spittle
            if (impShot.isActive) impShot.Move((float)gameTime.ElapsedGameTime.TotalSeconds,cine);
            // A slime ball that reaches the player marks the player as hit, plays the splash a
            // little up and left of the shot, and starts the laugh.
            if(impShot.isActive && spitterHits(kandar, impShot)) { 
                impShot.isActive=false;
                kandar.isGettingHit = true; 
                cine.Add(slimeBallCollideAnimation,new Vector2(impShot.HitBox.X-40,impShot.HitBox.Y-32),Vector2.Zero,impShot.sprite,direction,impShot.scale,Color.White,0); 
                isLaughing = true;
            }

            if (isBlackHoled) {
                isGettinHit = false;
                // Moves along the straight line through the imp and the hole, using slope m and
                // intercept q. For the imp at (0,0) and the hole at (100,50), m is 0.5 and q is 0,
                // so the next position is (10,5).
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float q = -position.X * m + position.Y;
                int verso=-1;
                if (kandar.blackHolePos.X > position.X) verso = 1;
                
                position.X += 10*verso;
                position.Y = m * position.X + q;
                // Once a 10-unit step reaches or passes the hole's X, the imp snaps onto the hole.
                if ((kandar.blackHolePos.X - position.X) * verso <= 0) position = kandar.blackHolePos;
                // Within 80 vertically and 50 horizontally of the hole, the imp counts as
                // swallowed.
                if (Math.Abs(kandar.blackHolePos.Y-position.Y )< 80 && Math.Abs(kandar.blackHolePos.X - position.X)<50) isEnemyActive = false;
             
            }
            else if (isWinded) {
                // Each update the wind pushes the imp 20 along its facing and reduces Y by 10. It
                // is removed once it is more than 1500 across or 800 vertically from the player.
                position.X+=20*facing;
                position.Y -= 10;
                if (Math.Abs(kandar.Position.X- position.X)>1500 || Math.Abs(kandar.Position.Y - position.Y)>800) isActive = false;
            }
            else {
                if (isFreezed) {
                    // During the last third of the freeze the imp shakes. sFrz flips every update,
                    // and only on alternate updates does vFrz flip and get added, so X moves +4,
                    // stays, moves -4, stays, and so on.
                    if (freezeTime < MaxFreezeTime / 3f) { if (sFrz <= 0) { vFrz *= -1; position.X += vFrz; } sFrz *= -1; }
                    // Both timers are clamped at zero, and the freeze ends on the first update
                    // that finds freezeTime at zero.
                    if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0) isFreezed = false;
                }
              
                if(isEnemyActive) {
                    // A frozen imp does no contact damage but can still be hit by bullets.
                    if (CollisionBox.Intersects(kandar.HitBox)&&!isFreezed) {
                        kandar.isGettingHit = true;
                    }
            
                    UpdateBulletCollision(lb, ref grounds, kandar,cine,txtToDraw,audio);
                }
                
                // An imp that has fallen past Y 10000 is removed.
                if (position.Y > 10000) isActive = false;
                if (!isFreezed && isEnemyActive) {

                    // While laughing the imp neither moves nor shoots.
                    if (isLaughing)
                        Laugh(gameTime);
                    else {
                        // Shoot is called on each update until the shot animation is nearly over.
                        // Walk still runs, but it won't start a turn while isShooting is set.
                        if (isShooting) Shoot(gameTime, kandar.LeftHead,cine);
                        else if (maxMovesX <= 300) sprite.PlayAnimation(walkAnimation);
                        Walk(gameTime);
                        //se è circa alla stessa altezza
                        if (Math.Abs(kandar.Position.Y - impBox.Y) <= 100 && kandar.Position.Y < impBox.Y + 100 && Math.Abs(kandar.Position.X - impBox.X) <= 400) {
                            
                            //se avvicinandosi
                            if ((impBox.X > kandar.Position.X && direction < 0) || (impBox.X < kandar.Position.X && direction > 0)) {
                                // Each update spent heading toward a nearby player adds 15 to
                                // speed, so ten such updates take 100 to 250. Only the
                                // out-of-range branch resets it.
                                speed += 15;
                            }
                            // The fall animation is shown near the player unless a turn is
                            // playing.
                            if (sprite.Animation != turnAnimation) sprite.PlayAnimation(idleAnimation);
                        }
                        else if (kandar.LeftHead.Y > impBox.Y + 200 && Math.Abs(kandar.LeftHead.X - impBox.X) <= 70)
                        {
                            // A shot starts only when the player's head is more than 200 below the
                            // imp and within 70 across it, with no turn playing, no shot already
                            // in progress or flying, and attacks enabled.
                            if (sprite.Animation != turnAnimation && !isShooting && !impShot.isActive && attacks)
                            {
                                isShooting = true;
                                sprite.PlayAnimation(shotAnimation);


                            }
                        }
                        else {
                            // Out of range, speed returns to a fixed 150.
                            speed = 150;
                            if (!isShooting)
                                if (sprite.Animation != turnAnimation)
                                    sprite.PlayAnimation(walkAnimation);
                        }
                    }
                }
               
            }
        }

        public bool checkForHit(Weapon b) {
            // A weapon counts only if it reports itself active and ready and its hit box overlaps
            // the imp's box.
            if ((b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox)))
            {
                return true;
            }
            else return false;
        }

        public bool spitterHits(Player player, Weapon shot) {
            if (shot.HitBox.Intersects(player.HitBox)) return true;
            else return false;
        }

        public override void Walk(GameTime gameTime) {
            // Past 300 moves the turn animation restarts from frame 0. From frame 3 on, direction
            // and facing reverse and the counter resets.
            if (maxMovesX > 300 && !isShooting) {
                if (sprite.Animation != turnAnimation) {
                    sprite.FrameIndex = 0;
                    sprite.PlayAnimation(turnAnimation);

                }
                else if (sprite.FrameIndex >= 3) {
                    direction *= -1;
                    facing *= -1;
                    maxMovesX = 0;
                    sprite.PlayAnimation(walkAnimation);
                }
            }

            // This also ends a turn animation that reached frame 3 while shooting, in which case
            // the imp goes back to flying without reversing.
            if (sprite.Animation == turnAnimation && sprite.FrameIndex >= 3) sprite.PlayAnimation(walkAnimation);


            // The reset comes before the increment, so maxMovesY runs 1 to 101. Y rises by 0.5 for
            // 50 updates and falls by 0.5 for 51, a net change of -0.5 per cycle.
            if (maxMovesY > 100) {
                maxMovesY = 0;

            }
            maxMovesX++;
            maxMovesY++;

            // The step scales with frame time. At speed 100 and 1/60 s the step is about 1.67
            // units, and none is taken while a turn plays.
            velocity.X = (speed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            if(sprite.Animation!= turnAnimation)  position.X += velocity.X * direction;
            if(maxMovesY>50) position.Y+=-0.5f; else position.Y+=0.5f;
            

        }

        public override void Attack() { 
        
        }

       

        /// <summary>
        /// The shot animation plays until its last four frames. Then, if no slime ball is in
        /// flight, the shot is configured, launched from slimePos, and moved once so it advances on
        /// the same update.
        /// </summary>
        public void Shoot(GameTime gameTime, Vector2 dest,Cinemation cine) {
            if (!checkForStopAnimation(shotAnimation)) sprite.PlayAnimation(shotAnimation);
            else {
                if (!impShot.isActive) {
                    sprite.FrameIndex = 0;
                    isShooting = false;

                    impShot.bulletAnimation = slimeBallAnimation;
                    impShot.bulletHitAnimation = slimeBallCollideAnimation;
                    impShot.bulletMissAnimation = slimeBallCollideAnimation;
                    impShot.StartUp(slimePos);
                    impShot.speed = 8;
                    // These margins shape the slime ball's hit box relative to its sprite.
                    impShot.marginLeft = -16f;
                    impShot.marginRight = 32f;
                    impShot.marginTop = -26;
                    impShot.marginBottom = 32f;
                    // The origin is centred on one frame so the ball rotates about its middle
                    // while following its aim.
                    impShot.origin.X = impShot.bulletAnimation.FrameWidth / 2;
                    impShot.origin.Y = impShot.bulletAnimation.FrameHeight / 2;

                    dest.X -= impBox.X;
                    dest.Y -= impBox.Y;

                    



                    impShot.scale = 1.01f;
                    impShot.isRotatingFollowingAim = true;
                    impShot.isRotatingPerSe = false;
                    impShot.rotationDegree = 0f;
                    // The trajectory is loaded with the vector (0,700) and the imp's current
                    // direction.
                    impShot.loadTraiettoria(new Vector2(0, 700),direction,1);
                    impShot.isActive = true;
                    impShot.sprite.PlayAnimation(slimeBallAnimation);
                    
                
                    impShot.Shoot(slimePos, direction,1);
                    impShot.Move((float)gameTime.ElapsedGameTime.TotalSeconds,cine);
                }
            }
        }
        bool checkForStopAnimation(Animation chosenAnimation) {
            // This reports the end early. With a 10-frame sheet it becomes true from frame 6.
            if (sprite.FrameIndex >= chosenAnimation.FrameCount-4) {
                return true; 
            } 
            return false;
        }

        /// <summary>
        /// The imp has no additive weapons, so DrawAdditiveWeapon draws nothing.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        /// <summary>
        /// When facing is zero the previous flip is kept. A hit or frozen imp is tinted with
        /// deathColor, and a frozen one stops advancing frames.
        /// </summary>
        public override void Draw(SpriteBatch sb,GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {
            if (sprite.Animation == null) return;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            Color c = Color.White;
            if (isGettinHit||isFreezed) c = deathColor;  
            sprite.Animation.mustAnimate = true;
            if (isFreezed) sprite.Animation.mustAnimate = false;
            if(isEnemyActive) {
                if(isBlackHoled) {
                    // While being pulled into a black hole, the sprite shrinks by 0.005 and turns
                    // by one unit on each draw. The early return skips drawing the shot on those
                    // frames.
                    if (scale > 0) scale-=0.005f;
                    rotation ++;
                    sprite.Draw(gameTime,sb,position,rotation,scale,flip,c,isGameAnimatingSprites);
                    return;
                }
                if (isWinded) {
                    rotation ++;
                    // A blown imp spins about origin instead of the sprite's corner.
                    sprite.Draw(gameTime, sb, position, origin, rotation,1, flip, c, isGameAnimatingSprites); 
                }
                else sprite.Draw(gameTime, sb, position, 0, flip, c, isGameAnimatingSprites);
            }
            // The shot is drawn even after the imp itself stops being drawn, so a slime ball still
            // in flight stays visible.
            if (impShot.isActive) {
                impShot.sprite.PlayAnimation(slimeBallAnimation);
                impShot.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }
    }
}
