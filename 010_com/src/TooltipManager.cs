using UnityEngine;

/// <summary>
/// Lives beside the ScreenManager and shows one tooltip popup at a time.
/// </summary>
public class TooltipManager : MonoBehaviour
{
    private TooltipPopup m_CurrentTooltip;

    public void ShowTooltip(TooltipPopupinfos aInfos)
    {
        throw new System.NotImplementedException();
    }

    public void HideTooltip(bool aImmediate)
    {
        throw new System.NotImplementedException();
    }

    public void OnHideTooltip(TooltipPopup aTooltip)
    {
        if (m_CurrentTooltip == aTooltip)
        {
            m_CurrentTooltip = null;
        }
    }
}
