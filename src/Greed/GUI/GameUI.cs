/*
 * Renders and animates a card game turn by turn on top of a GameInstance. Each ExecuteTurn call
 * reads the latest GameState snapshot and turns its last action into cutscene coroutines, which it
 * registers in order through MainGame.AddCutscene. Cards move between three display lists (active,
 * discard and joker). Some moves happen at once and others happen inside queued cutscenes, so a
 * card can stay drawn in its old list until its fling ends. Every turn's queue ends with SyncText,
 * ReplaceJokers and ContinueGame, and ContinueGame calls NextAction, which either raises
 * GetNextAction or announces the result.
 */
using Greed.Scenes;
using Main;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using static Main.Engine.Extentions;
using Properties = Greed_Source.Properties;

namespace Greed.GUI
{
    public class GameUI
    {
        /// <summary>
        /// Raised from NextAction whenever the snapshot is not finished; this is the only place
        /// where the class asks for another move, and it happens inside the ContinueGame cutscene
        /// that closes each turn's queue.
        /// </summary>
        public event Action GetNextAction;
        /// <summary>
        /// Never invoked directly: NextAction wraps it in a Cutscenes.QueueAction cutscene that is
        /// queued after the result message.
        /// </summary>
        public event Action OnGameFinished;

        /// <summary>
        /// Fling targets: the active pile is at screen centre, the discard pile is 92 px from the
        /// right edge at mid height, and the joker stack is 92 px from the right and 122 px above
        /// the bottom, fanning 10 px right per joker already stacked.
        /// </summary>
        private Point activePileLocation, discardPileLocation, jokerLocation;

        /// <summary>
        /// gameState is replaced only in ExecuteTurn; cutscenes read the field when they run, not
        /// when they are queued, so one that outlives its turn sees the newer snapshot.
        /// </summary>
        private GameInstance game;
        private GameState gameState;

        /// <summary>
        /// deck shows a frame of the Decks sheet chosen by gameState.deckState; turnText is
        /// recentred by SyncText whenever its text changes.
        /// </summary>
        private Drawable deck, turnText;
        private Drawable[] staticTexts;
        private Drawable[] scores;
        /// <summary>
        /// One saved joker stack per player, indexed by player number; ReplaceJokers saves the
        /// outgoing player's jokerPile here and loads the incoming player's stack.
        /// </summary>
        private CardDisplay[][] storedJokers;
        /// <summary>
        /// Face of the upcoming card, drawn on the deck; ExecuteTurn sets it to null when the game
        /// reports no next card.
        /// </summary>
        private CardDisplay nextCard;

        /// <summary>
        /// message is shared by ShowMessage and the pass prompt in AwaitingInputs; multiplier and
        /// score are the top-right and top-centre counters that DoVisualEffects pulses.
        /// </summary>
        private TextEffect message, multiplier, score;

        /// <summary>
        /// One floating label reused by ScoreEffect, MultiplierEffect and DivideScore, so
        /// overlapping effects would overwrite each other's text and position; each effect clears
        /// the text when it finishes.
        /// </summary>
        private TextEffect visualEffect;
        /// <summary>
        /// Seat types indexed by player; NextAction and SyncText count the humans in it to tell a
        /// lone human from several.
        /// </summary>
        private readonly PlayerType[] playerTypes;

        /// <summary>
        /// activePile holds the cards of the current run, discardPile everything played out, and
        /// jokerPile only the jokers of the player whose turn it is.
        /// </summary>
        private List<CardDisplay> activePile, discardPile, jokerPile;

        private const double tensionRate = 50000; //how close the score is supposed to get to hit the multiplier effects limit

        //the maximum angle in both directions for the multiplier to be visually tilted
        //while the visual effects are happening
        private const double maxMultiplierAngle = -Math.PI / 8;

