/*
 * Manages one image slot in a game details popup: Init clears and hides the image while a loading
 * indicator shows, HideLoading removes that indicator, and a click asks the popup to zoom this
 * slot.
 */
using System;
using RentaBex.CrossPromo.Plugin.Localizations;
using RentaBex.CrossPromo.Plugin.Managers;
using RentaBex.CrossPromo.Plugin.Services.NetworkService.Models;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RentaBex.CrossPromo.Plugin.UI
{
    public class ImageContainer : Container
    {
        [Serializable]
        public class UI
        {
            public Image Image;
        }

        public UI ui;

        public bool CanDestroyAfterClosing = true;

        public override void Init(GameDetailsPopup popup)
        {
            base.Init(popup);
            _popup = popup;
            ui.Image.sprite = null;
            ui.Image.gameObject.SetActive(false);

            gameObject.SetActive(true);
            uiContainer.Loading.gameObject.SetActive(true);
        }

        public void HideLoading()
        {
            uiContainer.Loading.gameObject.SetActive(false);
        }


        public void ImageContainer_Clicked()
        {
            _popup.Zoom(this);
        }

        /// <summary>
        /// Disabling the object destroys it unless CanDestroyAfterClosing was set to false, so
        /// reusing the slot needs that flag cleared first.
        /// </summary>
        protected override void OnDisable()
        {
            if (CanDestroyAfterClosing)
                Destroy(gameObject);
        }
    }
}
