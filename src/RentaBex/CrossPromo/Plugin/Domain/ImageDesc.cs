/*
 * Holds one image URL string given at construction.
 */
namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class ImageDesc
    {
        public string ImageURL;

        public ImageDesc(string imageURL)
        {
            ImageURL = imageURL;
        }
    }
}
