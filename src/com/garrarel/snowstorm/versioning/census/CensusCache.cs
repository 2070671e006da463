/*
 * Keeps census items by Id; CensusLoadingUtils adds every item parsed from the census file, and
 * callers then filter the items by type.
 */
using System.Collections.Generic;
using System.Linq;

namespace com.garrarel.snowstorm.versioning.census
{
	public class CensusCache
	{
		private readonly Dictionary<string, CensusItem> m_Cache = new Dictionary<string, CensusItem>();

		public Dictionary<string, CensusItem> Cache
		{
			get { return m_Cache; }
		}

		public void Add(CensusItem aItem)
		{
			// Assigns through the indexer, so an item whose Id is already present replaces the
			// earlier one instead of throwing.
			m_Cache[aItem.Id] = aItem;
		}

		public IEnumerable<CensusItem> GetByCensusItemType(string aCensusItemType)
		{
			// The filter is lazy and runs only when enumerated, so any change made to the cache
			// before then shows in the result.
			return m_Cache.Values.Where(aItem => aItem.CensusItemType == aCensusItemType);
		}

		public void Clear()
		{
			m_Cache.Clear();
		}
	}
}
