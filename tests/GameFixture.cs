using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // One Game1 (the program's own, run the tests under xvfb-run) for every [Collection("Game")] test class, on its own thread: do all game work in
    // fx.Run(...), step frames with fx.Step(frames, keys held; draws every 30th and the last frame) / fx.Press(keys), pad input via fx.Game.screenManager.input.injectedGamePad.
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    public class GameFixture : IDisposable
    {
        public Game1 Game;
        public ScreenManager Screens { get { return Game.screenManager; } }
        public TimeSpan FrameTime = TimeSpan.FromSeconds(1.0 / 60);
        // The settings file beside the game's executable, as MainMenuScreen and OptionsMenuScreen open it.
        public static string SettingsPath = Path.Combine(Path.GetDirectoryName(typeof(Game1).Assembly.Location), "Cast_Of_The_Seven_Godsends.exe.config");

        BlockingCollection<System.Action> work = new BlockingCollection<System.Action>();
        TimeSpan totalTime;
        string settings;
        static MethodInfo doUpdate = typeof(Game).GetMethod("DoUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
        static MethodInfo doDraw = typeof(Game).GetMethod("DoDraw", BindingFlags.Instance | BindingFlags.NonPublic);
        static FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.Instance | BindingFlags.NonPublic);
        // MonoGame DesktopGL's list of keys down, which Keyboard.GetState() reads.
        static FieldInfo keysDown = typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic);
        // MonoGame's sounds now playing: at 256, SoundEffectInstance.Play throws (InstancePlayLimitException).
        static System.Collections.IList playingSounds = (System.Collections.IList)typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool")
            .GetField("_playingInstances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        public GameFixture()
        {
            Thread thread = new Thread(() => { foreach (System.Action a in work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
            settings = File.ReadAllText(SettingsPath);
            Run(() => { Game = new Game1(); Game.RunOneFrame(); });
        }

        public T Run<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() => { try { result = f(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Run(System.Action a)
        {
            Run(() => { a(); return 0; });
        }

        /// <summary>Runs frames (update and draw, FrameTime each) with the given keys held down.</summary>
        public void Step(int frames, params Keys[] keys)
        {
            Run(() =>
            {
                List<Keys> down = (List<Keys>)keysDown.GetValue(null);
                if (down == null)
                    keysDown.SetValue(null, down = new List<Keys>());
                down.Clear();
                down.AddRange(keys);
                for (int i = 0; i < frames; i++)
                {
                    totalTime += FrameTime;
                    GameTime gameTime = new GameTime(totalTime, FrameTime);
                    doUpdate.Invoke(Game, new object[] { gameTime });
                    // Sounds end in real time and these frames come faster (a sound a frame while the level's end counts the time left):
                    // near the limit, wait for played sounds to end, as the game's own 60 frames a second would.
                    while (playingSounds.Count > 200)
                    {
                        Thread.Sleep(10);
                        FrameworkDispatcher.Update();
                    }
                    // Drawing is slow on a software renderer: every 30th frame and the last.
                    if (i % 30 == 29 || i == frames - 1)
                        doDraw.Invoke(Game, new object[] { gameTime });
                }
            });
        }

        /// <summary>Presses and releases keys, then lets transitions finish.</summary>
        public void Press(params Keys[] keys)
        {
            Step(1, keys);
            Step(40);
        }

        /// <summary>Whether Game.Exit was called (the game keeps running: the fixture never ticks the game's own loop).</summary>
        public bool ExitRequested
        {
            get { return (bool)shouldExit.GetValue(Game); }
            set { shouldExit.SetValue(Game, value); }
        }

        public T Top<T>() where T : GameScreen
        {
            GameScreen[] screens = Screens.GetScreens();
            return screens.Length == 0 ? null : screens[screens.Length - 1] as T;
        }

        /// <summary>A fresh main menu as the only screen, and the shipped settings file.</summary>
        internal MainMenuScreen ToMainMenu()
        {
            Run(() =>
            {
                foreach (GameScreen screen in Screens.GetScreens())
                    Screens.RemoveScreen(screen);
                File.WriteAllText(SettingsPath, settings);
                Screens.isPaused = Screens.mustUnloadAndReturnToMainMenu = false;
                Screens.input.injectedGamePad = null;
                ExitRequested = false;
                Screens.AddScreen(new MainMenuScreen(), null);
            });
            Step(40);
            return Top<MainMenuScreen>();
        }

        /// <summary>Play Game from a fresh main menu (at the difficulty given, as Options would set it), Enter through the four intro scenes,
        /// then a second for Kandar to land in level 1. Easy has fewer enemies (one skull at a time).</summary>
        internal Main PlayLevelOne(Difficulty difficulty = Difficulty.Normal)
        {
            ToMainMenu();
            GameScreen.GetDifficulty = difficulty;
            Press(Keys.Enter);
            for (int scene = 0; scene < 4; scene++)
            {
                Step(30);
                Press(Keys.Enter);
            }
            Step(60);
            Main main = Top<Main>();
            Assert.Null(main.cutScenes);
            return main;
        }

        /// <summary>A field of a game object the tests read though the game keeps it to itself.</summary>
        internal static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>A misc icon (BonusVari) as LevelBonusManager.AddBonus hands it out, not yet dropped.</summary>
        internal static BonusVari Vari(LevelBonusManager b, Player k, int kind, Vector2 pos, bool isPoints = false)
        {
            BonusVari icon = Field<BonusVari[]>(b, "bonusVari")[0];
            icon.StartUp(kind, pos, k.hasQuadrifoglio, k.FamiglioDraghetto.isActive, k.FamiglioGazza.isActive, isPoints, k.lives);
            return icon;
        }

        public void Dispose()
        {
            Run(() => { File.WriteAllText(SettingsPath, settings); Game.Dispose(); });
            work.CompleteAdding();
        }
    }
}
