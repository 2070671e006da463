// Stand-in for Unity's UnityEngine.UIElements.VisualElement (engine not rebuilt): the namespace is imported; nothing is called.
namespace UnityEngine.UIElements
{
	public class VisualElement
	{
	}
}
