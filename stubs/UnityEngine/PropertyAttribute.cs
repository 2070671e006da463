// Stand-in for Unity's UnityEngine.PropertyAttribute (engine not rebuilt): base of inspector drawing attributes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
