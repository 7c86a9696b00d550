using System;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Elfisa.UI.Controls;
using Электронная_Фармация.Classes;
using Электронная_Фармация.Forms;
using Электронная_Фармация.HelpForms;
using Электронная_Фармация.UserControls;

namespace Электронная_Фармация
{
    /// <summary>
    /// Главное окно: прайс-лист активной аптеки, заказы, накладные и отчёты во вкладках,
    /// справочники и сервисные окна — кнопками панели.
    /// </summary>
    public class ElectroPharmacy : Form
    {
        private readonly ModernTabControl tabMain;
        private readonly TabPage tabPriceList;
        private readonly TabPage tabOrders;
        private readonly TabPage tabInvoices;
        private readonly UCInvoices _invoices;
        private UCPriceList _priceList;
        private FOrders _orders;

        public ElectroPharmacy()
        {
            Text = "Электронная Фармация";
            Name = "ElectroPharmacy";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(1280, 800);

            var toolbar = new FlowLayoutPanel { Name = "panelMainToolbar", Dock = DockStyle.Top, Height = 48, Padding = new Padding(6), Tag = "toolbar" };
            AddToolbarButton(toolbar, "btnChooseConsignee", "Аптека", (_, __) =>
            {
                using (var dialog = new HFConsignees { ParentForm = this })
                    dialog.ShowDialog(this);
            });
            AddToolbarButton(toolbar, "btnDownloadPrices", "Загрузить прайс", (_, __) =>
            {
                using (var dialog = new HF_DownloadDataFromServer { ActiveConsigneeName = _priceList?.ConsigneeName ?? string.Empty })
                    dialog.ShowDialog(this);
                _priceList?.RefreshFromDatabase();
            });
            AddToolbarButton(toolbar, "btnConsignees", "Грузополучатели", (_, __) =>
            {
                using (var dialog = new FConsignees())
                    if (dialog.ShowDialog(this) == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedConsigneeNameAfterSave))
                        showMePriceList(dialog.SelectedConsigneeNameAfterSave);
            });
            AddToolbarButton(toolbar, "btnRegistration", "Регистрация", (_, __) =>
            {
                using (var dialog = new HF_Registration())
                    dialog.ShowDialog(this);
            });
            AddToolbarButton(toolbar, "btnLocationId", "Location ID", (_, __) =>
            {
                if (HF_LocationId.PromptAndSave(this))
                    ConsigneeHelper.ApplyLocationIdToEmptyConsignees(AppConfig.LocationId);
            });
            AddToolbarButton(toolbar, "btnSqlDebug", "SQL-отладка", (_, __) =>
            {
                using (var dialog = new FDebug())
                    dialog.ShowDialog(this);
            });

            tabMain = new ModernTabControl { Name = "tabMain", Dock = DockStyle.Fill };
            tabPriceList = new TabPage("Прайс-лист") { Name = "tabPriceList" };
            tabOrders = new TabPage("Заказы") { Name = "tabOrders" };
            tabInvoices = new TabPage("Накладные") { Name = "tabInvoices" };
            var tabReports = new TabPage("Отчёты") { Name = "tabReports" };
            _invoices = new UCInvoices { Dock = DockStyle.Fill };
            tabInvoices.Controls.Add(_invoices);
            tabReports.Controls.Add(new UCReports { Dock = DockStyle.Fill });
            tabMain.TabPages.AddRange(new[] { tabPriceList, tabOrders, tabInvoices, tabReports });
            // The orders window is made anew each time its tab opens, so it lists the orders formed since.
            tabMain.SelectedIndexChanged += (_, __) =>
            {
                if (tabMain.SelectedTab == tabOrders)
                    ShowOrders();
            };
            // The order filter of OpenInvoicesTab holds only until the user leaves the invoices tab.
            tabMain.Deselected += (_, e) =>
            {
                if (e.TabPage == tabInvoices)
                    _invoices.SetSourceOrderFilter(null);
            };

            Controls.Add(tabMain);
            Controls.Add(toolbar);

            Load += (_, __) =>
            {
                UiThemeHelper.ApplyToControlTree(this);
                string consignee = ConsigneeHelper.GetDefaultConsigneeName();
                if (!string.IsNullOrWhiteSpace(consignee))
                    showMePriceList(consignee);
            };
        }

        /// <summary>Открывает прайс-лист выбранной аптеки с её корзиной.</summary>
        public void showMePriceList(string consigneeName)
        {
            ConsigneeHelper.SyncCartToPriceList(consigneeName);
            var priceList = new UCPriceList(consigneeName) { Dock = DockStyle.Fill };
            _priceList?.Dispose();
            tabPriceList.Controls.Clear();
            tabPriceList.Controls.Add(priceList);
            _priceList = priceList;
            tabPriceList.Text = "Прайс-лист: " + consigneeName;
            tabMain.SelectedTab = tabPriceList;
        }

        /// <summary>
        /// Показывает накладные, отобранные по заказу. Накладные с сервера хранят серверный
        /// ИД заказа (RemoteOrderId), а список заказов передаёт локальный Id_Order.
        /// </summary>
        public void OpenInvoicesTab(string orderId)
        {
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            using (var command = new SQLiteCommand("select ifnull([RemoteOrderId], [Id_Order]) from [Orders] where [Id_Order] = @id", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@id", orderId);
                orderId = Convert.ToString(command.ExecuteScalar() ?? orderId);
            }
            _invoices.SetSourceOrderFilter(orderId);
            tabMain.SelectedTab = tabInvoices;
        }

        private void ShowOrders()
        {
            var orders = new FOrders { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill };
            _orders?.Dispose();
            tabOrders.Controls.Add(orders);
            orders.Show();
            _orders = orders;
        }

        private static void AddToolbarButton(Control toolbar, string name, string text, EventHandler click)
        {
            var button = new ModernButton { Name = name, Text = text, AutoSize = true, Height = 34, TopNavMode = true };
            button.Click += click;
            toolbar.Controls.Add(button);
        }
    }
}
