/*
 * Tests run the pharmacy (consignee) workflows end to end. The integrity form, sign-in and main
 * window come first. Then a button click opens a modal dialog, which the handler given to OnModal
 * drives while it is open. Values seen inside the dialog are kept in locals and asserted only
 * after the click returns. Setup and checks read and write the Consignees, TempOrderItems and
 * PriceList tables directly through Scalar and Execute.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация.Forms;
using Электронная_Фармация.HelpForms;
using Электронная_Фармация.UserControls;

namespace ElectronicPharmacy.Tests
{
    public class ConsigneesTests : TestProfile
    {
        private const string Mira = "Аптека на Мира, пр. Мира, 15";

        [Fact]
        public void ThePharmaciesArePulledFilteredEditedAndTheSavedOneOpensInTheMainWindow() => OnUiThread(() =>
        {
            Show(new FCheckDatabaseIntegrary());
            SignIn();
            var main = Show(new Электронная_Фармация.ElectroPharmacy());
            object[] filtered = null;
            long madeDefault = 0;
            OnModal(window =>
            {
                // Any other modal window is ignored, so only the consignees dialog opened by
                // btnConsignees is driven.
                if (!(window is FConsignees))
                    return;
                var grid = Find<DataGridView>(window, "dgvConsignees");
                // The search starts only once the grid holds two pharmacies.
                WaitFor(() => grid.Rows.Count == 2);
                var search = Find<TextBox>(window, "txtInteractiveShowMeConsignees");
                // «[*%» holds characters that act as brackets or wildcards in row filters and LIKE
                // patterns. The «Мира» search below is reached only if this one returns without
                // throwing.
                search.Text = "[*%";
                Raise(search, "OnKeyPress", new KeyPressEventArgs((char)Keys.Enter));
                search.Text = "Мира";
                Raise(search, "OnKeyPress", new KeyPressEventArgs((char)Keys.Enter));
                filtered = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Наименование"].Value).ToArray();

                grid.CurrentCell = grid.Rows[0].Cells["Наименование"];
                Find<Button>(window, "btnSetDefault").PerformClick();
                // This is read before Save is clicked, so btnSetDefault alone must have written
                // the default flag to Consignees.
                madeDefault = System.Convert.ToInt64(Scalar($"SELECT ConsigneesUseAsDefault FROM Consignees WHERE ConsigneesName = '{Mira}'"));
                ((DataTable)grid.DataSource).Rows[0]["Адрес"] = "пр. Мира, 15, вход со двора";
                // The address was changed only in the grid's DataTable, and Save must write it to
                // Consignees, as checked below.
                Find<Button>(window, "btnSave").PerformClick();
            });

            Find<Button>(main, "btnConsignees").PerformClick();

            Assert.Equal(new object[] { Mira }, filtered);
            Assert.Equal(1L, madeDefault);
            Assert.Equal("пр. Мира, 15, вход со двора", Scalar($"SELECT ConsigneesAddress FROM Consignees WHERE ConsigneesName = '{Mira}'"));
            // Once the dialog closes, the main window's price list belongs to the pharmacy that
            // was saved, and the price list tab is the one shown.
            Assert.Equal(Mira, All<UCPriceList>(main).Single().ConsigneeName);
            Assert.Equal("tabPriceList", Find<TabControl>(main, "tabMain").SelectedTab.Name);
        });

        [Fact]
        public void DownloadedPricesShowAndTheChosenPharmacyGetsItsOwnPriceListAndCart() => OnUiThread(() =>
        {
            Show(new FCheckDatabaseIntegrary());
            SignIn();
            OnModal(form =>
            {
                if (form is HF_DownloadDataFromServer)
                {
                    // The download dialog is closed only after btnCloseThis becomes enabled.
                    WaitFor(() => Find<Button>(form, "btnCloseThis").Enabled);
                    form.Close();
                }
                else if (form is HFConsignees)
                {
                    var grid = Find<DataGridView>(form, "dgvConsignees");
                    // The row is matched with the apostrophes added by the rename below. This
                    // handler runs only when btnChooseConsignee is clicked, which happens after
                    // that rename.
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == Mira + " 'А'").Cells[0];
                    Find<Button>(form, "btnConfirmConsignee").PerformClick();
                }
            });
            var main = Show(new Электронная_Фармация.ElectroPharmacy());

            Find<Button>(main, "btnDownloadPrices").PerformClick();
            Assert.Equal(7L, Scalar("SELECT COUNT(*) FROM PriceList"));
            // A pharmacy's name may hold an apostrophe.
            Execute($"UPDATE Consignees SET ConsigneesName = '{Mira} ''А''' WHERE ConsigneesName = '{Mira}'");
            // The cart line is written for the renamed pharmacy. Its quotes are doubled for SQL,
            // so the stored name is «Мира 'А'» with real apostrophes.
            Execute("INSERT INTO TempOrderItems (ConsigneeName, guid_es, es_code, supplier_id, DrugName, SupplierName, Price, Zakaz, SummaZakaza, id_PriceList_Item, supplier_price_id) " +
                    $"VALUES ('{Mira} ''А''', 'es-ibuprofen', 1005, 's-3', 'Ибупрофен таб. 400мг №20', 'МедЛайн', '95', 2, '190', 1, 'sp-6')");

            Find<Button>(main, "btnChooseConsignee").PerformClick();

            var priceList = All<UCPriceList>(main).Single();
            Assert.Equal(Mira + " 'А'", priceList.ConsigneeName);
            // Choosing the pharmacy carries its cart quantity of 2 for item 1 into PriceList's
            // Zakaz.
            Assert.Equal(2.0, System.Convert.ToDouble(Scalar("SELECT Zakaz FROM PriceList WHERE id_PriceList_Item = 1")));
            var names = Find<DataGridView>(priceList, "dgvBrowseNames").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
            Assert.Equal(new[] { "Аспирин", "Ибупрофен", "Нурофен", "Парацетамол" }, names);
            // A cart tab appears for МедЛайн, the supplier of the inserted line.
            Assert.Contains("МедЛайн", Find<TabControl>(priceList, "tabOrderItems").TabPages.Cast<TabPage>().Select(p => p.Text));
        });
    }
}
