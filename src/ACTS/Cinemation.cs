/*
 * Plays short one-shot animations from a fixed pool of 50 reusable entries. Add and AddFirstPlan
 * take the first free entry from animationOffList, fill it, reset its player to frame 0 and move
 * it to animationList. When no entry is free, the request is dropped. Update must run each frame:
 * it returns entries that reached their last frame, or were deactivated, to the free list and
 * keeps the rest playing. Draw renders back-layer entries and DrawFront renders front-layer ones,
 * so the two calls can sit at different points in the draw order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    class Cinemation
    {
        /// <summary>
        /// This is a field kept across entries, so an entry whose facing is zero is drawn with
        /// whatever flip the previous entry or call left.
        /// </summary>
        SpriteEffects flip;  
        /// <summary>
        /// Entries currently playing; while an entry is here it is absent from animationOffList.
        /// </summary>
        public List<AnimationStruct> animationList;
        /// <summary>
        /// Free entries; it starts with 50 and is the only source of entries, so at most 50
        /// animations play at once.
        /// </summary>
        public List<AnimationStruct> animationOffList;

        /// <summary>
        /// One pooled slot; being a class, the same object moves between the two lists and is
        /// refilled rather than reallocated.
        /// </summary>
        public class AnimationStruct
        {
            public Animation animation;
            public AnimationPlayer sprite;
            public Vector2 position;
            public Vector2 origin;
            /// <summary>
            /// Only the sign matters: negative flips horizontally, positive draws unflipped.
            /// </summary>
            public int facing;
            public bool isActive;
            public Color color;
            public float scale;
            public float rotation;
            /// <summary>
            /// Chooses whether Draw or DrawFront renders this entry.
            /// </summary>
            public bool isFrontLevel = false;
        }

        public Cinemation()
        {
            
            animationList = new List<AnimationStruct>(50);
            animationOffList = new List<AnimationStruct>(50);
            // Pre-fills the pool so adding an animation during play allocates no new entry.
            for (int i = 0; i < 50; i++)
            {
                animationOffList.Add(new AnimationStruct());
            }
        }

        /// <summary>
        /// Works like the seven-argument Add, but marks the entry for DrawFront instead of Draw.
        /// </summary>
        public void AddFirstPlan(Animation animation, Vector2 position, AnimationPlayer sprite, int facing, float scale, Color color, float rotation)
        {
            // With the pool empty the call is silently ignored, as is a null animation below.
            if (animationOffList.Count > 0)
            {
                if (animation != null)
                {
                    animationOffList[0].isFrontLevel = true;
                    animationOffList[0].animation = animation;
                    animationOffList[0].position = position;
                    animationOffList[0].facing = facing;
                    animationOffList[0].sprite = sprite;
                    animationOffList[0].isActive = true;
                    // Restarts the player so the one-shot runs from its first frame.
                    animationOffList[0].sprite.FrameIndex = 0;
                    animationOffList[0].color = color;
                    animationOffList[0].scale = scale;
                    animationOffList[0].rotation = rotation;
                    // The origin is set to the frame centre so position, rotation and scale act
                    // about the middle; a 64 by 48 frame gives origin (32, 24).
                    animationOffList[0].origin.X = animationOffList[0].animation.FrameWidth / 2;
                    animationOffList[0].origin.Y = animationOffList[0].animation.FrameHeight / 2;
                    animationList.Add(animationOffList[0]);
                    // Remove drops the first matching reference, which is the slot just moved to
                    // animationList.
                    animationOffList.Remove(animationOffList[0]);
                }
            }
        }

        public void Add(Animation animation, Vector2 position, AnimationPlayer sprite, int facing, float scale, Color color, float rotation)
        {
            if (animationOffList.Count > 0)
            {
                if (animation != null)
                {
                animationOffList[0].isFrontLevel = false;
                animationOffList[0].animation = animation;
                animationOffList[0].position = position;
                animationOffList[0].facing = facing;
                animationOffList[0].sprite = sprite;
                animationOffList[0].isActive = true;
                animationOffList[0].sprite.FrameIndex = 0;
                animationOffList[0].color = color;
                animationOffList[0].scale = scale;
                animationOffList[0].rotation = rotation;
                animationOffList[0].origin.X = animationOffList[0].animation.FrameWidth / 2;
                animationOffList[0].origin.Y = animationOffList[0].animation.FrameHeight / 2;
                animationList.Add(animationOffList[0]);
                animationOffList.Remove(animationOffList[0]);
                }
            }
        }

        /// <summary>
        /// Takes the caller's origin instead of the frame centre.
        /// </summary>
        public void Add(Animation animation, Vector2 position, Vector2 origin, AnimationPlayer sprite, int facing, float scale, Color color, float rotation)
        {
            if (animationOffList.Count > 0)
            {
                animationOffList[0].isFrontLevel = false;
                animationOffList[0].animation = animation;
                animationOffList[0].position = position;
                animationOffList[0].facing = facing;
                animationOffList[0].sprite = sprite;
                animationOffList[0].isActive = true;
                animationOffList[0].sprite.FrameIndex = 0;
                animationOffList[0].color = color;
                animationOffList[0].scale = scale;
                animationOffList[0].rotation = rotation;
                animationOffList[0].origin = origin;
                animationList.Add(animationOffList[0]);
                animationOffList.Remove(animationOffList[0]);
            }
        }

        /// <summary>
        /// These shorter overloads fill in rotation 0, and where omitted scale 1 and Color.White.
        /// </summary>
        public void Add(Animation animation, Vector2 position, AnimationPlayer sprite, int facing, float scale, Color color)
        {
            Add(animation, position, sprite, facing, scale, color, 0f);
        }

        public void Add(Animation animation, Vector2 position, Vector2 origin, AnimationPlayer sprite, int facing, float scale, Color color)
        {
            Add(animation, position, origin, sprite, facing, scale, color, 0f);
        }

        public void Add(Animation animation, Vector2 position, AnimationPlayer sprite, int facing, float scale)
        {
            Add(animation, position, sprite, facing, scale, Color.White, 0f);
        }

        public void Add(Animation animation, Vector2 position, AnimationPlayer sprite, int facing)
        {
            Add(animation, position, sprite, facing, 1f, Color.White, 0f);
        }

        /// <summary>
        /// Deactivates every playing entry and lets Update return all of them to the free list,
        /// leaving animationList empty.
        /// </summary>
        public void SetUp()
        {
            foreach (AnimationStruct animationOBJ in animationList)
                animationOBJ.isActive = false;

            Update();
        }

        public void Update()
        {
            foreach (AnimationStruct animationOBJ in animationList)
            {
                // An entry finishes once its player shows the final frame; with FrameCount 8, that
                // is FrameIndex 7.
                if (animationOBJ.sprite.FrameIndex == animationOBJ.animation.FrameCount - 1 || !animationOBJ.isActive)
                {
                    animationOBJ.isFrontLevel = false;
                    // The entry is returned to the pool here, but removed from animationList only
                    // in the loop below, since a foreach cannot modify the list it walks.
                    animationOffList.Add(animationOBJ);
                    animationOBJ.isActive = false;
                }
                else
                {
                    // Otherwise the player is given this entry's animation again on each Update.
                    animationOBJ.sprite.PlayAnimation(animationOBJ.animation);
                }
            }

            // Walks backward so RemoveAt does not shift entries not yet checked.
            for (int i = animationList.Count - 1; i >= 0; i--)
            {
                if (P(animationList[i]))
                    animationList.RemoveAt(i);
            }
        }

        public void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            foreach (AnimationStruct animationOBJ in animationList)
            {
                if (animationOBJ.facing < 0) flip = SpriteEffects.FlipHorizontally;
                else if (animationOBJ.facing > 0) flip = SpriteEffects.None;

                // Skips entries whose player has no animation, and front-layer entries, which
                // DrawFront handles.
                if (animationOBJ.sprite.Animation != null && animationOBJ.isFrontLevel == false)
                {
                    animationOBJ.sprite.Animation.mustAnimate = true;
                    animationOBJ.sprite.Draw(gameTime, sb, animationOBJ.position, animationOBJ.origin, animationOBJ.rotation, 
                                             animationOBJ.scale, flip, animationOBJ.color, isGameAnimatingSprites);
                }
            }
        }

        /// <summary>
        /// Mirrors Draw for entries added with AddFirstPlan.
        /// </summary>
        public void DrawFront(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            foreach (AnimationStruct animationOBJ in animationList)
            {
                if (animationOBJ.facing < 0) flip = SpriteEffects.FlipHorizontally;
                else if (animationOBJ.facing > 0) flip = SpriteEffects.None;

                if (animationOBJ.sprite.Animation != null && animationOBJ.isFrontLevel == true)
                {
                    animationOBJ.sprite.Animation.mustAnimate = true;
                    animationOBJ.sprite.Draw(gameTime, sb, animationOBJ.position, animationOBJ.origin, animationOBJ.rotation,
                                             animationOBJ.scale, flip, animationOBJ.color, isGameAnimatingSprites);
                }
            }
        }

        /// <summary>
        /// Matches the entries that Update has just deactivated, so they leave animationList.
        /// </summary>
        private System.Predicate<AnimationStruct> P = 
        delegate(AnimationStruct item)
        {
            return !item.isActive;
        };
    }


}
