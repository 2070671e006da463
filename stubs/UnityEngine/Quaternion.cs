// Stand-in for Unity's UnityEngine.Quaternion (engine not rebuilt): rotation math with Unity's Euler order (Z, then X, then Y).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float aX, float aY, float aZ, float aW)
		{
			x = aX;
			y = aY;
			z = aZ;
			w = aW;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		public Vector3 eulerAngles
		{
			get
			{
				float sinX = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
				float angleX = (float)Math.Asin(sinX);
				float angleY = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
				float angleZ = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
				return new Vector3(NormalizeAngle(angleX * Mathf.Rad2Deg), NormalizeAngle(angleY * Mathf.Rad2Deg), NormalizeAngle(angleZ * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		private static float NormalizeAngle(float aAngle)
		{
			aAngle %= 360f;
			return aAngle < 0f ? aAngle + 360f : aAngle;
		}

		public static Quaternion Euler(float aX, float aY, float aZ)
		{
			return AngleAxis(aY, Vector3.up) * AngleAxis(aX, Vector3.right) * AngleAxis(aZ, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 aEuler)
		{
			return Euler(aEuler.x, aEuler.y, aEuler.z);
		}

		public static Quaternion AngleAxis(float aAngle, Vector3 aAxis)
		{
			Vector3 axis = aAxis.normalized;
			double half = aAngle * Mathf.Deg2Rad * 0.5;
			float sin = (float)Math.Sin(half);
			return new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, (float)Math.Cos(half));
		}

		public static Quaternion Inverse(Quaternion aRotation)
		{
			float norm = Dot(aRotation, aRotation);
			if (norm <= 0f)
			{
				return identity;
			}
			return new Quaternion(-aRotation.x / norm, -aRotation.y / norm, -aRotation.z / norm, aRotation.w / norm);
		}

		public static float Dot(Quaternion aLeft, Quaternion aRight)
		{
			return aLeft.x * aRight.x + aLeft.y * aRight.y + aLeft.z * aRight.z + aLeft.w * aRight.w;
		}

		public static Quaternion LookRotation(Vector3 aForward, Vector3 aUpwards)
		{
			Vector3 forward = aForward.normalized;
			// A zero forward returns identity silently here, while Unity also logs that the look
			// rotation viewing vector is zero.
			if (forward == Vector3.zero)
			{
				return identity;
			}
			Vector3 right = Vector3.Cross(aUpwards, forward).normalized;
			if (right == Vector3.zero)
			{
				return FromToRotation(Vector3.forward, forward);
			}
			Vector3 up = Vector3.Cross(forward, right);
			float trace = right.x + up.y + forward.z;
			Quaternion result;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				result = new Quaternion((up.z - forward.y) / s, (forward.x - right.z) / s, (right.y - up.x) / s, 0.25f * s);
			}
			else if (right.x > up.y && right.x > forward.z)
			{
				float s = (float)Math.Sqrt(1f + right.x - up.y - forward.z) * 2f;
				result = new Quaternion(0.25f * s, (up.x + right.y) / s, (forward.x + right.z) / s, (up.z - forward.y) / s);
			}
			else if (up.y > forward.z)
			{
				float s = (float)Math.Sqrt(1f + up.y - right.x - forward.z) * 2f;
				result = new Quaternion((up.x + right.y) / s, 0.25f * s, (forward.y + up.z) / s, (forward.x - right.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + forward.z - right.x - up.y) * 2f;
				result = new Quaternion((forward.x + right.z) / s, (forward.y + up.z) / s, 0.25f * s, (right.y - up.x) / s);
			}
			return result;
		}

		public static Quaternion FromToRotation(Vector3 aFrom, Vector3 aTo)
		{
			Vector3 axis = Vector3.Cross(aFrom, aTo);
			float angle = Vector3.Angle(aFrom, aTo);
			if (axis.sqrMagnitude < 1E-12f)
			{
				if (angle < 90f)
				{
					return identity;
				}
				axis = Vector3.Cross(aFrom, Vector3.right);
				if (axis.sqrMagnitude < 1E-12f)
				{
					axis = Vector3.Cross(aFrom, Vector3.up);
				}
			}
			return AngleAxis(angle, axis);
		}

		public static Quaternion operator *(Quaternion aLeft, Quaternion aRight)
		{
			return new Quaternion(
				aLeft.w * aRight.x + aLeft.x * aRight.w + aLeft.y * aRight.z - aLeft.z * aRight.y,
				aLeft.w * aRight.y + aLeft.y * aRight.w + aLeft.z * aRight.x - aLeft.x * aRight.z,
				aLeft.w * aRight.z + aLeft.z * aRight.w + aLeft.x * aRight.y - aLeft.y * aRight.x,
				aLeft.w * aRight.w - aLeft.x * aRight.x - aLeft.y * aRight.y - aLeft.z * aRight.z);
		}

		public static Vector3 operator *(Quaternion aRotation, Vector3 aPoint)
		{
			Vector3 u = new Vector3(aRotation.x, aRotation.y, aRotation.z);
			Vector3 t = 2f * Vector3.Cross(u, aPoint);
			return aPoint + aRotation.w * t + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion aLeft, Quaternion aRight)
		{
			return Dot(aLeft, aRight) > 0.999999f;
		}

		public static bool operator !=(Quaternion aLeft, Quaternion aRight)
		{
			return !(aLeft == aRight);
		}

		public bool Equals(Quaternion aOther)
		{
			return x.Equals(aOther.x) && y.Equals(aOther.y) && z.Equals(aOther.z) && w.Equals(aOther.w);
		}

		public override bool Equals(object aOther)
		{
			return aOther is Quaternion other && Equals(other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ", " + w.ToString("F1") + ")";
		}
	}
}
