/*
 * Provides a scene for picking the preferred deck archetype and, for the custom archetype, setting
 * each deck attribute by clicking rows of card icons. Init lays out the title, back and save
 * buttons, a text selector of deck names and twelve attribute rows, split into pages with a page
 * row when they don't fit above the save button. Each card click reaches UpdateCustomAttribute,
 * which writes the chosen index as a two-bit field of MainGame.Config.CustomDeck straight away.
 * Changing the deck name runs UpdateCardSets, which reloads every row and enables the rows only
 * for the custom deck. Back restores the CustomDeck value captured in Init, Save stores
 * PreferredDeck and calls Config.Save, and End drops the scene's references, so Init must run
 * again before the scene is used.
 */
using System;
using System.Collections.Generic;
using Greed.GUI;

using Main;
using Main.Engine;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Properties = Greed_Source.Properties;

namespace Greed.Scenes
{
    /// <summary>
    /// Holds the deck selector, the attribute rows and the paging state, and implements the scene
    /// calls Init, Update, Draw and End.
    /// </summary>
    public class DeckScene : IScene
    {
        private Drawable background;
        private Drawable deckSelectionName;
        /// <summary>
        /// Nullable because the page label exists only when the options need more than one page;
        /// Draw adds it only when it has a value.
        /// </summary>
        private Drawable? pageName;
        #region Custom Deck
        /// <summary>
        /// Lists the deck archetype names; its index is what Save stores as PreferredDeck and what
        /// UpdateCardSets receives.
        /// </summary>
        private TextSet deckSelection;
        /// <summary>
        /// Stays null when all options fit on one page, so Update and Draw reach it with the
        /// null-conditional operator.
        /// </summary>
        private CardSet pageSelection;
        #endregion
        private TextEffect title;
        private TextEffect back;
        private TextEffect save;
        private Rectangle backClickbox;
        private Rectangle saveClickbox;
        /// <summary>
        /// Every entry is built as a CardSet, which is why UpdateCardSets and the event hookup in
        /// Init can cast each option to CardSet.
        /// </summary>
        private (string name, OptionSet option)[] options;
        private Drawable[] names;
        /// <summary>
        /// CustomDeck as it was when the scene opened, because card clicks change the config at
        /// once and Back must undo them.
        /// </summary>
        private uint StartingCustomDeck;

        #region Config Options
        /// <summary>
        /// Each constant is an index into the options array built in Init, and it must match the
        /// order of that array, not the order of the names.
        /// </summary>
        private const int CFG_SIZE = 0;
        private const int CFG_NUMBERS = 1;

        private const int CFG_MULTS = 2;
        private const int CFG_MTYPE = 3;

        private const int CFG_DIVS = 4;
        private const int CFG_DTYPE = 5;

        private const int CFG_STOPS = 6;

        /// <summary>
        /// Jokers, joker type and chests sit at 7, 8 and 9 in the options array, so JTYPE is 8 and
        /// comes before CHESTS even though it is declared after it.
        /// </summary>
        private const int CFG_JOKERS = 7;
        private const int CFG_CHESTS = 9;
        private const int CFG_JTYPE = 8;

        private const int CFG_SKIPS = 10;

        private const int CFG_ANJK = 11;
        #endregion

        //Keeping track of which tab we are on.
        private int optionListStart;
        /// <summary>
        /// Exclusive end index into options for the page on screen; Update and Draw loop from
        /// optionListStart up to this value.
        /// </summary>
        private int optionListEnd;
        /// <summary>
        /// Stays zero when the page row is not built, and ChangePage compares the page it is given
        /// against the last page number.
        /// </summary>
        private int pages;

        //Keeping track of query boxes.
        private Rectangle[] optionBounds;

