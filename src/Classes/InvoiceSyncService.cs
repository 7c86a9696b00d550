/*
 * Downloads buyer orders from the server API and rebuilds the local SQLite invoice tables from
 * them. SyncFromServerAsync needs a saved token. It fetches the order list and skips cancelled
 * orders and orders whose detail comes back null. For the rest it looks up a local order number in
 * Orders and converts each detail into an InvoiceApiItem. SaveInvoices then works in one
 * transaction: it removes every invoice not flagged IsRequestedInvoice, together with its lines,
 * and writes each item through UpsertInvoice and SaveInvoiceItems. A failure while downloading
 * ends the call before SaveInvoices runs, so the stored invoices stay as they were.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Электронная_Фармация.Classes
{
    public sealed class InvoiceSyncService
    {
        /// <summary>
        /// Returns the number of invoices written, which is the number of orders left after
        /// filtering. The token check sits outside the try block, so a missing token is logged once
        /// here and not again by the catch below.
        /// </summary>
        public async Task<int> SyncFromServerAsync()
        {
            string token = Properties.Settings.Default.stringToken;
            if (string.IsNullOrWhiteSpace(token))
            {
                var authEx = new InvalidOperationException("Необходима авторизация перед загрузкой накладных.");
                AppDebugLog.Error("InvoiceSync", "Синхронизация накладных без токена", authEx);
                throw authEx;
            }

            try
            {
                var api = new ApiClient(null);
                api.SetToken(token);
                AppDebugLog.Info("InvoiceSync", "Старт синхронизации накладных. Сервер=" + api.BaseUrl);

                List<BuyerOrderListItemDto> headers = await api.GetBuyerOrdersAsync(null, 200, 0);
                var items = new List<InvoiceApiItem>();

                // This connection serves only the Orders lookups and is closed before SaveInvoices
                // opens its own.
                using (var con = new System.Data.SQLite.SQLiteConnection(AppConfig.SqliteConnectionString))
                {
                    con.Open();
                    foreach (BuyerOrderListItemDto header in headers)
                    {
                        // The comparison ignores case, so "cancelled" and "CANCELLED" are skipped
                        // too.
                        if (string.Equals(header.Status, "Cancelled", StringComparison.OrdinalIgnoreCase))
                            continue;

                        // Details are fetched one at a time, one request per remaining order,
                        // while the SQLite connection stays open.
                        BuyerOrderDetailDto detail = await api.GetBuyerOrderByIdAsync(header.OrderID);
                        if (detail == null)
                            continue;

                        // Set before the conversion below. It is null when the order id is blank
                        // or no Orders row has that RemoteOrderId.
                        detail.LocalOrderNumber = TryGetLocalOrderNumber(con, detail.OrderID);
                        items.Add(InvoiceApiItem.FromBuyerOrder(detail));
                    }
                }

                int saved = SaveInvoices(items);
                AppDebugLog.Info("InvoiceSync", string.Format("Накладные сохранены локально: {0} шт.", saved));
                return saved;
            }
            catch (Exception ex)
            {
                // Failures from the API, SQLite or conversion are logged and rethrown with their
                // original stack trace.
                AppDebugLog.Error("InvoiceSync", "Ошибка синхронизации накладных с API", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns items.Count, since each item is either updated or inserted. If any command
        /// throws, Commit is never reached and disposing the transaction rolls the deletes back.
        /// </summary>
        private static int SaveInvoices(IReadOnlyList<InvoiceApiItem> items)
        {
            using (var con = new System.Data.SQLite.SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                con.Open();
                using (var tx = con.BeginTransaction())
                {
                    // Lines are deleted first because the subquery needs the non-requested Invoice
                    // rows to still exist. Deleting the invoices first would leave their lines
                    // behind. A NULL IsRequestedInvoice counts as 0.
                    using (var cmd = new System.Data.SQLite.SQLiteCommand(@"
DELETE FROM InvoiceItem
WHERE idInvoice IN (
    SELECT idInvoice FROM Invoice WHERE ifnull(IsRequestedInvoice, 0) = 0
);", con, tx))
                    {
                        cmd.ExecuteNonQuery();
                    }

                    using (var cmd = new System.Data.SQLite.SQLiteCommand(@"DELETE FROM Invoice WHERE ifnull(IsRequestedInvoice, 0) = 0;", con, tx))
                    {
                        cmd.ExecuteNonQuery();
                    }

                    // After the deletes only requested invoices remain, so UpsertInvoice can match
                    // only one of those; every other item is inserted.
                    foreach (InvoiceApiItem item in items)
                    {
                        int invoiceId = UpsertInvoice(con, tx, item);
                        SaveInvoiceItems(con, tx, invoiceId, item);
                    }

                    tx.Commit();
                }
            }

            return items.Count;
        }

        /// <summary>
        /// Updates the invoice with the same source order id and clears its lines, or inserts a new
        /// one. Either way it returns the idInvoice that SaveInvoiceItems attaches lines to.
        /// </summary>
        private static int UpsertInvoice(System.Data.SQLite.SQLiteConnection con, System.Data.SQLite.SQLiteTransaction tx, InvoiceApiItem item)
        {
            // Casting to text lets a row match whether SourceOrderId was stored as an integer or
            // as text. A null SourceOrderId is searched as the empty string.
            using (var selectCmd = new System.Data.SQLite.SQLiteCommand(@"
SELECT [idInvoice]
FROM [Invoice]
WHERE cast([SourceOrderId] as text) = @sourceOrderId
LIMIT 1;", con, tx))
            {
                selectCmd.Parameters.AddWithValue("@sourceOrderId", item.SourceOrderId ?? string.Empty);
                object existing = selectCmd.ExecuteScalar();
                if (existing != null && existing != DBNull.Value)
                {
                    int invoiceId = Convert.ToInt32(existing, CultureInfo.InvariantCulture);
                    // The update also sets IsRequestedInvoice to 0, so a matched requested invoice
                    // is deleted by the next sync's first step.
                    using (var updateCmd = new System.Data.SQLite.SQLiteCommand(@"
UPDATE [Invoice]
SET [InvoiceNumber] = @number,
    [InvoiceDate] = @date,
    [SupplierName] = @supplier,
    [ConsigneesName] = @consignee,
    [InvoiceSum] = @sum,
    [RefuseSum] = @refuseSum,
    [SourceOrderNumber] = @sourceOrderNumber,
    [IsRequestedInvoice] = 0
WHERE [idInvoice] = @invoiceId;", con, tx))
                    {
                        updateCmd.Parameters.AddWithValue("@number", item.InvoiceNumber ?? string.Empty);
                        updateCmd.Parameters.AddWithValue("@date", item.InvoiceDate ?? string.Empty);
                        updateCmd.Parameters.AddWithValue("@supplier", item.SupplierName ?? string.Empty);
                        updateCmd.Parameters.AddWithValue("@consignee", item.ConsigneeName ?? string.Empty);
                        updateCmd.Parameters.AddWithValue("@sum", item.InvoiceSum ?? "0");
                        updateCmd.Parameters.AddWithValue("@refuseSum", item.RefuseSum ?? "0");
                        updateCmd.Parameters.AddWithValue("@sourceOrderNumber", item.InvoiceNumber ?? string.Empty);
                        updateCmd.Parameters.AddWithValue("@invoiceId", invoiceId);
                        updateCmd.ExecuteNonQuery();
                    }

                    // Old lines are removed so the caller can insert the item's current lines
                    // without duplicates.
                    using (var deleteCmd = new System.Data.SQLite.SQLiteCommand(@"DELETE FROM [InvoiceItem] WHERE [idInvoice] = @invoiceId;", con, tx))
                    {
                        deleteCmd.Parameters.AddWithValue("@invoiceId", invoiceId);
                        deleteCmd.ExecuteNonQuery();
                    }

                    return invoiceId;
                }
            }

            // Supplier and consignee codes and SumNDS are stored as 0, and the one sum fills
            // SumWithoutNDS, SumWithNDS and InvoiceSum. last_insert_rowid() gives the new row's id
            // on this connection.
            using (var insertCmd = new System.Data.SQLite.SQLiteCommand(@"
INSERT INTO [Invoice]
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
VALUES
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
    @sum,
    @refuseSum,
    @sourceOrderId,
    @sourceOrderNumber,
    0
);
SELECT last_insert_rowid();", con, tx))
            {
                insertCmd.Parameters.AddWithValue("@number", item.InvoiceNumber ?? string.Empty);
                insertCmd.Parameters.AddWithValue("@date", item.InvoiceDate ?? string.Empty);
                insertCmd.Parameters.AddWithValue("@sum", item.InvoiceSum ?? "0");
                insertCmd.Parameters.AddWithValue("@supplier", item.SupplierName ?? string.Empty);
                insertCmd.Parameters.AddWithValue("@consignee", item.ConsigneeName ?? string.Empty);
                insertCmd.Parameters.AddWithValue("@refuseSum", item.RefuseSum ?? "0");
                insertCmd.Parameters.AddWithValue("@sourceOrderId", item.SourceOrderId ?? string.Empty);
                insertCmd.Parameters.AddWithValue("@sourceOrderNumber", item.InvoiceNumber ?? string.Empty);
                return Convert.ToInt32(insertCmd.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Inserts one InvoiceItem per order line, and a null Items list inserts nothing. Price
        /// fills both supplier price columns and total fills both sum columns; the other columns
        /// get fixed empty, zero or null values.
        /// </summary>
        private static void SaveInvoiceItems(System.Data.SQLite.SQLiteConnection con, System.Data.SQLite.SQLiteTransaction tx, int invoiceId, InvoiceApiItem item)
        {
            foreach (InvoiceApiOrderItem row in item.Items ?? Enumerable.Empty<InvoiceApiOrderItem>())
            {
                using (var cmd = new System.Data.SQLite.SQLiteCommand(@"
INSERT INTO [InvoiceItem]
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
VALUES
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
    '',
    '',
    0,
    ''
)", con, tx))
                {
                    cmd.Parameters.AddWithValue("@goodCode", ParseGoodCode(row.GoodCode));
                    cmd.Parameters.AddWithValue("@good", row.GoodName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@invoiceId", invoiceId);
                    cmd.Parameters.AddWithValue("@qty", row.Qty);
                    cmd.Parameters.AddWithValue("@price", row.Price);
                    cmd.Parameters.AddWithValue("@sum", row.Total);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns 0 when the code cannot be parsed. For example, "00123" gives 123 and " 42 "
        /// gives 42, while "A-17", an empty string or null give 0.
        /// </summary>
        private static int ParseGoodCode(string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code) ? code : 0;
        }

        /// <summary>
        /// Returns null for a blank id without querying, and also for a missing row or a NULL
        /// OrderNumber. It runs on the caller's open connection outside any transaction.
        /// </summary>
        private static string TryGetLocalOrderNumber(System.Data.SQLite.SQLiteConnection con, string remoteOrderId)
        {
            if (string.IsNullOrWhiteSpace(remoteOrderId))
                return null;

            using (var cmd = new System.Data.SQLite.SQLiteCommand(@"
SELECT [OrderNumber]
FROM [Orders]
WHERE [RemoteOrderId] = @remoteOrderId
LIMIT 1;", con))
            {
                cmd.Parameters.AddWithValue("@remoteOrderId", remoteOrderId);
                object value = cmd.ExecuteScalar();
                return value == null || value == DBNull.Value ? null : value.ToString();
            }
        }
    }
}
