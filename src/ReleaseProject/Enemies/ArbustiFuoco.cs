/*
 * Drives a falling burning-log hazard. startUp drops it at a random spot above a given point, with
 * a speed set by difficulty. Update moves it each frame, hurts the player on contact with its
 * lower edge, takes weapon hits and deactivates it. Draw tints and spins it according to its
 * state. LoadContent must run before Update or Draw, since both play fallAnimation and death hands
 * breakAnimation to the cinematic list. While winded, the log is pushed sideways and upward
 * instead of falling, and weapon hits and death are not checked.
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
    /// Questo è l'arbusto di fuoco da far cadere nella foresta, vivo di vita propria
    /// </summary>
    class ArbustiFuoco : Enemy
    {
        /// <summary>
        /// Plays fallAnimation from Update; its frame index also gates contact damage while
        /// spawning.
        /// </summary>
        AnimationPlayer sprite;
        /// <summary>
        /// Extra downward speed that grows by 0.06 on each non-winded Update and is added to speed;
        /// startUp resets it to zero.
        /// </summary>
        float acceleration;


        public Animation fallAnimation;
        public Animation breakAnimation;

        public ArbustiFuoco()
        {
            sprite = new AnimationPlayer();
            isInCycle = true;
            isGettinHit = false;
        }

        /// <summary>
        /// Resets every status flag and places the log at random above Position; e.g. Position.Y
        /// 1000 with a roll of 400 gives Y = 1000 - 1000 = 0. Facing picks the side of the
        /// horizontal offset.
        /// </summary>
        public void startUp(Vector2 Position, int facing, Random n, Difficulty difficult)
        {
            StartUp();

            isBoss = false; isMidBoss = false; isBossBeaten = false;

            rotation = 0;

            // A single point, so any hit of damage 1 or more, or any freezing hit, brings it to
            // zero.
            hitPoints = 1.0f;

            position.Y = Position.Y - (600 + n.Next(300, 500));

            position.X = Position.X + n.Next(0, 1000) * facing;

            // Left of X 26500 the log is pushed a further 0 to 999 pixels right.
            if (position.X < 26500)
            {
                position.X += n.Next(1000);
            }

            isSpawning = false;

            acceleration = 0;
            // Normal rolls 300 to 399, Easy replaces it with 200 to 299 and Hard with 350 to 399,
            // in pixels per second since Update scales it by elapsed seconds.
            speed = n.Next(300, 400);
            if (difficult == Difficulty.Easy) speed = n.Next(200, 300);
            if (difficult == Difficulty.Hard) speed = n.Next(350, 400);


            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

        }

        public void LoadContent(ContentManager cm)
        {
            LoadAnimations(cm);
           
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/TronchiFuoco/TroncoDiFuoco"), 0.05f, true);
            breakAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/TronchiFuoco/TroncoDiFuocoDeath"), 0.08f, false);


        }

        public override Rectangle CollisionBox
        {
            get
            {
                // Box that weapons must touch to hit the log.
                return new Rectangle((int)position.X + 25 , (int)position.Y + 60, 130, 40);
            }
        }
   


        /// <summary>
        /// Only the bottom 20 pixels of the weapon box, so the player is hurt only by the lower
        /// edge of the log.
        /// </summary>
        private Rectangle CollisionBoxDamageKandar
        {
            get
            {
                return new Rectangle((int)position.X + 25, (int)position.Y + 80, 130, 20);
            }
        }

        float rotation = 0;
        /// <summary>
        /// Pivot for the spin drawn while winded.
        /// </summary>
        Vector2 origin = new Vector2(91, 95);
        

        public override void Unloadcontent(Game game)
        {
        }

        public override void Walk(GameTime gameTime)
        {

        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {

        }
        public override void ShutSounds()
        {

        }
        /// <summary>
        /// Every active, ready weapon touching the log is spent unless passable and subtracts its
        /// damage, plus 10 if it freezes. Non-freezing hits with positive damage show a red popup
        /// of ten times the damage, so damage 0.5 prints "-5". deathColor records whether the last
        /// hit froze the log, for the break animation and the frozen tint.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            foreach (Weapon b in lb)
            {
                if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox))
                {

                    if (!b.isEnemyPassable) b.isActive = false;


                    hitPoints -= b.damage;
                    if (b.mustFreeze) hitPoints -= 10;


                    cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);

                    b.PlayHitSound(audio);

                    if (!b.mustFreeze)
                    {
                    
                        sHit.Clear(); sHit.Append("-" + (int)(b.damage*10));
                        if (b.damage>0) txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5, Color.Red, true, b.facing, true);
                    }

                    deathColor = Color.White;
                    if (b.mustFreeze)
                    {
                        deathColor.R = 50; deathColor.G = 250; deathColor.B = 250;
                    }


                }
            }

        }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            sprite.PlayAnimation(fallAnimation);
            if (isWinded)
            {
                // Winded logs move 20 pixels per update along facing and rise 10, leaving play
                // once 1500 pixels away horizontally from the player.
                position.X += 20 * facing;
                position.Y += -10;


                if (Math.Abs(kandar.Position.X - position.X) > 1500)
                    isActive = false;
            }
            else
            {
                // Acceleration grows per call, not per second, so after 100 updates it adds 6
                // pixels per second to speed.
                acceleration += 0.06f;
                position.Y += (float)gameTime.ElapsedGameTime.TotalSeconds * (speed + acceleration);

                // The log leaves play once it is 700 pixels below the player.
                if (position.Y > kandar.Position.Y + 700) isActive = false;

                // While spawning, contact only counts after frame 4; frozen logs never hurt. This
                // only raises the player's hit flag and leaves it alone if already raised.
                if (CollisionBoxDamageKandar.Intersects(kandar.HitBox) && (!isSpawning || (isSpawning && sprite.FrameIndex > 4)) && !isFreezed)
                {
                    if (!kandar.isGettingHit)
                    { 
                        kandar.isGettingHit = true;
                    }
                }


            if (hitPoints <= 0.0f)
            {

                    // Ten points, doubled to 20 when the player has hasQuadrifoglio.
                    kandar.scorePoints += 10 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                cine.Add(breakAnimation, position, Vector2.Zero, sprite, 1, 1, deathColor, 0);
                isActive = false;
            }

            // Weapons can only hit once the log is less than 350 pixels above the player or lower;
            // e.g. with the player at Y 1000, the log's Y must exceed 650.
            if (position.Y > kandar.Position.Y - 350)
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
        }
        }

        public override void Attack()
        {
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Rendering goes through Draw, so while winded each call here also advances rotation.
            Draw(sb, gameTime,cameraPosition, isGameAnimatingSprites);
        }
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            Color c;
            // Spawning logs are drawn grey at full alpha, since Color.Aqua is opaque.
            if (isSpawning) c = new Color(147, 147, 147, (int)Color.Aqua.A);
            else
                c = Color.White;

            // Hit or frozen logs take deathColor, which is cyan after a freezing hit.
            if (isGettinHit || isFreezed)
                c = deathColor;


            if (isFreezed)
            {
                // Stops the frame advance so a frozen log holds its pose, drawn unrotated.
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0, SpriteEffects.None, c, isGameAnimatingSprites);

            }
            else
            {
                if (isWinded)
                {
                    // Adds 0.85 radians per draw and spins about origin at a slight scale of 1.01.
                    rotation += 0.85f;
                    sprite.Draw(gameTime, sb, position, origin, rotation, 1.01f, SpriteEffects.None, c, isGameAnimatingSprites);
                }
                else
                    sprite.Draw(gameTime, sb, position, rotation, SpriteEffects.None, c, isGameAnimatingSprites);
            }

        }

    }
}
