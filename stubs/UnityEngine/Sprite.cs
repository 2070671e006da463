// Stand-in for Unity's UnityEngine.Sprite (engine not rebuilt): a part of a texture.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D aTexture, Rect aRect, Vector2 aPivot)
		{
			return new Sprite { texture = aTexture, rect = aRect, pivot = aPivot, name = aTexture != null ? aTexture.name : string.Empty };
		}
	}
}
