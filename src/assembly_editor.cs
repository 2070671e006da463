/*
 * Sets up and serves game localization through a shared localization driver singleton, and adds a
 * separate bit-mask component. InitLocalization subscribes to the driver's language-change events,
 * loads every section and picks the starting language from a saved setting or the OS language.
 * Callers then look up strings by section and key, and format numbers with the culture chosen by
 * SetActiveCultureInfo. A shared flag, set and cleared by the driver callbacks, makes
 * SetActiveCultureInfo ignore requests while a change is pending. MaskAttribute keeps an int whose
 * bits are set, cleared and tested by index, with static versions that work on a caller's int.
 */
using com.garrarel.coltexpress;
using frima.common.patterns;
using frima.localization.driver;

public static class LocalizationUtil {
    public const string LOCALIZATION_FILE = "localization_section";
    public const string LOCALIZATION_RESSOURCES = "Localization";
    /// <summary>
    /// True from the driver's in-progress callback until its changed or failure callback; while
    /// true, SetActiveCultureInfo does nothing.
    /// </summary>
    private static bool s_ChangeInProgress;
    /// <summary>
    /// Stays null until SetActiveCultureInfo runs; a null format provider makes the Format methods
    /// use the current thread culture.
    /// </summary>
    private static System.Globalization.CultureInfo s_ActiveCultureInfo = null;
    public static ELanguage s_CurrentLanguage { get; private set; }

    public static void InitLocalization() {
        LocalizationDriver driver = Singleton<LocalizationDriver>.Instance;
        driver.OnLanguageChangeFailure += OnLanguageChangeFailure;
        driver.OnLanguageChangeInProgress += OnLanguageChangeInProgress;
        driver.OnLanguageChanged += OnLanguageChanged;
        frima.localization.driver.configuration.LocalizationDriverConfiguration config = driver.Config;
        // Configured before LoadAllSections so the section loads below use this base path and
        // multi-file mode.
        config.BaseResourcePath = LOCALIZATION_RESSOURCES;
        config.SingleFileMode = false;
        LoadAllSections();
        Savegame savegame = BelmeZa.MonoSingleton<Savegame>.Instance;
        if (savegame.SettingExist("CurrentLanguage")) {
            // Enum.Parse throws ArgumentException if the saved string is not an ELanguage name.
            ELanguage savedLanguage = (ELanguage)System.Enum.Parse(typeof(ELanguage), savegame.GetSetting<string>("CurrentLanguage"));
            SetActiveCultureInfo(savedLanguage);
        } else {
            ELanguage systemLanguage = ELanguage.English;
            // Only these four OS languages are mapped; any other, such as Japanese, keeps English.
            switch (UnityEngine.Application.systemLanguage) {
            case UnityEngine.SystemLanguage.Italian:
                systemLanguage = ELanguage.Italian;
                break;
            case UnityEngine.SystemLanguage.French:
                systemLanguage = ELanguage.French;
                break;
            case UnityEngine.SystemLanguage.Spanish:
                systemLanguage = ELanguage.Spanish;
                break;
            case UnityEngine.SystemLanguage.German:
                systemLanguage = ELanguage.German;
                break;
            }
            SetActiveCultureInfo(systemLanguage);
            // Only the OS-derived choice is written here; an already saved language is not
            // rewritten.
            savegame.SetSetting<string>("CurrentLanguage", systemLanguage.ToString());
        }
    }

    private static void OnLanguageChangeFailure(string previousLanguage, string newLanguage, string failedSectionOrFileName) {
        Debug.LogError("LocalizationUtil::OnLanguageChangeFailure -previousLanguage " + previousLanguage + " -newLanguage " + newLanguage + " -failedSectionOrFileName " + failedSectionOrFileName);
        // The flag is cleared before the driver is pointed back at the previous language code.
        s_ChangeInProgress = false;
        Singleton<LocalizationDriver>.Instance.Language = previousLanguage;
    }

    private static void OnLanguageChangeInProgress() {
        Debug.Log("LocalizationUtil::OnLanguageChangeInProgress");
        s_ChangeInProgress = true;
    }

    private static void OnLanguageChanged(string previousLanguage, string newLanguage) {
        Debug.Log("LocalizationUtil::OnLanguageChanged -previousLanguage " + previousLanguage + " -newLanguage " + newLanguage);
        s_ChangeInProgress = false;
    }

    public static void SetActiveCultureInfo(ELanguage aLanguage) {
        // A request made during a pending change is dropped, not queued, and all three fields keep
        // their values.
        if (!s_ChangeInProgress) {
            s_CurrentLanguage = aLanguage;
            s_ActiveCultureInfo = aLanguage.ToCultureInfo();
            Singleton<LocalizationDriver>.Instance.Language = aLanguage.ToShortCode();
        }
    }

