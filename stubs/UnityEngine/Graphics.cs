// Stand-in for Unity's UnityEngine.Graphics (engine not rebuilt): nothing is drawn.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture aSource, RenderTexture aDestination, Material aMaterial)
		{
		}
	}
}
