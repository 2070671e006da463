using System;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Stands for a player on another device: its cards and action choices come from the network.
	/// </summary>
	public class AgentOnline : AgentEntity
	{
		public AgentOnline(Player player) : base(player)
		{
		}

		public override void SelectCardToPlay(int numberOfCards)
		{
			throw new NotImplementedException();
		}

		public override void SetupAction(GameAction action, Action callback)
		{
			throw new NotImplementedException();
		}

		public override void DiscardCards(int cardsToKeep, Action<List<ActionData>> callback)
		{
			callback(m_player.Hand.DiscardHand());
		}
	}
}
