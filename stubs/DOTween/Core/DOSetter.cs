// Stand-in for DOTween's DG.Tweening.Core.DOSetter<T>: writes a tweened value.
namespace DG.Tweening.Core
{
	public delegate void DOSetter<in T>(T aValue);
}
