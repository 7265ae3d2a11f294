/*
 * Unit tests of GameInstance and Deck on a rigged deck. xUnit builds a new RulesTests for each
 * test, so each starts from a fresh two-player game with twenty number cards of 1 pushed on. Draw
 * pushes the wanted card and points the deck's draw index at it. This lets every test lay out the
 * exact sequence of cards it needs and check the GameState after each draw. The last tests check
 * the deck that Create builds from an archetype and that SeparateArchetype reads an archetype
 * back.
 */
using System.Collections.Generic;
using System.Reflection;
using Main;
using Xunit;

namespace Greed.Tests
{
    public class RulesTests
    {
        private readonly Deck deck;
        private readonly GameInstance game;

        /// <summary>Two players and a deck of twenty filler numbers that the tests draw past.</summary>
        public RulesTests()
        {
            MainGame.SetSeed(7);
            deck = new Deck(1, 1, 0, new uint[13]);
            for (int i = 0; i < 20; i++)
                deck.Push(new Card { type = CardType.Number, number = 1 });
            game = new GameInstance(2, deck);
        }

        private static Card C(CardType type, uint number = 0) => new Card { type = type, number = number };

        /// <summary>Puts card on the deck as the next draw and draws it; null draws the deck's last card.</summary>
        private GameState Draw(Card card)
        {
            if (card != null)
                deck.Push(card);
            // Push adds at the end, so Count() - 1 is the index of the card just pushed, or of the
            // deck's last card when none was pushed.
            typeof(Deck).GetField("nextCard", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(deck, deck.Count() - 1);
            game.DrawCard();
            return game.GetState();
        }

        [Fact]
        public void NumbersScoreTimesTheMultiplierAndDividersCutTheRound()
        {
            Draw(C(CardType.TimesTwo));
            // Times two then a 7 scores 7 × 2 = 14, halving gives 7, and a quarter of 7 rounds
            // down to 1.
            Assert.Equal(14ul, Draw(C(CardType.Number, 7)).currentScore);
            Assert.Equal(7ul, Draw(C(CardType.DivideTwo)).currentScore);
            Assert.Equal(1ul, Draw(C(CardType.DivideFour)).currentScore);
        }

        [Fact]
        public void TheMultiplierIsCappedAt4096()
        {
            // Five times-four cards take the multiplier from 1 to 4^5 = 1024.
            for (int i = 0; i < 5; i++)
                Draw(C(CardType.TimesFour));
            Assert.Equal(1024u, game.GetState().currentMultiplier);
            Assert.Equal(2048u, Draw(C(CardType.TimesTwo)).currentMultiplier);
            Assert.Equal(8192u, Draw(C(CardType.TimesFour)).currentMultiplier);
            Assert.Equal(4096u, Draw(C(CardType.TimesTwo)).currentMultiplier);
        }

        [Fact]
        public void AStopTakesTheRoundAndTheTurnUnlessAShieldTakesIt()
        {
            Assert.Equal(0u, Draw(C(CardType.Stop)).currentPlayer);

            // The shield takes the Stop: the 9 stays in the round, the shield leaves the hand and
            // player 0 keeps the turn.
            Draw(C(CardType.Shield));
            Draw(C(CardType.Number, 9));
            var s = Draw(C(CardType.Stop));
            Assert.True(s.shieldUsed);
            Assert.Equal((9ul, 0u, 0u), (s.currentScore, s.shields[0], s.currentPlayer));

            // With no shield left, the Stop loses the 9 without banking it and hands the turn to
            // player 1.
            s = Draw(C(CardType.Stop));
            Assert.Equal((0ul, 1u, 0ul, GameAction.Draw, true), (s.currentScore, s.currentPlayer, s.scores[0], s.lastAction, s.playerChanged));
        }

        [Fact]
        public void ASkipPassesTheTurnWithoutBankingAndResetsTheMultiplier()
        {
            Draw(C(CardType.TimesTwo));
            Draw(C(CardType.Number, 5));
            // The round of 10 (5 × 2) is lost, not banked, and the multiplier goes back to 1 for
            // player 1.
            var s = Draw(C(CardType.Skip));
            Assert.Equal((0ul, 0ul, 1u, 1u, true), (s.currentScore, s.scores[0], s.currentPlayer, s.currentMultiplier, s.playerChanged));
        }

        [Fact]
        public void AChestTakesTheRoundBackIntoTheDeckAndPaysWhoeverDrawsItAgain()
        {
            var chest = C(CardType.Chest);
            // A chest drawn on an empty round leaves the turn with player 0.
            Draw(C(CardType.Chest));
            Assert.Equal(0u, game.GetState().currentPlayer);

            Draw(C(CardType.TimesTwo));
            Draw(C(CardType.Number, 6));
            int before = deck.Count();
            // The chest stores the round of 12 and the multiplier 2 in number and extra. It goes
            // back into the deck, which grows by one card, and player 0's turn ends.
            var s = Draw(chest);
            Assert.Equal((1u, 12u, 2u), (chest.state, chest.number, chest.extra));
            Assert.Equal((0ul, 1u, 1u), (s.currentScore, s.currentPlayer, s.currentMultiplier));
            Assert.Equal(before + 1, deck.Count());

            // The chest is now the deck's last card, so drawing it gives player 1 its 12 as the
            // round at multiplier 2 and moves its state to 2.
            s = Draw(null);
            Assert.Equal((2u, 12ul, 2u, 1u), (chest.state, s.currentScore, s.currentMultiplier, s.currentPlayer));
        }

        [Fact]
        public void JokersGoToTheHandAndAnAntiJokerTakesOneOfEach()
        {
            var chestJoker = C(CardType.JokerChest);
            Draw(C(CardType.Joker));
            Draw(C(CardType.Joker));
            Draw(C(CardType.Shield));
            Draw(C(CardType.JokerMultiplier));
            Draw(chestJoker);
            // A second chest joker leaves the first in the slot, and the assert compares that slot
            // with the first one by reference.
            var s = Draw(C(CardType.JokerChest));
            Assert.Equal((2u, 1u, 1u, chestJoker), (s.jokers[0], s.shields[0], s.timesTwoJokers[0], s.chestJokers[0]));

            // The anti-joker takes one of each kind: jokers go from 2 to 1, and the shield,
            // times-two joker and chest joker are gone.
            s = Draw(C(CardType.AntiJoker));
            Assert.Equal((1u, 0u, 0u, (Card)null), (s.jokers[0], s.shields[0], s.timesTwoJokers[0], s.chestJokers[0]));
        }

        [Fact]
        public void ActionsNeedTheirJokersAndPassBanksTheRound()
        {
            // With an empty hand, each joker action throws.
            Assert.Throws<InvalidActionException>(() => game.UseJoker());
            Assert.Throws<InvalidActionException>(() => game.UseChest());
            Assert.Throws<InvalidActionException>(() => game.UseMultiplier());

            Draw(C(CardType.Joker));
            Draw(C(CardType.JokerMultiplier));
            Draw(C(CardType.Number, 4));
            // The joker banks the round of 4 and keeps the turn with player 0.
            game.UseJoker();
            var s = game.GetState();
            Assert.Equal((4ul, 0ul, 0u), (s.scores[0], s.currentScore, s.currentPlayer));
            // The multiplier joker doubles the next 5 to 10, so passing banks 4 + 10 = 14 and
            // resets the multiplier for player 1.
            game.UseMultiplier();
            Draw(C(CardType.Number, 5));
            game.ExecuteAction(GameAction.Pass);
            s = game.GetState();
            Assert.Equal((14ul, 1u, 1u, true), (s.scores[0], s.currentPlayer, s.currentMultiplier, s.playerChanged));
        }

        [Fact]
        public void AChestJokerStoresTheRoundThenPaysItOut()
        {
            var chestJoker = C(CardType.JokerChest);
            Draw(chestJoker);
            Draw(C(CardType.TimesTwo));
            Draw(C(CardType.Number, 8));
            // Using the chest joker stores the round of 16 (8 × 2) with multiplier 2 and ends
            // player 0's turn.
            game.UseChest();
            var s = game.GetState();
            Assert.Equal((1u, 16u, 2u), (chestJoker.state, chestJoker.number, chestJoker.extra));
            Assert.Equal((0ul, 1u, 1u), (s.currentScore, s.currentPlayer, s.currentMultiplier));

            // Player 1 passes on an empty round. The second use then pays out 16 at multiplier 2
            // to player 0 and takes the chest joker from the hand.
            game.Pass();
            game.UseChest();
            s = game.GetState();
            Assert.Equal((16ul, 2u, 2u, (Card)null), (s.currentScore, s.currentMultiplier, chestJoker.state, s.chestJokers[0]));
        }

        [Fact]
        public void DrawingTheLastCardEndsTheGameBankingTheRound()
        {
            var last = new GameInstance(2, new Deck(1, 6, 6, new uint[13]));
            // This deck is expected to end after one draw, which banks 6 to player 0 and leaves no
            // next card.
            last.DrawCard();
            var s = last.GetState();
            Assert.Equal((true, 6ul, 0ul), (s.finished, s.scores[0], s.currentScore));
            Assert.Null(last.NextCard());
            Assert.Throws<InvalidActionException>(() => last.DrawCard());
        }

        private static Dictionary<CardType, int> Count(Deck d)
        {
            // This drains the deck, checks that each Peek shows the card that Pop then returns,
            // and counts the cards by type.
            var counts = new Dictionary<CardType, int>();
            while (d.Count() > 0)
            {
                var peeked = d.Peek();
                var card = d.Pop();
                Assert.Equal((peeked.type, peeked.number, peeked.suit), (card.type, card.number, card.suit));
                counts[card.type] = counts.GetValueOrDefault(card.type) + 1;
            }
            return counts;
        }

        [Fact]
        public void DeckCreateDealsWhatTheArchetypeAsksForEachPlayer()
        {
            // Archetype 0 with two players gives 68 cards, and the packed archetype below with
            // three players gives 81.
            MainGame.SetSeed(3);
            Assert.Equal(new Dictionary<CardType, int>
            {
                [CardType.Number] = 40, [CardType.TimesTwo] = 8, [CardType.DivideTwo] = 8, [CardType.Stop] = 8, [CardType.Joker] = 4
            }, Count(Deck.Create(2, 0)));

            uint archetype = Deck.CreateArchetype((DeckAttribute.Size, AttributeValue.EX_Regular), (DeckAttribute.MultiplierType, AttributeValue.EX_Regular),
                (DeckAttribute.DividerType, AttributeValue.EX_Low), (DeckAttribute.JokerType, AttributeValue.J_Mult), (DeckAttribute.Stops, AttributeValue.EX_High),
                (DeckAttribute.Chests, AttributeValue.EX_Regular), (DeckAttribute.Skips, AttributeValue.EX_Low), (DeckAttribute.AntiJokers, AttributeValue.EX_High));
            Assert.Equal(new Dictionary<CardType, int>
            {
                [CardType.Number] = 30, [CardType.TimesTwo] = 6, [CardType.TimesFour] = 6, [CardType.DivideFour] = 12,
                [CardType.JokerMultiplier] = 6, [CardType.Chest] = 6, [CardType.Skip] = 3, [CardType.AntiJoker] = 12
            }, Count(Deck.Create(3, archetype)));
        }

        [Fact]
        public void SeparateArchetypeReadsBackWhatCreateArchetypePacked()
        {
            uint archetype = Deck.CreateArchetype((DeckAttribute.Numbers, 2u), (DeckAttribute.Jokers, 3u), (DeckAttribute.AntiJokers, 1u));
            var values = Deck.SeparateArchetype(archetype);
            // SeparateArchetype reports twelve attributes, and those that were never packed, such
            // as Size, read back as 0.
            Assert.Equal(12, values.Count);
            Assert.Equal((2, 3, 1, 0), (values[DeckAttribute.Numbers], values[DeckAttribute.Jokers], values[DeckAttribute.AntiJokers], values[DeckAttribute.Size]));
        }
    }
}
