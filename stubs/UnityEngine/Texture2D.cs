// Stand-in for Unity's UnityEngine.Texture2D (engine not rebuilt): an image of a given size that keeps its pixels.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private readonly Color[] m_Pixels;

		internal Texture2D() : this(0, 0, default(TextureFormat), false)
		{
		}

		public Texture2D(int aWidth, int aHeight, TextureFormat aFormat, bool aMipChain)
		{
			width = aWidth;
			height = aHeight;
			m_Pixels = new Color[aWidth * aHeight];
		}

		public void SetPixels(int aX, int aY, int aBlockWidth, int aBlockHeight, Color[] aColors)
		{
			for (int row = 0; row < aBlockHeight; row++)
			{
				for (int column = 0; column < aBlockWidth; column++)
				{
					m_Pixels[(aY + row) * width + aX + column] = aColors[row * aBlockWidth + column];
				}
			}
		}

		public void Apply()
		{
		}
	}
}
