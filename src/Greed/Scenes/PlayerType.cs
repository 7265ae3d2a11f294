namespace Greed.Scenes;

/// <summary>
/// Lists the kinds of player: four AI variants, a human, or online.
/// </summary>
public enum PlayerType
{
    EasyAI,
    NormalAI,
    HardAI,
    RandomAI,
    Human,
    Online
}
