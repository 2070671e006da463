/*
 * Queues achievements reported by the AchievementManager singleton and shows them one at a time in
 * an animated popup. Awake subscribes AchievementCompletedHandler, which only enqueues, and Update
 * dequeues the next entry once the animator's base layer has gone through Unlockables_active and
 * back to Unlockables_Inactive. TriggerNextAchievementInQueue picks the icons, plays a delayed
 * sound, fills the localized texts and fires the TriggerAchievement trigger, then starts a
 * 3-second coroutine that sets the SkipWaitTime bool. TriggerAchievementEnd sets that same bool at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using BelmeZa;
using com.garrarel.coltexpress;

public class AchievementHUDController : MonoBehaviour
{
    public float m_DelayPlaySFX;
    public Animator AchievementAnimator;
    public TextMeshProUGUI AchievementTitleText;
    public TextMeshProUGUI AchievementDescriptionText;
    public GameObject TrophyIcon;
    public GameObject ChessIcon;
    public GameObject ComicsIcon;
    public GameObject TrophyGold;
    public GameObject TrophySilver;
    public GameObject TrophyBronze;

    /// <summary>
    /// Set once the animator has been seen in Unlockables_active; without it the Inactive state
    /// seen before a popup starts would count as the end of that popup.
    /// </summary>
    private bool m_PassedThroughActive = false;
    private Queue<AchievementData> m_AchievementQueue = new Queue<AchievementData>();
    /// <summary>
    /// Starts true so the first queued achievement shows at once; it is false from each dequeue
    /// until Update sees the popup return to Unlockables_Inactive.
    /// </summary>
    private bool m_ReadyToTriggerNextAchievement = true;

    /// <summary>
    /// Handle of the pending auto-close coroutine, kept so a newer popup can stop an older timer.
    /// </summary>
    private Coroutine achievementEndCoroutine;

    private void Awake()
    {
        // If the manager is not instantiated at this point no handler is attached, and completed
        // achievements never reach this queue.
        if (MonoSingleton<AchievementManager>.IsInstantiated)
        {
            MonoSingleton<AchievementManager>.Instance.OnAchievementCompleted += AchievementCompletedHandler;
        }
        else
        {
            Debug.LogError("Achievement Manager was never instantiated  - Achievements will never be displayed in game.");
        }
    }
    private void Update()
    {
        // Reads layer 0 only, so the state names checked below must be states of that layer.
        AnimatorStateInfo vCurrentAchievementAnimatorStateInfo = AchievementAnimator.GetCurrentAnimatorStateInfo(0);

        if (vCurrentAchievementAnimatorStateInfo.IsName("Unlockables_active"))
            m_PassedThroughActive = true;

        //When what's inside Unlockables_active completely disappears, we pop for another achievement to display if necessary
        if (m_PassedThroughActive && vCurrentAchievementAnimatorStateInfo.IsName("Unlockables_Inactive"))
        {
            m_PassedThroughActive = false;
            m_ReadyToTriggerNextAchievement = true; // Trigger the next achievement if necessary
        }

        // Because TriggerNextAchievementInQueue clears the ready flag, at most one entry is
        // dequeued per popup cycle even with many queued.
        if (m_AchievementQueue.Count > 0 && m_ReadyToTriggerNextAchievement)
        {
            TriggerNextAchievementInQueue();
        }
    }

    private void OnDestroy()
    {
        // True when an entry is still queued or when a popup started and its return to
        // Unlockables_Inactive was never seen.
        if (m_AchievementQueue.Count > 0 || !m_ReadyToTriggerNextAchievement)
        {
            Debug.LogError("NOT ALL ACHIEVEMENTS WERE DISPLAYED TO THE USER.");
        }

        // Checks IsInstantiated before touching Instance, as Awake does.
        if (MonoSingleton<AchievementManager>.IsInstantiated)
        {
            MonoSingleton<AchievementManager>.Instance.OnAchievementCompleted -= AchievementCompletedHandler;
        }
    }

    /// <summary>
    /// Sets the same SkipWaitTime bool as the 3-second coroutine, ending the wait early; the
    /// coroutine keeps running and sets it again later.
    /// </summary>
    public void TriggerAchievementEnd()
    {
        AchievementAnimator.SetBool("SkipWaitTime", true);
    }

    private void TriggerNextAchievementInQueue()
    {
        // Cleared before the dequeue so Update will not start another popup until this one has
        // cycled.
        m_ReadyToTriggerNextAchievement = false;
        AchievementData vAchievementData = m_AchievementQueue.Dequeue();

        // A type with no case leaves the icons as the previous popup set them, but still gets
        // texts and the animation.
        switch (vAchievementData.m_AchievementType)
        {
            case EAchievementType.Achievement:
                TrophyIcon.SetActive(true);
                ChessIcon.SetActive(false);
                ComicsIcon.SetActive(false);
                MonoSingleton<SoundManager>.Instance.PlaySoundWithDelay(m_DelayPlaySFX, "SFX_Action_PunchLootDrop", null);
                // Completion values other than these three leave the trophy variants from the
                // previous popup.
                switch (vAchievementData.GetCompletion())
                {
                    case EAchievementCompletion.Gold:
                        TrophyGold.SetActive(true);
                        TrophySilver.SetActive(false);
                        TrophyBronze.SetActive(false);
                        break;
                    case EAchievementCompletion.Silver:
                        TrophyGold.SetActive(false);
                        TrophySilver.SetActive(true);
                        TrophyBronze.SetActive(false);
                        break;
                    case EAchievementCompletion.Bronze:
                        TrophyGold.SetActive(false);
                        TrophySilver.SetActive(false);
                        TrophyBronze.SetActive(true);
                        break;
                    default:
                        break;
                }
                break;
            case EAchievementType.Comic:
                TrophyIcon.SetActive(false);
                ChessIcon.SetActive(false);
                ComicsIcon.SetActive(true);
                MonoSingleton<SoundManager>.Instance.PlaySoundWithDelay(m_DelayPlaySFX, "SFX_Story_LevelUnlocked", null);
                break;
            case EAchievementType.Unlockable:
                TrophyIcon.SetActive(false);
                ChessIcon.SetActive(true);
                ComicsIcon.SetActive(false);
                MonoSingleton<SoundManager>.Instance.PlaySoundWithDelay(m_DelayPlaySFX, "SFX_Action_PunchLootDrop", null);
                break;
            default:
                break;
        }

        AchievementTitleText.text = LocalizationUtil.LocalizeString(ELocalizationSection.Profile, vAchievementData.m_Name);
        AchievementDescriptionText.text = LocalizationUtil.LocalizeString(ELocalizationSection.Profile, vAchievementData.m_Desc);

        // SkipWaitTime is reset right after the trigger so a true value left by the previous popup
        // does not cut this one short.
        AchievementAnimator.SetTrigger("TriggerAchievement");
        AchievementAnimator.SetBool("SkipWaitTime", false);

        // A timer from an earlier popup is stopped so it cannot set SkipWaitTime during this one.
        if (achievementEndCoroutine != null)
        {
            StopCoroutine(achievementEndCoroutine);
            achievementEndCoroutine = null;
        }
        achievementEndCoroutine = StartCoroutine(WaitToCloseAchievementPopupCoroutine());

    }

    private IEnumerator WaitToCloseAchievementPopupCoroutine()
    {
        // Seconds the popup waits before SkipWaitTime is set automatically.
        const float kWaitBeforeClosingTime = 3;

        yield return new WaitForSeconds(kWaitBeforeClosingTime);
        AchievementAnimator.SetBool("SkipWaitTime", true);
        achievementEndCoroutine = null;
    }

    /// <summary>
    /// Null data is dropped; everything else waits in arrival order for Update to show it.
    /// </summary>
    private void AchievementCompletedHandler(AchievementData aAchievementData)
    {
        if (aAchievementData != null)
        {
            m_AchievementQueue.Enqueue(aAchievementData);
        }
    }

    public void TriggerSound()
    {
        Debug.Log("TriggerSound useless here");
    }
}
