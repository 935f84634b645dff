/*
 * Builds Kandar outside the screen stack, over ground made of line segments, and drives him with a
 * frame loop that calls the gameplay screen's pieces in the screen's order. World holds what one
 * frame needs and what carries over between frames: the player, the level-1 bonus manager and its
 * lanterns, the helpers, the ground arrays passed by ref, the level position and the running total
 * time. Build loads content and sets everything up on the game thread, then runs 30 frames so
 * Kandar settles on the floor. Tests then hold keys, set fields directly or drop bonus icons, and
 * assert on the player's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using static Cast_Of_The_Seven_Godsends.Tests.GameFixture;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // Kandar as the gameplay screen drives him: each frame LevelBonusManager.Update for level 1, then HandleCollisions,
    // Update (input and physics), UpdateWeapons (Engine.Update's living-player path), Cinemation, TextPointDraw, and the draws.
    [Collection("Game")]
    public class PlayerTests
    {
        readonly GameFixture fx;
        /// <summary>
        /// Y of the flat floor. Standing on it, Kandar's Position.Y is Floor - 128 = 342.
        /// </summary>
        const float Floor = 470;

        public PlayerTests(GameFixture fx)
        {
            this.fx = fx;
        }

        class World
        {
            public Player kandar;
            public LevelBonusManager bonus;
            public Cinemation cine = new Cinemation();
            public TextPointDraw txt;
            public AudioManager audio = new AudioManager();
            public ImageViewer img = new ImageViewer(5);
            /// <summary>
            /// Both arrays are passed by ref each frame; walls stays empty for every test.
            /// </summary>
            public GroundTile[] grounds, walls = new GroundTile[0];
            /// <summary>
            /// Checkpoint value written by ref by the bonus manager: 1.0 at the start, and 1.2 is
            /// expected once the second lantern is reached.
            /// </summary>
            public float levelPos = 1.0f;
            /// <summary>
            /// Grows by 1/60 s in every Frame and gives each GameTime its total.
            /// </summary>
            public TimeSpan total;
            public SpriteBatch sb;
        }

        static GroundTile Segment(float x1, float y1, float x2, float y2)
        {
            GroundTile g = new GroundTile();
            g.pointA = new Vector2(x1, y1);
            g.pointB = new Vector2(x2, y2);
            return g;
        }

        // Kandar standing at the start of level 1 (SetUp puts him at 509, 300) over a flat floor, plus the given segments.
        World Build(params GroundTile[] more)
        {
            World w = fx.Run(() =>
            {
                ContentManager cm = new ContentManager(fx.Game.Services, "Content");
                Art.Load(cm);
                WeaponAudioManager.Load(cm);
                SpriteFont font = cm.Load<SpriteFont>("Fonts/Font20");
                World nw = new World { txt = new TextPointDraw(font), sb = new SpriteBatch(fx.Game.GraphicsDevice) };
                // The floor runs from x -200 to 30000 and the extra segments follow it, so the
                // floor is index 0 and the first extra segment is index 1.
                nw.grounds = new[] { Segment(-200, Floor, 30000, Floor) }.Concat(more).ToArray();
                for (int i = 0; i < nw.grounds.Length; i++) nw.grounds[i].index = i;
                // Gamepad A and X and keys Space and Z; the tests jump with Space and shoot with
                // Z.
                nw.kandar = new Player(cm, new Vector2(509, 300), fx.Screens, font, Buttons.A, Buttons.X, Keys.Space, Keys.Z);
                nw.kandar.SetUp();
                nw.bonus = new LevelBonusManager(cm);
                nw.bonus.Init(1, cm, Difficulty.Normal);
                nw.bonus.SetUp();
                return nw;
            });
            // 30 frames let him drop from y 300 onto the floor at 342.
            Frames(w, 30);
            return w;
        }

        static void Frame(World w, params Keys[] keys)
        {
            w.total += TimeSpan.FromSeconds(1.0 / 60);
            GameTime gt = new GameTime(w.total, TimeSpan.FromSeconds(1.0 / 60));
            // The camera is a fixed offset from Kandar, recomputed every frame from his current
            // position.
            Vector2 camera = w.kandar.Position - new Vector2(600, 400);
            // Bonuses first: an armour taken starts Kandar's wearing animation, which his Update sets up before the draw.
            w.bonus.Update(gt, w.kandar, ref w.levelPos, w.cine, w.txt, ref w.grounds, w.audio, 1, w.grounds.Length);
            // Collisions run before Update, as on the gameplay screen, so Update sees this frame's
            // ground contact.
            w.kandar.HandleCollisions(ref w.grounds, -1000, 30000, 1f, 1, w.audio, gt);
            w.kandar.Update(gt, new KeyboardState(keys), new GamePadState(), new TouchCollection(), new AccelerometerState(Vector3.Zero, false),
                            DisplayOrientation.Default, camera, -1000, 30000, 1f, w.cine, w.audio, w.bonus, w.img, w.txt, 1, false, Difficulty.Normal);
            w.kandar.UpdateWeapons(gt, ref w.grounds, ref w.walls, 2000, w.cine, 1f, camera, w.audio, 1);
            w.cine.Update();
            w.txt.Update(gt);

            // Sprites advance as they are drawn (Kandar's armour-wearing and magic animations end on a frame).
            w.sb.Begin();
            w.bonus.Draw(w.sb, gt, true);
            w.bonus.DrawAttractive(w.sb, gt, true);
            w.kandar.DrawFamiglio(gt, w.sb, true);
            w.kandar.Draw(gt, w.sb, true, false);
            w.kandar.DrawWeapons(gt, w.sb, false, true);
            w.cine.Draw(w.sb, gt, true);
            w.sb.End();
        }

        void Frames(World w, int n, params Keys[] keys)
        {
            fx.Run(() => { for (int i = 0; i < n; i++) Frame(w, keys); });
        }

        void Hit(World w)
        {
            Frames(w, 150);   // the invincibility of the last hit (2 s) runs out
            // Raising isGettingHit delivers a hit; one frame lets Update apply it.
            w.kandar.isGettingHit = true;
            Frames(w, 1);
        }

        [Fact]
        public void KandarLandsOnTheFloorJumpsUpAndFallsBack()
        {
            World w = Build();
            Assert.True(w.kandar.IsOnGround);
            Assert.Equal(Floor - 128, w.kandar.Position.Y);

            float top = w.kandar.Position.Y;
            int frames = 0;
            fx.Run(() =>
            {
                // Space is held from the first frame; the loop records the highest point reached
                // and stops on landing or after 200 frames.
                Frame(w, Keys.Space);
                do { Frame(w, Keys.Space); top = Math.Min(top, w.kandar.Position.Y); frames++; }
                while (!w.kandar.IsOnGround && frames < 200);
            });
            // The peak has to lie 80..200 above standing height, the airtime 15..60 frames, and he
            // has to land back on exactly the same Y.
            Assert.InRange(Floor - 128 - top, 80, 200);
            Assert.InRange(frames, 15, 60);
            Assert.Equal(Floor - 128, w.kandar.Position.Y);
        }

        [Fact]
        public void KandarRunsRightUntilAWallAndJumpsOntoAStep()
        {
            // A nearly vertical wall at x 1200 from y 200 down to the floor, and a step at y 380
            // from x 1700 to 3000.
            World w = Build(Segment(1200, 200, 1201, Floor), Segment(1700, 380, 3000, 380));
            Frames(w, 90, Keys.Right);
            // Running right for 90 frames, his right edge stops against the wall, somewhere in
            // 1000..1220.
            Assert.InRange(w.kandar.HitBox.Right, 1000, 1220);
            Assert.True(w.kandar.IsOnGround);

            // Index 1 is the wall, as the floor is index 0.
            w.grounds[1].pointA.Y = w.grounds[1].pointB.Y = 1000;   // the wall sinks out of the way
            Frames(w, 60, Keys.Right);
            Assert.True(w.kandar.Position.X > 1400);
            fx.Run(() =>
            {
                // Run until x 1850, which is over the step, then jump while still moving right,
                // then stand idle, so that he ends on the step at 380 - 128 = 252.
                for (int i = 0; i < 150 && w.kandar.Position.X < 1850; i++) Frame(w, Keys.Right);
                for (int i = 0; i < 40; i++) Frame(w, Keys.Right, Keys.Space);
                for (int i = 0; i < 40; i++) Frame(w);
            });
            Assert.True(w.kandar.IsOnGround);
            Assert.Equal(380 - 128, w.kandar.Position.Y);
        }

        [Fact]
        public void ArmourTakesAHitThenFallsOffAndDeathsFamiliarComesThenALifeIsLost()
        {
            World w = Build();
            Player k = w.kandar;
            // Silver armour with its HP filled; the next assert pins maxHPArmor to 1.
            fx.Run(() => { k.armourWear = 1; k.SwitchArmour(); k.HPArmor = k.maxHPArmor; });
            Assert.Equal(1, k.HPArmor);

            // Each hit is taken one at a time: the first empties the armour's HP, the second
            // removes the armour and summons FamiglioMorte, and the third costs a life and
            // dismisses that familiar.
            Hit(w);
            Assert.Equal(1, k.armourWear);
            Assert.Equal(0, k.HPArmor);

            Hit(w);
            Assert.Equal(0, k.armourWear);
            Assert.True(k.FamiglioMorte.isActive);
            Assert.True(k.IsAlive);

            Hit(w);
            Assert.False(k.IsAlive);
            Assert.Equal(Player.KANDAR_DEFAULT_LIVES - 1, k.lives);
            Assert.False(k.FamiglioMorte.isActive);
        }

        [Fact]
        public void HoldingShotInPiagheArmourChargesManaAndReleasingCastsTheMagic()
        {
            World w = Build();
            Player k = w.kandar;
            // The charge time is fetched after the armour switch.
            fx.Run(() => { k.armourWear = 2; k.SwitchArmour(); k.GetTimeToChargeMana(); });
            // One frame presses Z, then 30 held frames have to build 2.5..3.5, about one unit per
            // ten frames.
            Frames(w, 1, Keys.Z);
            Frames(w, 30, Keys.Z);
            Assert.InRange(k.manaCharged, 2.5f, 3.5f);
            // Z released for 10 frames after too short a hold.
            Frames(w, 10);
            Assert.False(k.isMagicExecuting);    // released too early: no magic, the charge drains away
            Assert.Equal(0, k.manaCharged);

            Frames(w, 1, Keys.Z);
            // At about ten frames a unit, maxManaCharge × 10 + 5 held frames reach the full charge
            // with a few frames to spare; releasing then starts the magic.
            Frames(w, (int)(k.maxManaCharge * 10) + 5, Keys.Z);
            Assert.Equal(k.maxManaCharge, k.manaCharged, 1);
            Frames(w, 1);
            Assert.True(k.isMagicExecuting);
        }

        static List<Bonus> Icons(LevelBonusManager b)
        {
            // Reads the manager's private icon list by reflection.
            return Field<List<Bonus>>(b, "iconeBonus");
        }

        // Drops an icon as AddBonus does, moved over Kandar's head, and lets it fall onto him.
        void Take(World w, Action<LevelBonusManager, Vector2> drop)
        {
            fx.Run(() =>
            {
                drop(w.bonus, w.kandar.Position);
                // The new icon is placed centred over Kandar's hitbox and 100 units above his
                // position; 20 frames let it fall onto him.
                Icons(w.bonus).Last().Position = new Vector2(w.kandar.HitBox.Center.X - Bonus.Size / 2, w.kandar.Position.Y - 100);
            });
            Frames(w, 20);
        }

        // A misc icon as LevelBonusManager.AddBonus hands it out.
        static void DropVari(World w, int kind, Vector2 pos, bool isPoints = false)
        {
            // Built by the fixture's Vari and added straight to the icon list, skipping AddBonus's
            // random choice of kind.
            BonusVari icon = Vari(w.bonus, w.kandar, kind, pos, isPoints);
            icon.isActive = true;
            Icons(w.bonus).Add(icon);
        }

        void TakeVari(World w, int kind, bool isPoints = false)
        {
            Take(w, (b, pos) => DropVari(w, kind, pos, isPoints));
        }

        [Fact]
        public void TakenIconsGiveArmourPrismWeaponPointsLifeAndFamiliars()
        {
            World w = Build();
            Player k = w.kandar;

            // The same great-sphere call is made twice: the first gives armour 1, and the second,
            // made while wearing it, gives the prism.
            Take(w, (b, pos) => b.AddBonus(true, false, k, pos, 1));        // great sphere, no armour: silver armour
            Frames(w, 60);
            Assert.Equal(1, k.armourWear);

            Take(w, (b, pos) => b.AddBonus(true, false, k, pos, 1));        // great sphere in silver: the ruby prism
            Assert.True(k.hasMagicMarble);
            Assert.Equal(1, k.magicMarbleWear);

            int weapon = k.weaponToLaunch;
            // The weapon has to change to a different one in 1..3.
            Take(w, (b, pos) => b.AddBonus(false, true, k, pos, 1));        // a sphere holding a weapon: another weapon
            Assert.NotEqual(weapon, k.weaponToLaunch);
            Assert.InRange(k.weaponToLaunch, 1, 3);

            int points = k.scorePoints, lives = k.lives;
            // Kind 5 as points adds 500, kind 2 adds a life, kind 4 summons FamiglioDraghetto and
            // then FamiglioGazza, and kind 7 gives the gold shield.
            TakeVari(w, 5, true);
            Assert.Equal(points + 500, k.scorePoints);
            TakeVari(w, 2);
            Assert.Equal(lives + 1, k.lives);
            TakeVari(w, 4);
            Assert.True(k.FamiglioDraghetto.isActive);
            TakeVari(w, 4);
            Assert.True(k.FamiglioGazza.isActive);
            TakeVari(w, 7);
            Assert.True(k.hasGoldShield);

            // An icon nobody takes goes away after its time, with no effect.
            points = k.scorePoints;
            // Dropped 600 units to the right so it falls out of his reach.
            fx.Run(() => DropVari(w, 0, k.Position + new Vector2(600, -100)));
            // The icon has to still be there half a second before MaxTimeToRest seconds and gone
            // 40 frames later, with the score unchanged.
            Frames(w, 60 * (int)Bonus.MaxTimeToRest - 30);
            Assert.Single(Icons(w.bonus));
            Frames(w, 40);
            Assert.Empty(Icons(w.bonus));
            Assert.Equal(points, k.scorePoints);
        }

        [Fact]
        public void DraghettoLastsFifteenSecondsAndGazzaTwelveTheGyroscopeExtendsThem()
        {
            World w = Build();
            Player k = w.kandar;
            fx.Run(() => { k.FamiglioDraghetto.isActive = true; k.FamiglioGazza.isActive = true; });
            // Gazza still active at 11 s and gone by 13 s; Draghetto active at 13 s and gone by 16
            // s.
            Frames(w, 11 * 60);
            Assert.True(k.FamiglioGazza.isActive);
            Frames(w, 2 * 60);
            Assert.False(k.FamiglioGazza.isActive);
            Assert.True(k.FamiglioDraghetto.isActive);
            Frames(w, 3 * 60);
            Assert.False(k.FamiglioDraghetto.isActive);

            // With hasGiroScopio, a fresh Draghetto has to last past 17 s and be gone by 20 s.
            fx.Run(() => { k.hasGiroScopio = true; k.FamiglioDraghetto.isActive = true; });
            Frames(w, 17 * 60);
            Assert.True(k.FamiglioDraghetto.isActive);
            Frames(w, 3 * 60);
            Assert.False(k.FamiglioDraghetto.isActive);
        }

        [Fact]
        public void ALanternShotBeforeItIsReachedBreaksForABonusAReachedOneIsTheCheckpoint()
        {
            World w = Build();
            Lanterna first = w.bonus.lanterna[0], second = w.bonus.lanterna[1];
            Assert.Equal(LevelPosVectors.L1A_LANTERNA_DOPO_CATACOMBE, first.position);
            fx.Run(() =>
            {
                // Both lanterns are moved onto his path on the floor, at x 900 and 1300.
                first.position = new Vector2(900, Floor - 128);
                second.position = new Vector2(1300, Floor - 128);
            });

            // Up to ten tries of one Z frame followed by 20 frames for the shot to fly, stopping
            // once the first lantern breaks.
            for (int i = 0; i < 10 && !first.isBroken; i++)
            {
                Frames(w, 1, Keys.Z);
                Frames(w, 20);
            }
            Assert.True(first.isBroken);
            Assert.False(first.isOn);
            // A broken lantern is not lit and does not move the checkpoint.
            Assert.Equal(1.0f, w.levelPos);

            // Running right for 120 frames reaches the second lantern, which has to light up and
            // set levelPos to 1.2.
            Frames(w, 120, Keys.Right);
            Assert.True(second.isOn);
            Assert.False(second.isBroken);
            Assert.Equal(1.2f, w.levelPos);

            // After Reset(1) the broken first lantern is expected to be gold.
            w.bonus.Reset(1);
            Assert.True(first.isGold);
        }
    }
}
