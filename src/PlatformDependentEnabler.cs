/*
 * On Awake, activates each child object, inactive ones included, whose EnableOnPlatforms list
 * contains Android; objects without Android keep their current state.
 */
using UnityEngine;

public class PlatformDependentEnabler : MonoBehaviour
{
    void Awake()
    {
        var lAttachedComponents = gameObject.GetComponentsInChildren<EnableOnPlatforms>(true);
        foreach (var item in lAttachedComponents)
        {
            for (var i = 0; i < item.m_Platforms.Count; i++)
            {
                if (item.m_Platforms[i] == EnableOnPlatforms.EPlatform.Android)
                {
                    item.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }
}
