/*
 * Runs the settings screen: Init builds a background, a title, back and save labels, and five rows
 * that pair a label with an OptionSet control laid out top to bottom. Update checks the back
 * label, then the save label, then gives each row a chance to take the click, stopping at the
 * first row that does. Saving reads each control's selected index through the CFG_ constants, so
 * those constants must match the order of the options array. The values are written into
 * MainGame.Config, saved, and the scene returns to the main menu. End clears every control and
 * drops the array, so Init must run again before Update or Draw.
 */
using System;
using System.Collections.Generic;
using Main;
using Main.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Greed.GUI;
using Properties = Greed_Source.Properties;

namespace Greed.Scenes
{
    public class ConfigScene : IScene
    {
        /// <summary>
        /// The index of the chosen card is parsed from this table into UiScaleIndex, so its length
        /// must equal the five icons given to the UI scale CardSet.
        /// </summary>
        private readonly string[] VALS_SCALE = { "0", "1", "2", "3", "4" };
        /// <summary>
        /// Four entries, one per animation icon in the animation speed CardSet.
        /// </summary>
        private readonly string[] VALS_ANIM = { "0", "1", "2", "3" };

        private Drawable background;

        /// <summary>
        /// Both boxes are computed once in Init from the label bounds and are not updated later.
        /// </summary>
        private Rectangle backClickbox, saveClickbox;

        private TextEffect title;
        private TextEffect back, save;

        /// <summary>
        /// Each pair holds the row label and its control.
        /// </summary>
        private (string, OptionSet)[] options;
        private Drawable[] names;

        /// <summary>
        /// These index into options; the deck button at index 4 has no constant because save does
        /// not read it.
        /// </summary>
        const int CFG_LANG = 0;
        const int CFG_SCALE = 1;
        const int CFG_ANIM = 2;
        const int CFG_DIFF = 3;

        public void Init()
        {
            // Archetypes are set up before DeckNames is indexed for the deck button below.
            DeckArchetypes.InitArchetypes();
            background = new Drawable
            {
                texture = MainGame.Square,
                color = MainGame.Config.GameTheme.BackgroundColor,
                bounds = MainGame.Screen,
            };

            title = new TextEffect(Properties.Strings.Config_Title, FontFiles.GameUI);
            title.SetPosition(MainGame.ScreenWidth / 2, 20, 0, -1);
            title.outlineSpacing = 3;
            title.scale = 0.75f;

            back = new TextEffect(Properties.Strings.Config_Back, FontFiles.GameUI);
            back.scale = 0.5f;
            back.angle = -0.2f;
            back.outlineSpacing = 2;
            back.SetPosition(20, MainGame.ScreenHeight - 20, -1, 1);
            // The bounds are read after scale, angle and position are set, so the click box
            // reflects all three.
            backClickbox = back.GetBounds();

            save = new TextEffect(Properties.Strings.Config_Save, FontFiles.GameUI);
            save.angle = -0.2f;
            save.scale = 0.5f;
            save.outlineSpacing = 2;
            save.SetPosition(MainGame.ScreenWidth - 20, MainGame.ScreenHeight - 20, 1, 1);
            saveClickbox = save.GetBounds();

            // An unset or unrecognised language falls back to index 0, and saving with index 0
            // stores a null language.
            int language = FindSelected(MainGame.Config.Language, Properties.Strings.LanguageCultures);
            // The stored index is matched as text, so index 2 becomes "2" and selects card 2; an
            // unknown value selects card 0.
            int uiScale = FindSelected(MainGame.Config.UiScaleIndex, VALS_SCALE);
            int animSpeed = FindSelected(MainGame.Config.AnimationSpeedIndex, VALS_ANIM);

            // The animation icons are cell indices into the card sheet, offset by whole rows of
            // columns.
            var columns = TextureFiles.Cards.columns;
            // Stored difficulty and deck values are used directly as indices and must be in range
            // for their lists.
            options = new (string, OptionSet)[]
            {
                (Properties.Strings.Config_Language, new TextSet(Properties.Strings.LanguageNames.Split('\n'), language, FontFiles.GameUI_Small)),
                (Properties.Strings.Config_UIScale, new CardSet(uiScale, 0, 1, 2, 3, 4)),
                (Properties.Strings.Config_AnimSpeed, new CardSet(animSpeed, columns + 16, columns + 11, columns * 2 + 11, columns + 10)),
                (Properties.Strings.Config_AIDIfficulty, new TextSet(Properties.Strings.Config_AIDifficulty_Values.Split('\n'), MainGame.Config.PreferredAIDifficulty, FontFiles.GameUI_Small)),
                (Properties.Strings.Config_Deck, new Button(DeckArchetypes.DeckNames[MainGame.Config.PreferredDeck], EditDeck))
            };

            var atrFont = MainGame.Fonts[FontFiles.GameUI_Small];

            names = new Drawable[options.Length];
            // The pivot is half the height of one glyph, which centres each label vertically on
            // its position.
            Vector2 origin = new Vector2(0, atrFont.MeasureString("A").Y / 2);
            // Row height is half the card texture height.
            var cardSetHeight = TextureFiles.Cards.height / 2;
            var cursor = 100;
            // This is the row pitch, scaled by UI size. For example, cardSetHeight = 40 and
            // UiScale = 1.5 give cursorStep = 67.
            var cursorStep = (int)((cardSetHeight + 5) * MainGame.Config.UiScale);
            // Rows start at y = 100 and move down by cursorStep. The control for each row starts
            // 10 px after its scaled label width.
            for (int i = 0; i < options.Length; i++)
            {
                names[i] = new Drawable()
                {
                    isText = true,
                    font = atrFont,
                    text = options[i].Item1,
                    pivot = origin,
                    position = new Vector2(10, cursor + cardSetHeight / 2)
                };
                // The control's left edge follows the scaled label, and its right edge sits at
                // ScreenWidth - 5. For example, with nameWidth = 200 and ScreenWidth = 1280, the
                // control spans x = 220 with width 1055.
                int nameWidth = (int)(atrFont.MeasureString(options[i].Item1).X * MainGame.Config.UiScale);
                options[i].Item2.Init(new Rectangle(20 + nameWidth, cursor, MainGame.ScreenWidth - 25 - nameWidth, cardSetHeight));
                cursor += cursorStep;
            }
        }

