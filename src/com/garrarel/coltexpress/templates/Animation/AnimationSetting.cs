/*
 * Serializable pair linking an animation type number to an animation template string.
 */
using System;

namespace com.garrarel.coltexpress.templates.Animation
{
	[Serializable]
	public class AnimationSetting
	{
		public int animationType;
		public string animationTemplate;
	}
}
