namespace Greed;

/// <summary>
/// Lists fourteen kinds of card, numbered implicitly from 0 in declared order.
/// </summary>
public enum CardType
{
    Number, 
    Stop, 
    TimesTwo, 
    TimesFour, 
    DivideTwo, 
    DivideFour, 
    Joker, 
    Chest, 
    Skip, 
    AntiJoker, 
    JokerChest, 
    Shield, 
    JokerMultiplier, 
    Icon
}
