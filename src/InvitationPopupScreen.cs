/*
 * Shows a timed invitation popup with a title, a text and up to two buttons, filled in from an
 * InvitationPopupScreenInfos passed to InitInfos. Awake wires the button clicks and sets default
 * localized labels. InitInfos replaces the content and adds the caller's callbacks, and Start
 * plays the open sound and starts the countdown. The Ok and Cancel buttons, Dismiss and the timer
 * running out all follow one path: invoke the matching callback, clear both events, then hide the
 * screen at once or after a one-second delay.
 */
using UnityEngine;
using System;
using System.Collections;
using BelmeZa;
using TMPro;

public class InvitationPopupScreen : UIScreen
{
    [Header("Generics Objects")]
    public TextMeshProUGUI ObjTitle;
    public TextMeshProUGUI ObjText;
    public ButtonIgloo BtnOk;
    public ButtonIgloo BtnCancel;

    public InvitationTimer Timer;

    public bool DelayHide = false;

    public event Action OnOkClick;
    public event Action OnCancelClick;

    /// <summary>
    /// Countdown length handed to Timer in Start; it stays 0 unless InitInfos sets it first.
    /// </summary>
    private int m_PopupTime;

    protected virtual void Awake()
    {
        if (BtnOk != null)
        {
            BtnOk.onClick.AddListener(OnBtnOkClick);

            // Default label only; InitInfos overwrites it when given a non-empty OkText.
            OkButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_PROMO_BTN_REGISTER");
        }

        if (BtnCancel != null)
        {
            BtnCancel.onClick.AddListener(OnBtnCancelClick);

            CancelButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_WELCOME_BTN_NO");
        }
    }

    protected virtual void Start()
    {
        if (SoundManager.IsInstantiated)
        {
            SoundManager.Instance.PlaySound("UI_Game_PopUpOpen", null);
        }
        // Reads m_PopupTime, so InitInfos must run before Start for the configured time to apply.
        Timer.StartTimer(m_PopupTime, TimerEnd);
    }

    public override void InitInfos(object aInfos)
    {
        // Any other argument type throws InvalidCastException here.
        InvitationPopupScreenInfos infos = (InvitationPopupScreenInfos)aInfos;

        m_PopupTime = infos.Time;
        Title = infos.Title;
        Text = infos.Desc;
        // Callbacks are added, not assigned, so each InitInfos call stacks one more handler until
        // a click clears the events.
        OnOkClick += infos.OKCallback;
        OnCancelClick += infos.CancelCallback;
        BtnOk.gameObject.SetActive(infos.DisplayOkBtn);
        BtnCancel.gameObject.SetActive(infos.DisplayCamcelBtn);

        if (!string.IsNullOrEmpty(infos.OkText))
        {
            OkButtonText = infos.OkText;
        }
        if (!string.IsNullOrEmpty(infos.CancelText))
        {
            CancelButtonText = infos.CancelText;
        }

        base.InitInfos(aInfos);
    }

    #region GETTERS/SETTERS
    public string Text
    {
        get { return ObjText.text; }
        set { ObjText.text = value; }
    }

    public string Title
    {
        get { return ObjTitle.text; }
        set { ObjTitle.text = value; }
    }

    public string OkButtonText
    {
        get { return GetButtonText(BtnOk); }
        set { SetButtonText(value, BtnOk); }
    }

    public string CancelButtonText
    {
        get { return GetButtonText(BtnCancel); }
        set { SetButtonText(value, BtnCancel); }
    }
    #endregion

    public void SetCancelButtonActive(bool active)
    {
        if (BtnCancel == null)
        {
            return;
        }
        BtnCancel.gameObject.SetActive(active);
    }

    protected void SetButtonText(string text, ButtonIgloo btn)
    {
        // Uses the first TextMeshProUGUI found under the button; a button without one keeps its
        // text unchanged.
        TextMeshProUGUI txtComponentBtn = btn.GetComponentInChildren<TextMeshProUGUI>();
        if (txtComponentBtn == null)
        {
            return;
        }
        txtComponentBtn.text = text;
    }

    protected string GetButtonText(ButtonIgloo btn)
    {
        TextMeshProUGUI txtComponentBtn = btn.GetComponentInChildren<TextMeshProUGUI>();
        if (txtComponentBtn == null)
        {
            return string.Empty;
        }
        return txtComponentBtn.text;
    }

    protected virtual void OnBtnCancelClick()
    {
        if (OnCancelClick != null)
        {
            OnCancelClick();
        }

        RemoveEventHandler(OnOkClick);
        RemoveEventHandler(OnCancelClick);
        // Nulling both events means a later click or timer expiry invokes no stale callbacks.
        OnOkClick = null;
        OnCancelClick = null;

        // With DelayHide set, HideScreen keeps the popup visible for one second before it is
        // removed.
        if (DelayHide)
        {
            StartCoroutine(HideScreen());
        }
        else
        {
            ScreenManager.Instance.HideScreen(this);
        }
    }

    protected virtual void OnBtnOkClick()
    {
        if (OnOkClick != null)
        {
            OnOkClick();
        }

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
        }
    }

    protected IEnumerator HideScreen()
    {
        yield return new WaitForSeconds(1f);
        ScreenManager.Instance.HideScreen(this);
        // Reset so the next close hides immediately unless DelayHide is set again.
        DelayHide = false;
    }

    protected void RemoveEventHandler(Action btnClick)
    {
        if (btnClick != null)
        {
            foreach (var del in btnClick.GetInvocationList())
            {
                btnClick -= (Action)del;
            }
        }
        else
        {
            Debug.LogWarning("GenericPopupScreen.RemoveEventHandler: btnClick is null!");
        }

    }
    public void Dismiss()
    {
        // Prefers Cancel and falls back to Ok only when Cancel is missing or inactive; if neither
        // is usable, nothing happens. Invoking onClick runs the same listeners a real click would.
        if (BtnCancel != null && BtnCancel.isActiveAndEnabled && BtnCancel.onClick != null)
        {
            BtnCancel.onClick.Invoke();
        }
        else if (BtnOk != null && BtnOk.isActiveAndEnabled && BtnOk.onClick != null)
        {
            BtnOk.onClick.Invoke();
        }
    }

    private void TimerEnd()
    {
        // Expiry counts as a Cancel, so CancelCallback runs and the popup closes.
        OnBtnCancelClick();
    }
}
