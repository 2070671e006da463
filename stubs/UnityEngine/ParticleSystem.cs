// Stand-in for Unity's UnityEngine.ParticleSystem (engine not rebuilt): keeps its settings; nothing is emitted.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float emissionRate { get; set; }

		public void Play()
		{
		}
	}
}
