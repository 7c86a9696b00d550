/*
 * Builds a DiscountLookup from a series of API calls, then answers per-item queries against it.
 * For each price list the lookup holds three discount parts: client, price-list and region. It
 * also maps supplier ids and names to a price list. LoadAsync fetches buyers to choose a buyer id,
 * then that buyer's price-list assignments, then all price lists, then the regions of each list,
 * in that order. Each fetch sits in its own try/catch, so a failure is logged and the lookup is
 * built from whatever did load. ResolveForItem tries the item's price-list id, then its supplier
 * id, then its supplier name, and returns a copy, so changing the result leaves the lookup
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.Classes
{
    /// <summary>Разбивка скидки клиента по прайс-листам, покупателю и региону.</summary>
    public static class DiscountResolver
    {
        /// <summary>
        /// A null client gives an empty lookup. Every API call is awaited one after another, ending
        /// with one regions request per price list collected in the lookup.
        /// </summary>
        public static async Task<DiscountLookup> LoadAsync(ApiClient client, string loginHint)
        {
            var lookup = new DiscountLookup();
            if (client == null)
                return lookup;

            // A missing setting becomes an empty string, and ResolveRegionDiscount then skips the
            // exact-region match and falls back to the first region in work.
            var regionId = (Settings.Default.RegionId ?? string.Empty).Trim();
            lookup.RegionId = regionId;

            // buyerId stays null if the buyer fetch throws or nothing usable is found; the
            // assignment request is then skipped and no client part is taken from assignments.
            string buyerId = null;
            try
            {
                var buyers = await client.GetBuyersAsync();
                buyerId = ResolveBuyerId(buyers, loginHint);
                lookup.BuyerId = buyerId;
                AppDebugLog.Info("Discount", string.IsNullOrWhiteSpace(buyerId) ? "buyer_id не найден — клиентская скидка будет 0" : "buyer_id=" + buyerId);
            }
            catch (Exception ex)
            {
                AppDebugLog.Warning("Discount", "Не удалось загрузить покупателей: " + ex.Message);
            }

            List<BuyerPriceListAssignmentDto> assignments = null;
            if (!string.IsNullOrWhiteSpace(buyerId))
            {
                try
                {
                    assignments = await client.GetBuyerPriceListsAsync(buyerId);
                    AppDebugLog.Info("Discount", $"Назначений прайсов покупателя: {assignments?.Count ?? 0}");
                }
                catch (Exception ex)
                {
                    AppDebugLog.Warning("Discount", "Не удалось загрузить buyer price-lists: " + ex.Message);
                }
            }

            List<PriceListDto> priceLists = null;
            try
            {
                priceLists = await client.GetPriceListsAsync();
                AppDebugLog.Info("Discount", $"Прайс-листов: {priceLists?.Count ?? 0}");
            }
            catch (Exception ex)
            {
                AppDebugLog.Warning("Discount", "Не удалось загрузить price-lists: " + ex.Message);
            }

            // Runs before the assignment loop, so an assignment with a blank supplier or no
            // default markup borrows these from the price list with the same id. When either list
            // is null, nothing changes.
            EnrichAssignmentsFromPriceLists(assignments, priceLists);

            if (assignments != null)
            {
                foreach (var assignment in assignments)
                {
                    if (string.IsNullOrWhiteSpace(assignment?.PriceListId))
                        continue;

                    var plId = assignment.PriceListId.Trim();
                    // The assignment's markup becomes the client part and its default markup,
                    // possibly just borrowed, becomes the price-list part; nulls and negatives
                    // become 0. A later assignment whose trimmed id matches in any letter case
                    // overwrites the earlier entry.
                    lookup.ByPriceListId[plId] = new ItemDiscountParts
                    {
                        PriceListId = plId,
                        ClientDiscountPct = PositiveOrZero(assignment.MarkupPct),
                        PriceListDiscountPct = PositiveOrZero(assignment.DefaultMarkupPct),
                        RegionDiscountPct = 0
                    };

                    IndexSupplierKeys(lookup, assignment.SupplierId, assignment.SupplierName, plId);
                }
            }

            // Adds price lists the buyer has no assignment for, with only a price-list part. It
            // fills that part only when it is still 0. Example: list not assigned,
            // DefaultMarkupPct 5, so a new entry gets PriceListDiscountPct 5 and no client part.
            if (priceLists != null)
            {
                foreach (var pl in priceLists)
                {
                    var plId = pl?.ResolvedId;
                    if (string.IsNullOrWhiteSpace(plId))
                        continue;

                    if (!lookup.ByPriceListId.TryGetValue(plId, out var parts))
                    {
                        parts = new ItemDiscountParts { PriceListId = plId };
                        lookup.ByPriceListId[plId] = parts;
                    }

                    if (parts.PriceListDiscountPct <= 0 && pl.DefaultMarkupPct.HasValue && pl.DefaultMarkupPct.Value > 0)
                        parts.PriceListDiscountPct = pl.DefaultMarkupPct.Value;

                    // Runs after the assignment loop, so a supplier key shared by both sources
                    // ends up pointing to the price list indexed last.
                    IndexSupplierKeys(lookup, pl.SupplierId, pl.SupplierName, plId);
                }
            }

            // One regions request per collected price list. A failed request is logged and leaves
            // that list's region part unchanged.
            var priceListIds = lookup.ByPriceListId.Keys.ToList();
            foreach (var plId in priceListIds)
            {
                try
                {
                    var regions = await client.GetPriceListRegionsAsync(plId);
                    var regionDiscount = ResolveRegionDiscount(regions, regionId);
                    lookup.ByPriceListId[plId].RegionDiscountPct = regionDiscount;
                }
                catch (Exception ex)
                {
                    AppDebugLog.Warning("Discount", $"Регионы для прайса {plId}: {ex.Message}");
                }
            }

            AppDebugLog.Info("Discount", $"Готово: прайсов={lookup.ByPriceListId.Count}, привязок по поставщику={lookup.BySupplierKey.Count}, region={regionId}");
            return lookup;
        }

        /// <summary>
        /// If lookup or item is null, or nothing matches, returns a fresh parts object. Supplier
        /// matches go through BySupplierKey to a price-list id and then to its entry. Example:
        /// unknown PriceListId but SupplierName " Supplier A " normalizes to "supplier a" and
        /// returns a copy of the parts indexed under that key.
        /// </summary>
        public static ItemDiscountParts ResolveForItem(DiscountLookup lookup, PriceSummaryItem item)
        {
            if (lookup == null || item == null)
                return new ItemDiscountParts();

            var priceListId = (item.PriceListId ?? string.Empty).Trim();
            if (!string.IsNullOrWhiteSpace(priceListId) && lookup.ByPriceListId.TryGetValue(priceListId, out var byPl))
                return Clone(byPl);

            var supplierId = (item.SupplierId ?? string.Empty).Trim();
            if (!string.IsNullOrWhiteSpace(supplierId)
                && lookup.BySupplierKey.TryGetValue(NormalizeKey(supplierId), out var plBySupplierId)
                && lookup.ByPriceListId.TryGetValue(plBySupplierId, out var bySupplierId))
                return Clone(bySupplierId);

            var supplierName = (item.SupplierName ?? string.Empty).Trim();
            if (!string.IsNullOrWhiteSpace(supplierName)
                && lookup.BySupplierKey.TryGetValue(NormalizeKey(supplierName), out var plByName)
                && lookup.ByPriceListId.TryGetValue(plByName, out var byName))
                return Clone(byName);

            return new ItemDiscountParts();
        }

        /// <summary>
        /// First choice is the buyer whose trimmed Username, Login or Name equals the trimmed hint,
        /// ignoring case. Otherwise it takes the only buyer, or else the first buyer with a
        /// non-blank id. So any list holding a usable id yields an id even when the login matches
        /// nobody. Null or empty lists give null.
        /// </summary>
        private static string ResolveBuyerId(List<BuyerDto> buyers, string loginHint)
        {
            if (buyers == null || buyers.Count == 0)
                return null;

            var login = (loginHint ?? string.Empty).Trim();
            if (!string.IsNullOrWhiteSpace(login))
            {
                var byLogin = buyers.FirstOrDefault(b =>
                    string.Equals((b.Username ?? string.Empty).Trim(), login, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals((b.Login ?? string.Empty).Trim(), login, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals((b.Name ?? string.Empty).Trim(), login, StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrWhiteSpace(byLogin?.ResolvedId))
                    return byLogin.ResolvedId;
            }

            if (buyers.Count == 1 && !string.IsNullOrWhiteSpace(buyers[0].ResolvedId))
                return buyers[0].ResolvedId;

            return buyers.Select(b => b.ResolvedId).FirstOrDefault(id => !string.IsNullOrWhiteSpace(id));
        }

        /// <summary>
        /// Changes the assignment objects in place. The matching price list is found by trimmed id,
        /// ignoring case. Blank supplier fields are copied over, and so is a missing or
        /// non-positive default markup.
        /// </summary>
        private static void EnrichAssignmentsFromPriceLists(
            List<BuyerPriceListAssignmentDto> assignments,
            List<PriceListDto> priceLists)
        {
            if (assignments == null || priceLists == null || priceLists.Count == 0)
                return;

            // Grouping keeps the first price list for a repeated id, so ToDictionary never meets a
            // duplicate key.
            var priceListsById = priceLists
                .Where(p => !string.IsNullOrWhiteSpace(p?.ResolvedId))
                .GroupBy(p => p.ResolvedId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            foreach (var assignment in assignments)
            {
                if (assignment == null || string.IsNullOrWhiteSpace(assignment.PriceListId))
                    continue;

                if (!priceListsById.TryGetValue(assignment.PriceListId.Trim(), out var priceList))
                    continue;

                if (string.IsNullOrWhiteSpace(assignment.SupplierId))
                    assignment.SupplierId = priceList.SupplierId;
                if (string.IsNullOrWhiteSpace(assignment.SupplierName))
                    assignment.SupplierName = priceList.SupplierName;
                if ((!assignment.DefaultMarkupPct.HasValue || assignment.DefaultMarkupPct.Value <= 0)
                    && priceList.DefaultMarkupPct.HasValue)
                    assignment.DefaultMarkupPct = priceList.DefaultMarkupPct;
            }
        }

        /// <summary>
        /// Prefers the region whose id equals the setting and that is in work or has no InWork
        /// value. Otherwise it takes the first region flagged in work, where a missing flag counts
        /// as not in work, or else the first region of all. Example: setting "R1", regions [R1
        /// InWork=false, R2 InWork=true] means R1 is rejected and R2's markup is used, clamped to
        /// at least 0.
        /// </summary>
        private static decimal ResolveRegionDiscount(List<PriceListRegionDto> regions, string regionId)
        {
            if (regions == null || regions.Count == 0)
                return 0;

            PriceListRegionDto best = null;
            if (!string.IsNullOrWhiteSpace(regionId))
            {
                best = regions.FirstOrDefault(r =>
                    string.Equals((r.RegionId ?? string.Empty).Trim(), regionId, StringComparison.OrdinalIgnoreCase)
                    && (!r.InWork.HasValue || r.InWork.Value));
            }

            if (best == null)
                best = regions.FirstOrDefault(r => r.InWork.GetValueOrDefault()) ?? regions.FirstOrDefault();

            return PositiveOrZero(best?.MarkupPct);
        }

        /// <summary>
        /// The id and the name both point to the same price list under normalized keys. An equal
        /// key from a later call replaces the earlier mapping.
        /// </summary>
        private static void IndexSupplierKeys(DiscountLookup lookup, string supplierId, string supplierName, string priceListId)
        {
            if (lookup == null || string.IsNullOrWhiteSpace(priceListId))
                return;
            if (!string.IsNullOrWhiteSpace(supplierId))
                lookup.BySupplierKey[NormalizeKey(supplierId)] = priceListId;
            if (!string.IsNullOrWhiteSpace(supplierName))
                lookup.BySupplierKey[NormalizeKey(supplierName)] = priceListId;
        }

        private static ItemDiscountParts Clone(ItemDiscountParts source)
        {
            if (source == null)
                return new ItemDiscountParts();

            return new ItemDiscountParts
            {
                PriceListId = source.PriceListId,
                PriceListDiscountPct = source.PriceListDiscountPct,
                RegionDiscountPct = source.RegionDiscountPct,
                ClientDiscountPct = source.ClientDiscountPct
            };
        }

        /// <summary>
        /// Null, zero and negative values all become 0.
        /// </summary>
        private static decimal PositiveOrZero(decimal? value)
        {
            return value.HasValue && value.Value > 0 ? value.Value : 0;
        }

        /// <summary>
        /// Trims and lower-cases; the dictionaries also ignore case, so the trimming is what makes
        /// padded keys match.
        /// </summary>
        private static string NormalizeKey(string value)
        {
            return (value ?? string.Empty).Trim().ToLowerInvariant();
        }
    }

    /// <summary>Индекс скидок для ресурса «Предложения поставщиков».</summary>
    public sealed class DiscountLookup
    {
        /// <summary>
        /// Keyed by price-list id, ignoring case. Entries are shared inside the lookup, and
        /// ResolveForItem hands out copies.
        /// </summary>
        public Dictionary<string, ItemDiscountParts> ByPriceListId { get; } =
            new Dictionary<string, ItemDiscountParts>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Normalized supplier id or name mapped to a price-list id; both callers add the entry to
        /// ByPriceListId before indexing it here.
        /// </summary>
        public Dictionary<string, string> BySupplierKey { get; } =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Buyer id chosen during loading; null when no buyer could be resolved.
        /// </summary>
        public string BuyerId { get; set; }

        /// <summary>
        /// Trimmed region setting used to pick region discounts; empty when the setting is unset.
        /// </summary>
        public string RegionId { get; set; }
    }
}
