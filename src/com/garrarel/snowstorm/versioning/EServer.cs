/*
 * Enumerates the servers known to the versioning code.
 */
namespace com.garrarel.snowstorm.versioning
{
	public enum EServer
	{
		DEV,
		QA,
		DESIGN
	}
}
