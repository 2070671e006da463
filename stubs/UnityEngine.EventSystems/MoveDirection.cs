// Stand-in for Unity's UnityEngine.EventSystems.MoveDirection (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left = 0,
		Up = 1,
		Right = 2,
		Down = 3,
		None = 4
	}
}
