using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        GameFixture fx;

        public MenuTests(GameFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void MenuUpDownSelect()
        {
            MainMenuScreen menu = fx.ToMainMenu();
            fx.Press(Keys.Down);
            fx.Press(Keys.Down);
            fx.Press(Keys.Up);
            Assert.Equal(1, menu.selectedEntry);
            fx.Press(Keys.Down);
            fx.Press(Keys.Enter);
            Assert.NotNull(fx.Top<HowToPlayScreen>());
        }
    }
}
