namespace frima.common.patterns
{
	/// <summary>
	/// One shared instance of a plain class, created on first use.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		private static T s_Instance;

		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new T();
				}
				return s_Instance;
			}
		}
	}
}
