using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;
using com.garrarel.coltexpress.templates.Card;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The player used in games: an agent picked by intelligence level chooses its cards, and each
	/// chosen card is played on the HUD.
	/// </summary>
	public class PlayerEntity : Player
	{
		private const int DRAW_CARDS_COUNT = 3;

		private EPlayerIntelligenceLevel m_IntelligenceLevel;

		private bool m_IsSelectingCards;

		public AgentEntity Agent { get; private set; }

		/// <summary>
		/// Setting another level swaps the agent.
		/// </summary>
		public override EPlayerIntelligenceLevel IntelligenceLevel
		{
			get { return m_IntelligenceLevel; }
			set
			{
				if (m_IntelligenceLevel != value)
				{
					SwapAgent(value);
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();
			OnCardSelected += OnTurnCardsSelected;
		}

		protected override void OnDestroy()
		{
			OnCardSelected -= OnTurnCardsSelected;
			ReleaseAgent();
			base.OnDestroy();
		}

		/// <summary>
		/// Replaces the agent by one of aLevel. With isChangingLogic, a card selection or an action
		/// setup still waiting is handed to the new agent; an agent of that level already playing
		/// keeps its choice.
		/// </summary>
		public void SwapAgent(EPlayerIntelligenceLevel aLevel, bool isChangingLogic = false)
		{
			Debug.Log("PlayerEntity::SwapAgent " + aLevel + " " + isChangingLogic);
			if (isChangingLogic && Agent != null && aLevel == m_IntelligenceLevel)
			{
				return;
			}
			AgentOnline lOnline = Agent as AgentOnline;
			GameAction lPendingAction = lOnline != null ? lOnline.PendingAction : null;
			Action lPendingCallback = lOnline != null ? lOnline.PendingCallback : null;
			ReleaseAgent();
			m_IntelligenceLevel = aLevel;
			Agent = CreateAgent(aLevel);
			Agent.OnCardSelected += OnAgentCardSelected;

			AgentArcher lArcher = Agent as AgentArcher;
			if (lArcher != null)
			{
				lArcher.Initialize();
			}

			if (isChangingLogic && m_IsSelectingCards && m_NumCardsToPlay > m_cardsAnimating)
			{
				Agent.SelectCardToPlay(m_NumCardsToPlay - m_cardsAnimating);
			}
			else if (isChangingLogic && lPendingAction != null)
			{
				Agent.SetupAction(lPendingAction, lPendingCallback);
			}
		}

		public void SwapToAI()
		{
			SwapAgent(EPlayerIntelligenceLevel.AI_Hard, true);
		}

		/// <summary>
		/// Replaces the deck by the cards of aDeckTemplate; the old deck's cards are destroyed.
		/// </summary>
		public void SwapDeck(TDeck aDeckTemplate)
		{
			List<ActionData> lOldCards = Deck.GetCards().ToList();
			for (int i = 0; i < lOldCards.Count; i++)
			{
				MonoSingleton<CardManager>.Instance.DestroyCard(lOldCards[i]);
			}
			Data.CreateDeck(aDeckTemplate);
		}

		/// <summary>
		/// A story round's tweak at its step: the bandit plays on at the intelligence level of his
		/// chapter setup (e.g. after the scripted cards of the round's first steps).
		/// </summary>
		public void ApplyCharacterTweaks(CharacterTweak aTweak)
		{
			EPlayerIntelligenceLevel lLevel = (EPlayerIntelligenceLevel)(uint)Setup.aiSetup.intelligenceLevel;
			if (!IsHuman && lLevel != EPlayerIntelligenceLevel.None && lLevel != m_IntelligenceLevel)
			{
				SwapAgent(lLevel, true);
			}
		}

		private AgentEntity CreateAgent(EPlayerIntelligenceLevel aLevel)
		{
			switch (aLevel)
			{
				case EPlayerIntelligenceLevel.Human:
					return new AgentHuman(this);
				case EPlayerIntelligenceLevel.Online:
					return new AgentOnline(this);
				case EPlayerIntelligenceLevel.Replay:
					return new AgentReplay(this);
				case EPlayerIntelligenceLevel.AI_Scripted:
					return new AgentScriptedAI(this);
				// Arguments: base action weight, cap of predicted states, draw threshold, and the share
				// of the best weight under which a choice is dropped. Harder levels foresee more.
				case EPlayerIntelligenceLevel.AI_Easy:
					return new AgentArcher(this, 30, 10, 2, 0f);
				case EPlayerIntelligenceLevel.AI_Medium:
					return new AgentArcher(this, 30, 30, 2, 0.3f);
				case EPlayerIntelligenceLevel.AI_Hard:
					return new AgentArcher(this, 30, 50, 2, 0.6f);
				case EPlayerIntelligenceLevel.AI_PlainStupid:
				default:
					return new AIAgentRandom(this);
			}
		}

		private void ReleaseAgent()
		{
			if (Agent != null)
			{
				Agent.OnCardSelected -= OnAgentCardSelected;
				Agent.Destroy();
				Agent = null;
			}
		}

		protected override void WaitForCardSelection(int numberOfCards)
		{
			m_IsSelectingCards = true;
			Agent.SelectCardToPlay(numberOfCards);
		}

		protected override void WaitForDiscardedCards(int cardToKeep, Action<List<ActionData>> callback)
		{
			Agent.DiscardCards(cardToKeep, callback);
		}

		private void OnTurnCardsSelected(List<ActionData> aCards, ECharacter aCharacter)
		{
			m_IsSelectingCards = false;
		}

		/// <summary>
		/// Plays the chosen card on the HUD; a draw takes cards from the deck instead. The HUD
		/// reports the end of the play, which counts the card as played.
		/// </summary>
		private void OnAgentCardSelected(ActionData aCard)
		{
			Debug.Log("PlayerEntity::OnAgentCardSelected " + aCard.ActionType);
			m_cardsPlayed.Add(aCard);
			m_cardsAnimating++;
			HudCards lCards = MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards;
			if (aCard.ActionType == EActionType.DrawCards)
			{
				List<ActionData> lDrawnCards = Deck.DrawCard(DRAW_CARDS_COUNT);
				Hand.AddCard(lDrawnCards);
				if (IsHuman)
				{
					lCards.DrawFromDeck(lDrawnCards);
				}
				else
				{
					lCards.OpponentDraw3Cards(lDrawnCards.Count);
				}
			}
			else
			{
				lCards.PlayCard(aCard);
			}
		}
	}
}
