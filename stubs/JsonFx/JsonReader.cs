// Stand-in for JsonFx's JsonFx.Json.JsonReader: hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public static T Deserialize<T>(string aValue)
		{
			return JsonConvert.DeserializeObject<T>(aValue);
		}
	}
}
