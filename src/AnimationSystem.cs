/*
 * Plays templated clips on a character and keeps its visible mesh in step with them. Initialize
 * maps each animation type to a template from TemplateManager and hooks the AnimationEvents
 * delegates. PlayAnimation looks up the template's clip in AnimationBank, rewrites the clip's
 * events and plays it. Those events return through AnimationEvents as mesh-swap and end
 * notifications, which drive MeshSwapper and fire the single pending end callback. An Idle request
 * becomes RoofIdle when the controller's position is on top.
 */
using UnityEngine;
using System.Collections.Generic;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Animation;
using BelmeZa;

public class AnimationSystem : MonoBehaviour
{
    public Animation AnimationComponent;
    public MeshSwapper MeshSwapper;
    public AnimationEvents AnimationEventsComponent;

    public EAnimation CurrentAnimation { get { return m_CurrentAnimation; } }
    
    public EAnimation m_CurrentAnimation;

    /// <summary>
    /// Holds at most one pending callback, fired by the clip's end event or earlier when another
    /// animation replaces it.
    /// </summary>
    private System.Action m_AnimationEndCallback;
    private Dictionary<EAnimation, TAnimation> m_AnimationTemplates = new Dictionary<EAnimation, TAnimation>();

    /// <summary>
    /// Optional; when it is null, Idle is never replaced by RoofIdle.
    /// </summary>
    private BaseController m_Controller;

    /// <summary>
    /// Removes the handlers added in Initialize so the events component keeps no reference to this
    /// destroyed one.
    /// </summary>
    private void OnDestroy()
    {
        if(AnimationEventsComponent != null)
        {
            AnimationEventsComponent.OnAnimationEnd -= OnAnimationEndListener;
            AnimationEventsComponent.OnAnimationMeshChangeTriggered -= OnAnimationMeshChangeTriggerListener;
        }
    }

    public void Initialize(TAnimationBundle aAnimationBundle, BaseController aController = null)
    {
        if(MeshSwapper == null)
        {
            MeshSwapper = gameObject.GetComponent<MeshSwapper>();
        }

        if(AnimationEventsComponent != null)
        {
            AnimationEventsComponent.OnAnimationEnd += OnAnimationEndListener;
            AnimationEventsComponent.OnAnimationMeshChangeTriggered += OnAnimationMeshChangeTriggerListener;
        }

        m_AnimationTemplates = new Dictionary<EAnimation, TAnimation>();

        if(aAnimationBundle != null)
        {
            foreach (com.garrarel.coltexpress.templates.Animation.AnimationSetting animationSetting in aAnimationBundle.animations)
            {
                // Keyed by animation type, so a bundle that lists the same type twice makes Add
                // throw.
                m_AnimationTemplates.Add((EAnimation)animationSetting.animationType, MonoSingleton<TemplateManager>.Instance.GetTemplate<TAnimation>(animationSetting.animationTemplate));
            }
        }

        m_Controller = aController;
    }

    public bool PlayAnimation(EAnimation aAnimationToPlay, float aAnimationSpeedMultiplier = 1, System.Action aCallback = null)
    {
        // The value is inverted into a clip speed: passing 2 gives speed 0.5, so the clip lasts
        // twice as long. Passing 0 stays 0, which avoids dividing by zero.
        aAnimationSpeedMultiplier = aAnimationSpeedMultiplier == 0 ? 0 : 1/aAnimationSpeedMultiplier;

        if(aAnimationToPlay == EAnimation.Idle)
        {
            if(m_Controller != null && m_Controller.Position != null && m_Controller.Position.IsOnTop)
            {
                aAnimationToPlay = EAnimation.RoofIdle;
            }
        }

        if(m_AnimationTemplates.ContainsKey(aAnimationToPlay))
        {
            // The previous callback fires before it is replaced, so an interrupted animation still
            // reports completion. Clearing the field first stops it from firing twice if it plays
            // another animation.
            if(m_AnimationEndCallback != null)
            {
                var callback = m_AnimationEndCallback;
                m_AnimationEndCallback = null;
                callback();
            }

            m_AnimationEndCallback = aCallback;

            var clip = MonoSingleton<AnimationBank>.Instance.GetAnimationByKey(m_AnimationTemplates[aAnimationToPlay].animationKey);
            if(clip != null)
            {
                MeshSwapper.SwapMesh((EAnimationMeshType)m_AnimationTemplates[aAnimationToPlay].startMesh);
                // The clip's events must be rebuilt before Play so they carry this animation's
                // mesh swaps and end id.
                CreateAnimationEvents(m_AnimationTemplates[aAnimationToPlay].meshSwaps, clip, aAnimationToPlay);

                AnimationComponent.clip = clip;
                AnimationComponent[clip.name].speed = aAnimationSpeedMultiplier;
                // CurrentAnimation changes only when Play succeeds, and end events are matched
                // against it.
                if(AnimationComponent.Play())
                {
                    m_CurrentAnimation = aAnimationToPlay;
                }
                return true;
            }  
        }

        // Reached when there is no template or no clip. The callback runs at once so waiting
        // callers still proceed, and false tells them nothing played.
        if(aCallback != null)
        {
            aCallback();
            m_AnimationEndCallback = null;
        }
        return false;
    }