        /// <summary>
        /// Builds every display object, then queues two cutscenes: DoVisualEffects, which loops
        /// until the game finishes, and ContinueGame, which asks for the first action. Score labels
        /// and joker stacks are sized by players, and gameState.scores is read with the same
        /// indexes.
        /// </summary>
        public GameUI(int players, PlayerType[] playerTypes, GameInstance game)
        {
            this.playerTypes = playerTypes;

            this.game = game;

            activePile = new List<CardDisplay>();
            discardPile = new List<CardDisplay>();
            jokerPile = new List<CardDisplay>();
            turnText = new Drawable()
            {
                isText = true,
                text = "",
                font = FontFiles.GameUI_Small
            };

            // The deck sits 92 px from the left edge at mid height with a 72,72 pivot, mirroring
            // the discard pile's 92 px margin on the right.
            deck = new Drawable()
            {
                bounds = new Rectangle(92, MainGame.ScreenHeight / 2,
                TextureFiles.Decks.width, TextureFiles.Decks.height),
                pivot = new Vector2(72, 72),
                texture = TextureFiles.Decks,
                textureBounds = TextureFiles.Decks.GetRectangle(0),
            };

            nextCard = new CardDisplay(game.NextCard(), deck.bounds.X, deck.bounds.Y, 0);

            activePileLocation = new Point(MainGame.ScreenWidth / 2, MainGame.ScreenHeight / 2);
            discardPileLocation = new Point(MainGame.ScreenWidth - 92, MainGame.ScreenHeight / 2);
            jokerLocation = new Point(MainGame.ScreenWidth - 92, MainGame.ScreenHeight - 122);

            message = new TextEffect("", FontFiles.Title);
            multiplier = new TextEffect("x1", FontFiles.GameUI);
            multiplier.SetPosition(MainGame.ScreenWidth - 10, 10, 1, -1);
            score = new TextEffect("0", FontFiles.GameUI);
            score.SetPosition(MainGame.ScreenWidth / 2, 10, 0, -1);

            visualEffect = new TextEffect("", FontFiles.GameUI_Small);

            // Empty arrays rather than null, so the first ReplaceJokers load for any player adds
            // no cards.
            storedJokers = new CardDisplay[players][];
            for (int i = 0; i < players; i++)
                storedJokers[i] = new CardDisplay[0];

            // Score labels stack down the left side 30 px apart from y 50, so index 2 sits at y
            // 110. ExecuteTurn uses these positions as targets for reversed score flights.
            scores = new Drawable[players];
            for (int i = 0; i < scores.Length; i++)
            {
                scores[i] = new Drawable()
                {
                    isText = true,
                    position = new Vector2(30, 50 + i * 30),
                    text = "0",
                    font = FontFiles.GameUI_Small
                };
            }

            staticTexts = new Drawable[] {
                new Drawable()
            {
                isText = true,
                position = new Vector2(10, 10),
                text = Properties.Strings.Game_Scores,
                font = FontFiles.GameUI_Small
            }
            };

            MainGame.AddCutscene(DoVisualEffects());
            MainGame.AddCutscene(ContinueGame());
        }
        /// <summary>
        /// Clears the text effects and piles and drops every reference. Afterwards Draw,
        /// ExecuteTurn, the AwaitingInputs setter and any still-queued cutscene that touches these
        /// fields would dereference null, so this must be the last call on the instance.
        /// </summary>
        public void End()
        {
            message.Clear();
            message = null;
            multiplier.Clear();
            nextCard = null;
            multiplier = null;
            for (int i = 0; i < storedJokers.Length; i++)
                storedJokers[i] = null;
            storedJokers = null;
            score.Clear();
            score = null;
            scores = null;
            staticTexts = null;

            activePile.Clear();
            activePile = null;
            discardPile.Clear();
            discardPile = null;
            jokerPile.Clear();
            jokerPile = null;
        }
        
