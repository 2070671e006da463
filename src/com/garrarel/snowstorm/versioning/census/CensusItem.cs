/*
 * Census entry: the loaders fetch its Path at its Version, and TemplateLoader resolves CName as a
 * type.
 */
namespace com.garrarel.snowstorm.versioning.census
{
	public class CensusItem
	{
		public string Id { get; set; }

		public int Version { get; set; }

		public string CName { get; set; }

		public string CensusItemType { get; set; }

		public string Path { get; set; }
	}
}
