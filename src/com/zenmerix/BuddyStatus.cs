/*
 * Plain enum, not a ProtoBuf contract; its default value is None.
 */
namespace com.zenmerix
{
	public enum BuddyStatus
	{
		None,
		Friend,
		Ignored
	}
}
