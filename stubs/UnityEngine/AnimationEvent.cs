// Stand-in for Unity's UnityEngine.AnimationEvent (engine not rebuilt): a function call at a time of a clip.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public int intParameter { get; set; }
		public string stringParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
	}
}
