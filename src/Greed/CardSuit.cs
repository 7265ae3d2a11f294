/*
 * Lists four card suits, numbered 0 to 3 in declared order.
 */
namespace Greed;

public enum CardSuit
{
    Club,
    Heart,
    Spade,
    Diamond
}
