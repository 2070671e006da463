// Stand-in for Unity's UnityEngine.HeaderAttribute (engine not rebuilt): inspector heading above a field.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string aHeader)
		{
			header = aHeader;
		}
	}
}
