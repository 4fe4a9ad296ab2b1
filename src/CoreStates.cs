/// <summary>
/// The core states, in the order of CoreStateMachine's state list; None is never an index.
/// </summary>
public enum CoreStates
{
    MainMenu,
    Workshop,
    Arena,
    Victory,
    Defeat,
    InitialScreen,
    None
}
