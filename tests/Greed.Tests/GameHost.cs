using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using Game1 = Greed_Source.Game1;
using Main;
using Main.Engine;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Greed.Tests
{
    /// <summary>
    /// MonoGame allows one Game per process, bound to the thread that made it: the tests share
    /// one Game1, made and stepped on one thread of its own. Settings go to a folder of the test's.
    /// </summary>
    public static class GameHost
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "greed-tests-" + Environment.ProcessId);
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static Game1 game;
        public static ScriptedInput Input { get; private set; }
        public static Type StartInput { get; private set; }
        public static Type StartConfig { get; private set; }

        static GameHost()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
        }

        /// <summary>Runs body on the game's thread, starting the game the first time.</summary>
        public static void Run(Action body)
        {
            Exception error = null;
            using var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try
                {
                    if (game == null)
                        Start();
                    body();
                }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static void Start()
        {
            game = new Game1();
            StartInput = MainGame.Input.GetType();
            StartConfig = MainGame.Config.GetType();
            // Clicks come from the tests; the window may never get the focus under Xvfb.
            Input = new ScriptedInput();
            typeof(MainGame).GetProperty("Input").GetSetMethod(true).Invoke(null, new object[] { Input });
            game.RunOneFrame();
        }

        public static IScene Scene => (IScene)typeof(MainGame).GetField("current", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                game.RunOneFrame();
        }

        /// <summary>Steps frames until the condition holds; fails after max frames.</summary>
        public static void Until(Func<bool> condition, int max = 3000)
        {
            for (int i = 0; i < max; i++)
            {
                if (condition())
                    return;
                game.RunOneFrame();
            }
            Assert.Fail("condition not reached in " + max + " frames, on " + Scene?.GetType().Name + (Scene is Greed.Scenes.MainMenu m ? " menu " + Field<int>(m, "activeMenu") + " cutscenes " + Field<System.Collections.IList>(game, "cutscenes", typeof(MainGame)).Count : ""));
        }

        public static T WaitForScene<T>() where T : class, IScene
        {
            Until(() => Scene is T);
            return (T)Scene;
        }

        /// <summary>Input is dropped while a scene change plays, so these wait for it to end.</summary>
        private static bool Transitioning => Field<bool>(game, "transitioning", typeof(MainGame));

        public static void Click(Point p)
        {
            Until(() => !Transitioning);
            Input.Pending = p;
            Until(() => Input.Pending == null);
            Frames(1);
        }

        /// <summary>True once no cutscene or scene change is under way.</summary>
        public static bool Idle =>
            Field<System.Collections.IList>(game, "cutscenes", typeof(MainGame)).Count == 0 && !Transitioning;

        /// <summary>Clicks card index of the start menu's menu once it is dealt.</summary>
        public static void ClickMenu(int menu, int index)
        {
            var m = WaitForScene<Greed.Scenes.MainMenu>();
            Until(() => Field<int>(m, "activeMenu") == menu && Idle);
            var card = Field<System.Collections.Generic.List<CardDisplay>>(m, "cardButtons")[index];
            Click(new Point(card.X, card.Y));
        }

        /// <summary>Opens Settings from the start menu and waits until it takes clicks.</summary>
        public static Greed.Scenes.ConfigScene OpenSettings()
        {
            ClickMenu(0, 3);
            var settings = WaitForScene<Greed.Scenes.ConfigScene>();
            Until(() => Idle);
            return settings;
        }

        /// <summary>The control of row i of a settings screen's options.</summary>
        public static object Option(object scene, int i) => ((System.Runtime.CompilerServices.ITuple)Field<Array>(scene, "options").GetValue(i))[1];

        public static void Back()
        {
            Until(() => !Transitioning);
            Input.BackPending = true;
            Until(() => !Input.BackPending);
            Frames(1);
        }

        public static T Field<T>(object o, string name, Type type = null) =>
            (T)(type ?? o.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
    }

    /// <summary>
    /// A click or a back press that the tests queue, seen by the game for one frame. The window
    /// may not be active, so ClearInputs takes the queue on as Update does.
    /// </summary>
    public class ScriptedInput : InputManager
    {
        public Point? Pending;
        public bool BackPending;
        private Point? click;
        private bool back;

        public override bool Click(Rectangle bounds) => click.HasValue && bounds.Contains(click.Value);
        public override bool ClickOcurred() => click.HasValue;
        public override bool CheckExitInput() => back;
        public override void Init() { }
        public override void End() { }
        public override void ClearInputs() => Update();

        public override void Update()
        {
            click = Pending;
            Pending = null;
            back = BackPending;
            BackPending = false;
        }
    }
}