    private void OnAnimationEndListener(EAnimation aAnimation)
    {
        // End events from an animation that has since been replaced are ignored.
        if(CurrentAnimation == aAnimation)
        {
            if(m_AnimationEndCallback != null)
            {
                // The field is cleared before invoking, so a callback that starts a new animation
                // keeps its own new callback intact.
                var callback = m_AnimationEndCallback;
                m_AnimationEndCallback = null;
                callback();
            }

            // After the callback runs, the template's end mesh is shown, with Idle becoming
            // RoofIdle on a roof.
            EAnimationMeshType endTyep = (EAnimationMeshType)m_AnimationTemplates[aAnimation].endMesh;
            if(endTyep == EAnimationMeshType.Idle)
            {
                if(m_Controller != null && m_Controller.Position != null && m_Controller.Position.IsOnTop)
                {
                    endTyep = EAnimationMeshType.RoofIdle;
                }
            }

            MeshSwapper.SwapMesh(endTyep);
        }
    }

    private void OnAnimationMeshChangeTriggerListener(EAnimationMeshType aAnimationMeshType)
    {
        EAnimationMeshType animationTypeToPlay = aAnimationMeshType;
        if(animationTypeToPlay == EAnimationMeshType.Idle)
        {
            if(m_Controller != null && m_Controller.Position != null && m_Controller.Position.IsOnTop)
            {
                animationTypeToPlay = EAnimationMeshType.RoofIdle;
            }
        }

        MeshSwapper.SwapMesh(animationTypeToPlay);
    }

    private void CreateAnimationEvents(List<MeshSwapEvent> aMeshSwapEvents, AnimationClip aClip, EAnimation aAnimation)
    {
        if (aMeshSwapEvents == null)
        {
            Debug.LogWarning("ERROR in trying to create animation mesh swap events.");
        }

        // The clip object comes from AnimationBank, so its events are replaced on every play.
        // Unity calls the function names on this object, and they must match the AnimationEvents
        // methods.
        aClip.events = new AnimationEvent[0];
        for (int i = 0; aMeshSwapEvents != null && i < aMeshSwapEvents.Count; i++)
        {
            AnimationEvent currentEvent = new AnimationEvent();
            currentEvent.intParameter = aMeshSwapEvents[i].meshType;
            // eventTime is a fraction of the clip: 0.5 on a 2-second clip places the swap at 1
            // second.
            currentEvent.time = (float)aMeshSwapEvents[i].eventTime * aClip.length;
            currentEvent.functionName = "OnMeshEventTriggered";
            aClip.AddEvent(currentEvent);
        }

        AnimationEvent animationEndEvent = new AnimationEvent();
        animationEndEvent.intParameter = (int)aAnimation;
        // The end event fires at the full clip length and carries the animation id, which
        // OnAnimationEndListener compares with CurrentAnimation.
        animationEndEvent.time = aClip.length;
        animationEndEvent.functionName = "AnimationEndTrigger";
        animationEndEvent.objectReferenceParameter = AnimationEventsComponent;
        aClip.AddEvent(animationEndEvent);
    }
}
