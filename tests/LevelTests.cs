/*
 * Loads level XML with Level.FromFile on the game thread and checks the ground segments, walls,
 * flags and item lists it builds. Level 1 comes from the shipped content. The other cases are
 * small XML documents assembled from Path2, Prop, Flag, V and Layer and written to a temporary
 * file beside the program. The four GroundTile arrays are fields that FromFile fills through ref.
 * xUnit makes a new instance per test, so they hold only that test's latest load. Level 2 is then
 * handed to SetMobilePlatforms, and its movement and sliding are stepped by calling the level
 * directly.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    [Collection("Game")]
    public class LevelTests
    {
        GameFixture fx;

        public LevelTests(GameFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// FromFile fills these through ref. In level 1 the lengths of half1 and half2 add up to
        /// the length of grounds.
        /// </summary>
        GroundTile[] walls, grounds, half1, half2;

        Level Load(string file, int number)
        {
            // FromFile is run on the game thread because it uses the game's content manager and
            // graphics device.
            return fx.Run(() => Level.FromFile(file, number, fx.Game.Content, fx.Game.GraphicsDevice,
                ref walls, ref grounds, ref half1, ref half2, fx.Screens, fx.Screens.Font20));
        }

        // TitleContainer only opens paths relative to the program, so the test levels go in a folder beside it.
        Level LoadXml(string layers, int number)
        {
            // A GUID file name keeps each load's file separate. The folder is left in place for
            // later loads.
            string dir = Path.Combine(AppContext.BaseDirectory, "LevelTestsTmp");
            Directory.CreateDirectory(dir);
            string name = Guid.NewGuid().ToString("N") + ".xml";
            File.WriteAllText(Path.Combine(dir, name),
                "<Level xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" Name=\"Test\" Visible=\"true\"><Layers>" +
                layers + "</Layers><CustomProperties /><number>" + number + "</number></Level>");
            // The relative path with forward slashes is what the content lookup opens. The finally
            // deletes the file even when loading throws.
            try { return Load("LevelTestsTmp/" + name, number); }
            finally { File.Delete(Path.Combine(dir, name)); }
        }

        /// <summary>
        /// Builds a PathItem at 0,0 whose local points are taken from xy in pairs. For example,
        /// 300, 0, 600, 10, 900, 10 gives three points and so two ground segments. xy needs an even
        /// length, or xy[i + 1] runs past the end.
        /// </summary>
        static string Path2(string name, string properties, params int[] xy)
        {
            string points = "";
            for (int i = 0; i < xy.Length; i += 2)
                points += "<Vector2><X>" + xy[i] + "</X><Y>" + xy[i + 1] + "</Y></Vector2>";
            return "<Item xsi:type=\"PathItem\" Name=\"" + name + "\" Visible=\"true\"><Position><X>0</X><Y>0</Y></Position>" +
                "<CustomProperties>" + properties + "</CustomProperties><LocalPoints>" + points + "</LocalPoints></Item>";
        }

        /// <summary>
        /// The value is pasted in unescaped, so it must already be the typed XML, such as
        /// &lt;boolean&gt;true&lt;/boolean&gt;.
        /// </summary>
        static string Prop(string name, string type, string value)
        {
            return "<Property Name=\"" + name + "\" Type=\"" + type + "\">" + value + "</Property>";
        }

        static string Flag(string name)
        {
            return Prop(name, "bool", "<boolean>true</boolean>");
        }

        /// <summary>
        /// Numbers are written with the current culture's ToString. The whole values used here have
        /// no decimal separator.
        /// </summary>
        static string V(float x, float y)
        {
            return "<Vector2><X>" + x + "</X><Y>" + y + "</Y></Vector2>";
        }

        static string Layer(string name, string items)
        {
            // Scroll speed 1,1 around the given items, with no custom properties on the layer.
            return "<Layer Name=\"" + name + "\" Visible=\"true\"><Items>" + items + "</Items><ScrollSpeed><X>1</X><Y>1</Y></ScrollSpeed></Layer>";
        }

        static float GroundY(GroundTile[] grounds, float x)
        {
            // The first segment whose X range holds x is used; First throws when none does.
            GroundTile g = grounds.First(t => t.pointA.X <= x && x <= t.pointB.X);
            // Linear interpolation along that segment. For example, from (0, 400) to (100, 500), x
            // 50 gives y 450.
            return g.pointA.Y + (g.pointB.Y - g.pointA.Y) * (x - g.pointA.X) / (g.pointB.X - g.pointA.X);
        }

        [Fact]
        public void Level1LoadsIntoGroundFromStartToEnd()
        {
            // The shipped level 1 file, loaded as number 1.
            Level level = Load("Content/Levels/Livello1/Livello1.xml", 1);

            // one chain of left-to-right segments (the ledges up to the bonus spheres are paths of their own), no wall among them
            Assert.True(grounds.Length > 10);
            for (int i = 0; i < grounds.Length; i++)
            {
                // A segment narrower than 250 px and steeper than 1.5 would count as a wall, so
                // none may be both.
                Assert.True(grounds[i].pointA.X < grounds[i].pointB.X);
                Assert.False(grounds[i].pointB.X - grounds[i].pointA.X < 250 &&
                    Math.Abs(grounds[i].pointB.Y - grounds[i].pointA.Y) > 1.5f * (grounds[i].pointB.X - grounds[i].pointA.X));
                // Only a segment that starts a new path may break the chain. Every other one
                // begins exactly where the previous one ends.
                if (i > 0 && !grounds[i].isFirstSegment)
                    Assert.Equal(grounds[i - 1].pointB, grounds[i].pointA);
            }
            // from left of the camera's left limit (0) to past the exit run's end (max camera X 27000 + 800 + 50)
            Assert.True(grounds[0].pointA.X < 0 && grounds.Max(g => g.pointB.X) > 27850);
            Assert.Empty(walls);
            // With no walls, every ground segment lands in one of the two halves.
            Assert.Equal(grounds.Length, half1.Length + half2.Length);

            // Kandar's feet start at y 428 over x 554-584; the Mago wakes only with the feet above -372 (x 18800-20150);
            // the boar boss lands with its feet at -1060 (x 27800-27930)
            Assert.InRange(GroundY(grounds, 569), 428, 500);
            // Smaller y is higher, so the ground under both ends of the Mago's range lies above
            // -372.
            Assert.True(GroundY(grounds, 18800) < -372 && GroundY(grounds, 20150) < -372);
            Assert.Equal(-1060, GroundY(grounds, 27865));

            // getItemByName finds the ground texture item, and its texture must be loaded.
            Assert.Equal(1, level.number);
            Assert.NotNull(level.getItemByName("Terreno_01").texture);
        }

        [Fact]
        public void Level1IsDrawnThroughTheCamera()
        {
            Level level = Load("Content/Levels/Livello1/Livello1.xml", 1);
            // Draws into a 1280x720 render target cleared to magenta and reads the pixels back.
            // Any pixel still magenta was drawn by nothing.
            Color[] pixels = fx.Run(() =>
            {
                GraphicsDevice gd = fx.Game.GraphicsDevice;
                using (RenderTarget2D target = new RenderTarget2D(gd, 1280, 720))
                using (SpriteBatch sb = new SpriteBatch(gd))
                {
                    // camera over the start: Kandar at (509, 300), ground at y 470 -> screen y 470 - 100
                    Vector2 camera = new Vector2(0, 100), kandar = new Vector2(509, 300);
                    gd.SetRenderTarget(target);
                    gd.Clear(Color.Magenta);
                    // update runs first with the camera and Kandar's position. Then the background
                    // layers up to the last index and the collision layer are drawn.
                    level.update(camera, gd.Viewport, false, 1f, kandar);
                    level.drawBG(sb, camera, new GameTime(), kandar, null, level.Layers.Count - 1);
                    level.drawCollision(sb, camera, new GameTime(), kandar, null);
                    gd.SetRenderTarget(null);
                    // The target is unbound before GetData, and the returned array is indexed y ×
                    // 1280 + x.
                    Color[] data = new Color[1280 * 720];
                    target.GetData(data);
                    return data;
                }
            });

            Assert.Equal(new Color(16, 16, 36), pixels[20 * 1280 + 640]);      // sky at the top
            // Row 400 is world y 500 after the camera's 100 px. That is below the ground line at
            // screen y 370, so it shows ground rather than sky.
            Assert.Equal(new Color(120, 95, 55), pixels[400 * 1280 + 569]);    // ground just under Kandar's feet
        }

        [Fact]
        public void CustomPropertiesBecomeGroundFlags()
        {
            // Every ground flag is set on one path, together with a moving speed of (3, 0), slide
            // index 2 and switch index 4. Slide and switch indices are strings that must parse as
            // numbers.
            string flags = Flag("blocksWeapon") + Flag("notBlockJump") + Flag("killsPlayer") + Flag("cannotWalk") +
                Flag("isSlowing") + Flag("noShadow") + Flag("blocksLeft") + Flag("isActivated") +
                Flag("isMovingPlayer") + Prop("movingSpeed", "Vector2", V(3, 0)) +
                Prop("SlideIndex", "string", "<string>2</string>") + Prop("switchIndex", "string", "<string>4</string>");
            // The lamp has a red tint and the isInFront, isLightEffected and lightLevel
            // properties.
            string lamp = "<Item xsi:type=\"TextureItem\" Name=\"Lamp\" Visible=\"true\"><Position><X>0</X><Y>0</Y></Position>" +
                "<TintColor><R>255</R><G>0</G><B>0</B><A>255</A></TintColor><CustomProperties>" +
                Flag("isInFront") + Flag("isLightEffected") + Prop("lightLevel", "string", "<string>60</string>") + "</CustomProperties></Item>";

            // An empty ALPHA_ layer, plus a Terreno layer holding a two-point plain path, a
            // three-point flagged path and the lamp.
            Level level = LoadXml(Layer("ALPHA_Nebbia", "") +
                Layer("Terreno", Path2("Plain", "", 0, 0, 300, 0) + Path2("Wall", flags, 300, 0, 600, 10, 900, 10) + lamp), 1);

            // The two-point path gives one segment and the three-point path two, so three in all.
            Assert.Equal(3, grounds.Length);
            GroundTile plain = grounds[0];
            Assert.False(plain.blocksWeapon || plain.notBlockJump || plain.isKillingPlayer || plain.cannotWalk || plain.isSlowing ||
                plain.blocksLeft || plain.isMovingPlayer || plain.isSliding || !plain.drawShadow || !plain.isActivated);
            // A path without a switchIndex property keeps -99.
            Assert.Equal(-99, plain.switchIndex);
            Assert.True(plain.isFirstSegment);

            // the path's properties go to each of its segments; the first and the last are marked
            Assert.Equal(new[] { grounds[1], grounds[2] }, walls);
            foreach (GroundTile g in walls)
            {
                // blocksLeft on its own leaves blocksRight false.
                Assert.True(g.notBlockJump && g.isKillingPlayer && g.cannotWalk && g.isSlowing && g.blocksLeft && !g.blocksRight);
                Assert.False(g.drawShadow || g.isActivated);
                Assert.True(g.isMovingPlayer && g.movingPlayerSpeed == new Vector2(3, 0));
                Assert.True(g.isSliding && g.slideIndex == 2 && g.switchIndex == 4);
            }
            // Only the path's first segment is marked first and only its last is marked last. The
            // last one ends at the final point, (900, 10).
            Assert.True(walls[0].isFirstSegment && !walls[0].isLastSegment && walls[1].isLastSegment);
            Assert.Equal(new Vector2(900, 10), walls[1].pointB);

            // item properties: the front and light lists, the light level, the red/blue swap, ALPHA layers
            Item item = level.getItemByName("Lamp");
            Layer layer = level.getLayerByName("Terreno");
            Assert.Equal(new[] { item }, layer.ItemsFront);
            Assert.Equal(new[] { item }, layer.ItemsLight);
            // lightLevel is parsed from its string, "60", to the number 60.
            Assert.Equal(60, item.lightLevel);
            // A red tint of 255, 0, 0 comes back as 0, 0, 255.
            Assert.Equal(new Color(0, 0, 255, 255), item.TintColor);
            // mustDrawAlpha is set for ALPHA_Nebbia and clear for Terreno.
            Assert.True(level.getLayerByName("ALPHA_Nebbia").mustDrawAlpha && !layer.mustDrawAlpha);
        }

        [Fact]
        public void MovingAndSlidingGrounds()
        {
            // The moving path starts at sourcePos 0,0 with an X range of -100..100, a speed of 5
            // in X and directions 1,1.
            string moving = Flag("isMoving") + Prop("sourcePos", "Vector2", V(0, 0)) + Prop("limitSource", "Vector2", V(-100, -1)) +
                Prop("limitDest", "Vector2", V(100, 1)) + Prop("speed", "Vector2", V(5, 0)) + Prop("directions", "Vector2", V(1, 1));
            // Two rectangle items mark sliding grounds 1 and 2, with stop frames 0 and 5.
            string slidingOn = "<Item xsi:type=\"RectangleItem\" Name=\"On\" Visible=\"true\"><CustomProperties>" + Flag("slidingGround") +
                Prop("SlideIndex", "string", "<string>1</string>") + Prop("animationFrameToStop", "string", "<string>0</string>") + "</CustomProperties></Item>";
            string slidingOff = "<Item xsi:type=\"RectangleItem\" Name=\"Off\" Visible=\"true\"><CustomProperties>" + Flag("slidingGround") +
                Prop("SlideIndex", "string", "<string>2</string>") + Prop("animationFrameToStop", "string", "<string>5</string>") + "</CustomProperties></Item>";

            // level 2: its platforms move and slide (level 1's stand still)
            Level level = LoadXml(Layer("Terreno", Path2("Mobile", moving, 0, 100, 200, 100) +
                Path2("Slide1", Prop("SlideIndex", "string", "<string>1</string>"), 300, 100, 500, 100) +
                Path2("Slide2", Prop("SlideIndex", "string", "<string>2</string>"), 600, 100, 800, 100) + slidingOn + slidingOff), 2);
            // Runs after the load on the game thread and takes grounds by ref, as FromFile does.
            fx.Run(() => level.SetMobilePlatforms(level, ref grounds));

            // the moving segment goes right 5 px a frame and turns back at limitDest
            GroundTile mobile = grounds[0];
            // 20 calls at 5 px move pointA from 0 to 100, the limitDest X. After it turns back, 10
            // more calls bring it to 50, and pointB keeps its 200 px offset at 250.
            for (int i = 0; i < 20; i++)
                level.moveMobilePlatforms(null, 1 / 60f);
            Assert.Equal(new Vector2(100, 100), mobile.pointA);
            for (int i = 0; i < 10; i++)
                level.moveMobilePlatforms(null, 1 / 60f);
            Assert.Equal(new Vector2(50, 100), mobile.pointA);
            Assert.Equal(new Vector2(250, 100), mobile.pointB);

            // a sliding ground is there only while its item shows frames animationFrameToStop .. +2
            level.updateOffingPlatforms(Rectangle.Empty);
            Assert.False(grounds[1].isOff);
            Assert.True(grounds[2].isOff);
        }
    }
}
