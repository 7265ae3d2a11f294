namespace Greed;

/// <summary>
/// Names twelve deck settings whose values rise in steps of two from 0, so Size at position five is
/// 0xa.
/// </summary>
public enum DeckAttribute
{
    Numbers = 0x0,
    Multipliers = 0x2, 
    Dividers = 0x4, 
    Stops = 0x6,
    Jokers = 0x8, 
    Size = 0xa,
    Chests = 0xc, 
    MultiplierType = 0xe, 
    DividerType = 0x10, 
    JokerType = 0x12, 
    Skips = 0x14, 
    AntiJokers = 0x16
};
