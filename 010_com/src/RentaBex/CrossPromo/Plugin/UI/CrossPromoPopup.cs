using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.UI
{
    public class CrossPromoPopup : MonoBehaviour
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