        /// <summary>
        /// Must run before Update or Draw, and again after End, because End sets most fields to
        /// null.
        /// </summary>
        public void Init()
        {
            // Taken before any row can fire UpdateCustomAttribute, so it holds the value from
            // before this visit.
            StartingCustomDeck = MainGame.Config.CustomDeck;

            background = new Drawable
            {
                texture = MainGame.Square,
                color = MainGame.Config.GameTheme.BackgroundColor,
                bounds = MainGame.Screen
            };

            #region Title Text
            title = new TextEffect(Properties.Strings.Config_Title, FontFiles.GameUI)
            {
                scale = 0.75f
            };
            title.SetPosition(MainGame.ScreenWidth / 2, 10, 0, -1);
            title.outlineSpacing = 3;
            #endregion
            #region Back Button
            back = new TextEffect(Properties.Strings.Config_Back, FontFiles.GameUI)
            {
                scale = 0.5f,
                angle = -0.2f
            };
            back.outlineSpacing = 2;

            //Setting up the button and its clickbox.
            back.SetPosition(20, MainGame.ScreenHeight - 10, -1, 1);
            // The clickbox is read once, after SetPosition, so it matches where the button is
            // drawn.
            backClickbox = back.GetBounds();
            #endregion
            #region Save Button
            save = new TextEffect(Properties.Strings.Config_Save, FontFiles.GameUI)
            {
                angle = -0.2f,
                scale = 0.5f
            };
            save.outlineSpacing = 2;
            //Setting up the button and its clickbox.
            save.SetPosition(MainGame.ScreenWidth - 20, MainGame.ScreenHeight - 10, 1, 1);
            saveClickbox = save.GetBounds();
            #endregion

            #region Config Options
            // Icon numbers below are passed to TextureFiles.Cards.GetRectangle, so adding a
            // multiple of columns moves by that many times the sheet's column count.
            int columns = TextureFiles.Cards.columns;
            SpriteFont atrFont = MainGame.Fonts[FontFiles.GameUI_Small];
            // A pivot at half the glyph height centres each label vertically on its position.
            Vector2 origin = new Vector2(0, atrFont.MeasureString("A").Y / 2);

            int cardSetHeight = TextureFiles.Cards.height / 3;
            // Rows start at twice the title's y, which leaves room under the title.
            int cursor = title.y * 2;
            // Unlike cardSetHeight, the step between rows is scaled by UiScale, so rows spread
            // apart as the UI scale grows.
            int cursorStep = (int)((cardSetHeight + 5) * MainGame.Config.UiScale);
            deckSelectionName = new Drawable
            {
                isText = true,
                font = atrFont,
                text = Properties.Strings.Config_Deck,
                pivot = origin,
                position = new Vector2(10, cursor + cardSetHeight / 2)
            };
            // Starts on the saved preferred deck, so the rows first show that deck's values.
            deckSelection = new TextSet(DeckArchetypes.DeckNames, MainGame.Config.PreferredDeck, FontFiles.GameUI_Small);
            int nameWidth = (int)(atrFont.MeasureString(deckSelectionName.text).X * MainGame.Config.UiScale);
            deckSelection.Init(new Rectangle(20 + nameWidth, cursor, MainGame.ScreenWidth - 25 - nameWidth, cardSetHeight));
            // Stepping through deck names reloads all rows through UpdateCardSets.
            deckSelection.SelectionChanged += UpdateCardSets;

            // Each CardSet begins at index 0 and disabled, and offers one value per icon; the
            // index of the clicked icon is the value written to the config.
            options = new (string name, OptionSet option)[]
            {
                (name: Properties.Strings.CustomDeck_Size,
                option: new CardSet(DeckAttribute.Size, 0, 16 + columns, 12 + columns, 11)),

                (name: Properties.Strings.CustomDeck_Numbers,
                option: new CardSet(DeckAttribute.Numbers, 0, 16 + columns, 16 + columns * 3, 16 + columns * 2)),

                (name: Properties.Strings.CustomDeck_Multipliers,
                option: new CardSet(DeckAttribute.Multipliers, 0, 16 + columns, 12 + columns, 11, 10 + columns)),

                (name: Properties.Strings.CustomDeck_Type,
                option: new CardSet(DeckAttribute.MultiplierType, 0, 11 + columns, 16 + columns * 2, 11 + columns * 3)),

                (name: Properties.Strings.CustomDeck_Dividers,
                option: new CardSet(DeckAttribute.Dividers, 0, 16 + columns, 12 + columns, 11, 10 + columns)),

                (name: Properties.Strings.CustomDeck_Type,
                option: new CardSet(DeckAttribute.DividerType, 0, 12 + columns, 16 + columns * 2, 13 + columns)),

                (name: Properties.Strings.CustomDeck_Stops,
                option: new CardSet(DeckAttribute.Stops, 0, 16 + columns, 12 + columns, 11, 10 + columns)),

                (name: Properties.Strings.CustomDeck_Jokers,
                option: new CardSet(DeckAttribute.Jokers, 0, 16 + columns, 12 + columns, 11, 10 + columns)),
                
                (name: Properties.Strings.CustomDeck_Type,
                option: new CardSet(DeckAttribute.JokerType, 0, 10 + columns * 2, 18 + columns, 17 + columns * 2, 18 + columns * 3)),

                (name: Properties.Strings.CustomDeck_Chests,
                option: new CardSet(DeckAttribute.Chests, 0, 10 + columns, 16 + columns, 12 + columns, 11)),

                (name: Properties.Strings.CustomDeck_Skips,
                option: new CardSet(DeckAttribute.Skips, 0, 10 + columns, 16 + columns, 12 + columns, 11)),

                (name: Properties.Strings.CustomDeck_Antis,
                option: new CardSet(DeckAttribute.AntiJokers, 0, 10 + columns, 16 + columns, 12 + columns, 11)),
            };

            // Every row reports clicks to UpdateCustomAttribute with its own DeckAttribute,
            // whether or not its page is showing.
            for (int index = 0; index < options.Length; index++)
            {
                ((CardSet)options[index].option).SelectionChanged += UpdateCustomAttribute;
            }

            //Size for the biggest option name, so we can ensure even spacing.
            float textWidth = 0;
            // The widest label decides where every row's cards start, so all rows line up in one
            // column.
            for (int index = 0; index < options.Length; index++)
            {
                float w = atrFont.MeasureString(options[index].name).X;
                if (w > textWidth)
                {
                    textWidth = w;
                }
            }
            nameWidth = (int)(textWidth * MainGame.Config.UiScale);

            //With this configuration: Option1 displayed with the card select tabs below.
            optionListStart = 0;
            // Counts the rows that fit between the cursor and the save button, minus one for the
            // deck name row. For example, 700 pixels of space and a step of 100 give 7 - 1 = 6
            // rows.
            int optionsPerPage = (save.y - cursor) / cursorStep - 1;
            if (optionsPerPage >= options.Length)
            {
                optionsPerPage = options.Length;
                pages = 1;
                //Not enough tabs to need the page tab.
            }
            else
            {
                // Gives up one row to the page selector. With 6 rows and 12 options this leaves 5
                // per page, and 12 / 5 = 2 plus one page for the remainder gives 3 pages.
                optionsPerPage--;
                //Leaving one open to track what page we're on.
                pages = options.Length / optionsPerPage;
                if (options.Length % optionsPerPage != 0)
                {
                    pages++;
                }

                // The page row goes one step below the deck name row and pushes the option rows
                // down by one step.
                cursor += cursorStep;
                pageName = new Drawable
                {
                    isText = true,
                    font = atrFont,
                    text = Properties.Strings.CustomDeck_Page,
                    pivot = origin,
                    position = new Vector2(10, cursor + cardSetHeight / 2)
                };
                // Page numbers 0 to pages - 1 are used directly as card icons, and the clicked
                // index becomes the page passed to ChangePage.
                int[] pageIcons = new int[pages];
                for (int index = 0; index < pageIcons.Length; index++)
                {
                    pageIcons[index] = index;
                }
                pageSelection = new CardSet(DeckAttribute.Numbers, 0, pageIcons);
                pageSelection.SelectionChanged += ChangePage;
                pageSelection.Init(new Rectangle(20 + nameWidth, cursor, MainGame.ScreenWidth - 25 - nameWidth, cardSetHeight));
                // CardSets start disabled and ignore clicks, so the page row must be enabled here.
                pageSelection.SetEnabled(true);
            }
            // The first page shows options 0 up to optionsPerPage - 1.
            optionListEnd = optionsPerPage;

            // Labels and bounds are made only for one page's worth of rows; UpdateOptions reuses
            // them on every page.
            names = new Drawable[optionsPerPage];
            optionBounds = new Rectangle[optionsPerPage];

            cursor += cursorStep;
            for (int index = 0; index < optionsPerPage; index++)
            {
                names[index] = new Drawable
                {
                    isText = true,
                    font = atrFont,
                    text = "",
                    pivot = origin,
                    position = new Vector2(10, cursor + cardSetHeight / 2)
                };

                //Init options.
                optionBounds[index] = new Rectangle(20 + nameWidth, cursor, MainGame.ScreenWidth - 25 - nameWidth, cardSetHeight);
                cursor += cursorStep;
            }

            // Lays out the first page's rows before their values are loaded. Options on other
            // pages get bounds only when their page is shown.
            this.UpdateOptions();
            // Loads the values and the enabled state for the starting deck without writing
            // anything back to the config.
            this.UpdateCardSets(MainGame.Config.PreferredDeck);
            #endregion
        }

