/*
 * Tests drive the price list control the way a user would, with key presses and clicks passed
 * through TestProfile helpers. After each step they check the cart tabs and the TempOrderItems,
 * PriceList, Orders and OrderItems tables. Every test starts from OpenAspirinOffers, so typed
 * quantities go to the «Аспирин 500 мг» offers of the pharmacy named in Lenina. Later steps rely
 * on the cart that earlier steps left behind.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация.UserControls;

namespace ElectronicPharmacy.Tests
{
    public class CartTests : TestProfile
    {
        private const string Lenina = "Аптека на Ленина, ул. Ленина, 1";

        /// <summary>Opens the default pharmacy's price list and the offers of «Аспирин 500 мг», as a user clicks them.</summary>
        private UCPriceList OpenAspirinOffers()
        {
            DownloadPrices();
            var main = Show(new Электронная_Фармация.ElectroPharmacy());
            var priceList = All<UCPriceList>(main).Single();
            var names = Find<DataGridView>(priceList, "dgvBrowseNames");
            names.CurrentCell = names.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "Аспирин").Cells[0];
            var dosages = Find<DataGridView>(priceList, "dgvBrowseMg");
            int row = dosages.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["МГ"].Value == "500 мг").Index;
            // Raise gets the name of the grid's protected OnCellClick method, column 0 and the row
            // that was found, in place of a mouse click on the «500 мг» dosage.
            Raise(dosages, "OnCellClick", new DataGridViewCellEventArgs(0, row));
            return priceList;
        }

        private static void Type(UCPriceList priceList, string keys)
        {
            // Each character is sent to dgvPriceList as a separate key press, so "99" is two
            // presses and "." is one.
            foreach (char key in keys)
                Raise(Find<DataGridView>(priceList, "dgvPriceList"), "OnKeyPress", new KeyPressEventArgs(key));
        }

        private static DataGridView CartTab(UCPriceList priceList, string tab)
        {
            var tabs = Find<TabControl>(priceList, "tabOrderItems");
            // Click hits the header rectangle of the named tab page. The control it returns must
            // be the tab control itself, so the test fails if anything covers the tab headers.
            Assert.Same(tabs, Click(tabs, tabs.GetTabRect(tabs.TabPages.IndexOf(tabs.TabPages.Cast<TabPage>().Single(p => p.Text == tab)))));
            Assert.Equal(tab, tabs.SelectedTab.Text);
            return Find<DataGridView>(tabs.SelectedTab, "dgvCartItems");
        }

        [Fact]
        public void AQuantityTypedIntoAnOfferLandsInTheCartTabOverStockAsksAndDotRemoves() => OnUiThread(() =>
        {
            var priceList = OpenAspirinOffers();
            // Every message box shown from here on is answered «Да», and questions collects their
            // texts for the over-stock check below.
            var questions = AnswerMessageBoxes("Да");

            var emptyCart = Find<TabControl>(priceList, "tabOrderItems").TabPages[0];
            Type(priceList, "3");
            // The first tab page that was there before any quantity was typed is disposed. The
            // cart then lives on a tab titled with the offer's supplier, «ФармТорг».
            Assert.True(emptyCart.IsDisposed);
            var cart = CartTab(priceList, "ФармТорг");
            Assert.Equal("3", Convert.ToString(cart.Rows.Cast<DataGridViewRow>().Single().Cells["Заказано"].Value));
            // The sum is compared to 2 decimal places, the precision argument of Assert.Equal for
            // doubles.
            Assert.Equal(361.5, Convert.ToDouble(Scalar($"SELECT SummaZakaza FROM TempOrderItems WHERE ConsigneeName = '{Lenina}'")), 2);

            Type(priceList, "99");
            // The test waits until exactly one question has been caught. It expects that question
            // to name the 40 units available, and expects the «Да» answer to leave 40 in the cart.
            WaitFor(() => questions.Count == 1);
            Assert.Contains("доступно только 40", questions[0]);
            Assert.Equal(40.0, Convert.ToDouble(Scalar("SELECT Zakaz FROM TempOrderItems")));

            Type(priceList, ".");
            // «.» removes the line: the cart table is empty and the offer's Zakaz in PriceList is
            // reset to NULL, not to zero.
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM TempOrderItems"));
            Assert.Equal(DBNull.Value, Scalar("SELECT Zakaz FROM PriceList WHERE supplier_price_id = 'sp-1'"));
        });

        [Fact]
        public void FormingMakesOneNewOrderPerSupplierAndEmptiesOnlyThisPharmacysCart() => OnUiThread(() =>
        {
            var priceList = OpenAspirinOffers();
            // Three units go on the first offer. The selection then moves to the second offer row,
            // which gets two, so the cart holds lines from two suppliers.
            Type(priceList, "3");
            var offers = Find<DataGridView>(priceList, "dgvPriceList");
            offers.ClearSelection();
            offers.Rows[1].Selected = true;
            Type(priceList, "2");
            // A cart line for another pharmacy is written straight into the table, and forming
            // this pharmacy's orders must leave that line alone.
            Execute("INSERT INTO TempOrderItems (ConsigneeName, guid_es, es_code, supplier_id, DrugName, SupplierName, Price, Zakaz, SummaZakaza, id_PriceList_Item, supplier_price_id) " +
                    "VALUES ('Аптека на Мира, пр. Мира, 15', 'g', 1, 's-3', 'Ибупрофен', 'МедЛайн', '95', 1, '95', 999, 'sp-6')");

            Assert.Equal(2, CartTab(priceList, "Корзина").Rows.Count);
            ButtonWithText(Find<TabControl>(priceList, "tabOrderItems").SelectedTab, "Сформировать заказ").PerformClick();

            // LIKE 'EX-_______' needs exactly seven characters after «EX-», one for each
            // underscore.
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM Orders WHERE OrderState = 'НОВЫЙ' AND OrderNumber LIKE 'EX-_______' AND ConsigneeName = '" + Lenina + "'"));
            // Two distinct numbers in the whole table mean that each supplier's order got its own
            // number.
            Assert.Equal(2L, Scalar("SELECT COUNT(DISTINCT OrderNumber) FROM Orders"));
            Assert.Equal(230.0, Convert.ToDouble(Scalar("SELECT CAST(SummaZakaza AS REAL) FROM Orders WHERE SupplierName = 'ЗдравСнаб'")));
            Assert.Equal("sp-4", Scalar("SELECT oi.supplier_price_id FROM OrderItems oi JOIN Orders o ON o.Id_Order = oi.Id_Order WHERE o.SupplierName = 'ЗдравСнаб'"));
            // The one line left is the other pharmacy's, and no PriceList row still holds a typed
            // quantity.
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM TempOrderItems"));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM PriceList WHERE Zakaz IS NOT NULL AND Zakaz <> ''"));
            Assert.Equal(1, Find<TabControl>(priceList, "tabOrderItems").TabCount);
        });
    }
}
