/*
 * Shows a popup with a text message: Show first runs the base popup's Show and only then writes
 * the given text into the TextMeshPro field referenced by uiMessage.
 */
using RentaBex.CrossPromo.Plugin.Localizations;
using RentaBex.CrossPromo.Plugin.Managers;
using RentaBex.CrossPromo.Plugin.Services.NetworkService.Models;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RentaBex.CrossPromo.Plugin.UI
{
    public class MessagePopup : CrossPromoPopup
    {
        public UIMessage uiMessage;

        public void Show(string message)
        {
            base.Show();
            uiMessage.Message.text = message;
        }
        
        [System.Serializable]
        public class UIMessage
        {
            public Image BackgroundZoomContainer;
            public TextMeshProUGUI Message;
        }
    }
}
