// Stand-in for DOTween's DG.Tweening.TweenCallback: a tween or sequence callback.
namespace DG.Tweening
{
	public delegate void TweenCallback();
}
