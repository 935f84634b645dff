/*
 * Drives a summoned eagle that flies in next to kandarPos, hovers, swoops at a target along a
 * Catmull-Rom spline, and flies off when its time is up. SetUp must run first, because it places
 * the eagle off screen, resets the timers and allocates the control-point array that the spline
 * code writes to. Update is then called each frame and picks one behaviour from the flags in
 * priority order: timeout (return, then retire), spawning, attacking, returning, or idle hovering.
 * Targets come from outside through SetAttackTarget. Draw renders the breathing animation, flipped
 * according to facing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class FamiglioAquila
    {
        #region costruttore et inizilizzazione

        public bool isActive = false;

        /// <summary>
        /// La quota assoluta.
        /// </summary>
        float oldY;

        /// <summary>
        /// Sarà la costante che farà ondeggiare la piuma sù e giù.
        /// </summary>
        float startY = 0;

        /// <summary>
        /// Accelerazione tra startY e YellowDown.
        /// </summary>
        float accelY = 0;

        /// <summary>
        /// Accelerazione che dà il senso di gravità alla piuma.
        /// </summary>
        float dirFloatY = -1;

        /// <summary>
        /// Tempo di esistenza della piuma.
        /// Il primo master indica il tempo di esistenza della piuma.
        /// </summary>
        public float timeToStay;
        /// <summary>
        /// Lifetime in seconds before the eagle heads back. SetUp resets it to 6, or to 10 when
        /// hasGiroscopio is true.
        /// </summary>
        public float maxTimeToStay = 6;

        /// <summary>
        /// Indica il tempo da attendere tra un attacco e l'altro.
        /// </summary>
        float timeToAttack;
        /// <summary>
        /// Seconds of idle hovering needed before a stored target triggers an attack. timeToAttack
        /// is cleared again when the eagle gets back.
        /// </summary>
        float maxTimeToAttack = 0.5f;
        /// <summary>
        /// Indica che la piuma sta attacando; quindi non sarà presa in considerazione la variabile yellowPosition, bensì quella di destinazione attacco.
        /// </summary>
        public bool isAttacking;
        /// <summary>
        /// Indica che la piuma sta tornando;
        /// </summary>
        public bool isBacking;
        /// <summary>
        /// Indica che la piuma sta rispuntando;
        /// </summary>
        public bool isSpawning;
        /// <summary>
        /// Indica che la piuma sta invece andando verso il suo living-time-out (collisionBox.X - 1300, kandarPos.Y - 750)
        /// </summary>
        public bool isRetiring;

        /// <summary>
        /// Six control points allocated by SetUp. SetCatmullPoints writes to them by index, so
        /// SetUp must have run before it.
        /// </summary>
        Vector2[] points;
        /// <summary>
        /// Sampled path built by GeneratePath. Attack moves through it one entry per Update call.
        /// </summary>
        Vector2[] splinePoints;
        /// <summary>
        /// Index of the current entry in splinePoints during an attack.
        /// </summary>
        int walkCountCatmull = 0;

        public int facing;
        SpriteEffects flip;

        public SoundEffectInstance screamSoundInstance;
        public SoundEffectInstance hitSoundInstance;

        SoundEffect screamSound;
        SoundEffect hitSound;

        float timeToPlayScream;
        float maxTimeToPlayScream;

        public int damage = 5;

        public AnimationPlayer sprite;
        public AnimationPlayer spriteHit;

        /// <summary>
        /// Reused rectangle that only the CollisionBox getter refreshes. Update reads this field
        /// directly, so it sees the box as of the last getter call.
        /// </summary>
        Rectangle collisionBox = new Rectangle();

        Vector2 traiettoriaH;

        Animation BreatheAnimation;
        public Animation HitAnimation;

        Vector2 position;
        /// <summary>
        /// Vector2.Zero means no target. A stored target can start an attack only while it differs
        /// from zero.
        /// </summary>
        Vector2 target = Vector2.Zero;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Returns a 200 by 100 box that starts 20 right of and 100 below position, so its centre
        /// is (position.X + 120, position.Y + 150). Attack compares the target with X + 100 and Y +
        /// 50, which is that centre.
        /// </summary>
        public Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 20;
                collisionBox.Y = (int)position.Y + 100;
                collisionBox.Width = 200;
                collisionBox.Height = 100;
                return collisionBox;
            }
        }

        /// <summary>
        /// The eagle starts inactive. SetUp must be called before Update or SetCatmullPoints,
        /// because it allocates points and sets the timers.
        /// </summary>
        public FamiglioAquila(ContentManager cm, Vector2 pos, WeaponManager wm)
        {
            LoadContent(cm);

            position.X = pos.X;
            position.Y = pos.Y;
            
            sprite.PlayAnimation(BreatheAnimation);

            isActive = false;
        }

        /// <summary>
        /// The hit animation is the shared common bullet hit. The scream repeats every 4 seconds of
        /// Update time.
        /// </summary>
        void LoadContent(ContentManager cm)
        {
            BreatheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/MAGIA_VENTO_AQUILA"), 0.08f, true);
            HitAnimation = Cast_Of_The_Seven_Godsends.Art.CommonBulletHitAnimation;

            hitSound = cm.Load<SoundEffect>("Sounds/Weapons/BulletHitSound");
            hitSoundInstance = hitSound.CreateInstance();

            screamSound = cm.Load<SoundEffect>("Sounds/Weapons/Eagle");
            screamSoundInstance = screamSound.CreateInstance();

            timeToPlayScream = 0;
            maxTimeToPlayScream = 4;

            spriteHit.PlayAnimation(HitAnimation);
        }

        /// <summary>
        /// Builds an out-and-back path. Control points are doubled at position and at dest, so the
        /// spline starts at position, reaches dest, lingers there and returns to position. With 20
        /// samples per segment, the six points give 3 segments: 60 samples plus the final point, 61
        /// entries in all.
        /// </summary>
        public void SetCatmullPoints(Vector2 dest)
        {
            walkCountCatmull = 0;

            points[0] = position;
            points[1] = position;
            points[2] = dest;
            points[3] = dest;
            points[4] = position;
            points[5] = position;

            splinePoints = GeneratePath(points, 20);
        }

        /// <summary>
        /// Places the eagle 1250 units from kandarPos on the side opposite face, and 750 units
        /// above, so that Spawn can fly it in. Example: kandarPos (1000, 500) with face 1 gives
        /// (-250, -250).
        /// </summary>
        public void SetUp(Vector2 kandarPos, int face, bool hasGiroscopio)
        {
            isSpawning = true;

            position = kandarPos;
            position.X -= 1250 * face;
            position.Y -= 750;

            facing = face;

            timeToStay = 0;
            timeToAttack = 0;
            maxTimeToAttack = 0.5f;

            isActive = true;
            target = Vector2.Zero;

            points = new Vector2[6];
            walkCountCatmull = 0;
            
            maxTimeToStay = 6;
            if (hasGiroscopio) maxTimeToStay = 10;
        }

        /// <summary>
        /// Clears every action flag except isSpawning, which Spawn clears itself when the eagle
        /// arrives.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            isRetiring = false;
            isBacking = false;
            isAttacking = false;
        }

        /// <summary>
        /// For each run of four consecutive control points, samples the curve between the middle
        /// two at t = 0, 1/numPoints, up to (numPoints-1)/numPoints. It then appends the
        /// second-to-last control point, which is the t = 1 end of the last segment. With fewer
        /// than four points, only that final point is added.
        /// </summary>
        Vector2[] GeneratePath(Vector2[] points, int numPoints)
        {
            List<Vector2> result = new List<Vector2>();

            for (int j = 0; j < points.Length - 3; j++)
            {
                for (int i = 0; i < numPoints; i++)
                {
                    result.Add(PointOnCurve(points[j], points[j + 1], points[j + 2], points[j + 3],
                    (1.0f / numPoints) * i));
                }
            }

            result.Add(points[points.Length - 2]);

            return result.ToArray();
        }

        /// <summary>
        /// Prende il punto t per la spline tra p1 e p2.
        /// </summary>
        /// <param name="p0">Punto di controllo iniziale (zero per la prima porzione).</param>
        /// <param name="p1">Punto iniziale attuale.</param>
        /// <param name="p2">Punto finale attuale.</param>
        /// <param name="p3">Punto di controllo finale (quattro per l'ultima porzione).</param>
        /// <param name="t">Percentuale di vicinanza tra il punto iniziale e quello finale 
        /// (ad esempio, 0.5 è a metà strada tra i due punti).</param>
        public static Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 result = new Vector2();

            float t2 = t * t;
            float t3 = t2 * t;

            result.X = 0.5f * ((2f * p1.X) + (-p0.X + p2.X) * t + (2f * p0.X - 5f * p1.X + 4f * p2.X - p3.X) * t2 + (-p0.X + 3f * p1.X - 3f * p2.X + p3.X) * t3);
            result.Y = 0.5f * ((2f * p1.Y) + (-p0.Y + p2.Y) * t + (2f * p0.Y - 5f * p1.Y + 4f * p2.Y - p3.Y) * t2 + (-p0.Y + 3f * p1.Y - 3f * p2.Y + p3.Y) * t3);

            return result;
        }
        #endregion

        #region update
        public void Update(Vector2 kandarPos, Vector2 pos, int fac, GameTime gt, AudioManager audio)
        {
            // timeToStay and the scream timer advance every frame in every state, including while
            // spawning.
            timeToStay += (float)gt.ElapsedGameTime.TotalSeconds;

            timeToPlayScream += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToPlayScream > maxTimeToPlayScream)
            {
                audio.PlaySound(screamSoundInstance);
                timeToPlayScream = 0;
            }

            #region timeout
            // The timeout outranks every other state. The eagle first returns to 200 above
            // kandarPos with mustRetire set; Back then sets isRetiring, and later frames call
            // Retire until it deactivates.
            if (timeToStay > maxTimeToStay)
            {
                if (isRetiring)
                    Retire(kandarPos);
                else
                    Back(kandarPos, fac, true); // torna dal giocatore così da dare tempo all'update delle splinePath
            }
            #endregion
            #region updates to return before anything else
            else if (isSpawning)
            {
                Spawn(kandarPos, fac, gt, audio);
            }
            #endregion
            #region other updates
            else // idle
            {
                // Idle follow: oldY holds the previous offset from pos with its sign reversed.
                // Each frame's bob of dirFloatY * accelY therefore adds onto the last one, and the
                // eagle drifts up or down until dirFloatY flips.
                if (!isAttacking && !isBacking && !isSpawning && !isRetiring)
                {
                    position.X = pos.X;
                    position.Y = pos.Y - oldY + dirFloatY * accelY;

                    // Turns toward kandarPos, using the box X as it was last refreshed by the
                    // CollisionBox getter.
                    if (kandarPos.X + 10 < collisionBox.X) facing = -1; else facing = 1;
                }

                #region update function for different actions case
                if (isAttacking) // puntando target
                {
                    Attack();
                }
                else if (isBacking) // stiamo tornando
                {
                    Back(kandarPos, fac, false);
                }
                else // stabile dawn view or not
                {
                    oldY = pos.Y - position.Y;
                    // accelY grows by dt/2 plus a quarter of itself, roughly 25 percent per frame,
                    // until it passes 5. It then restarts from startY (0) and dirFloatY flips,
                    // reversing the drift.
                    accelY += (float)gt.ElapsedGameTime.TotalSeconds / 2 + accelY / 4;       
                    if (accelY > 5)
                    {
                        accelY = startY;
                        dirFloatY *= -1;
                    }

                    sprite.PlayAnimation(BreatheAnimation);

                    // An attack starts only after maxTimeToAttack seconds of idling and only once
                    // SetAttackTarget has stored a non-zero target. The path is then rebuilt from
                    // the current position.
                    timeToAttack += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (timeToAttack > maxTimeToAttack)
                        if (!isAttacking && target != Vector2.Zero)
                        {
                            isAttacking = true;
                            SetCatmullPoints(target);
                        }
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Moves 25 per frame along facing and 12 per frame downward (25 / 2 is integer division)
        /// until within 180 of kandarPos on X and 220 on Y, then takes fac as facing. From SetUp's
        /// start point this takes about 43 frames on X and 45 on Y.
        /// </summary>
        public void Spawn(Vector2 kandarPos, int fac, GameTime gt, AudioManager audio)
        {
            if (Math.Abs(kandarPos.X - position.X) > 180) // x
                position.X += facing * 25;
            if (Math.Abs(kandarPos.Y - position.Y) > 220) // y
                position.Y += 25 / 2;

            if (Math.Abs(kandarPos.X - position.X) <= 180 && Math.Abs(kandarPos.Y - position.Y) <= 220)
            {
                isSpawning = false;
                facing = fac;
            }

            // Resets the scream timer, so the periodic scream in Update starts counting again once
            // spawning ends.
            audio.PlaySound(screamSoundInstance);
            timeToPlayScream = 0;
        }

        /// <summary>
        /// Stores a target 130 above vtarget and builds the path straight away. Update rebuilds the
        /// path from the eagle's current position when the attack actually begins.
        /// </summary>
        public void SetAttackTarget(Vector2 vtarget)
        {
            target = vtarget;
            target.Y -= 130;

            SetCatmullPoints(target);
        }

        /// <summary>
        /// Advances one spline sample per call. It switches to returning after the last sample, or
        /// as soon as the box centre is within 30 of the target on X and 20 on Y.
        /// </summary>
        public void Attack()
        {
            if (walkCountCatmull < splinePoints.Length - 1)
            {
                walkCountCatmull++;

                position = splinePoints[walkCountCatmull];
            }
            else
            {
                walkCountCatmull = 0;
                isAttacking = false;
                isBacking = true;
            }

            // If target.X equals the box centre exactly, facing is left unchanged.
            if (target.X > CollisionBox.X + 100)
            {
                facing = 1;
            }
            if (target.X < CollisionBox.X + 100)
            {
                facing = -1;
            }

            if (Math.Abs(CollisionBox.X + 100 - target.X) <= 30f && Math.Abs(CollisionBox.Y + 50 - target.Y) <= 20f)
            {
                isAttacking = false;
                walkCountCatmull = 0;
                isBacking = true;
            }
        }

        /// <summary>
        /// Moves 25 per frame on X and 15 on Y toward a point 200 above kandarPos. The arrival
        /// window of ±30 and ±20 is wider than those steps, so the eagle cannot jump past it.
        /// </summary>
        public void Back(Vector2 kandarPos, int fac, bool mustRetire)
        {
            if (kandarPos.X > position.X)
            {
                position.X += 25;
                facing = 1;
            }
            if (kandarPos.X < position.X)
            {
                position.X -= 25;
                facing = -1;
            }
            if (kandarPos.Y - 200 < position.Y) position.Y -= 15;
            if (kandarPos.Y - 200 > position.Y) position.Y += 15;

            if (Math.Abs(kandarPos.X - position.X) <= 30f && Math.Abs(kandarPos.Y - 200 - position.Y) <= 20f)
            {
                // On arrival the target and control points are cleared and timeToAttack restarts.
                // A new attack therefore needs a fresh SetAttackTarget and another maxTimeToAttack
                // of idling.
                target = Vector2.Zero;
                
                for (int i = 0; i < points.Length; i++) points[i] = Vector2.Zero;
                if (splinePoints != null) splinePoints[0] = position;
                else GeneratePath(points, 20);
                walkCountCatmull = 0;
                
                timeToAttack = 0;

                isBacking = false;

                facing = fac;

                // Only the timeout branch of Update passes mustRetire as true.
                if (mustRetire) isRetiring = true;
            }
        }

        /// <summary>
        /// Flies away 25 per frame along facing (set to fac by Back) and 12 per frame upward, until
        /// it is at least 1300 from kandarPos on X and 750 on Y. Both conditions must hold before
        /// it deactivates.
        /// </summary>
        public void Retire(Vector2 kandarPos)
        {
            
            if (Math.Abs(kandarPos.X - position.X) < 1300) // x
                position.X += facing * 25;

            if (Math.Abs(kandarPos.Y - position.Y) < 750) // y
                position.Y -=  25/2;

            if (Math.Abs(kandarPos.X - position.X) >= 1300 && Math.Abs(kandarPos.Y - position.Y) >= 750)
                Deactivate();
        }

        #endregion
        #region draw
        /// <summary>
        /// A facing of 0 keeps the previous flip. The sprite is drawn at scale 1, with no rotation
        /// and no tint.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites)
        {
            Color c = Color.White;

            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            
            sprite.Draw(gameTime, spriteBatch, position, 0f, 1f, flip, c, isGameAnimatingSprites);
        }
        #endregion
    }
}
