/*
 * Base for items placed in the details popup: Init keeps the owning popup for subclasses,
 * UIContainer holds a loading transform, and OnDisable does nothing here.
 */
using System;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.UI
{
    public class Container : MonoBehaviour
    {
        [Serializable]
        public class UIContainer
        {
            public Transform Loading;
        }

        public UIContainer uiContainer;

        protected GameDetailsPopup _popup;

        public virtual void Init(GameDetailsPopup popup)
        {
            _popup = popup;
        }

        protected virtual void OnDisable()
        {
        }
    }
}
