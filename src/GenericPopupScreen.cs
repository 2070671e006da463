using com.garrarel.coltexpress;
using BelmeZa;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//============================================================
public class GenericPopupScreen : UIScreen
{
	//============================================================
	//Serialized values
	[Header("Generics Objects")]
	public TextMeshProUGUI	ObjTitle = null;
	public TextMeshProUGUI	ObjText = null;
	public ButtonIgloo			BtnOk = null;
	public ButtonIgloo			BtnCancel = null;

	public bool DelayHide = false;

    protected EScreen m_PreviousScreen = EScreen.None;
	//============================================================

	//============================================================
	public event Action OnOkClick;
	public event Action OnCancelClick;
	//============================================================
	
	//============================================================
	/// <summary>
	/// Called when the object has been created
	/// </summary>
	protected virtual void Awake()
	{
		if (BtnOk != null)
		{
			BtnOk.onClick.AddListener(OnBtnOkClick);
			// Default labels are set once on creation; InitInfos overrides them only when it
			// receives non-empty text.
			OkButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_PROMO_BTN_REGISTER");
		}

		if (BtnCancel != null)
		{
			BtnCancel.onClick.AddListener(OnBtnCancelClick);
			// InitInfos overrides this default only when it receives non-empty cancel text.
			CancelButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_WELCOME_BTN_NO");
		}
	}

	/// <summary>
	/// Called when the object is initialized
	/// </summary>
	protected virtual void Start()
	{
		// The opening sound plays only when a SoundManager already exists; otherwise the popup
		// opens silently.
		if (SoundManager.IsInstantiated)
		{
			SoundManager.Instance.PlaySound("UI_Game_PopUpOpen");
		}
	}

	/// <summary>
	/// Called at each frame
	/// </summary>
	protected virtual void Update()
	{
	}

	/// <summary>
	/// Initializes the infos using a custom structure sent when opening the screen
	/// </summary>
	public override void InitInfos(object aInfos)
	{
		GenericPopupScreenInfos infos = (GenericPopupScreenInfos)aInfos;
		// A null or empty title or description keeps whatever text the popup already shows.
		if (!String.IsNullOrEmpty(infos.Title)) { Title = infos.Title; }
		if (!String.IsNullOrEmpty(infos.Desc)) { Text = infos.Desc; }
		// Callbacks are added, not replaced, so calling InitInfos twice before a click runs both
		// sets; the click handlers clear them.
		OnOkClick += infos.OKCallback;
		OnCancelClick += infos.CancelCallback;
		BtnOk.gameObject.SetActive(infos.DisplayOkBtn);
		BtnCancel.gameObject.SetActive(infos.DisplayCamcelBtn);
		if (!String.IsNullOrEmpty(infos.OkText)) { OkButtonText = infos.OkText; }
        m_PreviousScreen = infos.PreviousScreen;
        if (!String.IsNullOrEmpty(infos.CancelText)) { CancelButtonText = infos.CancelText; }


        base.InitInfos(aInfos);
	}
	//============================================================
	
	//============================================================
	/// <summary>
	/// Text property
	/// </summary>
	public string Text
	{
		get { return ObjText.text; }
		set { ObjText.text = value; }
	}

	/// <summary>
	/// Title property
	/// </summary>
	public string Title
	{
		get { return ObjTitle.text; }
		set { ObjTitle.text = value; }
	}
	
	/// <summary>
	/// OkButtonText property
	/// </summary>
	public string OkButtonText
	{
		get { return GetButtonText(BtnOk); }
		set { SetButtonText(value, BtnOk); }
	}

	/// <summary>
	/// CancelButtonText property
	/// </summary>
	public string CancelButtonText
	{
		get { return GetButtonText(BtnCancel); }
		set { SetButtonText(value, BtnCancel); }
	}
	
	public void SetCancelButtonActive(bool active)
	{
		if(BtnCancel == null)
			return;

		BtnCancel.gameObject.SetActive(active);
	}
	//============================================================

