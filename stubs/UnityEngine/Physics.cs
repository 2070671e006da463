// Stand-in for Unity's UnityEngine.Physics (engine not rebuilt): rays hit the collider the host points at (no geometry).
namespace UnityEngine
{
	public static class Physics
	{
		internal static Collider s_PointedCollider;

		private static bool TryHit(int aLayerMask, out RaycastHit aHit)
		{
			aHit = default(RaycastHit);
			Collider target = s_PointedCollider;
			if (!target || !target.enabled || !target.gameObject.activeInHierarchy || (aLayerMask & (1 << target.gameObject.layer)) == 0)
			{
				return false;
			}
			aHit.collider = target;
			aHit.point = target.transform.position;
			return true;
		}

		public static bool Raycast(Ray aRay, out RaycastHit aHitInfo, float aMaxDistance, int aLayerMask)
		{
			return TryHit(aLayerMask, out aHitInfo);
		}

		public static int RaycastNonAlloc(Ray aRay, RaycastHit[] aResults, float aMaxDistance, int aLayerMask)
		{
			RaycastHit hit;
			if (aResults.Length == 0 || !TryHit(aLayerMask, out hit))
			{
				return 0;
			}
			aResults[0] = hit;
			return 1;
		}
	}
}
