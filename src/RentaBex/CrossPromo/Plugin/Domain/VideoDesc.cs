/*
 * Holds one video URL string given at construction.
 */
namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class VideoDesc
    {
        public string VideoUrl;

        public VideoDesc(string url)
        {
            VideoUrl = url;
        }
    }
}
