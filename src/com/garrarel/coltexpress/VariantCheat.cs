using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Cheat that lifts the limit of two variants in a game setup.
	/// </summary>
	public class VariantCheat
	{
		public static bool NoLimitVariant = false;

		[Cheat("Game", "No limit variant", false)]
		private static void ToggleNoLimitVariant()
		{
			NoLimitVariant = !NoLimitVariant;
		}
	}
}
