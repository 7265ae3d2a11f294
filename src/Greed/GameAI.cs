/*
 * Picks a GameAction for the current player from the GameState, which it only reads. There are
 * four strategies: EasyAI spends held items first, MediumAI banks past a threshold scaled by the
 * multiplier, RandomAI draws from a weighted list, and HardAI plays by whether it leads on banked
 * score. Only HardAI keeps anything between calls, in the memory dictionary. Init must therefore
 * run before HardAI is used, and Clear discards that dictionary, so Init is needed again
 * afterwards.
 */
using System;
using System.Collections.Generic;

namespace Greed
{
    public static class GameAI
    {
        /// <summary>
        /// Holds, per player under the key "ChestS" plus the player index, the round score HardAI
        /// last put into a chest; HardAI later uses it to raise the score it waits for before
        /// stopping.
        /// </summary>
        private static Dictionary<string, object> memory;
        public const int AI_TYPES = 4;

        public static void Init()
        {
            memory = new Dictionary<string, object>();
        }

        public static void Clear()
        {
            memory.Clear();
            memory = null;
        }

        /// <summary>
        /// Spends items as soon as any are held, even at a round score of 0: a banking joker first,
        /// then a multiplier joker. Otherwise it draws, and passes with a nonzero round score only
        /// when RNG.Next(10) returns 0.
        /// </summary>
        public static GameAction EasyAI(GameState state)
        {
            if (state.jokers[state.currentPlayer] > 0) {
                return GameAction.Joker;
            }
            else if(state.timesTwoJokers[state.currentPlayer] > 0) {
                return GameAction.TimesTwo;
            }
            else if (state.currentScore != 0 && Main.MainGame.RNG.Next(10) == 0) {
                return GameAction.Pass;
            }
            return GameAction.Draw;
        }

        /// <summary>
        /// Passes right after a shield has absorbed a card. It banks once the round score exceeds
        /// 25 times the multiplier, using a joker if held so the turn continues, else by passing.
        /// Example: multiplier 4 gives a threshold of 100, so a score of 101 banks.
        /// </summary>
        public static GameAction MediumAI(GameState state)
        {
            if (state.shieldUsed)
            {
                return GameAction.Pass;
            }
            if(state.currentScore > 25 * state.currentMultiplier) {
                if (state.jokers[state.currentPlayer] > 0) {
                    return GameAction.Joker;
                }
                return GameAction.Pass;
            }
            else if(state.timesTwoJokers[state.currentPlayer] > 0 && state.currentScore == 0) {
                return GameAction.TimesTwo;
            }
            return GameAction.Draw;

        }

        public static GameAction RandomAI(GameState state)
        {
            // Builds a weighted list of fifteen Draws and one Pass. It adds one more Pass per step
            // of deckState and one entry per kind of item held. Example: deckState 3 and no items
            // gives 15 Draws out of 19 entries.
            List<GameAction> actions = new List<GameAction>() { GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Draw, GameAction.Pass};

            for (int i = 0; i < state.deckState; i++)
            {
                actions.Add(GameAction.Pass);
            }

            if (state.jokers[state.currentPlayer] > 0) {
                actions.Add(GameAction.Joker);
            }
            if(state.chestJokers[state.currentPlayer] != null) {
                actions.Add(GameAction.Chest);
            }
            if (state.timesTwoJokers[state.currentPlayer] > 0) {
                actions.Add(GameAction.TimesTwo);
            }
            GameAction action = actions[Main.MainGame.RNG.Next(actions.Count)];
            actions.Clear();

            // A Pass with nothing scored would bank nothing, so it is turned into a Draw.
            if (action == GameAction.Pass && state.currentScore == 0)
            {
                return GameAction.Draw;
            }
            return action;
        }

        public static GameAction HardAI(GameState state)
        {

            // Finds the top banked score among all players; the current player counts as leading
            // when no one is strictly above them, so ties count as leading.
            ulong score = state.scores[state.currentPlayer];
            ulong highestScore = score;

            for (int i = 0; i < state.scores.Length;i++)
            {
                if (state.scores[i] > highestScore) {
                    highestScore = state.scores[i];
                }
            }

            // At round start it plays a multiplier joker first, then opens a filled chest (state
            // 1), whose stored score then starts the round.
            if (state.currentScore == 0)
            {
                if(state.timesTwoJokers[state.currentPlayer] > 0)
                {
                    return GameAction.TimesTwo;
                }
                if(state.chestJokers[state.currentPlayer] != null && state.chestJokers[state.currentPlayer].state == 1)
                {
                    return GameAction.Chest;
                }
            }

            ulong chestScore = 0;

            if (memory.ContainsKey($"ChestS{state.currentPlayer}"))
            {
                chestScore = (ulong)memory[$"ChestS{state.currentPlayer}"];
            }

            // While leading, it stops once the round score beats the remembered chest score by
            // more than 20 times the multiplier. Example: multiplier 8 and no memory gives 160, so
            // a score of 161 stops.
            if (highestScore == score)
            {
                // Compared as a sum, since ulong subtraction would wrap when the round score has
                // fallen below the stored chest score.
                if(state.currentScore > chestScore + 20 * state.currentMultiplier)
                {
                    // This happens late in the deck (deckState at most 3), with a multiplier above
                    // 4 and an empty held chest (state 0). The score is then put into the chest
                    // instead of being banked, and remembered as the new bar.
                    if(state.deckState <= 3 && state.currentMultiplier > 4 && state.chestJokers[state.currentPlayer] != null && state.chestJokers[state.currentPlayer].state == 0)
                    {
                        memory[$"ChestS{state.currentPlayer}"] = state.currentScore;
                        return GameAction.Chest;
                    }else
                    {
                        memory.Remove($"ChestS{state.currentPlayer}");
                        return GameAction.Pass;
                    }
                }
                return GameAction.Draw;
            }else
            {
                // When trailing, it banks as soon as banking would reach the leader: with a joker
                // so the turn continues, else by passing, which also forgets the chest score.
                if(score + state.currentScore >= highestScore)
                {
                    if(state.jokers[state.currentPlayer] > 0)
                    {
                        return GameAction.Joker;
                    }
                    else
                    {
                        memory.Remove($"ChestS{state.currentPlayer}");
                        return GameAction.Pass;
                    }
                }
                return GameAction.Draw;
            }
        }

    }
}
