using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Store a single animation. Unlike the Texture2D class,
    /// which stores a single frame of animation, this class is
    /// used to represent the entire animation.
    /// </summary>
    public class Animation
    {
        /// <summary>
        /// All frames in the animation arranged horizontally.
        /// </summary>
        public Texture2D Texture;
        // Duration of time to show each frame.
        public float FrameTime;

        /// <summary>
        /// When the end of the animation is reached, should it
        /// continue playing from the beginning?
        /// </summary>
        public bool IsLooping;

        /// <summary>
        /// Gets the number of frames in the animation.
        /// </summary>
        public int FrameCount
        {
            get { return (int)Decimal.Round(Texture.Width / FrameWidth); }
        }

        /// <summary>
        /// Gets the width of a frame in the animation.
        /// </summary>
        /// 
        public int FrameWidth
        {
            get { return Texture.Height;}
        }

        public int RealFrameWidth
        {
            get { return Texture.Width; }
        }
        /// <summary>
        /// Gets the height of a frame in the animation.
        /// </summary>
        /// 
        public int FrameHeight
        {
            get { return Texture.Height; }
        }

        public Boolean mustAnimate = true;

        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            Texture = texture;
            FrameTime = frameTime;
            IsLooping = isLooping;
        }

    }
}
