// Stand-in for Unity's UnityEngine.Profiler (engine not rebuilt): memory figures taken from the .NET runtime (reserved: the process's working set).
using System;

namespace UnityEngine
{
	public static class Profiler
	{
		public static long GetTotalAllocatedMemory()
		{
			return GC.GetTotalMemory(false);
		}

		public static long GetTotalReservedMemory()
		{
			return Environment.WorkingSet;
		}
	}
}