    public static string LocalizeString(ELocalizationSection section, string key) {
        // The key is trimmed for the lookup, but the fallback returns it untrimmed: a missing "
        // TITLE " comes back as " TITLE ".
        string text = Singleton<LocalizationDriver>.Instance.GetString(section.ToSectionString(), key.Trim());
        return string.IsNullOrEmpty(text) ? key : text;
    }

    public static string LocalizeCharacterName(ECharacter aCharacter) {
        string name = string.Empty;
        // A character with no case here returns an empty string.
        switch (aCharacter) {
        case ECharacter.Cheyenne:
            name = LocalizeString(ELocalizationSection.ChooseCharacter, "CHOOSE_CHEYENNE_TITLE");
            break;
        case ECharacter.Ghost:
            name = LocalizeString(ELocalizationSection.ChooseCharacter, "CHOOSE_GHOST_TITLE");
            break;
        case ECharacter.Django:
            name = LocalizeString(ELocalizationSection.ChooseCharacter, "CHOOSE_DJANGO_TITLE");
            break;
        case ECharacter.Tuco:
            name = LocalizeString(ELocalizationSection.ChooseCharacter, "CHOOSE_TUCO_TITLE");
            break;
        case ECharacter.Belle:
            name = LocalizeString(ELocalizationSection.ChooseCharacter, "CHOOSE_BELLE_TITLE");
            break;
        case ECharacter.Doc:
            name = LocalizeString(ELocalizationSection.ChooseCharacter, "CHOOSE_DOC_TITLE");
            break;
        }
        return name;
    }

    public static string LocalizeAchivementTrophy(EAchievement aAchievement) {
        string title;
        // ACH numbers follow the order of the cases, from Charmer as 01 to Flight_Instructor as
        // 18; any other value gives an empty string.
        switch (aAchievement) {
        case EAchievement.Charmer:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH01_TITLE");
            break;
        case EAchievement.Pickpocket:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH02_TITLE");
            break;
        case EAchievement.Power_Shooter:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH03_TITLE");
            break;
        case EAchievement.Opportunist:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH04_TITLE");
            break;
        case EAchievement.Invisible_Man:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH05_TITLE");
            break;
        case EAchievement.Roof_Piercer:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH06_TITLE");
            break;
        case EAchievement.Happy_Trigger:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH07_TITLE");
            break;
        case EAchievement.Law_Maker:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH08_TITLE");
            break;
        case EAchievement.Frequent_Traveller:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH09_TITLE");
            break;
        case EAchievement.Untouchable:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH10_TITLE");
            break;
        case EAchievement.Quick_Shooter:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH11_TITLE");
            break;
        case EAchievement.Story_Teller:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH12_TITLE");
            break;
        case EAchievement.Prototype_Tester:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH13_TITLE");
            break;
        case EAchievement.Curse_Bringer:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH14_TITLE");
            break;
        case EAchievement.Travel_Booker:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH15_TITLE");
            break;
        case EAchievement.Finger_Burner:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH16_TITLE");
            break;
        case EAchievement.Law_Braker:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH17_TITLE");
            break;
        case EAchievement.Flight_Instructor:
            title = LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_ACHIEVEMENTS_ACH18_TITLE");
            break;
        default:
            title = string.Empty;
            break;
        }
        return title;
    }

    public static void LoadSection(ELocalizationSection aSection) {
        // The driver reports the outcome through the callback; a failure is only logged and the
        // load is not retried.
        Singleton<LocalizationDriver>.Instance.LoadSection(aSection.ToSectionString(), success => {
            if (!success) {
                Debug.LogError("Cannot load section " + aSection.ToString());
            }
        });
    }

    public static void LoadAllSections() {
        // Casting indices 0 to count-1 assumes the enum values run contiguously from zero; five
        // names load sections 0 through 4.
        int sectionCount = System.Enum.GetNames(typeof(ELocalizationSection)).Length;
        for (int i = 0; i < sectionCount; i++) {
            LoadSection((ELocalizationSection)i);
        }
    }

    public static void LoadFile() {
        // Loads the single named file; InitLocalization does not call this and loads sections
        // instead.
        Singleton<LocalizationDriver>.Instance.LoadFile(LOCALIZATION_FILE, success => {
            if (!success) {
                Debug.LogError("Cannot load file : " + LOCALIZATION_FILE);
            }
        });
    }

