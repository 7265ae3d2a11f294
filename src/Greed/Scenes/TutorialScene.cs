/*
 * Plays the scripted tutorial as a single cutscene. Init lays out the background, deck, score and
 * multiplier labels, a card-shaped tutorial panel and fifteen fixed cards, then TutorialCutscene
 * queues one Timeline of step iterators. Each step animates shared fields such as card positions,
 * label text, the message banner or the panel size, frame by frame by yielding WaitForFrame, and
 * finishes by yielding Stop. Some steps pause the script until the deck, the joker card or any
 * point is clicked. Score and multiplier totals are written into the script rather than computed
 * by game rules. Update is empty because the timeline drives everything, Draw renders whatever the
 * steps have left in the fields, and the last step returns to the main menu.
 */
using Greed.GUI;
using Properties = Greed_Source.Properties;
using Main;
using Main.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Greed.Scenes
{
    public class TutorialScene : IScene
    {
        private Drawable background;
        private Drawable tutorialCard;
        private Drawable tutorialTitle;
        private Drawable deck;
        private List<CardDisplay> cards;
        private string tutorialText;
        private Point activePileLocation;
        private Point discardPileLocation;
        private Point jokerLocation;
        private TextEffect message;
        private TextEffect multiplier;
        private TextEffect score;
        private TextEffect visualEffect;
        private Rectangle cardBackTex;
        private Rectangle cardFrontTex;
        private Rectangle tutorialTextRect;
        private Rectangle deckHitbox;

        /// <summary>
        /// The tutorial panel grows to four times the card texture's size.
        /// </summary>
        private const int cardScale = 4;

        public void Init()
        {
            this.cards = new List<CardDisplay>();

            this.background = new Drawable()
            {
                texture = MainGame.Square,
                color = MainGame.Config.GameTheme.BackgroundColor,
                bounds = MainGame.Screen
            };

            message = new TextEffect("", FontFiles.Title);
            multiplier = new TextEffect("x1", FontFiles.GameUI);
            multiplier.SetPosition((MainGame.ScreenWidth - 10), 10, 1, -1);
            score = new TextEffect("0", FontFiles.GameUI);
            score.SetPosition(MainGame.ScreenWidth / 2, 10, 0, -1);
            visualEffect = new TextEffect("", FontFiles.GameUI_Small);

            cardBackTex = TextureFiles.Cards.GetRectangle(TextureFiles.Cards.columns * 2 + 15);
            cardFrontTex = TextureFiles.Cards.GetRectangle(TextureFiles.Cards.columns + 15);
            // Zero-size bounds keep the panel invisible until ShowTutorial grows it.
            tutorialCard = new Drawable()
            {
                texture = TextureFiles.Cards,
                textureBounds = cardBackTex,
                pivot = new Vector2(TextureFiles.Cards.width / 2, TextureFiles.Cards.height / 2),
                bounds = new Rectangle(0, 0, 0, 0)
            };

            this.tutorialText = "";
            // The title sits above the panel: screen centre minus half of three card heights
            // scaled by UiScale.
            this.tutorialTitle = new Drawable()
            {
                isText = true,
                text = "",
                color = Color.Black,
                font = FontFiles.Menus,
                position = new Vector2(MainGame.ScreenWidth / 2, (MainGame.ScreenHeight / 2) - (TextureFiles.Cards.height * 3 * MainGame.Config.UiScale / 2f))
            };

            // Starts as the full panel centred on screen, then is inset 60 px on the left, 80 px
            // on top, 60 px on the right and 40 px at the bottom. For example, a 60x80 card cell
            // gives a 240x320 panel and a 120x200 text box.
            tutorialTextRect = new Rectangle(MainGame.ScreenWidth / 2, MainGame.ScreenHeight / 2, cardBackTex.Width * cardScale, cardBackTex.Height * cardScale);
            tutorialTextRect.X -= (tutorialTextRect.Width / 2);
            tutorialTextRect.Y -= (tutorialTextRect.Height / 2);
            tutorialTextRect.X += 60;
            tutorialTextRect.Y += 80;
            tutorialTextRect.Width -= 120;
            tutorialTextRect.Height -= 120;

            activePileLocation = new Point(MainGame.ScreenWidth / 2, MainGame.ScreenHeight / 2);
            discardPileLocation = new Point(MainGame.ScreenWidth - 92, MainGame.ScreenHeight / 2);
            jokerLocation = new Point(MainGame.ScreenWidth - 92, MainGame.ScreenHeight - 92);

            deck = new Drawable()
            {
                bounds = new Rectangle(92, MainGame.ScreenHeight / 2, TextureFiles.Decks.width, TextureFiles.Decks.height),
                pivot = new Vector2(72, 72),
                texture = TextureFiles.Decks,
                textureBounds = TextureFiles.Decks.GetRectangle(0)
            };
            // The hitbox is kept separately from the deck drawable and is centred on the same
            // point, matching the one PlayScene uses.
            deckHitbox = new Rectangle(92 - TextureFiles.Decks.width / 2, (MainGame.ScreenHeight - TextureFiles.Decks.height) / 2, TextureFiles.Decks.width, TextureFiles.Decks.height);

            // The script starts as soon as the scene is initialised.
            TutorialCutscene();
        }

        public void OnBackPressed()
        {
            MainGame.ChangeScene<MainMenu>();
        }

        private void TutorialCutscene()
        {
            // The scripted deal order. Each entry is drawn in array order, and the score steps
            // below assume these values.
            var showcase = new[]
            {
                new Card(){suit = CardSuit.Heart, number = 5, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Spade, number = 8, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Diamond, number = 0, type = CardType.TimesTwo, visible = false},
                new Card(){suit = CardSuit.Club, number = 0, type = CardType.TimesFour, visible = false},
                new Card(){suit = CardSuit.Club, number = 10, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Diamond, number = 2, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Heart, number = 0, type = CardType.Stop, visible = false},
                new Card(){suit = CardSuit.Spade, number = 0, type = CardType.TimesFour, visible = false},
                new Card(){suit = CardSuit.Diamond, number = 0, type = CardType.TimesFour, visible = false},
                new Card(){suit = CardSuit.Heart, number = 10, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Spade, number = 10, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Club, number = 10, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Diamond, number = 10, type = CardType.Number, visible = false},
                new Card(){suit = CardSuit.Club, number = 0, type = CardType.Joker, visible = false},
                new Card(){suit = CardSuit.Spade, number = 0, type = CardType.Stop, visible = false}
            };

            for (int i = 0; i < showcase.Length; i++)
            {
                cards.Add(new CardDisplay(showcase[i], deck.bounds.X, deck.bounds.Y));
            }
            // After reversing, the last list entry is showcase[0], so counting index down from
            // Count picks Heart 5 first, then Spade 8, and so on.
            cards.Reverse();

            int index = cards.Count;

            // Every argument in this initializer is evaluated now, before any step runs. Each
            // cards[--index] therefore refers to the reversed list as it is at this moment,
            // unaffected by later BringCardToFront moves. DrawCard and AddJoker are plain methods,
            // so their random rotation and duration are also fixed here. The totals are
            // hand-computed. For example, after x2 and x4 the multiplier is 8, so Club 10 adds 80
            // to 13 to make 93. After the Stop, two x4 cards give 16, and each 10 then adds 160.
            // The fourteenth decrement reaches the Joker at index 1; that card is drawn again
            // after the joker click, and the final decrement reaches the closing Stop at index 0.
            MainGame.AddTimeline(new Timeline()
            {
                ShowTutorial(Properties.Strings.Tutorial_Title_Basic, Properties.Strings.Tutorial_Msg_Basic),

                WaitForDeckClick(),
                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(5, 5), 

                WaitForDeckClick(),
                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(8, 13),

                WaitForDeckClick(),
                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddMultiplier(2, 2),
                ShowTutorial(Properties.Strings.Tutorial_Title_Multipliers, Properties.Strings.Tutorial_Msg_Multipliers),

                WaitForDeckClick(),
                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddMultiplier(4, 8),

                WaitForDeckClick(),
                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(80, 93),

                WaitForDeckClick(),
                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(16, 109),

                WaitForDeckClick(),
                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),

                ShowMessage(Properties.Strings.GameMsg_Stop),
                SetValues(0, 1),
                ShowTutorial(Properties.Strings.Tutorial_Title_OtherCards, Properties.Strings.Tutorial_Msg_OtherCards),

                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddMultiplier(4, 4),

                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddMultiplier(4, 16),

                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(160, 160),

                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(160, 320),

                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(160, 480),

                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddScore(160, 640),

                BringCardToFront(cards[--index]),
                DrawCard(cards[index]),
                AddJoker(cards[index]),

                ShowTutorial(Properties.Strings.Tutorial_Title_Jokers, Properties.Strings.Tutorial_Msg_Jokers),

                WaitForJokerClick(),
                ShowMessage(Properties.Strings.GameMsg_Joker),
                SetValues(0, 16),

                DrawCard(cards[index]),

                BringCardToFront(cards[--index]),

                DrawCard(cards[index]),

                ShowTutorial(Properties.Strings.Tutorial_Title_End, Properties.Strings.Tutorial_Msg_End),
                ShowTutorial(Properties.Strings.Tutorial_Title_Decks, Properties.Strings.Tutorial_Msg_Decks),
                EndTutorial()
            });
        }

        /// <summary>
        /// Moves the card to the end of the list so Draw adds it after every other card. As an
        /// iterator, this only runs when the timeline reaches the step.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> BringCardToFront(CardDisplay card)
        {
            cards.Remove(card);
            cards.Add(card);
            yield return CutsceneInstruccion.Stop;
        }
        private IEnumerator<CutsceneInstruccion> DrawCard(CardDisplay card)
        {
            // Rotation is a random value in [-1.5, 1.5) and the duration scales with
            // AnimationSpeed. Both are computed when the timeline is built.
            return card.FlingAndFlip(activePileLocation, (float)(MainGame.RNG.NextDouble() * 3 - 1.5), 0.25 * MainGame.Config.AnimationSpeed, SoundFiles.CardDraw);
        }
        private IEnumerator<CutsceneInstruccion> AddJoker(CardDisplay card)
        {
            return card.Fling(jokerLocation, 0, 0.25 * MainGame.Config.AnimationSpeed);
        }
        private IEnumerator<CutsceneInstruccion> EndTutorial()
        {
            MainGame.ChangeScene<MainMenu>();
            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// Slides the banner in from the left edge to screen centre over 0.25 x AnimationSpeed,
        /// holds it, then slides it out to the right edge and clears the text.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> ShowMessage(string s, bool waitForInput = false)
        {
            if (MainGame.Config.AnimationSpeed <= 0)
            {
                yield return CutsceneInstruccion.Stop;
            }

            message.scale = 1;
            message.Text = s;
            message.SetPosition(0, MainGame.ScreenHeight / 2, 1, 0);

            var time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;
            double startX = message.x;
            double endX = MainGame.ScreenWidth / 2;

            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                message.x = (int)Extentions.Lerp(startX, endX, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }
            // Snaps to the exact end position, since the last frame's timer can overshoot the
            // duration.
            message.x = (int)endX;

            if (waitForInput)
            {
                while (!MainGame.Input.ClickOcurred())
                {
                    yield return CutsceneInstruccion.WaitForFrame;
                }
            }
            else
            {
                // The timer is not reset here, so the hold ends 0.75 x AnimationSpeed after the
                // slide-in began. At speed 1 that is 0.25 s in, 0.5 s held and 0.25 s out.
                time = 0.75 * MainGame.Config.AnimationSpeed;
                while (timer < time)
                {
                    timer += MainGame.DeltaTime;
                    yield return CutsceneInstruccion.WaitForFrame;
                }
            }

            startX = message.x;
            message.SetPosition(MainGame.ScreenWidth, MainGame.ScreenHeight / 2, -1, 0);
            endX = message.x;
            time = 0.25 * MainGame.Config.AnimationSpeed;
            timer = 0;

            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                message.x = (int)Extentions.Lerp(startX, endX, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }
            message.x = (int)endX;
            message.Text = "";

            yield return CutsceneInstruccion.Stop;
        }
        /// <summary>
        /// Sets both labels at once with no animation; used to reset the score after Stop and Joker
        /// events.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> SetValues(int sc, int mp)
        {
            score.Text = sc.ToString();
            multiplier.Text = string.Format("x{0}", mp);
            yield return CutsceneInstruccion.Stop;
        }

        private IEnumerator<CutsceneInstruccion> WaitForJokerClick()
        {
            // Assumes the joker is the last card in the list, which the preceding BringCardToFront
            // step ensures.
            var joker = cards[cards.Count - 1];
            joker.highlighted = true;
            while (!joker.Clicked())
            {
                yield return CutsceneInstruccion.WaitForFrame;
            }
            joker.highlighted = false;
            // One extra frame passes after the click, so the following step starts on a later
            // frame than the click.
            yield return CutsceneInstruccion.WaitForFrame;

            yield return CutsceneInstruccion.Stop;
        }
        private IEnumerator<CutsceneInstruccion> WaitForDeckClick()
        {
            // Shows a different deck sprite cell while waiting for the click and restores cell 0
            // afterwards.
            deck.textureBounds = TextureFiles.Decks.GetRectangle(TextureFiles.Decks.columns);
            while (!MainGame.Input.Click(deckHitbox))
            {
                yield return CutsceneInstruccion.WaitForFrame;
            }
            deck.textureBounds = TextureFiles.Decks.GetRectangle(0);
            yield return CutsceneInstruccion.WaitForFrame;

            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// Presents a title and body on the card-shaped panel and waits for any click before hiding
        /// it. At AnimationSpeed 0 the panel appears instantly at full size. Otherwise the card
        /// travels from the deck to the centre, pauses, grows to cardScale, pauses, flips to its
        /// front, and then shows the text. The two pauses are a fixed 0.2 s and do not scale with
        /// speed.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> ShowTutorial(string title, string body)
        {
            if (MainGame.Config.AnimationSpeed == 0)
            {
                tutorialCard.textureBounds = cardFrontTex;
                tutorialCard.bounds.X = MainGame.ScreenWidth / 2;
                tutorialCard.bounds.Y = MainGame.ScreenHeight / 2;
                tutorialCard.bounds.Width = cardBackTex.Width * cardScale;
                tutorialCard.bounds.Height = cardBackTex.Height * cardScale;
                SetTutorialText(title, body);

                while (!MainGame.Input.ClickOcurred())
                {
                    yield return CutsceneInstruccion.WaitForFrame;
                }

                SetTutorialText("", "");
                // Zero width hides the panel again; the other bounds are left as they are.
                tutorialCard.bounds.Width = 0;
                yield return CutsceneInstruccion.Stop;
            }

            tutorialCard.textureBounds = cardBackTex;
            tutorialCard.bounds.X = deck.bounds.X;
            tutorialCard.bounds.Y = deck.bounds.Y;
            tutorialCard.bounds.Width = cardBackTex.Width;
            tutorialCard.bounds.Height = cardBackTex.Height;

            var time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;
            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                tutorialCard.bounds.X = Extentions.LerpInt(deck.bounds.X, MainGame.ScreenWidth / 2, timer, time);
                tutorialCard.bounds.Y = Extentions.LerpInt(deck.bounds.Y, MainGame.ScreenHeight / 2, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }
            tutorialCard.bounds.X = MainGame.ScreenWidth / 2;
            tutorialCard.bounds.Y = MainGame.ScreenHeight / 2;

            time = 0.2;
            timer = 0;
            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                yield return CutsceneInstruccion.WaitForFrame;
            }

            time = 0.5 * MainGame.Config.AnimationSpeed;
            timer = 0;
            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                tutorialCard.bounds.Width = Extentions.LerpInt(cardBackTex.Width, cardBackTex.Width * cardScale, timer, time);
                tutorialCard.bounds.Height = Extentions.LerpInt(cardBackTex.Height, cardBackTex.Height * cardScale, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }
            tutorialCard.bounds.Width = cardBackTex.Width * cardScale;
            tutorialCard.bounds.Height = cardBackTex.Height * cardScale;

            time = 0.2;
            timer = 0;
            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                yield return CutsceneInstruccion.WaitForFrame;
            }

            time = 0.25 * MainGame.Config.AnimationSpeed;
            timer = 0;
            SoundFiles.CardDraw.Play();
            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                // The flip is faked by squeezing the width to zero on the back texture and then
                // widening it again with the front texture.
                tutorialCard.bounds.Width = Extentions.LerpInt(cardBackTex.Width * cardScale, 0d, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }
            tutorialCard.bounds.Width = 0;

            tutorialCard.textureBounds = cardFrontTex;
            time = 0.25 * MainGame.Config.AnimationSpeed;
            timer = 0;
            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                tutorialCard.bounds.Width = Extentions.LerpInt(0d, cardFrontTex.Width * cardScale, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }
            tutorialCard.bounds.Width = cardFrontTex.Width * cardScale;

            // The text is only set once the front is fully shown, so it never appears over the
            // card back.
            SetTutorialText(title, body);

            while (!MainGame.Input.ClickOcurred())
            {
                yield return CutsceneInstruccion.WaitForFrame;
            }

            // The text is cleared before the closing squeeze so it disappears together with the
            // card face.
            SetTutorialText("", "");

            time = 0.25 * MainGame.Config.AnimationSpeed;
            timer = 0;
            SoundFiles.CardDraw.Play();
            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                tutorialCard.bounds.Width = Extentions.LerpInt(cardFrontTex.Width * cardScale, 0d, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }
            tutorialCard.bounds.Width = 0;
            tutorialCard.textureBounds = cardBackTex;
            yield return CutsceneInstruccion.Stop;
        }
        /// <summary>
        /// Pops "x{val}" at screen centre, flies it to the multiplier label over 0.25 x
        /// AnimationSpeed, then writes the caller-supplied total; nothing is multiplied here.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> AddMultiplier(int val, int total)
        {
            if (MainGame.Config.AnimationSpeed <= 0)
            {
                multiplier.Text = string.Format("x{0}", total);
                yield return CutsceneInstruccion.Stop;
            }

            visualEffect.Text = string.Format("x{0}", val);
            visualEffect.SetPosition(MainGame.ScreenWidth / 2, MainGame.ScreenHeight / 2, 0, 0);

            var time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;
            double startX = visualEffect.x;
            double endX = multiplier.x;
            double startY = visualEffect.y;
            double endY = multiplier.y;

            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                visualEffect.x = (int)Extentions.Lerp(startX, endX, timer, time);
                visualEffect.y = (int)Extentions.Lerp(startY, endY, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }

            visualEffect.Text = "";
            multiplier.Text = string.Format("x{0}", total);
            yield return CutsceneInstruccion.Stop;
        }
        /// <summary>
        /// Same fly-to-label effect as AddMultiplier, aimed at the score label with a "+{val}"
        /// popup. The shown total comes from the caller.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> AddScore(int val, int total)
        {
            if (MainGame.Config.AnimationSpeed <= 0)
            {
                score.Text = total.ToString();
                yield return CutsceneInstruccion.Stop;
            }

            visualEffect.Text = string.Format("+{0}", val);
            visualEffect.SetPosition(MainGame.ScreenWidth / 2, MainGame.ScreenHeight / 2, 0, 0);

            var time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;
            double startX = visualEffect.x;
            double endX = score.x;
            double startY = visualEffect.y;
            double endY = score.y;

            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                visualEffect.x = (int)Extentions.Lerp(startX, endX, timer, time);
                visualEffect.y = (int)Extentions.Lerp(startY, endY, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }

            visualEffect.Text = "";
            score.Text = total.ToString();
            yield return CutsceneInstruccion.Stop;
        }
        
        private void SetTutorialText(string title, string body)
        {
            //Title
            tutorialTitle.text = title;
            // A pivot at half the measured text size centres the title on its position.
            tutorialTitle.pivot = tutorialTitle.font.MeasureString(title) / 2;
            //Body
            MainGame.WordWrapText(ref body, FontFiles.Tutorials, tutorialTextRect.Width);
            // WordWrapText rewrites body through ref to fit the text rectangle's width, so the
            // stored text already contains its line breaks.
            tutorialText = body;
        }

        /// <summary>
        /// Checks the exit input once, switches to the main menu if it fired, and yields Proceed
        /// instead of Stop.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> CheckExitInput()
        {
            if (MainGame.Input.CheckExitInput())
            {
                MainGame.ChangeScene<MainMenu>();
            }
            yield return CutsceneInstruccion.Proceed;
        }

        /// <summary>
        /// Left empty because the cutscene timeline drives all progress.
        /// </summary>
        public void Update()
        {
            
        }

        /// <summary>
        /// Items are added in layering order: background, deck, cards in list order so
        /// moved-to-front cards come later, text effects, then the panel, its body text and finally
        /// the title.
        /// </summary>
        public void Draw(List<Drawable> drawList)
        {
            //Background
            drawList.Add(background);

            //Deck
            drawList.Add(deck);

            //Cards
            foreach (var item in cards)
            {
                drawList.Add(item.Draw());
            }

            //Text effects
            drawList.AddRange(message.Draw());
            drawList.AddRange(multiplier.Draw());
            drawList.AddRange(score.Draw());
            drawList.AddRange(visualEffect.Draw());

            //Tutorial text box
            drawList.Add(tutorialCard);
            MainGame.DrawString(tutorialTextRect, tutorialText, drawList, FontFiles.Tutorials, MainGame.ALIGN_LEFT, MainGame.ALIGN_UP);
            drawList.Add(tutorialTitle);
        }

        public void End()
        {
            // Empties and drops the card list when the scene ends.
            cards.Clear();
            cards = null;
        }
    }
}
