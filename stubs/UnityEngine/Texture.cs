// Stand-in for Unity's UnityEngine.Texture (engine not rebuilt): base of images, with a size.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
}
