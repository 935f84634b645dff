/*
 * Plays level 1 through the real screen stack: PlayLevelOne goes from the menu to the gameplay
 * screen, and fx.Step runs whole game frames with the given keys held. Assertions then read
 * Kandar, his weapons, the camera and the game's particle components, so they check behaviour end
 * to end rather than single classes. Where a test needs a particular part of the level, fx.Run
 * moves Kandar there before stepping.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // Kandar in level 1 through the real screens (Play Game → LoadingScreen → Main), keys held frame by frame.
    [Collection("Game")]
    public class PlayTests
    {
        GameFixture fx;

        public PlayTests(GameFixture fx)
        {
            this.fx = fx;
        }

        Main Play()
        {
            // Easy difficulty for every test in this class.
            return fx.PlayLevelOne(Difficulty.Easy);
        }

        [Fact]
        public void KandarStandsAtTheStartAndRunsRightWithTheCamera()
        {
            Main main = Play();
            Player kandar = main.player;
            Assert.True(kandar.IsAlive);
            Assert.True(kandar.IsOnGround);
            Vector2 start = kandar.Position;
            float cameraX = main.cameraPosition.X;

            fx.Step(60, Keys.Right);
            // Only a 200..700 unit gain over 60 frames is required, not an exact speed, plus a
            // camera that has moved right.
            Assert.InRange(kandar.Position.X - start.X, 200, 700);
            Assert.True(main.cameraPosition.X > cameraX);
            Assert.True(kandar.IsOnGround);
        }

        [Fact]
        public void TheJumpKeyRaisesKandarAndHeLands()
        {
            Main main = Play();
            Player kandar = main.player;
            float groundY = kandar.Position.Y;

            // 15 frames with jump held have to lift him more than 50 units; 60 idle frames then
            // bring him back to the same Y to one decimal.
            fx.Step(15, GameScreen.JumpKey);
            Assert.False(kandar.IsOnGround);
            Assert.True(kandar.Position.Y < groundY - 50);
            fx.Step(60);
            Assert.True(kandar.IsOnGround);
            Assert.Equal(groundY, kandar.Position.Y, 1);
        }

        [Fact]
        public void TheShotKeyLaunchesHisWeapon()
        {
            Main main = Play();
            Player kandar = main.player;
            // No weapon is active at the start, so the single active one after the shot key is the
            // one just fired.
            Assert.DoesNotContain(kandar.weapons, w => w.isActive);

            fx.Step(5, GameScreen.ShotKey);
            Weapon weapon = Assert.Single(kandar.weapons, w => w.isActive);
            Assert.True(weapon.Position.X > kandar.Position.X);
        }
    

        // Shoots with the keys held and returns how the new weapon moved over 6 frames.
        Vector2 Shoot(Player kandar, params Keys[] keys)
        {
            // The first frame fires, and the single active weapon is then tracked for six more
            // frames with the same keys held.
            fx.Step(1, keys);
            Weapon weapon = Assert.Single(kandar.weapons, w => w.isActive);
            Vector2 from = weapon.Position;
            fx.Step(6, keys);
            Vector2 moved = weapon.Position - from;
            // 120 idle frames let this weapon finish, so the next call's Assert.Single finds only
            // the new shot.
            fx.Step(120);
            return moved;
        }

        [Fact]
        public void EachWeaponLeavesHisHandInTheFacingAndAimedDirection()
        {
            Player kandar = Play().player;
            Keys shot = GameScreen.ShotKey;
            // In the Mago's empty arena: skulls come only left of x 12000, and monsters are not what this test is about.
            fx.Run(() => kandar.Position = new Vector2(18700, -548));
            fx.Step(30);

            // Plain shot: it moves right. With Up held it moves up, which is negative Y.
            Assert.True(Shoot(kandar, shot).X > 0);
            Assert.True(Shoot(kandar, shot, Keys.Up).Y < 0);
            // Ten frames of jump come first, so the shot with Down held starts in the air and is
            // expected to move down.
            fx.Step(10, GameScreen.JumpKey);
            Assert.True(Shoot(kandar, shot, Keys.Down).Y > 0);

            // Five frames of Left turn him round; each of weapons 1..3 then has to start left of
            // Position.X + 64.
            fx.Step(5, Keys.Left);
            foreach (int weapon in new[] { 1, 2, 3 })
            {
                fx.Run(() => kandar.weaponToLaunch = weapon);
                fx.Step(1, shot);
                Assert.True(Assert.Single(kandar.weapons, w => w.isActive).Position.X < kandar.Position.X + 64);
                fx.Step(120);
            }
        }
    

        [Fact]
        public void TheFiresAndTheRainOfLevelOneShow()
        {
            Player kandar = Play().player;
            // At the start of the level some fire system has particles but no rain system does;
            // after moving to x 12000 and 30 frames, rain has to appear.
            Assert.Contains(fx.Game.Components.OfType<FireParticleSystem>(), p => p.particleCount > 0);
            Assert.DoesNotContain(fx.Game.Components.OfType<PioggiaParticleSystem>(), p => p.particleCount > 0);

            fx.Run(() => kandar.Position = new Vector2(12000, 300));
            fx.Step(30);
            Assert.Contains(fx.Game.Components.OfType<PioggiaParticleSystem>(), p => p.particleCount > 0);
        }
    }
}
