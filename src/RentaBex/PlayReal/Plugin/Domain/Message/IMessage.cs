/*
 * Marker type for game messages; it declares no members.
 */
namespace RentaBex.PlayReal.Plugin.Domain.Message
{
	public interface IMessage
	{
	}
}
