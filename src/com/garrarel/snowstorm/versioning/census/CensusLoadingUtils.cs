using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.versioning.loaders;
using frima.common.patterns;
using Newtonsoft.Json;

namespace com.garrarel.snowstorm.versioning.census
{
	public static class CensusLoadingUtils
	{
		/// <summary>
		/// Loads the census file (a JSON list of census items) and puts its items in the CensusCache.
		/// </summary>
		public static void Load(string aCensusPath, int aVersion, IJSONLoader aLoader, Action<bool> aOnLoaded)
		{
			aLoader.Load(aCensusPath, aVersion, aJson =>
			{
				List<CensusItem> items = null;
				if (!string.IsNullOrEmpty(aJson))
				{
					try
					{
						items = JsonConvert.DeserializeObject<List<CensusItem>>(aJson);
					}
					catch (JsonException)
					{
						items = null;
					}
				}

				if (items != null)
				{
					var cache = Singleton<CensusCache>.Instance;
					foreach (var item in items)
					{
						cache.Add(item);
					}
				}
				aOnLoaded(items != null);
			});
		}
	}
}
