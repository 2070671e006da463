// Stand-in for Unity's UnityEngine.ExecuteInEditModeAttribute (engine not rebuilt): runs a behaviour in the editor.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditModeAttribute : Attribute
	{
	}
}
