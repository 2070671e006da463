using System;
using RentaBex.CrossPromo.Plugin.Domain;

namespace RentaBex.CrossPromo.Plugin.UI
{
    public class GameDetailsPopup : CrossPromoPopup
    {
        public Product Product;

        public void Zoom(ImageContainer container)
        {
            throw new NotImplementedException();
        }
    }
}
