/*
 * Singleton lookup of animation clips by string key. Init pairs AnimationKeys and Animations by
 * index into a dictionary, and GetAnimationByKey returns null for unknown keys.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class AnimationBank : MonoSingleton<AnimationBank>
{
	public List<string> AnimationKeys = new List<string>();
	public List<AnimationClip> Animations = new List<AnimationClip>();

	private Dictionary<string, AnimationClip> m_Animations = new Dictionary<string, AnimationClip>();

	#region Implement MonoSingleton

	protected override void Init()
	{
		m_Animations = new Dictionary<string, AnimationClip>();
		// Animations needs at least as many entries as AnimationKeys, and a repeated key makes Add
		// throw.
		for(int i = 0; i < AnimationKeys.Count; i++)
		{
			m_Animations.Add(AnimationKeys[i], Animations[i]);
		}
	}
	#endregion Implement MonoSingleton

	public AnimationClip GetAnimationByKey(string aAnimationKey)
	{
		if(m_Animations.ContainsKey(aAnimationKey))
		{
			return m_Animations[aAnimationKey];
		}
		return null;
	}
}
