using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A lightning bolt (ILightning): a jagged line from source to dest that flashes and fades out
    /// over a few frames, then is complete.
    /// </summary>
    class Lightning : ILightning
    {
        #region Fields

        // Alpha lost at each Update: the bolt lasts 1 / FadeSpeed frames.
        const float FadeSpeed = 0.08f;
        // Length of a segment of the bolt, in pixels.
        const float SegmentLength = 20;

        internal List<Vector2> points = new List<Vector2>();
        Color color;
        internal float alpha;

        static Random random = new Random();

        #endregion

        public bool IsComplete
        {
            get { return alpha <= 0; }
        }

        public Int32 Type { get; set; }

        /// <summary>
        /// Makes the bolt: its inner points are shifted sideways at random, its ends stay on source and dest.
        /// </summary>
        public void StartUp(Vector2 source, Vector2 dest, Color color)
        {
            this.color = color;
            alpha = 1;
            points.Clear();

            Vector2 d = dest - source;
            float length = d.Length();
            Vector2 normal = length > 0 ? new Vector2(-d.Y, d.X) / length : Vector2.Zero;
            int segments = Math.Max(2, (int)(length / SegmentLength));
            points.Add(source);
            for (int i = 1; i < segments; i++)
            {
                float sway = ((float)random.NextDouble() - 0.5f) * SegmentLength;
                points.Add(source + d * i / segments + normal * sway);
            }
            points.Add(dest);
        }

        public void Update()
        {
            alpha -= FadeSpeed;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (IsComplete) return;
            for (int i = 1; i < points.Count; i++)
            {
                Lines.Draw(spriteBatch, points[i - 1], points[i], color * (alpha * 0.4f), 6);
                Lines.Draw(spriteBatch, points[i - 1], points[i], Color.White * alpha, 2);
            }
        }
    }
}
