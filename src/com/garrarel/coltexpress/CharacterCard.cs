/*
 * Unity component showing a character's card. Setting CharacterId to a new value renames the
 * GameObject after the character and swaps in its material from CardManager; setting the same
 * value does nothing.
 */
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class CharacterCard : MonoBehaviour
	{
		public float ZIndex
		{
			get;
			set;
		}

		[SerializeField]
		private MeshRenderer m_MeshRenderer;

		private ECharacter m_CharacterId = ECharacter.None;
		public ECharacter CharacterId
		{
			get{ return m_CharacterId; }
			set
			{
				if( m_CharacterId != value )
				{
					m_CharacterId = value;
					SetCharactecVisual();
				}
			}
		}

		private void SetCharactecVisual()
		{
			this.name = m_CharacterId.ToString();
			m_MeshRenderer.material = BelmeZa.MonoSingleton<CardManager>.Instance.GetCharacterMaterial( m_CharacterId );
		}
	}
}
