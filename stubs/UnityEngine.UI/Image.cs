// Stand-in for Unity's UnityEngine.UI.Image (engine not rebuilt): a UI sprite; keeps its sprite (nothing is drawn).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}
	}
}
