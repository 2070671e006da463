/*
 * Lists one button for each product in the manager's groups that the current filters let through,
 * and each button opens that product's details. Showing logs the MoreGames screen and rebuilds the
 * list; changing the filters records the choice as LastAction and rebuilds it again.
 */
using System;
using RentaBex.CrossPromo.Plugin.Domain;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RentaBex.CrossPromo.Plugin.UI
{
    /// <summary>
    /// The product list: a button a product of the groups the filters let through (all at first), opening its details.
    /// </summary>
    public class MoreGamesPopup : CrossPromoPopup
    {
        [Serializable]
        public class UI
        {
            public Transform Products;
            public Button ProductTemplate;
        }

        public UI ui;

        public MoreGamesFilters Filters = MoreGamesFilters.All;

        public override void Show()
        {
            base.Show();
            Manager.TrackScreen("MoreGames", "Open");
            List();
        }

        public void Filter(MoreGamesFilters filters)
        {
            Filters = filters;
            // The filter choice is logged later, with the next screen change, as this screen's
            // other action.
            Manager.LastAction = "Filter " + filters;
            List();
        }

        private void List()
        {
            ClearRows(ui.Products, ui.ProductTemplate);
            foreach (GroupProduct group in Manager.Groups)
            {
                // A group is listed when its flag shares a bit with Filters: with Filters =
                // Published (1), a ComingSoon group (2) gives 2 & 1 = 0 and is skipped, while with
                // None every group is skipped.
                if ((group.Filters & Filters) == 0)
                {
                    continue;
                }
                foreach (Product product in group.products)
                {
                    Button row = Instantiate(ui.ProductTemplate, ui.Products);
                    row.name = product.name;
                    // The include-inactive argument lets the label be found while the template's
                    // children are still inactive.
                    row.GetComponentInChildren<TextMeshProUGUI>(true).text = product.name;
                    // Each pass of the foreach has its own product variable, so every button opens
                    // the product it was made for.
                    row.onClick.AddListener(() => Manager.GameDetails.Show(product));
                    row.gameObject.SetActive(true);
                }
            }
        }
    }
}
