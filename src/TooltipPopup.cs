/*
 * Shows a tooltip in one of two panels, error or steps, filled with a title and description and
 * placed at a given position plus a fixed offset. When delay is enabled, Update counts down and
 * FadeOut then fades the canvas alpha from 1 to 0 before the popup is hidden.
 */
using DG.Tweening;
using BelmeZa;
using TMPro;
using UnityEngine;

public class TooltipPopup : UIScreen
{
	public CanvasGroup      m_Canvas;

	[Header("Panels")]
	public GameObject		m_Error;
	public GameObject		m_Steps;

	[Header("Labels")]
	public TextMeshProUGUI	m_TitleError;
	public TextMeshProUGUI	m_DescError;
	public TextMeshProUGUI	m_TitleSteps;
	public TextMeshProUGUI	m_DescSteps;

	[Header("FadeOut")]
	public float    		m_DelayFadeOut = 2.0f;
	public float    		m_DurationFadeOut = 0.5f;

	private bool 			m_FadeOutStart;

	public Vector2 m_OffsetPosition;

	private bool m_UseDelayForFadeOut = true;

	public override void InitInfos(object aInfos)
	{
		// The cast throws if aInfos is not a TooltipPopupinfos.
		var infos = (TooltipPopupinfos)aInfos; 
		m_UseDelayForFadeOut = infos.UseDelay;

		if (infos.ShowErrorPanel)
		{
			InitError(infos);			
		}
		else
		{
			InitSteps(infos);
		}

		base.InitInfos(aInfos);
	}

	private void Update ()
	{
		if (!m_UseDelayForFadeOut)
		{
			return;
		}

		if (!m_FadeOutStart)
		{
			// The field itself is counted down, so with the default 2.0 the fade starts after
			// about two seconds of frames.
			m_DelayFadeOut -= Time.deltaTime;
			if (m_DelayFadeOut <= 0)
			{
				FadeOut();
			}
		}
	}

	private void InitError (TooltipPopupinfos aInfos)
	{
		m_Error.SetActive(true);
		m_Steps.SetActive(false);

		m_TitleError.text = aInfos.TitleKeyLocalization; 
		m_DescError.text = aInfos.DescriptionKeyLocalization;

		SetPosition(m_Error.GetComponent<RectTransform>(),aInfos.LocalPosition);
	}

	private void InitSteps (TooltipPopupinfos aInfos)
	{
		m_Error.SetActive(false);
		m_Steps.SetActive(true);

		m_TitleSteps.text = aInfos.TitleKeyLocalization; 
		m_DescSteps.text = aInfos.DescriptionKeyLocalization; 

		SetPosition(m_Steps.GetComponent<RectTransform>(),aInfos.LocalPosition);
	}

	public void SetPosition(RectTransform aRectTransform, Vector3 aPosition)
	{
		// The offset is added to the caller's position, e.g. (10,0) plus (5,5) gives (15,5).
		Vector3 newPosition = m_OffsetPosition;
		newPosition += aPosition;

		aRectTransform.localPosition = newPosition;
	}

	public void FadeOut ()
	{
		// Set before tweening so Update does not start another fade on later frames.
		m_FadeOutStart = true;
		DOTween.To(x => {m_Canvas.alpha = x; }, 1, 0, m_DurationFadeOut).OnComplete(OnCompleteFadeOut);	
	}

	public void OnCompleteFadeOut ()
	{
		ScreenManager.Instance.gameObject.GetComponent<TooltipManager>().OnHideTooltip(this); 
		ScreenManager.Instance.HideScreen(this);
	}
}
