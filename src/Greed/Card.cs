/*
 * Card is a mutable record of suit, type, three numeric fields and visibility, with factories for
 * a random number card and an icon card and a copy of every field.
 */
namespace Greed
{
    public class Card
    {
        public CardSuit suit;
        public CardType type;
        public uint number, state, extra;
        public bool visible;

        public static Card RandomNumber(bool isVisible = true)
        {
            // Next(4) gives suits 0 to 3, and 1 + Next(10) gives numbers 1 to 10.
            return new Card
            {
                suit = (CardSuit)Main.MainGame.RNG.Next(4),
                type = CardType.Number,
                state = 0,
                extra = 0,
                number = (uint)(1 + Main.MainGame.RNG.Next(10)),
                visible = isVisible
            };
        }

        public static Card Icon(bool isVisible, int texX, int texY)
        {
            // For icons, number holds a flat texture-sheet cell index: texX 2 and texY 1 on a
            // sheet with 8 columns gives 10.
            return new Card
            {
                suit = CardSuit.Club,
                type = CardType.Icon,
                state = 0,
                extra = 0,
                number = (uint)(texX + Main.TextureFiles.Cards.columns * texY),
                visible = isVisible
            };
        }

        public Card Copy()
        {
            return new Card()
            {
                suit = suit,
                type = type,
                state = state,
                extra = extra,
                number = number,
                visible = visible
            };
        }
    }
}
