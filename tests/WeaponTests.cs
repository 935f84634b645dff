/*
 * These tests drive the weapon classes the way the game does, with a real graphics device and
 * loaded content that are reached through the shared fixture. Build creates a fresh WeaponManager
 * and its companions. Launch takes weapons from the manager's pools and shoots them. RunUntilSpent
 * steps, collides and draws them frame by frame. Once every weapon is inactive, RunUntilSpent
 * hands the list back to WeaponManager.Update, so a test can relaunch and count what the pool
 * yields again. Two tests exercise Weapon alone with no graphics, and one checks that the embedded
 * trajectory files parse under a comma-decimal culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // Kandar's weapons as Player drives them: WeaponManager.Add, then each frame the idle count, Move and the
    // blocking-ground check (Player.UpdateWeapons), then WeaponManager.Update putting the spent ones back in their pools.
    [Collection("Game")]
    public class WeaponTests
    {
        /// <summary>
        /// Shared game fixture. Work that needs the graphics device or content goes through fx.Run,
        /// which also returns the delegate's result.
        /// </summary>
        readonly GameFixture fx;
        /// <summary>
        /// Launch point for every weapon, and the origin that the position assertions are measured
        /// from.
        /// </summary>
        static readonly Vector2 Kandar = new Vector2(1000, 500);
        /// <summary>
        /// One frame at 60 fps in seconds. It is the Move step and the GameTime's elapsed time, so
        /// 30 frames are half a second.
        /// </summary>
        const float Elapsed = 1f / 60;

        public WeaponTests(GameFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Holds the state one test shares across launches: the manager's pools, the Cinemation
        /// whose animationList collects miss animations, the live weapon list, and the walls that
        /// checkCollision tests against. The walls start empty, so nothing is hit unless a test
        /// sets them.
        /// </summary>
        class Arsenal
        {
            public WeaponManager manager;
            public Cinemation cine = new Cinemation();
            public AudioManager audio = new AudioManager();
            public List<Weapon> weapons = new List<Weapon>();
            public List<Weapon> offWeapons = new List<Weapon>();
            public GroundTile[] walls = new GroundTile[0];
            public SpriteBatch sb;
        }

        Arsenal Build()
        {
            return fx.Run(() =>
            {
                // Art and weapon audio are loaded from this ContentManager before the
                // WeaponManager is built from it.
                ContentManager cm = new ContentManager(fx.Game.Services, "Content");
                Art.Load(cm);
                WeaponAudioManager.Load(cm);
                return new Arsenal { manager = new WeaponManager(cm), sb = new SpriteBatch(fx.Game.GraphicsDevice) };
            });
        }

        // Player.Shoot / ExecuteMagic + AddWeapon.
        static List<Weapon> Launch(Arsenal a, int weaponType, int armour, int facing = 1, int verticalShotDirection = 0)
        {
            List<Weapon> arma;
            // The out list holds the weapons handed out by the pool; the tests show it comes back
            // empty once a pool is exhausted.
            a.manager.Add(true, Kandar, Vector2.Zero, 1f, facing, weaponType, armour, false, false, verticalShotDirection, 0, out arma);
            // The list is copied so the test keeps exactly what this call launched.
            List<Weapon> launched = arma.ToList();
            foreach (Weapon w in launched)
            {
                w.sprite.PlayAnimation(w.bulletAnimation);
                w.Shoot(w.Position, facing, w.verticalDirection);
                a.weapons.Add(w);
            }
            return launched;
        }

        // Player.UpdateWeapons (without Kandar) and a draw of each weapon; returns the frames until all are spent.
        static int RunUntilSpent(Arsenal a, int maxFrames = 600, Action<int> eachFrame = null)
        {
            GameTime gt = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(Elapsed));
            for (int frame = 1; frame <= maxFrames; frame++)
            {
                foreach (Weapon w in a.weapons)
                {
                    // A positive idleBeforeStart delays a weapon by one frame per count. With 3,
                    // the weapon is skipped on frames 1 to 3 and moves from frame 4.
                    if (w.idleBeforeStart > 0) { w.idleBeforeStart--; continue; }
                    w.sprite.PlayAnimation(w.bulletAnimation);
                    w.Move(Elapsed, a.cine);
                    // Wall-passable weapons skip the ground check entirely, so only the others can
                    // be stopped by a blocking tile.
                    if (!w.isWallPassable) w.checkCollision(ref a.walls, a.cine, a.audio);
                }
                a.sb.Begin();
                foreach (Weapon w in a.weapons) if (w.idleBeforeStart == 0) w.Draw(a.sb, gt, true);
                a.sb.End();
                if (eachFrame != null) eachFrame(frame);
                // Update runs only on the frame when all weapons are inactive, and that frame is
                // returned. After maxFrames it returns -1 without recycling, which is why the
                // tests assert a positive count.
                if (a.weapons.All(w => !w.isActive))
                {
                    a.manager.Update(a.offWeapons, a.weapons);
                    return frame;
                }
            }
            return -1;
        }

        static GroundTile Wall(float x, bool blocksWeapon)
        {
            // A vertical segment spanning y 0 to 1000, so it crosses the horizontal flight path at
            // y 500.
            return new GroundTile { pointA = new Vector2(x, 0), pointB = new Vector2(x, 1000), blocksWeapon = blocksWeapon };
        }

        [Fact]
        public void ThrownHalberdFliesTheFacingWayStopsAtBlockingGroundWithItsMissAnimationAndIsRecycled()
        {
            Arsenal a = Build();
            fx.Run(() =>
            {
                Weapon w = Launch(a, 1, 0, -1).Single();
                Assert.Equal(1, w.name);
                // The nearer wall does not block weapons and must be passed through. The farther
                // one, 700 to the left, is where the halberd has to stop.
                a.walls = new[] { Wall(Kandar.X - 400, false), Wall(Kandar.X - 700, true) };

                Assert.True(RunUntilSpent(a) > 0);
                Assert.InRange(w.Position.X, Kandar.X - 760, Kandar.X - 600);
                Assert.Contains(a.cine.animationList, c => c.animation == w.bulletMissAnimation);
                Assert.Empty(a.weapons);

                // The pool of three is whole again.
                for (int i = 0; i < 3; i++) Assert.Single(Launch(a, 1, 0));
                // A fourth launch with the pool full of active weapons yields nothing.
                Assert.Empty(Launch(a, 1, 0));
            });
        }

        [Fact]
        public void RotatingBladeSpinsOutAndComesBackAlongItsPathThenShowsItsMiss()
        {
            Arsenal a = Build();
            fx.Run(() =>
            {
                Weapon w = Launch(a, 2, 0).Single();
                // farthest records the largest rightward distance seen on any frame, through the
                // eachFrame callback.
                float farthest = 0, firstRotation = w.rotation;
                int frames = RunUntilSpent(a, 600, f => farthest = Math.Max(farthest, w.Position.X - Kandar.X));

                Assert.True(frames > 0);
                // Reaching beyond 500 and then ending within 200 of Kandar shows that the blade
                // came back.
                Assert.True(farthest > 500);
                Assert.InRange(w.Position.X - Kandar.X, 0, 200);
                Assert.NotEqual(firstRotation, w.rotation);
                Assert.Contains(a.cine.animationList, c => c.animation == w.bulletMissAnimation);
                // All four consecutive launches return one blade each, so the recycled pool hands
                // out at least four.
                Assert.Equal(4, Enumerable.Range(0, 4).Count(i => Launch(a, 2, 0).Count == 1));
            });
        }

        [Fact]
        public void SwordIsOneAtATimeInPlainArmourAndLastsItsTimeToLiveInPiagheArmour()
        {
            Arsenal a = Build();
            fx.Run(() =>
            {
                Weapon w = Launch(a, 3, 0).Single();
                // While one plain-armour sword is active, a second launch gets nothing.
                Assert.Empty(Launch(a, 3, 0));
                Assert.True(RunUntilSpent(a) > 0);
                Assert.InRange(w.Position.X - Kandar.X, 200, 300);

                w = Launch(a, 3, 2).Single();
                Assert.True(w.isAttachedToKandar);
                // With armour 2 the sword stays attached and ends by its time to live. About 30
                // frames matches half a second at Elapsed.
                Assert.InRange(RunUntilSpent(a), 25, 35);
            });
        }

        [Fact]
        public void EachMagicLaunchesAllItsPiecesWhichEndAndReturnToThePool()
        {
            Arsenal a = Build();
            fx.Run(() =>
            {
                // Each tuple is a magic type, the armour it is cast with, and the number of pieces
                // one cast must produce. The two rounds check that every piece returns to the
                // pool.
                var magics = new[] { (20, 2, 5), (21, 2, 5), (24, 2, 1), (30, 3, 18), (31, 3, 16), (32, 3, 2) };
                foreach (var (magic, armour, pieces) in magics)
                {
                    for (int round = 0; round < 2; round++)
                    {
                        List<Weapon> launched = Launch(a, magic, armour);
                        Assert.Equal(pieces, launched.Count);
                        Assert.All(launched, w => Assert.True(w.isMagicWeapon && w.name == magic));
                        Vector2 start = launched[0].Position;
                        Assert.True(RunUntilSpent(a) > 0, "magic " + magic);
                        // Only the first piece is checked to have moved from where it started.
                        Assert.NotEqual(start, launched[0].Position);
                    }
                }
            });
        }

        [Fact]
        public void ExplodedSwordFireAndFamiliarShotsEndAndAreRecycled()
        {
            Arsenal a = Build();
            fx.Run(() =>
            {
                // 36: the fire of the exploded sword lives its time to live, in place.
                Weapon fire = Launch(a, 36, 3).Single();
                // The fire does not travel and ends after 20 to 28 frames.
                Assert.InRange(RunUntilSpent(a), 20, 28);

                // 99 sickle (FamiglioMorte), 100 fireball (FamiglioDraghetto): five each, along the straight path.
                foreach (int shot in new[] { 99, 100 })
                {
                    // Six launches yield only five weapons, which caps that shot's pool at five.
                    List<Weapon> launched = Enumerable.Range(0, 6).SelectMany(i => Launch(a, shot, 2)).ToList();
                    Assert.Equal(5, launched.Count);
                    Assert.True(RunUntilSpent(a) > 0);
                    // Ending past Kandar.X + 1000 means every shot flew right along its path
                    // before it ended.
                    Assert.All(launched, w => Assert.True(w.Position.X > Kandar.X + 1000));
                    Assert.Equal(5, Enumerable.Range(0, 6).SelectMany(i => Launch(a, shot, 2)).Count());
                    // The second batch is drained so the next shot type starts from a full pool.
                    RunUntilSpent(a);
                }
            });
        }

        [Fact]
        public void EveryTrajectoryTheCodeLoadsIsEmbeddedAndParsesInAnyCulture()
        {
            // Only resources under the trajectory prefix are counted, and the count of 54 pins
            // that set.
            string[] names = Assembly.GetAssembly(typeof(Weapon)).GetManifestResourceNames()
                .Where(n => n.StartsWith("Cast_Of_The_Seven_Godsends.traiettorie.")).ToArray();
            Assert.Equal(54, names.Length);

            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // sv-SE uses a comma as its decimal separator, so any number parsing that followed
                // the current culture would read decimals differently.
                CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
                WeaponManager wm = new WeaponManager();
                foreach (string n in names)
                    Assert.NotEmpty(wm.loadWeaponTraiettoria(n.Substring("Cast_Of_The_Seven_Godsends.traiettorie.".Length), null));
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave later tests in the
                // collection under sv-SE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AppendedSegmentsAreWalkedInTurnMirroredByFacingWithTheHitBoxFromTheMargins()
        {
            // MostroRocciaBoss: up, across, down, from the start.
            Weapon w = new Weapon { speed = 25, isActive = true, marginLeft = -24, marginTop = -104, marginRight = 128, marginBottom = 198 };
            w.StartUp(new Vector2(100, 100));
            // Segments are offsets from the start, and facing -1 mirrors X. From (100, 100), (400,
            // -300) becomes (-300, -200) and (400, 200) becomes (-300, 300).
            w.loadTraiettoria(new Vector2(0, -300), -1);
            w.loadTraiettoria(new Vector2(400, -300), -1);
            w.loadTraiettoria(new Vector2(400, 200), -1);
            w.Shoot(new Vector2(100, 100), -1);

            List<Vector2> seen = new List<Vector2>();
            // The cap stops the loop after 200 frames if the weapon never goes inactive.
            for (int i = 0; i < 200 && w.isActive; i++) { w.Move(Elapsed, null); seen.Add(w.Position); }

            Assert.False(w.isActive);
            // Every frame must lie on one of the three legs: x = 100 above the start, y = -200, or
            // x = -300.
            Assert.All(seen, p => Assert.True((p.X == 100 && p.Y < 100) || Math.Abs(p.Y + 200) < 0.5f || Math.Abs(p.X + 300) < 0.5f, p.ToString()));
            Assert.Contains(seen, p => p.X == 100 && p.Y < 0);
            Assert.Contains(seen, p => Math.Abs(p.Y + 200) < 0.5f && p.X < 0 && p.X > -300);
            Assert.Equal(new Vector2(-300, 300), w.Position);
            // The hit box is Position plus marginLeft and marginTop, with marginRight and
            // marginBottom as its size: -300 - 24 = -324 and 300 - 104 = 196.
            Assert.Equal(new Rectangle(-324, 196, 128, 198), w.HitBox);
            Assert.Equal(new Vector2(-260, 295), w.HitBoxPosition);
        }

        [Fact]
        public void ATimeToLiveWithoutAPathKeepsTheWeaponUntilItRunsOut()
        {
            Weapon w = new Weapon { isActive = true };
            w.StartUp(Vector2.Zero);
            // 0.5 s at 1/60 s per Move is 30 frames. The range allows one frame either way for
            // float rounding.
            w.timeToLive = 0.5f;
            int frames = 0;
            while (w.isActive && frames < 100) { w.Move(Elapsed, null); frames++; }
            Assert.InRange(frames, 29, 31);
        }
    }
}
