/*
 * A Wagon subtype that declares no members beyond those of Wagon.
 */
namespace com.garrarel.coltexpress
{
	public class JailWagon : Wagon
	{
	}
}
