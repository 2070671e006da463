/*
 * Counts down a number of seconds on a TextMeshPro label and fires a one-shot callback at zero.
 * StartTimer arms it and shows the object, Update ticks it each frame while started, and StopTimer
 * hides it and drops the callback unfired.
 */
using System;
using UnityEngine;

public class InvitationTimer : MonoBehaviour
{
    public TMPro.TextMeshProUGUI m_TimerText;

    private float m_Timer;
    private Action m_Callback;
    private bool m_Started;

    private void Awake()
    {
        StopTimer();
    }

    public void StartTimer(float aTime, Action aCallback)
    {
        m_Started = true;

        m_Callback = aCallback;
        m_Timer = aTime;
        m_TimerText.text = m_Timer.ToString();

        gameObject.SetActive(true);
    }

    public void StopTimer()
    {
        gameObject.SetActive(false);

        m_Started = false;
        m_Callback = null;
    }

    private void Update()
    {
        if (m_Started)
        {
            m_Timer -= Time.deltaTime;

            // Whole seconds, rounded to nearest, so 2.4 left shows "2" and 2.6 shows "3".
            int t = Mathf.RoundToInt(m_Timer);
            m_TimerText.text = t.ToString();

            if (m_Timer <= 0.0f)
            {
                m_Timer = 0.0f;

                if (m_Callback != null)
                {
                    m_Callback();
                    // Cleared after the call, so the callback runs at most once per StartTimer.
                    m_Callback = null;
                }

                m_Started = false;
            }
        }
    }
}
