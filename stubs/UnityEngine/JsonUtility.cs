// Stand-in for Unity's UnityEngine.JsonUtility (engine not rebuilt): hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object aObject)
		{
			return JsonConvert.SerializeObject(aObject);
		}

		public static T FromJson<T>(string aJson)
		{
			return JsonConvert.DeserializeObject<T>(aJson);
		}
	}
}
