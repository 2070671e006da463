// Stand-in for Unity's UnityEngine.Physics (engine not rebuilt): every ray hits the collider of the current touch's target object, if it has one (no geometry).
namespace UnityEngine
{
	public static class Physics
	{
		private static bool TryHit(int aLayerMask, out RaycastHit aHit)
		{
			aHit = default(RaycastHit);
			GameObject pointed = Input.PointerTarget;
			Collider target = pointed != null ? pointed.GetComponent<Collider>() : null;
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
