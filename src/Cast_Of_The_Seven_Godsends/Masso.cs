/*
 * Drives a stone enemy that slides sideways at a random speed, falls at a constant rate and is
 * snapped back onto sloped ground tiles each frame. LoadContent must run first: it builds the two
 * particle systems and the filtered tile set that Update relies on, and Unloadcontent removes
 * those systems again. StartUp places and randomises the enemy for each spawn. Update emits
 * particles, moves the enemy, resolves ground contact, flags the player as hit on contact and
 * deactivates the enemy once it is far behind the player or too low. Draw renders the sprite and
 * hands camera matrices to the particle systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class Masso : Enemy
    {
        private float rotation = 0f;

        AnimationPlayer sprite;
        
        public Animation idleAnimation;

        /// <summary>
        /// Each system gets three particles per Update and the camera matrices in Draw.
        /// </summary>
        MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[2];

        /// <summary>
        /// Filled once in LoadContent; HandleCollisions tests only these tiles, not the grounds
        /// passed to Update.
        /// </summary>
        GroundTile[] groundLocal = null;

        Random n = new Random();

        #region speedVariables

        int directionY = 0;
        protected float limitMaxV = 0;
        protected float limitAccel = 0;
        protected float accelValue = 0;
        float accelerY = 0;

        #endregion

        #region propertyVariabiles

        public float scale { get { return 1; } }

        private Vector3 posParticle = new Vector3();
        private Vector2 leftFoot;
        private Vector2 rightFoot;
        /// <summary>
        /// Bottom-left corner of the collision box, that is position.X + 20 and position.Y + 104.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = this.CollisionBox.X;
                leftFoot.Y = this.CollisionBox.Y + 84;
                return leftFoot;
            }
        }
        /// <summary>
        /// Returns the same point as LeftFoot, so the tile range tests in HandleCollisions compare
        /// against a single X.
        /// </summary>
        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = this.CollisionBox.X;
                rightFoot.Y = this.CollisionBox.Y + 84;
                return rightFoot;
            }
        }

        /// <summary>
        /// 104 is the 20 px box offset plus the 84 px box height, so position.Y = groundY - 104
        /// puts the foot Y exactly on the ground line.
        /// </summary>
        public int Height
        {
            get
            {
                return 104;
            }
        }

        /// <summary>
        /// Rebuilt from position on every read: a fixed 84x84 square offset 20 px right and down.
        /// Rectangle is a struct, so callers get a copy.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 20;
                collisionBox.Y = (int)position.Y + 20;
                collisionBox.Width = 84;
                collisionBox.Height = 84;
                return collisionBox;
            }
        }

        Rectangle collisionBox = new Rectangle();

        /// <summary>
        /// Reused on every call and cleared at the start of HandleCollisions.
        /// </summary>
        List<GroundTile> grToCheck = new List<GroundTile>(10);

        #endregion

        /// <summary>
        /// Must run before Update or Draw; the particle systems are registered as game components
        /// so the game updates them.
        /// </summary>
        public void LoadContent(Game game, ContentManager cm, ref GroundTile[] ground)
        {
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Masso/Stone"), 0.08f, true);
            for (int a = 0; a < fireParticles.Length; a++)
            {
                fireParticles[a] = new MassoArmourParticleSystem(game, cm);
                fireParticles[a].Initialize();
                game.Components.Add(fireParticles[a]);
            }
            this.isInCycle = true;
            // Keeps only tiles whose right end lies past X 11000; tiles ending at or before that X
            // can never support this enemy.
            groundLocal = ground.Where(i => i.pointB.X > 11000).ToArray();
        }
        /// <summary>
        /// Reverses LoadContent: detaches each particle system from the game before releasing it.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            for (int a = 0; a < fireParticles.Length; a++)
            {
                game.Components.Remove(fireParticles[a]);
                fireParticles[a].unLoadParticleEffect();
                fireParticles[a].Dispose();
            }
        }

        public void StartUp(GameTime gt, Vector2 pos)
        {
            this.StartUp();
            this.isBoss = false;
            this.isMidBoss = false;
            this.isBossBeaten = false;
            this.isOstacolo = true;
            this.isFreezed = false;
            this.isFlamed = false;
            this.isWinded = false;
            this.isPoisoned = false;
            this.isSpawning = true;
            this.velocity.Y = 0f;
            // Seeds from the last frame's tick count, so enemies spawned on different frames
            // usually get different speeds.
            this.n = new Random((int)gt.ElapsedGameTime.Ticks);
            // Spawns ahead of and above the given point, farther on HiDef: pos (1000, 500) gives
            // (1600, 150), or (2000, -100) on HiDef.
            this.position.X = pos.X + 600 + (Art.isHiDef ? 400 : 0);
            this.position.Y = pos.Y - 350 - (Art.isHiDef ? 250 : 0);
            this.hitPoints = 20;
            this.facing = -1;
            this.direction = -1;
            // Random.Next excludes its upper bound, so speed is 350 to 649 px/s; accelValue below
            // is 0.001 to 0.004.
            this.speed = n.Next(350, 650);
            limitMaxV = n.Next(0, 5);
            limitAccel = n.Next(2, 5);
            accelValue = n.Next(1, 5) / 1000f;
            this.isInCycle = true;

        }
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            
        }
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        { 
        }

        public override void ShutSounds() { }

        /// <summary>
        /// Order matters: Walk and gravity move the enemy first, then HandleCollisions pulls it
        /// back onto a tile. Without that last step it would fall every frame.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isWinded = false;

            for (int a = 0; a < fireParticles.Length; a++)
            {
                // Three particles per system, stacked 30 px apart at Y offsets 50, 80 and 110.
                posParticle.X = position.X + 30;
                posParticle.Y = position.Y + 50;
                fireParticles[a].AddParticle(posParticle, Vector3.Zero);
                posParticle.Y += 30;
                fireParticles[a].AddParticle(posParticle, Vector3.Zero);
                posParticle.Y += 30;
                fireParticles[a].AddParticle(posParticle, Vector3.Zero);
            }

            rotation = 0.1f * direction;

            this.deathColor = Color.White;

            this.isGettinHit = false;
            this.Walk(gameTime);
            // Constant fall of 820 px/s, about 13.7 px per frame at 60 fps, well inside the 25 px
            // snap tolerance.
            this.position.Y += 820 * (float)gameTime.ElapsedGameTime.TotalSeconds;

            this.HandleCollisions(groundLocal);

            // A frozen enemy does not hurt the player.
            if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed)
                kandar.isGettingHit = true;


            // Turns off once the player is more than 800 px to its right or it has dropped below Y
            // 800.
            if (kandar.Position.X - position.X  > 800 || position.Y > 800)
            {
                isActive = false;
            }
        }

        public override void Walk(GameTime gameTime)
        {
            this.sprite.PlayAnimation(idleAnimation);
            // Per-frame displacement, signed by direction below; the idle animation is played
            // every step.
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            this.position.X += velocity.X * direction;
        }
        #region Traversing
        /// <summary>
        /// Clears isOnGround, keeps the tiles under the foot, then snaps the enemy onto the first
        /// tile whose surface is within 25 px of the foot.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;
            for (int a = 0; a < grToCheck.Count; a++)
            {
                grToCheck[a] = null;
            }
            grToCheck.Clear();
            for (int i = 0; i < ground.Length; i++)
            {
                GroundTile tileToCheck = ground[i];
                // Tiles flagged isKillingPlayer are ignored, so the enemy falls through them.
                if (!tileToCheck.isKillingPlayer
                    &&
                    ((tileToCheck.pointA.X >= this.LeftFoot.X && tileToCheck.pointA.X <= this.RightFoot.X) ||
                    (tileToCheck.pointA.X <= this.LeftFoot.X && tileToCheck.pointB.X >= this.RightFoot.X) ||
                    (tileToCheck.pointB.X <= this.RightFoot.X && tileToCheck.pointB.X >= this.LeftFoot.X)))
                    grToCheck.Add(tileToCheck);
                tileToCheck = null;
            }
            foreach (GroundTile tileToCheck in grToCheck)
            {
                // Slope in Y per X. For A (11000, 600) and B (11400, 500) it is -0.25, so at foot
                // X 11200 the surface Y is 600 - 50 = 550.
                float coefficent = (tileToCheck.pointB.Y - tileToCheck.pointA.Y) / (tileToCheck.pointB.X - tileToCheck.pointA.X);
                // The two halves together accept a foot Y within 25 px above or below the rounded
                // surface Y. In the example a foot at 560 passes.
                if (this.LeftFoot.Y >= (float)Math.Round(tileToCheck.pointA.Y + coefficent * (this.LeftFoot.X - tileToCheck.pointA.X)) && this.LeftFoot.Y <= (float)Math.Round(tileToCheck.pointA.Y + coefficent * (this.LeftFoot.X - tileToCheck.pointA.X)) + 25
                    || this.LeftFoot.Y <= (float)Math.Round(tileToCheck.pointA.Y + coefficent * (this.LeftFoot.X - tileToCheck.pointA.X)) && this.LeftFoot.Y >= (float)Math.Round(tileToCheck.pointA.Y + coefficent * (this.LeftFoot.X - tileToCheck.pointA.X))- 25)
                {
                    // Accepts a foot span that crosses the tile's left end only on gentle slopes
                    // (|slope| <= 0.5), one that crosses its right end, or one that lies inside
                    // the tile.
                    if ((this.LeftFoot.X < tileToCheck.pointA.X &&
                        (Math.Abs(coefficent) <= 0.5f) &&
                        this.RightFoot.X > tileToCheck.pointA.X &&
                        this.RightFoot.X <= tileToCheck.pointB.X)
                        ||
                        (this.LeftFoot.X >= tileToCheck.pointA.X &&
                        this.LeftFoot.X <= tileToCheck.pointB.X &&
                        this.RightFoot.X >= tileToCheck.pointB.X)
                        ||
                        (this.LeftFoot.X >= tileToCheck.pointA.X &&
                        this.RightFoot.X <= tileToCheck.pointB.X))
                    {
                        this.Velocity = new Vector2(velocity.X, 0);
                        // Puts the foot on the unrounded surface line; in the example position.Y
                        // becomes 550 - 104 = 446.
                        this.position = new Vector2(position.X, tileToCheck.pointA.Y + coefficent * (this.LeftFoot.X - tileToCheck.pointA.X) - this.Height);
                        // On flat tiles the Y is set straight from pointA, without the slope term.
                        if (tileToCheck.pointA.Y == tileToCheck.pointB.Y)
                           this.position.Y = tileToCheck.pointA.Y -  this.Height;
                        // In screen coordinates A.Y >= B.Y means the tile is flat or rises to the
                        // right. Such tiles, and any tile starting left of X 12500, send the enemy
                        // left; only descending tiles farther right send it right.
                        if (tileToCheck.pointA.Y >= tileToCheck.pointB.Y || tileToCheck.pointA.X < 12500)
                            direction = -1;
                        else
                            direction = 1;
                        isOnGround = true;
                        // Only the first matching tile is used.
                        break;
                    }
                }
            }
        }
        #endregion

        public override void Attack() { }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {

        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) 
        {
            // Nothing is drawn until Walk has played an animation on the sprite.
            if (sprite.Animation == null)
                return;
            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            Color color = Color.White;
            if (isGettinHit || isFreezed)
                color = deathColor;
            // A frozen enemy is drawn still, at scale 1 and tinted with deathColor.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0, 1, flip, color, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;

                // Update resets deathColor to White each frame, so a White tint turns Orange here;
                // only an Orange tint becomes White.
                if (color == Color.Orange)
                    color = Color.White;
                else
                    color = Color.Orange;

                sprite.Draw(gameTime, sb, position, 0, scale, flip, color, isGameAnimatingSprites);

                GraphicsDevice graph = sb.GraphicsDevice;
                // The camera offset and a viewport-sized orthographic projection with Y pointing
                // down match sprite coordinates. They are only refreshed while the enemy is not
                // frozen.
                var transformationMat = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0f);
                var projectionMat = Matrix.CreateOrthographicOffCenter((float)0, (float)(graph.Viewport.Width), (float)(graph.Viewport.Height), (float)0, 0f, 1000f);
                for (int a = 0; a < fireParticles.Length; a++)
                    fireParticles[a].SetCamera(transformationMat, projectionMat);
            }
        }
    }
}
