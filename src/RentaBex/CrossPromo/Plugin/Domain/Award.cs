/*
 * Serializable pair of an award's name and image URL, used in product award lists.
 */
using System;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    [System.Serializable]
    public class Award
    {        
        public string name;
        public string image_url;
    }
}
