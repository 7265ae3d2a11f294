/*
 * Drives the running game through GameHost to check each screen a player reaches from the start
 * menu: the tutorial, card info, settings, the deck editor, credits, going back, and quitting.
 * Each GameHost.Run test first waits for MainMenu. It then clicks menu entries addressed as (menu,
 * item), waits for a scene type or a predicate, and reads private fields by name through
 * GameHost.Field. Config values that the next start would pick up, such as PreferredDeck and
 * UiScaleIndex, are set back to 0 before a test ends. The last test instead launches the built
 * game as its own process, sends Escape with xdotool, and checks the printed log and the config
 * file it writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Greed.Scenes;
using Greed_Source.Properties;
using Main;
using Microsoft.Xna.Framework;
using Xunit;
using ConfigDesktop = Greed_Source.ConfigDesktop;

namespace Greed.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Every test built on this sets AnimationSpeedIndex to 3 in memory, then blocks until a
        /// MainMenu is the current scene.
        /// </summary>
        private static void FromStartMenu()
        {
            MainGame.Config.AnimationSpeedIndex = 3;
            GameHost.WaitForScene<MainMenu>();
        }

        /// <summary>The start menu reads WatchedTutorial when it opens: Settings and back open it anew.</summary>
        private static void ReopenStartMenu(bool watchedTutorial)
        {
            FromStartMenu();
            MainGame.Config.WatchedTutorial = watchedTutorial;
            // Entry (0, 3) is the Settings item, as the ConfigScene wait below shows.
            GameHost.ClickMenu(0, 3);
            GameHost.WaitForScene<ConfigScene>();
            GameHost.Back();
        }

        private static void ClickIn(Rectangle r) => GameHost.Click(r.Center);

        /// <summary>
        /// A negative index means part names a single Drawable, and its bounds are clicked;
        /// otherwise part names a Rectangle array and index picks the box, so (settings, 1,
        /// "clickBoxes", 1) clicks the second box of row 1.
        /// </summary>
        private static void ClickOption(object scene, int row, string part, int index = -1)
        {
            var o = GameHost.Option(scene, row);
            ClickIn(index < 0 ? GameHost.Field<Drawable>(o, part).bounds : GameHost.Field<Rectangle[]>(o, part)[index]);
        }

        [Fact]
        public void TheTutorialRunsToItsEndAndOpensTheInfoMenu()
        {
            GameHost.Run(() =>
            {
                ReopenStartMenu(false);
                GameHost.ClickMenu(0, 2);
                GameHost.WaitForScene<TutorialScene>();
                // Clicks alternate between a point near the left edge and one 92 px in from the
                // bottom-right corner, which is (1188, 628) on the 1280x720 screen.
                var clicks = new[] { new Point(92, 360), new Point(MainGame.ScreenWidth - 92, MainGame.ScreenHeight - 92) };
                // The loop ends as soon as the scene is no longer TutorialScene; the 200-click cap
                // makes a stuck tutorial fail instead of hanging.
                for (int i = 0; GameHost.Scene is TutorialScene; i++)
                {
                    Assert.True(i < 200, "the tutorial did not end");
                    GameHost.Click(clicks[i % 2]);
                }

                // A fresh instance reads the file, so this proves the flag was saved and not only
                // set in memory.
                var saved = new ConfigDesktop();
                saved.Init();
                Assert.True(saved.WatchedTutorial);
                // With WatchedTutorial now true, the same entry (0, 2) that started the tutorial
                // switches MainMenu to menu 5 instead of opening a scene.
                GameHost.ClickMenu(0, 2);
                var menu = GameHost.WaitForScene<MainMenu>();
                GameHost.Until(() => GameHost.Field<int>(menu, "activeMenu") == 5);
                Assert.Equal(3, GameHost.Field<List<CardDisplay>>(menu, "cardButtons").Count);
                GameHost.ClickMenu(5, 2);
            });
        }

        [Fact]
        public void CardInfoShowsEveryTypeOverItsPages()
        {
            GameHost.Run(() =>
            {
                // Marking the tutorial as watched makes (0, 2) open menu 5, whose item 0 is card
                // info.
                ReopenStartMenu(true);
                GameHost.ClickMenu(0, 2);
                GameHost.ClickMenu(5, 0);
                var info = GameHost.WaitForScene<CardInfoScene>();
                GameHost.Until(() => GameHost.Idle);

                var entries = GameHost.Field<ValueTuple<int, string, string>[]>(info, "cardInfo");
                var titles = GameHost.Field<Drawable[]>(info, "titles");
                int pages = GameHost.Field<int>(info, "pages");
                // Nine entries do not fit on one page, so there are several pages and fewer than
                // nine titles on screen.
                Assert.Equal(9, entries.Length);
                Assert.True(pages > 1 && titles.Length < 9);
                Assert.Equal(Strings.Info_Numbers, titles[0].text);
                Assert.Contains('\n', entries[4].Item3);

                // On the last page the titles are the final titles.Length entries. With 4 titles,
                // the page starts at entries[5], and its last title is the AntiJ entry.
                var pageBoxes = GameHost.Field<Rectangle[]>(GameHost.Field<object>(info, "pageSet"), "clickBoxes");
                ClickIn(pageBoxes[pages - 1]);
                Assert.Equal(Strings.Info_AntiJ, titles[titles.Length - 1].text);
                Assert.Equal(entries[9 - titles.Length].Item2, titles[0].text);

                ClickIn(GameHost.Field<Rectangle>(info, "backClickbox"));
                GameHost.WaitForScene<MainMenu>();
            });
        }

        [Fact]
        public void SettingsAreSavedForTheNextStartAndBackDiscardsThem()
        {
            GameHost.Run(() =>
            {
                // Difficulty 0 is changed with the right button, but the screen is left by back,
                // so the stored value must still be 0.
                FromStartMenu();
                MainGame.Config.PreferredAIDifficulty = 0;
                var settings = GameHost.OpenSettings();
                ClickOption(settings, 3, "rightButton");
                ClickIn(GameHost.Field<Rectangle>(settings, "backClickbox"));
                GameHost.WaitForScene<MainMenu>();
                Assert.Equal(0, MainGame.Config.PreferredAIDifficulty);

                settings = GameHost.OpenSettings();
                ClickOption(settings, 1, "clickBoxes", 1);
                ClickOption(settings, 2, "clickBoxes", 0);
                ClickOption(settings, 3, "leftButton");
                ClickIn(GameHost.Field<Rectangle>(settings, "saveClickbox"));
                GameHost.WaitForScene<MainMenu>();

                // A new ConfigDesktop reads (1, 0, 3). Animation speed 0 replaces the 3 that
                // FromStartMenu set, and the left button on difficulty 0 gives 3.
                var next = new ConfigDesktop();
                next.Init();
                Assert.Equal((1, 0, 3), (next.UiScaleIndex, next.AnimationSpeedIndex, next.PreferredAIDifficulty));
                // UI scale index 1 maps to a scale of 1.25.
                Assert.Equal(1.25f, MainGame.Config.UiScale);
                // The scale is set back and saved so later starts do not run at 1.25.
                MainGame.Config.UiScaleIndex = 0;
                MainGame.Config.Save();
            });
        }

        [Fact]
        public void TheCustomDeckIsEditedSavedAndDealt()
        {
            GameHost.Run(() =>
            {
                FromStartMenu();
                MainGame.Config.PreferredDeck = 0;
                MainGame.Config.CustomDeck = 0;
                var settings = GameHost.OpenSettings();
                // Row 4 of settings opens the deck editor.
                ClickIn(GameHost.Field<Rectangle>(GameHost.Option(settings, 4), "hitbox"));
                var editor = GameHost.WaitForScene<DeckScene>();
                GameHost.Until(() => GameHost.Idle);

                // Standard is a preset: its attributes do not take clicks.
                ClickOption(editor, 0, "clickBoxes", 2);
                Assert.Equal(0u, MainGame.Config.CustomDeck);

                // Stepping the deck selection left moves off the Standard preset, after which the
                // same attribute click does change CustomDeck.
                ClickIn(GameHost.Field<Drawable>(GameHost.Field<object>(editor, "deckSelection"), "leftButton").bounds);
                var pageBoxes = GameHost.Field<Rectangle[]>(GameHost.Field<object>(editor, "pageSelection"), "clickBoxes");
                ClickOption(editor, 0, "clickBoxes", 2);
                ClickIn(pageBoxes[pageBoxes.Length - 1]);
                ClickOption(editor, 11, "clickBoxes", 3);
                // The expected deck is Size 2 from row 0, box 2, and AntiJokers 3 from row 11, box
                // 3 on the last page.
                uint custom = Deck.CreateArchetype((DeckAttribute.Size, 2u), (DeckAttribute.AntiJokers, 3u));
                Assert.Equal(custom, MainGame.Config.CustomDeck);

                // Saving returns to settings with the custom deck chosen as the preferred deck.
                ClickIn(GameHost.Field<Rectangle>(editor, "saveClickbox"));
                GameHost.WaitForScene<ConfigScene>();
                Assert.Equal(DeckArchetypes.CustomDeck, MainGame.Config.PreferredDeck);
                GameHost.Back();

                // Entry (0, 1) starts a game, and its deck must have as many cards as one built
                // from the same archetype.
                GameHost.ClickMenu(0, 1);
                var play = GameHost.WaitForScene<PlayScene>();
                var game = GameHost.Field<GameInstance>(play, "game");
                Assert.Equal(Deck.Create(2, custom).Count(), GameHost.Field<Deck>(game, "deck").Count());
                GameHost.Back();
                GameHost.WaitForScene<MainMenu>();
                MainGame.Config.PreferredDeck = 0;
            });
        }

        [Fact]
        public void CreditsShowTheirCardsAndBack()
        {
            GameHost.Run(() =>
            {
                FromStartMenu();
                // Credits stay inside MainMenu as menu 2 with three cards, and their item 2 leads
                // back to menu 0.
                GameHost.ClickMenu(0, 4);
                var menu = GameHost.WaitForScene<MainMenu>();
                GameHost.Until(() => GameHost.Field<int>(menu, "activeMenu") == 2);
                var cards = GameHost.Field<List<CardDisplay>>(menu, "cardButtons");
                Assert.Equal(3, cards.Count);
                GameHost.ClickMenu(2, 2);
                GameHost.Until(() => GameHost.Field<int>(menu, "activeMenu") == 0);
            });
        }

        [Fact]
        public void BackReturnsFromEveryScreen()
        {
            GameHost.Run(() =>
            {
                FromStartMenu();
                var settings = GameHost.OpenSettings();
                // Each step waits for Idle before pressing back, so no scene change is still
                // running when the next input arrives.
                ClickIn(GameHost.Field<Rectangle>(GameHost.Option(settings, 4), "hitbox"));
                GameHost.WaitForScene<DeckScene>();
                GameHost.Until(() => GameHost.Idle);
                GameHost.Back();
                GameHost.WaitForScene<ConfigScene>();
                GameHost.Until(() => GameHost.Idle);
                GameHost.Back();
                GameHost.WaitForScene<MainMenu>();
                GameHost.Until(() => GameHost.Idle);
                GameHost.ClickMenu(0, 2);
                GameHost.WaitForScene<TutorialScene>();
                GameHost.Back();
                GameHost.WaitForScene<MainMenu>();
            });
        }

        [Fact]
        public async System.Threading.Tasks.Task EscapeOnTheStartMenuQuitsSavingTheSettingsAndPrintingTheLog()
        {
            // A per-process data directory keeps this run's config file apart. Through
            // XDG_DATA_HOME, the game writes it under home/Greed.
            string home = Path.Combine(Path.GetTempPath(), "greed-quit-" + Environment.ProcessId);
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Greed_Source.dll"))
            {
                RedirectStandardOutput = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.Environment["XDG_DATA_HOME"] = home;
            using var game = Process.Start(start);
            // Reading starts at once, so the game's output is collected while it runs and the
            // redirected pipe cannot fill up.
            var output = game.StandardOutput.ReadToEndAsync();
            string window = "";
            // Polls xdotool every 200 ms, up to 100 times or about 20 seconds, until a window
            // owned by the game's process appears.
            for (int i = 0; i < 100 && window == ""; i++)
            {
                System.Threading.Thread.Sleep(200);
                window = Run("xdotool", $"search --pid {game.Id}").Trim();
            }
            Assert.NotEqual("", window);
            System.Threading.Thread.Sleep(3000);
            // Only the first window id found gets focus before Escape is pressed and released.
            Run("xdotool", $"windowfocus {window.Split('\n')[0]} sleep 0.5 keydown Escape sleep 0.2 keyup Escape");

            Assert.True(game.WaitForExit(30000), "the game did not quit");
            Assert.Contains("GAME STARTED", await output);
            Assert.Contains("<config>", File.ReadAllText(Path.Combine(home, "Greed", "config.cfg")));
        }

        /// <summary>
        /// Starts a process and returns everything it wrote to standard output once it has exited.
        /// </summary>
        private static string Run(string file, string args)
        {
            using var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true });
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }
    }
}
