/// <summary>
/// Phases of play; InputHandler routes each press by the current one.
/// </summary>
public enum GameStates
{
    GameLoading,
    Lobby,
    Playing,
    GameOver,
    Result
}
