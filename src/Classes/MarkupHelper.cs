/*
 * Computes percentage price reductions and defines the JSON shapes for buyers, price lists, price
 * list assignments and regions. SumDiscountPercents adds only positive parts, and
 * ResolveMarkupPercent falls back to a default when that sum is zero. ApplyMarkup and
 * ApplyDiscount both multiply a price by one minus the percent over a hundred and clamp the result
 * at zero. TryParseMarkup turns a database or UI value into a percent. The response types keep
 * alternative list keys side by side, and ResolvedId picks whichever id is filled.
 */
using System;
using System.Globalization;

namespace Электронная_Фармация.Classes
{
    public static class MarkupHelper
    {
        /// <summary>Скидка по умолчанию как последний уровень приоритета.</summary>
        public const decimal FallbackMarkupPercent = 0m;

        /// <summary>Суммирует несколько процентов скидки (прайс + регион + клиент).</summary>
        public static decimal SumDiscountPercents(params decimal?[] parts)
        {
            // Null, zero and negative parts are skipped: (5, null, -2, 3) gives 8, and a null
            // array gives 0.
            decimal total = 0m;
            if (parts == null)
                return total;

            foreach (decimal? part in parts)
            {
                if (part.HasValue && part.Value > 0)
                    total += part.Value;
            }

            return total;
        }

        /// <summary>Сумма скидок позиции и клиента; если она нулевая — скидка по умолчанию.</summary>
        public static decimal ResolveMarkupPercent(
            decimal? itemMarkup,
            decimal? clientMarkup,
            decimal fallbackMarkup)
        {
            // Item 2 and client 3 give 5. Item 0 and client null give 0, so the fallback is used;
            // a fallback of 0 or -1 yields 0.
            decimal combined = SumDiscountPercents(itemMarkup, clientMarkup);
            if (combined > 0m)
                return combined;

            return fallbackMarkup > 0m ? fallbackMarkup : 0m;
        }

        /// <summary>Применить скидку к базовой цене: цена × (1 − скидка/100).</summary>
        public static decimal ApplyMarkup(decimal basePrice, decimal markupPercent)
        {
            // Negative percents count as 0, and the result never drops below 0. Price 200 at 15
            // gives 170; at 150 it would be -100, so 0 is returned.
            decimal discountPercent = Math.Max(0m, markupPercent);
            decimal result = basePrice * (1 - discountPercent / 100m);
            return result < 0m ? 0m : result;
        }

        /// <summary>Применить скидку к цене (те же правила, что для наценки).</summary>
        public static decimal ApplyDiscount(decimal basePrice, decimal discountPercent)
        {
            // Same formula and clamping as ApplyMarkup, so both return the same value for the same
            // inputs.
            decimal pct = Math.Max(0m, discountPercent);
            decimal result = basePrice * (1 - pct / 100m);
            return result < 0m ? 0m : result;
        }

        /// <summary>
        /// On failure it returns false and markupPercent is 0. A null or DBNull value counts as a
        /// failure.
        /// </summary>
        public static bool TryParseMarkup(object value, out decimal markupPercent)
        {
            markupPercent = 0m;
            if (value == null || value == DBNull.Value)
                return false;

            if (value is decimal d)
            {
                markupPercent = d;
                return true;
            }

            if (value is double dbl)
            {
                // Casting a NaN, infinite or oversized value to decimal throws OverflowException
                // rather than returning false.
                markupPercent = (decimal)dbl;
                return true;
            }

            if (value is float fl)
            {
                markupPercent = (decimal)fl;
                return true;
            }

            if (value is int i)
            {
                markupPercent = i;
                return true;
            }

            // Other types, long among them, go through ToString. Commas become dots before
            // invariant parsing, so "12,5" yields 12.5, and a blank string yields false.
            string text = value.ToString()?.Trim().Replace(',', '.');
            return !string.IsNullOrWhiteSpace(text)
                && decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out markupPercent);
        }
    }

    public sealed class BuyerDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("buyer_id")]
        public string BuyerId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public string Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("username")]
        public string Username { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("login")]
        public string Login { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// Prefers buyer_id over id, trimmed, and returns an empty string, never null, when both
        /// are blank.
        /// </summary>
        public string ResolvedId
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(BuyerId))
                    return BuyerId.Trim();
                return string.IsNullOrWhiteSpace(Id) ? string.Empty : Id.Trim();
            }
        }
    }

    /// <summary>
    /// A list whose key is absent from the JSON stays null.
    /// </summary>
    public sealed class BuyersResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("buyers")]
        public System.Collections.Generic.List<BuyerDto> Buyers { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.List<BuyerDto> Items { get; set; }
    }

    public sealed class BuyerPriceListAssignmentDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("price_list_id")]
        public string PriceListId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("supplier_id")]
        public string SupplierId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("supplier_name")]
        public string SupplierName { get; set; }

        /// <summary>Скидка прайс-листа для покупателя (% сверху по умолчанию).</summary>
        [System.Text.Json.Serialization.JsonPropertyName("markup_pct")]
        public decimal? MarkupPct { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays null and can be told apart from an explicit 0.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("default_markup_pct")]
        public decimal? DefaultMarkupPct { get; set; }
    }

    public sealed class BuyerPriceListsResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.List<BuyerPriceListAssignmentDto> Items { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("price_lists")]
        public System.Collections.Generic.List<BuyerPriceListAssignmentDto> PriceLists { get; set; }
    }

    public sealed class PriceListDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("price_list_id")]
        public string PriceListId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public string Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("supplier_id")]
        public string SupplierId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("supplier_name")]
        public string SupplierName { get; set; }

        /// <summary>Резервная скидка для клиента без заполненного markup_pct в назначении.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("default_markup_pct")]
        public decimal? DefaultMarkupPct { get; set; }

        /// <summary>
        /// Same rule as BuyerDto.ResolvedId: price_list_id first, then id, otherwise an empty
        /// string.
        /// </summary>
        public string ResolvedId
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(PriceListId))
                    return PriceListId.Trim();
                return string.IsNullOrWhiteSpace(Id) ? string.Empty : Id.Trim();
            }
        }
    }

    public sealed class PriceListsResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("price_lists")]
        public System.Collections.Generic.List<PriceListDto> PriceLists { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.List<PriceListDto> Items { get; set; }
    }

    public sealed class PriceListRegionDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("region_id")]
        public string RegionId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("region_name")]
        public string RegionName { get; set; }

        /// <summary>
        /// Nullable, so an absent in_work key reads as null rather than false.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("in_work")]
        public bool? InWork { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("markup_pct")]
        public decimal? MarkupPct { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("base_price_type")]
        public string BasePriceType { get; set; }
    }

    /// <summary>Разбивка скидки по позиции для техн. печати.</summary>
    public sealed class ItemDiscountParts
    {
        public string PriceListId { get; set; }
        public decimal PriceListDiscountPct { get; set; }
        public decimal RegionDiscountPct { get; set; }
        public decimal ClientDiscountPct { get; set; }
        /// <summary>
        /// Recomputed on every read as a plain sum with no clamping, unlike SumDiscountPercents. 5,
        /// 0 and 2.5 give 7.5, and a negative part lowers the total.
        /// </summary>
        public decimal TotalDiscountPct => PriceListDiscountPct + RegionDiscountPct + ClientDiscountPct;
    }
}
