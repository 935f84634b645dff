/*
 * Runs a companion sprite that hovers and bobs at a point passed in each frame. After two seconds
 * of hovering it flies up and to the left past the camera's left edge, then flies back toward the
 * point. Once close enough, it adds a bonus to the level bonus manager at its own position. Update
 * drives this cycle through isPickingBonus and isReturning, and Deactivate clears both flags and
 * the timer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;

namespace Cast_Of_The_Seven_Godsends
{
    class FamiglioGazza
    {
        float oldY;
        /// <summary>
        /// Seconds spent hovering since the last outing, compared against maxTimeBeforeGoPickBonus.
        /// </summary>
        float timeBeforeGoPickBonus;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool isActive = false;
        public bool isPickingBonus;
        public bool isReturning;
        float startY = 0;
        float accelY = 0f;
        /// <summary>
        /// Sign of the bob step: -1 moves the sprite up relative to the target, and +1 moves it
        /// down.
        /// </summary>
        float dirFloatY = -1;
        float maxTimeBeforeGoPickBonus = 2;
        int facing = 0;
        SpriteEffects flip;

        Vector2 posShot = Vector2.Zero;

        Vector2 position;
        public AnimationPlayer sprite;
        public Animation AppearAnimation;
        Animation DisappearAnimation;
        Animation BreatheAnimation;

        public FamiglioGazza(ContentManager cm, Vector2 pos)
        {
            LoadContent(cm);
            position.X = pos.X;
            position.Y = pos.Y;
            sprite.PlayAnimation(BreatheAnimation);
            isActive = false;
        }

        private void LoadContent(ContentManager cm)
        {
            AppearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/GazzaLadra"), 0.12f, false);
            DisappearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/GazzaLadra"), 0.05f, false);
            BreatheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/GazzaLadra"), 0.1f, true);
        }

        public void Update(Vector2 pos, Vector2 cameraPos, int fac, LevelBonusManager levelBonus, GameTime gt)
        {
            if (isPickingBonus)
            {
                // Fixed steps per call, so the speed depends on the frame rate rather than on
                // elapsed time.
                position.X -= 20;
                position.Y -= 5;
                // Leaving 100 units past the camera's left edge ends the outing and starts the
                // return leg.
                if (position.X < cameraPos.X-100)
                {
                    isPickingBonus = false;
                    isReturning = true;
                }
            }
            else
            {
                if (isReturning)
                {
                    // Steps of 20 continue until within 50 horizontally. The +20 biases the
                    // direction test, so with pos.X=100 and position.X=115 the sprite still moves
                    // right.
                    if (Math.Abs((int)pos.X - (int)position.X) > 50) position.X += pos.X + 20 > position.X ? 20 : -20;
                    if (Math.Abs((int)pos.Y - (int)position.Y) > 100) position.Y += pos.Y > position.Y ? 10 : -10;
                    // The bonus is added once per cycle, because isReturning is cleared in the
                    // same step.
                    if (Math.Abs((int)pos.X - (int)position.X) <= 50 && Math.Abs((int)pos.Y - (int)position.Y) <= 100)
                    {
                        isReturning = false;
                        levelBonus.AddSferaPiccolaMonsterBonus(position);
                    }
                }
                else
                {
                    // Time only accumulates while hovering, so the outing and the return leg do
                    // not count.
                    timeBeforeGoPickBonus += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeGoPickBonus >= maxTimeBeforeGoPickBonus)
                    {
                        timeBeforeGoPickBonus = 0;
                        isPickingBonus = true;
                    }
                    else
                    {
                        position.X = pos.X;
                        // oldY carries the accumulated offset from the target. Each call adds
                        // dirFloatY*accelY to it, so the hover height drifts rather than sitting
                        // on pos.Y.
                        position.Y = pos.Y - oldY + (dirFloatY * accelY);
                        oldY = pos.Y - position.Y;
                        // At 60 fps accelY starts near 0.008 and grows by about 1.25 times per
                        // frame. It passes 5 after roughly 30 frames, then resets to startY, and
                        // the direction reverses.
                        accelY += ((float)gt.ElapsedGameTime.TotalSeconds / 2) + accelY / 4;
                        if (accelY > 5)
                        {
                            accelY = startY;
                            dirFloatY *= -1;
                        }
                        sprite.PlayAnimation(BreatheAnimation);
                        facing = fac;
                    }
                }
            }
        }

        public void Deactivate()
        {
            isActive = false;
            isPickingBonus = false;
            isReturning = false;
            timeBeforeGoPickBonus = 0;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites)
        {
            Color sColor = Color.White;
            // A facing of 0 keeps the previous flip.
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            sprite.Draw(gameTime, spriteBatch, position, 0f, 1f, flip, sColor, isGameAnimatingSprites);
        }

        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
        }

        public void DrawAdditiveWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
        }
    }
}
