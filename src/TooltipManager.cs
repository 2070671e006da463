using BelmeZa;
using UnityEngine;

/// <summary>
/// Lives beside the ScreenManager and shows one tooltip popup at a time.
/// </summary>
public class TooltipManager : MonoBehaviour
{
    private TooltipPopup m_CurrentTooltip;

    public void ShowTooltip(TooltipPopupinfos aInfos)
    {
        ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.TooltipPopup].m_Screen, aInfos, (UIScreen aScreen) =>
        {
            m_CurrentTooltip = aScreen as TooltipPopup;
        });
    }

    /// <summary>
    /// Hides the shown tooltip: at once, or through its fade-out (which ends in OnHideTooltip).
    /// </summary>
    public void HideTooltip(bool aImmediate)
    {
        if (m_CurrentTooltip == null)
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.TooltipPopup].m_Screen);
            return;
        }
        if (aImmediate)
        {
            TooltipPopup xTooltip = m_CurrentTooltip;
            OnHideTooltip(xTooltip);
            ScreenManager.Instance.HideScreen(xTooltip);
        }
        else
        {
            m_CurrentTooltip.FadeOut();
        }
    }

    public void OnHideTooltip(TooltipPopup aTooltip)
    {
        if (m_CurrentTooltip == aTooltip)
        {
            m_CurrentTooltip = null;
        }
    }
}
