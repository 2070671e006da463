// Stand-in for Unity's UnityEngine.Resolution (engine not rebuilt): a display mode.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}
}
