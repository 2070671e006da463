/*
 * Keeps a TextMeshPro label filled with the localized string for a key and section, and
 * relocalizes it whenever the LocalizationDriver singleton reports a language change. Awake
 * subscribes and OnDestroy unsubscribes. Each SetNewKey overload stores its inputs and reruns
 * Localize.
 */
using TMPro;
using frima.common.patterns;
using frima.localization.driver;
using BelmeZa;

public class AutoLocalization : UnityBehaviour
{
	public string m_Key;
    public ELocalizationSection m_Section;
	public bool m_ForceUpperCase;

    private TextMeshProUGUI m_Text;
    private object[] m_Args;

    private void Awake()
	{
        m_Text = GetComponent<TextMeshProUGUI>();

        Singleton<LocalizationDriver>.Instance.OnLanguageChanged += OnLanguageChanged;
        Localize();
    }

    private void OnLanguageChanged(string previousLanguage, string newLanguage)
    {
        if (previousLanguage != newLanguage)
        {
            Localize();
        }
    }

    /// <summary>
    /// Leaves m_Args as it was, so format arguments from an earlier call still apply to the new
    /// key.
    /// </summary>
    public void SetNewKey(string aNewKey)
    {
        m_Key = aNewKey;

        Localize();
    }

    /// <summary>
    /// The section is stored before delegating, so the Localize call inside SetNewKey already reads
    /// it.
    /// </summary>
    public void SetNewKey(string aNewKey, ELocalizationSection aSection)
    {
        m_Section = aSection;
        SetNewKey(aNewKey);
    }

    public void SetNewKey(string aNewKey, object[] aArgs)
    {
        m_Key = aNewKey;
        m_Args = aArgs;

        Localize();
    }

    public void SetNewKey(string aNewKey, object[] aArgs, ELocalizationSection aSection)
    {
        m_Section = aSection;
        SetNewKey(aNewKey, aArgs);
    }

    void Localize()
    {
        if (m_Text == null)
        {
            return;
        }

        if ( string.IsNullOrEmpty( m_Key ) )
        {
            m_Text.text = string.Empty;
            return;
        }

        string resultString = string.Empty;

        // With arguments, the localized text serves as a string.Format pattern; for example, "{0}
        // coins" with { 5 } gives "5 coins".
        if (m_Args != null && m_Args.Length > 0)
        {
            resultString = string.Format(LocalizationUtil.LocalizeString(m_Section, m_Key), m_Args);
        }
        else
        {
            resultString = LocalizationUtil.LocalizeString(m_Section, m_Key);
        }

        if (m_ForceUpperCase)
        {
            resultString = resultString.ToUpper();
        }

        m_Text.text = resultString;

        // An empty result falls back to showing the raw key and logs an error naming this object.
        if ( string.IsNullOrEmpty( m_Text.text ) )
        {
            m_Text.text = m_Key;
            Debug.LogError("AutoLocalization::Localize NO Localization string " + name);
        }
    }

    protected void OnDestroy()
    {
        Singleton<LocalizationDriver>.Instance.OnLanguageChanged -= OnLanguageChanged;

        base.OnDestroy();
    }
}
