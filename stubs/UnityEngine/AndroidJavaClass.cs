// Stand-in for Unity's UnityEngine.AndroidJavaClass (engine not rebuilt): no Java VM here, so calls return default values.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string aClassName) : base(aClassName)
		{
		}
	}
}
