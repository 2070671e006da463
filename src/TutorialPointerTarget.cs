/*
 * Keeps a static registry that maps an ID string to every TutorialPointerTarget that registered
 * under it in Awake, so tutorial steps can find on-screen objects by ID. A target with an empty ID
 * gets a fresh GUID, which makes its key unique. Destroyed targets compare equal to null through
 * Unity's object equality and are pruned on every lookup and registration.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialPointerTarget : MonoBehaviour
{
    public int ActionType = 0;
    public int TargetCharacter = 0;
    public ECameraCategoryType TargetCamera = ECameraCategoryType.Gameplay;

    /// <summary>
    /// Several objects may share one ID; each key holds all of them in registration order.
    /// </summary>
    static Dictionary<string, List<TutorialPointerTarget>> m_PointerTargets = new Dictionary<string, List<TutorialPointerTarget>>();

    public string ID = string.Empty;

    void Awake()
    {
        if (ID == string.Empty || ID == string.Empty)
            ID = Guid.NewGuid().ToString();
        RegisterPointerTarget(ID, this);
    }

    public static List<TutorialPointerTarget> GetPointerTargets(string id)
    {
        CleanNullReferences();
        // For a known ID the stored list itself is returned, not a copy; an unknown ID yields a
        // new empty list.
        return (m_PointerTargets.ContainsKey(id)) ? m_PointerTargets[id] : new List<TutorialPointerTarget>();
    }

    public static void ClearAllTutorialPointerTargets()
    {
        // The dictionary is replaced rather than cleared, so lists handed out earlier keep their
        // contents.
        m_PointerTargets = new Dictionary<string, List<TutorialPointerTarget>>();
    }

    static void CleanNullReferences()
    {
        foreach (List<TutorialPointerTarget> list in m_PointerTargets.Values)
        {
            // The loop walks backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] == null)
                    list.RemoveAt(i);
            }
        }
    }

    static void RegisterPointerTarget(string id, TutorialPointerTarget aPointerTarget)
    {
        if (!m_PointerTargets.ContainsKey(id))
        {
            m_PointerTargets.Add(id, new List<TutorialPointerTarget>());
        }
        m_PointerTargets[id].Add(aPointerTarget);
        CleanNullReferences();
    }
}
