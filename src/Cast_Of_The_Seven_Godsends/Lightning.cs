/*
 * Lightning-effect contract: StartUp receives source, destination and color, Update and Draw
 * (through a SpriteBatch) follow, and IsComplete signals the end.
 */
namespace Cast_Of_The_Seven_Godsends
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    interface ILightning
    {
        bool IsComplete { get; }
        Int32 Type { get; set; }

        void StartUp(Vector2 source, Vector2 dest, Color color);

        void Update();

        void Draw(SpriteBatch spriteBatch);
    }
}