        /// <summary>
        /// The back key leaves the same way as the back label and discards unsaved choices.
        /// </summary>
        public void OnBackPressed() => MainGame.ChangeScene<MainMenu>();

        public void Update()
        {
            // Back is checked first and returns at once, so no other control sees this frame's
            // click.
            if (MainGame.Input.Click(backClickbox))
            {
                MainGame.ChangeScene<MainMenu>();
                return;
            }
            if (MainGame.Input.Click(saveClickbox))
            {
                try
                {
                    // Index 0 means the default language and is stored as null.
                    int sel = options[CFG_LANG].Item2.GetSelected();
                    if (sel == 0)
                        MainGame.Config.Language = null;
                    else
                    {
                        // The same newline list is indexed by the selection, with carriage returns
                        // stripped for CRLF text.
                        MainGame.Config.Language = Properties.Strings.LanguageCultures.Split('\n')[sel].Replace("\r", "").Replace("\n", "");
                        // If the culture name is rejected, the error is logged and the language
                        // reverts to null, while the other settings below are still saved.
                        try { Properties.Strings.Culture = new System.Globalization.CultureInfo(MainGame.Config.Language); }
                        catch (Exception exp)
                        {
                            Logger.LogError(exp.Message);
                            Logger.LogError(exp.StackTrace);
                            MainGame.Config.Language = null;
                        }
                    }


                    sel = options[CFG_SCALE].Item2.GetSelected();
                    // Each value equals its own index, so the stored index equals the selected
                    // card.
                    MainGame.Config.UiScaleIndex = int.Parse(VALS_SCALE[sel]);

                    sel = options[CFG_ANIM].Item2.GetSelected();
                    MainGame.Config.AnimationSpeedIndex = int.Parse(VALS_ANIM[sel]);

                    sel = options[CFG_DIFF].Item2.GetSelected();
                    // The difficulty is stored as the raw selected index.
                    MainGame.Config.PreferredAIDifficulty = sel;

                    MainGame.Config.Save();

                    MainGame.ChangeScene<MainMenu>();
                }
                catch (Exception exp)
                {
                    // Any failure while reading or saving is logged and still leaves for the main
                    // menu. Config fields assigned before the failure stay changed in memory.
                    Logger.LogError(exp.Message);
                    Logger.LogError(exp.StackTrace);

                    MainGame.ChangeScene<MainMenu>();
                }
                return;
            }

            // Because the loop stops at the first control that reports a click, one click reaches
            // at most one control.
            for (int i = 0; i < options.Length; i++)
                if (options[i].Item2.CheckInput())
                    break;
        }

        private void EditDeck()
        {
            // Called through the deck Button; it leaves without saving the other rows.
            MainGame.ChangeScene<DeckScene>();
        }

        public void Draw(List<Drawable> drawList)
        {
            // The background is added before everything else in the list.
            drawList.Add(background);
            drawList.AddRange(names);
            drawList.AddRange(title.Draw());
            drawList.AddRange(back.Draw());
            drawList.AddRange(save.Draw());

            for (int i = 0; i < options.Length; i++)
                options[i].Item2.Draw(drawList);
        }

