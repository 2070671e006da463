using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Plays back cards given in advance through OnPlayedCard: each selection takes the next card,
	/// and each action setup copies that card's recorded targets.
	/// </summary>
	public class AgentReplay : AgentEntity
	{
		private Queue<ActionData> m_CardsToPlay = new Queue<ActionData>();

		private Queue<ActionData> m_ActionsToSetup = new Queue<ActionData>();

		public AgentReplay(Player player) : base(player)
		{
		}

		public void OnPlayedCard(ActionData aCard)
		{
			m_CardsToPlay.Enqueue(aCard);
		}

		/// <summary>
		/// Stops early when no given card is left.
		/// </summary>
		public override void SelectCardToPlay(int numberOfCards)
		{
			for (int i = 0; i < numberOfCards && m_CardsToPlay.Count > 0; i++)
			{
				ActionData lCard = m_CardsToPlay.Dequeue();
				// The action phase asks no setup of a card draw (nor of a skipped turn).
				if (lCard.ActionType != EActionType.None && lCard.ActionType != EActionType.DrawCards)
				{
					m_ActionsToSetup.Enqueue(lCard);
				}
				RaiseOnCardSelected(TakeCardFromHand(lCard));
			}
		}

		/// <summary>
		/// The card of that type in the hand is played when there is one, so its visual follows;
		/// otherwise the given card itself.
		/// </summary>
		private ActionData TakeCardFromHand(ActionData aCard)
		{
			if (aCard.ActionType == EActionType.None || aCard.ActionType == EActionType.DrawCards || !m_player.Hand.HasCard(aCard.ActionType))
			{
				return aCard;
			}
			ActionData lHandCard = m_player.Hand.RemoveCard(m_player.Hand.GetCardID(aCard.ActionType));
			return lHandCard ?? aCard;
		}

		public override void SetupAction(GameAction action, Action callback)
		{
			if (m_ActionsToSetup.Count > 0)
			{
				ActionData lRecorded = m_ActionsToSetup.Dequeue();
				ActionData lData = action.Data;
				lData.TargetPosition = lRecorded.TargetPosition;
				lData.TargetCharacterPosition = lRecorded.TargetCharacterPosition;
				lData.TargetLoot = lRecorded.TargetLoot;
				lData.GiveAmulet = lRecorded.GiveAmulet;
				lData.TargetCharacters = new List<ECharacter>(lRecorded.TargetCharacters);
				// The controllers are not saved: the bandits are found again by their characters.
				lData.TargetControllers = lRecorded.TargetCharacters.Where(c => MonoSingleton<Game>.Instance.Logic.Desperados.ContainsKey(c)).Select(c => (BaseController)MonoSingleton<Game>.Instance.Logic.Desperados[c]).ToList();
			}
			callback();
		}

		public override void DiscardCards(int cardsToKeep, Action<List<ActionData>> callback)
		{
			callback(m_player.Hand.DiscardHand());
		}
	}
}
