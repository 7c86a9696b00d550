/*
 * Data shapes for price-summary JSON, read through System.Text.Json attributes. PriceSummaryItem
 * is one supplier offer with drug, registry, matching and price fields under snake_case keys.
 * PriceSummaryResponse wraps a list of these items with a markup percent. DiscountResolver reads
 * an item's price-list id, supplier id and supplier name to find its discount parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Numbers are nullable and text fields are strings, so a missing JSON key leaves null instead
    /// of 0 or an empty value.
    /// </summary>
    public class PriceSummaryItem
    {
        [System.Text.Json.Serialization.JsonPropertyName("supplier_price_id")]
        public string SupplierPriceID { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("price_list_id")]
        public string PriceListId { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("guid_es")]
        public string GuidEs { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("supplier_id")]
        public string SupplierId { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("supplier_name")]
        public string SupplierName { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("drug_name")]
        public string DrugName { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("inn")]
        public string Inn { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("cure_form")]
        public string CureForm { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("barcode")]
        public string Barcode { get; set; }
        
        /// <summary>
        /// Nullable, so an absent price stays distinct from a price of 0.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("price")]
        public decimal? Price { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("markup_percent")]
        public decimal? MarkupPercent { get; set; }
      
        [System.Text.Json.Serialization.JsonPropertyName("quantity")]
        public decimal? Quantity { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("region_id")]
        public string RegionId { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("region_name")]
        public string RegionName { get; set; }
      
        /// <summary>
        /// Kept as raw text; GetLastPriceDateTime turns it into a date on demand.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("last_price_date")]
        public string LastPriceDate { get; set; }
        
        // Вспомогательные методы для конвертации даты
        public DateTime? GetLastPriceDateTime()
        {
            // Empty or unreadable text gives null. DateTime.TryParse follows the current culture,
            // so the same string can parse differently under other regional settings.
            if (string.IsNullOrEmpty(LastPriceDate))
                return null;
            
            if (DateTime.TryParse(LastPriceDate, out DateTime result))
                return result;
            
            return null;
        }
        
        /// <summary>
        /// Same rules as GetLastPriceDateTime, applied to RegistryDate.
        /// </summary>
        public DateTime? GetRegistryDateTime()
        {
            if (string.IsNullOrEmpty(RegistryDate))
                return null;
            
            if (DateTime.TryParse(RegistryDate, out DateTime result))
                return result;
            
            return null;
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("match_method")]
        public string MatchMethod { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("match_confidence")]
        public decimal? MatchConfidence { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("trade_name")]
        public string TradeName { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("dosage")]
        public string Dosage { get; set; }
        
        /// <summary>
        /// Registry price sits alongside the offer Price, so both values travel on one row.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("registry_price")]
        public decimal? RegistryPrice { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("instruction_guid")]
        public string InstructionGuid { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("description")]
        public string Description { get; set; }

  
        [System.Text.Json.Serialization.JsonPropertyName("storing_condition")]
        public string StoringCondition { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("expiry_period")]
        public string ExpiryPeriod { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("producer_name")]
        public string ProducerName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("registry_date")]
        public string RegistryDate { get; set; }

        /// <summary>
        /// Nullable 64-bit number, so an absent code stays null.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("es_code")]
        public long? EsCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("registry_status")]
        public string RegistryStatus { get; set; }

        // Корзина (клиентская сторона)
        public string Zakaz { get; set; }
        /// <summary>
        /// These two cart fields carry no JSON name attribute, so any serializer mapping for them
        /// falls back to the property names.
        /// </summary>
        public string SummaZakaza { get; set; }
    }
    
    /// <summary>
    /// Top-level reply. Summary stays null when its key is absent, so callers must check it before
    /// iterating.
    /// </summary>
    public class PriceSummaryResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("markup_percent")]
        public decimal? MarkupPercent { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("summary")]
        public List<PriceSummaryItem> Summary { get; set; }

    }
    
    public class SuppliersItem
    {

    }
    
    /// <summary>
    /// Reads its list under the capitalized key "Suppliers", unlike the snake_case keys of the
    /// other types.
    /// </summary>
    public class SupplierResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("Suppliers")]
        public List<SuppliersItem> Suppliers { get; set; }
  
    }
}
