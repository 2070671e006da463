/*
 * Seven story kinds numbered 0 to 6, with the tutorial first.
 */
namespace com.garrarel.coltexpress
{
	public enum EStoryType
	{
		Tutorial = 0,
		BelleStory,
		CheyenneStory,
		DjangoStory,
		DocStory,
		GhostStory,
		TucoStory
	}
}
