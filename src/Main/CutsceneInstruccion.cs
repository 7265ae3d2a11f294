namespace Main;

/// <summary>
/// Lists four cutscene instructions, implicitly numbered 0 to 3 in declared order.
/// </summary>
public enum CutsceneInstruccion
{
    WaitForFrame,
    Stop,
    Proceed,
    SendToLast,
}
