// Stand-in for Unity's UnityEngine.HideInInspectorAttribute (engine not rebuilt): hides a field in the inspector.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspectorAttribute : Attribute
	{
	}
}
