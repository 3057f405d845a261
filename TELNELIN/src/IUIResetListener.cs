/// <summary>
/// UI parts that return to their first-launch state when the player restarts the game.
/// </summary>
public interface IUIResetListener
{
    void OnResetToStart();
}
