using System.Linq;
using allalor.coltexpress.Tutorial;
using BelmeZa;

namespace com.garrarel.coltexpress.Tutorial
{
	/// <summary>
	/// Holds once the human player has played a card of ActionType since the step began. While it
	/// waits, the human's hand answers only to cards of that type.
	/// </summary>
	public class CardPlayedDependency : TutorialDependency
	{
		public EActionType ActionType = EActionType.None;

		private PlayerEntity m_Human;
		private bool m_Played;

		public override void Init()
		{
			m_Played = false;
			m_Human = MonoSingleton<Game>.Instance.Logic.Players.FirstOrDefault(aPlayer => aPlayer.IsHuman);
			if (m_Human == null)
				return;
			m_Human.Agent.OnCardSelected += OnCardSelected;
			MonoSingleton<Game>.Instance.Logic.HUDManager.Players[m_Human].Cards.SetTutorialCardSelectionBlock(ActionType);
		}

		public override void Cease()
		{
			if (m_Human == null)
				return;
			m_Human.Agent.OnCardSelected -= OnCardSelected;
			MonoSingleton<Game>.Instance.Logic.HUDManager.Players[m_Human].Cards.SetTutorialCardSelectionBlock(EActionType.None);
			m_Human = null;
		}

		public override bool Verify()
		{
			return m_Played;
		}

		private void OnCardSelected(ActionData aCard)
		{
			if (aCard.ActionType == ActionType)
				m_Played = true;
		}
	}
}
