using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using com.colossus.common;
using allalor.common.patterns;
using allalor.common.utilities;
using allalor.coltexpress.input;

public static class TemplateManagerExtensions
{
    #region PUBLIC METHODS

    /// <summary>
    /// Gets a template of type T from the cache.
    /// Throw exception if the id is unknown in the templates data.
    /// Throw exception if expected type T do not match with instanciated template type (whithout conditional)
    /// </summary>
    /// <typeparam name="T">The template type</typeparam>
    /// <param name="aId">The template instance identifier</param>
    /// <returns>The template instance or assert false</returns>
    public static T GetTemplate<T>(this TemplateManager aInstance, string aId) where T : com.garrarel.snowstorm.template.Template
    {
        // The extension target aInstance is ignored; the lookup always goes through the shared
        // TemplateManager.Instance cache, so any instance passed in gives the same result.
        return com.garrarel.snowstorm.template.TemplateManager.Instance.TemplateCache.Get<T>(aId);
    }

    /// <summary>
    /// Gets the template list of the T template type.
    /// </summary>
    /// <typeparam name="T">The template type</typeparam>
    /// <returns>Null if no template of this type found. ATTENTION : when using this method, you should MAKE SURE that you are using the TemplateCache, DONT USE TypesToTemplatesCache of TemplateManager from the template package            
    /// <remarks>TypesToTemplatesCache  return a template of object type (all or nothing)</remarks> </returns>
    public static List<T> GetTemplateList<T>(this TemplateManager aInstance) where T : com.garrarel.snowstorm.template.Template
    {
        // Reads from TemplateCache rather than TypesToTemplatesCache, which holds templates typed
        // as plain objects and would need a cast.
        List<T> lTemplates = com.garrarel.snowstorm.template.TemplateManager.Instance.TemplateCache.GetByType<T>();
        
        return lTemplates;
    }
    
    /// <summary>
    /// Gets the template list of the T template type. In order to optimise, it cast the List of Template from the TypesToTemplatesCache
    /// ATTENTION : when using this method, you should MAKE SURE that you are using the TypesToTemplatesCache
    /// </summary>
    /// <typeparam name="T">The template type</typeparam>
    /// <returns>Null if no template of this type found.</returns>
    public static List<T> GetTemplateListByType<T>(this TemplateManager aInstance) where T : com.garrarel.snowstorm.template.Template
    {
        // Get on TypesToTemplatesCache is not null-checked here, and Cast<T> throws if any entry
        // in the list is not a T, so the stored list must hold only T.
        List<T> lTemplates = aInstance.TypesToTemplatesCache.Get(typeof(T)).Cast<T>().ToList();
        return lTemplates;
    }

    /// <summary>
    /// Gets the first template from the template list.
    /// ATTENTION : When using this method, you should MAKE SURE that you are using the TemplateCache, DONT USE TypesToTemplatesCache of TemplateManager from the template package
    /// </summary>
    /// <typeparam name="T">The template type</typeparam>
    /// <returns>Null if no template of this type found.</returns>
    public static T GetFirstTemplate<T>(this TemplateManager aInstance) where T : com.garrarel.snowstorm.template.Template
    {
        // Count is read straight away, so this depends on GetByType returning a list rather than
        // null when no template of type T exists.
        List<T> lTemplates = com.garrarel.snowstorm.template.TemplateManager.Instance.TemplateCache.GetByType<T>();

        if (lTemplates.Count > 0)
        {
            // Returns whichever template the cache lists first; no other ordering is applied here.
            return lTemplates[0];
        }
        
        return null;
    }

	#endregion

    #region PRIVATE METHODS
    /// <summary>
    /// Search for a missing id in data
    /// </summary>
    /// <typeparam name="T">The template type</typeparam>
    /// <param name="aType">The template type to search</param>
    /// <param name="aTemplate">The output template, reset to null</param>
    [Conditional("PROJECT_EDITOR")]
    private static void FindMissingTemplate<T>( System.Type aType, ref T aTemplate ) where T : com.garrarel.snowstorm.template.Template
    {
        // Calls to this method are removed at compile time unless PROJECT_EDITOR is defined, so
        // callers must not depend on the reset happening.
        aTemplate = null;
    }

    #endregion
}
