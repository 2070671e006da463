using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Profile list entry for a wagon that the player unlocks.
	/// </summary>
	[System.Serializable]
	public class UnlockableScrollListElementData : ScrollListElementData
	{
		public EUnlockableWagonType m_WagonType;

		public override bool IsUnlocked()
		{
			return MonoSingleton<Game>.Instance.Setup.GetUnlockedWagon().Contains(m_WagonType);
		}
	}
}
