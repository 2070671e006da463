// Stand-in only (no Unity counterpart): the "screen" as text; each active object carrying UI or a screen component, as an indented path line with its values
// (and the labels its OnGUI drew, a line each).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class UIDump
	{
		public static string Dump()
		{
			StringBuilder builder = new StringBuilder();
			foreach (GameObject root in EngineLoop.RootObjects)
			{
				Append(builder, root, 0);
			}
			return builder.ToString();
		}

		public static string PathOf(GameObject aObject)
		{
			List<string> names = new List<string>();
			for (Transform current = aObject.transform; current != null; current = current.parent)
			{
				names.Insert(0, current.name);
			}
			return string.Join("/", names);
		}

		private static void Append(StringBuilder aBuilder, GameObject aObject, int aDepth)
		{
			if (!aObject.activeSelf)
			{
				return;
			}
			string values = Describe(aObject);
			if (values.Length > 0)
			{
				aBuilder.Append(' ', aDepth * 2).Append(PathOf(aObject)).Append(values).Append('\n');
				aDepth++;
			}
			List<string> labels;
			if (GUI.s_Labels.TryGetValue(aObject, out labels))
			{
				foreach (string label in labels)
				{
					aBuilder.Append(' ', aDepth * 2).Append(Quote(label)).Append('\n');
				}
			}
			foreach (Transform child in aObject.transform)
			{
				Append(aBuilder, child.gameObject, aDepth);
			}
		}

		private static string Describe(GameObject aObject)
		{
			StringBuilder values = new StringBuilder();
			foreach (Component component in aObject.GetComponents<Component>())
			{
				if (component is Behaviour behaviour && !behaviour.enabled)
				{
					continue;
				}
				string value = Describe(component);
				if (value != null)
				{
					values.Append(' ').Append(value);
				}
			}
			if (GUI.s_Labels.ContainsKey(aObject))
			{
				values.Append(" [OnGUI]");
			}
			CanvasGroup group = aObject.GetComponent<CanvasGroup>();
			if (values.Length > 0 && group != null && group.enabled && group.alpha <= 0f)
			{
				values.Append(" [hidden]");
			}
			return values.ToString();
		}

		private static string Describe(Component aComponent)
		{
			switch (aComponent)
			{
				case Button button:
					return button.IsInteractable() ? "[Button]" : "[Button disabled]";
				case Toggle toggle:
					return "[Toggle " + (toggle.isOn ? "on" : "off") + (toggle.IsInteractable() ? "]" : " disabled]");
				case Slider slider:
					return "[Slider " + slider.value.ToString("0.###", CultureInfo.InvariantCulture) + "]";
				case InputField input:
					return "[InputField " + Quote(input.text) + "]";
				case TMP_InputField input:
					return "[TMP_InputField " + Quote(input.text) + "]";
				case Image image:
					return image.sprite != null ? "[Image " + image.sprite.name + "]" : null;
				case Text text:
					return Quote(text.text);
				case TMP_Text text:
					return Quote(text.text);
			}
			for (Type type = aComponent.GetType(); type != null; type = type.BaseType)
			{
				if (type.Name == "UIScreen")
				{
					return "[" + aComponent.GetType().Name + "]";
				}
			}
			return null;
		}

		private static string Quote(string aText)
		{
			return "\"" + aText.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";
		}
	}
}
