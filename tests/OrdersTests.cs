/*
 * Drives the orders control, FOrders, against orders inserted straight into SQLite. It covers
 * sending an order to the server, opening and exporting the invoice made from it, refusing a
 * pharmacy with no Location ID, and filtering, commenting and deleting orders. NewOrder writes an
 * Orders row with one OrderItems line, and SelectOrder picks that row in DGVOrders by its id, so
 * each step acts on a known order. Waits go through WaitFor, which pumps messages so the form's
 * asynchronous handlers can finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация.Classes;
using Электронная_Фармация.UserControls;

namespace ElectronicPharmacy.Tests
{
    public class OrdersTests : TestProfile
    {
        /// <summary>
        /// Consignee name written into the orders made with it, so they belong to the same
        /// pharmacy.
        /// </summary>
        private const string Lenina = "Аптека на Ленина, ул. Ленина, 1";

        /// <summary>
        /// Returns the new Id_Order read as MAX(Id_Order) right after the insert, which is the new
        /// row because test parallelization is disabled and nothing inserts in between. The one
        /// item costs 4 × 45 = 180, matching the order's SummaZakaza of '180'.
        /// </summary>
        private static long NewOrder(string consignee, string number, string state = "НОВЫЙ")
        {
            Execute("INSERT INTO Orders (OrderNumber, OrderDate, Id_Supplier, SupplierName, OrderedCountItems, SummaZakaza, OrderState, ConsigneeName) " +
                    $"VALUES ('{number}', '{DateTime.Now:yyyy-MM-dd}', 's-2', 'ЗдравСнаб', 1, '180', '{state}', '{consignee}')");
            long id = (long)Scalar("SELECT MAX(Id_Order) FROM Orders");
            Execute("INSERT INTO OrderItems (Id_Order, guid_es, es_code, DrugName, Price, Zakaz, SummaZakaza, supplier_price_id) " +
                    $"VALUES ({id}, 'es-paracetamol', 1004, 'Парацетамол таб. 500мг №20', '45', 4, '180', 'sp-5')");
            return id;
        }

        private static void SelectOrder(FOrders orders, long id)
        {
            // The selection is cleared first so only the wanted row ends up selected; Single
            // throws if the id is missing from the grid or appears twice.
            var grid = Find<DataGridView>(orders, "DGVOrders");
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToInt64(r.Cells["ИД заказа"].Value) == id).Selected = true;
        }

        [Fact]
        public void ASentOrderBecomesSentAndItsInvoiceOpensFilteredOnItAndExports() => OnUiThread(() =>
        {
            // DownloadPrices runs the database check, signs in and loads the server's prices
            // before the order is sent.
            DownloadPrices();
            long id = NewOrder(Lenina, "EX-0000077");
            var main = Show(new Электронная_Фармация.ElectroPharmacy());
            var tabs = Find<TabControl>(main, "tabMain");
            tabs.SelectedTab = tabs.TabPages["tabOrders"];
            // Single fails if the main window holds no FOrders control or more than one.
            var orders = All<FOrders>(main).Single();

            SelectOrder(orders, id);
            Find<Button>(orders, "btnSendOrder").PerformClick();
            // Sending finishes asynchronously, so the state is polled until it reads ОТПРАВЛЕН;
            // WaitFor throws after 20 seconds.
            WaitFor(() => (string)Scalar($"SELECT OrderState FROM Orders WHERE Id_Order = {id}") == "ОТПРАВЛЕН");
            string remote = (string)Scalar($"SELECT RemoteOrderId FROM Orders WHERE Id_Order = {id}");
            // The server's order id kept in RemoteOrderId is later expected as the invoice's
            // SourceOrderId.
            Assert.False(string.IsNullOrEmpty(remote));

            SelectOrder(orders, id);
            // The first item of the grid's context menu switches to the invoices tab for the
            // selected order.
            Find<DataGridView>(orders, "DGVOrders").ContextMenuStrip.Items[0].PerformClick();
            WaitFor(() => tabs.SelectedTab.Name == "tabInvoices");
            // CAST AS TEXT lets the comparison with the string RemoteOrderId hold whatever type
            // the column stored.
            Assert.Equal(remote, Scalar("SELECT CAST(SourceOrderId AS TEXT) FROM Invoice WHERE InvoiceNumber = 'EX-0000077'"));
            var invoices = Find<DataGridView>(main, "dgvInvoice");
            // A single row shows the invoice grid is narrowed to this order's invoice.
            Assert.Equal(1, invoices.Rows.Count);
            Assert.Equal(Scalar($"SELECT OrderDate FROM Orders WHERE Id_Order = {id}"), invoices.Rows[0].Cells["Дата"].Value);

            // A new empty folder, so the one file found after the export is the one just written.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppConfig.SetInvoiceExportPath(folder);
            // Clicks the first row as the mouse would, and checks that the hit landed on the grid
            // itself rather than on a control lying over it.
            Assert.Same(invoices, Click(invoices, invoices.GetRowDisplayRectangle(0, false)));
            invoices.ContextMenuStrip.Items[0].PerformClick();
            // Single fails if the export wrote no file or more than one.
            string csv = File.ReadAllText(Directory.GetFiles(folder).Single());
            Assert.Contains("EX-0000077;", csv);
            Assert.Contains("Парацетамол таб. 500мг №20;", csv);

            // Once the user leaves the tab, the invoices of the period are listed again, not only this order's.
            Execute($"INSERT INTO Invoice (InvoiceNumber, InvoiceDate, CodeSupplier, CodeConsignees, InvoiceSum, SourceOrderId) VALUES ('EX-0000079', '{DateTime.Now:yyyy-MM-dd}', 0, 0, '95.00', 'other')");
            // Leaving through tab 0 and coming back to tab 2 must drop the order filter, so the
            // extra invoice inserted above is listed too.
            Click(tabs, tabs.GetTabRect(0));
            Click(tabs, tabs.GetTabRect(2));
            Assert.Equal(2, invoices.Rows.Count);
        });

        [Fact]
        public void AnOrderOfAPharmacyWithoutLocationIdIsRefusedAndStaysNew() => OnUiThread(() =>
        {
            // The database check runs first so the Consignees table exists for the insert below.
            Show(new Электронная_Фармация.Forms.FCheckDatabaseIntegrary());
            SignIn();
            // A default pharmacy with no LocationId value, which the send must refuse.
            Execute("INSERT INTO Consignees (codeConsignees, ConsigneesName, ConsigneesAddress, ConsigneesUseAsDefault) VALUES (9, 'Без ID', 'ул. Новая, 3', 1)");
            long id = NewOrder("Без ID", "EX-0000078");
            var orders = Show(new FOrders());

            SelectOrder(orders, id);
            Find<Button>(orders, "btnSendOrder").PerformClick();

            // The refusal shows up as a toast naming Location ID, and the order's state must still
            // read НОВЫЙ afterwards.
            WaitFor(() => Toasts().Any(t => t.Contains("Location ID")));
            Assert.Equal("НОВЫЙ", Scalar($"SELECT OrderState FROM Orders WHERE Id_Order = {id}"));
        });

        [Fact]
        public void OrdersAreFilteredCommentedAndOnlyNewOnesDeleted() => OnUiThread(() =>
        {
            Show(new Электронная_Фармация.Forms.FCheckDatabaseIntegrary());
            long fresh = NewOrder(Lenina, "EX-0000081");
            long sent = NewOrder(Lenina, "EX-0000082", "ОТПРАВЛЕН");
            var orders = Show(new FOrders());
            var grid = Find<DataGridView>(orders, "DGVOrders");
            // Both orders are listed before any filter is chosen.
            Assert.Equal(2, grid.Rows.Count);

            var status = Find<ComboBox>(orders, "comboOrderStatus");
            status.SelectedItem = "ОТПРАВЛЕН";
            // Setting SelectedItem in code does not raise SelectionChangeCommitted, which follows
            // only a user's choice, so its handler is raised by hand.
            Raise(status, "OnSelectionChangeCommitted", EventArgs.Empty);
            Assert.Equal("EX-0000082", grid.Rows.Cast<DataGridViewRow>().Single().Cells["Номер заказа"].Value);
            // Moving the start date back a day must keep today's sent order as the only row.
            Find<DateTimePicker>(orders, "dtpDateFrom").Value = DateTime.Today.AddDays(-1);
            Assert.Equal("EX-0000082", grid.Rows.Cast<DataGridViewRow>().Single().Cells["Номер заказа"].Value);

            OnModal(form =>
            {
                if (form is Электронная_Фармация.HelpForms.HF_Comment)
                {
                    var comment = Find<RichTextBox>(form, "rtxtComment");
                    TypeInto(comment, "Доставить до 10:00");
                    // A box that took no typing is cancelled, so the test fails on the comment instead of waiting on the warning.
                    Find<Button>(form, comment.Text.Length > 0 ? "btnAddComment" : "btnCancel").PerformClick();
                }
            });
            // Every message box from here on is answered Да and its text collected; only one box
            // is expected over both delete clicks.
            var questions = AnswerMessageBoxes("Да");
            // Going back to the first status entry lists the new order again so it can be
            // selected.
            status.SelectedIndex = 0;
            Raise(status, "OnSelectionChangeCommitted", EventArgs.Empty);
            SelectOrder(orders, fresh);
            Find<Button>(orders, "btnAddComment").PerformClick();
            Assert.Equal("Доставить до 10:00", Scalar($"SELECT Comment FROM Orders WHERE Id_Order = {fresh}"));

            SelectOrder(orders, sent);
            // The sent order is deleted first and must keep its row; the new one after it must be
            // removed.
            Find<Button>(orders, "btnDeleteOrder").PerformClick();
            SelectOrder(orders, fresh);
            Find<Button>(orders, "btnDeleteOrder").PerformClick();

            Assert.Single(questions);
            Assert.Equal(0L, Scalar($"SELECT COUNT(*) FROM Orders WHERE Id_Order = {fresh}"));
            Assert.Equal(1L, Scalar($"SELECT COUNT(*) FROM Orders WHERE Id_Order = {sent}"));
        });
    }
}