        public void End()
        {
            // After this the options array is null, so Update or Draw must not run until Init
            // rebuilds it.
            for (int i = 0; i < options.Length; i++)
                options[i].Item2.Clear();
            options = null;
        }

        /// <summary>
        /// The overloads accept a newline-joined string or an int, and all of them end in the
        /// string-array version.
        /// </summary>
        int FindSelected(int val, string options) => FindSelected(val.ToString(), options.Split('\n'));
        int FindSelected(string val, string options) => FindSelected(val, options.Split('\n'));
        int FindSelected(int val, params string[] options) => FindSelected(val.ToString(), options);
        int FindSelected(string val, params string[] options)
        {
            // Each entry is compared after stripping \r and \n. If nothing matches, 0 is returned,
            // so callers get the first entry.
            for (int i = 0; i < options.Length; i++)
                if (val == options[i].Replace("\r", "").Replace("\n", ""))
                    return i;
            return 0;
        }

        /// <summary>
        /// Init receives the row rectangle and must run before CheckInput or Draw. CheckInput
        /// returns true when it took the click, GetSelected returns the chosen index, and Clear
        /// drops the control's references.
        /// </summary>
        private abstract class OptionSet
        {
            public abstract bool CheckInput();
            public abstract void Draw(List<Drawable> drawables);
            public abstract int GetSelected();
            public abstract void Init(Rectangle bounds);
            public abstract void Clear();
        }

        /// <summary>
        /// Steps through a list of strings with left and right arrow cards and shows the current
        /// string centred between them.
        /// </summary>
        private class TextSet : OptionSet
        {
            private string[] options;
            private int selected;
            private FontFiles font;
            private Drawable leftButton;
            private Drawable text;
            private Drawable rightButton;

            public TextSet(string[] values, int selected, FontFiles fontFile)
            {
                options = values;
                this.selected = selected;
                font = fontFile;
            }

            public override int GetSelected() => selected;

            public override void Init(Rectangle bounds)
            {
                var h = bounds.Height;
                // The arrow width keeps the card texture's aspect ratio at the row height; for
                // example, h = 40 with a 60x80 texture gives 30.
                var buttonWidth = h * TextureFiles.Cards.width / TextureFiles.Cards.height;
                // buttonInset is the extra width added by UI scaling. Both arrows are pulled inward
                // by it, so the scaled cards stay inside the row.
                int buttonInset = (int)(buttonWidth * MainGame.Config.UiScale) - buttonWidth;

                leftButton = new Drawable()
                {
                    texture = TextureFiles.Cards,
                    textureBounds = TextureFiles.Cards.GetRectangle(16 + TextureFiles.Cards.columns * 3),
                    bounds = new Rectangle(bounds.X + buttonInset, bounds.Y, buttonWidth, h),
                };

                rightButton = new Drawable()
                {
                    texture = TextureFiles.Cards,
                    textureBounds = TextureFiles.Cards.GetRectangle(16 + TextureFiles.Cards.columns * 2),
                    bounds = new Rectangle(bounds.Right - buttonWidth - buttonInset, bounds.Y, buttonWidth, h),
                };
                var atrFont = MainGame.Fonts[font];
                // Half the measured text size is used as the pivot, which centres the text on the
                // row's centre.
                text = new Drawable()
                {
                    isText = true,
                    font = atrFont,
                    text = options[selected],
                    pivot = atrFont.MeasureString(options[selected]) / 2,
                    position = bounds.Center.ToVector2()
                };
            }

