/*
 * Base of the cross-promo popups: showing and hiding toggle the popup's own GameObject, and
 * subclasses use ClearRows to empty a list before filling it from a template.
 */
using RentaBex.CrossPromo.Plugin.Managers;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.UI
{
    public class CrossPromoPopup : MonoBehaviour
    {
        public CrossPromoManager Manager;

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys the rows made from template under list, the template kept.
        /// </summary>
        protected static void ClearRows(Transform list, Component template)
        {
            // Iterating a Transform walks its direct children; Destroy is deferred to the end of
            // the frame, so the rows remain until then and removing them does not break this loop.
            foreach (Transform row in list)
            {
                if (row != template.transform)
                {
                    Destroy(row.gameObject);
                }
            }
        }
    }
}
