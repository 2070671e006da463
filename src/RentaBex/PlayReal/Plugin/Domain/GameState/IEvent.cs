/*
 * Members each game event carries: a player's local id and a time.
 */
namespace RentaBex.PlayReal.Plugin.Domain.GameState
{
	public interface IEvent
	{
		int PlayerLocalID { get; set; }
		long Time { get; set; }
	}
}