        /// <summary>
        /// Receives the page as the index of the clicked card; the attribute argument is ignored.
        /// </summary>
        private void ChangePage(DeckAttribute a, uint page)
        {
            // The last page is aligned to the end of the list so it is always full. With 12
            // options and 5 per page, page 0 shows 0–4, page 1 shows 5–9, and page 2 shows 7–11,
            // repeating 7–9.
            if (page == pages - 1)
            {
                optionListEnd = options.Length;
                optionListStart = options.Length - optionBounds.Length;
            }
            else
            {
                optionListStart = optionBounds.Length * (int)page;
                optionListEnd = optionListStart + optionBounds.Length;
            }
            UpdateOptions();
        }

        /// <summary>
        /// Pairs row slot index with option index, giving each visible option the name and
        /// rectangle of its slot; the range must not be longer than names.
        /// </summary>
        private void UpdateOptions()
        {
            for(int index = 0, option = optionListStart; option < optionListEnd; option++, index++)
            {
                names[index].text = this.options[option].Item1;
                this.options[option].Item2.Init(optionBounds[index]);
            }
        }

        /// <summary>
        /// Same result as the back button in Update: restore the custom deck snapshot and return to
        /// the config scene.
        /// </summary>
        public void OnBackPressed()
        {
            MainGame.Config.CustomDeck = StartingCustomDeck;
            MainGame.ChangeScene<ConfigScene>();
        }

