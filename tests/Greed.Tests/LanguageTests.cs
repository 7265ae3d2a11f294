/*
 * End-to-end tests on the game that GameHost shares. The first picks the next language in Settings
 * and saves. It then checks the start menu's text and that a fresh config reads the choice back.
 * The second checks that every font has a glyph for every character of every language's strings.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Greed.Scenes;
using Greed_Source.Properties;
using Main;
using Microsoft.Xna.Framework;
using Xunit;
using ConfigDesktop = Greed_Source.ConfigDesktop;

namespace Greed.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void EsperantoChosenAndSavedShowsTheStartMenuInEsperantoAndComesBackAtTheNextStart()
        {
            GameHost.Run(() =>
            {
                MainGame.Config.AnimationSpeedIndex = 3;
                GameHost.WaitForScene<MainMenu>();
                var settings = GameHost.OpenSettings();
                var language = GameHost.Option(settings, 0);
                // One click on the language row's right arrow moves to Esperanto, which the
                // asserts below expect.
                GameHost.Click(GameHost.Field<Drawable>(language, "rightButton").bounds.Center);
                GameHost.Click(GameHost.Field<Rectangle>(settings, "saveClickbox").Center);

                var menu = GameHost.WaitForScene<MainMenu>();
                var menus = GameHost.Field<(string message, int action, int param)[][]>(menu, "menus");
                Assert.Equal(Strings.ResourceManager.GetString("Menu_Play", new CultureInfo("eo")), menus[0][0].message);
                // This assert fails if the Esperanto entry merely falls back to the invariant
                // text.
                Assert.NotEqual(Strings.ResourceManager.GetString("Menu_Play", CultureInfo.InvariantCulture), menus[0][0].message);

                var next = new ConfigDesktop();
                next.Init();
                Assert.Equal("eo", next.Language);

                // Every test shares the game, so the language is put back and saved before
                // leaving.
                Strings.Culture = null;
                MainGame.Config.Language = null;
                MainGame.Config.Save();
            });
        }

        [Fact]
        public void EveryStringOfEveryLanguageIsDrawnWithCharactersThatEveryFontHolds()
        {
            GameHost.Run(() =>
            {
                GameHost.WaitForScene<MainMenu>();
                int entries = Strings.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false).Cast<DictionaryEntry>().Count();
                foreach (string culture in new[] { "", "eo", "ja" })
                {
                    // Passing false for tryParents keeps fallback entries out, so the count check
                    // catches any key that a language lacks.
                    var texts = Strings.ResourceManager.GetResourceSet(new CultureInfo(culture), true, false).Cast<DictionaryEntry>().ToList();
                    Assert.Equal(entries, texts.Count);
                    foreach (var font in MainGame.Fonts)
                        foreach (var text in texts)
                            foreach (char c in ((string)text.Value).Where(c => c != '\n' && c != '\r'))
                                Assert.True(font.Value.Characters.Contains(c), $"{font.Key} has no '{c}' for {culture}:{text.Key}");
                }
            });
        }
    }
}
