using System;
using com.garrarel.snowstorm.versioning.census;
using com.garrarel.snowstorm.versioning.loaders;
using frima.common.patterns;
using Newtonsoft.Json;

namespace com.garrarel.snowstorm.template.loaders
{
	/// <summary>
	/// Reads each census item as a template of the type its CName names, and adds it to the
	/// template cache.
	/// </summary>
	public class TemplateLoader : CensusItemLoader<Template>
	{
		public TemplateLoader(ushort aParallelism) : base(aParallelism)
		{
		}

		protected override Template Create(CensusItem aItem, string aJson)
		{
			var type = Type.GetType(aItem.CName);
			if (type == null || !typeof(Template).IsAssignableFrom(type))
			{
				return null;
			}

			var template = (Template)JsonConvert.DeserializeObject(aJson, type);
			if (template != null)
			{
				Singleton<TemplateManager>.Instance.TemplateCache.Add(template);
			}
			return template;
		}
	}
}