    public static void LoadSection(System.Collections.Generic.IEnumerable<ELocalizationSection> aSections) {
        foreach (ELocalizationSection section in aSections) {
            LoadSection(section);
        }
    }

    public static void UnloadSection(ELocalizationSection aSection) {
        // RemoveSection returning false is only logged; the remaining sections are unaffected.
        if (!Singleton<LocalizationDriver>.Instance.RemoveSection(aSection.ToSectionString())) {
            Debug.LogError("Cannot unload section " + aSection.ToString());
        }
    }

    public static void UnloadAllSection() {
        // Same contiguous-from-zero assumption as LoadAllSections.
        int sectionCount = System.Enum.GetNames(typeof(ELocalizationSection)).Length;
        for (int i = 0; i < sectionCount; i++) {
            UnloadSection((ELocalizationSection)i);
        }
    }

    public static string Format(this int aValue) {
        // "n0" gives group separators and no decimals: 1234567 becomes "1,234,567" under en-US.
        return aValue.ToString("n0", s_ActiveCultureInfo);
    }

    public static string Format(this float aValue, int aDecimalCount=0) {
        // The precision is appended to "n", so a count of 2 gives "n2" and 3.14159f becomes
        // "3.14".
        return aValue.ToString("n" + aDecimalCount, s_ActiveCultureInfo);
    }

    public static string FormatCurrency(this float aValue, int aDecimalCount=0) {
        // The currency symbol comes from the active culture, not the value: 5f with en-US and no
        // decimals becomes "$5".
        return aValue.ToString("C" + aDecimalCount, s_ActiveCultureInfo);
    }

    public static string FormatCurrency(this decimal aValue, int aDecimalCount=0) {
        return aValue.ToString("C" + aDecimalCount, s_ActiveCultureInfo);
    }

    public static ELanguage GetLanguageFromShortCode(string aShortCode) {
        // Linear scan over all values; an unknown or null code falls through to English.
        foreach (ELanguage language in System.Enum.GetValues(typeof(ELanguage))) {
            if (language.ToShortCode() == aShortCode) {
                return language;
            }
        }
        return ELanguage.English;
    }

    public static string ReplaceStringInString(string aStringToCheck, string aReplacementString) {
        // Replaces every "[x]": "Win [x] coins" with "5" gives "Win 5 coins"; a null replacement
        // removes the markers.
        return aStringToCheck.Replace("[x]", aReplacementString);
    }
}

/// <summary>
/// Arguments are bit indices, not masks; C# masks an int shift count to its low five bits, so index
/// 32 acts like index 0.
/// </summary>
public class MaskAttribute : UnityEngine.MonoBehaviour {
    [BitMask]
    [UnityEngine.HideInInspector]
    public int AttributeValue;

    public void AddAttribute(int aAttribute) {
        // Sets one bit and keeps the others: 0b0101 with index 1 becomes 0b0111.
        AttributeValue |= 1 << aAttribute;
    }

    public void CleanAndAddAttribute(int aAttribute) {
        // Discards every existing bit, leaving only the given one.
        AttributeValue = 1 << aAttribute;
    }

    public void RemoveAttribute(int aAttribute) {
        // Clears one bit; clearing a bit that is already clear changes nothing.
        AttributeValue &= ~(1 << aAttribute);
    }

    public bool HasAttribute(int aAttribute) {
        // Tests a single bit; index 31 gives int.MinValue as the mask and still compares
        // correctly.
        return (AttributeValue & (1 << aAttribute)) == (1 << aAttribute);
    }

    public bool HaveAnyAttribute(int aAttribute) {
        // With a single-bit mask this gives the same result as HasAttribute.
        return (AttributeValue & (1 << aAttribute)) != 0;
    }

    public bool AttributeAvailable(int aAttribute) {
        // True when no bit other than the given one is set: index 2 gives true for 0b0100 and
        // false for 0b0110, and a value of 0 gives true for every index.
        return (AttributeValue & (1 << aAttribute)) == AttributeValue;
    }

    public void ClearAllAttributes() {
        AttributeValue = 0;
    }

    /// <summary>
    /// The static helpers apply the same bit operations to a caller-owned int, passed by ref where
    /// it is modified.
    /// </summary>
    public static void AddAttribute(ref int aCurrentAttributes, int aAttribute) {
        aCurrentAttributes |= 1 << aAttribute;
    }

    public static void RemoveAttribute(ref int aCurrentAttributes, int aAttribute) {
        aCurrentAttributes &= ~(1 << aAttribute);
    }

    public static bool HasAttribute(int aCurrentAttributes, int aAttribute) {
        return (aCurrentAttributes & (1 << aAttribute)) == (1 << aAttribute);
    }
}
