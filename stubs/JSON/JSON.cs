// Stand-in for the small JSON parser library behind the global JSON class (JsonDecode): hands on to Newtonsoft.Json.
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
	// Objects come back as Hashtable, arrays as ArrayList, whole numbers as int (long when too big),
	// other numbers as double; null when the text is not JSON.
	public static object JsonDecode(byte[] aJson)
	{
		if (aJson == null)
		{
			return null;
		}
		try
		{
			return ToPlain(JToken.Parse(Encoding.UTF8.GetString(aJson)));
		}
		catch (JsonException)
		{
			return null;
		}
	}

	private static object ToPlain(JToken aToken)
	{
		switch (aToken.Type)
		{
			case JTokenType.Object:
				Hashtable table = new Hashtable();
				foreach (JProperty property in ((JObject)aToken).Properties())
				{
					table[property.Name] = ToPlain(property.Value);
				}
				return table;
			case JTokenType.Array:
				ArrayList list = new ArrayList();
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
