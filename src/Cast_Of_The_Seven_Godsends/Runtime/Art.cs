/*
 * Holds shared animations and god portraits in static fields, which Load fills from a
 * ContentManager. Two helpers sit alongside them: a random pick among the blood-spurt animations
 * and a point-on-circle calculation. Load has to run before GetFiottoSangueAnimation, which
 * indexes the array Load builds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Animations and images shared by weapons, enemies and cut scenes, loaded once
    /// (before WeaponManager and Player are built: weapon constructors copy them).
    /// </summary>
    static class Art
    {
        #region Fields

        public static Animation CommonBulletHitAnimation;
        public static Animation CommonBulletMissAnimation;
        public static Animation ShadowAnimation;
        public static Animation EmptyAnimation;
        public static Animation VortexAnimation;
        public static Animation PoisonAnimation;
        public static Animation BurnAnimation;
        public static Animation FiottoSangueAnimation1;
        /// <summary>
        /// Holds all three spurts, and its first entry is the same object as
        /// FiottoSangueAnimation1.
        /// </summary>
        static Animation[] fiottoSangueAnimations;

        public static Texture2D imgGodFuoco, imgGodGhiaccio, imgGodVento, imgGodPiaghe, imgGodPiante, imgGodFulmine, imgGodBlack;

        // Larger random ranges for some enemies on a high-definition screen.
        public static bool isHiDef = false;

        /// <summary>
        /// Shared by every GetFiottoSangueAnimation call.
        /// </summary>
        static Random n = new Random();

        #endregion

        public static void Load(ContentManager cm)
        {
            CommonBulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/CommonBulletHit"), 0.05f, false);
            CommonBulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);
            ShadowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Ombra"), 0.1f, true);
            EmptyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Empty"), 0.1f, false);
            VortexAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Vortex"), 0.05f, true);
            PoisonAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Poison"), 0.08f, false);
            BurnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Burn"), 0.08f, false);
            FiottoSangueAnimation1 = new Animation(cm.Load<Texture2D>("Graphics/Common/FiottoSangue1"), 0.05f, false);
            // The array is built after the named field, so its first slot reuses that animation
            // instead of loading FiottoSangue1 a second time.
            fiottoSangueAnimations = new Animation[]
            {
                FiottoSangueAnimation1,
                new Animation(cm.Load<Texture2D>("Graphics/Common/FiottoSangue2"), 0.05f, false),
                new Animation(cm.Load<Texture2D>("Graphics/Common/FiottoSangue3"), 0.05f, false)
            };

            imgGodFuoco = cm.Load<Texture2D>("Graphics/Gods/God_Fuoco");
            imgGodGhiaccio = cm.Load<Texture2D>("Graphics/Gods/God_Ghiaccio");
            imgGodVento = cm.Load<Texture2D>("Graphics/Gods/God_Vento");
            imgGodPiaghe = cm.Load<Texture2D>("Graphics/Gods/God_Piaghe");
            imgGodPiante = cm.Load<Texture2D>("Graphics/Gods/God_Piante");
            imgGodFulmine = cm.Load<Texture2D>("Graphics/Gods/God_Fulmine");
            imgGodBlack = cm.Load<Texture2D>("Graphics/Gods/God_Black");
        }

        // One of the blood spurts, at random.
        public static Animation GetFiottoSangueAnimation()
        {
            // Next(Length) returns 0, 1 or 2 with equal chance, covering every entry; calling this
            // before Load fails because the array is still null.
            return fiottoSangueAnimations[n.Next(fiottoSangueAnimations.Length)];
        }

        // The point at angle (radians) on the circle of centre (cx, cy).
        public static Vector2 pointOnCircle(int cx, int cy, double angle, float radius)
        {
            // Standard parametric form: centre (100, 50), radius 10 and angle π/2 give (100, 60),
            // which lies below the centre on screen, where y grows downward.
            return new Vector2(cx + radius * (float)Math.Cos(angle), cy + radius * (float)Math.Sin(angle));
        }
    }
}
