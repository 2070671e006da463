// Stand-in for Unity's UnityEngine.LogType (engine not rebuilt).
namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
