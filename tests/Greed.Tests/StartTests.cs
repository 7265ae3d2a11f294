/*
 * Starts the desktop game through GameHost to check what startup builds, then checks how
 * ConfigDesktop writes and reads its settings file. One test checks the input and config types
 * chosen at start, the first menu and the loaded asset counts. It also checks that a cutscene
 * which keeps yielding SendToLast only advances a few times per frame. The other tests save all
 * fields and read them back, create a missing file with defaults, and show how a malformed file is
 * read.
 */
using System.Collections.Generic;
using System.IO;
using Greed.Scenes;
using Greed_Source;
using Main;
using Xunit;

namespace Greed.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheDesktopGameStartsAndDealsTheStartMenu()
        {
            GameHost.Run(() =>
            {
                // Startup must have chosen the desktop input manager and the desktop config.
                Assert.Equal(typeof(InputManagerDesktop), GameHost.StartInput);
                Assert.Equal(typeof(ConfigDesktop), GameHost.StartConfig);
                var menu = GameHost.WaitForScene<MainMenu>();
                GameHost.Until(() => GameHost.Field<int>(menu, "activeMenu") == 0);

                Assert.Equal(5, GameHost.Field<List<CardDisplay>>(menu, "cardButtons").Count);
                Assert.Equal((1280, 720), (MainGame.ScreenWidth, MainGame.ScreenHeight));
                Assert.Equal(6, MainGame.Fonts.Count);
                Assert.Equal(3, MainGame.Textures.Count);
                Assert.Equal(5, MainGame.Sounds.Count);

                // A cutscene that keeps yielding SendToLast lets the frame end and goes on in the
                // next: one frame (a few updates at most) advances it only a few times.
                int turns = 0;
                // Each step raises turns, so the count shows how often the cutscene ran; it would
                // stop on its own after 1000.
                IEnumerator<CutsceneInstruccion> Polling() { while (++turns < 1000) yield return CutsceneInstruccion.SendToLast; }
                GameHost.Until(() => GameHost.Idle);
                MainGame.AddCutscene(Polling());
                GameHost.Frames(1);
                // One frame must advance it at least twice but no more than 100 times.
                Assert.InRange(turns, 2, 100);
                GameHost.Until(() => GameHost.Idle);
            });
        }

        [Fact]
        public void SettingsSurviveSaveAndInit()
        {
            GameHost.Run(() =>
            {
                // Every stored field is set to a non-default value and saved, then a second
                // instance reads the same file.
                var saved = new ConfigDesktop();
                saved.Init();
                saved.UiScaleIndex = 2;
                saved.AnimationSpeedIndex = 1;
                saved.PreferredAIDifficulty = 3;
                saved.PreferredDeck = 4;
                saved.CustomDeck = 123456;
                saved.WatchedTutorial = true;
                saved.Language = "eo";
                saved.Save();

                var read = new ConfigDesktop();
                read.Init();
                Assert.Equal((2, 1, 3, 4, 123456u, true, "eo"),
                    (read.UiScaleIndex, read.AnimationSpeedIndex, read.PreferredAIDifficulty, read.PreferredDeck, read.CustomDeck, read.WatchedTutorial, read.Language));
                // UI scale index 2 maps to a scale of 1.5.
                Assert.Equal(1.5f, read.UiScale);
            });
        }

        [Fact]
        public void AMissingSettingsFileIsWrittenWithTheDefaults()
        {
            GameHost.Run(() =>
            {
                var config = new ConfigDesktop();
                // With no file present, Init must create one holding the defaults: difficulty 2,
                // with every index and the deck 0.
                File.Delete(config.ConfigFilePath);
                config.Init();

                Assert.True(File.Exists(config.ConfigFilePath));
                Assert.Equal((0, 0, 2, 0, false), (config.UiScaleIndex, config.AnimationSpeedIndex, config.PreferredAIDifficulty, config.PreferredDeck, config.WatchedTutorial));
                Assert.Contains("<difficulty>2</difficulty>", File.ReadAllText(config.ConfigFilePath));
            });
        }

        [Fact]
        public void ABrokenValueKeepsWhatWasReadAndOutOfRangeIndexesReset()
        {
            GameHost.Run(() =>
            {
                var config = new ConfigDesktop();
                // uiScale 9, animSpeed 7 and deck 99 are out of range, difficulty 3 is valid, and
                // customDeck is not a number.
                File.WriteAllText(config.ConfigFilePath,
                    "<config><uiScale>9</uiScale><animSpeed>7</animSpeed><difficulty>3</difficulty><deck>99</deck><customDeck>oops</customDeck><tutorial>True</tutorial></config>");
                config.Init();

                // The out-of-range indexes fall back to 0, while difficulty 3 is kept.
                Assert.Equal((0, 0, 3, 0), (config.UiScaleIndex, config.AnimationSpeedIndex, config.PreferredAIDifficulty, config.PreferredDeck));
                // Reading stopped at the broken value, so the tutorial flag after it was not read.
                Assert.False(config.WatchedTutorial);
            });
        }
    }
}
