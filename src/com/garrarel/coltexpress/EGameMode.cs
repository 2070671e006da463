/*
 * Game modes, where None is 0 and therefore the default value.
 */
using PlayRealDataObjects;
using DorreZo;
using GenericAction;

namespace com.garrarel.coltexpress
{
	public enum EGameMode
	{
		 // Declaration
		None,
		Story,
		Classic
	}
}
