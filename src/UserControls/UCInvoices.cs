/*
 * Shows stored invoices from the local SQLite database in a master grid, with their line items in
 * a second grid below it. The date pickers, the invoice-number box, the supplier and consignee
 * combos and an optional source-order id form the filter. Every refresh goes through
 * getDatesFromCalendar into loadInvoicesList, which builds the SQL from whichever filters hold
 * real values. Selecting a row reads its hidden id and loads that invoice's items. At Load time
 * the designer controls are moved into a toolbar panel that wraps them over several rows, and the
 * first control also starts a server sync.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using Электронная_Фармация.Classes;
using Elfisa.UI.Controls;
using System.Threading.Tasks;

namespace Электронная_Фармация.UserControls
{
    public partial class UCInvoices : UserControl
    {
        private string filterAddons = "";
        /// <summary>
        /// Source-order id that restricts the list, or null/blank for no restriction; it can be
        /// given to the constructor or replaced later through SetSourceOrderFilter.
        /// </summary>
        private string _initialSourceOrderId;
        private ContextMenuStrip _invoiceMenu;
        private ToolStripMenuItem _exportInvoiceMenuItem;
        /// <summary>
        /// Docked toolbar built at Load time; it stays null until then, and ApplyToolbarLayout
        /// returns early while it is null.
        /// </summary>
        private Panel panelToolbar;
        /// <summary>
        /// Set once the toolbar exists, so a second Load neither moves the controls again nor adds
        /// duplicate Resize handlers.
        /// </summary>
        private bool _toolbarReady;

        public UCInvoices() : this(null)
        {
        }

        /// <summary>
        /// InitializeComponent must run first so the controls exist; the stored id is read later,
        /// when Load runs the first query.
        /// </summary>
        public UCInvoices(string sourceOrderId)
        {
            InitializeComponent();
            _initialSourceOrderId = sourceOrderId;
        }

        /// <summary>
        /// Lets a host change the order filter on a control that is already showing.
        /// </summary>
        public void SetSourceOrderFilter(string sourceOrderId)
        {
            // После первой загрузки UC обновляем только фильтр по заказу и перестраиваем список.
            _initialSourceOrderId = sourceOrderId;
            // Before the handle exists, Load has not run yet, and it will query with the stored
            // id, so only the stored value changes here.
            if (IsHandleCreated)
            {
                getDatesFromCalendar();
            }
        }

        /// <summary>
        /// Central refresh entry point used by the date, combo, clear and sync handlers.
        /// </summary>
        private void getDatesFromCalendar()
        {
            // The yyyy-MM-dd form matches what SQLite date() returns, so the range comparison in
            // the query works on plain text.
            string dateFrom = dtpDateFrom.Value.ToString("yyyy-MM-dd");
            string dateTo = dtpDateTo.Value.ToString("yyyy-MM-dd");
            string dateFromYearFormat = dtpDateFrom.Value.ToString("yyyy");
            loadInvoicesList(dateFrom, dateTo, dateFromYearFormat);
        }

        /// <summary>
        /// Fills the supplier combo with distinct non-blank names, in ascending order, from the
        /// Invoice table.
        /// </summary>
        private void loadSuppliers()
        {
            string connectionString = AppConfig.SqliteConnectionString;
            string query = @"
select distinct SupplierName
from Invoice
where trim(ifnull(SupplierName, '')) <> ''
order by SupplierName asc";

            using (var conn = new SQLiteConnection(connectionString))
            {
                try
                {
                    conn.Open();
                    var adapter = new SQLiteDataAdapter(new SQLiteCommand(query, conn));
                    var Table = new DataTable();
                    adapter.Fill(Table);

                    // Rebinding replaces any previous selection; the placeholder is written back
                    // afterwards so loadInvoicesList treats the combo as unfiltered.
                    comboSuppliers.DataSource = Table;
                    comboSuppliers.DisplayMember = "SupplierName";
                    comboSuppliers.Text = "Поставщик";
                }
                catch (Exception ex)
                {
                    ToastNotification.ShowError("Ошибка загрузки поставщиков: " + ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        private void loadConsignees()
        {
            string connectionString = AppConfig.SqliteConnectionString;
            string query = @"
select distinct ConsigneesName
from Invoice
where trim(ifnull(ConsigneesName, '')) <> ''
order by ConsigneesName asc";

            using (var conn = new SQLiteConnection(connectionString))
            {
                try
                {
                    conn.Open();
                    var adapter = new SQLiteDataAdapter(new SQLiteCommand(query, conn));
                    var Table = new DataTable();
                    adapter.Fill(Table);

                    comboConsignees.DataSource = Table;
                    comboConsignees.DisplayMember = "ConsigneesName";
                    comboConsignees.Text = "Грузополучатель";
                }
                catch (Exception ex)
                {
                    ToastNotification.ShowError("Ошибка загрузки грузополучателей: " + ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs the filtered invoice query and binds the result to the master grid, then brings the
        /// items grid into line with the new result.
        /// </summary>
        private void loadInvoicesList(string InvoicesDateFrom, string InvoicesDateTo, string dateFromYearFormat)
        {
            string connectionString = AppConfig.SqliteConnectionString;
            using (var conn = new SQLiteConnection(connectionString))
            {
                try
                {
                    conn.Open();

                    // Both ends of the range are inclusive. The sum falls back column by column:
                    // with InvoiceSum null and SumWithNDS 1200, Сумма shows 1200, and if all three
                    // are null it shows 0.
                    string query = @"
select
    i.[idInvoice] as [ИД накладной],
    i.[InvoiceNumber] as [Номер],
    i.[InvoiceDate] as [Дата],
    ifnull(i.[SupplierName], '') as [Поставщик],
    ifnull(i.[ConsigneesName], '') as [Грузополучатель],
    i.[SourceOrderNumber] as [Номер заказа],
    coalesce(i.[InvoiceSum], i.[SumWithNDS], i.[SumWithoutNDS], 0) as [Сумма],
    coalesce(i.[RefuseSum], 0) as [Сумма отказа]
from [Invoice] i
where date(i.[InvoiceDate]) between date(@dateFrom) and date(@dateTo)";

                    // A filter is added only when the field holds neither an empty string nor its
                    // placeholder text; the same test guards each parameter below, so every
                    // placeholder in the SQL gets a bound value.
                    if (txtInvoiceNumber.Text != "" && txtInvoiceNumber.Text != "Номер накладной")
                    {
                        // The value is wrapped in % below, so this is a substring match: typing 45
                        // matches the numbers 1452 and A-045.
                        query += " and i.[InvoiceNumber] like @invoiceNumber";
                    }
                    if (comboSuppliers.Text != "" && comboSuppliers.Text != "Поставщик")
                    {
                        query += " and ifnull(i.[SupplierName], '') like @supplierName";
                    }
                    if (comboConsignees.Text != "" && comboConsignees.Text != "Грузополучатель")
                    {
                        query += " and ifnull(i.[ConsigneesName], '') like @consigneeName";
                    }
                    // The id is compared as text, so a string id matches a column stored either as
                    // an integer or as text.
                    if (!string.IsNullOrWhiteSpace(_initialSourceOrderId))
                    {
                        query += " and cast(i.[SourceOrderId] as text) = @sourceOrderId";
                    }

                    // Newest dates come first, and within one day the higher id comes first.
                    query += " order by date(i.[InvoiceDate]) desc, i.[idInvoice] desc;";

                    var command = new SQLiteCommand(query, conn);
                    command.Parameters.AddWithValue("@dateFrom", InvoicesDateFrom);
                    command.Parameters.AddWithValue("@dateTo", InvoicesDateTo);
                    if (txtInvoiceNumber.Text != "" && txtInvoiceNumber.Text != "Номер накладной")
                    {
                        command.Parameters.AddWithValue("@invoiceNumber", "%" + txtInvoiceNumber.Text + "%");
                    }
                    if (comboSuppliers.Text != "" && comboSuppliers.Text != "Поставщик")
                    {
                        command.Parameters.AddWithValue("@supplierName", "%" + comboSuppliers.Text + "%");
                    }
                    if (comboConsignees.Text != "" && comboConsignees.Text != "Грузополучатель")
                    {
                        command.Parameters.AddWithValue("@consigneeName", "%" + comboConsignees.Text + "%");
                    }
                    if (!string.IsNullOrWhiteSpace(_initialSourceOrderId))
                    {
                        command.Parameters.AddWithValue("@sourceOrderId", _initialSourceOrderId);
                    }

                    var Table = new DataTable();
                    var adapter = new SQLiteDataAdapter(command);
                    adapter.Fill(Table);
                    // Column names come from the SQL aliases, and the handlers below look cells up
                    // by those names.
                    dgvInvoice.DataSource = Table;
                    // Внутренний идентификатор нужен только для связи со строками и dgvInvoiceItems.
                    if (dgvInvoice.Columns.Count > 0)
                    {
                        // The column stays in the table, hidden, because selectInvoice and
                        // ExportSelectedInvoice read the id from it.
                        dgvInvoice.Columns["ИД накладной"].Visible = false;
                    }
                }
                catch (Exception ex)
                {
                    ToastNotification.ShowError("Ошибка загрузки накладных: " + ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }

            // With an empty id this clears the items grid only when the new list has no rows;
            // otherwise the items grid keeps its contents until a selection handler loads a row.
            loadInvoiceItems(string.Empty);
        }

        /// <summary>
        /// Order matters here: the toolbar has to exist before ApplyToolbarLayout, and both combos
        /// get their placeholder text before the first invoice query reads them.
        /// </summary>
        private void UCInvoices_Load(object sender, EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            this.Font = new Font("Segoe UI", 9.75f, FontStyle.Regular);

            InitializeInvoiceContextMenu();
            EnsureInvoiceToolbar();


            // The designer leaves this button hidden; here it becomes the server-sync button.
            button1.Visible = true;
            button1.Text = "Обновить с сервера";
            ModernButtonStyles.ApplyAuto(button1);
            // Removing the handler before adding it keeps a repeated Load from wiring the sync
            // twice.
            button1.Click -= Button1_SyncClick;
            button1.Click += Button1_SyncClick;
            ModernButtonStyles.ApplyClear(btnClearSuppliers);
            ModernButtonStyles.ApplyClear(btnClearConsignees);
            btnClearSuppliers.Text = "×";
            btnClearConsignees.Text = "×";
            ApplyToolbarLayout();

            loadConsignees();
            loadSuppliers();
            getDatesFromCalendar();
        }

        /// <summary>
        /// Event handlers must return void, so this handler awaits the sync to keep its exceptions
        /// inside SyncFromServerAsync's catch.
        /// </summary>
        private async void Button1_SyncClick(object sender, EventArgs e)
        {
            await SyncFromServerAsync();
        }

        /// <summary>
        /// Replaces the designer's fixed single row of filters with a docked panel whose rows
        /// ApplyToolbarLayout recomputes on every resize.
        /// </summary>
        private void EnsureInvoiceToolbar()
        {
            if (_toolbarReady)
            {
                return;
            }

            panelToolbar = new Panel
            {
                Name = "panelToolbar",
                Dock = DockStyle.Top,
                Height = 96,
                Padding = new Padding(12, 10, 12, 14),
                Tag = "toolbar"
            };

            // Moves nine designer controls into the panel; a control can have only one parent, so
            // each one is removed from the user control before it is added.
            foreach (Control control in new Control[]
                     {
                         button1,
                         dtpDateFrom,
                         label1,
                         dtpDateTo,
                         txtInvoiceNumber,
                         comboSuppliers,
                         btnClearSuppliers,
                         comboConsignees,
                         btnClearConsignees
                     })
            {
                Controls.Remove(control);
                panelToolbar.Controls.Add(control);
            }

            Controls.Add(panelToolbar);
            panelToolbar.BringToFront();
            // PContentInvoice was anchored below the designer's single toolbar row. Docking it as
            // Fill lets it take whatever height the docked toolbar leaves. Docking lays out from the
            // back of the z-order, so the toolbar stays behind and the Fill panel comes to the front.
            PContentInvoice.Dock = DockStyle.Fill;
            PContentInvoice.BringToFront();
            // Both the panel and the whole control trigger a relayout, so the rows wrap again
            // whenever either one changes width.
            panelToolbar.Resize += (_, __) => ApplyToolbarLayout();
            Resize += (_, __) => ApplyToolbarLayout();

            _toolbarReady = true;
        }

        /// <summary>
        /// Places the toolbar controls from left to right and wraps them to new rows 44 pixels
        /// apart, then sizes the panel to fit the last row.
        /// </summary>
        private void ApplyToolbarLayout()
        {
            if (panelToolbar == null)
            {
                return;
            }

            // Widths below 360 are treated as 360, so the sums below never work from a smaller
            // width and controls may run past a narrower panel.
            int contentWidth = Math.Max(panelToolbar.ClientSize.Width, 360);
            int rowTop = 10;
            int x = 12;

            button1.SetBounds(x, rowTop, 180, 34);
            x = button1.Right + 8;

            dtpDateFrom.SetBounds(x, rowTop + 1, 112, 32);
            x = dtpDateFrom.Right + 6;

            label1.AutoSize = true;
            label1.Location = new Point(x, rowTop + 5);
            x = label1.Right + 6;

            dtpDateTo.SetBounds(x, rowTop + 1, 112, 32);
            x = dtpDateTo.Right + 8;

            // The invoice box is 140 to 200 wide and moves to a row of its own at x 12 when fewer
            // than 140 pixels remain before the right margin.
            int invoiceWidth = Math.Max(140, Math.Min(200, contentWidth - 12 - x));
            if (invoiceWidth < 140 || x + 140 > contentWidth - 12)
            {
                rowTop += 44;
                x = 12;
                invoiceWidth = Math.Max(140, Math.Min(200, contentWidth - 24));
            }

            txtInvoiceNumber.SetBounds(x, rowTop + 1, invoiceWidth, 32);

            rowTop += 44;
            x = 12;

            // The 104 pixels taken off are the two margins, the two clear buttons and the two
            // 8-pixel gaps; a content width of 940 leaves 836.
            int availableWidth = contentWidth - 12 - 12 - 32 - 32 - 8 - 8;
            int supplierWidth;
            int consigneeWidth;

            // With room for 360 pixels the combos keep their fixed widths; otherwise both shrink
            // together, down to 130 for suppliers and 150 for consignees.
            if (availableWidth >= 360)
            {
                supplierWidth = 170;
                consigneeWidth = 190;
            }
            else
            {
                // For a content width of 400: available is 296, scale is 0.822, supplier becomes
                // 139 and consignee becomes 157, and their row needs 388 pixels, so it fits on one
                // line.
                float scale = availableWidth / 360f;
                supplierWidth = Math.Max(130, (int)(170 * scale));
                consigneeWidth = Math.Max(150, availableWidth - supplierWidth);
            }

            // For a content width of 360 the minimum widths 130 and 150 give a row of 372 pixels,
            // so the combos are stacked and each one becomes 300 wide.
            bool hasSpace = (12 + supplierWidth + 4 + 32 + 8 + consigneeWidth + 4 + 32) <= contentWidth;
            if (!hasSpace)
            {
                supplierWidth = Math.Max(130, contentWidth - 12 - 12 - 4 - 32);
                comboSuppliers.SetBounds(x, rowTop + 1, supplierWidth, 32);
                btnClearSuppliers.SetBounds(comboSuppliers.Right + 4, rowTop, 32, 32);

                rowTop += 44;
                x = 12;
                consigneeWidth = Math.Max(150, contentWidth - 12 - 12 - 4 - 32);
                comboConsignees.SetBounds(x, rowTop + 1, consigneeWidth, 32);
                btnClearConsignees.SetBounds(comboConsignees.Right + 4, rowTop, 32, 32);
            }
            else
            {
                comboSuppliers.SetBounds(x, rowTop + 1, supplierWidth, 32);
                btnClearSuppliers.SetBounds(comboSuppliers.Right + 4, rowTop, 32, 32);

                x = btnClearSuppliers.Right + 8;
                comboConsignees.SetBounds(x, rowTop + 1, consigneeWidth, 32);
                btnClearConsignees.SetBounds(comboConsignees.Right + 4, rowTop, 32, 32);
            }

            // Room for the last row's 34-pixel height plus the bottom margin; with no wrapping,
            // rowTop is 54 and the height is 104.
            panelToolbar.Height = rowTop + 34 + 12 + 4;
            panelToolbar.Padding = new Padding(12, 10, 12, 14);
        }

        /// <summary>
        /// Pulls invoices through InvoiceSyncService, shows the count it returns, then requeries
        /// with the current filters.
        /// </summary>
        private async Task SyncFromServerAsync()
        {
            // Disabled while awaiting, so a second click cannot start a sync on top of the first;
            // the finally block restores it even after a failure.
            button1.Enabled = false;
            UseWaitCursor = true;
            try
            {
                var syncService = new InvoiceSyncService();
                int loaded = await syncService.SyncFromServerAsync();
                ToastNotification.ShowSuccess($"Загружено накладных: {loaded}");
                getDatesFromCalendar();
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("Invoices", "Не удалось загрузить накладные с API", ex);
                ToastNotification.ShowError("Не удалось загрузить накладные: " + ex.Message);
            }
            finally
            {
                button1.Enabled = true;
                UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Adds an export entry to the invoice grid's context menu; the null check lets a repeated
        /// Load skip this.
        /// </summary>
        private void InitializeInvoiceContextMenu()
        {
            if (_invoiceMenu != null)
            {
                return;
            }

            _exportInvoiceMenuItem = new ToolStripMenuItem("Экспортировать в папку");
            _exportInvoiceMenuItem.Click += (_, __) => ExportSelectedInvoice();

            _invoiceMenu = new ContextMenuStrip();
            _invoiceMenu.Items.Add(_exportInvoiceMenuItem);
            _invoiceMenu.Opening += InvoiceMenu_Opening;
            dgvInvoice.ContextMenuStrip = _invoiceMenu;
        }

        /// <summary>
        /// Shows the menu only over a data row and selects that row first, so the export acts on
        /// the row under the cursor.
        /// </summary>
        private void InvoiceMenu_Opening(object sender, CancelEventArgs e)
        {
            var point = dgvInvoice.PointToClient(Cursor.Position);
            var hitTest = dgvInvoice.HitTest(point.X, point.Y);
            // A click on a header or on empty grid area gives a row index of -1, and the menu is
            // then cancelled.
            if (hitTest.RowIndex < 0 || hitTest.RowIndex >= dgvInvoice.Rows.Count)
            {
                e.Cancel = true;
                return;
            }

            // The grid allows one selected row at a time, so this makes SelectedRows[0] in
            // ExportSelectedInvoice the clicked row; setting CurrentCell also moves the current
            // row that selectInvoice reads.
            dgvInvoice.ClearSelection();
            dgvInvoice.Rows[hitTest.RowIndex].Selected = true;
            if (hitTest.ColumnIndex >= 0)
            {
                dgvInvoice.CurrentCell = dgvInvoice.Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex];
            }

            _exportInvoiceMenuItem.Enabled = true;
        }

        /// <summary>
        /// Leaving either date picker or pressing Enter in it refreshes the list with the new
        /// range.
        /// </summary>
        private void dtpDateTo_Leave(object sender, EventArgs e)
        {
            getDatesFromCalendar();
        }

        private void dtpDateFrom_Leave(object sender, EventArgs e)
        {
            getDatesFromCalendar();
        }

        /// <summary>
        /// '\r' is the Enter key.
        /// </summary>
        private void dtpDateTo_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                getDatesFromCalendar();
            }
        }

        private void dtpDateFrom_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                getDatesFromCalendar();
            }
        }

        /// <summary>
        /// Loads items for the row holding the current cell; it does nothing when the grid is empty
        /// or no cell is current.
        /// </summary>
        private void selectInvoice()
        {
            if (dgvInvoice.Rows.Count > 0 && dgvInvoice.CurrentCell != null)
            {
                int rowIndex = dgvInvoice.CurrentCell.RowIndex;
                // A missing column or a null value gives an empty id, and loadInvoiceItems then
                // does nothing.
                string invoiceId = dgvInvoice.Rows[rowIndex].Cells["ИД накладной"]?.Value?.ToString() ?? string.Empty;

                loadInvoiceItems(invoiceId);
            }
        }

        /// <summary>
        /// Binds the items of one invoice to the lower grid. It clears that grid only when the
        /// master grid is empty, and an empty id with rows present leaves it as it is.
        /// </summary>
        private void loadInvoiceItems(string invoiceId)
        {
            if (dgvInvoice.Rows.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(invoiceId))
                {
                    string connectionString = AppConfig.SqliteConnectionString;
                    string query = @"
select
ii.GoodCode as [Код товара],
ii.Good as [Товар],
ii.ProducerName as [Производитель],
ii.CountryName as [Страна],
ii.GoodsGount as [Количество],
ii.PriceSupplierWithoutNDS as [Цена пост. без НДС],
ii.PriceSupplierWithNDS as [Цена пост. с НДС],
ii.PriceProducerWithoutNDS as [Цена произв. без НДС],
ii.PriceProducerWithNDS as [Цена произв. с НДС],
ii.NDS as [НДС %],
ii.JNVLS as [ЖНВЛП?],
ii.PriceReestr as [Предел. цена произв.],
ii.SumWithoutNDS as [Сумма пост. без НДС],
ii.SumWithNDS as [Сумма пост. с НДС],
ii.SumNDS as [Сумма НДС],
ii.Serial as [Серия],
ii.BestBefore as [Срок годности],
ii.Sertificate as [Сертификат],
ii.Marked as [Признак маркировки],
ii.GTIN as [GTIN]
from InvoiceItem ii
where ii.idInvoice = @invoiceId;";

                    using (var conn = new SQLiteConnection(connectionString))
                    {
                        try
                        {
                            conn.Open();
                            var command = new SQLiteCommand(query, conn);
                            command.Parameters.AddWithValue("@invoiceId", invoiceId);

                            var Table = new DataTable();
                            var adapter = new SQLiteDataAdapter(command);
                            adapter.Fill(Table);
                            dgvInvoiceItems.DataSource = Table;
                            // Index 10 is the ЖНВЛП? column in the select list above; marking it
                            // as bool lets the grid treat that value as a flag.
                            if (dgvInvoiceItems.Columns.Count > 10)
                            {
                                dgvInvoiceItems.Columns[10].ValueType = typeof(bool);
                            }
                        }
                        catch (Exception ex)
                        {
                            ToastNotification.ShowError("Ошибка загрузки позиций накладной: " + ex.Message);
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }
                }
            }
            else
            {
                dgvInvoiceItems.DataSource = null;
            }
        }

        /// <summary>
        /// Exports the selected invoice through InvoiceExportService, with the parent form as
        /// owner, and reports the path it returns.
        /// </summary>
        private void ExportSelectedInvoice()
        {
            if (dgvInvoice.SelectedRows.Count == 0)
            {
                ToastNotification.ShowCustom("Выберите накладную для экспорта.", Color.DarkOrange, Color.White);
                return;
            }

            DataGridViewRow row = dgvInvoice.SelectedRows[0];
            // The id decides what gets exported; the number is used only in the success and error
            // messages.
            string invoiceId = row.Cells["ИД накладной"]?.Value?.ToString() ?? string.Empty;
            string invoiceNumber = row.Cells["Номер"]?.Value?.ToString() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(invoiceId))
            {
                ToastNotification.ShowCustom("Не удалось определить накладную для экспорта.", Color.DarkOrange, Color.White);
                return;
            }

            try
            {
                var exportService = new InvoiceExportService();
                // Any exception from the service is logged and shown, and leaves the grid
                // unchanged.
                string filePath = exportService.ExportInvoice(invoiceId, FindForm());
                ToastNotification.ShowSuccess($"Накладная {invoiceNumber} сохранена:\n{filePath}");
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("Invoices", $"Ошибка экспорта накладной {invoiceNumber}", ex);
                ToastNotification.ShowError("Не удалось экспортировать накладную: " + ex.Message);
            }
        }

        /// <summary>
        /// Enter first narrows the rows already loaded; it goes back to the database only when that
        /// leaves nothing.
        /// </summary>
        private void txtInvoiceNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Brackets around [, ], * and % make them literal in the DataView LIKE pattern,
                // and doubled quotes keep the literal closed. Typing 10% filters for a number that
                // contains 10%.
                if (dgvInvoice.Rows.Count > 0)
                {
                    (this.dgvInvoice.DataSource as DataTable).DefaultView.RowFilter = $"[Номер] like '%" + Regex.Replace(txtInvoiceNumber.Text, @"[\[\]*%]", "[$0]").Replace("'", "''") + $"%'";
                    // The requery still reads the typed text, since the placeholder is restored
                    // only afterwards, so it searches the whole date range with a SQL LIKE.
                    if (dgvInvoice.Rows.Count == 0)
                    {
                        getDatesFromCalendar();
                    }
                }
                // The placeholder comes back and focus moves to the grid; later refreshes then
                // ignore the number, while the in-memory filter stays on the loaded table.
                txtInvoiceNumber.Text = "Номер накладной";
                dgvInvoice.Focus();
            }
        }

        /// <summary>
        /// Placeholder handling: entering the box clears the hint text, and leaving it empty puts
        /// the hint back.
        /// </summary>
        private void txtInvoiceNumber_Enter(object sender, EventArgs e)
        {
            if (txtInvoiceNumber.Text == "Номер накладной")
            {
                txtInvoiceNumber.Text = string.Empty;
            }
        }

        private void txtInvoiceNumber_Leave(object sender, EventArgs e)
        {
            if (txtInvoiceNumber.Text == string.Empty)
            {
                txtInvoiceNumber.Text = "Номер накладной";
            }
        }

        /// <summary>
        /// Requery first, then load the items of whatever row is current in the new list.
        /// </summary>
        private void comboSuppliers_SelectedIndexChanged(object sender, EventArgs e)
        {
            getDatesFromCalendar();
            selectInvoice();
        }

        private void comboConsignees_SelectedIndexChanged(object sender, EventArgs e)
        {
            getDatesFromCalendar();
            selectInvoice();
        }

        /// <summary>
        /// Reloading the combo puts back its placeholder, and the requery then runs without the
        /// supplier filter; the consignee button does the same for its combo.
        /// </summary>
        private void btnClearSuppliers_Click(object sender, EventArgs e)
        {
            loadSuppliers();
            getDatesFromCalendar();
        }

        private void btnClearConsignees_Click(object sender, EventArgs e)
        {
            loadConsignees();
            getDatesFromCalendar();
        }       

        /// <summary>
        /// Keeps the items grid in step with the selected invoice.
        /// </summary>
        private void dgvInvoice_SelectionChanged(object sender, EventArgs e)
        {
            selectInvoice();
        }
    }
}
