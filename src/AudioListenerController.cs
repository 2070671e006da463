using UnityEngine;

/// <summary>
/// Carries the audio listener and keeps it on the object it follows (the gameplay camera in a
/// game).
/// </summary>
public class AudioListenerController : MonoBehaviour
{
    private GameObject m_Target;

    public void SetTarget(GameObject aTarget)
    {
        m_Target = aTarget;
    }

    private void LateUpdate()
    {
        if (m_Target != null)
        {
            transform.position = m_Target.transform.position;
        }
    }
}
