// Stand-in for Unity's UnityEngine.Vector2 (engine not rebuilt): 2D vector math.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// A NaN component equals NaN in this stub, because the components are compared with
	/// float.Equals; Unity compares them with == here, which gives false for NaN.
	/// </summary>
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		public Vector2(float aX, float aY)
		{
			x = aX;
			y = aY;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float this[int aIndex]
		{
			get
			{
				switch (aIndex)
				{
					case 0: return x;
					case 1: return y;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
			set
			{
				switch (aIndex)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y; }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(sqrMagnitude); }
		}

		public static Vector2 Scale(Vector2 aLeft, Vector2 aRight)
		{
			return new Vector2(aLeft.x * aRight.x, aLeft.y * aRight.y);
		}

		public static Vector2 LerpUnclamped(Vector2 aFrom, Vector2 aTo, float aT)
		{
			return new Vector2(aFrom.x + (aTo.x - aFrom.x) * aT, aFrom.y + (aTo.y - aFrom.y) * aT);
		}

		public static Vector2 operator +(Vector2 aLeft, Vector2 aRight)
		{
			return new Vector2(aLeft.x + aRight.x, aLeft.y + aRight.y);
		}

		public static Vector2 operator -(Vector2 aLeft, Vector2 aRight)
		{
			return new Vector2(aLeft.x - aRight.x, aLeft.y - aRight.y);
		}

		public static Vector2 operator *(Vector2 aValue, float aScalar)
		{
			return new Vector2(aValue.x * aScalar, aValue.y * aScalar);
		}

		public static bool operator ==(Vector2 aLeft, Vector2 aRight)
		{
			return (aLeft - aRight).sqrMagnitude < 9.999999E-11f;
		}

		public static bool operator !=(Vector2 aLeft, Vector2 aRight)
		{
			return !(aLeft == aRight);
		}

		public bool Equals(Vector2 aOther)
		{
			return x.Equals(aOther.x) && y.Equals(aOther.y);
		}

		public override bool Equals(object aOther)
		{
			return aOther is Vector2 other && Equals(other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return ToString("F1");
		}

		public string ToString(string aFormat)
		{
			return "(" + x.ToString(aFormat, CultureInfo.InvariantCulture) + ", " + y.ToString(aFormat, CultureInfo.InvariantCulture) + ")";
		}
	}
}
