// Stand-in for Unity's UnityEngine.UI.RawImage (engine not rebuilt): a UI texture; keeps its texture (nothing is drawn).
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}
	}
}