        /// <summary>
        /// The numeric value of the attribute is a bit offset into CustomDeck, and the value fills
        /// the two bits found there.
        /// </summary>
        private void UpdateCustomAttribute(DeckAttribute atr, uint val)
        {
            uint currentValue = MainGame.Config.CustomDeck;
            int itemShift = (int)atr;
            uint mask = 0b_11U;
            // Clears the two-bit field, then sets it from val. For example, atr 4 and val 2 clear
            // bits 4–5 and then set 2 << 4, which is 0b100000.
            currentValue &= ~(mask << itemShift);
            currentValue |= val << itemShift;
            MainGame.Config.CustomDeck = currentValue;
        }

        /// <summary>
        /// Receives a deck index from the deck name selector, and only the custom deck makes the
        /// rows editable.
        /// </summary>
        private void UpdateCardSets(int deck)
        {
            bool enable = deck == DeckArchetypes.CustomDeck;
            // The custom deck reads the live config value, so edits made earlier in this visit
            // show again when the user cycles back to it.
            var vals = Deck.SeparateArchetype(enable ? MainGame.Config.CustomDeck : DeckArchetypes.DeckValues[deck]);
            ((CardSet)options[CFG_SIZE].option).SetEnabled(enable);
            ((CardSet)options[CFG_SIZE].option).SetSelected(vals[DeckAttribute.Size]);

            ((CardSet)options[CFG_NUMBERS].option).SetEnabled(enable);
            ((CardSet)options[CFG_NUMBERS].option).SetSelected(vals[DeckAttribute.Numbers]);

            ((CardSet)options[CFG_MULTS].option).SetEnabled(enable);
            ((CardSet)options[CFG_MULTS].option).SetSelected(vals[DeckAttribute.Multipliers]);

            ((CardSet)options[CFG_MTYPE].option).SetEnabled(enable);
            ((CardSet)options[CFG_MTYPE].option).SetSelected(vals[DeckAttribute.MultiplierType]);

            ((CardSet)options[CFG_DIVS].option).SetEnabled(enable);
            ((CardSet)options[CFG_DIVS].option).SetSelected(vals[DeckAttribute.Dividers]);

            ((CardSet)options[CFG_DTYPE].option).SetEnabled(enable);
            ((CardSet)options[CFG_DTYPE].option).SetSelected(vals[DeckAttribute.DividerType]);

            ((CardSet)options[CFG_STOPS].option).SetEnabled(enable);
            ((CardSet)options[CFG_STOPS].option).SetSelected(vals[DeckAttribute.Stops]);

            ((CardSet)options[CFG_JOKERS].option).SetEnabled(enable);
            ((CardSet)options[CFG_JOKERS].option).SetSelected(vals[DeckAttribute.Jokers]);

            ((CardSet)options[CFG_JTYPE].option).SetEnabled(enable);
            ((CardSet)options[CFG_JTYPE].option).SetSelected(vals[DeckAttribute.JokerType]);

            ((CardSet)options[CFG_CHESTS].option).SetEnabled(enable);
            ((CardSet)options[CFG_CHESTS].option).SetSelected(vals[DeckAttribute.Chests]);

            ((CardSet)options[CFG_SKIPS].option).SetEnabled(enable);
            ((CardSet)options[CFG_SKIPS].option).SetSelected(vals[DeckAttribute.Skips]);

            ((CardSet)options[CFG_ANJK].option).SetEnabled(enable);
            ((CardSet)options[CFG_ANJK].option).SetSelected(vals[DeckAttribute.AntiJokers]);

            // The split values are needed only while the rows are set, so the collection is
            // emptied once every row is filled.
            vals.Clear();
        }

