/*
 * Makes sure the local SQLite database file exists and brings its schema to the layout the program
 * expects, then closes itself as a splash form. The Load handler works in a fixed order: it
 * applies the UI theme, creates the database folder and file if they are missing, and then opens
 * one connection. On that connection it creates every table with IF NOT EXISTS, rebuilds
 * TempOrderItems when its key layout differs, adds later columns through TryAddColumn and finally
 * passes the connection to a consignee migration. The table and column steps check before they
 * change anything, so repeating them on an up-to-date database changes nothing. Failures in the
 * schema work are logged to a daily file and shown in a dialog, and the form still closes
 * afterwards.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using Электронная_Фармация.Classes;

namespace Электронная_Фармация.Forms
{
    /// <summary>
    /// Форма-заставка. Проверяет наличие SQLite-базы и создаёт все таблицы
    /// проекта, если их нет, после чего закрывается.
    /// </summary>
    public partial class FCheckDatabaseIntegrary : Form
    {
        private readonly string currentDirectoryPath = Directory.GetCurrentDirectory();

        public FCheckDatabaseIntegrary()
        {
            // Builds the two labels and subscribes FCheckDatabaseIntegrary_Load to Load, which is
            // what starts all of the checks below.
            InitializeComponent();
        }

        /// <summary>
        /// The file must exist before checkTablesExists opens its connection, which is why the two
        /// calls run in this order. Errors in the schema work are caught inside checkTablesExists,
        /// so Close is still reached in that case. Errors from creating the folder or file are not
        /// caught in this form.
        /// </summary>
        private void FCheckDatabaseIntegrary_Load(object sender, EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            checkDatabaseWasExists();
            checkTablesExists();
            Close();
        }

        /// <summary>
        /// Creates the folder and database file named by AppConfig.SqliteDbPath only when they are
        /// missing. A bare file name gives an empty directory name, so the folder step is skipped
        /// and the file is resolved against the process's working directory. An existing file is
        /// left untouched, whatever it contains.
        /// </summary>
        private void checkDatabaseWasExists()
        {
            string databasePath = AppConfig.SqliteDbPath;
            string databaseDir = Path.GetDirectoryName(databasePath);
            if (!string.IsNullOrEmpty(databaseDir) && !Directory.Exists(databaseDir))
            {
                Directory.CreateDirectory(databaseDir);
            }
            if (!File.Exists(databasePath))
            {
                // CreateFile writes a zero-length file, which SQLite opens as an empty database;
                // the tables are then created by checkTablesExists.
                SQLiteConnection.CreateFile(databasePath);
            }
        }

        private void checkTablesExists()
        {
            using (SQLiteConnection connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                try
                {
                    // Opening is inside the try, so a failure to open is also logged and shown
                    // rather than thrown out of Load.
                    connection.Open();
                    // Each definition uses create table if not exists, so it does nothing when the
                    // table already exists and never reshapes it; columns that came later are
                    // added by TryAddColumn further down. No foreign keys are declared: rows refer
                    // to one another through code or id columns, and keeping those consistent is
                    // left to the code that writes them.
                    string createSuppliers = @"
    create table if not exists [Suppliers] (
    [idSuppliers] integer primary key AUTOINCREMENT not null,
    [codeSuppliers] integer not null,
    [SuppliersName] nvarchar(128) not null,
    [SuppliersTelephone] nvarchar(64),
    [SuppliersEmail] nvarchar(128),
    [SuppliersAddress] nvarchar(256),
    [MinimalSumOfOrder] real,
    [OrdersPath] text
    )
    ";
                    string createConsignees = @"
    create table if not exists [Consignees] (
    [idConsignees] integer primary key AUTOINCREMENT not null,
    [codeConsignees] integer not null,
    [ConsigneesName] nvarchar(128) not null,
    [ConsigneesAddress] nvarchar(256) not null,
    [ConsigneesUseAsDefault] int(1) not null,
    [LocationId] nvarchar(64)
    )
";
                    string createInvoice = @"
    create table if not exists [Invoice] (
    [idInvoice] integer primary key AUTOINCREMENT not null,
    [InvoiceNumber] nvarchar(128) not null,
    [InvoiceDate] nvarchar(10) not null,
    [CodeSupplier] integer not null,
    [CodeConsignees] integer not null,
    [SumWithoutNDS] real,
    [SumWithNDS] real,
    [SumNDS] real
    )
";
                    string createInvoiceItem = @"
    create table if not exists [InvoiceItem] (
    [idInvoiceItem] integer primary key AUTOINCREMENT not null,
    [idGood] integer,
    [GoodCode] integer not null,
    [Good] nvarchar(256) not null,
    [ProducerName] nvarchar(256),
    [CountryName] nvarchar(256),
    [idInvoice] interger not null,
    [GoodsGount] integer not null,
    [PriceSupplierWithoutNDS] real,
    [PriceSupplierWithNDS] real,
    [PriceProducerWithoutNDS] real,
    [PriceProducerWithNDS] real,
    [NDS] integer,
    [JNVLS] int(1),
    [PriceReestr] real,
    [SumWithoutNDS] real,
    [SumWithNDS] real,
    [SumNDS] real,
    [Serial] nvarchar(24),
    [BestBefore] text,
    [Sertificate] nvarchar(128),
    [Marked] int(1) not null,
    [GTIN] nvarchar(14)
    )
";
                    string createGoods = @"
    create table if not exists [Goods] (
    [idGood] integer primary key AUTOINCREMENT not null,
    [GoodCode] integer not null,
    [GoodName] nvarchar(256) not null,
    [idProducer] integer not null,
    [JNVLS] int(1),
    [CurrentReestrPrice] real,
    [idGoodsGroup] integer,
    [idGoodsShortNameForSearch] integer
    )
";
                    string createProducers = @"
    create table if not exists [Producers] (
    [idProcuder] integer primary key AUTOINCREMENT not null,
    [ProducerCode] integer not null,
    [ProducerName] nvarchar(256) not null,
    [idCountry] integer not null
    )
";
                    string createCountries = @"
    create table if not exists [Countries] (
    [idCountry] integer primary key AUTOINCREMENT not null,
    [CountryCode] integer not null,
    [CountryName] nvarchar(256) not null
    )
";
                    string createReestrPriceHistory = @"
    create table if not exists [ReestrPriceHistoryForGoods] (
    [idReestrPriceHistory] integer primary key AUTOINCREMENT not null,
    [GoodCode] integer not null,
    [ReestrPriceDateCreate] text not null,
    [ReestrPrice] real not null,
    [ReestrPricePeriodFrom] text,
    [ReestrPricePeriodTo] text
    )
";
                    string createSuppliersPriceHistory = @"
    create table if not exists [SuppliersPriceHistoryForGoods] (
    [idSuppliersPriceHistoryForGoods] integer primary key AUTOINCREMENT not null,
    [GoodsCode] integer not null,
    [PriceDate] text not null,
    [MinPriceForGood] real,
    [AvgPriceForGood] real,
    [MaxPriceForGood] real
    )
";
                    string createGoodsGroup = @"
    create table if not exists [GoodsGroup] (
    [idGoodsGroup] integer primary key AUTOINCREMENT not null,
    [GoodsGroupCode] integer not null,
    [GoodsGroupName] nvarchar(256) not null
    )
";
                    string createGoodsShortName = @"
    create table if not exists [GoodsShortNameForSearch] (
    [idGoodsShortNameForSearch] integer primary key AUTOINCREMENT not null,
    [GoodsShortNameForSearchCode] integer not null,
    [GoodsShortNameForSearchCodeName] nvarchar(255) not null
    )
";
                    string createPriceListFromSuppliers = @"
    create table if not exists [PriceListFromSuppliers] (
    [idPriceListSuppliers] integer primary key AUTOINCREMENT not null,
    [ConsigneesCode] integer not null,
    [CodeSuppliers] integer not null,
    [PriceListDate] datetime
    )
";
                    // DrugName uses COLLATE NOCASE, so comparisons and ORDER BY on it ignore
                    // letter case, though SQLite's built-in NOCASE folds only ASCII letters. Price
                    // and the order sums are stored as text, not as numbers.
                    string createPriceList = @"
create table if not exists [PriceList] (
[guid_es] nvarchar(36) not null,
[es_code] integer not null,
[supplier_id] nvarchar(36) not null,
[DrugName] nvarchar(256) not null COLLATE NOCASE,
[SupplierName] nvarchar(256) not null,
[Price] nvarchar(32),
[Quantity] integer,
[ExpiryPeriod] nvarchar(64),
[Description] text,
[Zakaz] nvarchar(64),
[SummaZakaza] nvarchar(64),
[id_PriceList_Item] integer primary key AUTOINCREMENT not null,
[supplier_price_id] nvarchar(36)
)
";
                    string createOrders = @"
create table if not exists [Orders] (
[Id_Order] integer primary key AUTOINCREMENT not null,
[OrderNumber] nvarchar(36) not null,
[OrderDate] nvarchar(10) not null,
[Id_Supplier] nvarchar(36) not null,
[SupplierName] nvarchar(256) not null,
[OrderedCountItems] integer,
[SummaZakaza] nvarchar(32),
[OrderState] nvarchar(32),
[Comment] nvarchar(1024),
[ConsigneeName] nvarchar(128),
[RemoteOrderId] nvarchar(36)
)
";
                    string createOrderItems = @"
create table if not exists [OrderItems] (
[Id_Order_Item] integer primary key AUTOINCREMENT not null,
[Id_Order] integer not null,
[guid_es] nvarchar(36),
[es_code] integer,
[DrugName] nvarchar(256) not null COLLATE NOCASE,
[Price] nvarchar(32),
[Zakaz] integer,
[SummaZakaza] nvarchar(32),
[ExpiryPeriod] nvarchar(64),
[RefuseItemsCount] integer,
[supplier_price_id] nvarchar(36)
)
";
                    // The composite key allows one row per consignee and price-list item, so the
                    // same id_PriceList_Item can appear once for each ConsigneeName. The migration
                    // check below tests for exactly this layout.
                    string createTempOrderItems = @"
    create table if not exists [TempOrderItems] (
    [ConsigneeName] nvarchar(128) not null,
    [guid_es] nvarchar(36) not null,
[es_code] integer not null,
[supplier_id] nvarchar(36) not null,
[DrugName] nvarchar(256) not null COLLATE NOCASE,
[SupplierName] nvarchar(256) not null,
[Price] nvarchar(32),
[Quantity] integer,
[ExpiryPeriod] nvarchar(64),
[Description] text,
[Zakaz] real,
[SummaZakaza] nvarchar(64),
    [id_PriceList_Item] integer not null,
    [supplier_price_id] nvarchar(36),
    primary key ([ConsigneeName], [id_PriceList_Item])
    )
";

                    // One command object is reused and only CommandText changes between
                    // statements. The tables are created in the listed order, and the first
                    // failure skips the rest and jumps to the catch block.
                    SQLiteCommand command = connection.CreateCommand();
                    command.CommandText = createSuppliers;
                    command.ExecuteNonQuery();
                    command.CommandText = createConsignees;
                    command.ExecuteNonQuery();
                    command.CommandText = createInvoice;
                    command.ExecuteNonQuery();
                    command.CommandText = createInvoiceItem;
                    command.ExecuteNonQuery();
                    command.CommandText = createGoods;
                    command.ExecuteNonQuery();
                    command.CommandText = createGoods;
                    command.ExecuteNonQuery();
                    command.CommandText = createProducers;
                    command.ExecuteNonQuery();
                    command.CommandText = createCountries;
                    command.ExecuteNonQuery();
                    command.CommandText = createReestrPriceHistory;
                    command.ExecuteNonQuery();
                    command.CommandText = createSuppliersPriceHistory;
                    command.ExecuteNonQuery();
                    command.CommandText = createGoodsGroup;
                    command.ExecuteNonQuery();
                    command.CommandText = createGoodsShortName;
                    command.ExecuteNonQuery();
                    command.CommandText = createPriceListFromSuppliers;
                    command.ExecuteNonQuery();
                    command.CommandText = createPriceList;
                    command.ExecuteNonQuery();
                    command.CommandText = createOrders;
                    command.ExecuteNonQuery();
                    command.CommandText = createOrderItems;
                    command.ExecuteNonQuery();
                    command.CommandText = createTempOrderItems;
                    command.ExecuteNonQuery();

                    // Миграция TempOrderItems: если колонка ConsigneeName
                    // отсутствует ИЛИ id_PriceList_Item не второй в ключе
                    // (ConsigneeName, id_PriceList_Item) —
                    // пересоздаём таблицу, перенося данные с получателем
                    // по умолчанию.
                    bool hasConsigneeNameColumn = false;
                    bool hasIdPriceListPk = false;
                    using (SQLiteCommand infoCommand = new SQLiteCommand("PRAGMA table_info([TempOrderItems]);", connection))
                    using (SQLiteDataReader infoReader = infoCommand.ExecuteReader())
                    {
                        while (infoReader.Read())
                        {
                            string columnName = infoReader["name"]?.ToString();
                            int columnPkPosition = 0;
                            try
                            {
                                // Any pk value that cannot be converted, such as a database null,
                                // counts as not part of the key.
                                columnPkPosition = Convert.ToInt32(infoReader["pk"]);
                            }
                            catch
                            {
                                columnPkPosition = 0;
                            }
                            if (string.Equals(columnName, "ConsigneeName", StringComparison.OrdinalIgnoreCase))
                            {
                                hasConsigneeNameColumn = true;
                            }
                            if (string.Equals(columnName, "id_PriceList_Item", StringComparison.OrdinalIgnoreCase)
                                && columnPkPosition == 2)
                            {
                                hasIdPriceListPk = true;
                            }
                        }
                    }
                    // A table created by the statement above already passes both checks, so this
                    // branch runs only for a TempOrderItems table that existed before with a
                    // different layout.
                    if (!hasConsigneeNameColumn || !hasIdPriceListPk)
                    {
                        string defaultConsignee;
                        // Takes the name of one consignee marked as default. ifnull turns an empty
                        // result into an empty string, so the copied rows then get an empty
                        // ConsigneeName, which still satisfies not null. When several consignees
                        // are marked as default, LIMIT 1 takes whichever row SQLite returns first.
                        using (SQLiteCommand defaultConsigneeCommand = new SQLiteCommand(
                            "SELECT ifnull((SELECT ConsigneesName\n" +
                            "                                               FROM Consignees\n" +
                            "                                               WHERE ConsigneesUseAsDefault = 1\n" +
                            "                                               LIMIT 1), '')", connection))
                        {
                            defaultConsignee = defaultConsigneeCommand.ExecuteScalar()?.ToString() ?? string.Empty;
                        }

                        // Create, copy, drop and rename run in one transaction. Either the rebuilt
                        // table replaces the old one, or, if any step throws, disposing the
                        // uncommitted transaction rolls all four back. In that case the old table
                        // stays as it was, and the exception then reaches the catch block.
                        using (SQLiteTransaction migrationTransaction = connection.BeginTransaction())
                        {
                            using (SQLiteCommand migrationCommand = new SQLiteCommand(connection))
                            {
                                // Setting Transaction ties every statement run through this
                                // command to the migration transaction.
                                migrationCommand.Transaction = migrationTransaction;
                                migrationCommand.CommandText = @"
CREATE TABLE IF NOT EXISTS [TempOrderItems_new] (
    [ConsigneeName] nvarchar(128) not null,
    [guid_es] nvarchar(36) not null,
    [es_code] integer not null,
    [supplier_id] nvarchar(36) not null,
    [DrugName] nvarchar(256) not null COLLATE NOCASE,
    [SupplierName] nvarchar(256) not null,
    [Price] nvarchar(32),
    [Quantity] integer,
    [ExpiryPeriod] nvarchar(64),
    [Description] text,
    [Zakaz] real,
    [SummaZakaza] nvarchar(64),
    [id_PriceList_Item] integer not null,
    [supplier_price_id] nvarchar(36),
    primary key ([ConsigneeName], [id_PriceList_Item])
);";
                                migrationCommand.ExecuteNonQuery();

                                migrationCommand.Parameters.Clear();
                                // The consignee name is bound as a parameter and trimmed, so
                                // spaces around the stored name are not copied.
                                migrationCommand.Parameters.AddWithValue("@defaultConsignee", defaultConsignee.Trim());
                                // Every copied row gets the same consignee, so the insert succeeds
                                // only if id_PriceList_Item values are distinct in the old table;
                                // a repeat would break the new composite key and roll the
                                // migration back. The select names each column, so the old table
                                // must have all of them.
                                migrationCommand.CommandText = @"
INSERT INTO [TempOrderItems_new] (
    [ConsigneeName],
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
    [id_PriceList_Item],
    [supplier_price_id]
)
SELECT
    @defaultConsignee,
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
    [id_PriceList_Item],
    [supplier_price_id]
FROM [TempOrderItems];";
                                migrationCommand.ExecuteNonQuery();

                                // Parameters are cleared because the remaining statements take
                                // none.
                                migrationCommand.Parameters.Clear();
                                // The old table is dropped before the rename because the target
                                // name must be free for the rename to succeed.
                                migrationCommand.CommandText = "DROP TABLE [TempOrderItems];";
                                migrationCommand.ExecuteNonQuery();

                                migrationCommand.CommandText = "ALTER TABLE [TempOrderItems_new] RENAME TO [TempOrderItems];";
                                migrationCommand.ExecuteNonQuery();
                            }
                            migrationTransaction.Commit();
                        }
                    }

                    // Колонка LocationId в Consignees.
                    TryAddColumn(connection, "Consignees", "LocationId", "nvarchar(64)");

                    // Удалить тестовые места доставки, созданные при ручном
                    // тестировании.
                    using (SQLiteCommand cleanup = new SQLiteCommand(
                        "DELETE FROM Consignees\n" +
                        "                          WHERE ConsigneesName LIKE 'Тестовая аптека%'" +
                        "\n                             OR ConsigneesAddress LIKE 'Тестовый адрес%';", connection))
                    {
                        // This delete runs on every start, not once. It matches by prefix with
                        // LIKE, so any consignee whose name or address begins with these phrases
                        // is removed, including ones entered later.
                        cleanup.ExecuteNonQuery();
                    }

                    TryAddColumn(connection, "Orders", "ConsigneeName", "nvarchar(128)");
                    TryAddColumn(connection, "Invoice", "SupplierName", "nvarchar(256)");
                    TryAddColumn(connection, "Invoice", "ConsigneesName", "nvarchar(128)");
                    TryAddColumn(connection, "Invoice", "InvoiceSum", "nvarchar(64)");
                    TryAddColumn(connection, "Invoice", "RefuseSum", "nvarchar(64)");
                    TryAddColumn(connection, "Invoice", "SourceOrderId", "integer");
                    TryAddColumn(connection, "Invoice", "SourceOrderNumber", "nvarchar(36)");
                    TryAddColumn(connection, "Invoice", "IsRequestedInvoice", "int(1)");
                    TryAddColumn(connection, "Orders", "RemoteOrderId", "nvarchar(36)");
                    TryAddColumn(connection, "PriceList", "TradeName", "nvarchar(256)");
                    TryAddColumn(connection, "PriceList", "Dosage", "nvarchar(128)");
                    TryAddColumn(connection, "PriceList", "MarkupPercent", "real");
                    TryAddColumn(connection, "Consignees", "ClientMarkupPercent", "real");

                    // Runs last, on the same open connection, once every column added above
                    // exists.
                    Classes.ConsigneeHelper.MigrateGlobalLocationIdIfNeeded(connection);
                }
                catch (Exception exception)
                {
                    try
                    {
                        // Writes one log file per calendar day and appends entries stamped to the
                        // millisecond. Each entry holds the full exception text with its stack
                        // trace, followed by a blank line.
                        string logsDir = AppConfig.LogsDirectory;
                        Directory.CreateDirectory(logsDir);
                        File.AppendAllText(Path.Combine(logsDir, $"db-integrity-err-{DateTime.Now:yyyy-MM-dd}.log"),
                            $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {exception}{Environment.NewLine}{Environment.NewLine}",
                            System.Text.Encoding.UTF8);
                    }
                    catch
                    {
                        // Лог – best effort.
                    }
                    // The dialog appears after the log write is attempted, whether or not that
                    // write succeeded, and it includes the full exception text. After the dialog
                    // returns, the Load handler goes on to Close.
                    UiDialogs.ShowError($"Возникла ошибка при проверке локальной базы на целостность.\n{exception}",
                        owner: this,
                        title: "Ошибка целостности");
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        private static void TryAddColumn(SQLiteConnection connection, string tableName, string columnName, string columnType)
        {
            using (SQLiteCommand check = new SQLiteCommand($"PRAGMA table_info([{tableName}])", connection))
            using (SQLiteDataReader reader = check.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (string.Equals(reader["name"].ToString(), columnName, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }
            }
            // The using block above closes the reader before the ALTER runs on the same
            // connection.
            using (SQLiteCommand add = new SQLiteCommand(
                $"ALTER TABLE [{tableName}] ADD COLUMN [{columnName}] {columnType}", connection))
            {
                add.ExecuteNonQuery();
            }
        }
    }
}
