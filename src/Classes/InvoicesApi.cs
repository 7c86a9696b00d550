/*
 * Maps the JSON of a buyer-order web API onto typed objects and turns one order's detail into an
 * invoice row for the local invoice list. The classes marked with JsonPropertyName receive orders,
 * order details with their lines, report lines and buyer locations, or send an AI report request.
 * FromBuyerOrder is the only logic that joins them: it reads a BuyerOrderDetailDto and writes an
 * InvoiceApiItem with InvoiceApiOrderItem lines. AiReportResult and HttpTransferProgress carry a
 * downloaded file and the state of a transfer.
 */
using Elfisa.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Web;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Invoice amounts and the date are kept as strings, so FromBuyerOrder fixes their text format
    /// itself.
    /// </summary>
    public sealed class InvoiceApiItem
    {
        public string InvoiceNumber { get; set; }
        public string InvoiceDate { get; set; }
        public string SupplierName { get; set; }
        public string ConsigneeName { get; set; }
        public string InvoiceSum { get; set; }
        public string RefuseSum { get; set; }
        /// <summary>
        /// Starts as an empty list, so FromBuyerOrder can add lines without a null check and an
        /// order without items still yields an empty list.
        /// </summary>
        public List<InvoiceApiOrderItem> Items { get; set; } = new List<InvoiceApiOrderItem>();

        /// <summary>
        /// Always holds the server order id, even when InvoiceNumber shows the local number.
        /// </summary>
        public string SourceOrderId { get; set; }

        /// <summary>
        /// Собирает накладную из одного заказа покупателя
        /// по полям заказа и строкам его товаров.
        /// </summary>
        public static InvoiceApiItem FromBuyerOrder(BuyerOrderDetailDto detail)
        {
            // Keeps only non-blank supplier names, drops duplicates with the default
            // case-sensitive comparison and joins them in first-seen order: suppliers "A", "",
            // "A", "B" give "A, B".
            string suppliers = detail.Items == null
                ? string.Empty
                : string.Join(", ", detail.Items.Select(i => i.Supplier).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct());

            // The placement date wins over the creation date. The server writes UTC; the date is
            // taken in local time, as the invoice list's period is. If both are null, InvoiceDate
            // is an empty string.
            DateTime? onDate = detail.PlacedAt ?? detail.CreatedAt;

            // A blank or whitespace LocalOrderNumber falls back to OrderID. A null TotalAmount
            // becomes "0", and invariant culture always writes a dot as the decimal separator, so
            // 1234.50m gives "1234.50". RefuseSum is always "0".
            var item = new InvoiceApiItem
            {
                InvoiceNumber = string.IsNullOrWhiteSpace(detail.LocalOrderNumber)
                    ? detail.OrderID
                    : detail.LocalOrderNumber,
                InvoiceDate = onDate.HasValue ? onDate.Value.ToLocalTime().ToString("yyyy-MM-dd") : string.Empty,
                SupplierName = suppliers,
                ConsigneeName = detail.LocationAddress ?? string.Empty,
                InvoiceSum = detail.TotalAmount.GetValueOrDefault().ToString(CultureInfo.InvariantCulture),
                RefuseSum = "0",
                SourceOrderId = detail.OrderID
            };

            // Each line copies Qty, UnitPrice and Total as given. Total is not recomputed from Qty
            // times Price, and the line totals are not checked against InvoiceSum.
            if (detail.Items != null)
            {
                foreach (var dtoItem in detail.Items)
                {
                    item.Items.Add(new InvoiceApiOrderItem
                    {
                        GoodCode = dtoItem.ItemCode ?? string.Empty,
                        GoodName = dtoItem.Name ?? string.Empty,
                        SupplierName = dtoItem.Supplier ?? string.Empty,
                        Qty = dtoItem.Qty,
                        Price = dtoItem.UnitPrice,
                        Total = dtoItem.Total
                    });
                }
            }

            return item;
        }
    }

    public sealed class InvoiceApiOrderItem
    {
        public string GoodCode { get; set; }
        public string GoodName { get; set; }
        public string SupplierName { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
    }

    public sealed class BuyerOrdersResponse
    {
        /// <summary>
        /// Stays null when the response has no "orders" key.
        /// </summary>
        [JsonPropertyName("orders")]
        public List<BuyerOrderListItemDto> Orders { get; set; }
    }

    public sealed class AiReportRequest
    {
        /// <summary>
        /// These properties serialize to the lower-case keys prompt, token and format.
        /// </summary>
        [JsonPropertyName("prompt")]
        public string Prompt { get; set; }

        [JsonPropertyName("token")]
        public string Token { get; set; }

        [JsonPropertyName("format")]
        public string Format { get; set; }
    }

    public sealed class AiReportResult
    {
        /// <summary>
        /// Has no JSON attributes: it holds the raw bytes and the file name of a downloaded report.
        /// </summary>
        public byte[] Content { get; set; }
        public string FileName { get; set; }
    }

    public sealed class BuyerReportResponse
    {
        [JsonPropertyName("lines")]
        public List<BuyerReportLineDto> Lines { get; set; }
    }

    public sealed class BuyerReportLineDto
    {
        [JsonPropertyName("order_id")]
        public string OrderID { get; set; }

        [JsonPropertyName("global_sign")]
        public string GlobalSign { get; set; }

        /// <summary>
        /// Nullable, so a missing or null date reads as null.
        /// </summary>
        [JsonPropertyName("order_date")]
        public DateTime? OrderDate { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("supplier")]
        public string Supplier { get; set; }

        [JsonPropertyName("location")]
        public string Location { get; set; }

        [JsonPropertyName("item_name")]
        public string ItemName { get; set; }

        [JsonPropertyName("item_code")]
        public string ItemCode { get; set; }

        /// <summary>
        /// A missing key leaves the value at 0, but a JSON null here fails deserialization because
        /// the type is a non-nullable decimal.
        /// </summary>
        [JsonPropertyName("qty")]
        public decimal Qty { get; set; }

        [JsonPropertyName("unit_price")]
        public decimal UnitPrice { get; set; }

        [JsonPropertyName("sum")]
        public decimal Sum { get; set; }
    }

    public sealed class BuyerLocationDto
    {
        [JsonPropertyName("buyer_location_id")]
        public string BuyerLocationID { get; set; }

        [JsonPropertyName("buyer_id")]
        public string BuyerID { get; set; }

        [JsonPropertyName("address")]
        public string Address { get; set; }

        [JsonPropertyName("region_id")]
        public string RegionID { get; set; }

        [JsonPropertyName("is_default")]
        public bool IsDefault { get; set; }

        [JsonPropertyName("region_name")]
        public string RegionName { get; set; }
    }

    public sealed class BuyerOrderListItemDto
    {
        [JsonPropertyName("order_id")]
        public string OrderID { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }
    }

    public sealed class BuyerOrderDetailDto
    {
        [JsonPropertyName("order_id")]
        public string OrderID { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// Nullable so a missing total stays distinct from zero until FromBuyerOrder turns it into
        /// "0".
        /// </summary>
        [JsonPropertyName("total_amount")]
        public decimal? TotalAmount { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("placed_at")]
        public DateTime? PlacedAt { get; set; }

        [JsonPropertyName("comment")]
        public string Comment { get; set; }

        [JsonPropertyName("location_address")]
        public string LocationAddress { get; set; }

        /// <summary>
        /// May be null after deserialization; FromBuyerOrder handles that case.
        /// </summary>
        [JsonPropertyName("items")]
        public List<BuyerOrderItemDetailDto> Items { get; set; }

        /// <summary>
        /// Локальный номер документа (не сериализуется).
        /// </summary>
        [JsonIgnore]
        public string LocalOrderNumber { get; set; }
    }

    public sealed class BuyerOrderItemDetailDto
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("supplier")]
        public string Supplier { get; set; }

        [JsonPropertyName("qty")]
        public decimal Qty { get; set; }

        [JsonPropertyName("unit_price")]
        public decimal UnitPrice { get; set; }

        [JsonPropertyName("total")]
        public decimal Total { get; set; }

        [JsonPropertyName("item_code")]
        public string ItemCode { get; set; }
    }

    public sealed class HttpTransferProgress
    {
        /// <summary>
        /// totalBytes is null when the full length of the transfer is not known.
        /// </summary>
        public HttpTransferProgress(long bytesReceived, long? totalBytes)
        {
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public long BytesReceived { get; }
        public long? TotalBytes { get; }

        public int Percent
        {
            get
            {
                // An unknown, zero or negative total gives 0, which also avoids a division by
                // zero.
                if (!TotalBytes.HasValue || TotalBytes.Value <= 0) return 0;
                // The value is clamped to the range 0 to 100, and the cast truncates: 512 of 2048
                // gives 25, 999 of 1000 gives 99, and 150 of 100 gives 100.
                return (int)Math.Max(0d, Math.Min(100d, 100d * BytesReceived / TotalBytes.Value));
            }
        }
    }
}
