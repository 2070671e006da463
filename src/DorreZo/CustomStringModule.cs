/*
 * Shows one line supplied by the caller. Fixed text is formatted once at init. A text function is
 * instead polled on a timer, and its result is wrapped again in the color tags.
 */
using System;
using System.Text;
using BelmeZa.Extension.Unity;
using UnityEngine;

namespace DorreZo
{
	public class CustomStringModule: AbstractIglooStatsModule
	{
		[Serializable]
		public class CustomStringParam
		{
			public string m_CustomString;
			public Color m_FontColor = Color.black;
			public Func<string> m_UpdateInfoFunc;
			[HideInInspector]
			public float m_RefreshTime = .5f;
		}

		public CustomStringParam m_CustomStringParam;
		private float m_TimeCounter;

		#region Methods
		/// <summary>
		/// Used by the console's dynamic API. The parameterless Init instead relies on
		/// m_CustomStringParam having been set in the inspector.
		/// </summary>
		public void Init(CustomStringParam aParam)
		{
			m_CustomStringParam = aParam;
			m_UpdatedEveryFrames = m_CustomStringParam.m_UpdateInfoFunc != null;
			m_DefaultColor = m_CustomStringParam.m_FontColor;

			InitStringBuilder();
		}

		public override void Init()
		{
			m_UpdatedEveryFrames = m_CustomStringParam.m_UpdateInfoFunc != null;
			m_DefaultColor = m_CustomStringParam.m_FontColor;

			InitStringBuilder();
		}

		void InitStringBuilder()
		{
			// Fixed text is built here once. With UpdatedEveryFrames false, the console never
			// calls UpdateInfo for this module.
			if(!m_UpdatedEveryFrames)
			{
				m_InfoOutput = new StringBuilder(m_CustomStringParam.m_CustomString.Length);
				m_InfoOutput.AppendFormat(COLORED_LINE_START, m_DefaultColor.ToColorTagExt()).Append(m_CustomStringParam.m_CustomString).Append(COLORED_LINE_END);
			}
			else
			{
				m_InfoOutput = new StringBuilder();
			}
		}

		public override void UpdateInfo()
		{
			if(m_CustomStringParam.m_UpdateInfoFunc != null)
			{
				// Output stays empty until the counter first reaches m_RefreshTime. With 0.5, the
				// first refresh happens on the first frame after half a second of unscaled time.
				if(m_TimeCounter < m_CustomStringParam.m_RefreshTime)
				{
					m_TimeCounter += Time.unscaledDeltaTime;
					return;
				}

				m_InfoOutput.Length = 0;
				m_InfoOutput.AppendFormat(COLORED_LINE_START, m_DefaultColor.ToColorTagExt()).Append(m_CustomStringParam.m_UpdateInfoFunc.Invoke()).Append(COLORED_LINE_END);
				m_TimeCounter = 0;
			}
		}
		#endregion
	}
}
