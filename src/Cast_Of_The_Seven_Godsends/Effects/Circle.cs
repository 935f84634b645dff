/*
 * Debug outline of a circular hit shape, drawn as a polygon of straight Lines segments around the
 * centre X, Y.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A circular hit shape (the circular saw's), with a debug outline.
    /// </summary>
    public class Circle
    {
        public float X;
        public float Y;
        public float Radius;
        public Color color;

        public Circle(int x, int y, int radius, Color color)
        {
            X = x;
            Y = y;
            Radius = radius;
            this.color = color;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // 32 one-pixel chords approximate the circle; chord i runs from angle 2π·i/32 to
            // 2π·(i+1)/32, so the last one ends back on the first point.
            const int segments = 32;
            Vector2 center = new Vector2(X, Y);
            for (int i = 0; i < segments; i++)
            {
                float a = MathHelper.TwoPi * i / segments;
                float b = MathHelper.TwoPi * (i + 1) / segments;
                Lines.Draw(spriteBatch, center + Radius * new Vector2((float)Math.Cos(a), (float)Math.Sin(a)),
                    center + Radius * new Vector2((float)Math.Cos(b), (float)Math.Sin(b)), color, 1);
            }
        }
    }
}
