// Stand-in for JsonFx's JsonFx.Json.JsonWriter: hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		public static string Serialize(object aValue)
		{
			return JsonConvert.SerializeObject(aValue);
		}
	}
}
