// Stand-in for the OpenIAB (OnePF) billing plugin's SkuDetails: a store product's details, read
// from the store's JSON as the plugin does.
using System.Text.Json;

namespace OnePF
{
    /// <summary>
    /// The details of a store product.
    /// </summary>
    public class SkuDetails
    {
        public string Sku { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Price { get; private set; }

        /// <summary>
        /// Reads the details from the store's JSON ("sku", "title", "description", "price").
        /// </summary>
        public SkuDetails(string jsonString)
        {
            using (JsonDocument json = JsonDocument.Parse(jsonString))
            {
                Sku = Read(json.RootElement, "sku");
                Title = Read(json.RootElement, "title");
                Description = Read(json.RootElement, "description");
                Price = Read(json.RootElement, "price");
            }
        }

        static string Read(JsonElement json, string key)
        {
            JsonElement value;
            return json.TryGetProperty(key, out value) ? value.GetString() : "";
        }
    }
}
