/*
 * Defines the JSON shapes used to create a buyer order: a request with a location, global sign,
 * comment and item lines, and the result holding the order id, status and sign. The
 * System.Text.Json attributes map each property to a snake_case key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Электронная_Фармация.Classes
{
    /// <summary>Запрос заказа покупателя (snake_case в JSON)</summary>
    public class BuyerOrderRequest
    {
        /// <summary>
        /// Excluded from serialization, so this id stays on the client and never appears in the
        /// request body.
        /// </summary>
        [JsonIgnore]
        public string LocalOrderId { get; set; }

        [JsonPropertyName("location_id")]
        public string LocationId { get; set; }

        [JsonPropertyName("global_sign")]
        public string GlobalSign { get; set; }

        [JsonPropertyName("comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new request serializes "items" as an empty array unless
        /// reassigned.
        /// </summary>
        [JsonPropertyName("items")]
        public List<BuyerOrderItem> Items { get; set; } = new List<BuyerOrderItem>();
    }

    public class BuyerOrderItem
    {
        [JsonPropertyName("supplier_price_id")]
        public string SupplierPriceId { get; set; }

        [JsonPropertyName("qty")]
        public decimal Qty { get; set; }

        [JsonPropertyName("item_name")]
        public string ItemName { get; set; }

        [JsonPropertyName("item_code")]
        public string ItemCode { get; set; }
    }

    /// <summary>
    /// Only properties whose names match the keys below are filled when a create response is
    /// deserialized.
    /// </summary>
    public sealed class BuyerOrderCreateResult
    {
        [JsonPropertyName("order_id")]
        public string OrderID { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("global_sign")]
        public string GlobalSign { get; set; }
    }
}
