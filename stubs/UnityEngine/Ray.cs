// Stand-in for Unity's UnityEngine.Ray (engine not rebuilt): an origin and a normalized direction.
namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 aOrigin, Vector3 aDirection)
		{
			origin = aOrigin;
			direction = aDirection.normalized;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get; private set; }
	}
}
