/*
 * Keeps templates in a Cache keyed by Id, which TemplateLoader fills as it deserializes each
 * census item; lookups cast the result to the type the caller asks for.
 */
using System.Collections.Generic;
using System.Linq;
using frima.common.caching;

namespace com.garrarel.snowstorm.template
{
	public class TemplateCache
	{
		private readonly Cache<Template, string> m_Cache = new Cache<Template, string>(aTemplate => aTemplate.Id);

		public Cache<Template, string> Cache
		{
			get { return m_Cache; }
		}

		public void Add(Template aTemplate)
		{
			m_Cache.Add(aTemplate);
		}

		public T Get<T>(string aId) where T : Template
		{
			// A null id returns null without a lookup; a cached template of another type makes the
			// cast throw InvalidCastException.
			return aId == null ? null : (T)m_Cache.Get(aId);
		}

		public List<T> GetByType<T>() where T : Template
		{
			// Scans every cached value and keeps those of type T or a subclass, so the cost grows
			// with the size of the cache.
			return m_Cache.Values.OfType<T>().ToList();
		}
	}
}
