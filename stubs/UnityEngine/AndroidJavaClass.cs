// Stand-in for Unity's UnityEngine.AndroidJavaClass (engine not rebuilt): a Java class, answering as AndroidJavaObject does.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string aClassName) : base(aClassName)
		{
		}
	}
}
