// Stand-in for the JsonFx copy bundled as Pathfinding.Serialization.JsonFx.JsonWriter: same writer as JsonFx.Json's.
namespace Pathfinding.Serialization.JsonFx
{
	public class JsonWriter : global::JsonFx.Json.JsonWriter
	{
	}
}
