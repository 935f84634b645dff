/*
 * Plays level 1 end to end on the game shared by the "Game" collection. Each test starts from
 * ToMainMenu or PlayLevelOne, which clear the screens and restore the settings file. It then steps
 * frames with keys held and reads the Main screen's player, enemies and engine directly. Every
 * wait loop has a frame budget and stops early once the awaited state appears, so a test fails on
 * its assert instead of hanging. GameScreen.ShotKey is read at each use rather than assumed, since
 * it is a static that other test classes on the same game can change.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // Level 1 played from the intro to its end, through Main as Play Game opens it.
    [Collection("Game")]
    public class LevelEndTests
    {
        GameFixture fx;

        /// <summary>
        /// xUnit passes the single fixture of the "Game" collection to every test class here, so
        /// all of them drive the same Game1 in turn.
        /// </summary>
        public LevelEndTests(GameFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void TheIntroPlaysBeforeLevelOneAndEnterMovesThroughIt()
        {
            fx.ToMainMenu();
            // Press holds Enter for one frame and then runs 40 more frames for the menu
            // transition. The 30 frames after that let Main come up with its cut scenes still
            // running.
            fx.Press(Keys.Enter);
            fx.Step(30);
            Main main = fx.Top<Main>();
            Assert.NotNull(main.cutScenes);
            // X is pinned at 509 after a full second with Right held, so input does not move
            // Kandar while cutScenes is set. The check after the scenes, that X grows past 509,
            // shows that Right works again once they are gone.
            fx.Step(60, Keys.Right);
            Assert.Equal(509, main.player.Position.X);

            // Each scene gets 30 frames before Enter, the same sequence PlayLevelOne uses, and
            // cutScenes becomes null only after the fourth.
            for (int scene = 0; scene < 4; scene++)
            {
                Assert.NotNull(main.cutScenes);
                fx.Step(30);
                fx.Press(Keys.Enter);
            }
            Assert.Null(main.cutScenes);
            fx.Step(30, Keys.Right);
            Assert.True(main.player.Position.X > 509);
        }

        [Fact]
        public void EasyThinsOutTheEnemiesAndAShotEnemyDies()
        {
            // Normal sets the baseline count of Tauro, Troll and Imp. PlayLevelOne goes back to a
            // fresh main menu, so the second call builds a new Main at Easy instead of reusing
            // this one.
            int normal = fx.PlayLevelOne().enemies.Enemies.Count(e => e is Tauro || e is Troll || e is Imp);
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Assert.True(main.enemies.Enemies.Count(e => e is Tauro || e is Troll || e is Imp) < normal);

            // The first Imp of the level, shot until it falls.
            Enemy imp = main.enemies.Enemies.OfType<Imp>().OrderBy(e => e.position.X).First();
            // Position is written inside Run because game objects are only touched on the game
            // thread. Kandar stands 400 px left of the leftmost Imp, at y 300.
            fx.Run(() => main.player.Position = new Vector2(imp.position.X - 400, 300));
            float hitPoints = imp.hitPoints;
            // Each round holds the shot key for one frame and waits nine, so there are ten frames
            // per shot. At most 40 rounds (400 frames) are tried, and the loop ends as soon as the
            // Imp leaves the enemy list.
            for (int i = 0; i < 40 && main.enemies.Enemies.Contains(imp); i++)
            {
                fx.Step(1, GameScreen.ShotKey);
                fx.Step(9);
            }
            // The hit-point drop shows the shots really landed, so the Imp's removal below comes
            // from being shot.
            Assert.True(imp.hitPoints < hitPoints);
            Assert.DoesNotContain(imp, main.enemies.Enemies);
        }

        [Fact]
        public void TheMagoBeatenTheGodsSpeakThenTheTimeLeftIsCountedAndTheMenuReturns()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player kandar = main.player;
            Mago mago = main.enemies.mago;
            // The level clock starts at four minutes. It is read again before the end count to
            // work out the seconds left.
            Assert.Equal(4, main.timeMainMinutes);

            // Met on the way, a hit sends him to his arena; there one more hit (his hit points cut to one) beats him and he teleports away.
            for (int i = 0; i < 10 && mago.position.X < 18400; i++)
            {
                // Each try puts Kandar 300 px left of the Mago, fires once and waits 30 frames.
                // There are up to ten tries, until the Mago is at X 18400 or beyond, inside the
                // range asserted next.
                fx.Run(() => kandar.Position = new Vector2(mago.position.X - 300, 200));
                fx.Step(1, GameScreen.ShotKey);
                fx.Step(30);
            }
            Assert.InRange(mago.position.X, 18400, 20300);
            // High, he is shot from under him; low, ducking, from his left.
            fx.Run(() => { mago.hitPoints = 1; kandar.SetInvincibilityOn(120, 1); });
            // Each attempt re-reads where the Mago is, because he keeps moving in the arena. It
            // stops as soon as isBossBeaten is set, with at most 120 attempts.
            for (int i = 0; i < 120 && !mago.isBossBeaten; i++)
            {
                bool high = mago.CollisionBox.Bottom < -548;
                // Kandar stands at y -548, 60 px left of the box centre when the Mago is high and
                // 300 px left when he is low, clamped to X 18450..20100. For example, a low Mago
                // centred at 18600 gives 18300, which is clamped to 18450.
                fx.Run(() => kandar.Position = new Vector2(MathHelper.Clamp(mago.CollisionBox.Center.X - (high ? 60 : 300), 18450, 20100), -548));
                // Right comes first so that Kandar faces the Mago. Up or Down is held for a frame
                // before the shot and during it, and the twelve frames after give the shot time to
                // reach him.
                fx.Step(1, Keys.Right);
                fx.Step(1, high ? Keys.Up : Keys.Down);
                fx.Step(1, GameScreen.ShotKey, high ? Keys.Up : Keys.Down);
                fx.Step(12);
            }
            Assert.True(mago.isBossBeaten);
            fx.Step(5);
            // Five frames after the win the position is taken. Thirty frames with Right held must
            // leave it unchanged while the gods speak.
            Vector2 frozen = kandar.Position;
            fx.Step(30, Keys.Right);
            Assert.Equal(frozen, kandar.Position);

            // Six lines; the shot key shows each one at once.
            for (int line = 0; line < 6 && !main.engine.isBossBeaten; line++)
            {
                // Up to six rounds of one shot press plus 300 frames each. The loop stops once
                // engine.isBossBeaten is set after the last line.
                fx.Step(1, GameScreen.ShotKey);
                fx.Step(300);
            }
            Assert.True(main.engine.isBossBeaten);
            // Score and seconds left are taken together, just before the count starts. The seconds
            // left are minutes × 60 + passedSeconds.
            int score = kandar.scorePoints, secondsLeft = main.timeMainMinutes * 60 + main.passedSeconds;

            // Steps one second at a time, for up to a minute, until Main is no longer the top
            // screen.
            for (int i = 0; i < 60 && fx.Top<Main>() == main; i++)
                fx.Step(60);
            Assert.True(main.engine.ReachedExit);
            // Level 1 leaves what follows to Main: no change of level.
            Assert.False(main.engine.ChangeLevel);
            // Ten points a second left (Engine counts 59 a minute).
            Assert.True(kandar.scorePoints - score >= 10 * (secondsLeft - 5));
            Assert.Equal(0, main.timeMainMinutes * 60 + main.passedSeconds);
            // One more second lets the main menu replace Main on top.
            fx.Step(60);
            Assert.NotNull(fx.Top<MainMenuScreen>());
        }

        [Fact]
        public void AHitGivesTheDeathFamiliarTheNextALifeAndKandarComesBackAtTheLastLantern()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player kandar = main.player;
            // This is the level's first lantern. Kandar starts 60 px left of it and walks right
            // for ten frames to light it, which makes it the point he must come back to below.
            Lanterna lanterna = main.levelBonus.lanterna[0];
            fx.Run(() => kandar.Position = lanterna.position - new Vector2(60, 0));
            fx.Step(10, Keys.Right);
            Assert.True(lanterna.isOn);

            // Hit as an enemy hits him (a skull may join in: the count of lives is what matters).
            fx.Run(() => kandar.isGettingHit = true);
            // Setting isGettingHit directly marks a hit as an enemy's would. Two frames later the
            // death familiar is active and Kandar is still alive, so the first hit costs no life.
            fx.Step(2);
            Assert.True(kandar.FamiglioMorte.isActive);
            Assert.True(kandar.IsAlive);

            int lives = kandar.lives;
            // Hits are repeated every 15 frames, at most 20 times, until he dies. The death then
            // costs exactly one life and uses up the familiar.
            for (int i = 0; i < 20 && kandar.IsAlive; i++)
            {
                fx.Run(() => kandar.isGettingHit = true);
                fx.Step(15);
            }
            Assert.False(kandar.IsAlive);
            Assert.False(kandar.FamiglioMorte.isActive);
            Assert.Equal(lives - 1, kandar.lives);
            // Kandar has up to ten half-second waits to come back, and he must reappear within 100
            // px of the lantern he lit.
            for (int i = 0; i < 10 && !kandar.IsAlive; i++)
                fx.Step(30);
            Assert.True(kandar.IsAlive);
            Assert.InRange(Vector2.Distance(lanterna.position, kandar.Position), 0, 100);
        }

        [Fact]
        public void WithNoLifeLeftTheGameEnds()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player kandar = main.player;
            // With one life left and the familiar already active, this hit is fatal and leaves no
            // life to return with. The main menu should follow.
            fx.Run(() => { kandar.lives = 1; kandar.FamiglioMorte.isActive = true; kandar.isGettingHit = true; });
            // Steps until Main leaves the top of the stack, then one more second for the main menu
            // to show.
            for (int i = 0; i < 10 && fx.Top<Main>() == main; i++)
                fx.Step(30);
            fx.Step(60);
            Assert.NotNull(fx.Top<MainMenuScreen>());
        }
    }
}
