/// <summary>
/// Components under a room that follow its life: preload, enter, exit, cleanup.
/// </summary>
public interface IRoomStateListener
{
    void OnPreLoad(Room room);
    void OnEnter(Room room);
    void OnExit(Room room);
    void OnCleanup(Room room);
}
