// Stand-in for Unity's UnityEngine.Resources (engine not rebuilt): loads the asset descriptions Resources/<path>.json (cached per path);
// art with no description is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly HashSet<string> s_ArtTypes = new HashSet<string>
		{
			"Material", "Sprite", "Texture", "Texture2D", "AnimationClip", "Font", "AudioClip", "Mesh", "RenderTexture", "TMP_FontAsset", "Shader", "RuntimeAnimatorController"
		};

		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();
		private static string s_RootPath;

		// Stand-in only: the folder the descriptions are read from (default: Resources beside the program).
		public static string RootPath
		{
			get { return s_RootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set
			{
				s_RootPath = value;
				ClearCache();
			}
		}

		internal static void ClearCache()
		{
			s_Cache.Clear();
			s_Placeholders.Clear();
		}

		public static Object Load(string aPath)
		{
			return Load(aPath, typeof(Object));
		}

		public static T Load<T>(string aPath) where T : Object
		{
			return (T)Load(aPath, typeof(T));
		}

		public static Object Load(string aPath, Type aSystemTypeInstance)
		{
			if (string.IsNullOrEmpty(aPath))
			{
				return null;
			}
			string path = aPath.Replace('\\', '/').Trim('/');
			Object loaded;
			if (!s_Cache.TryGetValue(path, out loaded))
			{
				loaded = ResourceLoader.Load(path);
				s_Cache[path] = loaded;
			}
			if (loaded == null)
			{
				// A missing asset gives null in Unity. Here, an art type named in s_ArtTypes still
				// gets a blank placeholder, made once per path and type and named after the last
				// path part.
				return Placeholder(path, aSystemTypeInstance);
			}
			return OfType(loaded, aSystemTypeInstance);
		}

		public static Object[] LoadAll(string aPath, Type aSystemTypeInstance)
		{
			string path = aPath.Replace('\\', '/').Trim('/');
			string folder = Path.Combine(RootPath, path);
			List<Object> found = new List<Object>();
			if (!Directory.Exists(folder))
			{
				return found.ToArray();
			}
			string[] files = Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				string relative = Path.GetRelativePath(RootPath, file).Replace('\\', '/');
				Object asset = Load(relative.Substring(0, relative.Length - ".json".Length), aSystemTypeInstance);
				if (asset != null)
				{
					found.Add(asset);
				}
			}
			return found.ToArray();
		}

		public static Object[] LoadAll(string aPath)
		{
			return LoadAll(aPath, typeof(Object));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and the operation is done at once, unlike Unity, which frees
			// unused assets asynchronously.
			return new AsyncOperation { isDone = true };
		}

		// A prefab asked as one of its root's components gives that component, as in Unity.
		private static Object OfType(Object aLoaded, Type aType)
		{
			if (aType.IsInstanceOfType(aLoaded))
			{
				return aLoaded;
			}
			if (aLoaded is GameObject gameObject && typeof(Component).IsAssignableFrom(aType))
			{
				return gameObject.GetComponent(aType);
			}
			return null;
		}

		private static Object Placeholder(string aPath, Type aType)
		{
			if (!s_ArtTypes.Contains(aType.Name) || aType.IsAbstract)
			{
				return null;
			}
			string key = aPath + "|" + aType.FullName;
			Object placeholder;
			if (!s_Placeholders.TryGetValue(key, out placeholder))
			{
				placeholder = (Object)ObjectCloner.CreateInstance(aType);
				placeholder.name = aPath.Substring(aPath.LastIndexOf('/') + 1);
				s_Placeholders[key] = placeholder;
			}
			return placeholder;
		}
	}
}
