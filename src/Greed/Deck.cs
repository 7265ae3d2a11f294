/*
 * Deck builds and holds a pile of cards that are drawn in random order. Create decodes a packed
 * archetype, two bits per attribute, into a suit count, a number range and a count for each
 * special card type. It passes these to the constructor, which puts the number cards and the
 * special cards into one list. CreateArchetype packs attribute values into that format, and
 * SeparateArchetype unpacks them. Peek and Pop both read the card at a random index chosen in
 * advance, and Pop picks the next index after each removal.
 */
using System.Collections.Generic;

namespace Greed
{
    public class Deck
    {
        /// <summary>
        /// Size of the specialCards array used by the constructor and Create; index 0 is never
        /// filled or read, so the special types run from 1 to 12.
        /// </summary>
        private const int CARD_TYPES = 13;

        protected List<Card> cards;
        /// <summary>
        /// Card count right after construction, kept as a double so Fullness divides in floating
        /// point.
        /// </summary>
        private readonly double maxCards;

        /// <summary>
        /// Index of the card that Peek and Pop will return; it is chosen at random in the
        /// constructor and again after each Pop.
        /// </summary>
        private int nextCard;

        public Deck(uint suits, uint minNums, uint maxNums, uint[] specialCards)
        {
            cards = new List<Card>();

            uint n;
            // Adds one number card per suit for each number from minNums to maxNums inclusive: 4
            // suits over 1 to 10 gives 40 cards. Suits wrap with c % 4, so a sixth suit reuses
            // suit 1.
            for (n = minNums; n <= maxNums; n++)
            {
                for (int c = 0; c < suits; c++)
                    cards.Add(
                        new Card
                        {
                            suit = (CardSuit)(c % 4),
                            number = n,
                            type = CardType.Number,
                            visible = false
                        }
                        );
            }

            // Special cards cycle over at most four suits; the number cards above already used the
            // unclamped count.
            if (suits > 4)
                suits = 4;

            // specialCards needs at least CARD_TYPES entries; entry c says how many cards of
            // CardType c to add, each with number 0.
            for (int c = 1; c < CARD_TYPES; c++)
            {
                uint count = specialCards[c];
                for (n = 0; n < count; n++)
                    cards.Add(
                        new Card
                        {
                            suit = (CardSuit)(n % suits),
                            number = 0,
                            type = (CardType)c,
                            visible = false
                        }
                        );
            }

            maxCards = cards.Count;

            // Only the first draw position is picked here; the list itself is never shuffled.
            nextCard = Main.MainGame.RNG.Next(cards.Count);
        }

        public static uint CreateArchetype(params (DeckAttribute, AttributeValue)[] attributes)
        {
            uint ret = 0;
            // Each value is shifted to its attribute's bit offset and added, so attributes left
            // out stay 0. Listing one attribute twice adds the two values, which can carry into
            // the next field.
            foreach ((DeckAttribute attr, AttributeValue val) in attributes)
                ret += (uint)val << (int)attr;
            return ret;
        }
        /// <summary>
        /// Same packing for raw numbers; a value above 3 spills into the neighbouring attribute's
        /// bits.
        /// </summary>
        public static uint CreateArchetype(params (DeckAttribute, uint)[] attributes)
        {
            uint ret = 0;
            foreach ((DeckAttribute attr, uint val) in attributes)
                ret += val << (int)attr;
            return ret;
        }

        public static Dictionary<DeckAttribute, int> SeparateArchetype(uint archetype)
        {
            DeckAttribute[] attributes = (DeckAttribute[])System.Enum.GetValues(typeof(DeckAttribute)); // Get all attribute indicators

            Dictionary<DeckAttribute, int> finalDict = new Dictionary<DeckAttribute, int>();

            int index;
            int value;
            uint mask = 3;// 0000_0011
            // Mask 3, shifted to each attribute's offset, isolates its two bits, which are then
            // shifted back down to a value from 0 to 3: archetype 32 at offset 4 gives (32 & 48)
            // >>> 4 = 2.
            for (int i = 0; i < attributes.Length; i++)
            {
                index = (int)attributes[i];
                value = ((int)archetype & ((int)mask << index)) >>> index;

                finalDict[attributes[i]] = value;
            }

            return finalDict;
        }

