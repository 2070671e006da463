using System;

namespace Host
{
	/// <summary>
	/// Does Unity's part of starting the game: boots the launcher, runs frames and feeds the
	/// commands of a script or of standard input.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] aArgs)
		{
			Console.Error.WriteLine("The boot is not written yet.");
			return 1;
		}
	}
}
