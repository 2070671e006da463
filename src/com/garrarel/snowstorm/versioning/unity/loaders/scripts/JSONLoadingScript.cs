using UnityEngine;

namespace com.garrarel.snowstorm.versioning.unity.loaders.scripts
{
	/// <summary>
	/// Component that runs the loading coroutines of a UnityJSONLoader.
	/// </summary>
	public class JSONLoadingScript : MonoBehaviour
	{
	}
}
