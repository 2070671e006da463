// Stand-in for Unity's UnityEngine.Canvas (engine not rebuilt): root of a UI branch.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
	}
}
