/*
 * Lobby panels numbered 0–2, where Chat at 0 is the default.
 */
using PlayRealDataObjects;
using DorreZo;
using GenericAction;

namespace com.garrarel.coltexpress
{
	public enum ELobbyPanel
	{
		 // Declaration
		Chat,
		Favorites,
		Ignore
	}
}