            public override bool CheckInput()
            {
                if (MainGame.Input.Click(leftButton.bounds))
                {
                    // Adding Length before subtracting keeps the value non-negative, so with
                    // Length 3 index 0 wraps to (0 + 3 - 1) % 3 = 2.
                    selected = (selected + options.Length - 1) % options.Length;
                    text.text = options[selected];
                    // The pivot is measured again because the new string has a different width.
                    text.pivot = MainGame.Fonts[font].MeasureString(text.text) / 2;
                    SoundFiles.Boop.Play();
                    return true;
                }
                if (MainGame.Input.Click(rightButton.bounds))
                {
                    // Wraps forward, so with Length 3 index 2 becomes 0.
                    selected = (selected + 1) % options.Length;
                    text.text = options[selected];
                    text.pivot = MainGame.Fonts[font].MeasureString(text.text) / 2;
                    SoundFiles.Boop.Play();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns the same value as GetSelected.
            /// </summary>
            public int Selection() => selected;

            public override void Draw(List<Drawable> drawables)
            {
                drawables.Add(text);
                drawables.Add(leftButton);
                drawables.Add(rightButton);
            }

            public override void Clear()
            {
                options = null;
                font = null;
                text.font = null;
            }
        }

        /// <summary>
        /// Shows a centred label and runs the given action when the label is clicked. It holds no
        /// selection, so GetSelected always returns 0.
        /// </summary>
        private class Button : OptionSet
        {
            private Drawable text;
            private Rectangle hitbox;
            private Action onClick;

            public Button(string txt, Action action)
            {
                text = new Drawable()
                {
                    isText = true,
                    text = txt,
                    font = FontFiles.GameUI_Small,
                    pivot = MainGame.Fonts[FontFiles.GameUI_Small].MeasureString(txt) / 2,
                };
                // The action may be null, and CheckInput then still takes the click without doing
                // anything.
                onClick = action;
            }

            public override bool CheckInput()
            {
                if (MainGame.Input.Click(hitbox))
                {
                    onClick?.Invoke();
                    return true;
                }
                return false;
            }

            public override void Clear()
            {
                onClick = null;
            }

            public override void Draw(List<Drawable> drawables)
            {
                drawables.Add(text);
            }

            public override int GetSelected() => 0;

            public override void Init(Rectangle bounds)
            {
                text.position = bounds.Center.ToVector2();
                // The pivot is half the text size, so the hitbox is the text's size centred on the
                // row. For example, a 120x30 text centred at (640, 300) gives the box (580, 285,
                // 120, 30).
                Point half = text.pivot.ToPoint();
                hitbox = new Rectangle(
                    bounds.Center.X - half.X, bounds.Center.Y - half.Y,
                    half.X * 2, half.Y * 2);
            }
        }

        /// <summary>
        /// Shows a row of card icons, with the selected one tilted and drawn from the outlined
        /// sheet.
        /// </summary>
        private class CardSet : OptionSet
        {
            private int[] icons;
            private int selected;

            private Drawable[] cards;
            private Rectangle[] clickBoxes;

            public CardSet(int selected, params int[] icons)
            {
                this.icons = icons;
                this.selected = selected;
            }

            public override int GetSelected() => selected;

            public override void Init(Rectangle bounds)
            {
                cards = new Drawable[icons.Length];
                clickBoxes = new Rectangle[icons.Length];
                var h = bounds.Height;
                var cardWidth = h * TextureFiles.Cards.width / TextureFiles.Cards.height;
                // With the pivot at the texture centre, each card's bounds X and Y become the
                // card's centre, and y is the row's vertical centre.
                var origin = new Vector2(TextureFiles.Cards.width / 2, TextureFiles.Cards.height / 2);
                var y = bounds.Center.Y;
                // spacing is the scaled spacing between card centers.
                var spacing = (int)((cardWidth + 5) * MainGame.Config.UiScale);
                // The first card center is placed so the whole set is centered. For example, 5
                // icons with spacing = 60 start at Center.X - 120.
                var x = bounds.Center.X - spacing * (icons.Length - 1) / 2;
                for (int i = 0; i < cards.Length; i++)
                {
                    cards[i] = new Drawable()
                    {
                        texture = TextureFiles.Cards,
                        angle = 0,
                        pivot = origin,
                        textureBounds = TextureFiles.Cards.GetRectangle(icons[i]),
                        bounds = new Rectangle(x, y, cardWidth, bounds.Height),
                    };
                    // Because the card is drawn centered on x, the click box is shifted left by
                    // cardWidth / 2 to cover it.
                    clickBoxes[i] = new Rectangle(x - cardWidth / 2, bounds.Top, cardWidth, bounds.Height);

                    x += spacing;
                }

                // The starting selection must be a valid index into icons; it gets the selected
                // look before any click.
                cards[selected].angle = 0.2f;
                cards[selected].texture = TextureFiles.OutlinedCards;
            }

            public override bool CheckInput()
            {
                for (int i = 0; i < clickBoxes.Length; i++)
                    if (MainGame.Input.Click(clickBoxes[i]))
                    {
                        SoundFiles.Boop.Play();
                        selected = i;
                        // The loop variable i is reused to restyle every card. The method returns
                        // right after, so the outer loop does not continue.
                        for (i = 0; i < cards.Length; i++)
                            if (i == selected)
                            {
                                cards[i].angle = 0.2f;
                                cards[i].texture = TextureFiles.OutlinedCards;
                            }
                            else
                            {
                                cards[i].angle = 0f;
                                cards[i].texture = TextureFiles.Cards;
                            }
                        return true;
                    }
                return false;
            }

            public override void Clear()
            {
                // After Clear, Init must run again before Draw or CheckInput use these arrays.
                cards = null;
                clickBoxes = null;
                icons = null;
            }

            public override void Draw(List<Drawable> drawables)
            {
                // Only the cards are drawn; the click boxes are used only for hit tests.
                drawables.AddRange(cards);
            }
        }
    }
}
