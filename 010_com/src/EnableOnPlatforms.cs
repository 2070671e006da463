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
}
