/*
 * Drives an enemy built as a chain: one Testa segment, four to nine Corpo segments and one Coda
 * segment, each walking its own Catmull-Rom spline through seven control points. LoadContent must
 * run before StartUp, which places the chain and plans paths in a fixed order: Testa, each Corpo
 * from the segment ahead, then Coda, each copy shifted sideways by distSegs. Update tests bullet
 * hits, then, unless frozen, steps each segment one spline sample per frame after a staggered
 * delay and re-plans toward the player when a path ends. Killing Testa ends the chain, while
 * killing a Corpo drops it and every segment behind it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Per-segment state lives in Testa, Corpo and Coda, while flags inherited from Enemy such as
    /// isActive, isFreezed and isPoisoned apply to the whole chain at once.
    /// </summary>
    class Drake : Enemy
    {
        #region Struct
        /// <summary>
        /// State of one chain segment: points holds its seven spline control points and
        /// splinePoints the sampled path the Walk methods step through. Being a struct, a segment
        /// is copied by foreach and by assignment, so changes must go through the field or the
        /// array element itself, as Corpo[i].isActive = false does.
        /// </summary>
        public struct Drakeseg
        {
            public Vector2 position;
            public Vector2 originalPos;
            public Rectangle CollisionBox;
            public AnimationPlayer sprite;
            public int direction;
            public int facing;
            public Vector2[] points;
            public Vector2[] splinePoints;
            public float rotation;
            
            public bool isActive;
            public float hitPoints;
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Shared by every Drake instance; every random choice in spawning and path planning draws
        /// from it.
        /// </summary>
        private static Random n = new Random();

        /// <summary>
        /// StartUp replaces Corpo with an array of n.Next(4, 10) elements, so the chain always has
        /// four to nine body segments once spawned.
        /// </summary>
        Drakeseg Testa = new Drakeseg(); Drakeseg[] Corpo = new Drakeseg[1]; Drakeseg Coda = new Drakeseg();

        AnimationPlayer spriteTesta = new AnimationPlayer(), spriteCorpo = new AnimationPlayer(), spriteCoda = new AnimationPlayer();

        /// <summary>
        /// Working references used for playing and death effects; StartUp points them at either the
        /// first or the second loaded set with even odds.
        /// </summary>
        Animation testaAnimation, corpoAnimation, codaAnimation, deathAnimation;
        Animation testa1Animation, corpo1Animation, coda1Animation, death1Animation;
        Animation testa2Animation, corpo2Animation, coda2Animation, death2Animation;

        /// <summary>
        /// distSegs is the pixel gap between neighbouring segments at spawn and the sideways shift
        /// applied when a segment copies its predecessor's control points; lentezza is the samples
        /// per curve section passed to GeneratePath, so a larger value means more frames to cover
        /// the same path.
        /// </summary>
        int distSegs = 30, lentezza = 45;

        float timeToWalkTesta, maxTimeToWalkTesta = 0, timeToWalkCoda, maxTimeToWalkCoda = 0;
        /// <summary>
        /// Per-segment start delays: a Corpo does not step until its timer passes its max, and the
        /// timers are never reset after StartUp, so once past the delay the segment steps on every
        /// frame.
        /// </summary>
        float[] timeToWalkCorpo, maxTimeToWalkCorpo;

        int directionY = 1, rotation = 0;

        /// <summary>
        /// Reused buffers: HitBox and CollisionBox overwrite them and return them by value, and
        /// since Rectangle is a struct each caller gets its own copy.
        /// </summary>
        Rectangle hitBox = new Rectangle();
        Rectangle collisionBox = new Rectangle();

        /// <summary>
        /// Index of the next spline sample for each segment; set back to 0 whenever that segment
        /// gets a new path.
        /// </summary>
        int walkCountTesta = 0; int[] walkCountCorpo; int walkCountCoda = 0;
        /// <summary>
        /// Set only by the far-destination branch of SetNewPathTesta; while it is set, Update skips
        /// contact damage to the player.
        /// </summary>
        bool isLeaving = false;

        float accelerY = 0;
        /// <summary>
        /// Freeze shake state: vFrz is the horizontal step and sFrz a sign flipped every frame so a
        /// step happens only on every other frame; StartUp sets them to -4 and -1 and they carry
        /// over between freezes.
        /// </summary>
        float vFrz, sFrz;

        Vector2 originalPos;
        int level;

        Color color = Color.White;
        Vector2 posSprite = new Vector2(50, 50);

        /// <summary>
        /// Builds an 84 by 55 box whose top-left is 42 left of and 20 above the segment position; a
        /// segment at (100, 200) gives (58, 180, 84, 55). Every hit and contact test in this class
        /// goes through it.
        /// </summary>
        public Rectangle HitBox(Drakeseg d)
        {
            hitBox.X = (int)d.position.X - (50 - 8);
            hitBox.Y = (int)d.position.Y - (45 - 25);
            hitBox.Width = 84;
            hitBox.Height = 55;

            return hitBox;
        }
        /// <summary>
        /// A thinner 84 by 20 box anchored on Testa only, its top-left 42 left of and 5 above
        /// Testa.position; in this class it supplies the X centre for status labels such as
        /// BURNING!.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)Testa.position.X - (50 - 8);
                collisionBox.Y = (int)Testa.position.Y - (50 - 45);
                collisionBox.Width = 84;
                collisionBox.Height = 20;

                return collisionBox;
            }
        }

        #endregion

        #region Load/Unload Content

        /// <summary>
        /// Loads both animation sets and makes the first current, so the sprites have an animation
        /// before StartUp runs; StartUp reads these fields, so this must be called first.
        /// </summary>
        public void LoadContent(ContentManager cm, Game game)
        {
            //Animation loading
            LoadAnimations(cm);

            testa1Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/Drako3"), 0.2f, true);
            corpo1Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/Drako2"), 0.2f, false);
            coda1Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/Drako1"), 0.2f, false);
            death1Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/DrakoDeath"), 0.08f, false);
            testa2Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/Drake3"), 0.2f, true);
            corpo2Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/Drake2"), 0.2f, false);
            coda2Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/Drake1"), 0.2f, false);
            death2Animation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Drake/DrakeDeath"), 0.08f, false);

            // Defaults to the first set; StartUp may switch to the second.
            testaAnimation = testa1Animation;
            corpoAnimation = corpo1Animation;
            codaAnimation = coda1Animation;
            deathAnimation = death1Animation;

            spriteTesta.PlayAnimation(testaAnimation);
            spriteCorpo.PlayAnimation(corpoAnimation);
            spriteCoda.PlayAnimation(codaAnimation);

            isInCycle = true;
        }

        public override void ShutSounds()
        {

        }

        #endregion

        #region StartUp

        /// <summary>
        /// Resets and spawns the chain relative to pos, which is also the first path's destination.
        /// Order matters here: control-point arrays are allocated before any path is planned, and
        /// paths are planned from Testa backward because each segment copies the points of the one
        /// ahead.
        /// </summary>
        public void StartUp(GameTime gt, Vector2 pos, int livello)
        {
            // The base reset runs first so every assignment below overrides whatever it sets.
            StartUp();
            this.isDrake = true;
            this.level = livello;

            vFrz = -4;
            sFrz = -1;

            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isLeaving = false;

            isEnemyActive = true;            

            // n.Next(1, 8) returns 1 to 7, so exactly one case runs on every call.
            switch (n.Next(1, 8))
            {
                case 1:
                    color = Color.White;
                    break;

                case 2:
                    color = Color.Aquamarine;
                    break;

                case 3:
                    color = Color.LightGreen;
                    break;

                case 4:
                    color = Color.LightYellow;
                    break;

                case 5:
                    color = Color.Azure;
                    break;

                case 6:
                    color = Color.Beige;
                    break;

                case 7:
                    color = Color.GreenYellow;
                    break;
            }

            testaAnimation = testa1Animation;
            corpoAnimation = corpo1Animation;
            codaAnimation = coda1Animation;
            deathAnimation = death1Animation;
            
            // Even odds of using the second animation set instead of the first.
            if (n.Next(2) == 1)
            {
                testaAnimation = testa2Animation;
                corpoAnimation = corpo2Animation;
                codaAnimation = coda2Animation;
                deathAnimation = death2Animation;
            }

            spriteTesta.PlayAnimation(testaAnimation);
            spriteCorpo.PlayAnimation(corpoAnimation);
            spriteCoda.PlayAnimation(codaAnimation);

            color = Color.White;

            walkCountCoda = 0; walkCountTesta = 0;
            

            mustReleaseBonus = true;           
            bonusFactor = 10;
            
            zorder = 1;
            // rand is -1 or 1 with even odds and mirrors both spawn offsets below.
            int rand = -1; if (n.Next(2) == 1) rand = 1;

            // With rand = 1 the chain spawns 720 to 1019 px right of pos with Y from pos.Y - 450
            // to pos.Y - 251; with rand = -1 it spawns 720 to 1019 px left with Y from pos.Y + 251
            // to pos.Y + 450.
            position.X = pos.X + 720 * rand + n.Next(300) * rand;
            position.Y = pos.Y - rand * 450 + n.Next(200) * rand;
            originalPos = position;

            hitPoints = 40;
            facing = -1;
            direction = -1;
            directionY = 1;

            Testa.isActive = true; Coda.isActive = true;
            Testa.sprite = spriteTesta; Coda.sprite = spriteCoda; Coda.hitPoints = 1;

            // Four to nine body segments, so at least two always exist, which the Corpo[1] write
            // below relies on.
            Corpo = new Drakeseg[n.Next(4, 10)];
            walkCountCorpo = new int[Corpo.Length];

            for (int i = 0; i < Corpo.Length; i++)
            {
                Corpo[i].sprite = spriteCorpo;  //Sprites
                Corpo[i].direction = 1;
                Corpo[i].facing = 1;
                Corpo[i].isActive = true;
                Corpo[i].hitPoints = 1;
            }

            // The first two body segments take 20 and 15 points of damage to break, while the rest
            // break from one point.
            Corpo[0].hitPoints = 20;
            Corpo[1].hitPoints = 15;

            Testa.position = position;
            Testa.originalPos = position;
            Testa.direction = 1;
            Testa.facing = 1;
            Testa.hitPoints = 40;

            // Segments start in a horizontal line, each distSegs right of the one before; with
            // four Corpo they sit at Testa.X + 30, 60, 90 and 120, and Coda at Testa.X + 150 on
            // Testa's Y.
            Corpo[0].position.X = Testa.position.X + distSegs;
            Corpo[0].position.Y = Testa.position.Y;
            Corpo[0].originalPos = Corpo[0].position;
            for (int i = 1; i < Corpo.Length; i++)
            {
                Corpo[i].position.X = Corpo[i - 1].position.X + distSegs;
                Corpo[i].position.Y = Corpo[i - 1].position.Y;
                Corpo[i].originalPos = Corpo[i].position;
            }

            Coda.position.X = Corpo[Corpo.Length - 1].position.X + distSegs;
            Coda.position.Y = position.Y;
            Coda.originalPos = Coda.position;
            Coda.direction = 1;
            Coda.facing = 1;

            // Seven control points give GeneratePath four curve sections, and the path methods
            // index points[0] through points[6] directly, so this size must stay at seven.
            int size = 7;
            Testa.points = new Vector2[size];
            Coda.points = new Vector2[size];
            for (int i = 0; i < Corpo.Length; i++) Corpo[i].points = new Vector2[size];

            timeToWalkCorpo = new float[Corpo.Length];
            maxTimeToWalkCorpo = new float[Corpo.Length];
            for (int i = 0; i < Corpo.Length; i++) timeToWalkCorpo[i] = 0;

            timeToWalkCoda = 0;

            // Staggered delays: with four Corpo they are 0.035, 0.085, 0.135 and 0.185 s, and Coda
            // waits 0.22 s, so the chain begins moving from the head backward while Testa has no
            // delay.
            maxTimeToWalkCorpo[0] = 0.035f;
            for (int i = 1; i < Corpo.Length; i++) maxTimeToWalkCorpo[i] = maxTimeToWalkCorpo[i - 1] + 0.05f;
            maxTimeToWalkCoda = maxTimeToWalkCorpo[maxTimeToWalkCorpo.Length - 1] + 0.035f;

            speed = n.Next(80, 450);

            // Must stay in this order, since each call reads the points the previous call just
            // wrote.
            SetNewPathTesta(pos);
            for (int i = 0; i < Corpo.Length; i++) SetNewPathCorpo(i);
            SetNewPathCoda();

            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

            rotation = 0;
        }

        #endregion

        #region Set path

        /// <summary>
        /// Plans Testa's control points toward dest: [0] and [1] sit on the current position, [2]
        /// is halfway and [3] three quarters of the way there, [4] is a random detour beside dest,
        /// [5] is dest and [6] shapes only the final approach. For position (0, 0) and dest (800,
        /// 400), [2] is (400, 200) and [3] is (600, 300).
        /// </summary>
        private void SetNewPathTesta(Vector2 dest)
        {
            // Cleared on every re-plan; only the far-destination branch below sets it again.
            isLeaving = false;

            // Doubling the start point makes the first curve section begin exactly at the current
            // position, since a Catmull-Rom section runs from its second point to its third.
            Testa.points[0] = Testa.position;
            Testa.points[1] = Testa.position;

            Testa.points[2] = new Vector2((Testa.position.X + dest.X) / 2, (Testa.position.Y + dest.Y) / 2);
            Testa.points[3] = new Vector2((Testa.points[2].X + dest.X) / 2, (Testa.points[2].Y + dest.Y) / 2);

            // Detour X is either 400 to 10 × Corpo.Length px left of dest or the mirror range to
            // its right, and Y 150 to 250 px above or below; with six Corpo the left range is -400
            // to -61, as the upper bound of Next is exclusive.
            if (n.Next(2) == 0) Testa.points[4] = new Vector2(dest.X + n.Next(-400, -10 * Corpo.Length),
                                dest.Y + (n.Next(2) == 1 ? n.Next(-250, -150) : n.Next(150, 250)));
            else Testa.points[4] = new Vector2(dest.X + n.Next(10 * Corpo.Length, 400),
                    dest.Y + (n.Next(2) == 1 ? n.Next(-250, -150) : n.Next(150, 250)));
            // Later assignments win: on level 5 the detour X range widens to -400 to 399, and with
            // Art.isHiDef the detour is replaced again by one with a Y offset of -500 to -201.
            if (level == 5) Testa.points[4] = new Vector2(dest.X + n.Next(-400, 400),
                    dest.Y + (n.Next(2) == 1 ? n.Next(Art.isHiDef? -400 : -250, -150) : n.Next(150, 250)));

            if (Art.isHiDef) Testa.points[4] = new Vector2(dest.X + n.Next(-400, 600), dest.Y + n.Next(-500, -200));

            Testa.points[5] = dest;

            // points[6] only sets the tangent at dest, because the last section GeneratePath
            // samples ends on points[5].
            Testa.points[6] = new Vector2(dest.X + n.Next(-400, -10 * Corpo.Length),
                dest.Y + (n.Next(2) == 1 ? n.Next(Art.isHiDef? -450 : -300, -100) : n.Next(150, 300)));

            if (Art.isHiDef) Testa.points[6] = new Vector2(dest.X + n.Next(-400, 600), dest.Y + (n.Next(2) == 1 ? n.Next(Art.isHiDef ? -450 : -300, -100) : n.Next(150, 300)));

            // Hops with a horizontal distance strictly between 400 and 800 px get 60 samples per
            // section instead of 45, so they take more frames.
            lentezza = 45;

            if (Math.Abs(dest.X - Testa.position.X) > 400 && Math.Abs(dest.X - Testa.position.X) < 800)
                lentezza = 60;

            // Level 5 layout: dest becomes points[3] and the path carries on past it to points[5],
            // 1000 to 1999 px to its right, so Testa sweeps through the target instead of stopping
            // on it.
            if (level == 5)
            {
                Testa.points[0] = Testa.position;
                Testa.points[1] = Testa.position;

                Testa.points[2] = new Vector2((Testa.position.X + dest.X) / 2, (Testa.position.Y + dest.Y) / 2);
                Testa.points[3] = dest;

                Testa.points[4] = new Vector2(dest.X + n.Next(400, 1400),
                    dest.Y + (n.Next(2) == 1 ? n.Next(-350, -250) : n.Next(200, 350)));

                Testa.points[5] = new Vector2(dest.X + n.Next(1000, 2000),
                   dest.Y + (n.Next(2) == 1 ? n.Next(-350, -250) : n.Next(200, 350)));

                Testa.points[6] = new Vector2(dest.X + n.Next(2000, 2600),
                    dest.Y + (n.Next(2) == 1 ? n.Next(-350, -150) : n.Next(200, 400)));
                lentezza = 60;

            }

            // A destination beyond X = 15000 gives a direct path from Testa's position to (dest.X
            // - 3000, dest.Y - 1000), with every later control point on that spot, and marks the
            // chain as leaving.
            if (dest.X > 15000)
            {
                for (int i = 0; i < Testa.points.Length; i++)
                {
                    Testa.points[i].X = dest.X - 3000;
                    Testa.points[i].Y = dest.Y - 1000;
                }
                Testa.points[0] = Testa.position;

                Testa.points[1] = Testa.position;

                isLeaving = true;
            }

            Testa.splinePoints = GeneratePath(Testa.points, lentezza);
        }

        /// <summary>
        /// Builds Corpo[c]'s control points from the segment ahead, Testa for c = 0 and Corpo[c -
        /// 1] otherwise: points [2] to [6] are copied and moved distSegs against the predecessor's
        /// facing, so with the predecessor facing 1 each copy sits 30 px to its left. Update
        /// re-plans a segment only when its own path ends, so the copy uses whatever points the
        /// predecessor holds at that moment.
        /// </summary>
        private void SetNewPathCorpo(int c)
        {
            if (c == 0)
            {
                Corpo[0].points[0] = Corpo[0].position;
                Corpo[0].points[1] = Corpo[0].position;

                Corpo[0].points[2] = Testa.points[2];
                Corpo[0].points[3] = Testa.points[3];

                Corpo[0].points[2].X = Testa.points[2].X + distSegs * -Testa.facing;
                Corpo[0].points[3].X = Testa.points[3].X + distSegs * -Testa.facing;

                Corpo[0].points[4] = Testa.points[4];
                Corpo[0].points[5] = Testa.points[5];
                Corpo[0].points[6] = Testa.points[6];

                Corpo[0].points[4].X = Testa.points[4].X + distSegs * -Testa.facing;
                Corpo[0].points[5].X = Testa.points[5].X + distSegs * -Testa.facing;
                Corpo[0].points[6].X = Testa.points[6].X + distSegs * -Testa.facing;
            }
            else
            {
                Corpo[c].points[0] = Corpo[c].position;
                Corpo[c].points[1] = Corpo[c].position;

                Corpo[c].points[2] = Corpo[c - 1].points[2];
                Corpo[c].points[3] = Corpo[c - 1].points[3];

                Corpo[c].points[2].X = Corpo[c - 1].points[2].X + distSegs * -Corpo[c - 1].facing;
                Corpo[c].points[3].X = Corpo[c - 1].points[3].X + distSegs * -Corpo[c - 1].facing;

                Corpo[c].points[4] = Corpo[c - 1].points[4];
                Corpo[c].points[5] = Corpo[c - 1].points[5];
                Corpo[c].points[6] = Corpo[c - 1].points[6];

                Corpo[c].points[4].X = Corpo[c - 1].points[4].X + distSegs * -Corpo[c - 1].facing;
                Corpo[c].points[5].X = Corpo[c - 1].points[5].X + distSegs * -Corpo[c - 1].facing;
                Corpo[c].points[6].X = Corpo[c - 1].points[6].X + distSegs * -Corpo[c - 1].facing;
            }

            // Testa.points[0] equals Testa.points[2] when Testa's midpoint lands on its own start,
            // for example when dest equalled its position; the segment's path then runs from its
            // own position to that point, with every later control point collapsed onto it.
            if (Testa.points[0] == Testa.points[2])
            {
                Corpo[c].points[0] = Testa.points[0];
                Corpo[c].points[1] = Testa.points[0];
                for (int i = 0; i < Corpo[c].points.Length; i++)
                {
                    Corpo[c].points[i].X = Testa.points[2].X;
                    Corpo[c].points[i].Y = Testa.points[2].Y;

                }
                Corpo[c].points[0] = Corpo[c].position;
                Corpo[c].points[1] = Corpo[c].position;
            }

            Corpo[c].splinePoints = GeneratePath(Corpo[c].points, lentezza);
        }

        /// <summary>
        /// Same derivation as a Corpo segment, using the last Corpo as the predecessor.
        /// </summary>
        private void SetNewPathCoda()
        {
            Coda.points[0] = Coda.position;
            Coda.points[1] = Coda.position;

            Coda.points[2] = Corpo[Corpo.Length - 1].points[2];
            Coda.points[3] = Corpo[Corpo.Length - 1].points[3];

            Coda.points[2].X = Corpo[Corpo.Length - 1].points[2].X + distSegs * -Corpo[Corpo.Length - 1].facing;
            Coda.points[3].X = Corpo[Corpo.Length - 1].points[3].X + distSegs * -Corpo[Corpo.Length - 1].facing;

            Coda.points[4] = Corpo[Corpo.Length - 1].points[4];
            Coda.points[5] = Corpo[Corpo.Length - 1].points[5];
            Coda.points[6] = Corpo[Corpo.Length - 1].points[6];

            Coda.points[4].X = Corpo[Corpo.Length - 1].points[4].X + distSegs * -Corpo[Corpo.Length - 1].facing;
            Coda.points[5].X = Corpo[Corpo.Length - 1].points[5].X + distSegs * -Corpo[Corpo.Length - 1].facing;
            Coda.points[6].X = Corpo[Corpo.Length - 1].points[6].X + distSegs * -Corpo[Corpo.Length - 1].facing;

            // In the collapsed case every Coda point becomes Testa.points[2], and Testa.points[0]
            // and [1] are moved to Coda.position; Testa.splinePoints is already built, so this
            // shows only in later reads of Testa.points, such as the check in SetNewPathCorpo.
            if (Testa.points[0] == Testa.points[2])
            {
                for (int i = 0; i < Testa.points.Length; i++)
                {
                    Coda.points[i].X = Testa.points[2].X;
                    Coda.points[i].Y = Testa.points[2].Y;

                }
                Testa.points[0] = Coda.position; Testa.points[1] = Coda.position;
            }

            Coda.splinePoints = GeneratePath(Coda.points, lentezza);
        }

        #endregion

        #region Unloadcontent

        public override void Unloadcontent(Game game)
        {
        }

        #endregion

        #region Cls

        #endregion

        #region Collision

        
        /// <summary>
        /// Applies one box with fixed damage to the chain, testing Testa, then each active Corpo,
        /// then Coda. The shown damage text is damage × 10, so damage 2 displays -20. Returns at
        /// once when the enemy is already inactive.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (!isActive) return;

            // Testa's damage is tracked in Testa.hitPoints, which StartUp sets to 40.
            if (CollisionCheckBox.Intersects(HitBox(Testa)))
            {
                isGettinHit = true;

                Testa.hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);
                sHit.Clear(); sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                // Killing Testa ends the whole chain: each still-active segment plays the death
                // animation and isActive is cleared, so the later Corpo and Coda checks find
                // nothing active.
                if (Testa.hitPoints <= 0 && isActive)
                {
                    Testa.isActive = false;
                    cine.Add(deathAnimation, Testa.position, spriteCorpo, facing, 1, deathColor, 0);
                    for (int i = 0; i < Corpo.Length; i++)
                        if (Corpo[i].isActive)
                        {
                            Corpo[i].isActive = false;
                            cine.Add(deathAnimation, Corpo[i].position, spriteCorpo, facing, 1, deathColor, 0);
                        }

                    if (Coda.isActive)
                    {
                        Coda.isActive = false;
                        cine.Add(deathAnimation, Coda.position, spriteCorpo, facing, 1, deathColor, 0);
                    }

                    mustReleaseBonus = true;
                    bonusFactor = 10;
                    isActive = false;
                }
            }


            for (int i = 0; i < Corpo.Length; i++)
            {
                if (Corpo[i].isActive)
                {
                    if (CollisionCheckBox.Intersects(HitBox(Corpo[i])))
                    {
                        if (damage > 0)
                        {
                            sHit.Clear(); sHit.Append("-" + (damage * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y - 20), 5f, Color.Red, true, 1, true);
                            audio.PlaySound(hitSoundI);
                        }
                        Corpo[i].hitPoints -= damage;

                        // A broken body segment takes every active segment behind it and Coda with
                        // it; with six Corpo, Corpo[3] reaching zero drops Corpo[3], [4] and [5]
                        // and Coda.
                        if (Corpo[i].hitPoints <= 0)
                        {
                            for (int j = i; j < Corpo.Length; j++)
                            {
                                if (Corpo[j].isActive)
                                {
                                    cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);
                                    deathColor = Color.White;
                                    Corpo[j].isActive = false;
                                    cine.Add(deathAnimation, Corpo[j].position, spriteCorpo, facing, 1, deathColor, 0);

                                    mustReleaseBonus = true;
                                }
                            }
                            if (Coda.isActive)
                            {
                                Coda.isActive = false;
                                cine.Add(deathAnimation, Coda.position, spriteCorpo, facing, 1, deathColor, 0);
                            }
                        }
                    }
                }
            }

            // Coda has no health of its own here: a hit subtracts from Testa.hitPoints and removes
            // Coda at once.
            if (CollisionCheckBox.Intersects(HitBox(Coda)))
            {
                if (Coda.isActive)
                {
                    Testa.hitPoints -= damage;
                    if (damage > 0)
                    {
                        sHit.Clear(); sHit.Append("-" + (damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y - 20), 5f, Color.Red, true, 1, true);
                    }
                    cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);

                    Coda.isActive = false;
                    cine.Add(deathAnimation, Coda.position, spriteCorpo, facing, 1, deathColor, 0);

                    mustReleaseBonus = true;
                }
            }
        }
        /// <summary>
        /// Runs each weapon in lb against Testa, each active Corpo and Coda in that order, with the
        /// same death rules as the fixed-damage collision plus scoring and status effects. isFlamed
        /// and isGettinHit are cleared first, so after the call they reflect only this call's hits.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isFlamed = false;
            isGettinHit = false;

            foreach (Weapon b in lb)
            {
                if (b.isActiveAndReady() && b.HitBox.Intersects(HitBox(Testa)))
                {
                    Testa.hitPoints -= b.damage;

                    isGettinHit = true;

                    if (b.damage > 0)
                    {
                        sHit.Clear(); sHit.Append("-" + ((int)b.damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y -20), 5f, Color.Red, true, b.facing, true);
                    }

                    // Non-passable weapons are switched off after a hit; passable ones stay active
                    // and play their passable-hit sound if one is set.
                    if (!b.isEnemyPassable) b.isActive = false;
                    cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);
                    if (b.isEnemyPassable)
                    {
                        if (b.hitPassableSoundInstance != null)
                            audio.PlaySound(b.hitPassableSoundInstance);
                    }
                    else b.PlayHitSound(audio);

                    // Armour wear 3 tints the death animations cyan.
                    deathColor = Color.White;
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;
                    
                    if (Testa.hitPoints <= 0 && isActive)
                    {
                        // A head kill scores 100, or 200 with hasQuadrifoglio.
                        kandar.scorePoints += 100 * (kandar.hasQuadrifoglio ? 2 : 1);
                        Testa.isActive = false;
                        cine.Add(deathAnimation, Testa.position, spriteCorpo, facing, 1, deathColor, 0);
                        for (int i = 0; i < Corpo.Length; i++)
                            if (Corpo[i].isActive)
                            {
                                Corpo[i].isActive = false;
                                cine.Add(deathAnimation, Corpo[i].position, spriteCorpo, facing, 1, deathColor, 0);
                            }

                        if (Coda.isActive)
                        {
                            Coda.isActive = false;
                            cine.Add(deathAnimation, Coda.position, spriteCorpo, facing, 1, deathColor, 0);
                        }

                        mustReleaseBonus = true;
                        bonusFactor = 10;
                        isActive = false;
                    }

                    // Flame only tints for this call because isFlamed is reset at its start, while
                    // burning, poison and freeze stay set here; each label is shown only when that
                    // state is newly entered.
                    if (b.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red; 
                    }

                    if (b.mustBurn)
                    {
                        if (!isBurning)
                        {
                            strEffect.Clear(); strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2), 
                                b.Position.Y - 40), 20f, Color.Red, true, b.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red; 
                    }
                    if (b.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        {
                            strEffect.Clear(); strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                                b.Position.Y - 40), 20f, Color.Violet, true, b.facing, true);
                        }
                        isPoisoned = true;
                    }
                    if (b.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;
                        // Freeze lasts MaxFreezeTime seconds, counted down in Update.
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;

                        strEffect.Clear(); strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                            b.Position.Y - 40), 20f, Color.Blue, true, b.facing, true);
                    }
                }

                for (int i = 0; i < Corpo.Length; i++)
                {
                    if (Corpo[i].isActive)
                    {
                        if (b.isActiveAndReady() && b.HitBox.Intersects(HitBox(Corpo[i])))
                        {
                            if (b.damage > 0)
                            {
                                sHit.Clear(); sHit.Append("-" + ((int)b.damage * 10));
                                txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                                
                                if (b.isEnemyPassable){ }
                                else
                                    b.PlayHitSound(audio);
                            }
                            Corpo[i].hitPoints -= b.damage;
                            if (!b.isEnemyPassable) b.isActive = false;

                            if (Corpo[i].hitPoints <= 0)
                            {
                                // A body break scores 10, or 20 with hasQuadrifoglio, once per
                                // break however many segments it removes.
                                kandar.scorePoints += 10 * (kandar.hasQuadrifoglio? 2 : 1);
                                for (int j = i; j < Corpo.Length; j++)
                                {
                                    if (Corpo[j].isActive)
                                    {
                                        cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);

                                        deathColor = Color.White;
                                        if (kandar.armourWear == 3) deathColor = Color.Cyan;
                                        Corpo[j].isActive = false;
                                        cine.Add(deathAnimation, Corpo[j].position, spriteCorpo, facing, 1, deathColor, 0);

                                        mustReleaseBonus = true;
                                        if (b.mustFreeze && !isFreezed)
                                        {
                                            isFreezed = true;
                                            freezeTime = MaxFreezeTime;
                                            blinkFreezeTimer = MaxBlinkFreezeTime;
                                        }
                                    }
                                }
                                if (Coda.isActive)
                                {
                                    Coda.isActive = false;
                                    cine.Add(deathAnimation, Coda.position, spriteCorpo, facing, 1, deathColor, 0);
                                }
                            }
                            if (b.mustFlame)
                            {
                                isFlamed = true;
                                deathColor = Color.Red; 
                            }
                            if (b.mustBurn)
                            {
                                if (!isBurning)
                                {
                                    strEffect.Clear(); strEffect.Append("BURNING!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                                        b.Position.Y - 40), 20f, Color.Red, true, b.facing, true);
                                }
                                isBurning = true;
                                isFlamed = true;
                                deathColor = Color.Red; 
                            }
                            if (b.mustPoison && !isPoisoned)
                            {
                                if (!isPoisoned)
                                {
                                    strEffect.Clear(); strEffect.Append("POISONED!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                                        b.Position.Y - 40), 20f, Color.Violet, true, b.facing, true);
                                }
                                isPoisoned = true;
                            }
                            if (b.mustFreeze && !isFreezed)
                            {
                                isFreezed = true;
                                freezeTime = MaxFreezeTime;
                                blinkFreezeTimer = MaxBlinkFreezeTime;

                                strEffect.Clear(); strEffect.Append("FROZEN!");
                                txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                                    b.Position.Y - 40), 20f, Color.Blue, true, b.facing, true);
                            }
                        }
                    }
                }

                // As in the fixed-damage path, a Coda hit subtracts from Testa.hitPoints and
                // removes Coda outright.
                if (b.isActiveAndReady() && b.HitBox.Intersects(HitBox(Coda)))
                {
                    if (Coda.isActive)
                    {
                        Testa.hitPoints -= b.damage;
                        if (b.damage > 0)
                        {
                            sHit.Clear(); sHit.Append("-" + ((int)b.damage * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                        }
                        if (!b.isEnemyPassable) b.isActive = false;
                        cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);

                        if (b.isEnemyPassable)
                        { }
                        else
                            b.PlayHitSound(audio);

                        deathColor = Color.White;
                        if (kandar.armourWear == 3) deathColor = Color.Cyan;
                        Coda.isActive = false;
                        cine.Add(deathAnimation, Coda.position, spriteCorpo, facing, 1, deathColor, 0);

                        mustReleaseBonus = true;
                        if (b.mustFlame)
                        {
                            isFlamed = true;
                            deathColor = Color.Red; 
                        }
                        if (b.mustBurn)
                        {
                            if (!isBurning)
                            {
                                strEffect.Clear(); strEffect.Append("BURNING!");
                                txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                                    b.Position.Y - 40), 20f, Color.Red, true, b.facing, true);
                            }
                            isBurning = true;
                            isFlamed = true;
                            deathColor = Color.Red; 
                        }
                        if (b.mustPoison && !isPoisoned)
                        {
                            if (!isPoisoned)
                            {
                                strEffect.Clear(); strEffect.Append("POISONED!");
                                txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                                    b.Position.Y - 40), 20f, Color.Violet, true, b.facing, true);
                            }
                            isPoisoned = true;
                        }
                        if (b.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;

                            strEffect.Clear(); strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1f, new Vector2((CollisionBox.X + CollisionBox.Width / 2),
                                b.Position.Y - 40), 20f, Color.Blue, true, b.facing, true);
                        }
                    }
                }
            }
        }
        #endregion

        #region Update/Walk

        /// <summary>
        /// Per-frame step. Collisions run before movement, so hits are judged on last frame's
        /// positions. While frozen the chain neither turns, moves nor harms the player; only the
        /// freeze timers and shake run.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            deathColor = Color.White;
            isGettinHit = false;
            isSpawning = false;

            // Wind lasts maxTimeToBeWinded seconds; meanwhile the Walk methods return early, so
            // segments hold position while their delay timers keep counting.
            if (isWinded)
            {
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }

            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

            if (isFreezed)
            {
                // Shake in the last third of the freeze: a step happens only when sFrz was
                // non-positive, so from StartUp's vFrz = -4 and sFrz = -1 position.X goes +4,
                // stays, -4, stays, and repeats.
                if (freezeTime < MaxFreezeTime / 3.0f)
                {
                    if (sFrz <= 0) { vFrz *= -1; position.X += vFrz; }
                    sFrz *= -1;
                }
                // Math.Max keeps both timers from going below zero, and the freeze ends on the
                // frame freezeTime reaches zero.
                if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                if (freezeTime <= 0) isFreezed = false;
            }
            else
            { 
            //--direzione testa//
            if (Testa.position.X + 50 < kandar.Position.X + 50) Testa.direction = 1;
            else Testa.direction = -1;

            // Testa faces 1 when its X is less than the player's; the +50 on both sides of the
            // test above cancels out.
            Testa.facing = Testa.direction;
            
            //--direzione corpo//
            for (int i = 0; i < Corpo.Length; i++)
            {
                // Each Corpo turns toward the player on its own, and its facing sets the sideways
                // shift the next segment uses when it re-plans.
                if (Corpo[i].position.X < kandar.Position.X) Corpo[i].direction = 1;
                else Corpo[i].direction = -1;

                Corpo[i].facing = Corpo[i].direction;
            }

            //--direzione coda//
            if (Coda.position.X < Corpo[0].position.X + 50) Coda.direction = 1;
            else Coda.direction = -1;

            Coda.facing = Coda.direction;

            //--movimento testa//
            WalkTesta();
            // When Testa reaches its last sample, a new path is planned toward the player's
            // position offset by (30, 40).
            if (!(walkCountTesta < Testa.splinePoints.Length - 1))
            {
                walkCountTesta = 0;
                SetNewPathTesta(new Vector2(kandar.Position.X + 30, kandar.Position.Y + 40));
            }

            //--movimento corpo//
            for (int i = 0; i < Corpo.Length; i++)
            {
                // A Corpo steps only after its delay; its timer is never reset, so afterwards it
                // steps every frame.
                timeToWalkCorpo[i] += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToWalkCorpo[i] > maxTimeToWalkCorpo[i]) WalkCorpo(i);

                // A finished Corpo re-plans from its predecessor's current points.
                if (!(walkCountCorpo[i] < Corpo[i].splinePoints.Length - 1))
                {
                    walkCountCorpo[i] = 0;
                    SetNewPathCorpo(i);
                }
            }

            //--movimento coda//
            timeToWalkCoda += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Coda's end-of-path check sits inside the delay test, unlike Corpo's; once its delay
            // has passed the two behave the same.
            if (timeToWalkCoda > maxTimeToWalkCoda)
            {
                WalkCoda();
                if (!(walkCountCoda < Coda.splinePoints.Length - 1))
                {
                    SetNewPathCoda();
                    walkCountCoda = 0;
                }
            }

            // Contact damage: any active segment overlapping the player sets kandar.isGettingHit,
            // unless the chain is leaving.
            if (!isLeaving)
            {
                if (Testa.isActive && (HitBox(Testa).Intersects(kandar.HitBox) && !isFreezed) && !kandar.isGettingHit)
                    kandar.isGettingHit = true;

                foreach (Drakeseg c in Corpo)
                {
                    if (c.isActive && (HitBox(c).Intersects(kandar.HitBox) && !isFreezed) && !kandar.isGettingHit)
                        kandar.isGettingHit = true;
                }

                if (Coda.isActive && (HitBox(Coda).Intersects(kandar.HitBox) && !isFreezed) && !kandar.isGettingHit)
                    kandar.isGettingHit = true;
            }

            // The enemy deactivates once Testa is more than 2000 px from the player horizontally;
            // this test does not run while frozen.
            if (Math.Abs(kandar.Position.X - Testa.position.X) > 2000) isActive = false;
            }
        }
        /// <summary>
        /// Does nothing here; movement is done by WalkTesta, WalkCorpo and WalkCoda from Update.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
        }

        /// <summary>
        /// Moves Testa to its current sample and advances the index, holding at the last sample so
        /// Update can spot the end and re-plan. An inactive Testa keeps advancing the index without
        /// moving.
        /// </summary>
        public void WalkTesta()
        {
            if (isWinded) return;

            if (Testa.isActive) Testa.position = Testa.splinePoints[walkCountTesta];

            if (walkCountTesta < Testa.splinePoints.Length - 1) walkCountTesta++;
        }

        /// <summary>
        /// Same stepping as WalkTesta for one Corpo, using its own entry in walkCountCorpo.
        /// </summary>
        public void WalkCorpo(int corpo)
        {
            if (isWinded) return;

            if (Corpo[corpo].isActive) Corpo[corpo].position = Corpo[corpo].splinePoints[walkCountCorpo[corpo]];

            if (walkCountCorpo[corpo] < Corpo[corpo].splinePoints.Length - 1) walkCountCorpo[corpo]++;
        }

        /// <summary>
        /// Same stepping as WalkTesta for Coda.
        /// </summary>
        public void WalkCoda()
        {
            if (isWinded) return;

            if (Coda.isActive) Coda.position = Coda.splinePoints[walkCountCoda];

            if (walkCountCoda < Coda.splinePoints.Length - 1) walkCountCoda++;
        }

        /// <summary>
        /// Samples a Catmull-Rom spline through the control points: points.Length - 3 sections,
        /// four for seven points, each from points[i + 1] to points[i + 2] at t = 0, 1/numPoints
        /// and so on up to but excluding 1. With 45 samples the path has 4 × 45 + 1 = 181 points,
        /// one per frame of movement.
        /// </summary>
        private Vector2[] GeneratePath(Vector2[] points, int numPoints)
        {
            // Level 4 adds half again, integer-halved, so 45 becomes 67; poison then doubles, so
            // 45 gives 90, or 134 on level 4. The count is fixed when the path is planned, so
            // poison slows only paths planned while it lasts.
            int numPointsh = numPoints / 2;
            if (level == 4) numPoints += numPointsh;
            if (isPoisoned) numPoints *= 2;
            List<Vector2> path = new List<Vector2>();
            for (int i = 0; i < points.Length - 3; i++)
            {
                for (int j = 0; j < numPoints; j++)
                {
                    path.Add(PointOnCurve(
                        points[i],
                        points[i + 1],
                        points[i + 2],
                        points[i + 3],
                        (1.0f / numPoints) * j));
                }
            }

            //This code ensures the end of the spline is the same as the last control point...
            //Without this the end of the spline would terminate after the beginning of the final curve...
            path.Add(points[points.Length - 2]);
            return path.ToArray();
        }
        /// <summary>
        /// Uniform Catmull-Rom interpolation: t = 0 gives p1 and t = 1 gives p2, while p0 and p3
        /// only set the tangents; X and Y use the same cubic independently.
        /// </summary>
        public static Vector2 PointOnCurve(Vector2 p0,
            Vector2 p1,
            Vector2 p2,
            Vector2 p3,
            float t)
        {
            Vector2 pos = new Vector2();
            float t2 = t * t;
            float t3 = t2 * t;
            pos.X = 0.5f * ((2.0f * p1.X) +
                (-p0.X + p2.X) * t +
                (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * t2 +
                (-p0.X + 3.0f * p1.X - 3.0f * p2.X + p3.X) * t3);
            pos.Y = 0.5f * ((2.0f * p1.Y) +
                (-p0.Y + p2.Y) * t +
                (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * t2 +
                (-p0.Y + 3.0f * p1.Y - 3.0f * p2.Y + p3.Y) * t3);
            return pos;
        }

        #endregion

        

        #region Attack

        public override void Attack()
        {

        }

        /// <summary>
        /// This enemy reports no additive weapons.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {

        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws Coda, then each active Corpo, then Testa, all in one shared tint chosen by
        /// later-wins order: white, deathColor when hit, cyan when frozen, a random violet when
        /// poisoned, red when flamed and the cycling burn colour when burning. Animation is paused
        /// on every segment while frozen.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing is drawn until an animation has been played into Testa's sprite, which
            // LoadContent and StartUp do.
            if (Testa.sprite.Animation == null)
                return;

            color = Color.White;
            if (isGettinHit) color = deathColor;
            if (isFreezed) color = Color.Cyan;

            Testa.sprite.Animation.mustAnimate = true;  //Se animi su singolo animation
            foreach (Drakeseg d in Corpo) d.sprite.Animation.mustAnimate = true;    //Se animi su corpo
            Coda.sprite.Animation.mustAnimate = true;    //Se animi su singolo animation

            if (isFreezed)
            {
                Testa.sprite.Animation.mustAnimate = false;
                foreach (Drakeseg d in Corpo) d.sprite.Animation.mustAnimate = false;    //Se animi su corpo
                Coda.sprite.Animation.mustAnimate = false;
            }

            if (isPoisoned)
            {
                // Poison draws a new R from 120 to 154 and B from 180 to 244 each frame, so the
                // violet varies from frame to frame.
                deathColor = Color.DarkViolet; deathColor.R = (byte)n.Next(120, 155); deathColor.B = (byte)n.Next(180, 245);
                color = deathColor;
            }
            if (isFlamed) color = Color.Red;
            if(isBurning)
            {
                // G rises by 18 per draw and wraps past 255 under C#'s default unchecked
                // arithmetic, so 250 becomes 12; deathColor takes this colour too.
                burnColor.G += 18; deathColor = burnColor;
                color = deathColor;
            }

            if (Coda.isActive)
            {
                // Facing 1 draws unflipped, and any other value flips horizontally.
                if (Coda.facing == 1)
                    Coda.sprite.Draw(gameTime, sb, Coda.position, posSprite, 0, 1, SpriteEffects.None, color, isGameAnimatingSprites);
                else
                    Coda.sprite.Draw(gameTime, sb, Coda.position, posSprite, 0, 1, SpriteEffects.FlipHorizontally, color, isGameAnimatingSprites);
            }

            foreach (Drakeseg c in Corpo)
            {
                if (c.isActive)
                {
                    if (c.facing == 1)
                        c.sprite.Draw(gameTime, sb, c.position, posSprite, 0, 1, SpriteEffects.None, color, isGameAnimatingSprites);
                    else
                        c.sprite.Draw(gameTime, sb, c.position, posSprite, 0, 1, SpriteEffects.FlipHorizontally, color, isGameAnimatingSprites);
                }
            }

            if (Testa.isActive)
            {
                if (Testa.facing == 1)
                    Testa.sprite.Draw(gameTime, sb, Testa.position, posSprite, 0, 1, SpriteEffects.None, color, isGameAnimatingSprites);
                else
                    Testa.sprite.Draw(gameTime, sb, Testa.position, posSprite, 0, 1, SpriteEffects.FlipHorizontally, color, isGameAnimatingSprites);
            }
        }
        #endregion
    }
}
