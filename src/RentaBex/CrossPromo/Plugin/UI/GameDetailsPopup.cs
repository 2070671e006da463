/*
 * Fills the details view of one product, then logs it as the GameDetails screen: name, description
 * and status are set, each image address gets an ImageContainer loaded by its own coroutine, and
 * video and award rows are rebuilt from templates. A zoomed image is shown in a separate zoom
 * panel, and the zoom is recorded as the manager's LastAction so it is reported with the next
 * screen change. Hiding the popup logs a Back move to MoreGames.
 */
using System;
using System.Collections;
using RentaBex.CrossPromo.Plugin.Domain;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RentaBex.CrossPromo.Plugin.UI
{
    /// <summary>
    /// A product's details: name, description, status, its images (an ImageContainer each, loaded from its address), its
    /// videos (a button each, opening it) and its awards. A clicked image shows zoomed until the zoom is closed.
    /// </summary>
    public class GameDetailsPopup : CrossPromoPopup
    {
        [Serializable]
        public class UI
        {
            public TextMeshProUGUI Name;
            public TextMeshProUGUI Description;
            public TextMeshProUGUI Status;
            public Transform Images;
            public ImageContainer ImageTemplate;
            public Transform Videos;
            public Button VideoTemplate;
            public Transform Awards;
            public TextMeshProUGUI AwardTemplate;
            public GameObject Zoom;
            public Image ZoomImage;
        }

        public UI ui;

        public Product Product;

        public void Show(Product product)
        {
            // Product is set and the popup made active before anything else, so TrackScreen and
            // the coroutines below run on an active object holding the new product.
            Product = product;
            base.Show();
            Manager.TrackScreen("GameDetails", "Product " + product.name);
            ui.Name.text = product.name;
            ui.Description.text = product.description;
            ui.Status.text = product.GetStatus().ToString();
            foreach (string url in product.images)
            {
                // Init passes this popup to the container, which keeps it as the popup it belongs
                // to.
                ImageContainer imageContainer = Instantiate(ui.ImageTemplate, ui.Images);
                imageContainer.Init(this);
                // Each image downloads in its own coroutine on this popup; Unity stops them all if
                // the popup's GameObject is deactivated before they finish.
                StartCoroutine(LoadImage(imageContainer, new ImageDesc(url)));
            }
            ClearRows(ui.Videos, ui.VideoTemplate);
            foreach (string url in product.videos)
            {
                VideoDesc video = new VideoDesc(url);
                Button button = Instantiate(ui.VideoTemplate, ui.Videos);
                // video is a new local each pass, so each button's lambda opens the address of its
                // own video.
                button.onClick.AddListener(() => Application.OpenURL(video.VideoUrl));
                // Copies of the template are activated one by one; ClearRows keeps the template
                // itself out of the rows it destroys.
                button.gameObject.SetActive(true);
            }
            ClearRows(ui.Awards, ui.AwardTemplate);
            foreach (Award award in product.awards)
            {
                TextMeshProUGUI text = Instantiate(ui.AwardTemplate, ui.Awards);
                text.text = award.name;
                text.gameObject.SetActive(true);
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Closing the details returns to the list, which is logged as a Back move to the
            // MoreGames screen.
            Manager.TrackScreen("MoreGames", "Back");
        }

        private IEnumerator LoadImage(ImageContainer imageContainer, ImageDesc image)
        {
            WWW www = new WWW(image.ImageURL);
            yield return www;
            // On a failed download only a warning is logged: HideLoading is not called and the
            // image stays hidden.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("CrossPromo: image " + image.ImageURL + ": " + www.error);
                yield break;
            }
            Texture2D texture = www.texture;
            // The sprite covers the whole texture with its pivot at the centre, for example 0..512
            // by 0..256 for a 512 by 256 image.
            imageContainer.ui.Image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            imageContainer.ui.Image.gameObject.SetActive(true);
            imageContainer.HideLoading();
        }

        public void Zoom(ImageContainer container)
        {
            // LastAction is not logged here; TrackScreen reports it as the other action of this
            // screen at the next screen change, then clears it.
            Manager.LastAction = "Zoom " + container.ui.Image.sprite.name;
            ui.ZoomImage.sprite = container.ui.Image.sprite;
            ui.Zoom.SetActive(true);
        }

        public void CloseZoom()
        {
            // Only the zoom panel is hidden; the zoomed sprite stays assigned until the next Zoom
            // replaces it.
            ui.Zoom.SetActive(false);
        }
    }
}
