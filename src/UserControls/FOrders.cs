/*
 * Shows orders from the local SQLite database in a grid, filtered by a date range and several
 * toolbar controls, and shows the items of the selected order in a second grid below it. On load
 * the dates default to the last three days, the orders and the supplier and consignee lists are
 * loaded, and extra toolbar controls are built and then laid out by hand. Every filter change goes
 * through ApplyOrderFilters, which joins the shared `filter` text with the combo selections into a
 * SQL suffix and passes it to LoadOrders. LoadOrders rebinds DGVOrders and loads the selected
 * order's items through LoadOrderItem, which DGVOrders_SelectionChanged also calls. Sending,
 * invoice requests, comments and deletion all act on the first selected row and reload the list
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Elfisa.UI.Controls;
using Электронная_Фармация.Classes;
using Электронная_Фармация.HelpForms;

namespace Электронная_Фармация.UserControls
{
    public partial class FOrders : Form
    {
        /// <summary>
        /// Sits between the orders table and DGVOrders and is reused across reloads; each
        /// LoadOrders call replaces its DataSource with a fresh table.
        /// </summary>
        private BindingSource bsOrder = new BindingSource();

        /// <summary>
        /// These five fields stay null until Load runs InitOrderToolbar and
        /// InitializeOrderContextMenu. ApplyOrderFilters checks the two combos for null because it
        /// can run earlier in Load.
        /// </summary>
        private ModernComboBox _comboOrderStatus;
        private ModernComboBox _comboConsignees;
        private ModernButton _btnSendOrder;
        private ContextMenuStrip _ordersMenu;
        private ToolStripMenuItem _getInvoiceMenuItem;
        private string currentSelectOrderType = "tabPageAllOrders";
        /// <summary>
        /// Accumulated SQL condition text from the product and order-number boxes. Each appended
        /// piece begins with a newline and "and". Only the two clear buttons reset it, and they
        /// reset it completely.
        /// </summary>
        private string filter = string.Empty;

        public FOrders()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here. Assigning the picker values fires their ValueChanged handlers, so
        /// ApplyOrderFilters already runs before the explicit LoadOrders call. InitOrderToolbar
        /// must run before ApplyToolbarLayout, because the layout positions the controls it
        /// creates.
        /// </summary>
        private void FOrders_Load(object sender, EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            Tag = "chrome-child";
            panelToolbar.Tag = "toolbar";
            panelOrdersHeader.Padding = new Padding(8, 14, 8, 6);
            // Both bounds are later formatted as yyyy-MM-dd, so the time of day is dropped and the
            // range covers three full days back through today.
            dtpDateFrom.Value = DateTime.Now.AddDays(-3);
            dtpDateTo.Value = DateTime.Now;
            LoadOrders(dtpDateFrom.Value.ToString("yyyy-MM-dd"), dtpDateTo.Value.ToString("yyyy-MM-dd"), string.Empty);
            loadSuppliers();
            // The supplier combo is hidden in the designer until its list is bound. Binding fires
            // SelectedIndexChanged, and ApplyOrderFilters skips the supplier condition while the
            // combo is hidden.
            comboSuppliers.Visible = true;
            InitOrderToolbar();
            loadConsignees();
            ApplyToolbarLayout();
            ModernButtonStyles.ApplyClear(btnClearGoodSearch);
            ModernButtonStyles.ApplyClear(btnClearOrderNumberFilter);
            InitializeOrderContextMenu();
            label3.BringToFront();
            // Subscribed last, so the first layout runs only after every toolbar control exists;
            // each later resize repeats the whole layout.
            panelToolbar.Resize += (_, __) => ApplyToolbarLayout();
        }

        /// <summary>
        /// Builds the grid's right-click menu once; the null check makes later calls do nothing.
        /// </summary>
        private void InitializeOrderContextMenu()
        {
            if (_ordersMenu != null)
                return;

            _getInvoiceMenuItem = new ToolStripMenuItem("Получить накладную");
            // The async handler awaits the request; RequestInvoiceForSelectedOrder catches its own
            // errors, and the toast is shown from there.
            _getInvoiceMenuItem.Click += async (_, __) => await RequestInvoiceForSelectedOrder();

            _ordersMenu = new ContextMenuStrip();
            _ordersMenu.Items.Add(_getInvoiceMenuItem);
            _ordersMenu.Opening += OrdersMenu_Opening;

            DGVOrders.ContextMenuStrip = _ordersMenu;
        }

        /// <summary>
        /// Right-clicking a DataGridView does not select the row under the cursor. This handler
        /// selects it before the menu shows, so RequestInvoiceForSelectedOrder reads the row that
        /// was clicked. A click on the header or on empty space gives RowIndex -1 and cancels the
        /// menu.
        /// </summary>
        private void OrdersMenu_Opening(object sender, CancelEventArgs e)
        {
            var point = DGVOrders.PointToClient(Cursor.Position);
            var hit = DGVOrders.HitTest(point.X, point.Y);
            if (hit.RowIndex < 0 || hit.RowIndex >= DGVOrders.Rows.Count)
            {
                e.Cancel = true;
                return;
            }

            DGVOrders.ClearSelection();
            DGVOrders.Rows[hit.RowIndex].Selected = true;
            // ColumnIndex is -1 when the click lands outside a cell column. Setting CurrentCell is
            // skipped then, and only the row selection changes.
            if (hit.ColumnIndex >= 0)
                DGVOrders.CurrentCell = DGVOrders.Rows[hit.RowIndex].Cells[hit.ColumnIndex];

            // The invoice item is enabled only when the status column holds ОТПРАВЛЕН, ignoring
            // case. A missing cell or value gives null and disables the item.
            var state = DGVOrders.Rows[hit.RowIndex].Cells["Статус"]?.Value?.ToString();
            _getInvoiceMenuItem.Enabled = string.Equals(state, "ОТПРАВЛЕН", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates the status filter, the consignee filter and the send button in code and adds
        /// them to the toolbar; ApplyToolbarLayout positions them. SelectionChangeCommitted fires
        /// only when the user picks an item. Setting SelectedIndex here, or assigning DataSource in
        /// loadConsignees, therefore does not reload the orders.
        /// </summary>
        private void InitOrderToolbar()
        {
            _comboOrderStatus = new ModernComboBox { Font = new Font("Segoe UI", 11.25F), Name = "comboOrderStatus" };
            // Index 0 means no status filter. For any other index, ApplyOrderFilters uses the item
            // text as the OrderState value unchanged.
            _comboOrderStatus.Items.AddRange(new object[] { "Все статусы", "НОВЫЙ", "ОТПРАВЛЕН" });
            _comboOrderStatus.SelectedIndex = 0;
            _comboOrderStatus.SelectionChangeCommitted += (_, __) => ApplyOrderFilters();
            panelToolbar.Controls.Add(_comboOrderStatus);

            _comboConsignees = new ModernComboBox { Font = new Font("Segoe UI", 11.25F), Name = "comboConsigneesFilter" };
            _comboConsignees.SelectionChangeCommitted += (_, __) => ApplyOrderFilters();
            panelToolbar.Controls.Add(_comboConsignees);

            _btnSendOrder = new ModernButton { Text = "ОТПРАВИТЬ", Name = "btnSendOrder" };
            _btnSendOrder.Click += async (_, __) => await SendSelectedOrderAsync();
            panelToolbar.Controls.Add(_btnSendOrder);

            UiThemeHelper.ApplyToControlTree(_comboOrderStatus);
            UiThemeHelper.ApplyToControlTree(_comboConsignees);
            UiThemeHelper.ApplyToControlTree(_btnSendOrder);
        }

        /// <summary>
        /// Caps the preferred width at the available width, but never goes below the minimum, so
        /// the minimum wins when space is short. Examples: (220, 108, 300) gives 220, and (220,
        /// 108, 90) gives 108.
        /// </summary>
        private static int FitControlWidth(int preferred, int minimum, int available)
        {
            return Math.Max(minimum, Math.Min(preferred, available));
        }

        /// <summary>
        /// Lays out the toolbar by hand in up to four rows. Row one holds the period label and date
        /// pickers on the left, with delete and send pinned to the right edge. The three selector
        /// combos either fit between the dates and the send button or wrap to a row of their own.
        /// Next come the two filter boxes with their clear buttons. The comment button follows them
        /// on the same row, or drops to a new row when space is narrow. Finally the panel height is
        /// set to fit the last row.
        /// </summary>
        private void ApplyToolbarLayout()
        {
            // The 320 floor keeps the width arithmetic from going negative while the panel has no
            // real size yet.
            var toolbarWidth = Math.Max(panelToolbar.ClientSize.Width, 320);
            var y = 10;
            var x = 12;

            label2.Location = new Point(x, y + 5);
            x = label2.Right + 6;
            dtpDateFrom.SetBounds(x, y, 112, 32);
            x = dtpDateFrom.Right + 6;
            label1.Location = new Point(x, y + 4);
            x = label1.Right + 6;
            dtpDateTo.SetBounds(x, y, 112, 32);

            var dateRight = dtpDateTo.Right;
            const int deleteWidth = 138;
            const int sendWidth = 158;
            const int gap = 8;

            // Example with a toolbar 1201 wide: delete starts at 1201 - 12 - 138 = 1051, and send
            // at 1051 - 8 - 158 = 885.
            var deleteLeft = toolbarWidth - 12 - deleteWidth;
            btnDeleteOrder.SetBounds(deleteLeft, y, deleteWidth, 34);
            var sendLeft = btnDeleteOrder.Left - gap - sendWidth;
            _btnSendOrder.SetBounds(sendLeft, y, sendWidth, 34);

            var supplierLeft = _btnSendOrder.Left;
            // Continuing the example, if dtpDateTo ends at x = 348, the space for the selectors is
            // 885 - 348 - 8 = 529.
            var availableForSelectors = supplierLeft - dateRight - gap;

            // overflowThreshold is the sum of the three minimum widths plus two gaps: 108 + 118 +
            // 128 + 16 = 370. selectorsRowMaxWidth is the sum of the full widths plus two gaps:
            // 150 + 170 + 190 + 16 = 526.
            const int overflowThreshold = 108 + 118 + 128 + 2 * gap;
            const int selectorsRowMaxWidth = 150 + 170 + 190 + 2 * gap;

            const int minStatus = 108;
            const int minSupplier = 118;
            const int minConsignees = 128;

            // With 529 available, 529 ≥ 370, so the selectors stay on row one. Because 529 ≥ 526
            // as well, they also keep their full widths.
            var selectorsWrap = availableForSelectors < overflowThreshold;
            comboSuppliers.Visible = true;
            _comboOrderStatus.Visible = true;
            _comboConsignees.Visible = true;

            if (selectorsWrap)
            {
                // In the wrap branch the selectors get their own row 44 pixels lower, spanning the
                // toolbar width minus 12 pixels of margin on each side.
                y += 44;
                var topRowY = y;
                var selectorsAvail = toolbarWidth - 24;
                int statusW, supplierW, consigneesW;
                if (selectorsAvail >= selectorsRowMaxWidth)
                {
                    statusW = 150;
                    supplierW = 170;
                    consigneesW = 190;
                }
                else
                {
                    // Gaps are left out of the scale, and the consignee combo takes whatever is
                    // left. Example with 401 available: scale = 385 / 510 ≈ 0.755, status = 113,
                    // supplier = 128, consignees = max(128, 401 - 113 - 128 - 16) = 144. The row
                    // then fills exactly 401.
                    var scale = (selectorsAvail - 2 * gap) / (float)(selectorsRowMaxWidth - 2 * gap);
                    statusW = Math.Max(minStatus, (int)(150 * scale));
                    supplierW = Math.Max(minSupplier, (int)(170 * scale));
                    consigneesW = Math.Max(minConsignees, selectorsAvail - statusW - supplierW - 2 * gap);
                }

                x = 12;
                _comboOrderStatus.SetBounds(x, topRowY, statusW, 33);
                x = _comboOrderStatus.Right + gap;
                comboSuppliers.SetBounds(x, topRowY, supplierW, 33);
                x = comboSuppliers.Right + gap;
                _comboConsignees.SetBounds(x, topRowY, consigneesW, 33);
                y += 44;
            }
            else
            {
                // In this branch the selectors share row one and are placed right to left from the
                // send button, so the consignee combo sits next to it.
                var selectorsRowY = y;
                const int statusRowW = 150;
                const int supplierRowW = 170;
                const int consigneesRowW = 190;

                int statusW = statusRowW, supplierW = supplierRowW, consigneesW = consigneesRowW;
                if (availableForSelectors < selectorsRowMaxWidth)
                {
                    // Here the scale divides by the full width including gaps. Example with 450
                    // available: scale ≈ 0.856, status = 128, supplier = 145, consignees =
                    // max(128, 450 - 128 - 145 - 16) = 161, filling all 450.
                    var scale = availableForSelectors / (float)selectorsRowMaxWidth;
                    statusW = Math.Max(minStatus, (int)(statusRowW * scale));
                    supplierW = Math.Max(minSupplier, (int)(supplierRowW * scale));
                    consigneesW = Math.Max(minConsignees, availableForSelectors - statusW - supplierW - 2 * gap);
                }

                // Each combo's left edge becomes the right bound for the next combo, minus one
                // gap.
                var rightBound = supplierLeft - gap;
                _comboConsignees.SetBounds(rightBound - consigneesW, selectorsRowY, consigneesW, 33);
                rightBound = _comboConsignees.Left - gap;
                comboSuppliers.SetBounds(rightBound - supplierW, selectorsRowY, supplierW, 33);
                rightBound = comboSuppliers.Left - gap;
                _comboOrderStatus.SetBounds(rightBound - statusW, selectorsRowY, statusW, 33);

                y += 44;
            }

            var goodNumberRowY = y;
            const int controlH = 32;
            const int rowGap = 8;
            const int commentButtonMinWidth = 200;
            var available = toolbarWidth - 24;
            // Used only in the narrow case, to cap each filter box at half of (available width -
            // 80).
            var commentDesiredMinWidth = available - 64 - 16;
            // True when available < 444, meaning a toolbar narrower than 468. Example: at width
            // 400, available is 376 and the half-cap is (376 - 80) / 2 = 148. FitControlWidth(220,
            // 108, 148) then gives boxes 148 wide. At width 1201 the boxes stay at 220.
            var twoFiltersRowNeeded = available - 228 < 216;
            int filterBoxWidth;
            if (twoFiltersRowNeeded)
            {
                var filterBoxPreferred = 220;
                filterBoxWidth = FitControlWidth(filterBoxPreferred, 108, commentDesiredMinWidth / 2);
            }
            else
            {
                filterBoxWidth = 220;
            }

            // The comment button is limited to the available width only in the narrow case;
            // otherwise it starts at 200.
            var commentButtonWidth = twoFiltersRowNeeded ? Math.Min(commentButtonMinWidth, available) : commentButtonMinWidth;
            x = 12;
            txtGoodFromOrders.SetBounds(x, goodNumberRowY, filterBoxWidth, 32);
            x = txtGoodFromOrders.Right + rowGap;
            btnClearGoodSearch.SetBounds(x, goodNumberRowY, 32, controlH);
            x = btnClearGoodSearch.Right + rowGap;
            txtOrderNumberFilter.SetBounds(x, goodNumberRowY, filterBoxWidth, 32);
            x = txtOrderNumberFilter.Right + rowGap;
            btnClearOrderNumberFilter.SetBounds(x, goodNumberRowY, 32, controlH);
            x = btnClearOrderNumberFilter.Right + rowGap;

            // When narrow, the comment button moves to a new row 42 pixels below the filters.
            // Otherwise it follows the second clear button on the same row and is then passed to
            // ModernButtonStyles.FitToText with height 34.
            if (twoFiltersRowNeeded)
            {
                goodNumberRowY += 42;
                btnAddComment.SetBounds(12, goodNumberRowY, commentButtonWidth, 34);
                y = goodNumberRowY + 34;
            }
            else
            {
                btnAddComment.SetBounds(x, goodNumberRowY, commentButtonWidth, 34);
                ModernButtonStyles.FitToText(btnAddComment, 34);
                y = goodNumberRowY + 34;
            }

            ModernButtonStyles.ApplyClear(btnClearGoodSearch);
            ModernButtonStyles.ApplyClear(btnClearOrderNumberFilter);
            // The supplier clear button is hidden on every layout pass and gets no position here.
            btnClearSuppliers.Visible = false;

            // Height is the bottom of the last row plus 20. Example: wide layout with no wrap,
            // selectors at 10, filters at 54, bottom at 88, height 108. With the selectors
            // wrapped, filters sit at 98, the bottom is 132 and the height is 152.
            panelToolbar.Height = y + 12 + 8;
            panelToolbar.Padding = new Padding(12, 10, 12, 14);
        }

        /// <summary>
        /// Builds the extra WHERE text for LoadOrders from four sources: the accumulated `filter`
        /// string, the supplier, the status and the consignee. The stored filter starts with "and"
        /// after trimming, so that first "and " is stripped once. All conditions are then joined
        /// with " and " and prefixed with " and ", because LoadOrders appends the result directly
        /// after its date conditions. Example: a filter holding an OrderNumber LIKE condition plus
        /// supplier X gives " and OrderNumber like '%12%' and SupplierName = 'X'".
        /// </summary>
        private void ApplyOrderFilters()
        {
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(filter))
            {
                var textFilter = filter.Trim();
                if (textFilter.StartsWith("and ", StringComparison.OrdinalIgnoreCase))
                    textFilter = textFilter.Substring(4);
                conditions.Add(textFilter);
            }

            // Needs the combo to be visible, to have a bound item selected, and to show text other
            // than the placeholder set by loadSuppliers. Single quotes are doubled so the name
            // stays inside the SQL literal.
            if (comboSuppliers.Visible && comboSuppliers.SelectedItem != null && comboSuppliers.Text != "Поставщик" && !string.IsNullOrWhiteSpace(comboSuppliers.Text))
            {
                var supplier = comboSuppliers.Text.Replace("'", "''");
                conditions.Add("SupplierName = '" + supplier + "'");
            }

            if (_comboOrderStatus != null && _comboOrderStatus.SelectedIndex > 0)
                conditions.Add(string.Format("OrderState = '{0}'", _comboOrderStatus.SelectedItem));

            // Index 0 is the placeholder that loadConsignees puts first, so only a real name adds
            // a condition.
            if (_comboConsignees != null && _comboConsignees.SelectedIndex > 0 && !string.IsNullOrWhiteSpace(_comboConsignees.Text))
            {
                var consignee = _comboConsignees.Text.Replace("'", "''");
                conditions.Add("ConsigneeName = '" + consignee + "'");
            }

            var filters = conditions.Count == 0 ? string.Empty : " and " + string.Join(" and ", conditions);
            // Both dates are read from the pickers again on every call, so a date change and a
            // combo change always reload together.
            LoadOrders(dtpDateFrom.Value.ToString("yyyy-MM-dd"), dtpDateTo.Value.ToString("yyyy-MM-dd"), filters);
        }

        /// <summary>
        /// Sends only an order whose status column is exactly НОВЫЙ; the id comes from the renamed
        /// Id_Order column. The send itself is done by DataSender.SendSingleOrderAsync. A failure
        /// is logged and shown as a toast. After either outcome the list is reloaded with the
        /// current filters, so any status change written by the send shows up.
        /// </summary>
        private async System.Threading.Tasks.Task SendSelectedOrderAsync()
        {
            if (DGVOrders.Rows.Count == 0 || DGVOrders.SelectedRows.Count == 0)
            {
                ToastNotification.ShowCustom("Выберите заказ для отправки.", Color.DarkOrange, Color.White);
                return;
            }

            var state = DGVOrders.SelectedRows[0].Cells["Статус"]?.Value?.ToString();
            if (state != "НОВЫЙ")
            {
                ToastNotification.ShowCustom("Отправить можно только заказ со статусом НОВЫЙ.", Color.DarkOrange, Color.White);
                return;
            }

            var orderId = DGVOrders.SelectedRows[0].Cells["ИД заказа"].Value.ToString();
            try
            {
                var sender = new DataSender();
                await sender.SendSingleOrderAsync(orderId);
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("Orders", "Не удалось отправить заказ " + orderId, ex);
                ToastNotification.ShowError("Не удалось отправить заказ: " + ex.Message);
            }

            ApplyOrderFilters();
        }

        /// <summary>
        /// Works only for a status of ОТПРАВЛЕН, ignoring case, and a non-blank order id. The order
        /// id is not passed to the sync; it is used only to open the invoices tab afterwards. If
        /// ParentForm is not an ElectroPharmacy form, the sync still runs and the success toast
        /// still shows, but no tab opens.
        /// </summary>
        private async System.Threading.Tasks.Task RequestInvoiceForSelectedOrder()
        {
            if (DGVOrders.SelectedRows.Count == 0)
            {
                ToastNotification.ShowCustom("Выберите отправленный заказ.", Color.DarkOrange, Color.White);
                return;
            }

            var row = DGVOrders.SelectedRows[0];
            var state = row.Cells["Статус"]?.Value?.ToString();
            if (!string.Equals(state, "ОТПРАВЛЕН", StringComparison.OrdinalIgnoreCase))
            {
                ToastNotification.ShowCustom("Накладную можно получить только для отправленного заказа.", Color.DarkOrange, Color.White);
                return;
            }

            var orderId = row.Cells["ИД заказа"]?.Value?.ToString();
            if (string.IsNullOrWhiteSpace(orderId))
            {
                ToastNotification.ShowError("Не удалось определить идентификатор заказа.");
                return;
            }

            try
            {
                var invoiceSync = new InvoiceSyncService();
                await invoiceSync.SyncFromServerAsync();
                ToastNotification.ShowSuccess("Накладные обновлены с сервера.");
                (ParentForm as ElectroPharmacy)?.OpenInvoicesTab(orderId);
            }
            catch (Exception ex)
            {
                ToastNotification.ShowError("Не удалось получить накладную: " + ex.Message);
            }
        }

        /// <summary>
        /// dateFrom and dateTo must be yyyy-MM-dd. OrderDate values stored as dd.MM.yyyy (10
        /// characters with a dot third) are rebuilt from characters 7–10, 4–5 and 1–2 into
        /// yyyy-MM-dd. Other values are compared as stored. The bounds work as plain string
        /// comparisons because yyyy-MM-dd strings sort in date order. `filters` is inserted as is
        /// and must be empty or start with " and ".
        /// </summary>
        private void LoadOrders(string dateFrom, string dateTo, string filters)
        {
            using (var sqlite_conn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                try
                {
                    sqlite_conn.Open();

                    string query = @"
select 
[Id_Order],
[OrderNumber],
[OrderDate],
[Id_Supplier],
[SupplierName],
[OrderedCountItems],
[SummaZakaza],
[OrderState],
[Comment],
[ConsigneeName]
from Orders
where
(CASE
 WHEN length(OrderDate)=10 AND substr(OrderDate,3,1)='.' THEN
  substr(OrderDate,7,4)||'-'||substr(OrderDate,4,2)||'-'||substr(OrderDate,1,2)
 ELSE OrderDate
END) >= '" + dateFrom + @"'
and (CASE
 WHEN length(OrderDate)=10 AND substr(OrderDate,3,1)='.' THEN
  substr(OrderDate,7,4)||'-'||substr(OrderDate,4,2)||'-'||substr(OrderDate,1,2)
 ELSE OrderDate
END) <= '" + dateTo + @"'
" + filters + @"
";

                    SQLiteCommand sql_cmd = new SQLiteCommand(query, sqlite_conn);
                    DataTable dt = new DataTable();
                    SQLiteDataAdapter da = new SQLiteDataAdapter(sql_cmd);
                    da.Fill(dt);

                    // Columns are renamed by position, so the select list order above determines
                    // them. Other methods look cells up by these new names ("Статус", "ИД заказа")
                    // or by index, for example index 7 for the status.
                    dt.Columns[0].ColumnName = "ИД заказа";
                    dt.Columns[1].ColumnName = "Номер заказа";
                    dt.Columns[2].ColumnName = "Дата заказа";
                    dt.Columns[3].ColumnName = "ИД поставщика";
                    dt.Columns[4].ColumnName = "Поставщик";
                    dt.Columns[5].ColumnName = "Кол-во наименований";
                    dt.Columns[6].ColumnName = "Сумма заказа";
                    dt.Columns[7].ColumnName = "Статус";
                    dt.Columns[8].ColumnName = "Примечание";
                    // The consignee column is renamed only when the query returned a tenth column.
                    if (dt.Columns.Count > 9) dt.Columns[9].ColumnName = "Грузополучатель";
                    if (dt.Columns.Count > 9) dt.Columns[9].ColumnName = "Грузополучатель";

                    bsOrder.DataSource = dt;
                    DGVOrders.DataSource = bsOrder;
                    DGVOrders.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular);
                    DGVOrders.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Segoe UI Semibold", 10F, System.Drawing.FontStyle.Bold);
                    DGVOrders.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular);
                    // Hides the order id and supplier id columns, which are still read by index
                    // from the cells.
                    DGVOrders.Columns[0].Visible = false;
                    DGVOrders.Columns[3].Visible = false;

                    // If the rebound grid has a selected row, that order's items load; otherwise
                    // the item grid is cleared, so it never shows items of an order that is no
                    // longer listed.
                    if (DGVOrders.Rows.Count > 0 && DGVOrders.SelectedRows.Count > 0)
                    {
                        int index = DGVOrders.SelectedRows[0].Index;
                        string id_order = DGVOrders.Rows[index].Cells[0].Value.ToString();
                        LoadOrderItem(id_order);
                    }
                    else
                    {
                        dataGridView1.DataSource = null;
                    }

                }
                catch (Exception)
                {
                    // Any failure, including a missing column during renaming, produces only this
                    // generic toast.
                    ToastNotification.ShowError("Возникла ошибка при загрузке заказов.");
                }
                finally
                {
                    sqlite_conn.Close();
                }
            }
        }

        private void getDatesFromCalendar()
        {
            string dateFrom = dtpDateFrom.Value.ToString("dd.MM.yyyy");
            string dateTo = dtpDateTo.Value.ToString("dd.MM.yyyy");
            string yearnow = dtpDateFrom.Value.ToString("yyyy");
        }



        /// <summary>
        /// Fills the consignee filter with distinct non-blank names in sorted order. The
        /// placeholder goes at index 0, which is why ApplyOrderFilters checks for SelectedIndex
        /// &gt; 0. The query runs even when the combo does not exist yet, but nothing is bound in
        /// that case, so Load calls this after InitOrderToolbar.
        /// </summary>
        private void loadConsignees()
        {
            var mySqliteConnectionString = AppConfig.SqliteConnectionString;
            const string query = @"
select distinct ConsigneeName
from Orders
where trim(ifnull(ConsigneeName, '')) <> ''
order by ConsigneeName";

            using (var sqlite_conn = new SQLiteConnection(mySqliteConnectionString))
            {
                try
                {
                    sqlite_conn.Open();
                    var da = new SQLiteDataAdapter(new SQLiteCommand(query, sqlite_conn));
                    var dt = new DataTable();
                    da.Fill(dt);

                    if (_comboConsignees == null)
                        return;

                    var names = new List<string> { "Грузополучатель" };
                    names.AddRange(dt.Rows.Cast<DataRow>()
                        .Select(r => r["ConsigneeName"]?.ToString())
                        .Where(n => !string.IsNullOrWhiteSpace(n)));
                    _comboConsignees.DataSource = names;
                    _comboConsignees.SelectedIndex = 0;
                }
                catch (Exception)
                {
                    ToastNotification.ShowError("Ошибка получения списка грузополучателей.");
                }
                finally
                {
                    sqlite_conn.Close();
                }
            }
        }

        /// <summary>
        /// Binds the distinct non-blank supplier names directly as a DataTable. The placeholder is
        /// not a list item; it is set as Text, which is why ApplyOrderFilters compares Text against
        /// it. btnClearSuppliers_Click calls this again to reset the choice.
        /// </summary>
        private void loadSuppliers()
        {
            var mySqliteConnectionString = AppConfig.SqliteConnectionString;
            const string query = @"
select distinct SupplierName
from Orders
where trim(ifnull(SupplierName, '')) <> ''
order by SupplierName asc";

            using (var sqlite_conn = new SQLiteConnection(mySqliteConnectionString))
            {
                try
                {
                    sqlite_conn.Open();
                    var da = new SQLiteDataAdapter(new SQLiteCommand(query, sqlite_conn));
                    var dt = new DataTable();
                    da.Fill(dt);

                    comboSuppliers.DataSource = dt;
                    comboSuppliers.DisplayMember = "SupplierName";
                    // Runs after DataSource and DisplayMember are set, so the combo shows the
                    // placeholder instead of the first supplier.
                    comboSuppliers.Text = "Поставщик";
                }
                catch (Exception)
                {
                    ToastNotification.ShowError("Ошибка получения списка поставщиков.");
                }
                finally
                {
                    sqlite_conn.Close();
                }
            }
        }

        private void tabOrders_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both text boxes append to the same `filter` string, so clearing it here also drops any
        /// order-number condition, while that box keeps its text.
        /// </summary>
        private void btnClearGoodSearch_Click(object sender, EventArgs e)
        {
            txtGoodFromOrders.Text = "Товар";
            filter = string.Empty;
            ApplyOrderFilters();
        }

        /// <summary>
        /// Each date change reloads at once, using the current combo and text filters.
        /// </summary>
        private void dtpDateFrom_ValueChanged(object sender, EventArgs e)
        {
            ApplyOrderFilters();
        }

        private void dtpDateTo_ValueChanged(object sender, EventArgs e)
        {
            ApplyOrderFilters();
        }

        /// <summary>
        /// Enter re-applies all filters without waiting for a value change.
        /// </summary>
        private void dtpDateTo_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
                ApplyOrderFilters();
        }

        private void dtpDateFrom_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
                ApplyOrderFilters();
        }

        private void comboSuppliers_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ApplyOrderFilters();
        }

        private void comboConsignees_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ApplyOrderFilters();
        }

        /// <summary>
        /// Enter with real text (not blank, not the placeholder) appends a subquery condition, so
        /// only orders with at least one item whose DrugName contains the text remain. Each further
        /// Enter appends another condition, and all of them must match until a clear button resets
        /// `filter`.
        /// </summary>
        private void txtGoodFromOrders_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter && txtGoodFromOrders.Text != string.Empty & txtGoodFromOrders.Text != "Товар")
            {
                this.filter += @"
and Id_Order in (select Id_Order from OrderItems where DrugName like '%" + txtGoodFromOrders.Text.Replace("'", "''") + @"%')
";
                ApplyOrderFilters();
            }
        }

        /// <summary>
        /// "Товар" acts as a placeholder: it is cleared on focus and restored on leave when the box
        /// is empty, and KeyPress never turns it into a filter.
        /// </summary>
        private void txtGoodFromOrders_Enter(object sender, EventArgs e)
        {
            if (txtGoodFromOrders.Text == "Товар")
            {
                txtGoodFromOrders.Text = string.Empty;
            }
        }

        private void txtGoodFromOrders_Leave(object sender, EventArgs e)
        {
            if (txtGoodFromOrders.Text == "")
            {
                txtGoodFromOrders.Text = "Товар";
            }
        }

        private void btnClearSuppliers_Click(object sender, EventArgs e)
        {
            loadSuppliers();
        }

        private void btnClearConsignees_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This also fires when loadSuppliers assigns DataSource, reloading the orders. During Load
        /// the combo is still hidden, so no supplier condition is added then.
        /// </summary>
        private void comboSuppliers_SelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyOrderFilters();
        }

        private void comboConsignees_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Loads the items of the first selected order. The empty catch covers moments with no
        /// selected row, such as while the grid is rebinding, and leaves the item grid as it was.
        /// </summary>
        private void DGVOrders_SelectionChanged(object sender, EventArgs e)
        {
            if (DGVOrders.Rows.Count > 0)
            {
                try
                {
                    int index = DGVOrders.SelectedRows[0].Index;
                    string id_order = DGVOrders.Rows[index].Cells[0].Value.ToString();
                    LoadOrderItem(id_order);
                }
                catch
                {
                }
            }
        }

        private void LoadOrderItem(string idPriceList)
        {
            using (var sqlite_conn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                try
                {
                    sqlite_conn.Open();

                    string queryPriceListItem = @"
select 
[Id_Order_Item],
[Id_Order],
[guid_es],
[es_code],
[DrugName],
[Price],
[Zakaz],
[SummaZakaza],
[ExpiryPeriod],
[RefuseItemsCount],
[supplier_price_id]
from OrderItems
where [id_order] = @id_order
";
                    SQLiteCommand sql_cmdPriceListItem = new SQLiteCommand(queryPriceListItem, sqlite_conn);
                    sql_cmdPriceListItem.Parameters.AddWithValue("@id_order", idPriceList);
                    SQLiteDataAdapter daPriceListItem = new SQLiteDataAdapter(sql_cmdPriceListItem);
                    DataTable dtPriceListItem = new DataTable();
                    daPriceListItem.Fill(dtPriceListItem);

                    dtPriceListItem.Columns[0].ColumnName = "ИД позиц. п-л";
                    dtPriceListItem.Columns[1].ColumnName = "ИД прайс-листа";
                    dtPriceListItem.Columns[2].ColumnName = "ИД товара";
                    dtPriceListItem.Columns[3].ColumnName = "Код товара";
                    dtPriceListItem.Columns[4].ColumnName = "Наименование";
                    dtPriceListItem.Columns[5].ColumnName = "Цена";
                    dtPriceListItem.Columns[6].ColumnName = "Заказано";
                    dtPriceListItem.Columns[7].ColumnName = "Сумма заказа";
                    dtPriceListItem.Columns[8].ColumnName = "Срок годности";
                    dtPriceListItem.Columns[9].ColumnName = "Кол-во отказано";

                    dataGridView1.DataSource = dtPriceListItem;
                    dataGridView1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular);
                    dataGridView1.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Segoe UI Semibold", 10F, System.Drawing.FontStyle.Bold);

                    dataGridView1.Columns[0].Visible = false;
                    dataGridView1.Columns[1].Visible = false;
                    dataGridView1.Columns[2].Visible = false;

                    dataGridView1.Columns[10].Visible = false;

                    dataGridView1.Columns[3].Width = 140;
                    dataGridView1.Columns[4].Width = 750;
                    dataGridView1.Columns[5].Width = 90;
                    dataGridView1.Columns[6].Width = 140;
                    dataGridView1.Columns[7].Width = 90;
                    dataGridView1.Columns[8].Width = 140;
                    dataGridView1.Columns[9].Width = 140;
                }
                catch (Exception)
                {
                    ToastNotification.ShowError("Не удалось загрузить данные заказа");
                }
                finally
                {
                    sqlite_conn.Close();
                }
            }
        }

        /// <summary>
        /// Same pattern as the product box: Enter with real text appends an OrderNumber LIKE
        /// condition to `filter` and reloads. Repeated entries add up until cleared.
        /// </summary>
        private void txtOrderNumberFilter_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter && txtOrderNumberFilter.Text != string.Empty & txtOrderNumberFilter.Text != "Номер заказа")
            {
                this.filter += @"
and OrderNumber like '%" + txtOrderNumberFilter.Text.Replace("'", "''") + @"%'
";
                ApplyOrderFilters();
            }
        }

        /// <summary>
        /// Restores the placeholder when focus leaves an empty box; the Enter handler below removes
        /// it again on focus.
        /// </summary>
        private void txtOrderNumberFilter_Leave(object sender, EventArgs e)
        {
            if (txtOrderNumberFilter.Text == "")
            {
                txtOrderNumberFilter.Text = "Номер заказа";
            }
        }

        private void txtOrderNumberFilter_Enter(object sender, EventArgs e)
        {
            if (txtOrderNumberFilter.Text == "Номер заказа")
            {
                txtOrderNumberFilter.Text = string.Empty;
            }
        }

        /// <summary>
        /// Resets the whole `filter`, which also removes any product condition, then reloads with
        /// the remaining combo filters.
        /// </summary>
        private void btnClearOrderNumberFilter_Click(object sender, EventArgs e)
        {
            txtOrderNumberFilter.Text = "Номер заказа";
            filter = string.Empty;
            ApplyOrderFilters();
        }

        /// <summary>
        /// Opens the comment dialog modally for the first selected row, passing the order number
        /// and the id. After the dialog closes, the list is reloaded with the date range only and
        /// no filters.
        /// </summary>
        private void btnAddComment_Click(object sender, EventArgs e)
        {
            if (DGVOrders.Rows.Count > 0)
            {
                var index = DGVOrders.SelectedRows[0].Index;
                var idOrder = DGVOrders.Rows[index].Cells[0].Value.ToString();

                HF_Comment hF_Comment = new HF_Comment(DGVOrders.Rows[index].Cells[1].Value.ToString(), idOrder);
                hF_Comment.ShowDialog();
                LoadOrders(dtpDateFrom.Value.ToString("yyyy-MM-dd"), dtpDateTo.Value.ToString("yyyy-MM-dd"), string.Empty);
            }
        }

        /// <summary>
        /// Deletes only orders whose status column (index 7) is НОВЫЙ, and only after the user
        /// confirms. The item rows are deleted first and the order row second, both through the
        /// same open connection. The list is then reloaded with the date range only.
        /// </summary>
        private void btnDeleteOrder_Click(object sender, EventArgs e)
        {
            if (DGVOrders.Rows.Count > 0)
            {
                var index = DGVOrders.SelectedRows[0].Index;
                var idOrder = DGVOrders.Rows[index].Cells[0].Value.ToString();
                var orderNumbder = DGVOrders.Rows[index].Cells[1].Value.ToString();
                if (DGVOrders.Rows[index].Cells[7].Value.ToString() == "НОВЫЙ")
                {
                    if (UiDialogs.ConfirmYesNoCancel("Вы действительно хотите удалить заказ " + orderNumbder + "?", "Удаление", FindForm()) == DialogResult.Yes)
                    {
                        var mySqliteConnectionString = AppConfig.SqliteConnectionString;

                        string queryDeleteItems = @"
    delete from OrderItems where [id_order] = @id_order";

                        string queryDeleteOrders = @"
    delete from Orders where [Id_Order] = @id_order";

                        using (var sqlite_conn = new SQLiteConnection(mySqliteConnectionString))
                        {
                            try
                            {
                                sqlite_conn.Open();

                                SQLiteCommand sql_cmdDeleteItems = new SQLiteCommand(queryDeleteItems, sqlite_conn);
                                SQLiteCommand sql_cmdDeleteOrders = new SQLiteCommand(queryDeleteOrders, sqlite_conn);
                                sql_cmdDeleteItems.Parameters.AddWithValue("@id_order", idOrder);
                                sql_cmdDeleteOrders.Parameters.AddWithValue("@id_order", idOrder);
                                sql_cmdDeleteItems.ExecuteNonQuery();
                                sql_cmdDeleteOrders.ExecuteNonQuery();
                                ToastNotification.ShowSuccess("Заказ " + orderNumbder + " был удалён");
                                LoadOrders(dtpDateFrom.Value.ToString("yyyy-MM-dd"), dtpDateTo.Value.ToString("yyyy-MM-dd"), string.Empty);
                            }
                            catch (Exception ex)
                            {
                                ToastNotification.ShowError("Не удалось удалить заказ " + orderNumbder + ".\n" + ex.Message);
                            }
                            finally
                            {
                                sqlite_conn.Close();
                            }
                        }
                    }
                }
                else
                {
                    ToastNotification.ShowCustom("Можно удалять только неотправленные заказы", Color.DarkOrange, Color.White);
                }

            }
        }
    }
}
