using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // Issue 6: Kandar in level 1 through the real screens (Play Game → LoadingScreen → Main), keys held frame by frame.
    [Collection("Game")]
    public class PlayTests
    {
        GameFixture fx;

        public PlayTests(GameFixture fx)
        {
            this.fx = fx;
        }

        // Play Game from a fresh main menu, then a second for Kandar to land.
        Main Play()
        {
            fx.ToMainMenu();
            fx.Press(Keys.Enter);
            fx.Step(60);
            Main main = fx.Top<Main>();
            Assert.NotNull(main);
            return main;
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
            Assert.DoesNotContain(kandar.weapons, w => w.isActive);

            fx.Step(5, GameScreen.ShotKey);
            Weapon weapon = Assert.Single(kandar.weapons, w => w.isActive);
            Assert.True(weapon.Position.X > kandar.Position.X);
        }
    }
}
