// Stand-in for Amplitude's bundled MiniJSON (AmplitudeNS.MiniJSON.Json): hands on to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AmplitudeNS.MiniJSON
{
	public static class Json
	{
		// Objects come back as Dictionary<string, object>, arrays as List<object>, whole numbers as
		// int (long when too big), other numbers as double; null when the text is not JSON.
		public static object Deserialize(string aJson)
		{
			if (aJson == null)
			{
				return null;
			}
			try
			{
				return ToPlain(JToken.Parse(aJson));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object aObject)
		{
			return JsonConvert.SerializeObject(aObject);
		}

		private static object ToPlain(JToken aToken)
		{
			switch (aToken.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)aToken).Properties())
					{
						dictionary[property.Name] = ToPlain(property.Value);
					}
					return dictionary;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)aToken)
					{
						list.Add(ToPlain(item));
					}
					return list;
				case JTokenType.Integer:
					object value = ((JValue)aToken).Value;
					if (value is long number && number >= int.MinValue && number <= int.MaxValue)
					{
						return (int)number;
					}
					return value;
				case JTokenType.Float:
					return aToken.Value<double>();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)aToken).Value;
			}
		}
	}
}
