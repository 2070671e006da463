// Stand-in for Unity's UnityEngine.TooltipAttribute (engine not rebuilt): inspector tooltip of a field.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string aTooltip)
		{
			tooltip = aTooltip;
		}
	}
}
