namespace com.garrarel.coltexpress
{
	/// <summary>
	/// List row for one unlockable wagon of the profile screen.
	/// </summary>
	public class UnlockableScrollListElement : ScrollListElement
	{
		public void SetElement(UnlockableScrollListElementData aData)
		{
			aData.m_LocSection = ELocalizationSection.Profile;
			base.SetElement(aData);
		}
	}
}
