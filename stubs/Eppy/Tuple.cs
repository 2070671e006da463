// Stand-in for the Eppy library's Eppy.Tuple factory; its Tuple<T1, T2> is left out, as callers import System too and System.Tuple<T1, T2> (same Item1/Item2) serves them unambiguously.
namespace Eppy
{
	public static class Tuple
	{
		public static System.Tuple<T1, T2> Create<T1, T2>(T1 aItem1, T2 aItem2)
		{
			return new System.Tuple<T1, T2>(aItem1, aItem2);
		}
	}
}