        /// <summary>
        /// Checks one control per frame in this order: back, save, deck name, visible rows, then
        /// the page row.
        /// </summary>
        public void Update()
        {
            //Going back to the original setting.
            if (MainGame.Input.Click(backClickbox))
            {
                // Undoes any card clicks from this visit, because they changed the config as they
                // happened.
                MainGame.Config.CustomDeck = StartingCustomDeck;
                MainGame.ChangeScene<ConfigScene>();
            }
            //Collecting the setting we just chose, and saving it.
            else if (MainGame.Input.Click(saveClickbox))
            {
                try
                {
                    // Only the preferred deck is assigned here; the custom deck value is already
                    // in the config from UpdateCustomAttribute.
                    MainGame.Config.PreferredDeck = deckSelection.GetSelected();

                    MainGame.Config.Save();
                    MainGame.ChangeScene<ConfigScene>();
                }
                catch(Exception e)
                {
                    // When setting or saving fails, the error and stack trace are logged and the
                    // scene still returns to the config screen.
                    Logger.LogError(e.Message);
                    Logger.LogError(e.StackTrace);
                    MainGame.ChangeScene<ConfigScene>();
                }
            }
            else if(!deckSelection.CheckInput())
            {
                // Only the options on the current page get clicks, and the first one that handles
                // a click ends the frame.
                for (int option = optionListStart; option < optionListEnd; option++)
                {
                    //If CheckInput returns true, then we know we found something.
                    if (options[option].option.CheckInput())
                    {
                        return;
                    }
                }

                // Null when a single page holds every option.
                pageSelection?.CheckInput();
            }
        }

        /// <summary>
        /// Adds the background first, then the labels and selectors, the title, the visible option
        /// rows, and the back and save buttons.
        /// </summary>
        public void Draw(List<Drawable> drawList)
        {
            //Adding the background.
            drawList.Add(background);
            drawList.Add(deckSelectionName);
            deckSelection.Draw(drawList);
            if (pageName != null)
            {
                // Value unwraps the nullable struct; the check above ensures it exists.
                drawList.Add(pageName.Value);
            }
            pageSelection?.Draw(drawList);

            //Adding the option names.
            drawList.AddRange(names);
            //Adding the title.
            drawList.AddRange(title.Draw());
            //Drawing the appropriate customization options.
            for (int option = optionListStart; option < optionListEnd; option++)
            {
                // Options outside the current page are left out, so they are neither drawn nor
                // clickable.
                options[option].option.Draw(drawList);
            }

            //Back button and text.
            drawList.AddRange(back.Draw());
            //Save button and text.
            drawList.AddRange(save.Draw());
        }

