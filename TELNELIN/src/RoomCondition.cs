/// <summary>
/// Passes while the current room's name matches RoomName exactly, using an ordinal, case-sensitive
/// string comparison.
/// </summary>
[System.Serializable]
public class RoomCondition : Conditional
{
	[UnityEngine.SerializeField]
	public string RoomName = "<none";

	public RoomCondition(string _roomName = "<none>")
	{
		RoomName = _roomName;
	}

	public override bool Compare()
	{
		return World.instance.currentRoom.name == RoomName;
	}
}
