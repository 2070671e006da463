/*
 * Measures frame rate over windows of unscaled time and writes up to three colored lines: current
 * fps with frame time, a running average, and the lowest and highest window values seen.
 * UpdateInfo only counts frames until the window is full. It then rebuilds the buffer from the
 * enabled lines and restarts the window.
 */
using System.Text;
using BelmeZa.Extension.Unity;
using UnityEngine;

namespace DorreZo
{
	public class FpsModule : AbstractIglooStatsModule
	{
		[Header("FPS Treshold Settings")]
		public int m_FpsWarningTreshold = 20;
		public Color m_FpsWarningColor = Color.yellow;
		public int m_FpsCriticalTreshold = 10;
		public Color m_FpsCriticalColor = Color.red;
		public Color m_FpsNormalColor = Color.green;

		[Range(.1f, 5f)]
		public float m_RefreshTime = .5f;

		public bool m_Fps;
		public bool m_AverageFps;
		public bool m_MinMaxFps;

		//Fps stats
		private float m_FrameTime;
		private float m_AverageFpsTotal;
		private float m_AverageFrameTime;
		private float m_AverageFpsSamples;
		private float m_LastFramerate;
		private float m_MinFps;
		private float m_MaxFps;
		private float m_FrameCounter;
		private float m_TimeCounter;

		#region Methods
		public override void Init()
		{
			m_InfoOutput = new StringBuilder(200);
			m_AverageFpsTotal = 0;
			m_AverageFpsSamples = 0;
			m_AverageFrameTime = 0;
			m_MinFps = float.MaxValue;
			m_UpdatedEveryFrames = true;
		}

		public override void UpdateInfo()
		{
			//Compute delta time and update counter
			if(m_TimeCounter < m_RefreshTime)
			{
				m_TimeCounter += Time.unscaledDeltaTime;
				m_FrameCounter++;
				return;
			}

			// Frames divided by elapsed seconds, e.g. 30 frames over 0.5 s gives 60 fps. The
			// window can end slightly past m_RefreshTime because the check runs before the frame's
			// time is added.
			m_LastFramerate = m_FrameCounter / m_TimeCounter;
			m_InfoOutput.Length = 0;

			if(m_Fps)
			{
				ComputeFpsLine();
			}

			if(m_AverageFps)
			{
				ComputeAverageFpsLine();
			}

			if(m_MinMaxFps)
			{
				ComputeMinMaxLine();
			}

			//Clear counters
			m_FrameCounter = 0;
			m_TimeCounter = 0;
		}

		void ComputeFpsLine()
		{
			// Milliseconds per frame over the window, e.g. 0.5 s * 1000 / 30 frames is 16.67 ms.
			m_FrameTime = m_TimeCounter * 1000f / m_FrameCounter;

			GetFpsLabelColor(m_InfoOutput, (int)m_LastFramerate);
			m_InfoOutput.Append("Fps: ").Append(m_LastFramerate).Append(" [").Append(m_FrameTime.ToString("0.00")).Append(" ms]").Append(COLORED_LINE_END);
		}

		void ComputeMinMaxLine()
		{
			m_MinFps = Mathf.Min(m_MinFps, m_LastFramerate);
			m_MaxFps = Mathf.Max(m_MaxFps, m_LastFramerate);

			m_InfoOutput.AppendFormat(COLORED_LINE_START, m_FpsNormalColor.ToColorTagExt());
            m_InfoOutput.Append("Min: ").Append(m_MinFps).Append("  Max: ").Append(m_MaxFps).Append(COLORED_LINE_END);
		}

		void ComputeAverageFpsLine()
		{
			m_AverageFpsSamples++;
			m_AverageFpsTotal += m_LastFramerate;
			// m_FrameTime is only refreshed by ComputeFpsLine, so with m_Fps off this adds the
			// value from the last time that method ran.
			m_AverageFrameTime += m_FrameTime;

			var avgFps = m_AverageFpsSamples == 0 ? 0 : m_AverageFpsTotal / m_AverageFpsSamples;
			var avgFrameTime = m_AverageFpsSamples == 0 ? 0 : m_AverageFrameTime / m_AverageFpsSamples;

			GetFpsLabelColor(m_InfoOutput, (int)avgFps);
			m_InfoOutput.Append("Avg: ").Append(avgFps).Append(" [").Append(avgFrameTime.ToString("0.00")).Append(" ms]").Append(COLORED_LINE_END);
		}

		void GetFpsLabelColor(StringBuilder aStringBuilder, int aFpsValue)
		{
			// The critical check runs first. With thresholds 10 and 20, 9 fps is critical, 15 is
			// warning and 20 is normal.
			if(aFpsValue < m_FpsCriticalTreshold)
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_FpsCriticalColor.ToColorTagExt());
			}
			else if(aFpsValue < m_FpsWarningTreshold)
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_FpsWarningColor.ToColorTagExt());
			}
			else
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_FpsNormalColor.ToColorTagExt());
			}
		}

		/// <summary>
		/// Clears the average and min/max history without touching the current window counters.
		/// </summary>
		public void Reset()
		{
	        m_AverageFpsSamples = 0;
			m_AverageFpsTotal = 0;
	        m_AverageFrameTime = 0;
	        m_MinFps = float.MaxValue;
	        m_MaxFps = 0;
		}

		#endregion
	}
}
