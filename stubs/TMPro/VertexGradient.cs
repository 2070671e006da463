// Stand-in for TextMesh Pro's TMPro.VertexGradient: the four corner colors of a text gradient.
using System;
using UnityEngine;

namespace TMPro
{
	[Serializable]
	public struct VertexGradient
	{
		public Color topLeft;
		public Color topRight;
		public Color bottomLeft;
		public Color bottomRight;

		public VertexGradient(Color aColor)
		{
			topLeft = aColor;
			topRight = aColor;
			bottomLeft = aColor;
			bottomRight = aColor;
		}

		public VertexGradient(Color aTopLeft, Color aTopRight, Color aBottomLeft, Color aBottomRight)
		{
			topLeft = aTopLeft;
			topRight = aTopRight;
			bottomLeft = aBottomLeft;
			bottomRight = aBottomRight;
		}
	}
}