        /// <summary>
        /// Clears every option, not only the visible ones, which removes their event handlers
        /// before the references are dropped.
        /// </summary>
        public void End()
        {
            for (int index = 0; index < options.Length; ++index)
            {
                options[index].option.Clear();
            }
            deckSelection.Clear();
            deckSelection = null;

            names = null;
            pageName = null;
            pageSelection = null;

            title.Clear();
            back.Clear();
            save.Clear();

            title = null;
            back = null;
            save = null;
            optionBounds = null;
            options = null;
        }

        //Used to determine what eleement is in an array of config options. Returns zero if nothing found.
        private int FindSelected(int val, string options)
        {
            return FindSelected(val.ToString(), options.Split('\n'));
        }
        /// <summary>
        /// The string forms are split on newlines before matching, and any carriage returns are
        /// stripped later.
        /// </summary>
        private int FindSelected(string val, string options)
        {
            return FindSelected(val, options.Split('\n'));
        }
        private int FindSelected(int val, params string[] options)
        {
            // Compares the number by its string form.
            return FindSelected(val.ToString(), options);
        }
        /// <summary>
        /// Returns the index of the first entry that equals val once CR and LF are removed, so when
        /// entries repeat the earliest one wins.
        /// </summary>
        private int FindSelected(string val, params string[] options)
        {
            for(int index = 0; index < options.Length; ++index)
            {
                if (val == options[index].Replace("\r", "").Replace("\n", ""))
                {
                    return index;
                }
            }

            //Returns 0 if parameters weren't found.
            return 0;
        }

        /// <summary>
        /// The shared shape that lets Update, Draw and End handle text and card selectors alike
        /// through the options array.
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
        /// A selector that cycles through a list of strings with left and right card buttons,
        /// showing the current string between them.
        /// </summary>
        private class TextSet : OptionSet
        {
            //Values we give to the respective config options.
            private string[] options;
            /// <summary>
            /// Index into options; the constructor takes it as given, so it must be a valid index
            /// before Init reads options[selected].
            /// </summary>
            private int selected;

            private FontFiles font;

            //Buttons.
            private Drawable leftButton;
            private Drawable rightButton;

            //Display of the current selection.
            private Drawable text;

            /// <summary>
            /// Raised with the new index after each left or right click.
            /// </summary>
            public event Action<int> SelectionChanged;

            /// <summary>
            /// Builds no drawables; Init must run before Draw or CheckInput.
            /// </summary>
            public TextSet(string[] values, int selected, FontFiles fontFile)
            {
                this.options = values;
                this.selected = selected;
                font = fontFile;
            }

            public override int GetSelected()
            {
                return selected;
            }

            #region Init
            public override void Init(Rectangle bounds)
            {
                //Determining the ratio of button width to height, and how much the left button should be inset in order to fit with every UI option.
                int buttonWidth = bounds.Height * TextureFiles.Cards.width / TextureFiles.Cards.height;
                // Equals buttonWidth times (UiScale - 1), so it is zero at scale 1. At scale 1.5
                // with width 40 it is 20, moving both buttons inward by 20.
                int buttonInset = (int)(buttonWidth * MainGame.Config.UiScale) - buttonWidth;

                //Buttons with initial positions and Drawable units.
                leftButton = new Drawable
                {
                    texture = TextureFiles.Cards,
                    textureBounds = TextureFiles.Cards.GetRectangle(TextureFiles.Cards.columns * 3 + 16),
                    bounds = new Rectangle(bounds.X + buttonInset, bounds.Y, buttonWidth, bounds.Height)
                };
                rightButton = new Drawable
                {
                    texture = TextureFiles.Cards,
                    textureBounds = TextureFiles.Cards.GetRectangle(TextureFiles.Cards.columns * 2 + 16),
                    bounds = new Rectangle(bounds.Right - buttonWidth - buttonInset, bounds.Y, buttonWidth, bounds.Height)
                };

                //Making the text drawable.
                SpriteFont atrFont = MainGame.Fonts[font];
                // The pivot is half the measured text size, so the text is centred on the middle
                // of the bounds.
                text = new Drawable
                {
                    isText = true,
                    font = atrFont,
                    text = options[selected],
                    pivot = atrFont.MeasureString(options[selected]) / 2,
                    position = bounds.Center.ToVector2()
                };
            }
            #endregion

