// Stand-in for Unity's UnityEngine.Rendering.GraphicsDeviceType (engine not rebuilt).
namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Null = 4,
		Metal = 16,
		OpenGLCore = 17,
		Vulkan = 21
	}
}
