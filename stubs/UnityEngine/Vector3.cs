// Stand-in for Unity's UnityEngine.Vector3 (engine not rebuilt): 3D vector math.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// A NaN component equals NaN in this stub, because the components are compared with
	/// float.Equals; Unity compares them with == here, which gives false for NaN.
	/// </summary>
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float aX, float aY, float aZ)
		{
			x = aX;
			y = aY;
			z = aZ;
		}

		public Vector3(float aX, float aY)
		{
			x = aX;
			y = aY;
			z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(sqrMagnitude); }
		}

		public Vector3 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1E-05f ? this / length : zero;
			}
		}

		public static float Dot(Vector3 aLeft, Vector3 aRight)
		{
			return aLeft.x * aRight.x + aLeft.y * aRight.y + aLeft.z * aRight.z;
		}

		public static Vector3 Cross(Vector3 aLeft, Vector3 aRight)
		{
			return new Vector3(aLeft.y * aRight.z - aLeft.z * aRight.y, aLeft.z * aRight.x - aLeft.x * aRight.z, aLeft.x * aRight.y - aLeft.y * aRight.x);
		}

		public static float Distance(Vector3 aFrom, Vector3 aTo)
		{
			return (aFrom - aTo).magnitude;
		}

		public static Vector3 Scale(Vector3 aLeft, Vector3 aRight)
		{
			return new Vector3(aLeft.x * aRight.x, aLeft.y * aRight.y, aLeft.z * aRight.z);
		}

		public static Vector3 Lerp(Vector3 aFrom, Vector3 aTo, float aT)
		{
			return LerpUnclamped(aFrom, aTo, Mathf.Clamp01(aT));
		}

		public static Vector3 LerpUnclamped(Vector3 aFrom, Vector3 aTo, float aT)
		{
			return new Vector3(aFrom.x + (aTo.x - aFrom.x) * aT, aFrom.y + (aTo.y - aFrom.y) * aT, aFrom.z + (aTo.z - aFrom.z) * aT);
		}

		public static float Angle(Vector3 aFrom, Vector3 aTo)
		{
			float denominator = (float)Math.Sqrt(aFrom.sqrMagnitude * aTo.sqrMagnitude);
			if (denominator < 1E-15f)
			{
				return 0f;
			}
			return (float)Math.Acos(Mathf.Clamp(Dot(aFrom, aTo) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Min(Vector3 aLeft, Vector3 aRight)
		{
			return new Vector3(Math.Min(aLeft.x, aRight.x), Math.Min(aLeft.y, aRight.y), Math.Min(aLeft.z, aRight.z));
		}

		public static Vector3 Max(Vector3 aLeft, Vector3 aRight)
		{
			return new Vector3(Math.Max(aLeft.x, aRight.x), Math.Max(aLeft.y, aRight.y), Math.Max(aLeft.z, aRight.z));
		}

		public static Vector3 operator +(Vector3 aLeft, Vector3 aRight)
		{
			return new Vector3(aLeft.x + aRight.x, aLeft.y + aRight.y, aLeft.z + aRight.z);
		}

		public static Vector3 operator -(Vector3 aLeft, Vector3 aRight)
		{
			return new Vector3(aLeft.x - aRight.x, aLeft.y - aRight.y, aLeft.z - aRight.z);
		}

		public static Vector3 operator *(Vector3 aValue, float aScalar)
		{
			return new Vector3(aValue.x * aScalar, aValue.y * aScalar, aValue.z * aScalar);
		}

		public static Vector3 operator *(float aScalar, Vector3 aValue)
		{
			return aValue * aScalar;
		}

		public static Vector3 operator /(Vector3 aValue, float aScalar)
		{
			return new Vector3(aValue.x / aScalar, aValue.y / aScalar, aValue.z / aScalar);
		}

		public static bool operator ==(Vector3 aLeft, Vector3 aRight)
		{
			return (aLeft - aRight).sqrMagnitude < 9.999999E-11f;
		}

		public static bool operator !=(Vector3 aLeft, Vector3 aRight)
		{
			return !(aLeft == aRight);
		}

		public static implicit operator Vector2(Vector3 aValue)
		{
			return new Vector2(aValue.x, aValue.y);
		}

		public static implicit operator Vector3(Vector2 aValue)
		{
			return new Vector3(aValue.x, aValue.y, 0f);
		}

		public bool Equals(Vector3 aOther)
		{
			return x.Equals(aOther.x) && y.Equals(aOther.y) && z.Equals(aOther.z);
		}

		public override bool Equals(object aOther)
		{
			return aOther is Vector3 other && Equals(other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return ToString("F1");
		}

		public string ToString(string aFormat)
		{
			return "(" + x.ToString(aFormat, CultureInfo.InvariantCulture) + ", " + y.ToString(aFormat, CultureInfo.InvariantCulture) + ", " + z.ToString(aFormat, CultureInfo.InvariantCulture) + ")";
		}
	}
}
