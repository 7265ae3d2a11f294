/*
 * DeckArchetypes lists the named deck presets, each a display name paired with a packed archetype
 * value from Deck.CreateArchetype. InitArchetypes must run before DeckNames or DeckValues are
 * read. It copies the names and values into two parallel arrays, so DeckNames[i] labels
 * DeckValues[i], and CustomDeck is the index of the last preset.
 */
using Greed_Source.Properties;

namespace Greed
{
    public static class DeckArchetypes
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new array and reads each Strings name again.
        /// Any attribute not listed keeps value 0, which in Deck.Create selects the first entry of
        /// its table; the standard entry is 0 in every field. The custom entry's 3 sets only the
        /// two lowest bits, which belong to whichever attribute has offset 0. The order here fixes
        /// the indices in DeckNames and DeckValues, and the custom entry must stay last for
        /// CustomDeck to point at it.
        /// </summary>
        private static (string, uint)[] Decks =>
            new (string, uint)[]
        {
            (Strings.Deck_Standard,     0),
            (Strings.Deck_Short,        Deck.CreateArchetype((DeckAttribute.Size, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Numbers, AttributeValue.EX_Low),
                                                             (DeckAttribute.Multipliers, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Stops, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Dividers, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Jokers, AttributeValue.EX_Regular))        ),
            (Strings.Deck_HighNumbers,  Deck.CreateArchetype((DeckAttribute.Numbers, AttributeValue.EX_Low),
                                                             (DeckAttribute.Multipliers, AttributeValue.EX_Low),
                                                             (DeckAttribute.MultiplierType, AttributeValue.EX_Low),
                                                             (DeckAttribute.Dividers, AttributeValue.EX_High),
                                                             (DeckAttribute.Stops, AttributeValue.EX_High),
                                                             (DeckAttribute.Jokers, AttributeValue.EX_Low),
                                                             (DeckAttribute.JokerType, AttributeValue.EX_High),
                                                             (DeckAttribute.Skips, AttributeValue.EX_High))            ),
            (Strings.Deck_Peace,        Deck.CreateArchetype((DeckAttribute.Multipliers, AttributeValue.EX_High),
                                                             (DeckAttribute.Dividers, AttributeValue.EX_High),
                                                             (DeckAttribute.Stops, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Jokers, AttributeValue.EX_Regular),
                                                             (DeckAttribute.JokerType, AttributeValue.EX_Low))         ),
            (Strings.Deck_Security,     Deck.CreateArchetype((DeckAttribute.Multipliers, AttributeValue.EX_Low),
                                                             (DeckAttribute.MultiplierType, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Dividers, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Stops, AttributeValue.EX_High),
                                                             (DeckAttribute.Jokers, AttributeValue.EX_Low),
                                                             (DeckAttribute.JokerType, AttributeValue.EX_Low),
                                                             (DeckAttribute.Chests, AttributeValue.EX_High),
                                                             (DeckAttribute.Skips, AttributeValue.EX_High),
                                                             (DeckAttribute.AntiJokers, AttributeValue.EX_High))       ),
            (Strings.Deck_Storage,      Deck.CreateArchetype((DeckAttribute.MultiplierType, AttributeValue.EX_Regular),
                                                             (DeckAttribute.DividerType, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Jokers, AttributeValue.EX_Low),
                                                             (DeckAttribute.JokerType, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Chests, AttributeValue.EX_High),
                                                             (DeckAttribute.AntiJokers, AttributeValue.EX_High))       ),
            (Strings.Deck_Chaotic,      Deck.CreateArchetype((DeckAttribute.Numbers, AttributeValue.EX_Low),
                                                             (DeckAttribute.Multipliers, AttributeValue.EX_Low),
                                                             (DeckAttribute.MultiplierType, AttributeValue.EX_Regular),
                                                             (DeckAttribute.Dividers, AttributeValue.EX_High),
                                                             (DeckAttribute.Stops, AttributeValue.EX_Low),
                                                             (DeckAttribute.Jokers, AttributeValue.EX_Low),
                                                             (DeckAttribute.JokerType, AttributeValue.EX_High),
                                                             (DeckAttribute.AntiJokers, AttributeValue.EX_High))       ),
            (Strings.Deck_StandardPlus, Deck.CreateArchetype((DeckAttribute.MultiplierType, AttributeValue.EX_Regular),
                                                             (DeckAttribute.DividerType, AttributeValue.EX_Regular),
                                                             (DeckAttribute.JokerType, AttributeValue.EX_Low),
                                                             (DeckAttribute.Skips, AttributeValue.EX_Regular),
                                                             (DeckAttribute.AntiJokers, AttributeValue.EX_Low))        ),
            (Strings.Deck_Custom,       3)
        };

        /// <summary>
        /// Null until InitArchetypes runs; it is indexed in the same order as Decks.
        /// </summary>
        public static string[] DeckNames { get; private set; }
        /// <summary>
        /// One packed archetype per preset, in the form that Deck.Create and Deck.SeparateArchetype
        /// read.
        /// </summary>
        public static uint[] DeckValues { get; private set; }
        /// <summary>
        /// Computed once from the array length: with nine presets it is 8, the custom entry.
        /// </summary>
        public static readonly int CustomDeck = Decks.Length - 1;

        public static void InitArchetypes()
        {
            // Both arrays are filled as locals and assigned to the properties only when complete,
            // so neither property points at a half-filled array.
            string[] deckNames = new string[Decks.Length];
            uint[] deckValues = new uint[Decks.Length];
            // Each Decks access below rebuilds the whole array; every build holds the same
            // entries, so the indices stay aligned.
            for (int i = 0; i < Decks.Length; i++)
            {
                deckNames[i] = Decks[i].Item1;
                deckValues[i] = Decks[i].Item2;
            }
            // Calling InitArchetypes again replaces both arrays with new ones.
            DeckValues = deckValues;
            DeckNames = deckNames;
        }
    }
}
