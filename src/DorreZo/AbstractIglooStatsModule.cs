/*
 * Base for stats modules. Each subclass fills the shared m_InfoOutput buffer with rich-text lines,
 * and the console appends that buffer every frame. The console calls UpdateInfo first only when
 * UpdatedEveryFrames is set. Every line is wrapped in a bold color tag and ends with a newline.
 */
using System.Text;
using BelmeZa.Extension.Unity;
using UnityEngine;

namespace DorreZo
{
	public abstract class AbstractIglooStatsModule : MonoBehaviour
	{
		#region Constant
		/// <summary>
		/// The {0} placeholder receives the text that ToColorTagExt produces for the chosen color.
		/// </summary>
		protected const string COLORED_LINE_START = "<color={0}><b>";
		protected const string COLORED_LINE_END = "</b></color>\n";
		#endregion

		#region Members
		/// <summary>
		/// The console reads this flag to decide whether to call UpdateInfo each frame.
		/// </summary>
		protected bool m_UpdatedEveryFrames;
		protected StringBuilder m_InfoOutput;
		protected Color m_DefaultColor;
		#endregion

		#region Properties

		public bool UpdatedEveryFrames
		{
			get
			{
				return m_UpdatedEveryFrames;
			}
		}
		public StringBuilder InfoOutput
		{
			get
			{
				return m_InfoOutput;
			}
		}

		public Color DefaultColor
		{
			get
			{
				return m_DefaultColor;
			}
			set
			{
				m_DefaultColor = value;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Init the module and the value used to generate the string
		/// </summary>
		public abstract void Init();

		/// <summary>
		/// Generate the whole string for the current scenario
		/// </summary>
		public abstract void UpdateInfo();

		public void UpdateStringOutput(StringBuilder aOutput)
		{
			UpdateStringOutput(aOutput, m_DefaultColor);
		}

		public void UpdateStringOutput(string aOutput)
		{
			UpdateStringOutput(new StringBuilder(aOutput), m_DefaultColor);
		}

		public void UpdateStringOutput(string aOutput, Color aStringColor)
		{
			UpdateStringOutput(new StringBuilder(aOutput), aStringColor);
		}

		/// <summary>
		/// Replaces the whole buffer with one colored line. m_InfoOutput must already exist, so the
		/// subclass Init has to run first.
		/// </summary>
		public void UpdateStringOutput(StringBuilder aOutput, Color aStringColor)
		{
			m_InfoOutput.Length = 0;
			m_InfoOutput.AppendFormat(COLORED_LINE_START, aStringColor.ToColorTagExt()).Append(aOutput).Append(COLORED_LINE_END);
		}
		#endregion
	}
}
