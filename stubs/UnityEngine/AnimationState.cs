// Stand-in for Unity's UnityEngine.AnimationState (engine not rebuilt): the playing settings of one clip of an Animation.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip aClip)
		{
			clip = aClip;
		}

		public AnimationClip clip { get; private set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }

		public float length
		{
			get { return clip.length; }
		}

		public string name
		{
			get { return clip.name; }
		}
	}
}
