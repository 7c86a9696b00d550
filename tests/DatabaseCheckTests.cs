/*
 * Checks that showing FCheckDatabaseIntegrary builds the database. On a fresh profile it must
 * create every table and column listed here. An old-shaped TempOrderItems cart must be rebuilt
 * with ConsigneeName filled from the default pharmacy. Each test runs on the shared UI thread
 * through OnUiThread and starts from the empty data folder that TestProfile sets for it, so the
 * first Show builds the database from nothing.
 */
using System;
using Xunit;
using Электронная_Фармация.Forms;

namespace ElectronicPharmacy.Tests
{
    public class DatabaseCheckTests : TestProfile
    {
        [Fact]
        public void FreshProfileGetsEveryTableAndColumnTheCodeUses() => OnUiThread(() =>
        {
            // The queries below expect the schema to exist once Show returns, since Show runs the
            // form's Load and pumps its first messages.
            Show(new FCheckDatabaseIntegrary());

            foreach (string table in new[] { "Suppliers", "Consignees", "Invoice", "InvoiceItem", "PriceList", "Orders", "OrderItems", "TempOrderItems" })
                Assert.Equal(1L, Scalar($"SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='{table}'"));
            foreach (string column in new[] { "Orders.RemoteOrderId", "Consignees.LocationId", "Invoice.SourceOrderId", "PriceList.Dosage", "Consignees.ClientMarkupPercent" })
            {
                string[] parts = column.Split('.');
                Assert.Equal(1L, Scalar($"SELECT COUNT(*) FROM pragma_table_info('{parts[0]}') WHERE name='{parts[1]}'"));
            }
        });

        [Fact]
        public void OldCartWithoutConsigneeIsRebuiltKeepingItsRowsUnderTheDefaultPharmacy() => OnUiThread(() =>
        {
            Show(new FCheckDatabaseIntegrary());
            // Replaces the cart with a shape that has no ConsigneeName column and one row with
            // id_PriceList_Item 7. It also adds a pharmacy marked ConsigneesUseAsDefault = 1, so
            // the next check has a row to migrate and a default name to give it.
            Execute("DROP TABLE TempOrderItems;" +
                    "CREATE TABLE TempOrderItems (guid_es nvarchar(36) not null, es_code integer not null, supplier_id nvarchar(36) not null, " +
                    "DrugName nvarchar(256) not null, SupplierName nvarchar(256) not null, Price nvarchar(32), Quantity integer, ExpiryPeriod nvarchar(64), " +
                    "Description text, Zakaz real, SummaZakaza nvarchar(64), id_PriceList_Item integer not null, supplier_price_id nvarchar(36));" +
                    "INSERT INTO TempOrderItems VALUES ('g1', 1, 's1', 'Аспирин', 'Поставщик', '10', 5, '', '', 2, '20', 7, 'p1');" +
                    "INSERT INTO Consignees (codeConsignees, ConsigneesName, ConsigneesAddress, ConsigneesUseAsDefault) VALUES (1, 'Аптека №1', 'ул. Ленина, 1', 1);");

            Show(new FCheckDatabaseIntegrary());

            Assert.Equal("Аптека №1", Scalar("SELECT ConsigneeName FROM TempOrderItems WHERE id_PriceList_Item = 7"));
            Assert.Equal(1L, Scalar("SELECT pk FROM pragma_table_info('TempOrderItems') WHERE name = 'ConsigneeName'"));

            // A later start leaves the migrated cart and its pharmacies as they are.
            Execute("UPDATE TempOrderItems SET ConsigneeName = 'Аптека №2'");
            Show(new FCheckDatabaseIntegrary());
            Assert.Equal("Аптека №2", Scalar("SELECT ConsigneeName FROM TempOrderItems WHERE id_PriceList_Item = 7"));
        });
    }
}
