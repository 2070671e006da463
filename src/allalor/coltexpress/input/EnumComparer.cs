using System.Collections.Generic;

namespace allalor.coltexpress.input
{
	/// <summary>
	/// Equality on the enum's value without boxing, for dictionaries keyed by an input enum.
	/// </summary>
	public class EnumComparer : IEqualityComparer<EInputSelectionOrder>
	{
		public static readonly EnumComparer InputOrderEnumComparer = new EnumComparer();

		public bool Equals(EInputSelectionOrder aX, EInputSelectionOrder aY)
		{
			return aX == aY;
		}

		public int GetHashCode(EInputSelectionOrder aValue)
		{
			return (int)aValue;
		}
	}
}
