using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Elfisa.UI.Controls;
using Электронная_Фармация.Classes;

namespace Электронная_Фармация.UserControls
{
    /// <summary>
    /// Вкладка корзины: строки TempOrderItems активной аптеки (на вкладке поставщика — только его,
    /// на вкладке «Корзина» — все) и формирование заказов по поставщикам.
    /// </summary>
    public class UCOrderItems : UserControl
    {
        private readonly string _supplierName;
        private readonly ModernDataGridView dgvCartItems;
        private readonly Label lblTotal;
        private readonly ModernButton btnCreateOrders;
        private readonly ModernButton btnRemoveItem;

        /// <summary>Прайс-лист, открывший вкладку; задаётся им сразу после создания.</summary>
        public new UCPriceList ParentForm { get; set; }

        public UCOrderItems(string supplierName)
        {
            _supplierName = supplierName ?? string.Empty;

            dgvCartItems = new ModernDataGridView
            {
                Name = "dgvCartItems",
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            var panelBottom = new Panel { Name = "panelCartBottom", Dock = DockStyle.Bottom, Height = 44, Tag = "status-footer" };
            lblTotal = new Label { Name = "lblTotal", AutoSize = true, Left = 8, Top = 13 };
            btnCreateOrders = new ModernButton { Name = "btnCreateOrders", Text = "Сформировать заказ", Width = 190, Height = 32, Top = 6, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnRemoveItem = new ModernButton { Name = "btnRemoveItem", Text = "Удалить позицию", Width = 160, Height = 32, Top = 6, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            panelBottom.Controls.AddRange(new Control[] { lblTotal, btnRemoveItem, btnCreateOrders });
            panelBottom.Layout += (_, __) =>
            {
                btnCreateOrders.Left = panelBottom.Width - btnCreateOrders.Width - 8;
                btnRemoveItem.Left = btnCreateOrders.Left - btnRemoveItem.Width - 8;
            };
            Controls.Add(dgvCartItems);
            Controls.Add(panelBottom);

            btnCreateOrders.Click += (_, __) => CreateOrders();
            btnRemoveItem.Click += (_, __) => RemoveSelectedItem();
            Load += (_, __) =>
            {
                UiThemeHelper.ApplyToControlTree(this);
                LoadCartItems();
            };
        }

        private string ConsigneeName => ParentForm?.ConsigneeName ?? string.Empty;

        private void LoadCartItems()
        {
            var table = new DataTable();
            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            using (var cmd = new SQLiteCommand(@"
select [id_PriceList_Item], [DrugName] as [Наименование], [SupplierName] as [Поставщик], [Price] as [Цена],
       [Zakaz] as [Заказано], [SummaZakaza] as [Сумма], [ExpiryPeriod] as [Срок годности]
from [TempOrderItems]
where [ConsigneeName] = @consignee and (@supplier = '' or [SupplierName] = @supplier)
order by [SupplierName], [DrugName]", cn))
            {
                try
                {
                    cmd.Parameters.AddWithValue("@consignee", ConsigneeName);
                    cmd.Parameters.AddWithValue("@supplier", _supplierName);
                    new SQLiteDataAdapter(cmd).Fill(table);
                }
                catch (Exception ex)
                {
                    ToastNotification.ShowError("Ошибка загрузки корзины: " + ex.Message);
                }
            }

            dgvCartItems.DataSource = table;
            if (dgvCartItems.Columns.Contains("id_PriceList_Item"))
                dgvCartItems.Columns["id_PriceList_Item"].Visible = false;
            if (_supplierName.Length > 0 && dgvCartItems.Columns.Contains("Поставщик"))
                dgvCartItems.Columns["Поставщик"].Visible = false;

            decimal total = table.Rows.Cast<DataRow>().Sum(r => ParseAmount(r["Сумма"]));
            lblTotal.Text = $"Позиций: {table.Rows.Count}   Итого: {total.ToString("N2", CultureInfo.CurrentCulture)}";
            btnCreateOrders.Enabled = table.Rows.Count > 0;
            btnRemoveItem.Enabled = table.Rows.Count > 0;
        }

        /// <summary>
        /// Один заказ НОВЫЙ на каждого поставщика среди показанных строк; строки уходят из корзины.
        /// Номер берётся для каждого заказа после записи предыдущего, чтобы локальный номер не повторился.
        /// </summary>
        private void CreateOrders()
        {
            string consignee = ConsigneeName;
            try
            {
                var suppliers = new List<string[]>();
                using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
                using (var cmd = new SQLiteCommand(@"
select [supplier_id], [SupplierName]
from [TempOrderItems]
where [ConsigneeName] = @consignee and (@supplier = '' or [SupplierName] = @supplier)
group by [supplier_id], [SupplierName]", cn))
                {
                    cn.Open();
                    cmd.Parameters.AddWithValue("@consignee", consignee);
                    cmd.Parameters.AddWithValue("@supplier", _supplierName);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                            suppliers.Add(new[] { reader.GetString(0), reader.GetString(1) });
                }

                foreach (string[] supplier in suppliers)
                    CreateOrder(consignee, supplier[0], supplier[1], OrderNumberHelper.AllocateForNewOrder());

                ToastNotification.ShowSuccess($"Сформировано заказов: {suppliers.Count}");
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("Cart", "Ошибка формирования заказа", ex);
                ToastNotification.ShowError("Ошибка формирования заказа: " + ex.Message);
            }

            RefreshParent();
        }

        private static void CreateOrder(string consignee, string supplierId, string supplierName, string orderNumber)
        {
            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                cn.Open();
                using (SQLiteTransaction tx = cn.BeginTransaction())
                {
                    SQLiteCommand Command(string sql)
                    {
                        var cmd = new SQLiteCommand(sql, cn, tx);
                        cmd.Parameters.AddWithValue("@consignee", consignee);
                        cmd.Parameters.AddWithValue("@supplierId", supplierId);
                        return cmd;
                    }

                    const string lines = "from [TempOrderItems] where [ConsigneeName] = @consignee and [supplier_id] = @supplierId";
                    int count = 0;
                    decimal sum = 0m;
                    using (SQLiteDataReader reader = Command("select [SummaZakaza] " + lines).ExecuteReader())
                        while (reader.Read())
                        {
                            count++;
                            sum += ParseAmount(reader[0]);
                        }

                    SQLiteCommand insertOrder = Command(@"
insert into [Orders] ([OrderNumber], [OrderDate], [Id_Supplier], [SupplierName], [OrderedCountItems], [SummaZakaza], [OrderState], [ConsigneeName])
values (@number, @date, @supplierId, @supplierName, @count, @sum, 'НОВЫЙ', @consignee);
select last_insert_rowid();");
                    insertOrder.Parameters.AddWithValue("@number", orderNumber);
                    insertOrder.Parameters.AddWithValue("@date", DateTime.Now.ToString("yyyy-MM-dd"));
                    insertOrder.Parameters.AddWithValue("@supplierName", supplierName);
                    insertOrder.Parameters.AddWithValue("@count", count);
                    insertOrder.Parameters.AddWithValue("@sum", sum.ToString(CultureInfo.InvariantCulture));
                    long orderId = Convert.ToInt64(insertOrder.ExecuteScalar());

                    SQLiteCommand insertItems = Command(@"
insert into [OrderItems] ([Id_Order], [guid_es], [es_code], [DrugName], [Price], [Zakaz], [SummaZakaza], [ExpiryPeriod], [supplier_price_id])
select @orderId, [guid_es], [es_code], [DrugName], [Price], [Zakaz], [SummaZakaza], [ExpiryPeriod], [supplier_price_id] " + lines);
                    insertItems.Parameters.AddWithValue("@orderId", orderId);
                    insertItems.ExecuteNonQuery();

                    Command("update [PriceList] set [Zakaz] = null, [SummaZakaza] = null where [id_PriceList_Item] in (select [id_PriceList_Item] " + lines + ")").ExecuteNonQuery();
                    Command("delete " + lines).ExecuteNonQuery();
                    tx.Commit();
                }
            }
        }

        private void RemoveSelectedItem()
        {
            if (dgvCartItems.CurrentRow == null)
                return;

            object id = dgvCartItems.CurrentRow.Cells["id_PriceList_Item"].Value;
            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                try
                {
                    cn.Open();
                    var clearPrice = new SQLiteCommand("update [PriceList] set [Zakaz] = null, [SummaZakaza] = null where [id_PriceList_Item] = @id", cn);
                    clearPrice.Parameters.AddWithValue("@id", id);
                    clearPrice.ExecuteNonQuery();
                    var delete = new SQLiteCommand("delete from [TempOrderItems] where [id_PriceList_Item] = @id and [ConsigneeName] = @consignee", cn);
                    delete.Parameters.AddWithValue("@id", id);
                    delete.Parameters.AddWithValue("@consignee", ConsigneeName);
                    delete.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    ToastNotification.ShowError("Ошибка удаления из корзины: " + ex.Message);
                }
            }

            RefreshParent();
        }

        /// <summary>
        /// The parent rebuilds every cart tab, this one too; focus moves to the search box first, as
        /// the tab control (under Mono) fails when the page that holds the focus is removed.
        /// </summary>
        private void RefreshParent()
        {
            if (ParentForm == null)
                return;
            ParentForm.Controls.Find("txtSearchGoodNameInPriceList", true).FirstOrDefault()?.Focus();
            ParentForm.RefreshFromDatabase();
        }

        /// <summary>Сумма строки записана текстом в культуре машины («361,50» или «361.50»).</summary>
        private static decimal ParseAmount(object value)
        {
            string text = Convert.ToString(value, CultureInfo.CurrentCulture)?.Trim() ?? string.Empty;
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out decimal amount)
                || decimal.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
                return amount;
            return 0m;
        }
    }
}
