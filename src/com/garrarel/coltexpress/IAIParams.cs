/*
 * Tunable AI settings: base action weight, best-action toggle, draw threshold and randomizer
 * percent.
 */
namespace com.garrarel.coltexpress
{
	public interface IAIParams
	{
		int BaseActionWeight { get; set; }

		bool IsAlwaysUsingBestAction { get; set; }

		int DrawThreshold { get; set; }

		float RandomizerSelectionPercent { get; set; }
	}
}
