using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A screen shown by the ScreenManager. InitInfos receives the object given to Show or Change
    /// before the screen's Start. Its intro and outro are a short fade on the real-time clock (of
    /// its CanvasGroup when it has one); OnAnimationDoneCall follows each.
    /// </summary>
    public class UIScreen : UnityBehaviour
    {
        public List<Camera> m_ScreenCameras = new List<Camera>();

        /// <summary>
        /// The layer the screen goes on when it is shown without naming one.
        /// </summary>
        public ScreenManager.Layer m_Layer = ScreenManager.Layer.Default;

        public float m_AnimationDuration = 0.25f;

        public virtual void InitInfos(object aInfos)
        {
        }

        public virtual Coroutine StartIntro()
        {
            return this.StartCoroutineAdvanced(PlayAnimation(true, m_AnimationDuration));
        }

        public virtual Coroutine StartOutro()
        {
            return this.StartCoroutineAdvanced(PlayAnimation(false, m_AnimationDuration));
        }

        /// <summary>
        /// The intro's end at once, for a change without transition.
        /// </summary>
        internal Coroutine SkipIntro()
        {
            return this.StartCoroutineAdvanced(PlayAnimation(true, 0f));
        }

        private IEnumerator PlayAnimation(bool aIsIntro, float aDuration)
        {
            CanvasGroup xGroup = GetComponent<CanvasGroup>();
            for (float xTime = 0f; xTime < aDuration; xTime += Time.unscaledDeltaTime)
            {
                if (xGroup != null)
                {
                    xGroup.alpha = aIsIntro ? xTime / aDuration : 1f - xTime / aDuration;
                }
                yield return null;
            }
            if (xGroup != null)
            {
                xGroup.alpha = aIsIntro ? 1f : 0f;
            }
            OnAnimationDoneCall(aIsIntro);
        }

        protected virtual void OnAnimationDoneCall(bool a_IsIntro)
        {
        }

        protected new void OnDestroy()
        {
            if (ScreenManager.IsInstantiated)
            {
                ScreenManager.Instance.Forget(this);
            }
            base.OnDestroy();
        }
    }
}
