/*
 * Per-platform settings for the stats console. Each entry pairs a RuntimePlatform with the layout
 * and visibility options used when that platform matches.
 */
using System;
using UnityEngine;

namespace DorreZo
{
	/// <summary>
	/// Display stats in UI Overlay
	/// </summary>
	[Serializable]
	public class IglooStatsConsoleConfig
	{
		public enum EConsolePosition
		{
			TopLeft,
			TopRight,
			BottomRight,
			BottomLeft
		}

		[Serializable]
		public class Config
		{
			public bool m_ShowInRelease;
			public bool m_AutoShow = true;

			//Normally HUD should be at 32700
			public int m_ConsoleCameraDepth = 32700;
			public EConsolePosition m_ConsolePosition = EConsolePosition.BottomLeft;
			public int m_XPositionOffset = 10;
			public int m_YPositionOffset = 10;
			public Font m_Font;
			public int m_FontSize = 12;

			//Background config
			public Color m_BackgroundColor = Color.grey;
			/// <summary>
			/// Fractions of the parent rect measured from the chosen corner, e.g. .35 by .4 in the
			/// top left covers anchors (0, .6) to (.35, 1).
			/// </summary>
			public float m_BackgroundWidth = .35f;
			public float m_BackgroundHeight = .4f;
		}

		public RuntimePlatform m_RuntimePlatform;
		public Config m_Config;
	}
}
