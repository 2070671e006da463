/*
 * Samples memory use every m_RefreshTime seconds of unscaled time. It writes colored lines for
 * allocated, reserved and managed heap sizes in mebibytes, plus the running minimum, maximum and
 * average of the allocated figure. The allocation line runs before the min/max and average lines,
 * which reuse the value it stores.
 */
using System.Text;
using BelmeZa.Extension.Unity;
using UnityEngine;

namespace DorreZo
{
	public class MemoryStatsModule : AbstractIglooStatsModule
	{
		/// <summary>
		/// 2^20 bytes. Integer division truncates, so 314572800 bytes becomes 300.
		/// </summary>
		const int BYTES_PER_MEBIBYTE = 1048576;

		[Header("Mem Treshold Settings")]
		public uint m_MemWarningTreshold = 250;
		public Color m_MemWarningColor = Color.yellow;
		public uint m_MemCriticalTreshold = 400;
		public Color m_MemCriticalColor = Color.red;
		public Color m_MemNormalColor = Color.green;

		[Range(.1f, 5f)]
		public float m_RefreshTime = .5f;

		public bool m_MemoryAlloc;
		public bool m_MemoryTotal;
		public bool m_MonoMemoryAlloc;
		public bool m_MemoryMinMax;
		public bool m_AverageMemory;

		//Memory stats
		private float m_FrameTime;
		private long m_AverageMemAlloc;
		private long m_AverageMemAllocSamples;
		private uint m_MemAlloc;
		private uint m_MemTotal;
		private long m_MonoAlloc;
		private int m_MaxAlloc;
		private int m_MinAlloc;
		private string m_AverageMemAllocString;
		private uint m_AverageMemAllocIndex;
		private float m_TimeCounter;

		#region Methods
		public override void Init()
		{
			m_InfoOutput = new StringBuilder(200);

			m_AverageMemAlloc = 0;
			m_MinAlloc = int.MaxValue;
			m_UpdatedEveryFrames = true;
		}

		public override void UpdateInfo()
		{
			if(m_TimeCounter < m_RefreshTime)
			{
				m_TimeCounter += Time.unscaledDeltaTime;
				return;
			}

			// No frame count is kept; the window only controls how often memory is queried.
			m_InfoOutput.Length = 0;

			if(m_MemoryAlloc)
			{
				ComputeMemAllocLine();
			}

			if(m_MemoryTotal)
			{
				ComputeMemTotalLine();
			}

			if(m_MonoMemoryAlloc)
			{
				ComputeMonoAllocLine();
			}

			if(m_MemoryMinMax)
			{
				ComputeMinMaxLine();
			}

			if(m_AverageMemory)
			{
				ComputeAverageMemLine();
			}

			//Clear counters
			m_TimeCounter = 0;
		}

		void ComputeMemAllocLine()
		{
			// Truncated to whole mebibytes before the thresholds are applied.
			m_MemAlloc = (uint)(Profiler.GetTotalAllocatedMemory() / BYTES_PER_MEBIBYTE);

			GetMemoryLabelColor(m_InfoOutput, m_MemAlloc);
			m_InfoOutput.Append("MemAlloc : ").Append(m_MemAlloc).Append(" mb").Append(COLORED_LINE_END);
		}

		void ComputeMemTotalLine()
		{
			m_MemTotal = (uint)(Profiler.GetTotalReservedMemory() / BYTES_PER_MEBIBYTE);

			m_InfoOutput.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
			m_InfoOutput.Append("MemTotal: ").Append(m_MemTotal).Append(" mb").Append(COLORED_LINE_END);
		}

		void ComputeMonoAllocLine()
		{
			// GC.GetTotalMemory(false) reports managed heap bytes without forcing a collection
			// first.
			m_MonoAlloc = System.GC.GetTotalMemory(false) / BYTES_PER_MEBIBYTE;

			m_InfoOutput.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
			m_InfoOutput.Append("MonoAlloc: ").Append(m_MonoAlloc).Append(" mb").Append(COLORED_LINE_END);
		}

		void ComputeMinMaxLine()
		{
			// Reads m_MemAlloc as last stored by ComputeMemAllocLine. With m_MemoryAlloc off, that
			// value stays 0.
			m_MinAlloc = Mathf.Min(m_MinAlloc, (int)m_MemAlloc);
			m_MaxAlloc = Mathf.Max(m_MaxAlloc, (int)m_MemAlloc);

			m_InfoOutput.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
			m_InfoOutput.Append("MemMin: ").Append(m_MinAlloc).Append("  MemMax: ").Append(m_MaxAlloc).Append(COLORED_LINE_END);
		}

		void ComputeAverageMemLine()
		{
			m_AverageMemAllocSamples++;
			m_AverageMemAlloc += m_MemAlloc;

			// Integer division of the running sum, e.g. samples of 100 and 101 give 201 / 2 = 100.
			var avgMemAlloc = m_AverageMemAllocSamples == 0 ? 0 : m_AverageMemAlloc / m_AverageMemAllocSamples;

			m_InfoOutput.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
			m_InfoOutput.Append("MemAvg: ").Append(avgMemAlloc).Append(COLORED_LINE_END);
		}

		void GetMemoryLabelColor(StringBuilder aStringBuilder, uint aMemValue)
		{
			// The comparisons are strictly greater-than. With thresholds 250 and 400, 250 stays
			// normal, 251 is warning and 401 is critical.
			if(aMemValue > m_MemCriticalTreshold)
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_MemCriticalColor.ToColorTagExt());
			}
			else if(aMemValue > m_MemWarningTreshold)
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_MemWarningColor.ToColorTagExt());
			}
			else
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
			}
		}

		/// <summary>
		/// Clears the running average and min/max history, so the next samples start them over.
		/// </summary>
		public void Reset()
		{
	        m_AverageMemAllocSamples = 0;
			m_AverageMemAlloc = 0;
	        m_MinAlloc = int.MaxValue;
	        m_MaxAlloc = 0;
		}

		#endregion
	}
}
