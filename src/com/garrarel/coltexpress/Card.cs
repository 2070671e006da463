/*
 * Base for card visuals that turns their GameObject around the Y axis with DOTween: y 180 shows
 * the front and y 0 shows the back.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;

namespace com.garrarel.coltexpress
{
	public class Card
	{
		private const float FLIP_ANIM_DURATION = 0.4f;

		private GameObject m_GameObject;

		protected Card()
		{
		}

		public GameObject Visual
		{
			get { return m_GameObject; }
			protected set { m_GameObject = value; }
		}

		public void ResetRotation()
		{			
			m_GameObject.transform.eulerAngles = Vector3.zero;
		}

		/// <summary>
		/// When animated, the card waits 0.5 s, then rotates to y 180 over 0.4 s while scaling to
		/// 1.2. From 0.28 s (0.4 × 0.7) it scales back to 1 over the remaining 0.12 s. Without
		/// animation it rotates by 180 minus the current local y and returns null.
		/// </summary>
		public Sequence ShowFrontFace(  bool animate = true )
		{
			if( animate )
			{
				Sequence sequence = DOTween.Sequence();
				sequence.Append( m_GameObject.transform.DORotate( new Vector3(0,180,0), FLIP_ANIM_DURATION, RotateMode.Fast ) );

				float firstPartDuration = FLIP_ANIM_DURATION * 0.7f;
				float secondPartDuration = FLIP_ANIM_DURATION - firstPartDuration;

				sequence.Join( m_GameObject.transform.DOScale( new Vector3(1.2f,1.2f,1), FLIP_ANIM_DURATION ) );

				sequence.Join( m_GameObject.transform.DOScale( new Vector3(1.2f,1.2f,1), firstPartDuration ) );
				sequence.Insert( firstPartDuration, m_GameObject.transform.DOScale( new Vector3(1,1,1), secondPartDuration ) );

				sequence.PrependInterval( 0.5f );
				return sequence;
			}
			else
			{
				m_GameObject.transform.Rotate( m_GameObject.transform.up, 180 - m_GameObject.transform.localEulerAngles.y );
				return null;
			}
		}

		/// <summary>
		/// When animated, a 0.5 s delay is followed by a 1 s rotation to y 0. Otherwise it turns
		/// instantly by minus the current local y and returns null.
		/// </summary>
		public Sequence ShowBackFace( bool animate = true )
		{
			if( animate )
			{
				Sequence sequence = DOTween.Sequence();
				sequence.Append( m_GameObject.transform.DORotate( new Vector3(0,0,0), 1.0f ) );
				sequence.PrependInterval( 0.5f );
				return sequence;
			}
			else
			{
				m_GameObject.transform.Rotate( m_GameObject.transform.up, 0 - m_GameObject.transform.localEulerAngles.y );
				return null;
			}
		}

		public void Flip()
		{

		}
	}
}
