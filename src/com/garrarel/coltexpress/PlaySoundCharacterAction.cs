using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Plays one or more sounds and reports at once, without waiting for them to end.
	/// </summary>
	public class PlaySoundCharacterAction : CharacterAction
	{
		private List<string> m_Sounds;

		public PlaySoundCharacterAction(string aSound)
		{
			this.m_Sounds = new List<string> { aSound };
		}

		public PlaySoundCharacterAction(List<string> aSounds)
		{
			this.m_Sounds = new List<string>(aSounds);
		}

		public override void Execute()
		{
			for (int i = 0; i < this.m_Sounds.Count; i++)
			{
				MonoSingleton<SoundManager>.Instance.PlaySound(this.m_Sounds[i]);
			}
			this.RaiseCallback();
		}
	}
}
