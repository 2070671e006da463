// Stand-in for DOTween's DG.Tweening.RotateMode: how a rotation tween reaches its end value.
namespace DG.Tweening
{
	public enum RotateMode
	{
		Fast,
		FastBeyond360,
		WorldAxisAdd,
		LocalAxisAdd
	}
}
