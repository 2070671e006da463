// Stand-in for Unity's UnityEngine.SerializeFieldAttribute (engine not rebuilt): marks a non-public field as serialized.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeFieldAttribute : Attribute
	{
	}
}
