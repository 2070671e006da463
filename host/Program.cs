using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
	/// <summary>
	/// Does Unity's part of starting the game: creates the boot scene's objects, runs frames and feeds
	/// the commands of a script (or of standard input), one a line:
	/// wait 3s | wait 10 (frames) | click obj | tap obj | drag obj x y [x y ...] | key KeyCode[+KeyCode…] | type obj text | toggle obj | dump | quit.
	/// An object is named by its path ("Root/Child/Leaf", the end of a path, or a unique name; "(Clone)" may be left out; "obj#2" takes the second of several objects alike).
	/// </summary>
	public static class Program
	{
		public const string LauncherType = "BelmeZa.Launcher, Game";
		public const int FramesAfterCommand = 3;
		public const int DragFrames = 5;
		public const string ObbScene = "ObbDownload";
		public const string LauncherScene = "ApplicationLauncher";

		public static int Main(string[] aArgs)
		{
			if (aArgs.Length > 0 && !File.Exists(aArgs[0]))
			{
				Console.Error.WriteLine("host: no script " + aArgs[0]);
				return 1;
			}
			if (aArgs.Length > 0)
			{
				using (StreamReader script = File.OpenText(aArgs[0]))
				{
					Run(script);
				}
			}
			else
			{
				Run(Console.In);
			}
			return 0;
		}

		// Boots, runs the commands up to quit or the end of the script, then quits the application (OnApplicationQuit).
		public static void Run(TextReader aScript)
		{
			Boot();
			string line;
			while ((line = aScript.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line);
				try
				{
					if (!Execute(line))
					{
						break;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("host: " + e);
				}
			}
			Application.Quit();
		}

		// The Android build starts on the expansion-file scene, which loads the boot scene (ApplicationLauncher) once the file is there.
		public static void Boot()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				// The game's scripts are loaded before the first scene, as Unity does.
				Type.GetType(LauncherType);
				SceneManager.sceneLoaded += LauncherSceneLoaded;
				SceneManager.LoadScene(ObbScene);
				return;
			}
			BootLauncher();
		}

		private static void LauncherSceneLoaded(Scene aScene, LoadSceneMode aMode)
		{
			if (aScene.name == LauncherScene)
			{
				SceneManager.sceneLoaded -= LauncherSceneLoaded;
				BootLauncher();
			}
		}

		// The boot scene: the launcher object, and the game and audio objects from their asset descriptions.
		private static void BootLauncher()
		{
			GameObject launcher = new GameObject("Launcher");
			Type launcherType = Type.GetType(LauncherType);
			if (launcherType != null)
			{
				launcher.AddComponent(launcherType);
			}
			else
			{
				Console.WriteLine("host: no launcher type " + LauncherType);
			}
			GameObject game = Resources.Load<GameObject>("Game");
			if (game != null)
			{
				Object.DontDestroyOnLoad(Object.Instantiate(game));
			}
			GameObject audio = Resources.Load<GameObject>("Audio");
			if (audio != null)
			{
				GameObject audioObject = Object.Instantiate(audio);
				audioObject.name = "Audio";
				Object.DontDestroyOnLoad(audioObject);
			}
			else
			{
				Console.WriteLine("host: no Audio asset");
			}
		}

		// Runs one command and the frames after it; false on quit.
		public static bool Execute(string aLine)
		{
			int space = aLine.IndexOf(' ');
			string command = space < 0 ? aLine : aLine.Substring(0, space);
			string rest = space < 0 ? string.Empty : aLine.Substring(space + 1).Trim();
			switch (command)
			{
				case "quit":
					return false;
				case "wait":
					Wait(rest);
					return true;
				case "dump":
					Console.Write(UIDump.Dump());
					return true;
				case "click":
				case "toggle":
					Click(rest);
					break;
				case "tap":
					Tap(rest);
					break;
				case "drag":
					Drag(rest);
					break;
				case "key":
					Key(rest);
					break;
				case "type":
					TypeText(rest);
					break;
				default:
					Console.WriteLine("host: unknown command " + command);
					return true;
			}
			EngineLoop.RunFrames(FramesAfterCommand);
			return true;
		}

		private static void Wait(string aArgument)
		{
			bool seconds = aArgument.EndsWith("s");
			float amount;
			if (!float.TryParse(seconds ? aArgument.Substring(0, aArgument.Length - 1) : aArgument, NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
			{
				Console.WriteLine("host: wait needs frames (wait 10) or seconds (wait 3s)");
			}
			else if (seconds)
			{
				EngineLoop.RunSeconds(amount);
			}
			else
			{
				EngineLoop.RunFrames((int)amount);
			}
		}

		private static void Click(string aPath)
		{
			GameObject target = FindPointable(aPath);
			if (target != null)
			{
				EventSystem.current.Click(target);
			}
		}

		private static void Tap(string aPath)
		{
			GameObject target = FindPointable(aPath);
			if (target != null)
			{
				int finger = Input.BeginTouch(target, ScreenPosition(target));
				EngineLoop.Frame();
				Input.EndTouch(finger);
				EngineLoop.Frame();
			}
		}

		// drag obj x y [x y ...]: one touch moved by each x, y in turn (a closed path draws a circle).
		private static void Drag(string aArguments)
		{
			string[] words = aArguments.Split(' ');
			int first = words.Length;
			float number;
			while (first > 1 && float.TryParse(words[first - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				first--;
			}
			first += (words.Length - first) % 2;
			if (words.Length - first < 2)
			{
				Console.WriteLine("host: drag needs an object and x y");
				return;
			}
			GameObject target = FindPointable(string.Join(" ", words, 0, first));
			if (target == null)
			{
				return;
			}
			int finger = Input.BeginTouch(target, ScreenPosition(target));
			EngineLoop.Frame();
			for (int pair = first; pair < words.Length; pair += 2)
			{
				float x = float.Parse(words[pair], NumberStyles.Float, CultureInfo.InvariantCulture);
				float y = float.Parse(words[pair + 1], NumberStyles.Float, CultureInfo.InvariantCulture);
				for (int i = 0; i < DragFrames; i++)
				{
					Input.MoveTouch(finger, new Vector2(x / DragFrames, y / DragFrames));
					EngineLoop.Frame();
				}
			}
			Input.EndTouch(finger);
			EngineLoop.Frame();
		}

		// key A+B+C: the keys held together, pressed in the same frame.
		private static void Key(string aNames)
		{
			List<KeyCode> keys = new List<KeyCode>();
			foreach (string name in aNames.Split('+'))
			{
				KeyCode key;
				if (!Enum.TryParse(name, true, out key))
				{
					Console.WriteLine("host: no key " + name);
					return;
				}
				keys.Add(key);
			}
			keys.ForEach(Input.PressKey);
			EngineLoop.Frame();
			keys.ForEach(Input.ReleaseKey);
			EngineLoop.Frame();
		}

		// type <input> <text>: the input's path may be quoted when it holds spaces; a TextMesh Pro field then ends its edit (onEndEdit).
		private static void TypeText(string aArguments)
		{
			string path;
			string text;
			if (aArguments.StartsWith("\""))
			{
				int end = aArguments.IndexOf('"', 1);
				path = end < 0 ? aArguments.Substring(1) : aArguments.Substring(1, end - 1);
				text = end < 0 ? string.Empty : aArguments.Substring(end + 1).TrimStart();
			}
			else
			{
				int space = aArguments.IndexOf(' ');
				path = space < 0 ? aArguments : aArguments.Substring(0, space);
				text = space < 0 ? string.Empty : aArguments.Substring(space + 1);
			}
			GameObject target = FindObject(path);
			if (target == null)
			{
				return;
			}
			InputField input = target.GetComponent<InputField>();
			TMP_InputField tmpInput = target.GetComponent<TMP_InputField>();
			if (input != null)
			{
				input.text = text;
			}
			else if (tmpInput != null)
			{
				tmpInput.text = text;
				tmpInput.onEndEdit.Invoke(tmpInput.text);
			}
			else
			{
				Console.WriteLine("host: " + UIDump.PathOf(target) + " has no input field");
			}
		}

		private static Vector2 ScreenPosition(GameObject aTarget)
		{
			Camera camera = Camera.main;
			if (!(aTarget.transform is RectTransform) && camera != null)
			{
				Vector3 position = camera.WorldToScreenPoint(aTarget.transform.position);
				return new Vector2(position.x, position.y);
			}
			return new Vector2(Screen.width / 2f, Screen.height / 2f);
		}

		private static GameObject FindPointable(string aPath)
		{
			GameObject target = FindObject(aPath);
			if (target != null && EventSystem.IsRaycastBlocked(target))
			{
				Console.WriteLine("host: " + UIDump.PathOf(target) + (target.activeInHierarchy ? " does not take the pointer now (CanvasGroup)" : " is not active"));
				return null;
			}
			return target;
		}

		// A full path, the end of a path, or a name; among several, the active ones, then the one with that full path;
		// "path#N" takes the N-th (from 1, in creation order) of objects sharing that path (e.g. several roof-move buttons).
		public static GameObject FindObject(string aPath)
		{
			string wanted = Plain(aPath.Trim().Trim('"'));
			int index = 0;
			int hash = wanted.LastIndexOf('#');
			if (hash > 0 && int.TryParse(wanted.Substring(hash + 1), out index) && index > 0)
			{
				wanted = wanted.Substring(0, hash);
			}
			else
			{
				index = 0;
			}
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in EngineLoop.RootObjects)
			{
				Collect(root.transform, all);
			}
			List<GameObject> found = all.FindAll(aObject =>
			{
				string path = Plain(UIDump.PathOf(aObject));
				return path == wanted || path.EndsWith("/" + wanted);
			});
			found = Prefer(found, aObject => aObject.activeInHierarchy);
			found = Prefer(found, aObject => Plain(UIDump.PathOf(aObject)) == wanted);
			if (index > 0 && index <= found.Count)
			{
				return found[index - 1];
			}
			if (found.Count == 1)
			{
				return found[0];
			}
			Console.WriteLine(found.Count == 0 ? "host: no object " + aPath : "host: " + aPath + " names " + found.Count + " objects: " + string.Join(", ", found.Take(5).Select(UIDump.PathOf)));
			return null;
		}

		private static List<GameObject> Prefer(List<GameObject> aFound, Predicate<GameObject> aBetter)
		{
			List<GameObject> better = aFound.FindAll(aBetter);
			return aFound.Count > 1 && better.Count > 0 ? better : aFound;
		}

		private static void Collect(Transform aTransform, List<GameObject> aObjects)
		{
			aObjects.Add(aTransform.gameObject);
			foreach (Transform child in aTransform)
			{
				Collect(child, aObjects);
			}
		}

		private static string Plain(string aPath)
		{
			return aPath.Replace("(Clone)", string.Empty);
		}
	}
}
