/*
 * Downloads the full supplier price summary from the server and replaces the local SQLite price
 * list with it, showing progress in this window. The Load handler drives the whole run: it
 * authenticates, refreshes consignees, pulls the price summary supplier by supplier, builds a
 * DataTable on a background thread and then writes it to the database on another. One 0–100
 * progress bar is split into bands: setup up to 3, download 3–45, build 45–55 and save 55–100.
 * Status and progress updates made off the UI thread are posted back to it. The _isDownloading
 * flag blocks closing the window until the run ends, whether it succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Электронная_Фармация.Classes;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.HelpForms
{
    public class HF_DownloadDataFromServer : Form
    {
        /// <summary>
        /// Set by the caller before the form loads. When it is non-blank, SavePriceTable clears
        /// only that consignee's TempOrderItems rows, matched on the trimmed name; otherwise it
        /// clears all of them.
        /// </summary>
        public string ActiveConsigneeName { get; set; } = string.Empty;
        /// <summary>
        /// Upper bounds of the progress bands: downloading ends at 45, building the table at 55 and
        /// saving at 100, which is also the bar's Maximum.
        /// </summary>
        private const int DownloadPhaseEnd = 45;
        private const int BuildPhaseEnd = 55;
        private const int SavePhaseEnd = 100;

        /// <summary>
        /// True from the start of the load sequence until its finally block; FormClosing cancels
        /// any close while it is set.
        /// </summary>
        private bool _isDownloading;

        private IContainer components;
        private RichTextBox rtxtDebug;
        private Elfisa.UI.Controls.ModernDataGridView dataGridView1;
        private DataSet DataSetPriceList;
        private Elfisa.UI.Controls.ModernButton btnCloseThis;
        private Label lblTitle;
        private Label lblProgress;
        private ProgressBar progressDownload;

        /// <summary>
        /// Immutable count snapshot passed through IProgress&lt;T&gt; from the background build and
        /// save loops to the handlers that run on the UI thread.
        /// </summary>
        private sealed class CountProgress
        {
            public CountProgress(int current, int total)
            {
                Current = current;
                Total = total;
            }

            public int Current { get; }
            public int Total { get; }
        }

        public HF_DownloadDataFromServer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Field initializers read the saved credentials once, when the form is constructed, so
        /// later changes to Settings are not seen by this instance.
        /// </summary>
        private readonly string _login = Settings.Default.stringLogin ?? string.Empty;
        private readonly string _password = Settings.Default.stringPassword ?? string.Empty;
        private readonly string _connectionStringToLocalDb = AppConfig.SqliteConnectionString;

        /// <summary>
        /// Runs the whole download as an async void event handler, so every failure has to be
        /// caught here. Errors are sorted into authorization, network and other failures; each
        /// resets the bar to 0 and is shown in the log and in a toast.
        /// </summary>
        private async void HF_DownloadDataFromServer_Load(object sender, EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            ConfigureLogView();
            // Closing is disabled until the finally block, matching the FormClosing guard.
            btnCloseThis.Enabled = false;
            dataGridView1.Visible = false;
            rtxtDebug.Visible = true;
            rtxtDebug.ReadOnly = true;

            _isDownloading = true;
            SetOverallProgress(0, "Подключение к серверу...");
            var client = new ApiClient();
            AppendStatus("Сервер: " + client.BaseUrl);
            AppendStatus("Лог: " + AppDebugLog.CurrentLogFilePath);
            AppDebugLog.Info("Download", "Старт загрузки прайса. Сервер=" + client.BaseUrl);
            try
            {
                SetOverallProgress(1, "Авторизация...");
                await EnsureAuthenticatedAsync(client);

                // Consignee sync is best-effort: a failure is logged and the price download still
                // goes ahead. This call is not wrapped in the token-retry helper.
                try
                {
                    AppendStatus("Загружаю грузополучателей с сервера...");
                    int consigneeCount = ConsigneeHelper.SyncFromServer(await client.GetBuyerLocationsAsync());
                    AppendStatus(consigneeCount > 0
                        ? $"Грузополучателей обновлено: {consigneeCount}"
                        : "Грузополучателей на сервере пока нет");
                }
                catch (Exception consigneeEx)
                {
                    AppendStatus("Грузополучатели не обновлены: " + consigneeEx.Message);
                    AppDebugLog.Error("Download", "Не удалось синхронизировать грузополучателей", consigneeEx);
                }

                SetOverallProgress(3, "Загрузка прайса с сервера...");
                AppendStatus("Загружаю сводный прайс...");
                PriceSummaryResponse allSuppliersSummary = await GetFullPriceSummaryPagedAsync(client);

                // An empty result still goes through build and save, so the local PriceList ends
                // up empty.
                int totalItems = allSuppliersSummary.Summary?.Count ?? 0;
                AppendStatus("Цена берётся с сервера без локального пересчёта наценок");
                AppendStatus($"Получено {totalItems} позиций");
                SetOverallProgress(DownloadPhaseEnd, $"Получено {totalItems} / {totalItems} позиций (100%)");

                SetOverallProgress(DownloadPhaseEnd, "Подготовка таблицы...");
                // Progress<T> is created here on the UI thread, so its callback runs on the UI
                // thread even though BuildPriceTable reports from a pool thread. For example, 250
                // of 1000 rows maps to 45 + (int)(10 × 0.25) = 47%.
                var buildProgress = new Progress<CountProgress>(p =>
                {
                    int percent = MapPhasePercent(p.Current, p.Total, DownloadPhaseEnd, BuildPhaseEnd);
                    SetOverallProgress(percent, $"Обработка: {p.Current} / {p.Total} ({PercentOf(p.Current, p.Total)}%)");
                });
                // The table is built off the UI thread so the window keeps repainting; the awaited
                // result resumes on the UI thread.
                DataTable tablePrice = await Task.Run(() => BuildPriceTable(allSuppliersSummary, buildProgress));

                SetOverallProgress(BuildPhaseEnd, "Сохранение в локальную базу...");
                var saveProgress = new Progress<CountProgress>(p =>
                {
                    int percent = MapPhasePercent(p.Current, p.Total, BuildPhaseEnd, SavePhaseEnd);
                    SetOverallProgress(percent, $"Сохранение: {p.Current} / {p.Total} ({PercentOf(p.Current, p.Total)}%)");
                });
                // Saving also runs on a pool thread, and SavePriceTable reads ActiveConsigneeName
                // from there.
                await Task.Run(() => SavePriceTable(tablePrice, saveProgress));

                SetOverallProgress(SavePhaseEnd, $"Готово: {tablePrice.Rows.Count} / {tablePrice.Rows.Count} (100%)");
                // DialogResult OK is set only on this success path; every catch leaves it
                // unchanged.
                DialogResult = DialogResult.OK;
                AppendStatus($"Готово. Сохранено {tablePrice.Rows.Count} позиций в локальную базу.");
                ToastNotification.ShowSuccess($"Прайс обновлён: {tablePrice.Rows.Count} позиций");
                // The update time is recorded and the reminder timestamp is reset to MinValue only
                // after a successful save.
                Settings.Default.LastPriceUpdateUtc = DateTime.UtcNow;
                Settings.Default.LastPriceReminderUtc = DateTime.MinValue;
                Settings.Default.Save();
            }
            catch (UnauthorizedAccessException authEx)
            {
                SetOverallProgress(0, "Ошибка авторизации");
                AppendStatus("Ошибка авторизации: " + authEx.Message);
                AppDebugLog.Error("Download", "Ошибка авторизации при загрузке прайса", authEx);
                ToastNotification.ShowError("Ошибка авторизации: " + authEx.Message);
            }
            catch (HttpRequestException httpEx)
            {
                SetOverallProgress(0, "Ошибка сети");
                AppendStatus("Ошибка сети: " + httpEx.Message);
                AppDebugLog.Error("Download", "Ошибка сети при загрузке прайса", httpEx);
                ToastNotification.ShowError("Ошибка сети: " + httpEx.Message);
            }
            catch (Exception ex)
            {
                SetOverallProgress(0, "Ошибка загрузки");
                AppendStatus("Ошибка загрузки прайса: " + ex.Message);
                AppDebugLog.Error("Download", "Неожиданная ошибка при загрузке прайса", ex);
                ToastNotification.ShowError("Ошибка загрузки прайса: " + ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the window can always be closed once the
                // sequence ends.
                _isDownloading = false;
                btnCloseThis.Enabled = true;
            }
        }

        /// <summary>
        /// A saved token is used as is, without being checked. An expired token is only detected
        /// later, when a price request throws UnauthorizedAccessException and the retry helper logs
        /// in again.
        /// </summary>
        private async Task EnsureAuthenticatedAsync(ApiClient client)
        {
            if (!string.IsNullOrWhiteSpace(Settings.Default.stringToken))
            {
                client.SetToken(Settings.Default.stringToken);
                AppendStatus("Используется сохранённый токен...");
                return;
            }

            await LoginAndSaveTokenAsync(client);
        }

        /// <summary>
        /// Fails fast with UnauthorizedAccessException when either credential is blank, so no
        /// request is sent. Otherwise the returned token is stored in Settings and saved for later
        /// runs.
        /// </summary>
        private async Task LoginAndSaveTokenAsync(ApiClient client)
        {
            if (string.IsNullOrWhiteSpace(_login) || string.IsNullOrWhiteSpace(_password))
            {
                throw new UnauthorizedAccessException("Не заданы логин и пароль. Выполните авторизацию в меню «Регистрация».");
            }

            AppendStatus("Выполняю авторизацию...");
            string token = await client.LoginAsync(_login, _password);
            Settings.Default.stringToken = token;
            Settings.Default.Save();
            AppendStatus("Авторизация успешно пройдена");
        }

        /// <summary>
        /// Collects the price summary for all suppliers into one response. Supplier IDs come from
        /// ConsigneeHelper; if none are known, a 50000-row unfiltered request is used to discover
        /// them. If that finds none either, one 200000-row unfiltered request becomes the whole
        /// result. Otherwise each supplier is fetched with its own 100000-row request, and a final
        /// 5000-row request looks for suppliers not fetched yet. Every request uses offset 0.
        /// </summary>
        private async Task<PriceSummaryResponse> GetFullPriceSummaryPagedAsync(ApiClient client)
        {
            // A blank RegionId is sent as null rather than as an empty string.
            var regionId = string.IsNullOrWhiteSpace(Settings.Default.RegionId) ? null : Settings.Default.RegionId;
            var allSuppliersSummary = new PriceSummaryResponse { Summary = new List<PriceSummaryItem>() };
            var transferProgress = new Progress<HttpTransferProgress>(ReportTransferProgress);

            var supplierIds = new List<string>(ConsigneeHelper.GetKnownSupplierIds());
            if (supplierIds.Count == 0)
            {
                AppendStatus("Первая загрузка: определяю список поставщиков...");
                SetOverallProgress(3, "Определение поставщиков...");
                var discovery = await GetPriceSummaryWithAuthRetryAsync(client, null, regionId, 50000, 0, transferProgress);
                if (discovery != null && discovery.MarkupPercent != null)
                    allSuppliersSummary.MarkupPercent = discovery.MarkupPercent;

                // A case-insensitive set with trimmed keys, so the same supplier written with
                // different case or surrounding spaces is fetched only once.
                var discoveredIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (discovery?.Summary != null)
                {
                    foreach (var row in discovery.Summary)
                    {
                        if (!string.IsNullOrWhiteSpace(row.SupplierId))
                            discoveredIds.Add(row.SupplierId.Trim());
                    }
                }

                supplierIds.AddRange(discoveredIds);
                AppendStatus($"Найдено поставщиков: {supplierIds.Count}");
            }

            if (supplierIds.Count == 0)
            {
                AppendStatus("Поставщики не найдены, пробую полный запрос...");
                var full = await GetPriceSummaryWithAuthRetryAsync(client, null, regionId, 200000, 0, transferProgress);
                if (full != null && full.MarkupPercent != null)
                    allSuppliersSummary.MarkupPercent = full.MarkupPercent;
                if (full?.Summary != null)
                    allSuppliersSummary.Summary.AddRange(full.Summary);
                return allSuppliersSummary;
            }

            int total = supplierIds.Count;
            // Each supplier gets an equal slice of the 3–45 band. With 4 suppliers and i = 1,
            // roundLow = 3 + (int)(42 × 1 / 4) = 13 and roundHigh = 3 + (int)(42 × 2 / 4) = 24, so
            // after the fetch the bar is set to Max(13, 23) = 23.
            for (int i = 0; i < total; i++)
            {
                string supplierId = supplierIds[i];
                int roundLow = 3 + (int)(42.0 * i / total);
                int roundHigh = 3 + (int)(42.0 * (i + 1) / total);
                SetOverallProgress(roundLow, $"Поставщик {i + 1}/{total}...");
                AppendStatus($"Загрузка поставщика {i + 1}/{total}: {supplierId}");

                PriceSummaryResponse partial;
                // A failing supplier is logged and skipped so that the remaining suppliers are
                // still fetched; its rows are simply absent from the result.
                try
                {
                    partial = await GetPriceSummaryWithAuthRetryAsync(client, supplierId, regionId, 100000, 0, transferProgress);
                }
                catch (Exception supplierEx)
                {
                    AppendStatus($"Ошибка поставщика {supplierId}: {supplierEx.Message}");
                    AppDebugLog.Error("Download", $"Ошибка загрузки прайса поставщика {supplierId}", supplierEx);
                    continue;
                }

                // MarkupPercent is taken from the first supplier's response only, and only when
                // discovery did not already set it.
                if (i == 0 && partial?.MarkupPercent != null && allSuppliersSummary.MarkupPercent == null)
                    allSuppliersSummary.MarkupPercent = partial.MarkupPercent;

                int chunk = partial?.Summary?.Count ?? 0;
                if (chunk > 0)
                    allSuppliersSummary.Summary.AddRange(partial.Summary);

                SetOverallProgress(Math.Max(roundLow, roundHigh - 1), $"Поставщик {i + 1}/{total}: +{chunk}, всего {allSuppliersSummary.Summary.Count}");
                AppendStatus($"Поставщик {i + 1}/{total}: получено {chunk}, всего {allSuppliersSummary.Summary.Count}");
            }

            // The whole new-supplier check is best-effort. An exception from the check request or
            // from any extra fetch ends this block, and the rows already added are kept.
            try
            {
                AppendStatus("Проверка новых поставщиков...");
                // No transfer progress is passed here, so this small check does not move the bar.
                var discoveryCheck = await GetPriceSummaryWithAuthRetryAsync(client, null, regionId, 5000, 0, null);
                var knownSuppliers = new HashSet<string>(supplierIds, StringComparer.OrdinalIgnoreCase);
                var missing = new List<string>();
                if (discoveryCheck?.Summary != null)
                {
                    foreach (var row in discoveryCheck.Summary)
                    {
                        // HashSet.Add returns false for IDs already known, so each new ID is
                        // listed once even when it appears on many rows.
                        if (!string.IsNullOrWhiteSpace(row.SupplierId) && knownSuppliers.Add(row.SupplierId.Trim()))
                            missing.Add(row.SupplierId.Trim());
                    }
                }

                for (int j = 0; j < missing.Count; j++)
                {
                    string supplierId = missing[j];
                    AppendStatus($"Новый поставщик {j + 1}/{missing.Count}: {supplierId}");
                    var extra = await GetPriceSummaryWithAuthRetryAsync(client, supplierId, regionId, 100000, 0, transferProgress);
                    int extraChunk = extra?.Summary?.Count ?? 0;
                    if (extraChunk > 0)
                        allSuppliersSummary.Summary.AddRange(extra.Summary);
                    AppendStatus($"Новый поставщик: +{extraChunk}, всего {allSuppliersSummary.Summary.Count}");
                }
            }
            catch (Exception missingEx)
            {
                AppendStatus($"Проверка новых поставщиков пропущена: {missingEx.Message}");
                AppDebugLog.Error("Download", "Ошибка discovery новых поставщиков", missingEx);
            }

            return allSuppliersSummary;
        }

        /// <summary>
        /// Retries a price request exactly once after an UnauthorizedAccessException. It clears the
        /// stored token both in Settings and on the client, logs in with the saved credentials,
        /// then repeats the same request. A second rejection, or a failed login, propagates to the
        /// caller.
        /// </summary>
        private async Task<PriceSummaryResponse> GetPriceSummaryWithAuthRetryAsync(
            ApiClient client,
            string supplierId,
            string regionId,
            int limit,
            int offset,
            IProgress<HttpTransferProgress> transferProgress)
        {
            try
            {
                return await client.GetPriceSummaryAsync(
                    supplierId,
                    regionId,
                    null,
                    limit,
                    offset,
                    transferProgress);
            }
            catch (UnauthorizedAccessException)
            {
                AppendStatus("Токен недействителен, повторная авторизация...");
                // Sets the bar to 2 while logging in again, which is below the download band.
                SetOverallProgress(2, "Повторная авторизация...");
                Settings.Default.stringToken = string.Empty;
                Settings.Default.Save();
                client.SetToken(null);
                await LoginAndSaveTokenAsync(client);
                return await client.GetPriceSummaryAsync(
                    supplierId,
                    regionId,
                    null,
                    limit,
                    offset,
                    transferProgress);
            }
        }

        /// <summary>
        /// Maps the bytes of the current request onto the whole 3–45 download band, whichever
        /// supplier round is active. For example, 5 MB of 10 MB gives 3 + (int)(42 × 0.5) = 24.
        /// When the total length is unknown, the bar holds at 5 and only the byte count in the text
        /// changes.
        /// </summary>
        private void ReportTransferProgress(HttpTransferProgress transfer)
        {
            if (transfer.TotalBytes.HasValue && transfer.TotalBytes.Value > 0)
            {
                int percent = MapPhasePercent(transfer.BytesReceived, transfer.TotalBytes.Value, 3, DownloadPhaseEnd);
                SetOverallProgress(percent, $"Скачивание: {FormatBytes(transfer.BytesReceived)} / {FormatBytes(transfer.TotalBytes.Value)} ({transfer.Percent}%)");
            }
            else
            {
                SetOverallProgress(Math.Min(DownloadPhaseEnd - 1, 5), $"Скачивание: получено {FormatBytes(transfer.BytesReceived)}...");
            }
        }

        /// <summary>
        /// Converts each summary item into one row of a DataTable shaped like the PriceList insert.
        /// Columns added by name only are string-typed, and nulls in them become empty strings,
        /// except es_code, which becomes "0".
        /// </summary>
        private static DataTable BuildPriceTable(PriceSummaryResponse allSuppliersSummary, IProgress<CountProgress> progress = null)
        {
            var tablePrice = new DataTable();
            tablePrice.Columns.Add("supplier_price_id");
            tablePrice.Columns.Add("guid_es");
            tablePrice.Columns.Add("es_code");
            tablePrice.Columns.Add("supplier_id");
            tablePrice.Columns.Add("DrugName");
            tablePrice.Columns.Add("SupplierName");
            tablePrice.Columns.Add("Price");
            tablePrice.Columns.Add("Quantity");
            tablePrice.Columns.Add(new DataColumn("ExpiryPeriod", typeof(string)) { AllowDBNull = true });
            tablePrice.Columns.Add(new DataColumn("Description", typeof(string)) { AllowDBNull = true });
            tablePrice.Columns.Add("Zakaz");
            tablePrice.Columns.Add("SummaZakaza");
            tablePrice.Columns.Add(new DataColumn("TradeName", typeof(string)) { AllowDBNull = true });
            tablePrice.Columns.Add(new DataColumn("Dosage", typeof(string)) { AllowDBNull = true });
            tablePrice.Columns.Add(new DataColumn("MarkupPercent", typeof(decimal)) { AllowDBNull = true });

            // A null response or null list yields the empty but fully shaped table and sends no
            // progress reports.
            if (allSuppliersSummary?.Summary == null)
                return tablePrice;

            var totalCount = allSuppliersSummary.Summary.Count;
            var done = 0;
            foreach (var item in allSuppliersSummary.Summary)
            {
                var row = tablePrice.NewRow();
                row["supplier_price_id"] = item.SupplierPriceID ?? string.Empty;
                row["guid_es"] = item.GuidEs ?? string.Empty;
                row["es_code"] = item.EsCode?.ToString() ?? "0";
                row["supplier_id"] = item.SupplierId ?? string.Empty;
                row["DrugName"] = item.DrugName ?? string.Empty;
                row["SupplierName"] = item.SupplierName ?? string.Empty;
                // Price is stored as invariant-culture text, so 12.5 becomes "12.5" whatever the
                // user's decimal separator is; a missing price becomes "0".
                row["Price"] = (item.Price ?? 0m).ToString(CultureInfo.InvariantCulture);
                row["Quantity"] = item.Quantity?.ToString() ?? string.Empty;
                row["ExpiryPeriod"] = item.ExpiryPeriod ?? (object)DBNull.Value;
                row["Description"] = item.Description ?? (object)DBNull.Value;
                row["Zakaz"] = string.Empty;
                row["SummaZakaza"] = string.Empty;

                // Blank trade names and dosages become DBNull instead of empty strings; other
                // values are trimmed.
                row["TradeName"] = string.IsNullOrWhiteSpace(item.TradeName)
                    ? (object)DBNull.Value
                    : item.TradeName.Trim();
                row["Dosage"] = string.IsNullOrWhiteSpace(item.Dosage)
                    ? (object)DBNull.Value
                    : item.Dosage.Trim();
                // A missing, zero or negative markup is stored as 0, never as DBNull.
                row["MarkupPercent"] = item.MarkupPercent.HasValue && item.MarkupPercent.Value > 0
                    ? item.MarkupPercent.Value
                    : (object)0m;

                tablePrice.Rows.Add(row);
                done++;
                // Reports every 500 rows and once more at the last row, so a table of 1200 rows
                // reports at 500, 1000 and 1200.
                if (progress != null && ((done % 500) == 0 || done == totalCount))
                    progress.Report(new CountProgress(done, totalCount));
            }

            return tablePrice;
        }

        /// <summary>
        /// Replaces the local price list. It deletes every PriceList row and the relevant
        /// TempOrderItems rows, then inserts all table rows inside one transaction. It runs on a
        /// pool thread and reports progress every 250 rows and at the last row.
        /// </summary>
        private void SavePriceTable(DataTable tablePrice, IProgress<CountProgress> progress = null)
        {
            // With an active consignee, only that consignee's temporary order rows are removed;
            // without one, all temporary order rows are removed.
            string deleteTempSql = string.IsNullOrWhiteSpace(ActiveConsigneeName)
                ? "delete from [TempOrderItems]"
                : "delete from [TempOrderItems] where [ConsigneeName] = @consignee";

            int totalRows = tablePrice.Rows.Count;
            using (var conn = new SQLiteConnection(_connectionStringToLocalDb))
            {
                conn.Open();
                using (var cmdDelete = new SQLiteCommand("delete from [PriceList]", conn))
                using (var cmdDeleteTemp = new SQLiteCommand(deleteTempSql, conn))
                {
                    // These deletes execute before BeginTransaction, so they take effect on their
                    // own and are not part of the insert transaction.
                    cmdDelete.ExecuteNonQuery();
                    if (!string.IsNullOrWhiteSpace(ActiveConsigneeName) && deleteTempSql.Contains("@consignee"))
                        cmdDeleteTemp.Parameters.AddWithValue("@consignee", ActiveConsigneeName.Trim());
                    cmdDeleteTemp.ExecuteNonQuery();
                }

                // One transaction wraps all inserts. If any insert throws, Commit is never reached
                // and disposing the transaction rolls back the inserts.
                using (var tr = conn.BeginTransaction())
                using (var insertCmd = new SQLiteCommand(
                    @"INSERT INTO [PriceList] (
[guid_es],
[es_code],
[supplier_id],
[DrugName],
[SupplierName],
[Price],
[Quantity],
[ExpiryPeriod],
[Description],
[Zakaz],
[SummaZakaza],
[supplier_price_id],
[TradeName],
[Dosage],
[MarkupPercent]
)
VALUES
(
@guid_es,
@es_code,
@supplier_id,
@DrugName,
@SupplierName,
@Price,
@Quantity,
@ExpiryPeriod,
@Description,
@Zakaz,
@SummaZakaza,
@supplier_price_id,
@TradeName,
@Dosage,
@MarkupPercent
)", conn, tr))
                {
                    // The parameters are created once and only their values change for each row,
                    // so the same command is reused for every insert.
                    var pGuid = insertCmd.Parameters.Add("@guid_es", DbType.String);
                    var pEs = insertCmd.Parameters.Add("@es_code", DbType.String);
                    var pSup = insertCmd.Parameters.Add("@supplier_id", DbType.String);
                    var pDrug = insertCmd.Parameters.Add("@DrugName", DbType.String);
                    var pSupName = insertCmd.Parameters.Add("@SupplierName", DbType.String);
                    var pPrice = insertCmd.Parameters.Add("@Price", DbType.String);
                    var pQty = insertCmd.Parameters.Add("@Quantity", DbType.String);
                    var pExpiry = insertCmd.Parameters.Add("@ExpiryPeriod", DbType.String);
                    var pDesc = insertCmd.Parameters.Add("@Description", DbType.String);
                    var pZak = insertCmd.Parameters.Add("@Zakaz", DbType.String);
                    var pSumm = insertCmd.Parameters.Add("@SummaZakaza", DbType.String);
                    var pSp = insertCmd.Parameters.Add("@supplier_price_id", DbType.String);
                    var pTrade = insertCmd.Parameters.Add("@TradeName", DbType.String);
                    var pDos = insertCmd.Parameters.Add("@Dosage", DbType.String);
                    var pMark = insertCmd.Parameters.Add("@MarkupPercent", DbType.Object);

                    int rowsSaved = 0;
                    // These column checks let the method accept a table without the TradeName,
                    // Dosage or MarkupPercent columns, binding DBNull for them; BuildPriceTable
                    // always adds all three.
                    bool hasTradeName = tablePrice.Columns.Contains("TradeName");
                    bool hasDosage = tablePrice.Columns.Contains("Dosage");
                    bool hasMarkup = tablePrice.Columns.Contains("MarkupPercent");

                    foreach (DataRow row in tablePrice.Rows)
                    {
                        pGuid.Value = row["guid_es"] ?? DBNull.Value;
                        pEs.Value = row["es_code"] ?? DBNull.Value;
                        pSup.Value = row["supplier_id"] ?? DBNull.Value;
                        pDrug.Value = row["DrugName"] ?? DBNull.Value;
                        pSupName.Value = row["SupplierName"] ?? DBNull.Value;
                        pPrice.Value = row["Price"] ?? DBNull.Value;
                        pQty.Value = row["Quantity"] ?? DBNull.Value;
                        pExpiry.Value = row["ExpiryPeriod"] ?? DBNull.Value;
                        pDesc.Value = row["Description"] ?? DBNull.Value;
                        pZak.Value = row["Zakaz"] ?? DBNull.Value;
                        pSumm.Value = row["SummaZakaza"] ?? DBNull.Value;
                        pSp.Value = row["supplier_price_id"] ?? DBNull.Value;
                        pTrade.Value = hasTradeName ? (row["TradeName"] ?? DBNull.Value) : DBNull.Value;
                        pDos.Value = hasDosage ? (row["Dosage"] ?? DBNull.Value) : DBNull.Value;
                        pMark.Value = hasMarkup ? (row["MarkupPercent"] ?? DBNull.Value) : DBNull.Value;
                        insertCmd.ExecuteNonQuery();
                        rowsSaved++;

                        if (progress != null && ((rowsSaved % 250) == 0 || rowsSaved == totalRows))
                            progress.Report(new CountProgress(rowsSaved, totalRows));
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Maps current/total linearly onto the range phaseStart to phaseEnd, clamping the ratio to
        /// 0–1 and truncating the result. For example, 300 of 1200 in the 55–100 save band gives 55
        /// + (int)(45 × 0.25) = 66. A total of zero or less returns phaseStart.
        /// </summary>
        private static int MapPhasePercent(long current, long total, int phaseStart, int phaseEnd)
        {
            if (total <= 0)
                return phaseStart;

            double ratio = Math.Max(0d, Math.Min(1d, current / (double)total));
            return phaseStart + (int)((phaseEnd - phaseStart) * ratio);
        }

        /// <summary>
        /// Clamped whole percentage for the label text: 300 of 1200 gives 25, and a total of zero
        /// or less gives 0.
        /// </summary>
        private static int PercentOf(long current, long total)
        {
            if (total <= 0)
                return 0;
            return (int)Math.Max(0d, Math.Min(100d, 100.0 * current / total));
        }

        /// <summary>
        /// Uses 1024-based units: 1536 bytes gives 1.5 KB and 3145728 bytes gives 3.00 MB, written
        /// with the current culture's decimal separator.
        /// </summary>
        private static string FormatBytes(long bytes)
        {
            if (bytes < 1024)
                return $"{bytes} Б";
            if (bytes < 1024L * 1024)
                return $"{bytes / 1024.0:0.0} КБ";
            return $"{bytes / (1024.0 * 1024.0):0.00} МБ";
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it re-posts itself with BeginInvoke and
        /// returns at once, and after disposal it does nothing. Minimum and Maximum are set again
        /// on each call and the value is clamped to 0–100, so an out-of-range percent cannot make
        /// the bar throw.
        /// </summary>
        private void SetOverallProgress(int percent, string text)
        {
            if (IsDisposed)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action<int, string>(SetOverallProgress), percent, text);
                return;
            }

            if (progressDownload.Style != ProgressBarStyle.Continuous)
                progressDownload.Style = ProgressBarStyle.Continuous;
            progressDownload.Minimum = 0;
            progressDownload.Maximum = SavePhaseEnd;
            progressDownload.Value = Math.Max(0, Math.Min(SavePhaseEnd, percent));
            lblProgress.Text = FormatProgressText(percent, text);
            // The explicit Refresh calls repaint at once, so the label and bar update even while
            // the UI thread is busy between awaits.
            lblProgress.Refresh();
            progressDownload.Refresh();
        }

        /// <summary>
        /// Re-applies the log box settings at load time, after the theme helper has run over the
        /// controls; the font is replaced only when it is not already Consolas.
        /// </summary>
        private void ConfigureLogView()
        {
            rtxtDebug.ReadOnly = true;
            rtxtDebug.WordWrap = true;
            rtxtDebug.ScrollBars = RichTextBoxScrollBars.Vertical;
            rtxtDebug.HideSelection = false;
            rtxtDebug.DetectUrls = false;
            rtxtDebug.BorderStyle = BorderStyle.FixedSingle;
            if (rtxtDebug.Font.Name != "Consolas")
                rtxtDebug.Font = new System.Drawing.Font("Consolas", 9.0F);

            lblProgress.AutoEllipsis = false;
            lblProgress.UseMnemonic = false;
        }

        /// <summary>
        /// Builds text such as "47% — text", using the same 0–100 clamp as the bar, and wraps it to
        /// at most two lines of 78 characters so it fits the label.
        /// </summary>
        private static string FormatProgressText(int percent, string text)
        {
            return WrapLongText($"{Math.Max(0, Math.Min(SavePhaseEnd, percent))}% — {text}", 78, 2);
        }

        /// <summary>
        /// Greedy word wrap: each line breaks at the last space at or before maxLineLength, or is
        /// hard-cut at maxLineLength when there is no such space. Text that already fits is
        /// returned untouched, and null becomes empty. If text remains after maxLines lines, the
        /// last line is cut to maxLineLength − 3 characters and gets "...".
        /// </summary>
        private static string WrapLongText(string text, int maxLineLength, int maxLines)
        {
            if (string.IsNullOrEmpty(text) || text.Length <= maxLineLength)
                return text ?? string.Empty;

            var lines = new List<string>();
            string rest = text.Trim();
            while (!string.IsNullOrEmpty(rest) && lines.Count < maxLines)
            {
                if (rest.Length <= maxLineLength)
                {
                    lines.Add(rest);
                    break;
                }

                // The search runs backward from index maxLineLength, so a space at exactly that
                // position still counts. With maxLineLength 78 and a space at index 70, the line
                // is the first 70 characters and the rest starts after the space.
                int breakAt = rest.LastIndexOf(' ', Math.Min(maxLineLength, rest.Length - 1));
                // A result of -1 means no space was found, so the line is hard-cut at
                // maxLineLength.
                if (breakAt <= 0)
                    breakAt = maxLineLength;

                lines.Add(rest.Substring(0, breakAt).TrimEnd());
                rest = rest.Substring(breakAt).TrimStart();
            }

            // Only reached with a finite maxLines; AppendStatus passes int.MaxValue, so its
            // messages are never truncated.
            if (!string.IsNullOrEmpty(rest) && lines.Count >= maxLines)
            {
                string last = lines[lines.Count - 1];
                if (last.Length > maxLineLength - 3)
                    last = last.Substring(0, Math.Max(0, maxLineLength - 3)).TrimEnd();
                lines[lines.Count - 1] = last + "...";
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Callable from any thread, like SetOverallProgress: off the UI thread it posts itself
        /// with BeginInvoke, so messages from background work are appended in the order they were
        /// posted.
        /// </summary>
        private void AppendStatus(string message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(AppendStatus), message);
                return;
            }

            // Переносим длинные строки по словам, чтобы в полоску вмещалось полное сообщение.
            string display = WrapLongText(message ?? string.Empty, 96, int.MaxValue);

            rtxtDebug.AppendText(display + Environment.NewLine);
            // Moving the caret to the end and scrolling to it keeps the newest line in view.
            rtxtDebug.SelectionStart = rtxtDebug.TextLength;
            rtxtDebug.SelectionLength = 0;
            rtxtDebug.ScrollToCaret();
            rtxtDebug.Refresh();

            // В файл логов пишем исходный текст без переносов.
            AppDebugLog.Info("Download", message);
        }

        /// <summary>
        /// Cancels every close request while the download sequence runs, including one from the
        /// window's own close box.
        /// </summary>
        private void HF_DownloadDataFromServer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_isDownloading)
                e.Cancel = true;
        }

        private void btnCloseThis_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: places the title, progress bar, progress label, log box and Close
        /// button, and wires the Load, FormClosing and Close click handlers. The Load subscription
        /// is what starts the download when the form is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtxtDebug = new System.Windows.Forms.RichTextBox();
            this.dataGridView1 = new Elfisa.UI.Controls.ModernDataGridView();
            this.DataSetPriceList = new System.Data.DataSet();
            this.btnCloseThis = new Elfisa.UI.Controls.ModernButton();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblProgress = new System.Windows.Forms.Label();
            this.progressDownload = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetPriceList)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(22, 14);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(220, 28);
            this.lblTitle.TabIndex = 5;
            this.lblTitle.Text = "Загрузка прайс-листа";
            // 
            // progressDownload
            // 
            this.progressDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressDownload.Location = new System.Drawing.Point(25, 52);
            this.progressDownload.Name = "progressDownload";
            this.progressDownload.Size = new System.Drawing.Size(630, 22);
            this.progressDownload.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressDownload.Maximum = 100;
            this.progressDownload.TabIndex = 6;
            // 
            // lblProgress
            // 
            this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgress.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblProgress.Location = new System.Drawing.Point(25, 82);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(630, 40);
            this.lblProgress.TabIndex = 7;
            this.lblProgress.Text = "Подготовка...";
            this.lblProgress.UseMnemonic = false;
            // 
            // rtxtDebug
            // 
            this.rtxtDebug.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtxtDebug.BackColor = System.Drawing.SystemColors.Window;
            this.rtxtDebug.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtxtDebug.DetectUrls = false;
            this.rtxtDebug.Font = new System.Drawing.Font("Consolas", 9F);
            this.rtxtDebug.HideSelection = false;
            this.rtxtDebug.Location = new System.Drawing.Point(25, 128);
            this.rtxtDebug.Name = "rtxtDebug";
            this.rtxtDebug.ReadOnly = true;
            this.rtxtDebug.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.rtxtDebug.Size = new System.Drawing.Size(630, 243);
            this.rtxtDebug.TabIndex = 0;
            this.rtxtDebug.Text = "";
            this.rtxtDebug.WordWrap = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(25, 347);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersWidth = 51;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(81, 31);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.Visible = false;
            // 
            // DataSetPriceList
            // 
            this.DataSetPriceList.DataSetName = "DataSetPriceList";
            // 
            // btnCloseThis
            // 
            this.btnCloseThis.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCloseThis.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnCloseThis.Location = new System.Drawing.Point(555, 381);
            this.btnCloseThis.Margin = new System.Windows.Forms.Padding(4);
            this.btnCloseThis.Name = "btnCloseThis";
            this.btnCloseThis.Size = new System.Drawing.Size(100, 41);
            this.btnCloseThis.TabIndex = 4;
            this.btnCloseThis.Text = "Закрыть";
            this.btnCloseThis.UseVisualStyleBackColor = true;
            this.btnCloseThis.Click += new System.EventHandler(this.btnCloseThis_Click);
            // 
            // HF_DownloadDataFromServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(684, 440);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.progressDownload);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnCloseThis);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.rtxtDebug);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.MinimumSize = new System.Drawing.Size(640, 420);
            this.MinimizeBox = false;
            this.Name = "HF_DownloadDataFromServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Загрузка данных";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HF_DownloadDataFromServer_FormClosing);
            this.Load += new System.EventHandler(this.HF_DownloadDataFromServer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetPriceList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
