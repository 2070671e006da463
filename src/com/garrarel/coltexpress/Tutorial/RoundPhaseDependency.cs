using allalor.coltexpress.Tutorial;
using BelmeZa;

namespace com.garrarel.coltexpress.Tutorial
{
	/// <summary>
	/// Holds while the current round is in Phase.
	/// </summary>
	public class RoundPhaseDependency : TutorialDependency
	{
		public ERoundPhase Phase = ERoundPhase.Scheming;

		public override void Init()
		{
		}

		public override void Cease()
		{
		}

		public override bool Verify()
		{
			Round lRound = MonoSingleton<Game>.Instance.Logic.CurrentRound;
			return lRound != null && lRound.CurrentPhase == Phase;
		}
	}
}