            public override bool CheckInput()
            {
                //Left was clicked. Decrement to the next card.
                if (MainGame.Input.Click(leftButton.bounds))
                {
                    // Adding the length before the modulo keeps the index non-negative. With 3
                    // options, 0 becomes (0 - 1 + 3) % 3 = 2.
                    selected = (selected - 1 + options.Length) % options.Length;
                    text.text = options[selected];
                    // The new string can be a different width, so the pivot is measured again to
                    // keep it centred.
                    text.pivot = MainGame.Fonts[this.font].MeasureString(text.text) / 2;

                    SelectionChanged?.Invoke(selected);
                    SoundFiles.Boop.Play();
                    return true;
                }
                //Right was clicked. Increment to the next card.
                else if (MainGame.Input.Click(rightButton.bounds))
                {
                    // Wraps past the end. With 3 options, 2 becomes 0.
                    selected = (selected + 1) % options.Length;
                    text.text = options[selected];
                    text.pivot = MainGame.Fonts[this.font].MeasureString(text.text) / 2;

                    SelectionChanged?.Invoke(selected);
                    SoundFiles.Boop.Play();
                    return true;
                }
                return false;
            }

            //Returns the current selection, to be saved and passed to cofings.
            public int Selection()
            {
                // Returns the same index as GetSelected.
                return this.selected;
            }

            /// <summary>
            /// Adds the text and both buttons on every call, since TextSet has no enabled state.
            /// </summary>
            public override void Draw(List<Drawable> drawables)
            {
                drawables.Add(text);
                drawables.Add(leftButton);
                drawables.Add(rightButton);
            }

            public override void Clear()
            {
                // Removing the handlers drops the link from this set back to the scene.
                SelectionChanged = null;

                options = null;
                font = null;
                text.font = null;
            }
        }

        /// <summary>
        /// A row of card icons with one card per value; the index of the clicked card is the value
        /// it reports, and the chosen card is tilted and outlined.
        /// </summary>
        private class CardSet : OptionSet
        {
            //Values used to make the selection, and the list of card drawables.
            private int[] icons;
            private int selected;
            private Drawable[] cards;

            private Rectangle[] clickBoxes;

            /// <summary>
            /// Carries the row's DeckAttribute with the index, so one scene handler can serve every
            /// row.
            /// </summary>
            public event Action<DeckAttribute, uint> SelectionChanged;

            private bool enabled;
            private readonly DeckAttribute atr;

            /// <summary>
            /// selected must be within the icons range, because the selected card is marked at
            /// once. Rows start disabled, so clicks are ignored until SetEnabled(true).
            /// </summary>
            public CardSet(DeckAttribute id, int selected, params int[] icons)
            {
                this.icons = icons;
                this.selected = selected;
                this.enabled = false;
                this.atr = id;
                cards = new Drawable[icons.Length];
                clickBoxes = new Rectangle[icons.Length];

                // The pivot is the texture centre, so each card's bounds position marks where its
                // centre is drawn.
                Vector2 origin = new Vector2(TextureFiles.Cards.width / 2, TextureFiles.Cards.height / 2);
                for (int index = 0; index < cards.Length; index++)
                {
                    cards[index] = new Drawable
                    {
                        texture = TextureFiles.Cards,
                        angle = 0,
                        pivot = origin,
                        textureBounds = TextureFiles.Cards.GetRectangle(icons[index])
                    };
                }

                cards[selected].angle = 0.2f;
                cards[selected].texture = TextureFiles.OutlinedCards;
            }

