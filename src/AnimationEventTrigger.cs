using UnityEngine;

/// <summary>
/// forwards some anim events on an object to its owner
/// </summary>
public class AnimationEventTrigger : MonoBehaviour
{
    public GameObject m_Taget;

    public void OnAnimationEventTrigger( AnimationEvent aAnimEvent )
    {
        // The event's string parameter names the method called on the target and its children.
        m_Taget.BroadcastMessage( aAnimEvent.stringParameter ,aAnimEvent);
    }
}
