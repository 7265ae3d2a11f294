/*
 * Unit tests of the GameAI strategies. Each test feeds in a GameState built by State, with player
 * 0 to move, two seats and an empty hand. The Easy and Random tests fix the seed with
 * MainGame.SetSeed first. The Hard test wraps its calls in GameAI.Init and GameAI.Clear.
 */
using Main;
using Xunit;

namespace Greed.Tests
{
    public class AITests
    {
        /// <summary>Player 0 to play, two seats, nothing in hand.</summary>
        private static GameState State(ulong round = 0, uint multiplier = 1, ulong mine = 0, ulong theirs = 0) => new GameState
        {
            currentScore = round,
            currentMultiplier = multiplier,
            scores = new[] { mine, theirs },
            jokers = new uint[2],
            shields = new uint[2],
            timesTwoJokers = new uint[2],
            chestJokers = new Card[2],
            playerCount = 2,
        };

        [Fact]
        public void EasySpendsJokersFirst()
        {
            MainGame.SetSeed(1);
            var s = State(round: 10);
            // With only a times-two joker in hand Easy plays it, once a plain joker is added it
            // plays that instead, and with an empty hand it draws.
            s.timesTwoJokers[0] = 1;
            Assert.Equal(GameAction.TimesTwo, GameAI.EasyAI(s));
            s.jokers[0] = 1;
            Assert.Equal(GameAction.Joker, GameAI.EasyAI(s));
            Assert.Equal(GameAction.Draw, GameAI.EasyAI(State()));
        }

        [Fact]
        public void MediumBanksPastItsThresholdOrAfterAShield()
        {
            // At multiplier 4, a round of 100 is the last that Medium keeps drawing on and 101 the
            // first it banks, so these two calls pin that boundary.
            Assert.Equal(GameAction.Draw, GameAI.MediumAI(State(round: 100, multiplier: 4)));
            Assert.Equal(GameAction.Pass, GameAI.MediumAI(State(round: 101, multiplier: 4)));
            var s = State(round: 101, multiplier: 4);
            s.jokers[0] = 1;
            Assert.Equal(GameAction.Joker, GameAI.MediumAI(s));
            s = State(round: 5);
            // After a shield has been used, Medium banks even a round of 5.
            s.shieldUsed = true;
            Assert.Equal(GameAction.Pass, GameAI.MediumAI(s));
            s = State();
            s.timesTwoJokers[0] = 1;
            Assert.Equal(GameAction.TimesTwo, GameAI.MediumAI(s));
        }

        [Fact]
        public void HardBanksWhenAheadOrWhenBankingCatchesTheLeader()
        {
            GameAI.Init();
            // Ahead 50 to 10, Hard draws on 20 and banks on 21. Behind 10 to 50, it draws on 39
            // and banks on 40, the round that brings it level with the leader (10 + 40 = 50).
            Assert.Equal(GameAction.Draw, GameAI.HardAI(State(round: 20, mine: 50, theirs: 10)));
            Assert.Equal(GameAction.Pass, GameAI.HardAI(State(round: 21, mine: 50, theirs: 10)));
            Assert.Equal(GameAction.Draw, GameAI.HardAI(State(round: 39, mine: 10, theirs: 50)));
            var s = State(round: 40, mine: 10, theirs: 50);
            Assert.Equal(GameAction.Pass, GameAI.HardAI(s));
            s.jokers[0] = 1;
            Assert.Equal(GameAction.Joker, GameAI.HardAI(s));

            s = State();
            // A chest joker with state 1 is played at once on an empty round, and one with default
            // state is played on a round of 200 at multiplier 8.
            s.chestJokers[0] = new Card { type = CardType.JokerChest, state = 1 };
            Assert.Equal(GameAction.Chest, GameAI.HardAI(s));
            s = State(round: 200, multiplier: 8, mine: 50);
            s.chestJokers[0] = new Card { type = CardType.JokerChest };
            Assert.Equal(GameAction.Chest, GameAI.HardAI(s));
            // A new round below the stored chest score keeps drawing.
            Assert.Equal(GameAction.Draw, GameAI.HardAI(State(round: 10, mine: 50)));
            // This pairs with the Init above, so later HardAI calls start from the same state.
            GameAI.Clear();
        }

        [Fact]
        public void RandomNeverPassesWithNothingToBank()
        {
            MainGame.SetSeed(5);
            var s = State();
            s.deckState = 4;
            // With no round to bank, all 200 seeded calls must draw; with a round of 10, at least
            // one of 200 must pass.
            for (int i = 0; i < 200; i++)
                Assert.Equal(GameAction.Draw, GameAI.RandomAI(s));
            s.currentScore = 10;
            bool passed = false;
            for (int i = 0; i < 200; i++)
                passed |= GameAI.RandomAI(s) == GameAction.Pass;
            Assert.True(passed);
        }
    }
}
