/*
 * Serializable tile description: an image URL plus integer width and height.
 */
using System;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    [System.Serializable]
    public class Tile
    {
        public string image_url;
        public int width;
        public int height;
    }
}
