/*
 * Settings that a tooltip popup is shown with, passed to TooltipManager.ShowTooltip.
 */
using UnityEngine;

public class TooltipPopupinfos
{
    public bool ShowErrorPanel;
    public bool UseDelay;
    public string TitleKeyLocalization;
    public string DescriptionKeyLocalization;
    public Vector3 LocalPosition;
}