        /// <summary>
        /// Creates a deck with a specific archetype.
        /// </summary>
        /// <param name="players">How many players are participating in the current game.</param>
        /// <param name="archetype">The features of the deck, two bits per attribute.</param>
        public static Deck Create(uint players, uint archetype)
        {
            int ind;
            int val;
            int typeVal;

            uint mask = 3; //  3u = 0000 0011

            uint[] specialCards = new uint[CARD_TYPES];

            // Each attribute is decoded as in SeparateArchetype and used to index a four-entry
            // table, so any value from 0 to 3 is valid. With 3 players, Size 0 gives 6 suits, 1
            // gives 3, 2 gives 12 and 3 gives a single suit.
            ind = (int)DeckAttribute.Size; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            uint howManySuits = new uint[] { players * 2, players, players * 4, 1 }[val];

            ind = (int)DeckAttribute.Numbers; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            // Numbers picks the range: values 0 and 3 give 1 to 10, 1 gives 1 to 5 and 2 gives 6
            // to 10.
            uint numbers =
                      new uint[] { 1,  1,  6,  1 }[val];
            uint neededForFilling =
                      new uint[] { 10, 5,  10, 10 }[val];

            // Halved ranges double the suits so the number-card count matches the full range: 4
            // suits over 1 to 10 and 8 suits over 6 to 10 both give 40 cards.
            if (val == 1 || val == 2)
                howManySuits *= 2;

            // The MultiplierType bits choose which operator cards appear; the Multipliers bits
            // choose how many, both scaled by player count.
            ind = (int)DeckAttribute.MultiplierType; typeVal = ((int)archetype & ((int)mask << ind)) >>> ind;
            ind = (int)DeckAttribute.Multipliers; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            // Type 1 adds both TimesTwo and TimesFour, type 2 adds only TimesFour, and types 0 and
            // 3 add only TimesTwo. Multipliers value 3 selects 0 from every table, so there are no
            // multipliers; with 2 players and value 0, the default type adds 8 TimesTwo.
            switch (typeVal)
            {
                case 1 /* Low */: 
                    specialCards[(int)CardType.TimesTwo]         = new uint[] { 2, 1, 4, 0 }[val] * players;
                    specialCards[(int)CardType.TimesFour]        = new uint[] { 2, 1, 3, 0 }[val] * players;
                    break;
                case 2 /* High */ :
                    specialCards[(int)CardType.TimesFour]        = new uint[] { 4, 2, 6, 0 }[val] * players;
                    break;
                default :
                    specialCards[(int)CardType.TimesTwo]         = new uint[] { 4, 2, 8, 0 }[val] * players; 
                    break;
            }

            ind = (int)DeckAttribute.Stops; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            // Here too value 3 means none: values 0 to 3 give 4, 2, 8 or 0 stops per player.
            specialCards[(int)CardType.Stop]                     = new uint[] { 4, 2, 8, 0 }[val] * players;

            ind = (int)DeckAttribute.DividerType; typeVal = ((int)archetype & ((int)mask << ind)) >>> ind;
            ind = (int)DeckAttribute.Dividers; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            // Same scheme as the multipliers: type 1 mixes DivideTwo and DivideFour, type 2 adds
            // only DivideFour, and the other types add only DivideTwo.
            switch (typeVal)
            {
                case 1: 
                    specialCards[(int)CardType.DivideTwo]        = new uint[] { 2, 1, 4, 0 }[val] * players;
                    specialCards[(int)CardType.DivideFour]       = new uint[] { 2, 1, 3, 0 }[val] * players;
                    break;
                case 2:
                    specialCards[(int)CardType.DivideFour]       = new uint[] { 4, 2, 6, 0 }[val] * players;
                    break;
                default:
                    specialCards[(int)CardType.DivideTwo]        = new uint[] { 4, 2, 8, 0 }[val] * players;
                    break;
            }

            ind = (int)DeckAttribute.JokerType; typeVal = ((int)archetype & ((int)mask << ind)) >>> ind;
            ind = (int)DeckAttribute.Jokers; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            // JokerType picks exactly one card type; the count table is shared, so Jokers value 3
            // removes them whatever type is chosen.
            switch (typeVal)
            {
                case 1:
                    specialCards[(int)CardType.JokerChest]       = new uint[] { 2, 1, 4, 0 }[val] * players;
                    break;
                case 2:
                    specialCards[(int)CardType.Shield]           = new uint[] { 2, 1, 4, 0 }[val] * players;
                    break;
                case 3:
                    specialCards[(int)CardType.JokerMultiplier]  = new uint[] { 2, 1, 4, 0 }[val] * players;
                    break;
                default:
                    specialCards[(int)CardType.Joker]            = new uint[] { 2, 1, 4, 0 }[val] * players;
                    break;
            }

            ind = (int)DeckAttribute.Chests; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            // Unlike the tables above, value 0 here gives none, so an archetype of 0 has no
            // chests, skips or anti-jokers; values 1 to 3 give 2, 1 or 4 per player.
            specialCards[(int)CardType.Chest]                    = new uint[] { 0, 2, 1, 4 }[val] * players;

            ind = (int)DeckAttribute.Skips; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            specialCards[(int)CardType.Skip]                     = new uint[] { 0, 2, 1, 4 }[val] * players;

            ind = (int)DeckAttribute.AntiJokers; val = ((int)archetype & ((int)mask << ind)) >>> ind;
            specialCards[(int)CardType.AntiJoker]                = new uint[] { 0, 2, 1, 4 }[val] * players;

            // neededForFilling is passed as maxNums, the top of the number range.
            return new
                Deck
                (
                     howManySuits,
                     numbers,
                     neededForFilling,
                     specialCards
                );
        }

        public void Clear()
        {
            // The deck must not be used after Clear: once cards is null, every other instance
            // member throws.
            cards.Clear(); // Also sets logical length to 0
            cards = null; // Set to null just in case
        }

        /// <summary>
        /// Cards left relative to the starting count: 30 of 60 gives 0.5, and Push can take it
        /// above 1.
        /// </summary>
        public double Fullness => cards.Count / maxCards;
        public int Count() => cards.Count;

        /// <summary>
        /// Pushed cards are appended at the end, so nextCard still points at the same card.
        /// </summary>
        public void Push(params Card[] cards) => this.cards.AddRange(cards);

        /// <summary>
        /// Returns a copy so callers cannot change the card held in the deck; it throws if the deck
        /// is empty.
        /// </summary>
        public Card Peek() => cards[nextCard].Copy();

        public Card Pop()
        {
            Card c = cards[nextCard];
            // The drawn card is hidden before it leaves the deck, whatever its visible flag was.
            c.visible = false;
            cards.Remove(c);
            // A new index is drawn from the remaining cards, so Peek calls made before this Pop
            // all see the same card.
            nextCard = Main.MainGame.RNG.Next(cards.Count);
            return c;
        }
    }
}
