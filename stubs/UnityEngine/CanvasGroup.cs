// Stand-in for Unity's UnityEngine.CanvasGroup (engine not rebuilt): alpha and interaction switches for a UI branch.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}
