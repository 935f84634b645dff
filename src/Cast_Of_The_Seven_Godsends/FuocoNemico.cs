/*
 * A fire obstacle that stays hidden until the player, past X 19150, touches a trigger rectangle,
 * then waits idleToStart seconds, drops onto sloped ground and crawls sideways. It grows from
 * small to medium to big as its move count rises. LoadContent must run before startUp: startUp
 * plays the small animation, and HandleCollisions searches the tile list that LoadContent filters.
 * Update drives every change, swapping animation and collision box by Size and flagging the player
 * as hit on overlap. Once fully grown and idle for maxTimeBeforeBackSmall seconds, it either
 * deactivates or shrinks, depending on idn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Cast_Of_The_Seven_Godsends;
namespace Cast_Of_The_Seven_Godsends.Enemies
{
    class FuocoNemico : Enemy
    {
        public Animation smallFireAnimation;
        public Animation mediumFireAnimation;
        public Animation bigFireAnimation;
        public AnimationPlayer sprite;
        #region Range

        /// <summary>
        /// Counts seconds only while Size is 2 and moveX has reached maxMovesX; at 10 seconds the
        /// end-of-run branch in Update fires.
        /// </summary>
        float timeBeforeBackSmall = 0;
        float maxTimeBeforeBackSmall = 10;
        private int idn;
        /// <summary>
        /// Update decrements this by frame time only after activation; while it is above zero,
        /// Draw, DrawAdditiveWeapon and hasAdditiveWeapons all stay off.
        /// </summary>
        public float idleToStart; // tempo prima di far partire il fuoco

        #endregion

        #region Sound

        SoundEffect bornSound;
        SoundEffectInstance bornSoundInstance;

        #endregion

        #region Physics

        public int Height
        {
            get { return 245; }
        }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Set by startUp; once the player's hit box intersects it, isActivated latches and the
        /// fire runs to the end.
        /// </summary>
        public Rectangle kandarPosWhereStartChase = new Rectangle();
        /// <summary>
        /// Counts Walk calls, which is frames moved and not pixels, and also sets the growth
        /// thresholds. With 90, Size becomes 1 for moveX 31 to 44 and 2 from 46 on; at exactly 45
        /// neither branch runs.
        /// </summary>
        public int maxMovesX;
        public int maxMovesY;

        int moveX;
        SpriteEffects flip;
        bool canDraw = false;
        bool isActivated = false;

        /// <summary>
        /// Size 1 selects the short 90x80 box near the feet; any other value, including the 0 set
        /// by startUp, selects the 100x150 box.
        /// </summary>
        int Size;
        /// <summary>
        /// Rectangle is a struct, so these cached fields are overwritten and returned as copies on
        /// every CollisionBox read.
        /// </summary>
        Rectangle collisionSize1 = new Rectangle();
        Rectangle collisionSizeElse = new Rectangle();
        public override Rectangle CollisionBox
        {
            get
            {
                if (Size == 1) // piccolo
                {
                    collisionSize1.X = (int)position.X + 80;
                    collisionSize1.Y = (int)position.Y + 200;
                    collisionSize1.Width = 90;
                    collisionSize1.Height = 80;
                    return collisionSize1;
                }
                collisionSizeElse.X = (int)position.X + 80;
                collisionSizeElse.Y = (int)position.Y + 114;
                collisionSizeElse.Width = 100;
                collisionSizeElse.Height = 150;
                return collisionSizeElse;
            }
        }

        public Vector2 leftFoot = new Vector2();
        public Vector2 rightFoot = new Vector2();
        /// <summary>
        /// The feet sit Height (245) below position, 80 pixels apart; HandleCollisions uses this
        /// span to pick and test tiles.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = position.X + 60;
                leftFoot.Y = position.Y + Height;
                return leftFoot;
            }
        }

        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = position.X + 60 + 80f;
                rightFoot.Y = position.Y + Height;
                return rightFoot;
            }
        }
        #endregion


        private GroundTile[] groundLocal;
        private bool hasSounded = false;
        private Difficulty difficulty;
        public FuocoNemico()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;
        }
        public void LoadContent(ContentManager cm, ref GroundTile[] ground)
        {
            smallFireAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fiamme/fiammePiccole"), 0.14f, true);
            mediumFireAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fiamme/fiammeMedie"), 0.14f, true);
            bigFireAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fiamme/fiammeGrandi"), 0.14f, true);
            // Keeps only tiles whose start X lies in [20352, 26800); HandleCollisions searches
            // this list rather than its own argument.
            groundLocal = ground.Where(i => i.pointA.X >= 20352 && i.pointA.X < 26800).ToArray();

            bornSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/fuocoNemico");
            bornSoundInstance = bornSound.CreateInstance();
        }

        public override void Unloadcontent(Game game)
        {

        }

        public override void ShutSounds()
        {

        }

        /// <summary>
        /// Resets the fire for reuse. It does not touch idleToStart, maxMovesX or direction, so
        /// those must be set separately.
        /// </summary>
        public void startUp(Rectangle pos, int id, Difficulty diff)
        {
            hasSounded = false;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isOstacolo = true;
            difficulty = diff;
            sprite.PlayAnimation(smallFireAnimation);
            kandarPosWhereStartChase = pos;
            isActive = true;
            isActivated = false;
            isGettinHit = false;
            isSpawning = true; // permette di ripulire automaticamente i nemici morti
            moveX = 0;
            Size = 0; // piccolo
            canDraw = false;
            idn = id;

            timeBeforeBackSmall = 0;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
        }

        public override void Update(GameTime gameTime, List<Weapon> lb, // visto successive hit sui nemici da parte dello stesso bullet
            ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isBleeding = false;
            isWinded = false;
            float elapsedTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Timer runs only when fully grown and stopped.
            if (Size == 2 && moveX >= maxMovesX)
                timeBeforeBackSmall += elapsedTimeSeconds;
            if (timeBeforeBackSmall >= maxTimeBeforeBackSmall)
            {
                // Only ids divisible by 3 (0, 3, 6 and so on) survive and drop back to the medium
                // animation. The rest deactivate and stop updating this frame. The timer is not
                // reset, so this branch repeats each frame.
                if (idn % 3 != 0)
                {
                    isActive = false;
                    return;
                }
                Size = 1; // piccolo
                sprite.PlayAnimation(mediumFireAnimation);
            }
            // Contact only counts once the fire is visible; armourWear 3 makes the player immune.
            if (canDraw)
            {
                if (CollisionBox.Intersects(kandar.HitBox))
                    if (kandar.armourWear != 3)
                        kandar.isGettingHit = true;
            }

            // After the last move, growth and movement are skipped, so the fire stays in place at
            // its final size.
            if (moveX >= maxMovesX)
            {
                return;
            }

            if (moveX > maxMovesX / 3 && moveX < maxMovesX / 2) // diventa più grande overtime
            {
                Size = 1; // piccolo
                sprite.PlayAnimation(mediumFireAnimation);
               
            }
            else if (moveX > maxMovesX / 2)
            {
                Size = 2; // grande
                sprite.PlayAnimation(bigFireAnimation);
            }
            int speedMove = 400;
            // Activation needs both the X threshold and trigger contact. The latch lets the fire
            // keep going after the player leaves the trigger.
            if (kandar.Position.X > 19150)
            {
                if (kandar.HitBox.Intersects(kandarPosWhereStartChase) || isActivated) // kandar ha oltrepassato la prima collona
                {
                    isActivated = true; // una volta che parte va fino in fondo alla massim distanza
                    if (idleToStart > 0)
                        idleToStart -= elapsedTimeSeconds;
                    else
                    {
                        canDraw = true; // disegna il fuoco
                        // Ground must be resolved first, because isOnGround decides below whether
                        // the fire falls or walks.
                        HandleCollisions(grounds);

                        if (!isOnGround)
                        {
                            // Falls 10 pixels per frame until a tile is found. moveX does not
                            // advance while airborne, so growth waits for landing.
                            position.Y += 10; // se partisse troppo alto tipo a metà dello schermo
                        }
                        else
                        {
                            if (moveX < maxMovesX)
                                Walk(gameTime, speedMove);
                        }
                        // Plays once per startUp, when the fire first becomes visible.
                        if (!hasSounded)
                        {
                            hasSounded = true;
                            audio.PlaySound(bornSoundInstance);
                        }
                    }

                }
            }
        }

        public override void Attack()
        {
           
        }

        public override void Walk(GameTime gameTime)
        {

        }

        public void Walk(GameTime gameTime, int speed)
        {
            // The sign of direction sets left or right. At 400 px/s and 1/60 s frames, each call
            // moves about 6.67 pixels, so 90 moves cover about 600 pixels.
            position.X += speed * direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
            moveX++;
        }

        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;
            // A tile matches if it starts inside the foot span, covers the whole span, or ends
            // inside it.
            var groundToMeasure = groundLocal.Where(u => (u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) ||
                                                        (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X) ||
                                                        (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X));
            float m;
            foreach (GroundTile t in groundToMeasure)
            {
                // Slope of the tile line. A tile from (0,500) to (100,450) gives m = -0.5.
                m = (t.pointB.Y - t.pointA.Y) / (t.pointB.X - t.pointA.X);

                // Accepts the left foot if it is within 15 pixels above or below the tile line's
                // rounded height at the left foot's X.
                if ((LeftFoot.Y >= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X)) && LeftFoot.Y <= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X)) + 15) || (LeftFoot.Y <= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X)) && LeftFoot.Y >= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X)) - 15))
                {
                    // There are three horizontal fits. The left foot can be before the tile start
                    // only on a gentle slope (|m| at most 0.5) with the right foot inside.
                    // Otherwise the left foot is inside and the right foot past the end, or both
                    // feet are inside.
                    if ((LeftFoot.X < t.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > t.pointA.X && RightFoot.X <= t.pointB.X) ||
                                     (LeftFoot.X >= t.pointA.X && LeftFoot.X <= t.pointB.X && RightFoot.X >= t.pointB.X) ||
                                     (LeftFoot.X >= t.pointA.X && RightFoot.X <= t.pointB.X))
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        // Snaps the feet onto the line at the left foot's X. For a tile
                        // (20400,600)-(20500,550) and left foot X 20450, m is -0.5, the line Y is
                        // 575 and position.Y becomes 330. Flat tiles then use pointA.Y directly.
                        Position = new Vector2(Position.X, t.pointA.Y + m * (LeftFoot.X - t.pointA.X) - Height);
                        if(t.pointA.Y == t.pointB.Y)
                            position.Y = t.pointA.Y - Height;
                        isOnGround = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reports the extra draw pass only when the fire is visible, matching the condition in
        /// DrawAdditiveWeapon.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            if (idleToStart <= 0 && canDraw == true)
                return true;
            return false;
        }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (idleToStart <= 0 && canDraw == true)
            {
                // A facing of zero keeps the previous flip.
                if (facing < 0)
                    flip = SpriteEffects.FlipHorizontally;
                else if (facing > 0)
                    flip = SpriteEffects.None;
                Color tintColor = Color.White;
                // Set on every draw so the frames keep advancing.
                sprite.Animation.mustAnimate = true;
                sprite.Draw(gameTime, sb, position, 0f, flip, tintColor, isGameAnimatingSprites);
            }
        }

        /// <summary>
        /// Uses the same visibility rule and drawing as DrawAdditiveWeapon.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (idleToStart <= 0 && canDraw == true)
            {
                if (facing < 0)
                    flip = SpriteEffects.FlipHorizontally;
                else if (facing > 0)
                    flip = SpriteEffects.None;
                Color tintColor = Color.White;
                sprite.Animation.mustAnimate = true;
                sprite.Draw(gameTime, sb, position, 0f, flip, tintColor, isGameAnimatingSprites);
            }
        }
    }
}