        /// <summary>
        /// Turns the latest move into queued cutscenes, and the order matters. Direct list changes
        /// here (Add, ConsumeJoker, the loops in DiscardActivePile) happen immediately.
        /// SwapToDiscard, SwapToJoker and RemoveFromPile move a card only when their cutscene is
        /// reached, after the fling queued before them. Unknown actions or card types throw before
        /// the closing cutscenes are queued.
        /// </summary>
        public void ExecuteTurn()
        {
            gameState = game.GetState();
            // The deck frame is updated to the new deckState before any animation is queued.
            deck.textureBounds = TextureFiles.Decks.GetRectangle(gameState.deckState);
            // NextCard is queried twice; a null result leaves nextCard null, and Draw then skips
            // it.
            if (game.NextCard() != null)
                nextCard = new CardDisplay(game.NextCard(), deck.bounds.X, deck.bounds.Y, 0);
            else
                nextCard = null;

            switch (gameState.lastAction)
            {
                case GameAction.Draw:
                    // The drawn card starts on the deck and joins activePile at once, so it is
                    // drawn during its flight. Its random tilt lies in [-1.5, 1.5).
                    CardDisplay displayCard = new CardDisplay(gameState.lastCard, deck.bounds.X, deck.bounds.Y, 0);
                    activePile.Add(displayCard);
                    MainGame.AddCutscene(
                        displayCard.FlingAndFlip(activePileLocation, (float)(MainGame.RNG.NextDouble() * 3 - 1.5), 0.25 * MainGame.Config.AnimationSpeed, SoundFiles.CardDraw));
                    switch (gameState.lastCard.type)
                    {
                        case CardType.Number:
                            // The points shown flying to the score are already multiplied: a 7
                            // under x4 shows 28.
                            ulong val = gameState.lastCard.number * gameState.currentMultiplier;

                            MainGame.AddCutscene(ScoreEffect(val));
                            break;
                        case CardType.Stop:
                            // A stop has three outcomes. If the turn changed hands, the message
                            // plays and the whole run, stop included, is discarded. If a shield
                            // absorbed it, the top joker is spent and the stop stays in the active
                            // pile. Otherwise only the stop card flies to the discard.
                            if (gameState.playerChanged)
                            {
                                MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Stop, false, SoundFiles.Wrong));
                                DiscardActivePile();
                            }
                            else if (gameState.shieldUsed)
                            {
                                MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Shield, false, SoundFiles.CardDraw));
                                ConsumeJoker();
                            }
                            else
                            {
                                double time = 0.25 * MainGame.Config.AnimationSpeed;
                                MainGame.AddCutscene(displayCard.Fling(discardPileLocation, 0, time));
                                MainGame.AddCutscene(SwapToDiscard(displayCard));
                            }
                            break;
                        case CardType.TimesTwo:
                            MainGame.AddCutscene(MultiplierEffect(2));
                            break;
                        case CardType.TimesFour:
                            MainGame.AddCutscene(MultiplierEffect(4));
                            break;
                        case CardType.DivideTwo:
                            MainGame.AddCutscene(DivideScore(2));
                            break;
                        case CardType.DivideFour:
                            MainGame.AddCutscene(DivideScore(4));
                            break;
                        case CardType.JokerChest:
                            // A chest joker joins the joker stack only when it equals the current
                            // player's chest joker in the snapshot; otherwise it is discarded
                            // alone.
                            if (gameState.chestJokers[gameState.currentPlayer] == gameState.lastCard)
                            {
                                // Each stacked joker shifts the slot 10 px right and adds 0.25 to
                                // the tilt, so with two jokers already stacked the new one lands
                                // 20 px right at angle 0.5.
                                Point returnPile = jokerLocation;
                                returnPile.X += 10 * jokerPile.Count;
                                double time = 0.25 * MainGame.Config.AnimationSpeed;
                                float angle = jokerPile.Count * 0.25f;

                                MainGame.AddCutscene(displayCard.Fling(returnPile, angle, time));
                                MainGame.AddCutscene(SwapToJoker(displayCard));
                            }
                            else
                            {
                                double time = 0.25 * MainGame.Config.AnimationSpeed;
                                MainGame.AddCutscene(displayCard.Fling(discardPileLocation, 0, time));
                                MainGame.AddCutscene(SwapToDiscard(displayCard));
                            }
                            break;
                        case CardType.Joker:
                        case CardType.Shield:
                        case CardType.JokerMultiplier:
                            {
                                // Uses the same fanned placement as a matching chest joker; these
                                // three types stay in the stack until ConsumeJoker spends them.
                                Point returnPile = jokerLocation;
                                returnPile.X += 10 * jokerPile.Count;
                                double time = 0.25 * MainGame.Config.AnimationSpeed;
                                float angle = jokerPile.Count * 0.25f;

                                MainGame.AddCutscene(displayCard.Fling(returnPile, angle, time));
                                MainGame.AddCutscene(SwapToJoker(displayCard));
                            }
                            break;
                        case CardType.Chest:
                            double waitTime = 0.25 * MainGame.Config.AnimationSpeed;
                            // lastCard.state selects the chest outcome, while lastCard.number and
                            // lastCard.extra carry the points and multiplier that the effects
                            // display.
                            switch (gameState.lastCard.state)
                            {
                                case 0://empty
                                    // An empty chest spends a joker only when the snapshot says a
                                    // shield was used; the chest card is discarded either way.
                                    if (gameState.shieldUsed)
                                    {
                                        MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Shield, false, SoundFiles.CardDraw));
                                        ConsumeJoker();
                                    }
                                    MainGame.AddCutscene(displayCard.Fling(discardPileLocation, 0, waitTime));
                                    MainGame.AddCutscene(SwapToDiscard(displayCard));
                                    break;
                                case 1://gold
                                    // Gold: reversed effects reset the counters to 0 and x1 and
                                    // fly the values from the counters out to screen centre. The
                                    // card then switches to texture offset 1, pauses, flies back
                                    // onto the deck and leaves the active pile, while the rest of
                                    // the run is discarded.
                                    MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Chest));
                                    MainGame.AddCutscene(ScoreEffect(gameState.lastCard.number, -1, -1, true));
                                    MainGame.AddCutscene(MultiplierEffect(gameState.lastCard.extra, -1, -1, true));
                                    MainGame.AddCutscene(PlaySound(SoundFiles.Poob));
                                    MainGame.AddCutscene(displayCard.SetTextureOffset(1));
                                    MainGame.AddCutscene(Main.Cutscenes.Wait(waitTime));
                                    // The last entry of activePile is displayCard here, because it
                                    // was added at the top of the Draw branch.
                                    MainGame.AddCutscene(activePile[activePile.Count - 1].FlingAndFlip(
                                        deck.bounds.Location, 0, waitTime, SoundFiles.CardDraw));
                                    MainGame.AddCutscene(RemoveFromPile(activePile[activePile.Count - 1]));
                                    // displayCard is taken out so that DiscardActivePile flings
                                    // only the rest of the run. It is then put back so it keeps
                                    // being drawn until the queued RemoveFromPile cutscene removes
                                    // it.
                                    activePile.Remove(displayCard);

                                    DiscardActivePile();

                                    activePile.Add(displayCard);
                                    break;
                                case 2://silver
                                    // Silver: the card shows offset 1 immediately and switches
                                    // back to 0 after a pause. Its points then fly to the
                                    // counters, plus its multiplier only when extra is non-zero,
                                    // before the card is discarded.
                                    displayCard.texOffset = 1;
                                    MainGame.AddCutscene(Main.Cutscenes.Wait(waitTime));
                                    MainGame.AddCutscene(PlaySound(SoundFiles.Boop));
                                    MainGame.AddCutscene(displayCard.SetTextureOffset(0));
                                    MainGame.AddCutscene(ScoreEffect(gameState.lastCard.number));
                                    if (gameState.lastCard.extra != 0)
                                        MainGame.AddCutscene(MultiplierEffect(gameState.lastCard.extra));
                                    MainGame.AddCutscene(displayCard.Fling(discardPileLocation, 0, waitTime));
                                    MainGame.AddCutscene(SwapToDiscard(displayCard));
                                    break;
                            }
                            break;
                        case CardType.AntiJoker:
                            // An anti-joker spends the current player's top joker if there is one,
                            // and then stays in the active pile. With no jokers, the last active
                            // card, which is displayCard, flies to the discard alone.
                            if (jokerPile.Count > 0)
                            {
                                MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_AntiJoker, false, SoundFiles.Wrong));

                                ConsumeJoker();
                            }
                            else
                            {
                                waitTime = 0.25 * MainGame.Config.AnimationSpeed;
                                MainGame.AddCutscene(activePile[activePile.Count - 1].Fling(discardPileLocation, 0, waitTime));
                                MainGame.AddCutscene(SwapToDiscard(displayCard));
                            }
                            break;
                        case CardType.Skip:
                            // Same three-way handling as a stop card, with the skip message.
                            if (gameState.playerChanged)
                            {
                                MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Skip, false, SoundFiles.Wrong));
                                DiscardActivePile();
                            }
                            else if (gameState.shieldUsed)
                            {
                                MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Shield, false, SoundFiles.CardDraw));
                                ConsumeJoker();
                            }
                            else
                            {
                                waitTime = 0.25 * MainGame.Config.AnimationSpeed;
                                MainGame.AddCutscene(displayCard.Fling(discardPileLocation, 0, waitTime));
                                MainGame.AddCutscene(SwapToDiscard(displayCard));
                            }
                            break;
                        default: throw new Exception("Invalid card type");
                    }
                    break;
                case GameAction.Pass:
                    // When the pass also changed the turn, the banked score belongs to the
                    // previous seat, wrapping around: with 3 players and currentPlayer 0 that is
                    // (0 + 3 - 1) % 3 = 2. The run's total flies from the centre counter to that
                    // seat's label.
                    uint prevPlayer = gameState.playerChanged ? (gameState.currentPlayer + gameState.playerCount - 1) % gameState.playerCount : gameState.currentPlayer;
                    MainGame.AddCutscene(ScoreEffect(gameState.currentScore, (int)scores[prevPlayer].position.X, (int)scores[prevPlayer].position.Y, true));
                    DiscardActivePile();
                    break;
                case GameAction.Joker:
                    // Uses the same seat calculation as a pass; after the score flies to that
                    // seat, the top joker is spent and the run discarded.
                    uint player = gameState.playerChanged ? (gameState.currentPlayer + gameState.playerCount - 1) % gameState.playerCount : gameState.currentPlayer;
                    MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Joker));
                    MainGame.AddCutscene(ScoreEffect(gameState.currentScore, (int)scores[player].position.X, (int)scores[player].position.Y, true));
                    ConsumeJoker();
                    DiscardActivePile();
                    break;
                case GameAction.Chest:
                    // Needs a joker on screen and throws otherwise. State 1 flies the counters out
                    // to the joker slot, marks the first joker with offset 1 and discards the run.
                    // Any other state resets the first joker to offset 0, flies points and
                    // multiplier from the joker slot to the counters, and spends the top joker.
                    if (jokerPile.Count > 0)
                    {
                        if (gameState.lastCard.state == 1)
                        {
                            MainGame.AddCutscene(ScoreEffect(gameState.lastCard.number, jokerLocation.X, jokerLocation.Y, true));
                            MainGame.AddCutscene(MultiplierEffect(gameState.lastCard.extra, jokerLocation.X, jokerLocation.Y, true));
                            MainGame.AddCutscene(jokerPile[0].SetTextureOffset(1));
                            MainGame.AddCutscene(ShowMessage(Properties.Strings.GameMsg_Stored, false, SoundFiles.Poob));
                            DiscardActivePile();
                        }
                        else
                        {
                            MainGame.AddCutscene(jokerPile[0].SetTextureOffset(0));
                            MainGame.AddCutscene(PlaySound(SoundFiles.Boop));
                            MainGame.AddCutscene(ScoreEffect(gameState.lastCard.number, jokerLocation.X, jokerLocation.Y));
                            MainGame.AddCutscene(MultiplierEffect(gameState.lastCard.extra, jokerLocation.X, jokerLocation.Y));
                            ConsumeJoker();
                        }

                    }
                    else throw new Exception("Invalid action");
                    break;
                case GameAction.TimesTwo:
                    // The doubling flies out of the joker slot, and the top joker is spent.
                    MainGame.AddCutscene(MultiplierEffect(2, jokerLocation.X, jokerLocation.Y));
                    ConsumeJoker();
                    break;
                default: throw new Exception("Invalid action");
            }

            // Queued after every branch: the counters catch up, the joker stacks swap if the turn
            // changed, and then the next action is requested.
            MainGame.AddCutscene(SyncText());
            MainGame.AddCutscene(ReplaceJokers());
            MainGame.AddCutscene(ContinueGame());
        }

        /// <summary>
        /// Spends the top (last) joker. The list moves happen at once, so the card is drawn as part
        /// of the discard pile while its queued fling runs. Callers rely on jokerPile being
        /// non-empty, because RemoveAt on an empty list throws.
        /// </summary>
        private void ConsumeJoker()
        {
            double time = 0.25 * MainGame.Config.AnimationSpeed;
            CardDisplay card = jokerPile[jokerPile.Count - 1];
            card.highlighted = false;
            jokerPile.RemoveAt(jokerPile.Count - 1);
            MainGame.AddCutscene(card.Fling(discardPileLocation, 0, time));
            discardPile.Add(card);
        }
        /// <summary>
        /// Deferred list move, queued right after the card's fling so the card stays in activePile
        /// for the whole flight.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> SwapToJoker(CardDisplay card)
        {
            activePile.Remove(card);
            jokerPile.Add(card);
            yield return CutsceneInstruccion.Stop;
        }
        /// <summary>
        /// The same deferral as SwapToJoker, but the card ends in the discard pile.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> SwapToDiscard(CardDisplay card)
        {
            activePile.Remove(card);
            discardPile.Add(card);
            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// Flings every active card at once with FlingNoPause, waits one fling's duration, then
        /// queues a SwapToDiscard per card. The list is only read here and the removals happen
        /// later inside those cutscenes, so both loops walk the same cards.
        /// </summary>
        private void DiscardActivePile()
        {
            double time = 0.25 * MainGame.Config.AnimationSpeed;

            foreach (CardDisplay c in activePile)
                MainGame.AddCutscene(c.FlingNoPause(discardPileLocation, 0, time));
            MainGame.AddCutscene(Main.Cutscenes.Wait(time));
            foreach (CardDisplay c in activePile)
                MainGame.AddCutscene(SwapToDiscard(c));
        }
        /// <summary>
        /// Lets a sound be placed at a precise point in the queue, such as between the gold chest
        /// effects and its texture change.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> PlaySound(SoundFiles file)
        {
            file.Play();
            yield return CutsceneInstruccion.Proceed;
        }
        /// <summary>
        /// Removes the card from activePile only and adds it to no other list, so the card stops
        /// being drawn.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> RemoveFromPile(CardDisplay card)
        {
            activePile.Remove(card);
            yield return CutsceneInstruccion.Stop;
        }
        private IEnumerator<CutsceneInstruccion> ClearActivePile()
        {
            activePile.Clear();

            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// Called from ContinueGame. When the game is over, it finds the best score and any tie,
        /// chooses the message from the number of human seats, and queues OnGameFinished after it;
        /// otherwise it raises GetNextAction.
        /// </summary>
        private void NextAction()
        {
            if (gameState.finished)
            {//end of game
                ulong highestScore = gameState.scores[0];
                int winPlayer = 0;
                // A tie is flagged when a later score equals the current best and cleared when a
                // higher score appears: scores 5, 5, 7 end with index 2 winning, while 7, 5, 7 end
                // tied.
                for (int i = 1; i < gameState.scores.Length; i++)
                {
                    if (gameState.scores[i] == highestScore)
                        winPlayer = -1;
                    else if (gameState.scores[i] > highestScore)
                    {
                        highestScore = gameState.scores[i];
                        winPlayer = i;
                    }
                }
                if (winPlayer == -1)
                    MainGame.AddCutscene(ShowMessage(Properties.Strings.Result_Tie, true));
                else
                {
                    // With exactly one human, the result is worded as a win or loss for that
                    // human; otherwise the winner is named by a one-based seat number.
                    int humanPlayerCount = 0;
                    foreach (PlayerType p in playerTypes)
                        if (p == PlayerType.Human)
                            humanPlayerCount++;

                    if (humanPlayerCount == 1)
                    {
                        if (playerTypes[winPlayer] == PlayerType.Human)
                            MainGame.AddCutscene(ShowMessage(Properties.Strings.Result_Single_Win, true));
                        else
                            MainGame.AddCutscene(ShowMessage(Properties.Strings.Result_Single_Lose, true));
                    }
                    else
                        MainGame.AddCutscene(ShowMessage(string.Format(Properties.Strings.Result_VS, winPlayer + 1), true));
                }
                MainGame.AddCutscene(Main.Cutscenes.QueueAction(OnGameFinished));
            }
            else
                GetNextAction?.Invoke();
        }

        /// <summary>
        /// Swaps the displayed joker stack only when the turn changed. The outgoing stack is saved
        /// and slides from the joker row down to two card heights below the screen, and the
        /// incoming saved stack slides back up. With animation speed zero, the swap happens without
        /// movement.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> ReplaceJokers()
        {
            if (!gameState.playerChanged)
                yield return CutsceneInstruccion.Stop;
            // Previous seat with wrap-around: 4 players and currentPlayer 0 gives 3.
            uint oldPlayer = (gameState.currentPlayer + gameState.playerCount - 1) % gameState.playerCount;
            if (MainGame.Config.AnimationSpeed == 0)
            {
                storedJokers[oldPlayer] = jokerPile.ToArray();
                jokerPile.Clear();
                jokerPile.AddRange(storedJokers[gameState.currentPlayer]);
                yield return CutsceneInstruccion.Stop;
            }
            storedJokers[oldPlayer] = jokerPile.ToArray();

            int topY = jokerLocation.Y;
            int bottomY = MainGame.ScreenHeight + TextureFiles.Cards.height * 2;

            if (jokerPile.Count > 0)
            {
                double time = 0.25 * MainGame.Config.AnimationSpeed;
                double timer = 0;
                // Frame time is added after positioning, so the first frame uses timer 0; the loop
                // after it pins every card exactly at bottomY.
                while (timer < time)
                {
                    foreach (CardDisplay card in jokerPile)
                        card.Y = LerpInt(topY, bottomY, timer, time);
                    timer += MainGame.DeltaTime;
                    yield return CutsceneInstruccion.WaitForFrame;
                }
                foreach (CardDisplay card in jokerPile)
                    card.Y = bottomY;
            }

            // The incoming player's cards are moved from bottomY back up to the joker row.
            jokerPile.Clear();
            jokerPile.AddRange(storedJokers[gameState.currentPlayer]);
            if (jokerPile.Count > 0)
            {
                double time = 0.25 * MainGame.Config.AnimationSpeed;
                double timer = 0;

                while (timer < time)
                {
                    foreach (CardDisplay card in jokerPile)
                        card.Y = LerpInt(bottomY, topY, timer, time);
                    timer += MainGame.DeltaTime;
                    yield return CutsceneInstruccion.WaitForFrame;
                }
                foreach (CardDisplay card in jokerPile)
                    card.Y = topY;
            }

            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// Write-only input-mode switch. True shows the small tilted pass prompt in the bottom-left
        /// corner, the highlighted deck frame and a highlight on the top joker; false undoes each
        /// of these.
        /// </summary>
        public bool AwaitingInputs
        {
            set
            {
                if (value)
                {
                    message.angle = -0.15f;
                    message.scale = 0.5f;
                    message.Text = Properties.Strings.GameButton_Pass;
                    message.SetPosition(20, MainGame.ScreenHeight - 50, -1, 1);
                    // The highlighted frame index is deckState plus the sheet's column count.
                    deck.textureBounds = TextureFiles.Decks.GetRectangle(gameState.deckState + TextureFiles.Decks.columns);
                    if (jokerPile.Count > 0)
                        jokerPile[jokerPile.Count - 1].highlighted = true;
                }
                else
                {
                    // The message is cleared only while it still shows the pass prompt, so another
                    // message in progress is not wiped.
                    if (message.Text == Properties.Strings.GameButton_Pass)
                        message.Text = "";
                    deck.textureBounds = TextureFiles.Decks.GetRectangle(gameState.deckState);
                    if (jokerPile.Count > 0)
                        jokerPile[jokerPile.Count - 1].highlighted = false;
                }
            }
        }

        /// <summary>
        /// Loops for the whole game, pulsing the counters as multiplier times score approaches
        /// tensionRate. prog is that product divided by 50000 and clamped to 0..1, so x2 with 10000
        /// points gives 0.4.
        /// </summary>
        public IEnumerator<CutsceneInstruccion> DoVisualEffects()
        {
            if (MainGame.Config.AnimationSpeed == 0)
            {
                yield return CutsceneInstruccion.Stop;
            }

            double visualTimer = 0;
            while (!gameState.finished)
            {
                //compute how close the score is to the multiplier effect limit, with a given threshold (tensionRate)
                double prog = (gameState.currentMultiplier * gameState.currentScore) / tensionRate;
                //clamps between 0 and 1
                prog = Math.Min(1f, Math.Max(0f, prog));

                // Below 1% (a product under 500) the effect is off, and the counters are reset
                // only when the pulse timer had been running.
                if (prog < 0.01)
                {
                    if (visualTimer > 0)
                    {
                        visualTimer = 0;
                        score.scale = multiplier.scale = 1;
                        multiplier.angle = 0;
                        score.outlineColor = Color.Black;
                        multiplier.SetPosition(MainGame.ScreenWidth - 10, 10, 1, -1);
                        score.SetPosition(MainGame.ScreenWidth / 2, 10, 0, -1);
                    }
                    yield return CutsceneInstruccion.Proceed;
                }
                else
                {
                    // The pulse timer runs faster as prog grows. After passing pi it jumps to -pi
                    // * (1 - prog), and negative values give no pulse, so the gap between pulses
                    // shrinks to zero at prog 1. At prog 0.4 the gap is 0.6 pi of timer.
                    visualTimer += MainGame.DeltaTime * (1 + prog);
                    double min = -Math.PI * (1 - prog);
                    if (visualTimer > Math.PI) visualTimer = min;
                    // Peak scale is 1 + Lerp(0.1, 0.5, prog), and the multiplier tilts up to
                    // maxMultiplierAngle times prog, both following the sine of the timer.
                    float multi = 1 + (float)(Lerp(0.1, 0.5, prog) * (visualTimer < 0 ? 0 : Math.Sin(visualTimer)));
                    score.scale = multi;
                    multiplier.scale = multi;
                    multiplier.angle = (float)(maxMultiplierAngle * prog * (visualTimer < 0 ? 0 : Math.Sin(visualTimer)));
                    // The score outline shifts from black toward red as prog grows.
                    score.outlineColor = Color.Lerp(Color.Black, Color.Red, (float)prog);

                    // Both positions are reapplied every frame with the same anchor arguments used
                    // in the constructor, after the scale change.
                    multiplier.SetPosition(MainGame.ScreenWidth - 10, 10, 1, -1);
                    score.SetPosition(MainGame.ScreenWidth / 2, 10, 0, -1);

                    yield return CutsceneInstruccion.Proceed;
                }
            }
            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// Collects this frame's drawables in order: deck, upcoming card, then the discard, active
        /// and joker piles, then the text layers, and finally the floating effect label.
        /// </summary>
        public void Draw(List<Drawable> drawList)
        {
            drawList.Add(deck);

            if (nextCard != null)
                drawList.Add(nextCard.Draw());

            foreach (CardDisplay c in discardPile)
                drawList.Add(c.Draw());

            foreach (CardDisplay c in activePile)
                drawList.Add(c.Draw());

            foreach (CardDisplay c in jokerPile)
                drawList.Add(c.Draw());

            drawList.Add(turnText);
            drawList.AddRange(staticTexts);
            drawList.AddRange(scores);
            drawList.AddRange(message.Draw());
            drawList.AddRange(multiplier.Draw());
            drawList.AddRange(score.Draw());

            drawList.AddRange(visualEffect.Draw());
        }

        /// <summary>
        /// Brings the counters up to date: the multiplier text at once, then the score counted up
        /// in steps with a Boop every 0.1 of DeltaTime until the goal or a click, and finally the
        /// exact score, turn caption and seat labels.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> SyncText()
        {
            multiplier.Text = "x" + gameState.currentMultiplier;

            if (MainGame.Config.AnimationSpeed != 0)
            {
                ulong curScore = ulong.Parse(score.Text);
                ulong goal = gameState.currentScore;

                // Each step is a tenth of the gap divided by the animation speed, but at least 20:
                // counting from 0 to 1000 at speed 1 goes by 100 in ten steps.
                uint increment = (uint)Math.Max(20, (goal - curScore) / 10 / MainGame.Config.AnimationSpeed);

                while (curScore < goal)
                {
                    curScore += increment;
                    curScore = curScore > goal ? goal : curScore;
                    score.Text = curScore.ToString();
                    double time = 0.1;
                    double timer = 0;
                    SoundFiles.Boop.Play();
                    while (timer < time)
                    {
                        timer += MainGame.DeltaTime;
                        // A click ends the count-up early; the assignment after the loop sets the
                        // exact score either way.
                        if (MainGame.Input.ClickOcurred())
                            break;
                        yield return CutsceneInstruccion.WaitForFrame;
                    }
                    if (MainGame.Input.ClickOcurred())
                        break;
                }
            }
            score.Text = gameState.currentScore.ToString();

            string[] lines = Properties.Strings.Game_Turn.Split('\n');

            // The seat type is read from PlayScene.Players here, while the human count uses this
            // instance's playerTypes.
            PlayerType player = PlayScene.Players[gameState.currentPlayer];
            switch (player)
            {
                case PlayerType.EasyAI:
                case PlayerType.NormalAI:
                case PlayerType.HardAI:
                case PlayerType.RandomAI:
                    turnText.text = lines[1];
                    break;
                case PlayerType.Human:
                    int humanPlayerCount = 0;
                    foreach (PlayerType p in playerTypes)
                        if (p == PlayerType.Human)
                            humanPlayerCount++;

                    if (humanPlayerCount == 1)
                        turnText.text = lines[0];
                    else
                        turnText.text = string.Format(lines[3], gameState.currentPlayer + 1);
                    break;
                case PlayerType.Online:
                    turnText.text = lines[2];
                    break;
            }

            // Centres the caption horizontally and puts its bottom 20 px above the screen bottom.
            Vector2 dim = turnText.font.MeasureString(turnText.text);
            turnText.position = new Vector2(MainGame.ScreenWidth / 2 -
                dim.X / 2, MainGame.ScreenHeight - 20 - dim.Y);

            // Seat labels are refreshed from the snapshot, which needs at least one
            // gameState.scores entry per label.
            for (int i = 0; i < scores.Length; i++)
                scores[i].text = gameState.scores[i].ToString();
            yield return CutsceneInstruccion.Stop;
        }
        /// <summary>
        /// Closes every turn's queue: it yields SendToLast and waits a frame before calling
        /// NextAction, then waits one more frame before finishing.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> ContinueGame()
        {
            yield return CutsceneInstruccion.SendToLast;
            yield return CutsceneInstruccion.WaitForFrame;

            NextAction();

            yield return CutsceneInstruccion.WaitForFrame;
            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// Flies an x label from an origin, screen centre by default, to the multiplier counter.
        /// Reversed resets the counter to x1 and flies from the counter out to the origin. It ends
        /// with a Boop and clears the label, and here the timer advances before positioning.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> MultiplierEffect(uint val, int originX = -1, int originY = -1, bool reversed = false)
        {
            if (MainGame.Config.AnimationSpeed <= 0)
                yield return CutsceneInstruccion.Stop;

            if (originX == -1) originX = MainGame.ScreenWidth / 2;
            if (originY == -1) originY = MainGame.ScreenHeight / 2;

            if (reversed)
                multiplier.Text = "x1";

            visualEffect.Text = "x" + val;
            visualEffect.SetPosition(originX, originY, 0, 0);
            double time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;

            double startX = reversed ? multiplier.x : visualEffect.x;
            double endX = reversed ? visualEffect.x : multiplier.x;
            double startY = reversed ? multiplier.y : visualEffect.y;
            double endY = reversed ? visualEffect.y : multiplier.y;

            while (timer < time)
            {
                timer += MainGame.DeltaTime;
                visualEffect.x = (int)Lerp(startX, endX, timer, time);
                visualEffect.y = (int)Lerp(startY, endY, timer, time);
                yield return CutsceneInstruccion.WaitForFrame;
            }

            SoundFiles.Boop.Play();
            visualEffect.Text = "";
            yield return CutsceneInstruccion.Stop;
        }
        /// <summary>
        /// Flies a /val label from screen centre to the score counter and plays Poob; SyncText
        /// updates the score text itself later.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> DivideScore(int val)
        {
            if (MainGame.Config.AnimationSpeed <= 0)
                yield return CutsceneInstruccion.Stop;

            visualEffect.Text = "/" + val;
            visualEffect.SetPosition(MainGame.ScreenWidth / 2, MainGame.ScreenHeight / 2, 0, 0);
            double time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;

            double startX = visualEffect.x;
            double endX = score.x;
            double startY = visualEffect.y;
            double endY = score.y;

            while (timer < time)
            {
                visualEffect.x = (int)Lerp(startX, endX, timer, time);
                visualEffect.y = (int)Lerp(startY, endY, timer, time);
                timer += MainGame.DeltaTime;
                yield return CutsceneInstruccion.WaitForFrame;
            }

            SoundFiles.Poob.Play();
            visualEffect.Text = "";
            yield return CutsceneInstruccion.Stop;
        }
        /// <summary>
        /// Flies the points from an origin to the score counter the way MultiplierEffect does.
        /// Reversed sets the score text to 0 and flies from the counter out to the origin, such as
        /// a seat label.
        /// </summary>
        private IEnumerator<CutsceneInstruccion> ScoreEffect(ulong val, int originX = -1, int originY = -1, bool reversed = false)
        {
            if (MainGame.Config.AnimationSpeed <= 0)
                yield return CutsceneInstruccion.Stop;

            if (originX == -1) originX = MainGame.ScreenWidth / 2;
            if (originY == -1) originY = MainGame.ScreenHeight / 2;

            if (reversed)
                score.Text = "0";

            visualEffect.Text = $"{val}";
            visualEffect.SetPosition(originX, originY, 0, 0);
            double time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;

            double startX = reversed ? score.x : visualEffect.x;
            double endX = reversed ? visualEffect.x : score.x;
            double startY = reversed ? score.y : visualEffect.y;
            double endY = reversed ? visualEffect.y : score.y;

            while (timer < time)
            {
                visualEffect.x = (int)Lerp(startX, endX, timer, time);
                visualEffect.y = (int)Lerp(startY, endY, timer, time);
                timer += MainGame.DeltaTime;
                yield return CutsceneInstruccion.WaitForFrame;
            }

            //Do not play a sound since there are sounds on different stages
            visualEffect.Text = "";
            yield return CutsceneInstruccion.Stop;
        }

        //If the animation speed is zero, the alert will be shown only if it is waiting for an input
        public IEnumerator<CutsceneInstruccion> ShowMessage(string s, bool waitForInput = false, SoundFiles sound = null)
        {
            // Slides the message from the left edge to the centre over a quarter of the animation
            // time, plays the sound, holds, then slides out to the right. The hold reuses the
            // running timer: at speed 1 it lasts until 0.75 total, about 0.5 after arrival. With
            // waitForInput the hold lasts until a click, and then a zero speed still shows it.
            if (MainGame.Config.AnimationSpeed <= 0 && !waitForInput)
                yield return CutsceneInstruccion.Stop;

            message.scale = 1;
            message.Text = s;
            message.SetPosition(0, MainGame.ScreenHeight / 2, 1, 0);

            double time = 0.25 * MainGame.Config.AnimationSpeed;
            double timer = 0;

            double startX = message.x;
            double endX = MainGame.ScreenWidth / 2;

            while (timer < time)
            {
                message.x = (int)Lerp(startX, endX, timer, time);
                timer += MainGame.DeltaTime;
                yield return CutsceneInstruccion.WaitForFrame;
            }

            // Snaps to the exact centre, because the loop can stop short or, at speed zero, not
            // run at all.
            message.x = (int)endX;

            if (sound != null)
                sound.Play();

            if (waitForInput)
            {
                while (!MainGame.Input.ClickOcurred())
                    yield return CutsceneInstruccion.WaitForFrame;
            }
            else
            {
                time = 0.75 * MainGame.Config.AnimationSpeed;
                while (timer < time)
                {
                    timer += MainGame.DeltaTime;
                    yield return CutsceneInstruccion.WaitForFrame;
                }
            }

            startX = message.x;
            // The exit target is read back from message.x after positioning at the right edge.
            message.SetPosition(MainGame.ScreenWidth, MainGame.ScreenHeight / 2, -1, 0);
            endX = message.x;

            time = 0.25 * MainGame.Config.AnimationSpeed;
            timer = 0;
            while (timer < time)
            {
                message.x = (int)Lerp(startX, endX, timer, time);
                timer += MainGame.DeltaTime;
                yield return CutsceneInstruccion.WaitForFrame;
            }

            message.x = (int)endX;
            message.Text = "";

            yield return CutsceneInstruccion.Stop;
        }
    }
}
