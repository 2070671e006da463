namespace FrimaTools
{
	/// <summary>
	/// Version of the maker's tools assembly. The game imports the FrimaTools namespace, which a
	/// referenced assembly only has through a type in it.
	/// </summary>
	public static class ToolsVersion
	{
		public const string VERSION = "1.0.0";
	}
}
