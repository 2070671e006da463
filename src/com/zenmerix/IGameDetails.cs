/*
 * Interface for game details: a game id, the list of players and a configuration.
 */
using System.Collections.Generic;
using com.zenmerix.@async;

namespace com.zenmerix
{
	public interface IGameDetails
	{
		long game_id { get; set; }
		List<Player> players { get; set; }
		GameConfiguration configuration { get; set; }
	}
}
