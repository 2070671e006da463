/*
 * MonoBehaviour that builds an overlay canvas and, each frame, joins the outputs of its stats
 * modules into one rich-text label. Awake resolves the platform config first because UI creation
 * and visibility both read it. Modules already on the GameObject are collected once, while custom
 * string modules added later through the dynamic API live in a keyed dictionary. Update clears the
 * shared buffer, lets modules flagged UpdatedEveryFrames refresh, appends every module's output
 * and drops the final newline. A static instance reference is set in Awake and cleared only by
 * that same instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DorreZo
{
	/// <summary>
	/// Display stats in UI Overlay
	/// </summary>
	public class IglooStatsConsole : MonoBehaviour
	{
		#region Members

		public List<IglooStatsConsoleConfig> m_PlatformConfigList;
		public IglooStatsConsoleConfig.Config m_DefaultConfig;

		private RectTransform m_MainParent;
		private AbstractIglooStatsModule[] m_GenericModules;
		private IglooStatsConsoleConfig.Config m_CurrentConfig;
		private Text m_MainLabel;
		private StringBuilder m_ComputedString;
		private RectTransform m_MainLabelTransform;
		private RectTransform m_BackgroundTransform;

		/// <summary>
		/// Also gates Update, so a hidden console skips all module work.
		/// </summary>
		private bool m_IsActive = true;
		private static IglooStatsConsole m_Instance;
		private static InternalLogWrapper s_Logger;
		/// <summary>
		/// Keyed by an id the caller chooses. Entries are added only through the Add methods, which
		/// reject duplicates.
		/// </summary>
		private readonly Dictionary<string, CustomStringModule> m_CustomModules = new Dictionary<string, CustomStringModule>();

		#endregion

		#region Properties

		public Dictionary<string, CustomStringModule> CustomModules
		{
			get
			{
				return m_CustomModules;
			}
		}

		public static bool IsInstantiated
		{
			get
			{
				return m_Instance != null;
			}
		}

		public static IglooStatsConsole Instance
		{
			get
			{
				return m_Instance;
			}
		}

		/// <summary>
		/// The current visibility of the stats console.
		/// </summary>
		public bool Visible
		{
			get
			{
				return m_IsActive;
			}
			set
			{
				// A request to show is ignored outside debug builds unless the config sets
				// m_ShowInRelease. The parent object is toggled only once the UI exists.
				m_IsActive = value && (Debug.isDebugBuild || m_CurrentConfig.m_ShowInRelease);

				if(m_MainParent != null)
				{
					m_MainParent.gameObject.SetActive(m_IsActive);
				}
			}
		}
		#endregion

		#region Methods

		protected void Awake()
		{
			s_Logger = Debug.GetInternalLogger(Debug.GenerateLoggerName(typeof(IglooStatsConsole), ""));
			m_Instance = this;
			m_ComputedString = new StringBuilder(1000);
			m_CurrentConfig = GetConfig();

			CreateStatsConsoleBaseUi();
			InitModulesFromComponents();

			// Goes through the Visible setter so the canvas object is shown or hidden right away.
			Visible = m_CurrentConfig.m_AutoShow && (Debug.isDebugBuild || m_CurrentConfig.m_ShowInRelease);
		}

		protected IglooStatsConsoleConfig.Config GetConfig()
		{
			// The first entry matching the running platform wins. With no match, the inspector
			// default is used.
			for (var i = 0; i < m_PlatformConfigList.Count; i++)
			{
				if (Application.platform == m_PlatformConfigList[i].m_RuntimePlatform)
				{
					return m_PlatformConfigList[i].m_Config;
				}
			}

			return m_DefaultConfig;
		}

		protected void InitModulesFromComponents()
		{
			// Captured once here. CustomStringModule components added later by AddCustomString sit
			// on the same object but are reached only through m_CustomModules.
			m_GenericModules = GetComponents<AbstractIglooStatsModule>();

			for (var i = 0; i < m_GenericModules.Length; i++)
			{
				m_GenericModules[i].Init();
			}
		}

		protected void CreateStatsConsoleBaseUi()
		{
			// The canvas is parented to this object, so it is destroyed along with it.
			var consoleCanvas = UGuiFactory.CreateBaseCanvas("StatsConsoleScreen", m_CurrentConfig.m_ConsoleCameraDepth);
			consoleCanvas.transform.SetParent(transform);

			// All console elements hang under the canvas's first child.
			m_MainParent = consoleCanvas.transform.GetChild(0).GetComponent<RectTransform>();

			// A 1x1 white sprite lets the Image color alone set the background tint.
			var dummyBackgroundTexture = new Texture2D(1,1, TextureFormat.RGBA32, false);
			dummyBackgroundTexture.SetPixels(0, 0, 1, 1, new[] { Color.white });
			dummyBackgroundTexture.Apply();

			var dummyBackgroundSprite = Sprite.Create(dummyBackgroundTexture, new Rect(0,0,1,1) , Vector2.zero);

			var background = UGuiFactory.CreateImage2D("Background", m_MainParent, dummyBackgroundSprite);
			background.raycastTarget = false;
			background.color = m_CurrentConfig.m_BackgroundColor;
			m_BackgroundTransform = background.rectTransform;

			SetupMainLabel();
			PositionConsoleElement();
		}

		protected void SetupMainLabel()
		{
			m_MainLabel = UGuiFactory.CreateLabel("MainLabel", "", m_CurrentConfig.m_FontSize, m_BackgroundTransform);
			// Rich text is required because module lines carry color and bold tags. The overflow
			// modes let the label grow past its rect instead of wrapping.
			m_MainLabel.supportRichText = true;
			m_MainLabel.resizeTextForBestFit = false;
			m_MainLabel.horizontalOverflow = HorizontalWrapMode.Overflow;
			m_MainLabel.verticalOverflow = VerticalWrapMode.Overflow;
			m_MainLabelTransform = m_MainLabel.GetComponent<RectTransform>();
			m_MainLabel.raycastTarget = false;

			if(m_CurrentConfig.m_Font != null)
			{
				m_MainLabel.font = m_CurrentConfig.m_Font;
			}
		}

		protected void PositionConsoleElement()
		{
			// Offsets are negated for right or top corners, so positive values always move the
			// label inward from its corner.
			var consoleOffsetX = m_CurrentConfig.m_XPositionOffset;
			var consoleOffsetY = m_CurrentConfig.m_YPositionOffset;

			switch (m_CurrentConfig.m_ConsolePosition)
			{
				case IglooStatsConsoleConfig.EConsolePosition.TopLeft:
					m_MainLabel.alignment = TextAnchor.UpperLeft;
					m_MainLabelTransform.anchorMin = m_MainLabelTransform.anchorMax = Vector2.up;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(0, 1), new Vector2(0, 1));
					m_MainLabelTransform.anchoredPosition = new Vector2(consoleOffsetX, -consoleOffsetY);

					// Background bounds are fractions of the parent. For BottomRight, width .35
					// and height .4 give (.65, 0) to (1, .4).
					m_BackgroundTransform.SnapToAnchorBounds(new Vector2(0, 1-m_CurrentConfig.m_BackgroundHeight), new Vector2(m_CurrentConfig.m_BackgroundWidth, 1));
					break;
				case IglooStatsConsoleConfig.EConsolePosition.TopRight:
					m_MainLabel.alignment = TextAnchor.UpperRight;
					m_MainLabelTransform.anchorMin = m_MainLabelTransform.anchorMax = Vector2.one;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(1, 1), new Vector2(1, 1));
					m_MainLabelTransform.anchoredPosition = new Vector2(-consoleOffsetX, -consoleOffsetY);

					m_BackgroundTransform.SnapToAnchorBounds(new Vector2(1 -m_CurrentConfig.m_BackgroundWidth, 1 - m_CurrentConfig.m_BackgroundHeight), new Vector2(1, 1));
					break;
				case IglooStatsConsoleConfig.EConsolePosition.BottomLeft:
					m_MainLabel.alignment = TextAnchor.LowerLeft;
					m_MainLabelTransform.anchorMin = m_MainLabelTransform.anchorMax = Vector2.zero;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(0, 0), new Vector2(0, 0));
					m_MainLabelTransform.anchoredPosition = new Vector2(consoleOffsetX, consoleOffsetY);

					m_BackgroundTransform.SnapToAnchorBounds(new Vector2(0,0), new Vector2(m_CurrentConfig.m_BackgroundWidth,m_CurrentConfig.m_BackgroundHeight));
					break;
				case IglooStatsConsoleConfig.EConsolePosition.BottomRight:
					m_MainLabel.alignment = TextAnchor.LowerRight;
					m_MainLabelTransform.anchorMin = m_MainLabelTransform.anchorMax = Vector2.right;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(1, 0), new Vector2(1, 0));
					m_MainLabelTransform.anchoredPosition = new Vector2(-consoleOffsetX, consoleOffsetY);

					m_BackgroundTransform.SnapToAnchorBounds(new Vector2(1 - m_CurrentConfig.m_BackgroundWidth, 0), new Vector2(1, m_CurrentConfig.m_BackgroundHeight));
					break;
				default:
					m_MainLabel.alignment = TextAnchor.UpperRight;
					m_MainLabelTransform.anchorMin = m_MainLabelTransform.anchorMax = Vector2.up;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(1, 1), new Vector2(1, 1));
					m_MainLabelTransform.anchoredPosition = new Vector2(-consoleOffsetX, -consoleOffsetY);

					m_BackgroundTransform.SnapToAnchorBounds(new Vector2(1 - m_CurrentConfig.m_BackgroundWidth, 1 - m_CurrentConfig.m_BackgroundHeight), new Vector2(1, 1));
					break;
			}
		}

		protected void Update()
		{
			// m_ComputedString is null until Awake has run.
			if (m_IsActive && m_ComputedString != null)
			{
				m_ComputedString.Length = 0;

				UpdateGenericModules();
				UpdateCustomModules();

				// Every module line ends with the newline from COLORED_LINE_END. Removing the last
				// character avoids a blank trailing line.
				if (m_ComputedString.Length > 0)
					m_ComputedString.Remove(m_ComputedString.Length - 1, 1);

				m_MainLabel.text = m_ComputedString.ToString();
			}
		}
		
		protected void UpdateGenericModules()
		{
			if (m_GenericModules.Length > 0)
			{
				for (var i = 0; i < m_GenericModules.Length; i++)
				{
					// Modules that are not flagged keep whatever Init produced and are still
					// appended.
					if (m_GenericModules[i].UpdatedEveryFrames)
					{
						m_GenericModules[i].UpdateInfo();
					}

					m_ComputedString.Append(m_GenericModules[i].InfoOutput);
				}
			}
		}

		protected void UpdateCustomModules()
		{
			if (m_CustomModules.Count > 0)
			{
				foreach (var pair in m_CustomModules)
				{
					// Fixed-text custom modules are appended as built at init. Only
					// function-backed ones are polled.
					if (pair.Value.UpdatedEveryFrames)
					{
						pair.Value.UpdateInfo();
					}

					m_ComputedString.Append(pair.Value.InfoOutput);
				}
			}
		}


	#region dynamic API

		/// <summary>
		/// Adds a fixed-text line under a unique id. A duplicate id only logs a warning and leaves
		/// the existing module in place.
		/// </summary>
		public void AddCustomString(string aModuleId, string aCustomString, Color aFontColor)
		{
			if (m_CustomModules.ContainsKey(aModuleId))
			{
				s_Logger.Warn("There is already a module with this id");
				return;
			}

			var customModule = gameObject.AddComponent<CustomStringModule>();
			var param = new CustomStringModule.CustomStringParam()
			{
				m_CustomString = aCustomString,
				m_FontColor = aFontColor
			};

			customModule.Init(param);
			m_CustomModules.Add(aModuleId, customModule);
		}

		/// <summary>
		/// Works like AddCustomString, but the line comes from aUpdateFunction, called about once
		/// per aRefreshTime seconds. The output stays empty until the first refresh.
		/// </summary>
		public void AddUpdatedCustomString(string aModuleId, Func<string> aUpdateFunction, float aRefreshTime, Color aFontColor)
		{
			if (m_CustomModules.ContainsKey(aModuleId))
			{
				s_Logger.Warn("There is already a module with this id");
				return;
			}

			var customModule = gameObject.AddComponent<CustomStringModule>();
			var param = new CustomStringModule.CustomStringParam()
			{
				m_FontColor = aFontColor,
				m_RefreshTime = aRefreshTime,
				m_UpdateInfoFunc = aUpdateFunction,
			};

			customModule.Init(param);
			m_CustomModules.Add(aModuleId, customModule);
		}

		/// <summary>
		/// Returns null for an unknown id.
		/// </summary>
		public AbstractIglooStatsModule GetCustomModule(string aModuleId)
		{
			if (m_CustomModules.ContainsKey(aModuleId))
			{
				return m_CustomModules[aModuleId];
			}

			return null;
		}

		public void RemoveCustomModule(string aModuleId)
		{
			if (m_CustomModules.ContainsKey(aModuleId))
			{
				// Destroys the component as well as dropping its entry, so the module is no longer
				// appended from the next frame.
				Object.Destroy(m_CustomModules[aModuleId]);
				m_CustomModules.Remove(aModuleId);
			}
		}

		public void RemoveAllCustomModule()
		{
			// Destroy does not change the dictionary, so enumerating it here is allowed. The
			// dictionary is cleared afterwards.
			foreach (var module in m_CustomModules)
			{
				Object.Destroy(module.Value);
			}

			m_CustomModules.Clear();
		}
	#endregion

		protected void OnDestroy()
		{
			// Leaves the static reference alone if another console has since replaced it.
			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}

		#endregion
	}
}
