using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // Classes of other versions that level-1 play reaches, through the place that calls them.
    [Collection("Game")]
    public class OtherVersionTests
    {
        GameFixture fx;

        public OtherVersionTests(GameFixture fx)
        {
            this.fx = fx;
        }

        // Lamarotante in Piaghe armour throws insects; Engine turns each one that is far enough from Kandar to an enemy near him.
        [Fact]
        public void PiagheInsectsHomeOnAnEnemyNearKandar()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player kandar = main.player;
            fx.Run(() =>
            {
                kandar.Position = new Vector2(8000, 0);
                kandar.armourWear = 2;
                kandar.weaponToLaunch = 2;
            });
            // One second of play runs with the new position and armour.
            fx.Step(60);
            Enemy imp = fx.Run(() =>
            {
                // One enemy left near Kandar: an imp flying above the line the insect is thrown along.
                Enemy target = main.enemies.Enemies.First(e => e is Imp && Math.Abs(e.CollisionBox.X - kandar.HitBox.X) < 300);
                // Disabling every other enemy makes the imp the only one the insect can hit.
                foreach (Enemy e in main.enemies.Enemies)
                    if (e != target) e.isActive = false;
                return target;
            });
            // The imp is above Kandar, so the insect can reach it only by turning toward it.
            Assert.True(imp.CollisionBox.Bottom < kandar.HitBox.Top);

            fx.Step(1, GameScreen.ShotKey);
            Weapon insect = Assert.Single(kandar.weapons, w => w.isActive);
            // The insect has 40 frames to reach the imp and end.
            fx.Step(40);
            Assert.False(insect.isActive);
            Assert.True(imp.isDying || imp.hitPoints <= 0);
        }
    }
}