	//============================================================
	/// <summary>
	/// Sets the text of the given button
	/// </summary>
	/// <param name="text"></param>
	/// <param name="btn"></param>
	protected void SetButtonText(string text, ButtonIgloo btn)
	{
		// A button with no TextMeshPro child leaves its label unchanged; the getter returns an
		// empty string.
		TextMeshProUGUI btnText = btn.GetComponentInChildren<TextMeshProUGUI>();
		if (btnText == null)
		{
			return;
		}

		btnText.text = text;
	}

	/// <summary>
	/// Gets the text of the given button
	/// </summary>
	protected string GetButtonText(ButtonIgloo btn)
	{
		TextMeshProUGUI btnText = btn.GetComponentInChildren<TextMeshProUGUI>();
		if (btnText == null)
		{
			return string.Empty;
		}

		return btnText.text;
	}

	/// <summary>
	/// Handles the behavior of the cancel button getting clicked
	/// </summary>
	protected virtual void OnBtnCancelClick()
	{
		// The callback runs before the popup hides, so it still sees this screen as shown.
		if(OnCancelClick != null)
			OnCancelClick();

		RemoveEventHandler(OnOkClick);
		RemoveEventHandler(OnCancelClick);

		// Both events are cleared after either button, so the callback for the other button is
		// dropped too.
		OnOkClick = null;
		OnCancelClick = null;

		// With DelayHide the popup stays up for one second before closing.
		if (DelayHide)
        {
			StartCoroutine(HideScreen());
		}
        else
        {
			ScreenManager.Instance.HideScreen(this);
			if (m_PreviousScreen != EScreen.None)
			{
				Game.Instance.ShowScreen(m_PreviousScreen);
			}
			// Resetting this stops a later close from showing the earlier screen again.
			m_PreviousScreen = EScreen.None;
		}

	}

	/// <summary>
	/// Handles the behavior of the ok button getting clicked
	/// </summary>	
	protected virtual void OnBtnOkClick()
	{

		if (OnOkClick != null)
			OnOkClick();

		RemoveEventHandler(OnOkClick);
		RemoveEventHandler(OnCancelClick);

		OnOkClick = null;
		OnCancelClick = null;

		if (DelayHide)
		{
			StartCoroutine(HideScreen());
		}
		else
		{
			ScreenManager.Instance.HideScreen(this);
			if (m_PreviousScreen != EScreen.None)
			{
				Game.Instance.ShowScreen(m_PreviousScreen);
			}
			m_PreviousScreen = EScreen.None;
		}
	}

	protected IEnumerator HideScreen()
	{
		yield return new WaitForSeconds(1f);
		ScreenManager.Instance.HideScreen(this);
		if (m_PreviousScreen != EScreen.None)
		{
			Game.Instance.ShowScreen(m_PreviousScreen);
		}
		m_PreviousScreen = EScreen.None;
		// DelayHide applies to one close only; it must be set again for the next delayed close.
		DelayHide = false;
	}

	protected void RemoveEventHandler(Action btnClick)
	{
		if(btnClick != null)
		{
			foreach(Delegate d in btnClick.GetInvocationList())
			{
				btnClick -= (Action)d;
			}
		}
		else
		{
			Debug.LogWarning("GenericPopupScreen.RemoveEventHandler: btnClick is null!");
		}
	}

	/// <summary>
	/// Will dismiss the popup be triggering one of its buttons.
	/// 1/ Cancel button has priority.
	/// 2/ Then Ok button
	/// </summary>
	public void Dismiss()
	{
		// Dismiss goes through onClick so the same callbacks and closing path run as for a real
		// click; hidden buttons are skipped, and cancel comes first.
		if(BtnCancel != null && BtnCancel.isActiveAndEnabled && BtnCancel.onClick != null)
		{
			BtnCancel.onClick.Invoke();
		}
		else if(BtnOk != null && BtnOk.isActiveAndEnabled && BtnOk.onClick != null)
		{
			BtnOk.onClick.Invoke();
		}
	}
	//============================================================
}
