/*
 * Holds one TemplateCache, created with the manager and never reassigned, exposed through a
 * getter.
 */
using frima.common.patterns;

namespace com.garrarel.snowstorm.template
{
	public class TemplateManager : Singleton<TemplateManager>
	{
		private readonly TemplateCache m_TemplateCache = new TemplateCache();

		public TemplateCache TemplateCache
		{
			get { return m_TemplateCache; }
		}
	}
}
