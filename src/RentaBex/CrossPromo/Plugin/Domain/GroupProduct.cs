/*
 * Pairs a MoreGamesFilters value with a list of products.
 */
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class GroupProduct
    {
        public MoreGamesFilters Filters;
        public List<Product> products;

        public GroupProduct()
        {
            // The list starts empty, so products can be added without a null check.
            products = new List<Product>();
        }
    }
}
