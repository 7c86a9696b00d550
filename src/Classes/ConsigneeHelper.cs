/*
 * Keeps the local SQLite Consignees table in step with user choices and the server, and copies one
 * consignee's cart into the price list. The active consignee is the row flagged
 * ConsigneesUseAsDefault. SetActiveConsignee and SyncFromServer set that flag and copy the active
 * row's LocationId into AppConfig. ResolveLocationId reads a row's LocationId back and falls back
 * to AppConfig.LocationId. The remaining methods store or fill per-row LocationId and client
 * markup. Most methods open their own connection; MigrateGlobalLocationIdIfNeeded uses the
 * caller's.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Грузополучатели из локальной БД и их LocationId.
    /// </summary>
    public static class ConsigneeHelper
    {
        /// <summary>
        /// Flagged rows sort first and then by name. The result is the flagged row, or the
        /// alphabetically first consignee when none is flagged. An empty table or any database
        /// error gives an empty string.
        /// </summary>
        public static string GetDefaultConsigneeName()
        {
            try
            {
                using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(@"SELECT ConsigneesName
                          FROM Consignees
                          ORDER BY ConsigneesUseAsDefault DESC, ConsigneesName
                          LIMIT 1", connection))
                    {
                        var value = command.ExecuteScalar();
                        return value == null || value == DBNull.Value ? string.Empty : value.ToString().Trim();
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Matches the trimmed name exactly, and a NULL LocationId reads as empty. Unlike the
        /// getter above, database errors propagate.
        /// </summary>
        public static string GetLocationIdByName(string consigneeName)
        {
            if (string.IsNullOrWhiteSpace(consigneeName)) return string.Empty;
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(@"SELECT ifnull(LocationId, '')
                      FROM Consignees
                      WHERE ConsigneesName = @name
                      LIMIT 1", connection))
                {
                    command.Parameters.AddWithValue("@name", consigneeName.Trim());
                    var value = command.ExecuteScalar();
                    return value == null || value == DBNull.Value ? string.Empty : value.ToString().Trim();
                }
            }
        }

        /// <summary>Сначала LocationId грузополучателя из Consignees, иначе глобальный конфиг.</summary>
        public static string ResolveLocationId(string consigneeName)
        {
            // Example: a consignee with LocationId "L-7" gives "L-7". An empty value or an unknown
            // name gives AppConfig.LocationId, or "" when that is null.
            var fromConsignee = GetLocationIdByName(consigneeName);
            if (!string.IsNullOrWhiteSpace(fromConsignee))
                return fromConsignee;

            return AppConfig.LocationId ?? string.Empty;
        }

        /// <summary>
        /// Clearing every flag and setting the chosen one share a transaction, so they are applied
        /// together. If the name matches no row, all flags end at 0 and GetDefaultConsigneeName
        /// falls back to the alphabetically first name.
        /// </summary>
        public static void SetActiveConsignee(string consigneeName)
        {
            if (string.IsNullOrWhiteSpace(consigneeName)) return;
            var name = consigneeName.Trim();

            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    using (var clearCommand = new SQLiteCommand(
                        "UPDATE Consignees SET ConsigneesUseAsDefault = 0", connection, transaction))
                    {
                        clearCommand.ExecuteNonQuery();
                    }

                    using (var setCommand = new SQLiteCommand(@"UPDATE Consignees
                          SET ConsigneesUseAsDefault = 1
                          WHERE ConsigneesName = @name", connection, transaction))
                    {
                        setCommand.Parameters.AddWithValue("@name", name);
                        setCommand.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }

                // Runs after the commit on its own connection, so it sees the committed flag. If
                // the consignee has no LocationId, AppConfig keeps its previous value.
                var locationId = GetLocationIdByName(name);
                if (!string.IsNullOrWhiteSpace(locationId))
                    AppConfig.SetLocationId(locationId);
            }
        }

        /// <summary>
        /// A null or blank locationId stores "", which makes ResolveLocationId fall back to the
        /// global value for this consignee. An unknown name changes nothing and raises no error.
        /// </summary>
        public static void SetLocationId(string consigneeName, string locationId)
        {
            if (string.IsNullOrWhiteSpace(consigneeName)) return;
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(@"UPDATE Consignees
                      SET LocationId = @loc
                      WHERE ConsigneesName = @name", connection))
                {
                    command.Parameters.AddWithValue("@loc", (locationId ?? string.Empty).Trim());
                    command.Parameters.AddWithValue("@name", consigneeName.Trim());
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Copies the global LocationId only into empty rows that are flagged, or into the single
        /// row when the table has exactly one. Example: three rows, none flagged and all empty,
        /// stay unchanged. The connection must already be open and is not closed here.
        /// </summary>
        public static void MigrateGlobalLocationIdIfNeeded(SQLiteConnection connection)
        {
            var globalLoc = AppConfig.LocationId;
            if (string.IsNullOrWhiteSpace(globalLoc)) return;

            using (var command = new SQLiteCommand(@"UPDATE Consignees
                  SET LocationId = @loc
                  WHERE (LocationId IS NULL OR trim(LocationId) = '')
                    AND (
                        ConsigneesUseAsDefault = 1
                        OR (SELECT COUNT(*) FROM Consignees) = 1
                    )", connection))
            {
                command.Parameters.AddWithValue("@loc", globalLoc.Trim());
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Unlike the migration, fills every row with a blank LocationId, flagged or not, and keeps
        /// rows that already have a value.
        /// </summary>
        public static void ApplyLocationIdToEmptyConsignees(string locationId)
        {
            if (string.IsNullOrWhiteSpace(locationId)) return;
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(@"UPDATE Consignees
                      SET LocationId = @loc
                      WHERE LocationId IS NULL OR trim(LocationId) = ''", connection))
                {
                    command.Parameters.AddWithValue("@loc", locationId.Trim());
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Список id поставщиков из прайс-листа.</summary>
        public static IList<string> GetKnownSupplierIds()
        {
            // Ids come back trimmed, distinct and sorted. Blanks are filtered in SQL and again in
            // code, and errors propagate.
            var result = new List<string>();
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(@"SELECT DISTINCT trim(supplier_id)
                      FROM PriceList
                      WHERE supplier_id IS NOT NULL AND trim(supplier_id) <> ''
                      ORDER BY 1", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var id = reader.GetString(0);
                        if (!string.IsNullOrWhiteSpace(id))
                            result.Add(id);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Null stands for no stored markup, an unknown name, an unparseable value or a database
        /// error.
        /// </summary>
        public static decimal? GetClientMarkupPercent(string consigneeName)
        {
            if (string.IsNullOrWhiteSpace(consigneeName)) return null;
            try
            {
                using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(@"SELECT ClientMarkupPercent
                          FROM Consignees
                          WHERE ConsigneesName = @name
                          LIMIT 1", connection))
                    {
                        command.Parameters.AddWithValue("@name", consigneeName.Trim());
                        var value = command.ExecuteScalar();
                        if (value == null || value == DBNull.Value) return null;
                        // SQLite may return the column as a float, an integer or text, so any
                        // non-decimal value is parsed from its invariant-culture string. A stored
                        // 12.5 becomes 12.5m, and "abc" gives null.
                        if (value is decimal) return (decimal)value;
                        if (decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture),
                            NumberStyles.Any, CultureInfo.InvariantCulture, out var parsed))
                            return parsed;
                        return null;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stores the value as given with no range check. An unknown name changes nothing.
        /// </summary>
        public static void SetClientMarkupPercent(string consigneeName, decimal markupPercent)
        {
            if (string.IsNullOrWhiteSpace(consigneeName)) return;
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(@"UPDATE Consignees
                      SET ClientMarkupPercent = @pct
                      WHERE ConsigneesName = @name", connection))
                {
                    command.Parameters.AddWithValue("@pct", markupPercent);
                    command.Parameters.AddWithValue("@name", consigneeName.Trim());
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Only rows whose markup is NULL get the server value, so percentages set locally are
        /// kept. A null argument does nothing.
        /// </summary>
        public static void SeedClientMarkupPercentIfEmpty(decimal? serverMarkupPercent)
        {
            if (!serverMarkupPercent.HasValue) return;
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(@"UPDATE Consignees
                      SET ClientMarkupPercent = @pct
                      WHERE ClientMarkupPercent IS NULL", connection))
                {
                    command.Parameters.AddWithValue("@pct", serverMarkupPercent.Value);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Синхронизация со списком грузополучателей с сервера.</summary>
        public static int SyncFromServer(IList<BuyerLocationDto> locations)
        {
            // An empty or null list returns 0 before the database is touched, so the existing
            // flags stay.
            if (locations == null || locations.Count == 0) return 0;

            var applied = 0;
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // Flags are cleared first so that only server entries can end up flagged. Rows
                    // missing from the list keep their data but lose the flag.
                    using (var clear = new SQLiteCommand(
                        "UPDATE Consignees SET ConsigneesUseAsDefault = 0", connection, transaction))
                    {
                        clear.ExecuteNonQuery();
                    }

                    // New rows get codes above the current maximum, counting up only on inserts.
                    // If the highest code is 5, the first insert gets 6.
                    int nextCode;
                    using (var codeCmd = new SQLiteCommand(
                        "SELECT ifnull(MAX(codeConsignees), 0) + 1 FROM Consignees", connection, transaction))
                    {
                        nextCode = Convert.ToInt32(codeCmd.ExecuteScalar());
                    }

                    foreach (var loc in locations)
                    {
                        var locId = (loc.BuyerLocationID ?? string.Empty).Trim();
                        // Entries without an id are skipped and not counted in the result.
                        if (string.IsNullOrWhiteSpace(locId)) continue;

                        var address = (loc.Address ?? string.Empty).Trim();
                        if (string.IsNullOrWhiteSpace(address))
                            address = "Грузополучатель";

                        // The name is the address cut to 120 characters, while ConsigneesAddress
                        // keeps the full text. A blank address falls back to a placeholder.
                        var displayName = address;
                        if (displayName.Length > 120)
                            displayName = displayName.Substring(0, 120);

                        long? existingId = null;
                        // Matches on LocationId ignoring case and surrounding spaces, so an
                        // existing row is updated in place and its name follows the server
                        // address. An id repeated in the list finds the row inserted earlier in
                        // this transaction and updates it again.
                        using (var find = new SQLiteCommand(@"SELECT idConsignees FROM Consignees
                              WHERE lower(trim(LocationId)) = lower(@loc)
                              LIMIT 1", connection, transaction))
                        {
                            find.Parameters.AddWithValue("@loc", locId);
                            var eid = find.ExecuteScalar();
                            if (eid != null && eid != DBNull.Value)
                                existingId = Convert.ToInt64(eid);
                        }

                        if (existingId.HasValue)
                        {
                            using (var update = new SQLiteCommand(@"UPDATE Consignees
                                  SET ConsigneesName = @name,
                                      ConsigneesAddress = @address,
                                      ConsigneesUseAsDefault = @isDefault,
                                      LocationId = @loc
                                  WHERE idConsignees = @id", connection, transaction))
                            {
                                update.Parameters.AddWithValue("@name", displayName);
                                update.Parameters.AddWithValue("@address", address);
                                // Only an explicit false clears the flag. Null and true both set
                                // it, so several rows can be flagged after the loop.
                                update.Parameters.AddWithValue("@isDefault", loc.IsDefault != false ? 1 : 0);
                                update.Parameters.AddWithValue("@loc", locId);
                                update.Parameters.AddWithValue("@id", existingId.Value);
                                update.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            using (var insert = new SQLiteCommand(@"INSERT INTO Consignees
                                  (codeConsignees, ConsigneesName, ConsigneesAddress, ConsigneesUseAsDefault, LocationId)
                                  VALUES (@code, @name, @address, @isDefault, @loc)", connection, transaction))
                            {
                                insert.Parameters.AddWithValue("@code", nextCode++);
                                insert.Parameters.AddWithValue("@name", displayName);
                                insert.Parameters.AddWithValue("@address", address);
                                insert.Parameters.AddWithValue("@isDefault", loc.IsDefault != false ? 1 : 0);
                                insert.Parameters.AddWithValue("@loc", locId);
                                insert.ExecuteNonQuery();
                            }
                        }

                        applied++;
                    }

                    transaction.Commit();
                }
            }

            // Narrows the flagged rows to one: the first flagged name in sort order becomes
            // active, and its LocationId goes to AppConfig. Example: if the server marks both B
            // and A, A stays flagged and B is cleared.
            var active = GetDefaultConsigneeName();
            if (!string.IsNullOrWhiteSpace(active))
                SetActiveConsignee(active);

            return applied;
        }

        /// <summary>Переносит корзину грузополучателя из TempOrderItems в прайс-лист.</summary>
        public static void SyncCartToPriceList(string consigneeName)
        {
            // Null becomes "", which matches only cart rows with an empty consignee name.
            var filter = (consigneeName ?? string.Empty).Trim();
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // Every price-list row loses its order values first. Without this step,
                    // quantities from a previously loaded consignee would stay on items missing
                    // from this cart.
                    using (var clearCommand = new SQLiteCommand(@"UPDATE [PriceList]
                          SET [Zakaz] = NULL, [SummaZakaza] = NULL;", connection, transaction))
                    {
                        clearCommand.ExecuteNonQuery();
                    }

                    // Sets quantity and sum only on items present in this consignee's cart, taking
                    // one cart row per item. Other rows keep the NULLs written above.
                    using (var syncCommand = new SQLiteCommand(@"UPDATE [PriceList]
                          SET
                            [Zakaz] = (
                                SELECT t.[Zakaz]
                                FROM [TempOrderItems] t
                                WHERE t.[ConsigneeName] = @consignee
                                  AND t.[id_PriceList_Item] = [PriceList].[id_PriceList_Item]
                                LIMIT 1
                            ),
                            [SummaZakaza] = (
                                SELECT t.[SummaZakaza]
                                FROM [TempOrderItems] t
                                WHERE t.[ConsigneeName] = @consignee
                                  AND t.[id_PriceList_Item] = [PriceList].[id_PriceList_Item]
                                LIMIT 1
                            )
                          WHERE EXISTS (
                                SELECT 1
                                FROM [TempOrderItems] t
                                WHERE t.[ConsigneeName] = @consignee
                                  AND t.[id_PriceList_Item] = [PriceList].[id_PriceList_Item]
                          );", connection, transaction))
                    {
                        syncCommand.Parameters.AddWithValue("@consignee", filter);
                        syncCommand.ExecuteNonQuery();
                    }

                    // The clear and the fill commit together, so a failure leaves the previous
                    // order values unchanged.
                    transaction.Commit();
                }
            }
        }
    }
}
