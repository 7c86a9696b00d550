/*
 * Builds or rebuilds an invoice in the SQLite database from an order that has been sent.
 * CreateOrUpdateFromOrder reads the order header, checks its state and collects the order lines
 * that actually arrived. It then either inserts a new Invoice row or updates the one already
 * linked to the order, and replaces that invoice's InvoiceItem rows. SafeInt and SafeDecimal turn
 * loosely typed column values into numbers, giving 0 for anything unreadable. All steps share one
 * connection opened for the call.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;

namespace Электронная_Фармация.Classes
{
    public sealed class InvoiceRequestService
    {
        /// <summary>
        /// Validation happens before any write: a missing order, a state other than the sent state,
        /// or an order with no arrived quantities throws without touching Invoice or InvoiceItem.
        /// Calling this again for the same order reuses the invoice found through SourceOrderId, so
        /// that invoice is refreshed instead of duplicated. The return value is the order id passed
        /// in, not the invoice id.
        /// </summary>
        public string CreateOrUpdateFromOrder(string orderId)
        {
            if (string.IsNullOrWhiteSpace(orderId))
                throw new ArgumentException("Не указан заказ для формирования накладной.", nameof(orderId));

            using (SQLiteConnection con = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                con.Open();
                const string orderSql = @"
select
    o.[OrderNumber],
    o.[SupplierName],
    ifnull(o.[ConsigneeName], '') as [ConsigneeName],
    ifnull(o.[OrderState], '') as [OrderState]
from [Orders] o
where o.[Id_Order] = @orderId;";

                string orderNumber;
                string supplierName;
                string consigneeName;
                string orderState;
                using (SQLiteCommand cmd = new SQLiteCommand(orderSql, con))
                {
                    cmd.Parameters.AddWithValue("@orderId", orderId);
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        if (!rdr.Read())
                            throw new InvalidOperationException("Выбранный заказ не найден.");

                        orderNumber = rdr["OrderNumber"]?.ToString() ?? string.Empty;
                        supplierName = rdr["SupplierName"]?.ToString() ?? string.Empty;
                        consigneeName = rdr["ConsigneeName"]?.ToString() ?? string.Empty;
                        orderState = rdr["OrderState"]?.ToString() ?? string.Empty;
                    }
                }

                // The comparison is ordinal and ignores case, so only that exact word passes, in
                // any letter case; an empty state from the ifnull above always fails.
                if (!string.Equals(orderState, "ОТПРАВЛЕН", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("Получить накладную можно только для заказа со статусом ОТПРАВЛЕН.");

                List<InvoiceOrderItem> items = new List<InvoiceOrderItem>();
                const string itemsSql = @"
select
    ifnull([es_code], 0) as [GoodCode],
    [DrugName],
    [Price],
    ifnull([Zakaz], 0) as [Zakaz],
    ifnull([RefuseItemsCount], 0) as [RefuseItemsCount],
    ifnull([ExpiryPeriod], '') as [ExpiryPeriod]
from [OrderItems]
where [Id_Order] = @orderId
order by [DrugName];";

                using (SQLiteCommand cmdItems = new SQLiteCommand(itemsSql, con))
                {
                    cmdItems.Parameters.AddWithValue("@orderId", orderId);
                    using (SQLiteDataReader rdr = cmdItems.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Arrived quantity is ordered minus refused, floored at zero. Ordered
                            // 10 and refused 3 gives 7; refused 12 gives 0, and the line is
                            // skipped.
                            int ordered = SafeInt(rdr["Zakaz"]);
                            int refused = SafeInt(rdr["RefuseItemsCount"]);
                            int arrived = Math.Max(ordered - refused, 0);
                            if (arrived <= 0)
                                continue;

                            items.Add(new InvoiceOrderItem
                            {
                                GoodCode = SafeInt(rdr["GoodCode"]),
                                GoodName = rdr["DrugName"]?.ToString() ?? string.Empty,
                                Price = SafeDecimal(rdr["Price"]),
                                ArrivedQty = arrived,
                                ExpiryPeriod = rdr["ExpiryPeriod"]?.ToString() ?? string.Empty
                            });
                        }
                    }
                }

                if (items.Count == 0)
                    throw new InvalidOperationException("Для этого заказа нет фактически пришедших позиций.");

                // An order maps to one invoice here; limit 1 takes the first row if several share
                // the SourceOrderId.
                const string invoiceSql = @"
select [idInvoice], [InvoiceNumber]
from [Invoice]
where [SourceOrderId] = @orderId
limit 1;";

                int invoiceId;
                string invoiceNumber;
                using (SQLiteCommand cmdinvoice = new SQLiteCommand(invoiceSql, con))
                {
                    cmdinvoice.Parameters.AddWithValue("@orderId", orderId);
                    using (SQLiteDataReader rdr = cmdinvoice.ExecuteReader())
                    {
                        if (rdr.Read())
                        {
                            invoiceId = Convert.ToInt32(rdr["idInvoice"]);
                            invoiceNumber = rdr["InvoiceNumber"]?.ToString() ?? string.Empty;
                        }
                        else
                        {
                            // Zero marks that no invoice exists yet and selects the insert branch
                            // below. A new invoice is numbered by prefixing the order number, so
                            // order "1045" becomes "НКЛ-1045".
                            invoiceId = 0;
                            invoiceNumber = "НКЛ-" + orderNumber;
                        }
                    }
                }

                // The invoice date is the current local date as text, and it is rewritten on every
                // call, including updates.
                string invoiceDate = DateTime.Now.ToString("yyyy-MM-dd");
                // The total is the sum of price times arrived quantity: 7 at 12.50 plus 2 at 30
                // gives 147.50. The same value is stored as the sum with NDS, the sum without NDS
                // and InvoiceSum, with NDS itself set to 0.
                decimal total = 0;
                foreach (var it in items)
                    total += (it.Price * it.ArrivedQty);

                if (invoiceId == 0)
                {
                    // The select after the insert returns the new row id on the same connection,
                    // and that id becomes invoiceId for the item inserts.
                    const string insertSql = @"
insert into [Invoice]
(
    [InvoiceNumber],
    [InvoiceDate],
    [CodeSupplier],
    [CodeConsignees],
    [SumWithoutNDS],
    [SumWithNDS],
    [SumNDS],
    [SupplierName],
    [ConsigneesName],
    [InvoiceSum],
    [RefuseSum],
    [SourceOrderId],
    [SourceOrderNumber],
    [IsRequestedInvoice]
)
values
(
    @number,
    @date,
    0,
    0,
    @sum,
    @sum,
    0,
    @supplier,
    @consignee,
    @invoiceSum,
    0,
    @sourceOrderId,
    @sourceOrderNumber,
    1
);
select last_insert_rowid();";

                    using (SQLiteCommand cmdins = new SQLiteCommand(insertSql, con))
                    {
                        cmdins.Parameters.AddWithValue("@number", invoiceNumber);
                        cmdins.Parameters.AddWithValue("@date", invoiceDate);
                        cmdins.Parameters.AddWithValue("@sum", total);
                        cmdins.Parameters.AddWithValue("@supplier", supplierName);
                        cmdins.Parameters.AddWithValue("@consignee", consigneeName);
                        cmdins.Parameters.AddWithValue("@invoiceSum", total);
                        cmdins.Parameters.AddWithValue("@sourceOrderId", orderId);
                        cmdins.Parameters.AddWithValue("@sourceOrderNumber", orderNumber);
                        invoiceId = Convert.ToInt32(cmdins.ExecuteScalar());
                    }
                }
                else
                {
                    // The update leaves InvoiceNumber and SourceOrderId as they were, so a reused
                    // invoice keeps its first number.
                    const string updateSql = @"
update [Invoice]
set
    [InvoiceDate] = @date,
    [SumWithoutNDS] = @sum,
    [SumWithNDS] = @sum,
    [SumNDS] = 0,
    [SupplierName] = @supplier,
    [ConsigneesName] = @consignee,
    [InvoiceSum] = @invoiceSum,
    [RefuseSum] = 0,
    [SourceOrderNumber] = @sourceOrderNumber,
    [IsRequestedInvoice] = 1
where [idInvoice] = @invoiceId;";

                    using (SQLiteCommand cmdupd = new SQLiteCommand(updateSql, con))
                    {
                        cmdupd.Parameters.AddWithValue("@date", invoiceDate);
                        cmdupd.Parameters.AddWithValue("@sum", total);
                        cmdupd.Parameters.AddWithValue("@supplier", supplierName);
                        cmdupd.Parameters.AddWithValue("@consignee", consigneeName);
                        cmdupd.Parameters.AddWithValue("@invoiceSum", total);
                        cmdupd.Parameters.AddWithValue("@sourceOrderNumber", orderNumber);
                        cmdupd.Parameters.AddWithValue("@invoiceId", invoiceId);
                        cmdupd.ExecuteNonQuery();
                    }

                    // Old lines are removed before the fresh ones are inserted below, so the item
                    // list reflects the latest arrived quantities instead of accumulating.
                    const string deleteSql = @"delete from [InvoiceItem] where [idInvoice] = @invoiceId;";
                    using (SQLiteCommand cmddelete = new SQLiteCommand(deleteSql, con))
                    {
                        cmddelete.Parameters.AddWithValue("@invoiceId", invoiceId);
                        cmddelete.ExecuteNonQuery();
                    }
                }

                // Columns the order does not provide get fixed values: empty strings for producer,
                // country, series, certificate and GTIN, null for idGood and the producer prices,
                // and 0 for NDS and the marking flags. ExportInvoice later reads GoodCode, Good,
                // GoodsGount, the price and sum columns, BestBefore and Serial from these rows.
                const string itemInsertSql = @"
insert into [InvoiceItem]
(
    [idGood],
    [GoodCode],
    [Good],
    [ProducerName],
    [CountryName],
    [idInvoice],
    [GoodsGount],
    [PriceSupplierWithoutNDS],
    [PriceSupplierWithNDS],
    [PriceProducerWithoutNDS],
    [PriceProducerWithNDS],
    [NDS],
    [JNVLS],
    [PriceReestr],
    [SumWithoutNDS],
    [SumWithNDS],
    [SumNDS],
    [Serial],
    [BestBefore],
    [Sertificate],
    [Marked],
    [GTIN]
)
values
(
    null,
    @goodCode,
    @good,
    '',
    '',
    @invoiceId,
    @qty,
    @price,
    @price,
    null,
    null,
    0,
    0,
    null,
    @sum,
    @sum,
    0,
    '',
    @bestBefore,
    '',
    0,
    ''
);";

                foreach (var it in items)
                {
                    // The line sum uses the same formula as the header total, so the item sums add
                    // up to InvoiceSum.
                    decimal sum = it.Price * it.ArrivedQty;
                    using (SQLiteCommand cmdIns = new SQLiteCommand(itemInsertSql, con))
                    {
                        cmdIns.Parameters.AddWithValue("@goodCode", it.GoodCode);
                        cmdIns.Parameters.AddWithValue("@good", it.GoodName);
                        cmdIns.Parameters.AddWithValue("@invoiceId", invoiceId);
                        cmdIns.Parameters.AddWithValue("@qty", it.ArrivedQty);
                        cmdIns.Parameters.AddWithValue("@price", it.Price);
                        cmdIns.Parameters.AddWithValue("@sum", sum);
                        // The order's ExpiryPeriod text is copied as-is into BestBefore.
                        cmdIns.Parameters.AddWithValue("@bestBefore", it.ExpiryPeriod);
                        cmdIns.ExecuteNonQuery();
                    }
                }

                return orderId;
            }
        }

        /// <summary>
        /// Returns 0 for null, DBNull or text that is not a whole number, trying the invariant
        /// culture first and then the current culture. A value like "12.5" is not an integer in
        /// either culture and yields 0.
        /// </summary>
        private static int SafeInt(object value)
        {
            if (value == null || value == DBNull.Value)
                return 0;
            if (int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int invariantInt))
                return invariantInt;
            if (int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture, out int currentInt))
                return currentInt;
            return 0;
        }

        /// <summary>
        /// Accepts both "12.5" and "12,5": a comma is read as the decimal separator, not as a
        /// thousands group. Returns 0 when nothing parses.
        /// </summary>
        private static decimal SafeDecimal(object value)
        {
            if (value == null || value == DBNull.Value)
                return 0;
            string raw = value.ToString()?.Trim();
            if (string.IsNullOrWhiteSpace(raw))
                return 0;
            // AllowThousands is removed so the invariant parse rejects a comma instead of treating
            // it as a grouping mark, which would read "12,5" as 125.
            if (decimal.TryParse(raw, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal dec))
                return dec;

            // After the swap, "12,5" becomes "12.5" and parses; the current-culture attempt is a
            // last try for strings still rejected.
            raw = raw.Replace(',', '.');
            if (decimal.TryParse(raw, NumberStyles.Number, CultureInfo.InvariantCulture, out dec))
                return dec;
            if (decimal.TryParse(raw, NumberStyles.Number, CultureInfo.CurrentCulture, out dec))
                return dec;
            return 0;
        }

        /// <summary>
        /// Holds one order line, already reduced to its arrived quantity, in memory until the
        /// invoice row exists and its id is known.
        /// </summary>
        private sealed class InvoiceOrderItem
        {
            public int GoodCode { get; set; }
            public string GoodName { get; set; }
            public decimal Price { get; set; }
            public int ArrivedQty { get; set; }
            public string ExpiryPeriod { get; set; }
        }
    }
}
