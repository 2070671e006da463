using System.Collections.Generic;
using RentaBex.CrossPromo.Plugin.Domain;

namespace RentaBex.CrossPromo.Plugin.Managers
{
    public class CrossPromoManager
    {
        public List<GroupProduct> Groups = new List<GroupProduct>();
    }
}
