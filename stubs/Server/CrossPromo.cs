using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Json = System.Text.Json.JsonSerializer;
using RentaBex.CrossPromo.Plugin.Domain;
using RentaBex.CrossPromo.Plugin.Services.NetworkService.Models;

namespace Server
{
	/// <summary>
	/// The cross-promotion service that CrossPromoManager fetches: /products answers the products of CrossPromo.json (shipped
	/// beside the server); /media/... the images and videos they name, as empty files (art is blank here), and nothing else.
	/// </summary>
	public static class CrossPromo
	{
		private static readonly ProductsResponse s_Products = Json.Deserialize<ProductsResponse>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CrossPromo.json")), new JsonSerializerOptions { IncludeFields = true });

		public static (int, object) Route(string aPath)
		{
			if (aPath == "/products")
			{
				return (200, s_Products);
			}
			bool lNamed = s_Products.products.Any(aProduct => aProduct.images.Concat(aProduct.videos).Any(aUrl => new Uri(aUrl).AbsolutePath == aPath));
			return (lNamed ? 200 : 404, null);
		}
	}
}
