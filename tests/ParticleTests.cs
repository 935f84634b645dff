/*
 * Runs the particle systems, the lightning manager and the distortion component inside the running
 * game, with every call on the game's thread through fx.Run. Particle systems are started as the
 * level code starts them and stopped by unloading the effect, disposing and leaving the
 * components. Most tests step a system by hand with a made-up GameTime and then either read its
 * live particles out of the ring buffer or draw into an off-screen render target and inspect the
 * pixels. The first test instead lets the game's own frames update and draw the system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // The particle systems, lightning and distortion, added to the running game's components as LevelEventManager adds them.
    [Collection("Game")]
    public class ParticleTests
    {
        readonly GameFixture fx;
        /// <summary>
        /// Shortcut to the fixture's game, whose Components, Content and GraphicsDevice every
        /// system here is built on.
        /// </summary>
        Game game { get { return fx.Game; } }

        public ParticleTests(GameFixture fx)
        {
            this.fx = fx;
        }

        #region Helpers

        // As LevelEventManager does: new, Initialize, add to the game's components.
        T Start<T>(T ps) where T : ParticleSystem
        {
            ps.Initialize();
            game.Components.Add(ps);
            return ps;
        }

        void Stop(ParticleSystem ps)
        {
            // Teardown reverses Start: the effect is unloaded, the system disposed, and then it is
            // taken out of the components so later game frames stop updating and drawing it.
            ps.unLoadParticleEffect();
            ps.Dispose();
            game.Components.Remove(ps);
        }

        static GameTime Step(double seconds)
        {
            // Total time is zero and elapsed time is the given step, so Update(Step(3)) advances
            // every particle by 3 s in one call.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Reads the live particles in age order, oldest first, which is the order the buffer test
        /// relies on.
        /// </summary>
        static List<Particle> Live(ParticleSystem ps)
        {
            List<Particle> live = new List<Particle>();
            for (int i = 0; i < ps.particleCount; i++)
            {
                // The buffer is a ring: the live run starts at firstParticle and wraps modulo the
                // array length, so with 400 slots, firstParticle 399 and count 3 the slots read
                // are 399, 0 and 1. IsAlive then drops slots that are still counted but already
                // expired.
                Particle p = ps.particles[(ps.firstParticle + i) % ps.particles.Length];
                if (p.IsAlive) live.Add(p);
            }
            return live;
        }

        static Color[] Pixels(RenderTarget2D rt)
        {
            // One entry per pixel in row-major order, so pixel (x, y) is data[y * Width + x],
            // which the tests write as y * 320 + x.
            Color[] data = new Color[rt.Width * rt.Height];
            rt.GetData(data);
            return data;
        }

        #endregion

        [Fact]
        public void ParticlesLiveBetweenDurationOverOnePlusRandomnessAndDuration()
        {
            // Duration 1 s, DurationRandomness 0.1: every life lies in [1/1.1, 1] s. The game's frames update and draw it.
            var ps = fx.Run(() => Start(new SecondFireArmourParticleSystem(game, game.Content)));
            fx.Run(() =>
            {
                for (int i = 0; i < 50; i++)
                    ps.AddParticle(new Vector3(100, 100, -20), Vector3.Zero);
            });

            // At 1/60 s per frame, 54 frames are 0.9 s, just under the shortest life of 1/1.1 ≈
            // 0.909 s, so all 50 must still be alive.
            fx.Step(54);
            Assert.Equal(50, fx.Run(() => Live(ps).Count));
            // 7 more frames bring the total to about 1.017 s, past the longest life of 1 s.
            fx.Step(7);
            // particleCount rather than Live is checked, so the dead particles must also have been
            // retired from the buffer, not only marked dead.
            Assert.Equal(0, fx.Run(() => ps.particleCount));
            fx.Run(() => Stop(ps));
        }

        [Fact]
        public void ParticlesMoveByTheirVelocitySlowedToEndVelocityPlusGravity()
        {
            fx.Run(() =>
            {
                // SmokePlume: vertical velocity -60, horizontal 0..15, gravity (-20, -5), EndVelocity 0.75, 15 s life.
                var ps = Start(new SmokePlumeParticleSystem(game, game.Content));
                ps.AddParticle(new Vector3(500, 300, 0), new Vector3(10, 0, 0));
                ps.Update(Step(3));

                Particle p = Live(ps).Single();
                // n = 3/15: y = 300 - 60 * (3 - 0.25 * 3 * 0.2 / 2) - 5 * 9 / 2
                Assert.Equal(300 - 175.5f - 22.5f, p.Position.Y, 2);
                // Velocity at n = 0.2: the start speed scales by 1 - (1 - 0.75) × 0.2 = 0.95, so
                // -60 gives -57, plus gravity -5 × 3 = -15, for -72. The position above works out
                // as 300 - 60 × 2.925 - 22.5 = 102.
                Assert.Equal(-60 * (1 - 0.25f * 0.2f) - 5 * 3, p.Velocity.Y, 2);
                // 2.925 is the slowed-down time factor for 3 s at EndVelocity 0.75 over a 15 s
                // life.
                float factor = 3 - 0.25f * 3 * 0.2f / 2;
                // The horizontal speed is the given 10 plus a random 0..15, so 10..25 times 2.925,
                // plus gravity -20 × 9 / 2 = -90: x lies in 439.25..483.125, with 0.01 of slack at
                // each end.
                Assert.InRange(p.Position.X, 500 + 10 * factor - 90 - 0.01f, 500 + 25 * factor - 90 + 0.01f);
                Stop(ps);
            });
        }

        [Fact]
        public void SizeGoesFromStartToEndAndColourFadesOverLife()
        {
            fx.Run(() =>
            {
                // Petalo: start size 0.01, end size 12, colour white.
                var ps = Start(new PetaloParticleSystem(game, game.Content));
                ps.AddParticle(Vector3.Zero, Vector3.Zero);
                Particle born = Live(ps).Single();
                Assert.Equal(0.01f, born.Size, 3);
                Assert.Equal(Color.White, born.Color);

                // Half of this particle's own Life, because lives are randomised per particle and
                // need not equal the settings' duration.
                ps.Update(Step(born.Life / 2));
                Particle half = Live(ps).Single();
                // Linear growth gives 0.01 + (12 - 0.01) / 2 ≈ 6.005, and the colour is expected
                // to have faded to about half of 255 by then.
                Assert.InRange(half.Size, 5.99f, 6.02f);
                Assert.InRange(half.Color.A, 126, 129);
                Stop(ps);
            });
        }

        [Fact]
        public void ColourChangesByParametersOrSettingsTakeEffectOnNewParticles()
        {
            fx.Run(() =>
            {
                var blob = Start(new MelmaArmourParticleSystem(game, game.Content));
                // Both the minimum and the maximum are set, so the randomised colour can only come
                // out red. The change is made before AddParticle because only particles created
                // afterwards are checked.
                blob.parameters["MinColor"].SetValue(Color.Red.ToVector4());
                blob.parameters["MaxColor"].SetValue(Color.Red.ToVector4());
                blob.AddParticle(Vector3.Zero, Vector3.Zero);
                Assert.Equal(Color.Red, Live(blob).Single().Color);

                var neve = Start(new NeveParticleSystem(game, game.Content));
                // The second system is changed through its settings object instead of its effect
                // parameters; alpha 100 on both bounds fixes the new particle's alpha.
                neve.settings.MinColor = neve.settings.MaxColor = new Color(255, 255, 255, 100);
                neve.AddParticle(Vector3.Zero, Vector3.Zero);
                Assert.Equal(100, Live(neve).Single().Color.A);
                Stop(blob);
                Stop(neve);
            });
        }

        [Fact]
        public void AFullBufferRecyclesTheOldestParticleAndDeadSlotsAreReused()
        {
            fx.Run(() =>
            {
                // Sfera: 400 particles at most, life at most 2 s.
                var ps = Start(new SferaParticleSystem(game, game.Content));
                // i runs 0..400, so 401 particles go into 400 slots and the last one overwrites
                // the oldest (X 0). The live run then starts at X 1 and ends at X 400.
                for (int i = 0; i <= 400; i++)
                    ps.AddParticle(new Vector3(i, 0, 0), Vector3.Zero);
                List<Particle> live = Live(ps);
                Assert.Equal(400, live.Count);
                Assert.Equal(1, live[0].StartPosition.X);
                Assert.Equal(400, live[399].StartPosition.X);

                // 2.01 s is past the longest life of 2 s, so everything dies; the ten particles
                // added next have to reuse the freed slots.
                ps.Update(Step(2.01));
                Assert.Empty(Live(ps));
                for (int i = 0; i < 10; i++)
                    ps.AddParticle(Vector3.Zero, Vector3.Zero);
                Assert.Equal(10, Live(ps).Count);
                Stop(ps);
            });
        }

        [Fact]
        public void ParticlesAreDrawnWhereTheCameraSeesThem()
        {
            fx.Run(() =>
            {
                var ps = Start(new FireParticleSystem(game, game.Content));
                ps.AddParticle(new Vector3(1050, 40, -20), Vector3.Zero);
                // As LevelEventManager.DrawParticles: camera at (1000, 0), screen-pixel projection.
                ps.SetCamera(Matrix.CreateTranslation(-1000, 0, 0), Matrix.CreateOrthographicOffCenter(0, 320, 180, 0, 0, 1000));

                using (RenderTarget2D rt = new RenderTarget2D(game.GraphicsDevice, 320, 180))
                {
                    game.GraphicsDevice.SetRenderTarget(rt);
                    game.GraphicsDevice.Clear(Color.Black);
                    ps.Draw(Step(0));
                    game.GraphicsDevice.SetRenderTarget(null);
                    Color[] data = Pixels(rt);
                    Assert.NotEqual(Color.Black, data[40 * 320 + 50]);
                    Assert.Equal(Color.Black, data[150 * 320 + 200]);
                }

                Stop(ps);
                // A further Draw after Stop has no assertion: the test fails only if drawing a
                // stopped system throws.
                ps.Draw(Step(0));
            });
        }

        [Fact]
        public void EveryParticleSystemLoadsItsTextureAndDrawsItsParticles()
        {
            fx.Run(() =>
            {
                Type[] systems =
                {
                    typeof(FireParticleSystem), typeof(RogoCollinaFireParticleSystem), typeof(PioggiaParticleSystem), typeof(FittaPioggiaParticleSystem),
                    typeof(RogoVulcanoFireParticleSystem), typeof(TempestaNeveParticleSystem), typeof(DustParticleSystem), typeof(NeveParticleSystem),
                    typeof(BloodParticleSystem), typeof(VenomCloudParticleSystem), typeof(BlackVenomParticleSystem), typeof(VenomBlackParticleSystem),
                    typeof(IceArmourParticleSystem), typeof(FireArmourParticleSystem), typeof(RingFireParticleSystem), typeof(FireTempestaParticleSystem),
                    typeof(MoscerinoParticleSystem), typeof(MassoArmourParticleSystem), typeof(MelmaArmourParticleSystem), typeof(NevicataParticleSystem),
                    typeof(PetaloParticleSystem), typeof(PiagheParticleSystem), typeof(SecondFireArmourParticleSystem), typeof(SferaParticleSystem),
                    typeof(SmokePlumeParticleSystem), typeof(VenomParticleSystem), typeof(BlackWeaponsParticleSystem),
                };
                // A mid-grey background lets both darkening and brightening particles show up as
                // drawn.
                Color grey = new Color(128, 128, 128);
                using (RenderTarget2D rt = new RenderTarget2D(game.GraphicsDevice, 640, 640))
                {
                    foreach (Type type in systems)
                    {
                        // Every listed type is built by reflection through a (Game,
                        // ContentManager) constructor, so a type without one fails here.
                        var ps = Start((ParticleSystem)Activator.CreateInstance(type, game, game.Content));
                        for (int i = 0; i < 20; i++)
                            ps.AddParticle(new Vector3(320, 160, -20), Vector3.Zero);
                        // A tenth of each system's own duration keeps every particle well within
                        // its life when it is drawn.
                        ps.Update(Step(ps.settings.Duration.TotalSeconds / 10));
                        // The view is identity and the projection covers 640 × 640 with y
                        // downward, so all 20 particles sit at pixel (320, 160).
                        ps.SetCamera(Matrix.Identity, Matrix.CreateOrthographicOffCenter(0, 640, 640, 0, 0, 1000));

                        game.GraphicsDevice.SetRenderTarget(rt);
                        game.GraphicsDevice.Clear(grey);
                        ps.Draw(Step(0));
                        game.GraphicsDevice.SetRenderTarget(null);
                        Assert.True(Pixels(rt).Any(c => c != grey), type.Name + " drew nothing");
                        Stop(ps);
                    }
                }
            });
        }

        [Fact]
        public void LightningDrawsBetweenTwoPointsAndCompletes()
        {
            fx.Run(() =>
            {
                LightingManager fulmini = new LightingManager();
                // The points list is expected to run from the first position to the second, end to
                // end.
                fulmini.Add(Step(0), new Vector2(100, 20), new Vector2(100, 160), true);
                Lightning bolt = (Lightning)fulmini.fulmini.Single();
                Assert.Equal(new Vector2(100, 20), bolt.points.First());
                Assert.Equal(new Vector2(100, 160), bolt.points.Last());

                using (RenderTarget2D rt = new RenderTarget2D(game.GraphicsDevice, 320, 180))
                using (SpriteBatch sb = new SpriteBatch(game.GraphicsDevice))
                {
                    game.GraphicsDevice.SetRenderTarget(rt);
                    game.GraphicsDevice.Clear(Color.Black);
                    sb.Begin();
                    fulmini.Draw(sb);
                    sb.End();
                    game.GraphicsDevice.SetRenderTarget(null);
                    Color[] data = Pixels(rt);
                    // Lit in every row between the ends, near the line; dark far from it.
                    for (int y = 25; y < 155; y += 10)
                        Assert.Contains(Enumerable.Range(80, 40), x => data[y * 320 + x] != Color.Black);
                    Assert.Equal(Color.Black, data[90 * 320 + 250]);
                }

                // Up to 100 updates of 1/60 s, stopping as soon as the list is empty; a completed
                // bolt has to have been removed from fulmini.
                for (int i = 0; i < 100 && fulmini.fulmini.Count > 0; i++)
                    fulmini.Update(Step(1 / 60.0));
                Assert.True(bolt.IsComplete);
                Assert.Empty(fulmini.fulmini);
            });
        }

        [Fact]
        public void HeatHazeShiftsTheSceneRowsOnlyWhileActive()
        {
            fx.Run(() =>
            {
                var distortion = new DistortionComponent(game);
                game.Components.Add(distortion);
                // Scale 0.05 without blur keeps each row's shifted edge sharp enough that the
                // first white pixel can be found exactly.
                distortion.Distorter = new Distorter { Technique = DistortionComponent.DistortionTechnique.HeatHaze, DistortionScale = 0.05f, DistortionBlur = false };

                using (RenderTarget2D rt = new RenderTarget2D(game.GraphicsDevice, 320, 180))
                using (SpriteBatch sb = new SpriteBatch(game.GraphicsDevice))
                {
                    Func<int[]> drawBar = () =>
                    {
                        // The scene: a white bar from x = 100 to 119; returns the bar's left edge in each row.
                        game.GraphicsDevice.SetRenderTarget(rt);
                        game.GraphicsDevice.Clear(Color.Black);
                        // BeginDraw comes before the scene and the component's Draw comes after
                        // it, bracketing what gets distorted onto rt.
                        distortion.BeginDraw();
                        sb.Begin();
                        Lines.Draw(sb, new Vector2(100, 90), new Vector2(120, 90), Color.White, 180);
                        sb.End();
                        // The total time is 1 s with zero elapsed, so the haze pattern is sampled
                        // at one fixed moment.
                        distortion.Draw(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.Zero));
                        game.GraphicsDevice.SetRenderTarget(null);
                        Color[] data = Pixels(rt);
                        // First throws on a row with no white pixel, so the bar has to reach all
                        // 180 rows for the scan to succeed.
                        return Enumerable.Range(0, 180).Select(y => Enumerable.Range(0, 320).First(x => data[y * 320 + x] == Color.White)).ToArray();
                    };

                    int[] hazy = drawBar();
                    // More than five distinct edges shows that the rows moved by different
                    // amounts; none may move more than 17 pixels.
                    Assert.True(hazy.Distinct().Count() > 5);
                    Assert.All(hazy, x => Assert.InRange(x, 100 - 17, 100 + 17));

                    distortion.isActive = false;
                    // Once inactive, the scene has to come through unshifted, with every row's
                    // edge back at x 100.
                    Assert.All(drawBar(), x => Assert.Equal(100, x));
                }

                // Teardown as for the particle systems: unload, dispose, then leave the
                // components.
                distortion.Unload();
                distortion.Dispose();
                game.Components.Remove(distortion);
            });
        }
    }
}
