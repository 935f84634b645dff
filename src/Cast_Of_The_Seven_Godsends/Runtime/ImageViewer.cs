using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// After-images (ghost trail): snapshots of a sprite's current frame that fade out.
    /// A fixed number of images; a new one takes the place of the oldest.
    /// </summary>
    class ImageViewer
    {
        class Image
        {
            public AnimationPlayer sprite;
            public Vector2 position;
            public int facing;
            public float scale, rotation, timeToLive, maxTimeToLive;
            public Color color;
        }

        Image[] images;
        int next;
        float timeSinceLastAdd;

        public ImageViewer(int count)
        {
            images = new Image[count];
            for (int i = 0; i < count; i++)
                images[i] = new Image();
        }

        public void SetUp()
        {
            ResetAnimations();
        }

        public void ResetAnimations()
        {
            foreach (Image img in images)
                img.timeToLive = 0;
            timeSinceLastAdd = float.MaxValue;
        }

        /// <summary>
        /// Adds a snapshot of sprite at frame frameIndex, which fades out in timeToLive seconds;
        /// none is added until minTimeBetween seconds have passed since the last one.
        /// </summary>
        public void Add(Animation animation, Vector2 position, AnimationPlayer sprite, int frameIndex, int facing, float scale, Color color, float rotation, float timeToLive, float minTimeBetween)
        {
            if (animation == null || timeToLive <= 0 || timeSinceLastAdd < minTimeBetween) return;
            timeSinceLastAdd = 0;
            Image img = images[next];
            next = (next + 1) % images.Length;
            img.sprite = sprite;
            img.sprite.Animation = animation;
            img.sprite.FrameIndex = frameIndex;
            img.position = position;
            img.facing = facing;
            img.scale = scale;
            img.color = color;
            img.rotation = rotation;
            img.timeToLive = img.maxTimeToLive = timeToLive;
        }

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timeSinceLastAdd < float.MaxValue) timeSinceLastAdd += elapsed;
            foreach (Image img in images)
                if (img.timeToLive > 0)
                    img.timeToLive -= elapsed;
        }

        public void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            foreach (Image img in images)
            {
                if (img.timeToLive <= 0) continue;
                Color c = img.color * (img.timeToLive / img.maxTimeToLive);
                img.sprite.Draw(gameTime, sb, img.position, img.rotation, img.scale,
                                img.facing < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, c, false);
            }
        }
    }
}
