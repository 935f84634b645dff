/*
 * Golden statue obstacle whose two arms, Sx and Dx, swing on independent random timers. startUp
 * randomises each arm's interval and starting direction according to difficulty. Update hurts the
 * player and, through UpdateBulletCollision, stops bullets, but only while an arm's animation sits
 * on its last frame. Each timer expiry flips that arm's direction. Draw then plays the arm forward
 * for direction 1 and through DrawInverseAnimation for -1. Nothing in the class lets the statue
 * take damage.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Cast_Of_The_Seven_Godsends;

namespace Cast_Of_The_Seven_Godsends
{
    class StatueOro : Enemy
    {
        #region Fields      
        static Random n = new Random();
        public Animation mainAnimation;
        public Animation normalAnimation;
        public Animation shadowedAnimation;
        Animation armAnimation;
        AnimationPlayer sprite;
        AnimationPlayer spriteArmDx;
        AnimationPlayer spriteArmSx;
        Vector2 posArmDx;
        Vector2 posArmSx;
        float timerArmDx;
        float timerArmSx;
        float maxTimerArmDx;
        float maxTimerArmSx;
        SoundEffect bonkSound;
        SoundEffectInstance bonkSoundInstance;
        int armSxDir = 1;
        int armDxDir = 1;
        Rectangle collisionBoxSx;
        Rectangle collisionBoxDx;
        int minRandomTime = 1;
        int maxRandomTime = 5;
        #endregion

        #region Properties      
        /// <summary>
        /// Returns the left arm box as last computed by HitBoxSx; it is not recomputed here.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get { return collisionBoxSx; }
        }

        /// <summary>
        /// Rebuilds the field from posArmSx on every read: a 10x170 strip 120 right of and 40 below
        /// the arm position. HitBoxDx applies the same offsets to posArmDx.
        /// </summary>
        public Rectangle HitBoxSx
        {
            get {
                collisionBoxSx.X = (int)posArmSx.X + 120;
                collisionBoxSx.Y = (int)posArmSx.Y + 40;
                collisionBoxSx.Width = 10;
                collisionBoxSx.Height = 170;
                return collisionBoxSx; 
            }
        }

        public Rectangle HitBoxDx
        {
            get {
                collisionBoxDx.X = (int)posArmDx.X + 120;
                collisionBoxDx.Y = (int)posArmDx.Y + 40;
                collisionBoxDx.Width = 10;
                collisionBoxDx.Height = 170;
                return collisionBoxDx; 
            }
        }
        #endregion

        #region Constructor
        public StatueOro()
        { sprite = new AnimationPlayer();
            isInCycle = false; isGettinHit = false; isOstacolo = true; canBeChased = false;
        }
        #endregion

        #region Inherited Methods
        /// <summary>
        /// Both arm players share one armAnimation and start on frame 0. The body animation has
        /// mustAnimate set to false, so it stays on one image.
        /// </summary>
        public void LoadContent(ContentManager cm)
        {
            mainAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/StatuaOro/StatuaOro"), 1, false);
            shadowedAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/StatuaOro/StatuaOroSh"), 1, false);
            armAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/StatuaOro/ArmStatuaOro"), 0.06f, false);
            
            bonkSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/StatuaOro");
            bonkSoundInstance = bonkSound.CreateInstance();
            spriteArmDx.PlayAnimation(armAnimation); spriteArmSx.PlayAnimation(armAnimation); spriteArmDx.FrameIndex = 0; spriteArmSx.FrameIndex = 0;
            sprite.PlayAnimation(mainAnimation);
            sprite.Animation.mustAnimate = false;
            isOstacolo = true;
        } 
       
        public override void Unloadcontent(Game game)
        {
        }

        public override void Walk(GameTime gameTime)
        {
        }
        public override void ShutSounds()
        {
        }
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine,TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {           
        }
        /// <summary>
        /// Only bullets that cannot pass walls are checked, and only against an arm on its last
        /// frame. A bullet that hits plays its miss sound and is deactivated. Its miss animation is
        /// skipped only when the bullet is both magic and enemy-passable.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            foreach (Weapon bullet in lb)
            {
                if (!bullet.isWallPassable)
                {
                    if ((HitBoxSx.Intersects(bullet.HitBox) && spriteArmSx.FrameIndex == spriteArmSx.Animation.FrameCount - 1) ||
                        (HitBoxDx.Intersects(bullet.HitBox) && spriteArmDx.FrameIndex == spriteArmDx.Animation.FrameCount - 1))
                    {
                        if (!bullet.isMagicWeapon || !bullet.isEnemyPassable)
                            cine.Add(bullet.bulletMissAnimation, bullet.Position, bullet.sprite, facing, bullet.scale, Color.White, 0);
                        bullet.PlayMissSound(audio);
                        bullet.isActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Calls the base StartUp first, then clears status effects and boss flags.
        /// </summary>
        public void startUp(Difficulty difficulty)
        {
            StartUp();
            isFreezed = false; isFlamed = false; isWinded = false; isPoisoned = false;
            isBoss = false; isMidBoss = false; isBossBeaten = false;
            spriteArmDx.FrameIndex = 0; spriteArmSx.FrameIndex = 0;
            armDxDir = 1; armSxDir = 1; timerArmDx = 0; timerArmSx = 0; minRandomTime = 1;
            maxRandomTime = 5; 
            // At normal difficulty, Next(1,5) gives 1 to 4 plus a fraction, so intervals fall in
            // [1,5) seconds. At Hard or above, Next(0,2) gives 0 or 1 plus a fraction, so [0,2);
            // for example 0 + 0.1 = 0.1 before the floor below. The test relies on the enum's
            // ordering.
            if (difficulty >= Difficulty.Hard)
                maxRandomTime = 2;
            if (difficulty >= Difficulty.Hard)
                minRandomTime = 0;
            maxTimerArmDx = n.Next(minRandomTime, maxRandomTime) + (float)n.NextDouble(); maxTimerArmSx = n.Next(minRandomTime, maxRandomTime) + (float)n.NextDouble();
            // Update raises any interval below 0.5 to 0.5 on every frame, so this 0.25 floor only
            // matters if the first frame's elapsed time exceeds it.
            if (maxTimerArmSx <= 0.25f) maxTimerArmSx = 0.25f; if (maxTimerArmDx <= 0.25f) maxTimerArmDx = 0.25f;
            // Each arm has a one-in-two chance to start reversed, parked on its last frame, which
            // is the pose the hit tests react to.
            if (n.Next(2) == 0) { armSxDir = -1; spriteArmSx.FrameIndex = armAnimation.FrameCount - 1; }
            if (n.Next(2) == 0) { armDxDir = -1; spriteArmDx.FrameIndex = armAnimation.FrameCount - 1; }

        } 

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {            
            isWinded = false;
            // This test runs before the arm positions are refreshed below, so it uses boxes built
            // from the previous frame's positions. The isGettingHit and isInvincible checks skip a
            // player who is already hit or protected.
            if ((HitBoxSx.Intersects(kandar.HitBox) && spriteArmSx.FrameIndex == spriteArmSx.Animation.FrameCount - 1) ||
                (HitBoxDx.Intersects(kandar.HitBox) && spriteArmDx.FrameIndex == spriteArmDx.Animation.FrameCount - 1))
                if (!kandar.isGettingHit && !kandar.isInvincible)
                    kandar.isGettingHit = true;
            // The arms are pinned to the body each frame: the left one 132 to the left, the right
            // one 95 to the right, both 5 lower.
            posArmDx = position; posArmSx = position;
            posArmSx.X -= 132; posArmDx.X += 95;
            posArmSx.Y += 5; posArmDx.Y += 5;

            // Each timer counts seconds. On expiry it resets, flips its arm's direction and draws
            // a new interval from the same difficulty range.
            timerArmSx += (float)gameTime.ElapsedGameTime.TotalSeconds; timerArmDx += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timerArmSx > maxTimerArmSx)
            {
                timerArmSx = 0; armSxDir *= -1; maxTimerArmSx = n.Next(minRandomTime, maxRandomTime) + (float)n.NextDouble();
                // The bonk sound plays only when the player is within 300 horizontally and 200
                // vertically.
                if (Math.Abs(position.X - kandar.Position.X) < 300 && Math.Abs(position.Y - kandar.Position.Y) < 200)
                    audio.PlaySound(bonkSoundInstance);
            }
            if (timerArmDx > maxTimerArmDx)
            {
                timerArmDx = 0; armDxDir *= -1; maxTimerArmDx = n.Next(minRandomTime, maxRandomTime) + (float)n.NextDouble();
                if (Math.Abs(position.X - kandar.Position.X) < 300 && Math.Abs(position.Y - kandar.Position.Y) < 200)
                    audio.PlaySound(bonkSoundInstance);
            }
            if (maxTimerArmSx <= 0.5f) maxTimerArmSx = 0.5f; if (maxTimerArmDx <= 0.5f) maxTimerArmDx = 0.5f;

            // Clamps each arm's frame into [0, FrameCount-1], so the last-frame tests can still
            // match if drawing moved the index past either end.
            if (spriteArmSx.FrameIndex < 0) spriteArmSx.FrameIndex = 0; if (spriteArmSx.FrameIndex >= spriteArmSx.Animation.FrameCount) spriteArmSx.FrameIndex = spriteArmSx.Animation.FrameCount - 1;
            if (spriteArmDx.FrameIndex < 0) spriteArmDx.FrameIndex = 0; if (spriteArmDx.FrameIndex >= spriteArmDx.Animation.FrameCount) spriteArmDx.FrameIndex = spriteArmDx.Animation.FrameCount - 1;
            // Bullet blocking runs after the arm positions are refreshed, so it uses this frame's
            // boxes.
            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
        }

        public override void Attack()
        {
        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // The body is drawn without animating. The left arm is mirrored with FlipHorizontally,
            // and the right arm is drawn unflipped.
            sprite.Draw(gameTime, sb, position, 0, SpriteEffects.None, Color.White, false);
            if (armSxDir == 1)
                spriteArmSx.Draw(gameTime, sb, posArmSx, 0, SpriteEffects.FlipHorizontally, Color.White, isGameAnimatingSprites);
            else
                spriteArmSx.DrawInverseAnimation(gameTime, sb, posArmSx, 0, 1, SpriteEffects.FlipHorizontally, Color.White, isGameAnimatingSprites);

            if (armDxDir == 1)
                spriteArmDx.Draw(gameTime, sb, posArmDx, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            else
                spriteArmDx.DrawInverseAnimation(gameTime, sb, posArmDx, 0, 1, SpriteEffects.None, Color.White, isGameAnimatingSprites);
        }
        #endregion 
          
    }
}
