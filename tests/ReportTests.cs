/*
 * Checks the reports control, UCReports. Two buyer orders are placed on the test server through
 * ApiClient, then the control loads them, groups them by supplier and, from the button whose text
 * contains "Сформировать ИИ", saves Отчёт.docx in MyDocuments. The control sits in a plain Form so
 * Show can run it on the UI thread.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация.Classes;
using Электронная_Фармация.UserControls;

namespace ElectronicPharmacy.Tests
{
    public class ReportTests : TestProfile
    {
        [Fact]
        public void TheReportsTabGroupsTheServersOrderLinesAndSavesTheReportServicesFile() => OnUiThread(() =>
        {
            SignIn("zdorovie", "zdorovie123");
            var client = new ApiClient();
            // The token that SignIn saved is given to a separate client that places the orders.
            client.SetToken(Электронная_Фармация.Properties.Settings.Default.stringToken);
            foreach (string sign in new[] { "EX-0000101", "EX-0000102" })
            {
                var request = new BuyerOrderRequest { LocationId = "loc-201", GlobalSign = sign };
                request.Items.Add(new BuyerOrderItem { SupplierPriceId = "sp-7", Qty = 2 });
                request.Items.Add(new BuyerOrderItem { SupplierPriceId = "sp-3", Qty = 1 });
                // Task.Run starts the call outside the UI thread's synchronization context, so
                // Wait cannot block a continuation that would be posted back to this thread.
                Task.Run(() => client.CreateBuyerOrderAsync(request)).Wait();
            }
            var reports = new UCReports { Dock = DockStyle.Fill };
            var host = Show(new Form { Width = 1000, Height = 600, Controls = { reports } });
            var grid = All<DataGridView>(reports).Single();

            ButtonWithText(reports, "Сформировать").PerformClick();
            // Loading is asynchronous, so the wait ends once the grid holds two rows.
            WaitFor(() => grid.Rows.Count == 2);
            All<ComboBox>(reports).First(c => c.Items.Contains("По поставщикам")).SelectedItem = "По поставщикам";
            var bySupplier = (DataTable)grid.DataSource;
            // The supplier rows are expected in the order ФармТорг, then МедЛайн.
            Assert.Equal(new[] { "ФармТорг", "МедЛайн" }, bySupplier.Rows.Cast<DataRow>().Select(r => (string)r["Поставщик"]));
            // The values are compared as boxed int and decimal, so the DataTable columns must keep
            // those types for Equals to match.
            Assert.Equal(2, bySupplier.Rows[1]["Заказов"]);
            Assert.Equal(168m, bySupplier.Rows[1]["Сумма"]);

            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Отчёт.docx");
            // The old file is removed first, so File.Exists turns true only for the file this run
            // writes.
            File.Delete(file);
            All<TextBox>(reports).Single().Text = "заказы по поставщикам";
            All<Button>(reports).Single(b => b.Text.Contains("Сформировать ИИ")).PerformClick();
            WaitFor(() => File.Exists(file));
            // A .docx file is a zip archive whose body text is stored in word/document.xml.
            using (var zip = System.IO.Compression.ZipFile.OpenRead(file))
            using (var reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
                Assert.Contains("EX-0000102", reader.ReadToEnd());
        });
    }
}
