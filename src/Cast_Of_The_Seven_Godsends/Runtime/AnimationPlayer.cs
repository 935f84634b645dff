/*
 * Keeps per-sprite playback state for an Animation and draws its current frame, cut from a
 * horizontal strip, through SpriteBatch. PlayAnimation switches animations and resets the frame,
 * timer and done flag. The Draw variants and JustAnimateWithoutDrawing advance by elapsed game
 * time only when isGameAnimatingSprites is true, then DrawFrame picks the source rectangle.
 * Advance steps forward for normal drawing and backward for DrawInverseAnimation, wrapping or
 * holding at the end frame. With no Animation set, the draw methods return without drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Plays an Animation: a strip of square frames laid out horizontally.
    /// A value type, so that copying a sprite (Cinemation, ImageViewer) takes a snapshot of it.
    /// </summary>
    public struct AnimationPlayer
    {
        /// <summary>
        /// Compared by reference in PlayAnimation; ImageViewer overwrites it directly, which
        /// bypasses the reset.
        /// </summary>
        public Animation Animation;
        public int FrameIndex;
        // Seconds spent in the current frame.
        public float time;
        // A non-looping animation has reached its last frame.
        public bool bAnimationDone;

        #region Play

        public void PlayAnimation(Animation animation)
        {
            // Requesting the animation already playing does nothing, so PlayAnimation can be
            // called every frame without restarting from frame 0.
            if (Animation == animation)
                return;

            Animation = animation;
            FrameIndex = 0;
            time = 0.0f;
            bAnimationDone = false;
        }

        /// <summary>
        /// Keeps the frame moving for a sprite that is not drawn this update, so it stays in step
        /// with time.
        /// </summary>
        public void JustAnimateWithoutDrawing(Animation animation, GameTime gameTime, bool isGameAnimatingSprites)
        {
            PlayAnimation(animation);
            if (isGameAnimatingSprites)
                Advance(gameTime, 1);
        }

        void Advance(GameTime gameTime, int step)
        {
            // Skips animations flagged not to animate or with no frames; with FrameCount 0 the
            // clamp below would get a maximum of -1, below its minimum of 0, and throw.
            if (!Animation.mustAnimate || Animation.FrameCount < 1)
                return;

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Spends whole frame times from the accumulated time, so one slow update can step
            // several frames: with FrameTime 0.1, time 0.05 and 0.17 s elapsed, time becomes 0.22,
            // the loop runs twice and leaves 0.02. The FrameTime > 0 check prevents an endless
            // loop, and because the test is strict, time exactly equal to FrameTime waits for the
            // next update.
            while (time > Animation.FrameTime && Animation.FrameTime > 0)
            {
                time -= Animation.FrameTime;
                // The end frame depends on direction: the last index when stepping forward, index
                // 0 when stepping backward.
                int last = step > 0 ? Animation.FrameCount - 1 : 0;
                if (FrameIndex == last)
                {
                    // At the end frame a looping animation wraps to the other end; a non-looping
                    // one stays there while the loop keeps using up time.
                    if (Animation.IsLooping)
                        FrameIndex = step > 0 ? 0 : Animation.FrameCount - 1;
                }
                else
                    FrameIndex = Math.Clamp(FrameIndex + step, 0, Animation.FrameCount - 1);
            }
            // Recomputed on every advance and only ever true for non-looping animations sitting on
            // the end frame for the current direction.
            bAnimationDone = !Animation.IsLooping && FrameIndex == (step > 0 ? Animation.FrameCount - 1 : 0);
        }

        #endregion

        #region Draw

        /// <summary>
        /// The convenience overloads all forward to the Vector2-scale Draw, supplying a zero origin
        /// and a uniform scale where none is given.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            Draw(gameTime, spriteBatch, position, Vector2.Zero, rotation, Vector2.One, spriteEffects, color, isGameAnimatingSprites);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, float scale, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            Draw(gameTime, spriteBatch, position, Vector2.Zero, rotation, new Vector2(scale), spriteEffects, color, isGameAnimatingSprites);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Vector2 origin, float rotation, float scale, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            Draw(gameTime, spriteBatch, position, origin, rotation, new Vector2(scale), spriteEffects, color, isGameAnimatingSprites);
        }

        /// <summary>
        /// Makes the same call as the origin-and-float-scale Draw overload above.
        /// </summary>
        public void DrawRotating(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Vector2 origin, float rotation, float scale, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            Draw(gameTime, spriteBatch, position, origin, rotation, new Vector2(scale), spriteEffects, color, isGameAnimatingSprites);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Vector2 origin, float rotation, Vector2 scale, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            if (Animation == null)
                return;
            // Advancing before drawing means the drawn frame already includes this update's
            // elapsed time.
            if (isGameAnimatingSprites)
                Advance(gameTime, 1);
            DrawFrame(spriteBatch, position, origin, rotation, scale, spriteEffects, color);
        }

        // Runs the frames backwards.
        public void DrawInverseAnimation(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, float scale, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            if (Animation == null)
                return;
            // Steps backward toward frame 0; for a looping animation, frame 0 wraps to the last
            // frame.
            if (isGameAnimatingSprites)
                Advance(gameTime, -1);
            DrawFrame(spriteBatch, position, Vector2.Zero, rotation, new Vector2(scale), spriteEffects, color);
        }

        // A flattened copy of the current frame lying at the sprite's feet; height is the share of the frame height kept.
        public void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float height, SpriteEffects spriteEffects, Color color)
        {
            // This overload never advances the frame.
            DrawShadow(gameTime, spriteBatch, position, height, spriteEffects, color, false);
        }

        public void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float height, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            if (Animation == null)
                return;
            if (isGameAnimatingSprites)
                Advance(gameTime, 1);
            // Scaling y by height squashes the frame toward its top, so the position moves down by
            // the height removed to keep the bottom edge in place: FrameHeight 64 and height 0.25
            // give y + 48 and a 16-pixel shadow ending at y + 64.
            Vector2 feet = new Vector2(position.X, position.Y + Animation.FrameHeight * (1 - height));
            // Rotation is fixed at 0, and the tint is black at half the given alpha, so alpha 200
            // becomes 100.
            DrawFrame(spriteBatch, feet, Vector2.Zero, 0f, new Vector2(1, height), spriteEffects, new Color(0, 0, 0, color.A / 2));
        }

        // The whole texture as it is (HUD pieces that are not square strips), moved by offsetX pixels.
        public void DrawExactTexture(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, int offsetX, SpriteEffects spriteEffects, Color color, bool isGameAnimatingSprites)
        {
            if (Animation == null)
                return;
            // Draws the whole texture at scale 1 with no source rectangle and never advances the
            // frame, so gameTime and isGameAnimatingSprites go unused.
            spriteBatch.Draw(Animation.Texture, new Vector2(position.X + offsetX, position.Y), null, color, 0f, Vector2.Zero, 1f, spriteEffects, 0f);
        }

        void DrawFrame(SpriteBatch spriteBatch, Vector2 position, Vector2 origin, float rotation, Vector2 scale, SpriteEffects spriteEffects, Color color)
        {
            if (Animation.FrameCount < 1)
                return;
            // FrameIndex is public and ImageViewer sets it directly, so it is clamped into range
            // before use.
            int frame = Math.Clamp(FrameIndex, 0, Animation.FrameCount - 1);
            // Frames sit side by side starting at x 0: frame 2 of a strip with 64-pixel-wide
            // frames starts at x 128.
            Rectangle source = new Rectangle(frame * Animation.FrameWidth, 0, Animation.FrameWidth, Animation.FrameHeight);
            spriteBatch.Draw(Animation.Texture, position, source, color, rotation, origin, scale, spriteEffects, 0.0f);
        }

        #endregion
    }
}
