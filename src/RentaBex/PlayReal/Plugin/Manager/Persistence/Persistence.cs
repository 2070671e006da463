using System;
using System.Collections.Generic;
using com.zenmerix;
using com.zenmerix.@async;
using RentaBex.PlayReal.Plugin.Domain.GameConfiguration;

namespace RentaBex.PlayReal.Plugin.Manager.Persistence
{
	/// <summary>
	/// What the client keeps of its online session: who is connected, the game being joined or
	/// played, and which invited players accepted.
	/// </summary>
	[Serializable]
	public class Persistence
	{
		public Session Session;

		public Player ConnectedPlayer;

		public IGameDetails CurrentGameDetails;

		public GameType GameType = GameType.None;

		public List<int> InvitationAcceptedByPlayers = new List<int>();
	}
}
