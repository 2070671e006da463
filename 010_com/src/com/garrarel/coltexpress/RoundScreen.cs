using System;
using com.garrarel.coltexpress.templates.Rounds;
using TMPro;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The round card of the HUD: its steps, the popup shown at the start of a round and the
	/// end-of-round title.
	/// </summary>
	public class RoundScreen : AbstractHUDScreen
	{
		public TextMeshProUGUI EndOfRoundTitle;

		public event Action<AbstractHUDScreen> OnRoundPopupClosed;

		public void SetCurrentRound(TRound aRound)
		{
			throw new NotImplementedException();
		}

		public void SetCurrentStep(int aStepIndex)
		{
			throw new NotImplementedException();
		}

		public void SetStealinPhaseTitle()
		{
			throw new NotImplementedException();
		}

		public void ShowRoundPopup()
		{
			throw new NotImplementedException();
		}

		public void DisableRoundPopupInput()
		{
			throw new NotImplementedException();
		}

		public void ForceRoundCardInCenter()
		{
			throw new NotImplementedException();
		}

		public void ForceRoundCardInCorner()
		{
			throw new NotImplementedException();
		}

		protected void RaiseOnRoundPopupClosed()
		{
			if (OnRoundPopupClosed != null)
			{
				OnRoundPopupClosed(this);
			}
		}

		protected override void HideHudScreen()
		{
			throw new NotImplementedException();
		}

		protected override void ShowHudScreen()
		{
			throw new NotImplementedException();
		}
	}
}
