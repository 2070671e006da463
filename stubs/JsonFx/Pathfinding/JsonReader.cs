// Stand-in for the JsonFx copy bundled as Pathfinding.Serialization.JsonFx.JsonReader: same reader as JsonFx.Json's.
namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader : global::JsonFx.Json.JsonReader
	{
	}
}
