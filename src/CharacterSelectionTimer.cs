/*
 * Counts down on a TextMeshPro label and calls a callback once when it reaches zero, or, while
 * waiting, cycles a row of animated dots on the same label. StartTimer and StartStandbyTimer
 * activate the GameObject, and StopTimer deactivates it. Update drives the countdown each frame
 * while m_Started is set. The dot animation runs in a coroutine that keeps going only while
 * m_StandbyTimerActive is true.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class CharacterSelectionTimer : MonoBehaviour
{
	public float m_TimeStart;
	public TextMeshProUGUI m_TimerText;

	private float m_Timer;
	private System.Action m_Callback;
    private bool m_Started;
    private Coroutine m_StandbyTimerCoroutine;
    private bool m_StandbyTimerActive;

    private float m_StandyTimerDotAnimationTime = 0.75f;


    void Awake()
    {
        // The object starts hidden and idle until one of the start methods is called.
        StopTimer();
        StopStandbyTimer();
    }

    public void StartTimer(System.Action aCallback)
    {
        if (m_StandbyTimerCoroutine != null)
        {
            // Clearing the flag lets the dot coroutine exit after its current wait, so it stops
            // overwriting the countdown text.
            m_StandbyTimerActive = false;
            m_StandbyTimerCoroutine = null;
        }

        m_Started = true;
        m_Callback = aCallback;
        m_Timer = m_TimeStart;
        m_TimerText.text = m_Timer.ToString();

        gameObject.SetActive(true);
    }

    public void StartStandbyTimer()
    {
        gameObject.SetActive(true);
        // Repeated calls while the dots are animating leave the running coroutine alone.
        if (m_StandbyTimerCoroutine != null)
            return;

        m_TimerText.text = string.Empty;
        m_StandbyTimerActive = true;
        m_StandbyTimerCoroutine = StartCoroutine(StandbyTimerCoroutine());
    }

    public void StopStandbyTimer()
    {
        if (m_StandbyTimerCoroutine != null)
        {
            StopCoroutine(m_StandbyTimerCoroutine);
            m_StandbyTimerCoroutine = null;
        }

        m_StandbyTimerActive = false;
    }

    public IEnumerator StandbyTimerCoroutine()
    {
        while (m_StandbyTimerActive)
        {
            yield return new WaitForSeconds(m_StandyTimerDotAnimationTime);

            // A flag check follows every wait, so a stop during a wait exits before the text
            // changes; one full cycle takes four waits, 3 seconds at 0.75 s each.
            if (!m_StandbyTimerActive)
                break;

            m_TimerText.text = ".    ";

            yield return new WaitForSeconds(m_StandyTimerDotAnimationTime);

            if (!m_StandbyTimerActive)
                break;

            m_TimerText.text = ". .  ";

            yield return new WaitForSeconds(m_StandyTimerDotAnimationTime);

            if (!m_StandbyTimerActive)
                break;

            m_TimerText.text = ". . .";

            yield return new WaitForSeconds(m_StandyTimerDotAnimationTime);

            if (!m_StandbyTimerActive)
                break;

            m_TimerText.text = "     ";
        }

        // Clearing the handle lets a later StartStandbyTimer start a new coroutine.
        m_StandbyTimerCoroutine = null;
    }

    public void StopTimer()
    {
        gameObject.SetActive(false);
        m_Started = false;
        m_Callback = null;
    }
	
	void Update()
	{
        if (m_Started)
        {
            m_Timer = m_Timer - Time.deltaTime;
            // Rounds to the nearest second: with m_TimeStart 10, the label shows 9 once 9.4
            // remains, and 0 during the last fraction before the callback fires.
            int value = Mathf.RoundToInt(m_Timer);
            m_TimerText.text = value.ToString();

            if (m_Timer <= 0)
            {
                m_Timer = 0;
                if (m_Callback != null)
                {
                    m_Callback();
                    // Nulling the callback after its call makes it fire only once per StartTimer.
                    m_Callback = null;
                }

                m_Started = false;
            }
        }
	}

}
