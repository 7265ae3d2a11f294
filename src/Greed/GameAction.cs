namespace Greed;

/// <summary>
/// Lists five actions, numbered 0 to 4; GameState.lastAction holds one.
/// </summary>
public enum GameAction
{
    Draw, 
    Pass, 
    Joker, 
    Chest, 
    TimesTwo
};
