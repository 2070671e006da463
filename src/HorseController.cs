using System;
using UnityEngine;

using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Animation;

/// <summary>
/// Plays the looping run animation of a horse and moves it to a target position over a given time.
/// </summary>
public class HorseController : MonoBehaviour
{
    public AnimationSystem HorseAnimatonSystem;

    public Transform DesperadoHook = null;

    private bool HorseAnimationActive = false;
    private TAnimationBundle animationBundle;

    public void Initialize(TAnimationBundle aAnimationBundle)
    {
        animationBundle = aAnimationBundle;

        HorseAnimatonSystem.Initialize(animationBundle, null);
    }

    public void StartHorseAnimation()
    {
        HorseAnimationActive = true;
        HorseAnimatonSystem.PlayAnimation(EAnimation.HorseRun, 1f, OnAnimationFinished);
    }

    public void StopHorseAnimation()
    {
        HorseAnimationActive = false;
    }

    /// <summary>
    /// The animation restarts each time it finishes until StopHorseAnimation is called. The current
    /// run plays to its end before stopping.
    /// </summary>
    private void OnAnimationFinished()
    {
        if (HorseAnimationActive)
        {
            HorseAnimatonSystem.PlayAnimation(EAnimation.HorseRun, 1f, OnAnimationFinished);
        }
    }

    /// <summary>
    /// Starting at 1 with a duration of 0, Update does nothing until MoveTo is called.
    /// </summary>
    private float m_MoveTimeElapsed = 1f;
    private Vector3 m_StartMovePos;
    private Vector3 m_EndMovePos;
    private float m_MoveDuration;
    private Action m_Callback;

    private void Update()
    {
        if (m_MoveTimeElapsed > m_MoveDuration)
        {
            return;
        }

        m_MoveTimeElapsed += Time.deltaTime;


        // Elapsed time is clamped so the last frame lands exactly on the end point. A duration of
        // 0 moves straight to the end point.
        transform.position = Vector3.Lerp(m_StartMovePos, m_EndMovePos, m_MoveDuration > 0f ? Mathf.Clamp(m_MoveTimeElapsed, 0f, m_MoveDuration) / m_MoveDuration : 1f);

        // The callback fires once: on the next frame, elapsed is already past the duration and
        // Update returns early.
        if (m_MoveTimeElapsed > m_MoveDuration && m_Callback != null)
        {
            m_Callback();
        }
    }

    public void MoveTo(Vector3 aPosition, float aDuration, Action aCallback)
    {
        m_StartMovePos = transform.position;
        m_EndMovePos = aPosition;
        m_MoveDuration = aDuration;
        m_MoveTimeElapsed = 0f;

        m_Callback = aCallback;
    }
}
