// Stand-in for Unity's UnityEngine.SystemInfo (engine not rebuilt): facts about the machine running the stand-in.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType { get { return "Virtual"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// This is a fixed figure here, while Unity reports the machine's memory in megabytes.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
		public static int graphicsShaderLevel { get { return 0; } }
	}
}
