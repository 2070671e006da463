using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks an object that is shown only on the listed platforms (see PlatformDependentEnabler).
/// </summary>
public class EnableOnPlatforms : MonoBehaviour
{
    public enum EPlatform
    {
        Android,
        IOS
    }

    public List<EPlatform> m_Platforms = new List<EPlatform>();

    /// <summary>
    /// Woken on a platform it does not list, the object hides itself.
    /// </summary>
    void Awake()
    {
        bool lListed = Application.platform == RuntimePlatform.Android ? m_Platforms.Contains(EPlatform.Android)
            : Application.platform == RuntimePlatform.IPhonePlayer && m_Platforms.Contains(EPlatform.IOS);
        if (!lListed)
        {
            gameObject.SetActive(false);
        }
    }
}
