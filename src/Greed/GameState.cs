/*
 * Holds one snapshot of a game: arrays such as scores and jokers, plus the current player, score
 * and multiplier. Copying this struct copies only the array references, so copies share those
 * arrays.
 */
using Greed.Scenes;

namespace Greed;

public struct GameState
{
    public bool finished, playerChanged, shieldUsed;
    
    public Card lastCard;
    public GameAction lastAction;
    
    public ulong[] scores;
    public uint[] jokers, shields, timesTwoJokers;
    public Card[] chestJokers;
    public ulong currentScore;

    public uint currentPlayer, currentMultiplier;

    public int deckState;
    public uint playerCount; 
}
