/*
 * An interface with no members, used as a marker type.
 */
namespace RentaBex.PlayReal.Plugin.Logic.Engine
{
	public interface IGameEngine
	{
	}
}
