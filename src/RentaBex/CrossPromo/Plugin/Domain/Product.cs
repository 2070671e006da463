/*
 * Serializable product record with text, media URLs, tile layout and awards. Its lists start
 * empty, and GetStatus turns the raw status string into a ProductStatus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain {
	[System.Serializable]
	public class Product {

		public int id;
		public string name;
		public string description;
		public string icon_url;
        public string banner_url;
        public Tile tile;
		public List<string> images;
        public List<string> videos;
        public List<Award> awards;
        public string status;
        /// <summary>
        /// Both shop links start as empty strings rather than null.
        /// </summary>
        public string shop_digital_url = string.Empty;
        public string shop_physical_url = string.Empty;

        /// <summary>
        /// The lists are created here, so a new product can be added to or looped over at once.
        /// </summary>
        public Product() {
			images = new List<string> ();
            videos = new List<string>();
            awards = new List<Award>();
		}

        /// <summary>
        /// Matches exactly and is case-sensitive. "soon" gives ComingSoon and "published" gives
        /// Published; anything else, including null or "Soon", logs a warning and falls back to
        /// Published.
        /// </summary>
        public ProductStatus GetStatus()
        {
            if (status == "soon")
            {
                return ProductStatus.ComingSoon;
            }
            if (status == "published")
            {
                return ProductStatus.Published;
            }

            Debug.LogWarningFormat("Product status : {0} unknown for {1}", status, name);
            return ProductStatus.Published;
        }
	}
}
