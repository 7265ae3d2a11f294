/*
 * Runs one game of a card game where a round score is risked on each draw until it is banked. It
 * holds the deck, the pile of cards drawn this turn, and a GameState that GetState hands out.
 * ExecuteAction dispatches each GameAction to DrawCard, Pass, UseJoker, UseChest or UseMultiplier,
 * each acting on the current player. DrawCard applies the drawn card to the round score, the
 * multiplier or the player's items, while Pass banks and moves the turn on. When the last card is
 * drawn, End banks the open round, marks the state finished and drops the deck.
 */
using System;
using System.Collections.Generic;

namespace Greed
{
    public class GameInstance
    {
        private Deck deck;
        private GameState state;
        private readonly uint playerCount;

        /// <summary>
        /// Holds the cards drawn during the current turn. Item cards and cards that had no effect
        /// are taken back out, and the pile is emptied whenever the turn passes.
        /// </summary>
        private List<Card> activePile;

        /// <summary>
        /// A given deck is used as is. Otherwise one is built for the player count from the
        /// configured archetype's values, or from the configured custom values when CustomDeck is
        /// chosen.
        /// </summary>
        public GameInstance(uint players, Deck gameDeck = null)
        {
            playerCount = players;
            activePile = new List<Card>();
            // Every per-player array is sized to players. The multiplier starts at 1, since 0
            // would make every number card score nothing.
            state = new GameState
            {
                currentScore = 0,
                currentMultiplier = 1,
                playerChanged = false,
                lastAction = GameAction.Pass,
                currentPlayer = 0,
                playerCount = playerCount,
                finished = false,
                lastCard = null,
                jokers = new uint[players],
                scores = new ulong[players],
                chestJokers = new Card[players],
                shields = new uint[players],
                shieldUsed = false,
                timesTwoJokers = new uint[players],
                deckState = 0,
            };
            if(gameDeck != null)
            {
                deck = gameDeck;
            }else
            {
                if (Main.MainGame.Config.PreferredDeck == DeckArchetypes.CustomDeck)
                {
                    deck = Deck.Create(players, Main.MainGame.Config.CustomDeck);
                }
                else
                {
                    deck = Deck.Create(players, DeckArchetypes.DeckValues[Main.MainGame.Config.PreferredDeck]);
                }
            }
        }

        /// <summary>
        /// Peeks without removing; returns null once the deck is empty or has been dropped by End.
        /// </summary>
        public Card NextCard()
        {
            return deck?.Count() > 0 ? deck.Peek() : null;
        }

