/*
 * Shape of the products reply that JsonUtility fills; the list is created empty with the object.
 */
using System;
using System.Collections.Generic;
using RentaBex.CrossPromo.Plugin.Domain;

namespace RentaBex.CrossPromo.Plugin.Services.NetworkService.Models
{
    [Serializable]
    public class ProductsResponse
    {
        public List<Product> products = new List<Product>();
    }
}
