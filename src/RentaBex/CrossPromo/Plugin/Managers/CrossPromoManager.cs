using System.Collections;
using System.Collections.Generic;
using RentaBex.CrossPromo.Plugin.Domain;
using RentaBex.CrossPromo.Plugin.Services.NetworkService.Models;
using RentaBex.CrossPromo.Plugin.UI;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Managers
{
    /// <summary>
    /// Opens the more-games popup on the product list fetched from ProductsUrl (WWW sends every address to the server of
    /// GAME_SERVER_URL), its products grouped by status; a failed fetch shows its error in the message popup. Each screen
    /// shown is logged for analytics.
    /// </summary>
    public class CrossPromoManager : MonoBehaviour
    {
        public string ProductsUrl = "https://crosspromo.example/products";
        public MoreGamesPopup MoreGames;
        public GameDetailsPopup GameDetails;
        public MessagePopup Message;

        public List<GroupProduct> Groups = new List<GroupProduct>();

        /// <summary>
        /// What was last done on the current screen besides leaving it (a filter chosen, an image zoomed).
        /// </summary>
        public string LastAction { get; set; }

        private CrossPromoAnalyticsItem _analytics;
        private float _screenTime;

        /// <summary>
        /// Each opening counts its screens anew.
        /// </summary>
        public void Open()
        {
            _analytics = new CrossPromoAnalyticsItem();
            _screenTime = Time.time;
            StartCoroutine(FetchProducts());
        }

        private IEnumerator FetchProducts()
        {
            WWW www = new WWW(ProductsUrl);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Message.Show(www.error);
                yield break;
            }
            Groups.Clear();
            foreach (Product product in JsonUtility.FromJson<ProductsResponse>(www.text).products)
            {
                MoreGamesFilters filter = product.GetStatus() == ProductStatus.ComingSoon ? MoreGamesFilters.ComingSoon : MoreGamesFilters.Published;
                GroupProduct group = Groups.Find(g => g.Filters == filter);
                if (group == null)
                {
                    group = new GroupProduct { Filters = filter };
                    Groups.Add(group);
                }
                group.products.Add(product);
            }
            MoreGames.Show();
        }

        /// <summary>
        /// Logs the analytics item of a screen shown: the screen left, how (navAction), what else was done there and for how long.
        /// </summary>
        public void TrackScreen(string screen, string navAction)
        {
            _analytics.ScreenPrevious = _analytics.ScreenCurrent;
            _analytics.ScreenCurrent = screen;
            _analytics.ScreenCount++;
            _analytics.ScreenPreviousNavAction = navAction;
            _analytics.ScreenPreviousOtherAction = LastAction;
            _analytics.TimeScreenPreviousSec = (int)(Time.time - _screenTime);
            LastAction = null;
            _screenTime = Time.time;
            Debug.Log("CrossPromo analytics " + JsonUtility.ToJson(_analytics));
        }
    }
}
