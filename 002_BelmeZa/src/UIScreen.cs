using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A screen shown by the ScreenManager. InitInfos receives the object given to Show or Change,
    /// and the intro runs once the screen is shown.
    /// </summary>
    public class UIScreen : UnityBehaviour
    {
        public List<Camera> m_ScreenCameras = new List<Camera>();

        public virtual void InitInfos(object aInfos)
        {
        }

        /// <summary>
        /// The base screen has no intro animation, so the intro is done on its first step.
        /// </summary>
        public virtual Coroutine StartIntro()
        {
            return StartCoroutine(PlayAnimation(true));
        }

        private IEnumerator PlayAnimation(bool aIsIntro)
        {
            OnAnimationDoneCall(aIsIntro);
            yield break;
        }

        protected virtual void OnAnimationDoneCall(bool a_IsIntro)
        {
        }
    }
}
