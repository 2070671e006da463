// Stand-in for Unity's UnityEngine.RenderTexture (engine not rebuilt): a texture a camera renders into.
namespace UnityEngine
{
	public sealed class RenderTexture : Texture
	{
	}
}