            /// <summary>
            /// Changes the look only and raises no SelectionChanged, which lets UpdateCardSets load
            /// values without changing the config. It also reapplies the enabled tint.
            /// </summary>
            public void SetSelected(int selection)
            {
                this.selected = selection;
                for (int index = 0; index < cards.Length; ++index)
                {
                    if (index == selected)
                    {
                        cards[index].angle = 0.2f;
                        cards[index].texture = TextureFiles.OutlinedCards;
                    }
                    else
                    {
                        cards[index].angle = 0;
                        cards[index].texture = TextureFiles.Cards;
                    }
                    if (enabled)
                    {
                        cards[index].color = null;
                    }
                    else
                    {
                        cards[index].color = Color.LightGray;
                    }
                }
            }
            /// <summary>
            /// Only the tint changes: normal colour when enabled, light grey when disabled. The
            /// selection stays as it is.
            /// </summary>
            public void SetEnabled(bool enabled)
            {
                this.enabled = enabled;
                if (enabled)
                {
                    for (int index = 0; index < cards.Length; ++index)
                    {
                        cards[index].color = null;
                    }
                }
                else
                {
                    for (int index = 0; index < cards.Length; ++index)
                    {
                        cards[index].color = Color.LightGray;
                    }
                }
            }

            public override int GetSelected()
            {
                return selected;
            }

            /// <summary>
            /// Cards are placed by their centres, spread evenly around the middle of the bounds.
            /// For example, 4 icons, a spacing of 50 and a centre x of 400 start at 400 - 50 * 3 /
            /// 2 = 325, giving 325, 375, 425 and 475.
            /// </summary>
            public override void Init(Rectangle bounds)
            {
                //Determining the ratio of card width to height, and the spacing between cards.
                int cardWidth = bounds.Height * TextureFiles.Cards.width / TextureFiles.Cards.height;
                int y = bounds.Center.Y;
                int spacing = (int)((cardWidth + 5) * MainGame.Config.UiScale);

                int x = bounds.Center.X - spacing * (icons.Length - 1) / 2;
                for (int index = 0; index < cards.Length; index++)
                {
                    cards[index].bounds = new Rectangle(x, y, cardWidth, bounds.Height);
                    // Card bounds hold a centre point, so the clickbox moves back half a card
                    // width and up to the top of the row to cover the drawn card.
                    clickBoxes[index] = new Rectangle(x - cardWidth / 2, bounds.Top, cardWidth, bounds.Height);
                    x += spacing;
                }
            }

            public override bool CheckInput()
            {
                // A disabled row reports no click, so Update goes on to check the rows after it
                // and the page row.
                if (!enabled)
                    return false;

                for (int index = 0; index < clickBoxes.Length; index++)
                {
                    //Clicking on one of the options above locks us into that configuration.
                    if (MainGame.Input.Click(clickBoxes[index]))
                    {
                        SoundFiles.Boop.Play();
                        selected = index;
                        // Listeners are told before the cards are restyled. The inner loop reuses
                        // index, which is safe because the method returns right after it.
                        SelectionChanged?.Invoke(atr, (uint)index);

                        //Iterating through the various card selection icons to make sure selected is outlined in gold, and not selected ones aren't.
                        for (index = 0; index < cards.Length; index++)
                        {
                            if (index == selected)
                            {
                                cards[index].angle = 0.2f;
                                cards[index].texture = TextureFiles.OutlinedCards;
                            }
                            else
                            {
                                cards[index].angle = 0;
                                cards[index].texture = TextureFiles.Cards;
                            }
                        }
                        return true;
                    }
                }
                return false;
            }

            public override void Clear()
            {
                // Removes the handlers and drops the arrays, so this set cannot be drawn or
                // initialised again.
                SelectionChanged = null;
                cards = null;
                clickBoxes = null;
                icons = null;
            }

            public override void Draw(List<Drawable> drawables)
            {
                // Adds every card in the row, whether or not it is enabled; disabled cards keep
                // their grey tint.
                drawables.AddRange(cards);
            }
        }
    }
}
