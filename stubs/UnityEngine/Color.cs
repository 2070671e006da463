// Stand-in for Unity's UnityEngine.Color (engine not rebuilt): RGBA colour in floats.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float aR, float aG, float aB, float aA)
		{
			r = aR;
			g = aG;
			b = aB;
			a = aA;
		}

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return gray; } }
		/// <summary>
		/// Exact per-channel compare here; Unity's == treats colours within a tiny distance as
		/// equal, as its Vector4 does.
		/// </summary>
		public static bool operator ==(Color aLeft, Color aRight)
		{
			return aLeft.Equals(aRight);
		}

		public static bool operator !=(Color aLeft, Color aRight)
		{
			return !aLeft.Equals(aRight);
		}

		public bool Equals(Color aOther)
		{
			return r.Equals(aOther.r) && g.Equals(aOther.g) && b.Equals(aOther.b) && a.Equals(aOther.a);
		}

		public override bool Equals(object aOther)
		{
			return aOther is Color other && Equals(other);
		}

		public override int GetHashCode()
		{
			return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}
}
