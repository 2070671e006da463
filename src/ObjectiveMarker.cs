/*
 * Writes a string into the attached text element, skipping the write when no element is assigned.
 */
using BelmeZa;
using TMPro;
using UnityEngine;

public class ObjectiveMarker : MonoBehaviour
{
    public EObjectiveMarkerType MarkerType;

    public TextMeshProUGUI text;

    public void SetText(string textToSet)
    {
        if (text != null)
        {
            text.text = textToSet;
        }
    }
}
