/*
 * Members every seat type carries: a local id and a name.
 */
namespace RentaBex.PlayReal.Plugin.Domain.Players
{
	public interface IPlayerSeat
	{
		int LocalId { get; set; }
		string Name { get; set; }
	}
}