        /// <summary>
        /// Pops the top card, records it and applies its effect to the current player. A card that
        /// ends the turn does so through Pass or the same steps, so the state is already on the
        /// next player when this returns.
        /// </summary>
        public void DrawCard()
        {
            if (state.finished)
            {
                throw new InvalidActionException("Game has finished");
            }
            state.lastAction = GameAction.Draw;
            Card crd = deck.Pop();
            // deckState rises from 0 toward columns - 1 of the deck texture as the deck empties
            // (Fullness 1 gives 0); the AI methods read it to tell how late the game is.
            state.deckState = (int)((1d - deck.Fullness) * (Main.TextureFiles.Decks.columns - 1));

            activePile.Add(crd);
            state.lastCard = crd;
            state.playerChanged = false;
            // Reset on every draw, so shieldUsed only reports on the latest card.
            state.shieldUsed = false;

            switch (crd.type)
            {
                case CardType.Number:
                    {
                        // Number cards score face value times the multiplier, so a 7 under
                        // multiplier 4 adds 28.
                        state.currentScore += crd.number * state.currentMultiplier;
                        break;
                    }
                case CardType.Stop:
                    {
                        // A Stop only hurts with something at stake. A held shield is spent
                        // instead; otherwise the round score is lost and Pass moves the turn on,
                        // banking 0.
                        if (state.currentScore != 0)
                        {
                            if (state.shields[state.currentPlayer] > 0)
                            {
                                state.shields[state.currentPlayer]--;
                                state.shieldUsed = true;
                            }
                            else
                            {
                                state.currentScore = 0;
                                Pass();
                                // Pass set lastAction to Pass, so it is set back to show that a
                                // draw caused the turn change.
                                state.lastAction = GameAction.Draw;
                            }

                        }
                        else
                        {
                            // A Stop at score 0 has no effect and is not kept on the pile.
                            activePile.Remove(crd);
                        }
                        break;
                    }
                case CardType.TimesTwo:
                    {
                        // Doubles only up to 2048, so 2048 becomes 4096 and any larger multiplier
                        // is set to 4096.
                        if(state.currentMultiplier <= 2048)
                        {
                            state.currentMultiplier *= 2;
                        }
                        else
                        {
                            state.currentMultiplier = 4096;
                        }
                        break;
                    }
                case CardType.DivideTwo:
                    {
                        // Integer division rounds down, so 7 becomes 3.
                        state.currentScore /= 2;
                        break;
                    }
                case CardType.TimesFour:
                    {
                        if(state.currentMultiplier <= 2048)
                        {
                            state.currentMultiplier *= 4;
                        }
                        else
                        {
                            state.currentMultiplier = 4096;
                        }
                        break;
                    }
                case CardType.DivideFour:
                    {
                        state.currentScore /= 4;
                        break;
                    }
                case CardType.Joker:
                    {
                        // Item cards go into the current player's stock and leave the pile.
                        state.jokers[state.currentPlayer]++;
                        activePile.Remove(crd);
                        break;
                    }
                case CardType.Shield:
                    {
                        state.shields[state.currentPlayer]++;
                        activePile.Remove(crd);
                        break;
                    }
                case CardType.JokerChest:
                    {
                        // A player holds at most one chest joker; a second one drawn is dropped.
                        if (state.chestJokers[state.currentPlayer] == null)
                        {
                            state.chestJokers[state.currentPlayer] = crd;
                        }
                        activePile.Remove(crd);
                        break;
                    }
                case CardType.JokerMultiplier:
                    {
                        state.timesTwoJokers[state.currentPlayer]++;
                        activePile.Remove(crd);
                        break;
                    }
                case CardType.Chest:
                    {
                        // A chest card in state 0 is empty; at round score 0 it is simply dropped.
                        if(crd.state == 0)
                        {
                            if (state.currentScore != 0)
                            {
                                if (state.shields[state.currentPlayer] > 0)
                                {
                                    state.shields[state.currentPlayer]--;
                                    state.shieldUsed = true;
                                }
                                else
                                {
                                    // The round score is clamped to uint.MaxValue to fit the
                                    // card's number, and the multiplier is kept in extra. The
                                    // filled chest goes back onto the deck so a later draw can
                                    // open it, and the turn then passes with nothing banked.
                                    crd.number = state.currentScore > uint.MaxValue ? uint.MaxValue : (uint)state.currentScore;
                                    crd.extra = state.currentMultiplier;
                                    crd.state = 1;
                                    state.currentScore = 0;
                                    deck.Push(crd);
                                    Pass();
                                    state.lastAction = GameAction.Draw;
                                }

                            }
                            activePile.Remove(crd);
                        }
                        else
                        {
                            // A filled chest adds its stored score unmultiplied, then multiplies
                            // the multiplier by the stored one. Example: 40 stored with extra 4
                            // under multiplier 2 adds 40 and leaves multiplier 8.
                            state.currentScore += crd.number;
                            if (crd.extra != 0)
                            {
                                state.currentMultiplier *= crd.extra;
                            }
                            crd.state = 2;
                        }
                           
                        break;
                    }
                case CardType.Skip:
                    {
                        if (state.currentScore != 0)
                        {
                            if (state.shields[state.currentPlayer] > 0)
                            {
                                state.shields[state.currentPlayer]--;
                                state.shieldUsed = true;
                            }
                            else
                            {
                                // Skip forfeits the round score and advances the turn without
                                // banking; as with Pass, the multiplier is reset.
                                state.currentScore = 0;
                                state.currentMultiplier = 1;
                                state.playerChanged = true;
                                state.currentPlayer++;
                                state.currentPlayer %= playerCount;
                                activePile.Clear();
                            }
                        }
                        else
                        {
                            activePile.Remove(crd);
                        }
                        break;
                    }
                case CardType.AntiJoker:
                    {
                        // Takes one of each counted item the player holds and discards any held
                        // chest joker, filled or not.
                        if(state.shields[state.currentPlayer] > 0)
                        {
                            state.shields[state.currentPlayer]--;
                        }
                        if(state.jokers[state.currentPlayer] > 0)
                        {
                            state.jokers[state.currentPlayer]--;
                        }
                        if(state.timesTwoJokers[state.currentPlayer] > 0)
                        {
                            state.timesTwoJokers[state.currentPlayer]--;
                        }
                        state.chestJokers[state.currentPlayer] = null;
                        activePile.Remove(crd);
                        break;
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
            // The game ends as soon as the deck runs out, even if this draw already passed the
            // turn; End then adds the next player's zero round score.
            if(deck.Count() == 0)
            {
                End();
            }
        }

        /// <summary>
        /// Doubles the multiplier for the rest of this turn and leaves the turn with the current
        /// player.
        /// </summary>
        public void UseMultiplier()
        {
            if (state.timesTwoJokers[state.currentPlayer] > 0)
            {
                state.playerChanged = false;
                state.lastAction = GameAction.TimesTwo;

                state.timesTwoJokers[state.currentPlayer]--;
                state.currentMultiplier *= 2;
            }
            else
            {
                throw new InvalidActionException("Active player doesn't have joker cards");
            }
        }

        /// <summary>
        /// The chest joker works in two uses. The first stores the round score and multiplier in it
        /// and ends the turn with nothing banked, keeping the chest; a later use opens it and
        /// releases it.
        /// </summary>
        public void UseChest()
        {
            Card crd = state.chestJokers[state.currentPlayer];
            if (crd != null)
            {
                state.playerChanged = false;
                state.lastAction = GameAction.Chest;
                state.lastCard = crd;
                if(crd.state == 0)
                {
                    crd.number = state.currentScore > uint.MaxValue ? uint.MaxValue : (uint)state.currentScore;
                    crd.extra = state.currentMultiplier;
                    crd.state = 1;
                    state.currentScore = 0;
                    state.currentMultiplier = 1;
                

                    state.playerChanged = true;
                    state.currentPlayer++;
                    state.currentPlayer %= playerCount;
                    activePile.Clear();
                }
                else
                {
                    // As with a drawn chest, the stored score is added without multiplying it. For
                    // example, 40 with extra 4 under multiplier 2 raises the score by 40 and sets
                    // the multiplier to 8.
                    if(crd.extra != 0)
                    {
                        state.currentMultiplier *= crd.extra;
                    }
                    state.currentScore += crd.number;
                    crd.state = 2;
                    state.chestJokers[state.currentPlayer] = null;
                }
               
               
               
            }
            else
            {
                throw new InvalidActionException("Active player doesn't have joker cards");
            }
        }

        /// <summary>
        /// Banks the round score without ending the turn; the multiplier stays, so the player can
        /// keep drawing under it.
        /// </summary>
        public void UseJoker()
        {
            if (state.jokers[state.currentPlayer] > 0)
            {
                state.playerChanged = false;
                state.lastAction = GameAction.Joker;

                state.jokers[state.currentPlayer]--;
                state.scores[state.currentPlayer] += state.currentScore;
                state.currentScore = 0;

            }
            else
            {
                throw new InvalidActionException("Active player doesn't have joker cards");
            }
        }

        /// <summary>
        /// Banks the round score, resets the multiplier to 1 and hands on the turn, wrapping by
        /// playerCount: with 3 players, player 2 is followed by 0. DrawCard also calls it when a
        /// Stop or an empty chest ends a turn.
        /// </summary>
        public void Pass()
        {
            state.lastAction = GameAction.Pass;

            state.scores[state.currentPlayer] += state.currentScore;
            state.currentScore = 0;
            state.currentMultiplier = 1;

            state.playerChanged = true;
            state.currentPlayer++;
            state.currentPlayer %= playerCount;
            activePile.Clear();
        }

        /// <summary>
        /// The called method throws InvalidActionException when the player lacks the item; DrawCard
        /// also throws it once the game is finished.
        /// </summary>
        public void ExecuteAction(GameAction action)
        {
            switch (action)
            {
                case GameAction.Draw:
                    {
                        DrawCard();
                        break;
                    }
                case GameAction.Pass:
                    {
                        Pass();
                        break;
                    }
                case GameAction.Joker:
                    {
                        UseJoker();
                        break;
                    }
                case GameAction.Chest:
                    {
                        UseChest();
                        break;
                    }
                case GameAction.TimesTwo:
                    {
                        UseMultiplier();
                        break;
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// Banks what is left of the round and drops the deck and pile. Afterwards NextCard returns
        /// null, and DrawCard throws because finished is set.
        /// </summary>
        public void End()
        {
            state.scores[state.currentPlayer] += state.currentScore;
            state.currentScore = 0;
            state.currentMultiplier = 1;
            state.finished = true;
            deck?.Clear();
            deck = null;
            activePile?.Clear();
            activePile = null;
        }

        /// <summary>
        /// Hands out the state held by this instance, which the AI methods read to choose an
        /// action.
        /// </summary>
        public GameState GetState()
        {
            return state;
        }

    }

    /// <summary>
    /// Thrown when the current player asks for an item action they cannot take, or a draw is made
    /// after the game has finished.
    /// </summary>
    public class InvalidActionException : Exception
    {
        public InvalidActionException(string msg) : base(msg)
        {

        }
    }

}
