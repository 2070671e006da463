/*
 * Base class of the templates; TemplateCache keys each template by its Id string.
 */
using System;

namespace com.garrarel.snowstorm.template
{
	[Serializable]
	public class Template
	{
		public string Id { get; set; }

		public string Name { get; set; }
	}
}
