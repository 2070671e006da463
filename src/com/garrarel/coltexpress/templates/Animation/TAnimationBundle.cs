/*
 * Template that groups animation settings, each pairing an animation type number with an animation
 * template string.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Animation
{
	[Serializable]
	public class TAnimationBundle : Template
	{
		public List<AnimationSetting> animations = new List<AnimationSetting>();
	}
}
