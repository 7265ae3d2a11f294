/*
 * Checks the Android build on the host: that the device entry point runs the game up to the start
 * menu and can quit it, that ConfigAndroid writes and rereads its settings, and that the resource
 * ids match what aapt generates. The static constructor points HOME at a per-process temp
 * directory before any test runs, so config paths fall under it. The assembly attribute turns off
 * parallel runs, so tests that share MainGame's static state run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Greed;
using Greed.Scenes;
using GreedAndroid;
using Main;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GreedAndroid.Tests
{
    public class AndroidStartTests
    {
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "greed-android-" + Environment.ProcessId);

        static AndroidStartTests() => Environment.SetEnvironmentVariable("HOME", Home);

        [Fact]
        public void TheDeviceStartsActivity1WhoseGameReachesTheStartMenu()
        {
            // The device runs on its own thread, so this test can watch the game's state and later
            // wait for it to end.
            var device = new Thread(() => Android.App.Device.Main());
            device.Start();

            // The running game and its current scene are only reachable through private fields, so
            // they are read by reflection.
            var current = typeof(MainGame).GetField("current", BindingFlags.NonPublic | BindingFlags.Instance);
            var singleton = typeof(MainGame).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static);
            var watch = Stopwatch.StartNew();
            bool dealt = false;
            // Checks every 100 ms for up to 60 seconds until the current scene is a MainMenu with
            // five card buttons on menu 0.
            while (!dealt && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Thread.Sleep(100);
                var menu = singleton.GetValue(null) is object game ? current.GetValue(game) as MainMenu : null;
                dealt = menu != null
                    && typeof(MainMenu).GetField("cardButtons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu) is List<CardDisplay> { Count: 5 }
                    && (int)typeof(MainMenu).GetField("activeMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu) == 0;
            }
            Assert.True(dealt, "the start menu was not dealt");
            Assert.IsType<AndroidGame>(singleton.GetValue(null));
            Assert.IsType<ConfigAndroid>(MainGame.Config);
            Assert.IsType<InputManagerAndroid>(MainGame.Input);

            MainGame.Quit();
            // Quit must let Main return within 30 seconds, and the config file must exist
            // afterwards.
            Assert.True(device.Join(30000), "the game did not end");
            Assert.True(File.Exists(MainGame.Config.ConfigFilePath));
        }

        [Fact]
        public void ConfigAndroidWritesItsSettingsAndReadsThemBack()
        {
            Logger.Init();
            // The Documents folder under HOME is created before Init reads or writes its file.
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            var saved = new ConfigAndroid();
            saved.Init();
            // A fresh file holds the default difficulty 2.
            Assert.Equal(2, saved.PreferredAIDifficulty);
            saved.PreferredAIDifficulty = 1;
            saved.AnimationSpeedIndex = 2;
            saved.CustomDeck = 42;
            saved.Save();

            var read = new ConfigAndroid();
            read.Init();
            Assert.Equal((1, 2, 42u), (read.PreferredAIDifficulty, read.AnimationSpeedIndex, read.CustomDeck));
            Assert.StartsWith(Home, read.ConfigFilePath);
            Assert.NotNull(read.GameTheme);
        }

        [Fact]
        public void TheResourcesGiveTheIdsThatResourceDesignerHolds()
        {
            // The Android project is found five directories above the test output.
            string project = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/GreedAndroid"));
            string gen = Directory.CreateTempSubdirectory().FullName;
            // aapt packages the manifest and resources against the framework resources and writes
            // R.java into a temp directory.
            var aapt = Process.Start("aapt", $"package -f -M {project}/Properties/AndroidManifest.xml -S {project}/Resources -I /usr/share/android-framework-res/framework-res.apk -J {gen}");
            aapt.WaitForExit();
            Assert.Equal(0, aapt.ExitCode);

            string r = File.ReadAllText(Path.Combine(gen, "R.java"));
            // Reads the hex id after a field's name in R.java, so "int icon=0x1f;" gives 31.
            int Id(string name) => Convert.ToInt32(Regex.Match(r, $@"int {name}=0x(\w+);").Groups[1].Value, 16);
            Assert.Equal((Resource.Drawable.Icon, Resource.Drawable.Splash, Resource.String.ApplicationName, Resource.Style.Theme_Splash),
                (Id("icon"), Id("splash"), Id("ApplicationName"), Id("Theme_Splash")));
        }
    }
}
