// Stand-in for Unity's UnityEngine.Assertions.Assert (engine not rebuilt): the namespace is imported; no assertion is called.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
