/*
 * Writes one invoice from the SQLite database to a semicolon-separated CSV file and returns the
 * file's full path. ExportInvoice first gets a target folder from ResolveExportFolder, which uses
 * the configured path or asks the user with a folder dialog and saves the choice. It then loads
 * the invoice header with LoadHeader and appends each invoice line to a StringBuilder. Every field
 * passes through Csv for quoting, and BuildFileName derives the file name from the invoice number
 * and the current time.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Электронная_Фармация.Classes
{
    public sealed class InvoiceExportService
    {
        /// <summary>
        /// The header row, the header values, a blank line and the item table are all built in
        /// memory and written in one call at the end. A missing folder, a missing invoice or a
        /// query error therefore throws before any file is created.
        /// </summary>
        public string ExportInvoice(string invoiceId, IWin32Window owner = null)
        {
            if (string.IsNullOrWhiteSpace(invoiceId))
                throw new ArgumentException("Не указана накладная для экспорта.", nameof(invoiceId));

            // An empty string here means the user cancelled the dialog, which stops the export
            // with an exception.
            string exportDir = ResolveExportFolder(owner);
            if (string.IsNullOrWhiteSpace(exportDir))
                throw new InvalidOperationException("Не указана папка для экспорта накладных.");

            if (!Directory.Exists(exportDir))
                Directory.CreateDirectory(exportDir);

            using (SQLiteConnection con = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                con.Open();
                // LoadHeader throws when no Invoice row matches, so the item query below only runs
                // for an existing invoice.
                InvoiceHeader header = LoadHeader(con, invoiceId);
                // Each column falls back when null: text becomes an empty string and quantity
                // becomes 0. Price and sum prefer the value with NDS, then the value without NDS,
                // then 0, so numeric cells are never blank.
                string sql = @"
select
    ifnull([GoodCode], '') as [GoodCode],
    ifnull([Good], '') as [Good],
    ifnull([ProducerName], '') as [ProducerName],
    ifnull([GoodsGount], 0) as [Qty],
    ifnull([PriceSupplierWithNDS], ifnull([PriceSupplierWithoutNDS], 0)) as [Price],
    ifnull([SumWithNDS], ifnull([SumWithoutNDS], 0)) as [Sum],
    ifnull([BestBefore], '') as [BestBefore],
    ifnull([Serial], '') as [Serial]
from [InvoiceItem]
where [idInvoice] = @invoiceId
order by [Good];";

                string fileName = BuildFileName(header);
                string fullPath = Path.Combine(exportDir, fileName);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Номер накладной;Дата;Поставщик;Грузополучатель;Номер заказа;Сумма");
                sb.AppendLine(string.Join(";",
                    Csv(header.Number),
                    Csv(header.Date),
                    Csv(header.Supplier),
                    Csv(header.Consignee),
                    Csv(header.OrderNumber),
                    Csv(header.Sum)));
                sb.AppendLine();
                sb.AppendLine("Код товара;Товар;Производитель;Количество;Цена;Сумма;Срок годности;Серия");

                using (SQLiteCommand cmd = new SQLiteCommand(sql, con))
                {
                    // Items are matched by the same id string used for the header and sorted by
                    // product name.
                    cmd.Parameters.AddWithValue("@invoiceId", invoiceId);
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            sb.AppendLine(string.Join(";",
                                Csv(rdr["GoodCode"]),
                                Csv(rdr["Good"]),
                                Csv(rdr["ProducerName"]),
                                Csv(rdr["Qty"]),
                                Csv(rdr["Price"]),
                                Csv(rdr["Sum"]),
                                Csv(rdr["BestBefore"]),
                                Csv(rdr["Serial"])));
                        }
                    }
                }

                // UTF8Encoding(true) writes a byte order mark at the start of the file;
                // File.WriteAllText replaces any existing file at the same path.
                File.WriteAllText(fullPath, sb.ToString(), new UTF8Encoding(true));
                AppDebugLog.Info("InvoiceExport", "Накладная " + header.Number + " экспортирована: " + fullPath);
                return fullPath;
            }
        }

        /// <summary>
        /// Returns the configured export folder when it names an existing directory; otherwise it
        /// shows a folder dialog. A confirmed, non-empty choice is saved with
        /// AppConfig.SetInvoiceExportPath, so later exports skip the dialog; cancelling returns an
        /// empty string.
        /// </summary>
        public static string ResolveExportFolder(IWin32Window owner = null)
        {
            string configured = AppConfig.InvoiceExportPath;
            if (!string.IsNullOrWhiteSpace(configured) && Directory.Exists(configured))
                return configured;

            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Выберите папку для экспорта накладных";
                dlg.ShowNewFolderButton = true;
                if (!string.IsNullOrWhiteSpace(configured) && Directory.Exists(configured))
                    dlg.SelectedPath = configured;

                if (dlg.ShowDialog(owner) != DialogResult.OK || string.IsNullOrWhiteSpace(dlg.SelectedPath))
                    return string.Empty;

                AppConfig.SetInvoiceExportPath(dlg.SelectedPath);
                return dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Reads the first Invoice row whose id matches, replacing nulls with empty strings. The
        /// total falls back from InvoiceSum to SumWithNDS to 0. Throws InvalidOperationException
        /// when no row exists.
        /// </summary>
        private static InvoiceHeader LoadHeader(SQLiteConnection con, string invoiceId)
        {
            const string sql = @"
select
    ifnull([InvoiceNumber], '') as [Number],
    ifnull([InvoiceDate], '') as [Date],
    ifnull([SupplierName], '') as [Supplier],
    ifnull([ConsigneesName], '') as [Consignee],
    ifnull([SourceOrderNumber], '') as [OrderNumber],
    ifnull([InvoiceSum], ifnull([SumWithNDS], 0)) as [Sum]
from [Invoice]
where [idInvoice] = @invoiceId
limit 1;";

            using (SQLiteCommand cmd = new SQLiteCommand(sql, con))
            {
                cmd.Parameters.AddWithValue("@invoiceId", invoiceId);
                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    if (!rdr.Read())
                        throw new InvalidOperationException("Накладная не найдена.");

                    return new InvoiceHeader
                    {
                        Number = rdr["Number"]?.ToString() ?? string.Empty,
                        Date = rdr["Date"]?.ToString() ?? string.Empty,
                        Supplier = rdr["Supplier"]?.ToString() ?? string.Empty,
                        Consignee = rdr["Consignee"]?.ToString() ?? string.Empty,
                        OrderNumber = rdr["OrderNumber"]?.ToString() ?? string.Empty,
                        Sum = rdr["Sum"]?.ToString() ?? "0"
                    };
                }
            }
        }

        /// <summary>
        /// Example: number "12/5" becomes "Накладная_12_5_" followed by the local time in
        /// yyyyMMdd-HHmmss form and ".csv"; a blank number is replaced by "invoice". Two exports of
        /// the same number within one second get the same name.
        /// </summary>
        private static string BuildFileName(InvoiceHeader header)
        {
            string number = SanitizeFileName(string.IsNullOrWhiteSpace(header.Number) ? "invoice" : header.Number);
            string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
            return "Накладная_" + number + "_" + stamp + ".csv";
        }

        /// <summary>
        /// Replaces each character the file system rejects in a file name with an underscore, then
        /// trims surrounding whitespace.
        /// </summary>
        private static string SanitizeFileName(string value)
        {
            foreach (char ch in Path.GetInvalidFileNameChars())
                value = value.Replace(ch, '_');
            return value.Trim();
        }

        /// <summary>
        /// Quotes a field only when it contains the separator, a quote or a line break, and doubles
        /// inner quotes, so a;b"c becomes "a;b""c". Null becomes an empty field, and other values
        /// use their own ToString.
        /// </summary>
        private static string Csv(object value)
        {
            string s = value == null ? string.Empty : value.ToString();
            if (s.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0)
                return "\"" + s.Replace("\"", "\"\"") + "\"";
            return s;
        }

        /// <summary>
        /// Header values are held as strings exactly as read, so the date and sum reach the CSV
        /// without reformatting.
        /// </summary>
        private sealed class InvoiceHeader
        {
            public string Number { get; set; }
            public string Date { get; set; }
            public string Supplier { get; set; }
            public string Consignee { get; set; }
            public string OrderNumber { get; set; }
            public string Sum { get; set; }
        }
    }
}
