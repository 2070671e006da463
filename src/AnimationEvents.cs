/*
 * Turns Unity animation events into C# delegate calls, casting the event's int parameter to an
 * enum. Unity invokes the public methods by name, and listeners such as AnimationSystem subscribe
 * to the two delegates.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
    public System.Action<EAnimationMeshType> OnAnimationMeshChangeTriggered;
    public System.Action<EAnimation> OnAnimationEnd;

    public void RaiseOnAnimationMeshChangeTriggered(EAnimationMeshType animationMeshType)
    {
        if(OnAnimationMeshChangeTriggered != null)
        {
            OnAnimationMeshChangeTriggered.Invoke(animationMeshType);
        }
    }

    private void RaiseOnAnimationEnded(EAnimation aAnimationName)
    {
        if(OnAnimationEnd != null)
            OnAnimationEnd.Invoke(aAnimationName);
    }

    //Called from Unity Animation
    public void AnimationEndTrigger(AnimationEvent aAnimationEvent)
    {
        // The int parameter holds the EAnimation value that AnimationSystem writes into each
        // clip's end event.
        RaiseOnAnimationEnded((EAnimation)(aAnimationEvent.intParameter));
    }
    
    //Called from Unity Animation
    public void OnMeshEventTriggered(AnimationEvent aAnimEvent)
    {
        RaiseOnAnimationMeshChangeTriggered((EAnimationMeshType)aAnimEvent.intParameter);
    }
}
