/*
 * Allocates global order numbers of the form EX- plus a zero-padded seven-digit number. It first
 * asks the server for the next number and accepts the reply only if its global_sign parses as a
 * positive EX number. If the server call returns nothing usable or throws, it scans the local
 * SQLite Orders table for the highest EX number and adds one. Parsing, validation, normalization
 * and formatting share one regex, so every path returns the same canonical form.
 */
using System;
using System.Data.SQLite;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Глобальные номера заказов: только сервер, формат EX-0000001.
    /// SQLite — только резервный поиск max при недоступности API.
    /// </summary>
    public static class OrderNumberHelper
    {
        /// <summary>
        /// Takes 1 to 7 digits case-insensitively, so "ex-42" matches but an eight-digit number
        /// such as FormatEx produces above 9999999 does not.
        /// </summary>
        private static readonly Regex ExPattern = new Regex(
            @"^EX-(\d{1,7})$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>Синхронная обёртка для кода без async (миграция, синхронизация).</summary>
        public static string AllocateForNewOrder()
        {
            try
            {
                // Blocks on the async call; a null or blank result falls through to the local
                // fallback just as an exception does.
                var server = AllocateFromServerAsync().GetAwaiter().GetResult();
                if (!string.IsNullOrWhiteSpace(server))
                    return server;
            }
            catch (Exception ex)
            {
                AppDebugLog.Info("OrderNumber", "Сервер недоступен для GlobalSign: " + ex.Message);
            }

            return AllocateLocalFallback();
        }

        public static async Task<string> AllocateFromServerAsync()
        {
            string token = Settings.Default.stringToken;
            string baseUrl = AppConfig.ApiBaseUrl;
            // With no token or base URL no request is sent, and the caller falls back to the local
            // scan.
            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(baseUrl))
                return null;

            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(8) })
            {
                // Trimming and re-adding one slash makes the relative path resolve under the base
                // path instead of replacing its last segment.
                client.BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/");
                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", token.Trim());
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                using (var response = await client.PostAsync(
                    "api/buyer/global-sign/next",
                    new StringContent(string.Empty)).ConfigureAwait(false))
                {
                    // The body is read before the status check so its text can be logged on
                    // failure.
                    string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        AppDebugLog.Info("OrderNumber",
                            $"global-sign/next HTTP {(int)response.StatusCode}: {json}");
                        return null;
                    }

                    using (var doc = JsonDocument.Parse(json))
                    {
                        if (doc.RootElement.TryGetProperty("global_sign", out var el))
                        {
                            string sign = el.GetString();
                            // A reply of "ex-12" passes and comes back as "EX-0000012".
                            if (IsValidEx(sign))
                                return Normalize(sign);
                        }
                    }
                }
            }

            return null;
        }

        public static string AllocateLocalFallback()
        {
            // If the query fails or no row parses, max stays 0 and the result is EX-0000001.
            long max = 0;
            try
            {
                using (var con = new SQLiteConnection(AppConfig.SqliteConnectionString))
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(
                        "SELECT OrderNumber FROM Orders WHERE OrderNumber LIKE 'EX-%'", con))
                    using (var r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            long n = ParseExNumber(r[0]?.ToString());
                            if (n > max) max = n;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppDebugLog.Info("OrderNumber", "Локальный max EX-: " + ex.Message);
            }

            return FormatEx(max + 1);
        }

        public static bool IsValidEx(string value) =>
            ParseExNumber(value) > 0;

        public static string Normalize(string value)
        {
            long n = ParseExNumber(value);
            // Unparseable input is returned trimmed rather than reformatted, and null stays null.
            return n <= 0 ? value?.Trim() : FormatEx(n);
        }

        public static string FormatEx(long n)
        {
            // Values below 1 are clamped, so FormatEx(0) gives "EX-0000001".
            if (n < 1) n = 1;
            // До 7 знаков с лидирующими нулями; свыше — без обрезки
            return n > 9999999 ? "EX-" + n : "EX-" + n.ToString("D7");
        }

        /// <summary>
        /// Returns 0 for null, blank or non-matching input; "EX-0000000" also gives 0, so IsValidEx
        /// rejects it.
        /// </summary>
        public static long ParseExNumber(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0;
            var m = ExPattern.Match(value.Trim());
            if (!m.Success)
                return 0;
            return long.TryParse(m.Groups[1].Value, out long n) ? n : 0;
        }
    }
}
