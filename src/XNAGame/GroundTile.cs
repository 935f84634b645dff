/*
 * GroundTile models a platform segment spanning pointA to pointB, with public behaviour flags and
 * tuning fields. Move bounces the segment between limits, Float bobs it vertically with a speed
 * that grows and shrinks geometrically, and Rotate swings it around rotationOrigin. Rotate falls
 * back to the originA/originB/originRot snapshot once its accumulated angle passes a full turn, so
 * UpdateOrigin must be called after the endpoints are placed. The two hit-box properties rebuild
 * their rectangles from the current endpoints on every read.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends {
    public class GroundTile {
        /// <summary>
        /// Scratch vectors used by Rotate's fixed mode and overwritten on each call.
        /// </summary>
        private Vector2 translatedPoint = new Vector2();
        private Vector2 rotatedPoint = new Vector2();
        public bool isMoving = false; 
        public bool isRotating = false;
        public bool isRotatingFixed = false;
        public bool isSliding = false;
        public bool blocksWeapon = false;
        public bool blocksUp = false;
        public int slideIndex = 0;
        public bool isFirstSegment = false;
        public bool isLastSegment = false;
        public bool cannotWalk = false;
        public bool blocksRight = false;
        public bool isFloating = false;
        public bool isOffOnTouch = false;
        public bool isOff = false;
        public bool isActivated = true;
        public bool isKillingPlayer = false;
        public int switchIndex = -99;
        public bool isMovingPlayer = false;
        public Vector2 movingPlayerSpeed = Vector2.Zero;
        public Vector2 posToTouch=Vector2.Zero;
        public Vector2 posToStopWhileMoving = Vector2.Zero;
        private Rectangle touchRect;
        private Rectangle wallRect;
        public bool drawShadow = true;
        public bool isSlowing = false;
        public bool notBlockJump = false;

        /// <summary>
        /// Running offset that Move compares against limitSource and limitDest to decide when to
        /// turn back.
        /// </summary>
        public float counterX = 0f, counterY = 0f;
        public Vector2 rotationOrigin = new Vector2(); 

        public Vector2 pointA, previousPointA; //linea
        public float prevDist;
        public Vector2 pointB;
        public Vector2 pointRotation;
        public Vector2 originA;
        public Vector2 originB;
        public Vector2 originRot;

        public bool blocksLeft;

        public float floatDirY;
        public Vector2 minMaxFloatSpeed;
        public float floatSpeed;
        public float floatStep;
        public Vector2 sourcePos;
        public Vector2 Position;
        public Vector2 direction, speed;
        public Vector2 limitSource;
        public Vector2 limitDest;


        public float rotationAngle;
        private float rotationIncrement;

        /// <summary>
        /// A 20-pixel strip starting 5 above pointA plus posToTouch, as wide as the segment's
        /// horizontal span; pointB.Y is ignored. Example: pointA (100,200), pointB (164,200) and
        /// zero offset give (100,195,64,20).
        /// </summary>
        public Rectangle hitTouchBox {
            get {
                touchRect.X = (int)pointA.X+(int)posToTouch.X;
                touchRect.Y = (int)pointA.Y + (int)posToTouch.Y-5;
                touchRect.Width = (int)pointB.X - (int)pointA.X;
                touchRect.Height = 20;
                return touchRect;
            }
        }

        /// <summary>
        /// Box from pointA to pointB; width or height comes out negative if pointB lies left of or
        /// above pointA.
        /// </summary>
        public Rectangle hitWallBox {
            get {
                wallRect.X = (int)pointA.X;
                wallRect.Y = (int)pointA.Y;
                wallRect.Width = (int)(pointB.X-pointA.X);
                wallRect.Height = (int)(pointB.Y-pointA.Y);
                return wallRect;
            }
        }

        int tileIndex;
        public int index {
            get { return tileIndex; }
            set { tileIndex = value; }
        }

        bool uneven;

        public bool isUneven {
            get { return uneven; } 
            set { uneven = value; }
        }

        /// <summary>
        /// Snapshot that Rotate restores after a full turn.
        /// </summary>
        public void UpdateOrigin() {
            originA = pointA;
            originB = pointB;
            originRot = pointRotation;
        }

        public void Move(float elapsed) {
            if (!isActivated) return;
            // Each axis flips when its counter is at or past either limit, so a step can overshoot
            // by up to one speed. Example: limits -50 and 50 with speed 3 runs the counter 0, 3,
            // …, 51, then reverses.
            if (counterX <= limitSource.X || counterX >= limitDest.X) direction.X *= -1;
            if(counterY<=limitSource.Y || counterY >= limitDest.Y) direction.Y *= -1;
            counterX += (speed.X * direction.X);
            counterY += (speed.Y * direction.Y);
            pointA.X += speed.X * direction.X;
            pointB.X += speed.X * direction.X;
            pointA.Y += speed.Y * direction.Y;
            pointB.Y += speed.Y * direction.Y;

        }

        /// <summary>
        /// Each call multiplies floatSpeed by floatStep. Above the max, the speed is clamped and
        /// the step drops to 0.08. That pushes it below the min on the next call, which clamps it,
        /// reverses floatDirY and resets the step to 1.01. Example: a min of 0.5 and a max of 2
        /// take about 140 calls of 1% growth per sweep.
        /// </summary>
        public void Float(float elapsed) {
            if(floatSpeed< minMaxFloatSpeed.X) {
                floatSpeed = minMaxFloatSpeed.X;
                floatDirY *= -1;
                floatStep = 1.01f;
            }
            if(floatSpeed>minMaxFloatSpeed.Y) {
                floatSpeed = minMaxFloatSpeed.Y;
                floatStep = 0.08f;
            }
            floatSpeed *= floatStep;
            pointA.Y += floatSpeed * floatDirY;
            pointB.Y += floatSpeed * floatDirY;
        }

        public void Rotate(float elapsed, float angle) {
            
            // Fixed mode carries the segment around rotationOrigin but keeps it level. All three
            // points are rotated, then pointA is turned back by -angle around pointRotation.
            // pointB is then set at the original horizontal length from pointA.
            if (isRotatingFixed) {
                rotationIncrement += angle;
                // Past 2π the snapshot is restored instead of rotating this call, which also
                // discards rounding drift built up over the turn.
                if (Math.Abs(rotationIncrement) > Math.PI*2) {
                    pointA = originA;
                    pointB = originB;
                    pointRotation = originRot;
                    rotationIncrement = 0f;
                }
                else
                {
                    pointA = Vector2.Transform((pointA - rotationOrigin), Matrix.CreateRotationZ(angle)) + rotationOrigin;
                    pointB = Vector2.Transform((pointB - rotationOrigin), Matrix.CreateRotationZ(angle)) + rotationOrigin;
                    pointRotation = Vector2.Transform((pointRotation - rotationOrigin), Matrix.CreateRotationZ(angle)) + rotationOrigin;

                    float cos = (float)Math.Cos(-angle);
                    float sin = (float)Math.Sin(-angle);

                    translatedPoint.X = pointA.X - pointRotation.X;
                    translatedPoint.Y = pointA.Y - pointRotation.Y;

                    // Rotate the point
                    rotatedPoint.X = translatedPoint.X * cos - translatedPoint.Y * sin + pointRotation.X;
                    rotatedPoint.Y = translatedPoint.X * sin + translatedPoint.Y * cos + pointRotation.Y;

                    pointA = rotatedPoint;

                    pointB.X = pointA.X + (originB.X - originA.X);
                    pointB.Y = pointA.Y;

                    // Horizontal displacement of pointA since the previous fixed-mode call;
                    // previousPointA starts at zero, so the first value is pointA.X itself.
                    prevDist = pointA.X - previousPointA.X;
                    previousPointA = pointA;
                }
            }
            else {
                // Free mode rotates both endpoints, so the segment tilts with the angle.
                rotationIncrement += angle;
                if (Math.Abs(rotationIncrement) > Math.PI * 2) {
                    pointA = originA;
                    pointB = originB;
                    rotationIncrement = 0f;
                }
                else {
                    pointA = Vector2.Transform((pointA - rotationOrigin), Matrix.CreateRotationZ(angle)) + rotationOrigin;
                    pointB = Vector2.Transform((pointB - rotationOrigin), Matrix.CreateRotationZ(angle)) + rotationOrigin;
                }
            }
        }

       

    }
}
