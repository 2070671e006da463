/*
 * Holds inspector references for one player entry, two labels and a name button, plus an integer
 * DoWID; it has no methods.
 */
using TMPro;
using UnityEngine;
using BelmeZa;
using com.zenmerix;
using com.zenmerix.async;
using com.zenmerix.util;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UIElements;
using UnityEngine.UI;

public class Match_Player : MonoBehaviour
{
    public TextMeshProUGUI Number;
    public TextMeshProUGUI Name;
    public ButtonIgloo NameButton;
    public int DoWID;
}
