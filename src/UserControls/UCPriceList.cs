/*
 * Drives a price-list screen over one in-memory copy of the local SQLite PriceList table, in two
 * modes: browse mode shows distinct base names beside their dosages, and offers mode binds the
 * full table through bsPriceList and filters it to one name and dosage. Each load renames the
 * table's columns by position, derives base-name and dosage columns, and indexes them into
 * _uniqueBaseNames and _mgByBaseName. ShowBrowseView and ShowOffersView then swap the visible
 * grids, and _browseMode tells the filter, key and selection handlers which view they act on. Keys
 * typed in any of the three grids reach dgvPriceList_KeyPress, which builds the search text, types
 * order quantities into the offers grid and writes each change into the consignee's TempOrderItems
 * cart; loadTempOrderItems then rebuilds one cart tab per supplier. The _suppress* flags are
 * raised around programmatic selection and value changes so that the matching handlers return
 * early instead of re-entering the same logic.
 */
using Электронная_Фармация.Classes;
using Электронная_Фармация.HelpForms;
using Электронная_Фармация.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Elfisa.UI.Controls;
using ModernSplitContainer = Elfisa.UI.Controls.ModernSplitContainer;
using System.Windows.Forms;

namespace Электронная_Фармация.UserControls
{
    public partial class UCPriceList : UserControl
    {
        /// <summary>
        /// Used by the supplier list, the price table load and the single-item cart writes in
        /// creatingTempOrder and deleteGood; the other database methods read
        /// AppConfig.SqliteConnectionString themselves.
        /// </summary>
        private string connectionStringToLocalDB = AppConfig.SqliteConnectionString;

        /// <summary>
        /// daPriceList and dsPriceList hold the adapter and data set filled by loadPriceListV1; the
        /// browse and offers views work from _fullPriceTable instead.
        /// </summary>
        private SQLiteDataAdapter daPriceList;
        /// <summary>
        /// Consignee name given to the constructor. It scopes the cart queries, the stored markup
        /// percentage and the order totals, and is shown read-only in txtConsignee.
        /// </summary>
        private string _WorkWithConsignee;
        private DataSet dsPriceList;
        private System.Data.Common.DataAdapter daPriceListMain;
        private DataTable tablePriceList;
        /// <summary>
        /// Markup percentage treated as the current default. numericPercent_ValueChanged compares
        /// the new value against it before PersistClientMarkupPercent overwrites it, which is how a
        /// user edit unchecks the default check box.
        /// </summary>
        private decimal _percentageAsDefault;
        private string SumIWantBuy = string.Empty;
        /// <summary>
        /// Search text built one key at a time by dgvPriceList_KeyPress and shortened by Backspace;
        /// txtSearchGoodNameInPriceList only mirrors it, and ShowBrowseView matches it as a
        /// case-insensitive substring.
        /// </summary>
        private string GoodsFilter = string.Empty;
        /// <summary>
        /// Current quantity text with the pressed key appended, e.g. "1" followed by key 2 gives
        /// "12", kept until it is parsed and compared with the available count.
        /// </summary>
        private string stringIWantBuy = string.Empty;
        /// <summary>
        /// Re-entrancy guards: each is raised around code that changes a control from code, so the
        /// matching handler (markup persist, supplier combo commit, offers selection, browse name
        /// selection and dosage click) returns at once instead of acting on the change.
        /// </summary>
        private bool _suppressMarkupPersist;
        private bool _suppressSupplierFilterEvents;
        private bool _suppressPriceListSelectionEvents;
        private bool _suppressBrowseEvents;
        /// <summary>
        /// The supplier name applied to the offers filter, empty for all suppliers, and the combo
        /// index last acted on; a commit that selects the same index again is treated as no change.
        /// </summary>
        private string _selectedSupplierFilter = string.Empty;
        private int _committedSupplierFilterIndex;

        /// <summary>
        /// The whole price table after renaming and derived columns; the browse index and the
        /// offers grid both read it, and it stays null until the first successful load, which
        /// several methods check before doing anything.
        /// </summary>
        private DataTable _fullPriceTable;
        /// <summary>
        /// The only binding source of the offers grid; its Filter string is how offers are narrowed
        /// to one name, dosage and supplier without reloading.
        /// </summary>
        private BindingSource bsPriceList = new BindingSource();
        /// <summary>
        /// Starts in browse mode, so the first load shows the names list rather than raw rows.
        /// </summary>
        private PriceBrowseMode _browseMode = PriceBrowseMode.Browse;
        /// <summary>
        /// _selectedMg holds the real dosage text; the placeholder EmptyMgDisplay is turned into an
        /// empty string before it is stored here.
        /// </summary>
        private string _selectedBaseName = string.Empty;
        private string _selectedMg = string.Empty;
        /// <summary>
        /// Last names/dosage splitter position worth keeping; values of 80 or less are never
        /// stored, so a split dragged almost shut is not restored that way.
        /// </summary>
        private int _browseSplitterDistance;
        private ModernSplitContainer splitNameMgBrowse;
        private ModernDataGridView dgvBrowseNames;
        private ModernDataGridView dgvBrowseMg;
        /// <summary>
        /// Browse index rebuilt by RebuildBrowseIndex on each load: the distinct base names in
        /// case-insensitive order, and for each name its sorted dosage list with EmptyMgDisplay
        /// standing in for an empty dosage.
        /// </summary>
        private List<string> _uniqueBaseNames = new List<string>();
        private Dictionary<string, List<string>> _mgByBaseName = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Debounce for search typing: each key stops and restarts this timer, so the names list is
        /// rebuilt SearchDebounceMs after the last key; keys at 0, 100 and 250 ms give a single
        /// refresh at about 430 ms.
        /// </summary>
        private Timer _searchDebounceTimer;
        private const int SearchDebounceMs = 180;
        /// <summary>
        /// Shown in the dosage grid for rows without a dosage; ShowOffersView maps it back to an
        /// empty string, so the offers filter becomes [МГ] = '' and finds exactly those rows.
        /// </summary>
        private const string EmptyMgDisplay = "(без МГ)";

        /// <summary>
        /// Browse shows the base-name and dosage grids side by side; Offers shows dgvPriceList
        /// filtered to the chosen name and dosage, where quantities are typed.
        /// </summary>
        private enum PriceBrowseMode
        {
            Browse,
            Offers
        }
        /// <summary>
        /// Only the consignee is stored here; the split, layout and all data loading wait for the
        /// Load event.
        /// </summary>
        public UCPriceList(string workWithConsignee)
        {
            InitializeComponent();
            _WorkWithConsignee = workWithConsignee;
        }
        #region Functions

        /// <summary>
        /// Returns the text box content, which UCPriceList_Load fills with the constructor's
        /// consignee; before Load it is the designer's empty text.
        /// </summary>
        public string ConsigneeName => txtConsignee?.Text ?? string.Empty;

        /// <summary>
        /// Перезагрузить прайс-лист из базы данных и обновить интерфейс
        /// </summary>
        public void RefreshFromDatabase()
        {
            // loadPriceListV2 replaces the table and returns to browse mode with no chosen name;
            // the supplier combo and cart tabs are then rebuilt from the fresh data, and the
            // filters are applied once more on top.
            loadPriceListV2();
            InitializeSupplierFilter();
            loadTempOrderItems();
            ApplyPriceListFilters();
        }

        /// <summary>
        /// Загрузить данные из таблиц базы данных SQLite
        /// </summary>
        private void UCPriceList_Load(object sender, EventArgs e)
        {
            // The browse split is built before theming so that ApplyToControlTree also reaches the
            // two browse grids and their host panel, which do not exist in the designer layout.
            EnsureBrowseSplit();
            EnsureChromeLayout();
            UiThemeHelper.ApplyToControlTree(this);
            Tag = "chrome-child";
            // The search row is positioned first because LayoutContentBelowSearch puts the content
            // at a fixed y of 52 just below it; the SizeChanged handler keeps the content panel
            // filling the remaining height as the control resizes.
            AlignSearchRow();
            LayoutContentBelowSearch();
            SizeChanged += (_, __) => LayoutContentBelowSearch();
            // The consignee is fixed for this control's lifetime, so the box is disabled and only
            // displays it.
            txtConsignee.Enabled = false;
            txtConsignee.Text = _WorkWithConsignee;
            // Loads run in this order: price table and browse view, supplier combo, cart tabs,
            // then markup. loadInfoAboutDefaultMarkup runs last and reads _WorkWithConsignee,
            // which the constructor already set.
            loadPriceListV2();
            InitializeSupplierFilter();
            loadTempOrderItems();
            loadInfoAboutDefaultMarkup();
            // Entering the search box raises txtSearchGoodNameInPriceList_Enter, which moves focus
            // on to dgvPriceList so typed keys reach its KeyPress handler.
            txtSearchGoodNameInPriceList.Focus();
        }
        #endregion

        /// <summary>
        /// Adjusts the designer layout at load: lifts the children of an optional priceToolbar
        /// container into this control, collapses the markup row, sets up the cart splitter with
        /// saved position and adds a cart section header once.
        /// </summary>
        private void EnsureChromeLayout()
        {
            var toolbar = Controls["priceToolbar"];
            if (toolbar != null)
            {
                // ToArray copies the child list first, because each Remove changes
                // toolbar.Controls while the loop walks it; BringToFront keeps the moved controls
                // above the content panel.
                foreach (Control c in toolbar.Controls.Cast<Control>().ToArray())
                {
                    toolbar.Controls.Remove(c);
                    Controls.Add(c);
                    c.BringToFront();
                }

                Controls.Remove(toolbar);
                toolbar.Dispose();
            }

            // Row 1 of TLPPriceList holds panel1 with the markup controls; an absolute height of 0
            // plus hiding panel1 gives the whole table to the price grid host. The controls still
            // exist, so numericPercent and its handlers keep working out of sight.
            if (TLPPriceList.RowStyles.Count >= 2)
            {
                TLPPriceList.RowStyles[1].SizeType = SizeType.Absolute;
                TLPPriceList.RowStyles[1].Height = 0;
            }

            panel1.Visible = false;
            panel1.Height = 0;

            // The minimum sizes are set before RestoreCartSplitterDistance because it clamps the
            // saved distance using them.
            SplitPriceList.Panel1MinSize = 120;
            SplitPriceList.Panel2MinSize = 80;
            SplitPriceList.IsSplitterFixed = false;
            SplitPriceList.FixedPanel = FixedPanel.None;
            SplitPriceList.SplitterWidth = 6;
            RestoreCartSplitterDistance();
            // Each user move of the cart splitter is written to settings straight away through
            // PersistCartSplitterDistance.
            SplitPriceList.SplitterMoved += (_, __) => PersistCartSplitterDistance();

            dgvPriceList.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            dgvPriceList.ColumnHeadersVisible = true;
            dgvPriceList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // The header height is raised to 36 only when it is below 34, so a larger height
            // already in place is kept.
            if (dgvPriceList.ColumnHeadersHeight < 34)
            {
                dgvPriceList.ColumnHeadersHeight = 36;
            }

            // The ContainsKey check makes the header addition happen once even if this method is
            // called again on the same control.
            if (!POrderInfo.Controls.ContainsKey("cartHeader"))
            {
                var header = new ModernSectionHeader
                {
                    Name = "cartHeader",
                    Height = 32,
                    HeaderText = "Корзина"
                };
                header.ApplyTheme(Elfisa.UI.Theming.ThemeManager.Colors, true);
                header.Dock = DockStyle.Top;
                POrderInfo.Controls.Add(header);
                // WinForms docks controls from the back of the z-order first: sending the header
                // back lets it take the top 32 pixels, and bringing the Fill-docked tab control to
                // the front lets it take the space that is left.
                header.SendToBack();
                tabOrderItems.BringToFront();
            }
        }

        /// <summary>
        /// Places the content panel from y 52 to the bottom edge with floors of 100 wide and 120
        /// high: a 1056×575 client area gives bounds (0, 52, 1056, 523), while an 80×100 one gives
        /// (0, 52, 100, 120).
        /// </summary>
        private void LayoutContentBelowSearch()
        {
            PContentPriceList.Dock = DockStyle.None;
            PContentPriceList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            PContentPriceList.SetBounds(
                0,
                52,
                Math.Max(100, ClientSize.Width),
                Math.Max(120, ClientSize.Height - 52));
        }

        /// <summary>
        /// Leaves the designer distance when nothing was saved or the split is under 200 pixels
        /// high. Otherwise the saved value is clamped between Panel1MinSize and height minus
        /// Panel2MinSize minus splitter width: at height 532 the ceiling is 532 − 80 − 6 = 446, so
        /// a saved 600 becomes 446 and a saved 50 becomes 120.
        /// </summary>
        private void RestoreCartSplitterDistance()
        {
            try
            {
                var saved = Properties.Settings.Default.PriceListSplitterDistance;
                if (saved <= 0 || SplitPriceList.Height < 200)
                {
                    return;
                }

                var max = Math.Max(SplitPriceList.Panel1MinSize, SplitPriceList.Height - SplitPriceList.Panel2MinSize - SplitPriceList.SplitterWidth);
                SplitPriceList.SplitterDistance = Math.Max(SplitPriceList.Panel1MinSize, Math.Min(saved, max));
            }
            catch
            {
                // ignore invalid saved state
            }
        }

        /// <summary>
        /// Distances of 80 or less are not saved, so a splitter pushed almost to the top does not
        /// become the next start value; each accepted move writes the settings file, and any error
        /// there is ignored.
        /// </summary>
        private void PersistCartSplitterDistance()
        {
            try
            {
                if (SplitPriceList.SplitterDistance > 80)
                {
                    Properties.Settings.Default.PriceListSplitterDistance = SplitPriceList.SplitterDistance;
                    Properties.Settings.Default.Save();
                }
            }
            catch
            {
                // ignore persist errors
            }
        }

        /// <summary>
        /// Idempotent: the first call builds the two browse grids inside a vertical split and
        /// places it over dgvPriceList in a shared host panel; later calls return at once because
        /// splitNameMgBrowse is already set.
        /// </summary>
        private void EnsureBrowseSplit()
        {
            if (splitNameMgBrowse != null)
            {
                return;
            }

            // Both browse grids are made by the same factory so they share behaviour and font;
            // ConfigureSingleColumnGrid later hides all but one column in each.
            dgvBrowseNames = CreateBrowseGrid("dgvBrowseNames");
            dgvBrowseMg = CreateBrowseGrid("dgvBrowseMg");

            splitNameMgBrowse = new ModernSplitContainer
            {
                Name = "splitNameMgBrowse",
                Dock = DockStyle.Fill,
                Orientation = Orientation.Vertical,
                SplitterWidth = 6,
                Visible = false,
                Panel1MinSize = 100,
                Panel2MinSize = 80,
                IsSplitterFixed = false,
                FixedPanel = FixedPanel.None
            };
            splitNameMgBrowse.Panel1.Controls.Add(dgvBrowseNames);
            splitNameMgBrowse.Panel2.Controls.Add(dgvBrowseMg);

            // The price grid is moved out of its table cell into priceGridHost, which then takes
            // cell (0, 0). The browse split and the price grid share that panel, and
            // ShowBrowsePanels toggles which of them is visible and on top.
            var gridHost = TLPPriceList.Controls["priceGridHost"] as Panel;
            if (gridHost == null)
            {
                gridHost = new Panel
                {
                    Name = "priceGridHost",
                    Dock = DockStyle.Fill,
                    Margin = new Padding(0),
                    Padding = new Padding(0),
                    Tag = "chrome-child"
                };
                TLPPriceList.Controls.Remove(dgvPriceList);
                dgvPriceList.Dock = DockStyle.Fill;
                gridHost.Controls.Add(dgvPriceList);
                TLPPriceList.Controls.Add(gridHost, 0, 0);
            }

            // The split starts hidden; it is added after the price grid so that BringToFront can
            // lay it over the grid when browse mode is shown.
            gridHost.Controls.Add(splitNameMgBrowse);
            splitNameMgBrowse.BringToFront();

            // Selecting a name fills the dosage grid, while only a mouse click on a dosage opens
            // offers. Both browse grids share dgvPriceList_KeyPress, so search typing works
            // whichever grid has focus.
            dgvBrowseNames.SelectionChanged += dgvBrowseNames_SelectionChanged;
            dgvBrowseMg.CellClick += dgvBrowseMg_CellClick;
            dgvBrowseNames.KeyPress += dgvPriceList_KeyPress;
            dgvBrowseMg.KeyPress += dgvPriceList_KeyPress;
            // Keeps the user's split position only above 80 pixels, the same threshold
            // ShowBrowsePanels and ShowOffersView use.
            splitNameMgBrowse.SplitterMoved += (_, __) =>
            {
                if (splitNameMgBrowse.SplitterDistance > 80)
                {
                    _browseSplitterDistance = splitNameMgBrowse.SplitterDistance;
                }
            };
        }

        /// <summary>
        /// Read-only, single-select, full-row grids with generated columns, so binding a one-column
        /// DataTable is enough to fill them.
        /// </summary>
        private static ModernDataGridView CreateBrowseGrid(string name)
        {
            return new ModernDataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AllowUserToResizeColumns = true,
                MultiSelect = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoGenerateColumns = true,
                Font = new Font("Segoe UI", 13F, FontStyle.Regular),
                TabStop = true
            };
        }

        /// <summary>
        /// Lays the search row out left to right, each control starting a few pixels after the
        /// previous one's Right edge: with label2 73 wide at x 10, the text box spans 89–389, the
        /// clear button 393–425 and the supplier label starts at 441.
        /// </summary>
        private void AlignSearchRow()
        {
            label2.Location = new Point(10, 14);
            txtSearchGoodNameInPriceList.SetBounds(label2.Right + 6, 10, 300, 32);
            btnClearSearchInPriceList.SetBounds(txtSearchGoodNameInPriceList.Right + 4, 10, 32, 32);
            ModernButtonStyles.ApplyClear(btnClearSearchInPriceList);

            lblSupplierFilter.Location = new Point(btnClearSearchInPriceList.Right + 16, 14);
            comboSupplierFilter.SetBounds(lblSupplierFilter.Right + 6, 10, 240, 32);
            btnClearSupplierFilter.SetBounds(comboSupplierFilter.Right + 4, 10, 32, 32);
            btnClearSupplierFilter.Height = 32;

            label2.BringToFront();
            txtSearchGoodNameInPriceList.BringToFront();
            btnClearSearchInPriceList.BringToFront();
            lblSupplierFilter.BringToFront();
            comboSupplierFilter.BringToFront();
            btnClearSupplierFilter.BringToFront();
        }

        private void LayoutMarkupRow()
        {
        }

        /// <summary>
        /// Refills the combo with a fixed first entry for all suppliers followed by the distinct
        /// supplier names, and resets the selection and committed index to that first entry.
        /// Exceptions from the query are not caught here; the finally block still ends the update
        /// and lifts the suppression before the exception reaches the caller.
        /// </summary>
        private void InitializeSupplierFilter()
        {
            try
            {
                _suppressSupplierFilterEvents = true;
                comboSupplierFilter.BeginUpdate();
                comboSupplierFilter.Items.Clear();
                comboSupplierFilter.Items.Add("Все поставщики");

                var suppliers = new List<string>();
                using (var conn = new SQLiteConnection(connectionStringToLocalDB))
                {
                    conn.Open();
                    // group by gives one row per supplier name, sorted by name; blank names are
                    // dropped in SQL and again by IsNullOrWhiteSpace, which also catches names
                    // made only of spaces.
                    const string sql = "select SupplierName from PriceList where SupplierName is not null and SupplierName <> '' group by SupplierName order by SupplierName asc;";
                    using (var cmd = new SQLiteCommand(sql, conn))
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var name = reader.GetString(0);
                            if (!string.IsNullOrWhiteSpace(name))
                            {
                                suppliers.Add(name);
                            }
                        }
                    }
                }

                foreach (var supplier in suppliers)
                {
                    comboSupplierFilter.Items.Add(supplier);
                }

                // Resetting to index 0 also resets the committed index, so a later commit of the
                // first entry is treated as no change.
                comboSupplierFilter.SelectedIndex = 0;
                _selectedSupplierFilter = string.Empty;
                _committedSupplierFilterIndex = comboSupplierFilter.SelectedIndex;
                btnClearSupplierFilter.Visible = false;
            }
            finally
            {
                comboSupplierFilter.EndUpdate();
                _suppressSupplierFilterEvents = false;
            }
        }

        /// <summary>
        /// In browse mode the work is handed to ShowBrowseView. In offers mode a DataView filter is
        /// built from the supplier, then either the exact base name and dosage or, with no chosen
        /// name, a LIKE on the product name, each value with single quotes doubled; supplier Склад
        /// 1, base Аспирин and dosage 500 мг give [Поставщик] = 'Склад 1' AND [Базовое
        /// наименование] = 'Аспирин' AND [МГ] = '500 мг'.
        /// </summary>
        private void ApplyPriceListFilters()
        {
            if (_browseMode == PriceBrowseMode.Browse)
            {
                ShowBrowseView();
                return;
            }

            if (_fullPriceTable == null)
            {
                return;
            }

            // When the binding source is not on the current _fullPriceTable, for example after a
            // reload replaced the table, or the derived columns are missing, the offers view is
            // rebuilt from scratch instead of being filtered.
            if (bsPriceList.DataSource != _fullPriceTable
                || !_fullPriceTable.Columns.Contains("Базовое наименование")
                || !_fullPriceTable.Columns.Contains("МГ"))
            {
                ShowOffersView(_selectedBaseName, string.IsNullOrEmpty(_selectedMg) ? EmptyMgDisplay : _selectedMg);
                return;
            }

            var filterParts = new List<string>();

            if (!string.IsNullOrWhiteSpace(_selectedSupplierFilter))
            {
                var supplier = _selectedSupplierFilter.Replace("'", "''");
                filterParts.Add($"[Поставщик] = '{supplier}'");
            }

            // The name and dosage are matched exactly; an empty _selectedMg becomes [МГ] = '',
            // which matches the rows EnsureDerivedBrowseColumns gave an empty dosage.
            if (!string.IsNullOrWhiteSpace(_selectedBaseName))
            {
                var baseName = _selectedBaseName.Replace("'", "''");
                var mg = (_selectedMg ?? string.Empty).Replace("'", "''");
                filterParts.Add($"[Базовое наименование] = '{baseName}'");
                filterParts.Add($"[МГ] = '{mg}'");
            }
            else if (!string.IsNullOrWhiteSpace(GoodsFilter))
            {
                var goods = GoodsFilter.Replace("'", "''");
                filterParts.Add($"[Наименование] like '%{goods}%'");
            }

            try
            {
                // No parts gives an empty filter, which shows every row of the table.
                bsPriceList.Filter = filterParts.Count == 0
                    ? string.Empty
                    : string.Join(" AND ", filterParts);
            }
            catch (EvaluateException)
            {
                ShowOffersView(_selectedBaseName, string.IsNullOrEmpty(_selectedMg) ? EmptyMgDisplay : _selectedMg);
            }
        }

        /// <summary>
        /// Deferred with BeginInvoke so the filter work runs after the combo has finished
        /// processing the commit.
        /// </summary>
        private void comboSupplierFilter_SelectionChangeCommitted(object sender, EventArgs e)
        {
            BeginInvoke(new Action(ApplySupplierFilterFromCombo));
        }

        /// <summary>
        /// Ignored while suppressed or when the committed index has not changed. The first entry or
        /// a blank item clears the filter and hides the clear button; any other name becomes the
        /// filter and shows the button.
        /// </summary>
        private void ApplySupplierFilterFromCombo()
        {
            if (_suppressSupplierFilterEvents)
            {
                return;
            }

            if (comboSupplierFilter.SelectedIndex == _committedSupplierFilterIndex)
            {
                return;
            }

            _committedSupplierFilterIndex = comboSupplierFilter.SelectedIndex;

            var selected = comboSupplierFilter.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(selected) || selected == "Все поставщики")
            {
                _selectedSupplierFilter = string.Empty;
                btnClearSupplierFilter.Visible = false;
            }
            else
            {
                _selectedSupplierFilter = selected;
                btnClearSupplierFilter.Visible = true;
            }

            ApplyPriceListFilters();
        }

        /// <summary>
        /// The index is changed under suppression, so the committed index, filter and button are
        /// then set here directly before the filters are reapplied.
        /// </summary>
        private void btnClearSupplierFilter_Click(object sender, EventArgs e)
        {
            _suppressSupplierFilterEvents = true;
            comboSupplierFilter.SelectedIndex = 0;
            _suppressSupplierFilterEvents = false;
            _committedSupplierFilterIndex = comboSupplierFilter.SelectedIndex;
            _selectedSupplierFilter = string.Empty;
            btnClearSupplierFilter.Visible = false;
            ApplyPriceListFilters();
        }

        /// <summary>
        /// Reads the whole PriceList table into a new DataTable, adding a parameterised WHERE on
        /// SupplierName only when a non-blank name is passed; the connection, command and adapter
        /// are disposed before the table is returned.
        /// </summary>
        private DataTable LoadPriceListTable(string supplierName)
        {
            var tablePrice = new DataTable();
            var sqlText = "select * from PriceList";
            if (!string.IsNullOrWhiteSpace(supplierName))
            {
                sqlText += " where SupplierName = @supplierName";
            }

            using (var connectionSQLite = new SQLiteConnection(connectionStringToLocalDB))
            {
                connectionSQLite.Open();
                using (var cmd = new SQLiteCommand(sqlText, connectionSQLite))
                {
                    if (!string.IsNullOrWhiteSpace(supplierName))
                    {
                        cmd.Parameters.AddWithValue("@supplierName", supplierName);
                    }

                    using (var adapter = new SQLiteDataAdapter(cmd))
                    {
                        adapter.Fill(tablePrice);
                    }
                }
            }
            return tablePrice;
        }

        /// <summary>
        /// Renames columns by position, so the PriceList table must have at least 13 columns in the
        /// listed order; with fewer, the Columns indexer throws. Index 11 keeps its database name
        /// and index 12 becomes ИДПрайсЛистАйтем. The three optional columns are renamed only when
        /// they exist.
        /// </summary>
        private void ApplyPriceListTable(DataTable tablePrice)
        {
            tablePrice.Columns[0].ColumnName = "ИД товара";
            tablePrice.Columns[1].ColumnName = "Код товара";
            tablePrice.Columns[2].ColumnName = "ИД поставщика";
            tablePrice.Columns[3].ColumnName = "Наименование";
            tablePrice.Columns[4].ColumnName = "Поставщик";
            tablePrice.Columns[5].ColumnName = "Цена";
            tablePrice.Columns[6].ColumnName = "Остаток";
            tablePrice.Columns[7].ColumnName = "Срок годности";
            tablePrice.Columns[8].ColumnName = "Описание";
            tablePrice.Columns[9].ColumnName = "Заказ";
            tablePrice.Columns[10].ColumnName = "Сумма";
            tablePrice.Columns[12].ColumnName = "ИДПрайсЛистАйтем";
            if (tablePrice.Columns.Contains("TradeName")) tablePrice.Columns["TradeName"].ColumnName = "Торговое название";
            if (tablePrice.Columns.Contains("Dosage")) tablePrice.Columns["Dosage"].ColumnName = "Дозировка";
            if (tablePrice.Columns.Contains("MarkupPercent")) tablePrice.Columns["MarkupPercent"].ColumnName = "Наценка %";
            // Derived columns are added after renaming because they read the Наименование,
            // Торговое название and Дозировка names given above.
            EnsureDerivedBrowseColumns(tablePrice);

            // Each load replaces the shared table, rebuilds the browse index, forgets the chosen
            // name and dosage, and returns to browse mode.
            _fullPriceTable = tablePrice;
            RebuildBrowseIndex(tablePrice);
            _selectedBaseName = string.Empty;
            _selectedMg = string.Empty;
            ShowBrowseView();
        }

        /// <summary>
        /// Rows with a blank base name are skipped, and names and dosages are deduplicated
        /// case-insensitively, keeping the spelling seen first. Rows (Аспирин, 500 мг), (Аспирин,
        /// empty) and (аспирин, 100 мг) give one name Аспирин with dosages [(без МГ), 100 мг, 500
        /// мг]: the empty string sorts first and is swapped for EmptyMgDisplay only after sorting.
        /// </summary>
        private void RebuildBrowseIndex(DataTable tablePrice)
        {
            var baseNames = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            var mgSetByBase = new Dictionary<string, SortedSet<string>>(StringComparer.OrdinalIgnoreCase);

            foreach (DataRow row in tablePrice.Rows)
            {
                var baseName = row["Базовое наименование"]?.ToString() ?? string.Empty;
                if (string.IsNullOrWhiteSpace(baseName))
                {
                    continue;
                }

                baseNames.Add(baseName);
                if (!mgSetByBase.TryGetValue(baseName, out var mgSet))
                {
                    mgSet = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
                    mgSetByBase[baseName] = mgSet;
                }

                // A null dosage cell becomes an empty string, so it shares the EmptyMgDisplay
                // entry with genuinely empty dosages.
                mgSet.Add(row["МГ"]?.ToString() ?? string.Empty);
            }

            _uniqueBaseNames = baseNames.ToList();
            _mgByBaseName = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in mgSetByBase)
            {
                var mgList = new List<string>(pair.Value.Count);
                foreach (var mg in pair.Value)
                {
                    mgList.Add(string.IsNullOrEmpty(mg) ? EmptyMgDisplay : mg);
                }

                _mgByBaseName[pair.Key] = mgList;
            }
        }

        /// <summary>
        /// Created on first use; the tick stops the timer before refreshing, so each burst of keys
        /// leads to exactly one ResetBrowseToNames.
        /// </summary>
        private void EnsureSearchDebounceTimer()
        {
            if (_searchDebounceTimer != null)
            {
                return;
            }

            _searchDebounceTimer = new Timer
            {
                Interval = SearchDebounceMs
            };
            _searchDebounceTimer.Tick += (_, __) =>
            {
                _searchDebounceTimer.Stop();
                ResetBrowseToNames();
            };
        }

        /// <summary>
        /// Stop followed by Start restarts the full interval on each call. immediate skips the wait
        /// and is used whenever the search is cleared, so an empty search shows the full list at
        /// once.
        /// </summary>
        private void ScheduleBrowseSearchRefresh(bool immediate = false)
        {
            EnsureSearchDebounceTimer();
            _searchDebounceTimer.Stop();
            if (immediate)
            {
                ResetBrowseToNames();
                return;
            }

            _searchDebounceTimer.Start();
        }

        /// <summary>
        /// Columns that exist only in some PriceList layouts are hidden by name and simply skipped
        /// when absent.
        /// </summary>
        private void HideOptionalColumn(string columnName)
        {
            if (dgvPriceList.Columns.Contains(columnName))
            {
                dgvPriceList.Columns[columnName].Visible = false;
            }
        }

        /// <summary>
        /// Adds the base-name and dosage columns when missing and recomputes both for every row on
        /// each load, overwriting any stored values. The dosage comes from a non-blank Дозировка
        /// value or else from the first dosage-like text in the product name.
        /// </summary>
        private void EnsureDerivedBrowseColumns(DataTable tablePrice)
        {
            if (!tablePrice.Columns.Contains("Базовое наименование"))
            {
                tablePrice.Columns.Add("Базовое наименование", typeof(string));
            }

            if (!tablePrice.Columns.Contains("МГ"))
            {
                tablePrice.Columns.Add("МГ", typeof(string));
            }

            foreach (DataRow row in tablePrice.Rows)
            {
                var drugName = row["Наименование"]?.ToString() ?? string.Empty;
                var tradeName = tablePrice.Columns.Contains("Торговое название") ? row["Торговое название"]?.ToString() : null;
                var dosage = tablePrice.Columns.Contains("Дозировка") ? row["Дозировка"]?.ToString() : null;

                if (string.IsNullOrWhiteSpace(dosage))
                {
                    dosage = ExtractDosageFromName(drugName);
                }

                // The dosage is stored as a trimmed string, never DBNull, so the offers filter
                // [МГ] = '' finds rows without a dosage.
                dosage = (dosage ?? string.Empty).Trim();
                row["МГ"] = dosage;
                row["Базовое наименование"] = BuildBaseName(drugName, tradeName, dosage);
            }
        }

        /// <summary>
        /// Matches a number with an optional dot or comma fraction, optional spaces and one of the
        /// units мг, мкг, г, мл or МЕ, ending at a word boundary and ignoring case; 'Парацетамол
        /// табл. 500 мг №20' yields '500 мг' and '2,5 мл' yields '2,5 мл'.
        /// </summary>
        private static readonly Regex DosageRegex = new Regex(
            @"(\d+(?:[.,]\d+)?\s*(?:мг|мкг|г|мл|МЕ|ме)\b)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Only the first match is used; a blank name or a name with no match gives an empty
        /// dosage.
        /// </summary>
        private static string ExtractDosageFromName(string drugName)
        {
            if (string.IsNullOrWhiteSpace(drugName))
            {
                return string.Empty;
            }

            var match = DosageRegex.Match(drugName);
            return match.Success ? match.Value.Trim() : string.Empty;
        }

        /// <summary>
        /// A non-blank trade name wins, trimmed. Otherwise the first occurrence of the dosage is
        /// cut out of the product name, runs of whitespace become one space, and spaces, commas,
        /// dashes, dots and semicolons are trimmed from both ends: 'Аспирин 100 мг.' with dosage
        /// '100 мг' becomes 'Аспирин'.
        /// </summary>
        private static string BuildBaseName(string drugName, string tradeName, string dosage)
        {
            if (!string.IsNullOrWhiteSpace(tradeName))
            {
                return tradeName.Trim();
            }

            var pharmName = drugName ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(dosage))
            {
                var index = pharmName.IndexOf(dosage, StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    pharmName = pharmName.Remove(index, dosage.Length);
                }
            }

            // If cutting and trimming leave nothing, the trimmed full product name is used so the
            // row still gets a base name and stays in the browse index.
            pharmName = System.Text.RegularExpressions.Regex.Replace(pharmName, @"\s{2,}", " ").Trim(' ', ',', '-', '.', ';');
            return string.IsNullOrWhiteSpace(pharmName) ? (drugName ?? string.Empty).Trim() : pharmName;
        }

        /// <summary>
        /// Switches to browse mode and rebuilds the names grid. A blank search shows every indexed
        /// base name; otherwise a name is listed when its own text, any of its product names or any
        /// of its dosages contains the term, ignoring case, so the term 500 lists each base name
        /// with a 500 мг row. The chosen base name is reselected when it is still in the list.
        /// </summary>
        private void ShowBrowseView()
        {
            if (_fullPriceTable == null) return;

            EnsureBrowseSplit();
            _browseMode = PriceBrowseMode.Browse;
            _selectedMg = string.Empty;

            // Any exception from RemoveFilter falls back to setting an empty Filter string, so the
            // offers filter never survives a return to browse mode.
            try
            {
                bsPriceList.RemoveFilter();
            }
            catch
            {
                bsPriceList.Filter = string.Empty;
            }

            var term = (GoodsFilter ?? string.Empty).Trim();
            List<string> names;
            if (string.IsNullOrWhiteSpace(term))
            {
                names = _uniqueBaseNames;
            }
            else
            {
                // Base names already matched are skipped before any further string tests, so each
                // is added once however many rows match.
                var matchSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (DataRow row in _fullPriceTable.Rows)
                {
                    var baseName = row["Базовое наименование"]?.ToString() ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(baseName) || matchSet.Contains(baseName))
                    {
                        continue;
                    }

                    var drugName = row["Наименование"]?.ToString() ?? string.Empty;
                    var mg = row["МГ"]?.ToString() ?? string.Empty;
                    if (baseName.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0
                        || drugName.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0
                        || mg.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        matchSet.Add(baseName);
                    }
                }

                names = matchSet.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
            }

            // A fresh one-column table is bound each time, so the grid shows exactly the names
            // computed above in their sorted order.
            var view = new DataTable();
            view.Columns.Add("Наименование", typeof(string));
            view.BeginLoadData();
            foreach (var name in names)
            {
                view.Rows.Add(name);
            }
            view.EndLoadData();

            try
            {
                // Binding and reselection run with _suppressBrowseEvents raised, so
                // dgvBrowseNames_SelectionChanged does not reset the chosen name or dosage grid
                // while the list is rebuilt.
                _suppressBrowseEvents = true;
                dgvBrowseNames.SuspendLayout();
                dgvBrowseNames.DataSource = view;
                ConfigureSingleColumnGrid(dgvBrowseNames, "Наименование");
                ClearMgPanel();
                if (!string.IsNullOrWhiteSpace(_selectedBaseName))
                {
                    SelectBrowseName(_selectedBaseName);
                }
                else
                {
                    dgvBrowseNames.ClearSelection();
                }
            }
            finally
            {
                dgvBrowseNames.ResumeLayout();
                _suppressBrowseEvents = false;
            }

            // The panels are switched only after the grid is filled, so the browse split never
            // shows a half-built list.
            ShowBrowsePanels(true);

            // The dosage grid is refilled only when a chosen name exists and the names grid has a
            // selected row; otherwise it stays empty from ClearMgPanel.
            if (!string.IsNullOrWhiteSpace(_selectedBaseName) && dgvBrowseNames.SelectedRows.Count > 0)
            {
                FillMgPanelForName(_selectedBaseName);
            }

            ShowMePriceWithMarkupPercentForSelectedGood();
        }

        /// <summary>
        /// Binds an empty one-column table so the МГ header stays visible while no name is chosen.
        /// </summary>
        private void ClearMgPanel()
        {
            var mgView = new DataTable();
            mgView.Columns.Add("МГ", typeof(string));
            dgvBrowseMg.DataSource = mgView;
            ConfigureSingleColumnGrid(dgvBrowseMg, "МГ");
            dgvBrowseMg.ClearSelection();
        }

        /// <summary>
        /// Shows the indexed dosages of one base name; a name missing from the index gives an empty
        /// grid. The selection is cleared so nothing looks chosen until the user clicks a dosage.
        /// </summary>
        private void FillMgPanelForName(string baseName)
        {
            var mgView = new DataTable();
            mgView.Columns.Add("МГ", typeof(string));
            if (_mgByBaseName.TryGetValue(baseName, out var mgList))
            {
                foreach (var mg in mgList)
                {
                    mgView.Rows.Add(mg);
                }
            }

            try
            {
                _suppressBrowseEvents = true;
                dgvBrowseMg.DataSource = mgView;
                ConfigureSingleColumnGrid(dgvBrowseMg, "МГ");
                dgvBrowseMg.ClearSelection();
            }
            finally
            {
                _suppressBrowseEvents = false;
            }
        }

        /// <summary>
        /// Only the column whose name or header equals columnName stays visible; every column fills
        /// the width with a minimum of 80 pixels.
        /// </summary>
        private void ConfigureSingleColumnGrid(ModernDataGridView grid, string columnName)
        {
            grid.AutoGenerateColumns = true;
            grid.AllowUserToResizeColumns = true;
            grid.Font = new Font("Segoe UI", 13F, FontStyle.Regular);
            foreach (DataGridViewColumn col in grid.Columns)
            {
                var keep = string.Equals(col.Name, columnName, StringComparison.Ordinal)
                    || string.Equals(col.HeaderText, columnName, StringComparison.Ordinal);
                col.Visible = keep;
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                col.Resizable = DataGridViewTriState.True;
                col.MinimumWidth = 80;
            }
        }

        /// <summary>
        /// Case-insensitive linear search of the names grid: the first match is selected, made
        /// current and scrolled to the top; a missing name leaves the selection as it was.
        /// </summary>
        private void SelectBrowseName(string baseName)
        {
            for (var r = 0; r < dgvBrowseNames.Rows.Count; r++)
            {
                var value = dgvBrowseNames.Rows[r].Cells["Наименование"]?.Value?.ToString();
                if (string.Equals(value, baseName, StringComparison.OrdinalIgnoreCase))
                {
                    dgvBrowseNames.ClearSelection();
                    dgvBrowseNames.Rows[r].Selected = true;
                    if (dgvBrowseNames.Columns.Contains("Наименование"))
                    {
                        dgvBrowseNames.CurrentCell = dgvBrowseNames.Rows[r].Cells["Наименование"];
                    }

                    dgvBrowseNames.FirstDisplayedScrollingRowIndex = Math.Max(0, r);
                    break;
                }
            }
        }

        /// <summary>
        /// true shows the browse split over the price grid and restores its splitter; false
        /// remembers the splitter and shows the price grid instead.
        /// </summary>
        private void ShowBrowsePanels(bool browseVisible)
        {
            EnsureBrowseSplit();
            if (TLPPriceList.Controls["priceGridHost"] is Panel gridHost)
            {
                gridHost.Dock = DockStyle.Fill;
                // The host panel gets at least 8 pixels of top padding in both modes, so switching
                // never shifts the grids vertically.
                if (gridHost.Padding.Top < 8)
                {
                    gridHost.Padding = new Padding(0, 8, 0, 0);
                }
            }

            if (browseVisible)
            {
                dgvPriceList.Visible = false;
                splitNameMgBrowse.Visible = true;
                splitNameMgBrowse.Dock = DockStyle.Fill;
                splitNameMgBrowse.BringToFront();
                // Splitter target: the remembered distance when above 80, else half the width but
                // at least 180, then capped at width − 120 with a floor of 120. Width 1000 with
                // nothing remembered gives 500; a remembered 950 is capped to 880.
                var totalWidth = Math.Max(200, splitNameMgBrowse.Width);
                var desired = _browseSplitterDistance > 80
                    ? _browseSplitterDistance
                    : Math.Max(180, totalWidth / 2);
                desired = Math.Min(desired, Math.Max(120, totalWidth - 120));
                // Setting SplitterDistance can throw while the split is not laid out yet; the
                // value is then simply not applied.
                try
                {
                    splitNameMgBrowse.SplitterDistance = desired;
                }
                catch
                {
                    // ignore layout timing
                }
            }
            else
            {
                // The position is saved before hiding, because a hidden split cannot report the
                // user's last layout when browse mode comes back.
                if (splitNameMgBrowse.SplitterDistance > 80)
                {
                    _browseSplitterDistance = splitNameMgBrowse.SplitterDistance;
                }

                splitNameMgBrowse.Visible = false;
                dgvPriceList.Visible = true;
                dgvPriceList.Dock = DockStyle.Fill;
                dgvPriceList.ColumnHeadersVisible = true;
                dgvPriceList.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
                dgvPriceList.BringToFront();
            }
        }

        /// <summary>
        /// Opens offers for one base name and dosage: resets the supplier filter, binds and formats
        /// the price grid, shows it, filters it to the exact name and dosage and hands it the
        /// keyboard focus. A null table or blank name leaves the current view unchanged.
        /// </summary>
        private void ShowOffersView(string baseName, string mgDisplay)
        {
            if (_fullPriceTable == null || string.IsNullOrWhiteSpace(baseName))
            {
                return;
            }

            // The browse splitter is remembered here as well, since ShowBrowsePanels(false) runs
            // only after the grid has been rebound.
            if (splitNameMgBrowse != null && splitNameMgBrowse.SplitterDistance > 80)
            {
                _browseSplitterDistance = splitNameMgBrowse.SplitterDistance;
            }

            _selectedBaseName = baseName;
            // ?? binds tighter than ?:, so a null mgDisplay becomes an empty string, and the
            // placeholder EmptyMgDisplay also becomes empty.
            _selectedMg = mgDisplay == EmptyMgDisplay ? string.Empty : mgDisplay ?? string.Empty;

            // The combo is reset to all suppliers under suppression so
            // ApplySupplierFilterFromCombo does not run; the committed index and filter are set
            // directly below.
            _suppressSupplierFilterEvents = true;
            if (comboSupplierFilter.Items.Count > 0)
            {
                comboSupplierFilter.SelectedIndex = 0;
            }

            _suppressSupplierFilterEvents = false;

            _committedSupplierFilterIndex = comboSupplierFilter.SelectedIndex;
            _selectedSupplierFilter = string.Empty;
            btnClearSupplierFilter.Visible = false;

            // Binding comes before column setup because ApplyOffersColumns works on the columns
            // the binding generates.
            BindOffersTable();
            ApplyOffersColumns();
            ShowBrowsePanels(false);

            var escapedBase = _selectedBaseName.Replace("'", "''");
            var escapedMg = _selectedMg.Replace("'", "''");
            try
            {
                // The filter uses the stored, unescaped values with single quotes doubled,
                // matching the strings EnsureDerivedBrowseColumns put in the derived columns.
                bsPriceList.Filter = $"[Базовое наименование] = '{escapedBase}' AND [МГ] = '{escapedMg}'";
            }
            catch (EvaluateException ex)
            {
                // A failing filter is logged and removed, so the grid then lists the whole price
                // table.
                AppDebugLog.Error("PriceList", "Не удалось применить фильтр наименование+МГ", ex);
                bsPriceList.RemoveFilter();
            }

            FocusOffersGridForInput();
        }

        /// <summary>
        /// BeginInvoke needs a window handle, hence the early return. The deferred call re-checks
        /// the mode and visibility, because the user may have left offers before it runs, then
        /// selects a first row and focuses the grid so quantity keys land on a row.
        /// </summary>
        private void FocusOffersGridForInput()
        {
            if (!IsHandleCreated)
            {
                return;
            }

            BeginInvoke(new Action(() =>
            {
                if (_browseMode != PriceBrowseMode.Offers || !dgvPriceList.Visible)
                {
                    return;
                }

                EnsureOffersRowSelected();
                dgvPriceList.Focus();
            }));
        }

        /// <summary>
        /// После перевода в режим «поставщики» выделяет первую строку (режим просмотра всегда с выделением).
        /// </summary>
        private bool EnsureOffersRowSelected()
        {
            if (_browseMode != PriceBrowseMode.Offers || dgvPriceList.Rows.Count == 0)
            {
                return false;
            }

            if (dgvPriceList.SelectedRows.Count > 0)
            {
                return true;
            }

            // Selects the first row that is not the new-row placeholder under
            // _suppressPriceListSelectionEvents, so dgvPriceList_SelectionChanged does not stop
            // the search-reset timer; the labels are then refreshed here instead. Returns true
            // when a row is or already was selected.
            for (var r = 0; r < dgvPriceList.Rows.Count; r++)
            {
                var row = dgvPriceList.Rows[r];
                if (row.IsNewRow)
                {
                    continue;
                }

                _suppressPriceListSelectionEvents = true;
                try
                {
                    row.Selected = true;
                    var focusColumn = GetPreferredOffersSelectionColumnIndex();
                    if (focusColumn >= 0 && focusColumn < row.Cells.Count)
                    {
                        dgvPriceList.CurrentCell = row.Cells[focusColumn];
                    }
                }
                finally
                {
                    _suppressPriceListSelectionEvents = false;
                }

                ShowMePriceWithMarkupPercentForSelectedGood();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers the Наименование column; otherwise column 3, which holds the product name after
        /// ApplyPriceListTable's renaming, or column 0 for narrow grids.
        /// </summary>
        private int GetPreferredOffersSelectionColumnIndex()
        {
            if (dgvPriceList.Columns.Contains("Наименование"))
            {
                return dgvPriceList.Columns["Наименование"].Index;
            }

            return dgvPriceList.Columns.Count > 3 ? 3 : 0;
        }

        /// <summary>
        /// _browseMode becomes Offers first and the full table is bound through bsPriceList with
        /// both grid flags raised, so selection events fired by the rebinding are ignored; the
        /// finally block lifts the flags and refreshes the labels even when binding throws.
        /// </summary>
        private void BindOffersTable()
        {
            try
            {
                _suppressBrowseEvents = true;
                _suppressPriceListSelectionEvents = true;
                _browseMode = PriceBrowseMode.Offers;

                try
                {
                    bsPriceList.RemoveFilter();
                }
                catch
                {
                    bsPriceList.Filter = string.Empty;
                }

                bsPriceList.DataSource = _fullPriceTable;
                dgvPriceList.DataSource = bsPriceList;
                dgvPriceList.AutoGenerateColumns = true;
                dgvPriceList.Font = new Font("Segoe UI", 13F, FontStyle.Regular);
                dgvPriceList.AllowUserToResizeColumns = true;
                if (dgvPriceList.Rows.Count > 0)
                {
                    dgvPriceList.ClearSelection();
                }
            }
            finally
            {
                _suppressPriceListSelectionEvents = false;
                _suppressBrowseEvents = false;
                // The labels are refreshed after the flags are lifted, and with no current row
                // they are cleared.
                ShowMePriceWithMarkupPercentForSelectedGood();
            }
        }

        /// <summary>
        /// All columns are made visible, then the id columns 0–2, the description 8 and columns 11
        /// and 12 are hidden by position, and the optional and derived columns by name, before
        /// fixed widths are set. The positions assume the column order produced by
        /// ApplyPriceListTable.
        /// </summary>
        private void ApplyOffersColumns()
        {
            if (dgvPriceList.Columns.Count == 0)
            {
                return;
            }

            foreach (DataGridViewColumn col in dgvPriceList.Columns)
            {
                col.Visible = true;
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                col.Resizable = DataGridViewTriState.True;
            }

            // Hide identifiers
            if (dgvPriceList.Columns.Count > 0) dgvPriceList.Columns[0].Visible = false;
            if (dgvPriceList.Columns.Count > 1) dgvPriceList.Columns[1].Visible = false;
            if (dgvPriceList.Columns.Count > 2) dgvPriceList.Columns[2].Visible = false;
            // Спрятать описание и служебные столбцы
            if (dgvPriceList.Columns.Count > 7) dgvPriceList.Columns[7].Visible = true; // срок годности
            if (dgvPriceList.Columns.Count > 8) dgvPriceList.Columns[8].Visible = false; // описание
            if (dgvPriceList.Columns.Count > 11) dgvPriceList.Columns[11].Visible = false;
            if (dgvPriceList.Columns.Count > 12) dgvPriceList.Columns[12].Visible = false;
            HideOptionalColumn("Торговое название");
            HideOptionalColumn("Дозировка");
            HideOptionalColumn("Наценка %");
            HideOptionalColumn("Базовое наименование");
            HideOptionalColumn("МГ");

            // Column widths
            if (dgvPriceList.Columns.Count > 3) dgvPriceList.Columns[3].Width = 760; // Наименование
            // Widths are set only when the column exists, so a narrower table keeps its generated
            // layout for the missing positions.
            if (dgvPriceList.Columns.Count > 4) dgvPriceList.Columns[4].Width = 150; // Поставщик
            if (dgvPriceList.Columns.Count > 5) dgvPriceList.Columns[5].Width = 120; // Цена
            if (dgvPriceList.Columns.Count > 6) dgvPriceList.Columns[6].Width = 100; // Остаток
            if (dgvPriceList.Columns.Count > 7) dgvPriceList.Columns[7].Width = 140; // Срок годности
            if (dgvPriceList.Columns.Count > 9) dgvPriceList.Columns[9].Width = 100; // Заказ
            if (dgvPriceList.Columns.Count > 10) dgvPriceList.Columns[10].Width = 100; // Сумма
        }

        /// <summary>
        /// Ignored while suppressed or outside browse mode. A new name forgets the chosen dosage
        /// and fills the dosage grid; no selection or a blank name forgets the name and empties
        /// that grid.
        /// </summary>
        private void dgvBrowseNames_SelectionChanged(object sender, EventArgs e)
        {
            if (_suppressBrowseEvents || _browseMode != PriceBrowseMode.Browse)
            {
                return;
            }

            if (dgvBrowseNames.SelectedRows.Count == 0)
            {
                _selectedBaseName = string.Empty;
                ClearMgPanel();
                return;
            }

            var baseName = dgvBrowseNames.SelectedRows[0].Cells["Наименование"]?.Value?.ToString() ?? string.Empty;
            _selectedBaseName = baseName;
            _selectedMg = string.Empty;
            if (string.IsNullOrWhiteSpace(baseName))
            {
                ClearMgPanel();
                return;
            }

            FillMgPanelForName(baseName);
            ShowMePriceWithMarkupPercentForSelectedGood();
        }

        /// <summary>
        /// Header clicks (row −1) and rows out of range are ignored, as are clicks outside browse
        /// mode or with no chosen name.
        /// </summary>
        private void dgvBrowseMg_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (_suppressBrowseEvents || e.RowIndex < 0 || e.RowIndex >= dgvBrowseMg.Rows.Count)
            {
                return;
            }

            if (_browseMode != PriceBrowseMode.Browse || string.IsNullOrWhiteSpace(_selectedBaseName))
            {
                return;
            }

            // The clicked dosage text, possibly EmptyMgDisplay, is passed on as is and mapped back
            // to an empty string inside ShowOffersView.
            var mgDisplay = dgvBrowseMg.Rows[e.RowIndex].Cells["МГ"]?.Value?.ToString() ?? string.Empty;
            ShowOffersView(_selectedBaseName, mgDisplay);
        }

        /// <summary>Esc: предложения → панель наименований и МГ.</summary>
        private void NavigateBrowseBack()
        {
            // _selectedBaseName is kept, so ShowBrowseView reselects it and shows its dosages
            // again; only the dosage is forgotten.
            if (_browseMode == PriceBrowseMode.Offers)
            {
                _selectedMg = string.Empty;
                ShowBrowseView();
            }
        }

        /// <summary>
        /// Unlike NavigateBrowseBack this forgets the chosen name as well, so the names list comes
        /// back with no selection, still narrowed by the current search text; the debounce timer
        /// and the search-clearing paths end here.
        /// </summary>
        private void ResetBrowseToNames()
        {
            _selectedBaseName = string.Empty;
            _selectedMg = string.Empty;
            ShowBrowseView();
        }

        /// <summary>
        /// Backspace только в режиме предложений — при наведении на строку с количеством.
        /// В режиме поиска Backspace укорачивает строку поиска (дебаунс 180 мс).
        /// </summary>
        private void HandleBackspaceInPriceList(int rowIndex, string idPriceListItem)
        {
            // In offers mode a row with a quantity in cell 9 loses it, through deleteGood when the
            // row has an item id and otherwise by clearing cells 9 and 10 in the grid only.
            if (_browseMode == PriceBrowseMode.Offers)
            {
                if (rowIndex >= 0
                    && rowIndex < dgvPriceList.Rows.Count
                    && dgvPriceList.Rows[rowIndex].Cells.Count > 9
                    && !string.IsNullOrWhiteSpace(dgvPriceList.Rows[rowIndex].Cells[9].Value?.ToString() ?? string.Empty))
                {
                    if (!string.IsNullOrEmpty(idPriceListItem))
                    {
                        deleteGood(rowIndex, idPriceListItem);
                    }
                    else
                    {
                        dgvPriceList.Rows[rowIndex].Cells[9].Value = string.Empty;
                        dgvPriceList.Rows[rowIndex].Cells[10].Value = string.Empty;
                    }

                    return;
                }

                // With no quantity on the row, Backspace leaves offers for the names list with no
                // chosen name, and focus moves to the names grid when it is visible.
                ResetBrowseToNames();
                if (dgvBrowseNames != null && dgvBrowseNames.Visible)
                {
                    dgvBrowseNames.Focus();
                }

                return;
            }

            // In browse mode an empty search has nothing to remove, so the key does nothing.
            if (GoodsFilter.Length == 0)
            {
                return;
            }

            // The last search character is dropped: Аспи becomes Асп and refreshes after the
            // debounce, while removing the final character refreshes at once and stops the reset
            // timer.
            GoodsFilter = GoodsFilter.Substring(0, GoodsFilter.Length - 1);
            txtSearchGoodNameInPriceList.Text = GoodsFilter;
            ScheduleBrowseSearchRefresh(GoodsFilter.Length == 0);

            if (GoodsFilter.Length == 0)
            {
                timerForResetSearch.Enabled = false;
                timerForResetSearch.Stop();
            }
            else
            {
                timerForResetSearch.Enabled = true;
                timerForResetSearch.Start();
            }
        }

        /// <summary>
        /// загрузка информации % наценки сохраненного в настройках и применение его для наценки на прайс лист
        /// </summary>
        private void loadInfoAboutDefaultMarkup()
        {
            // Source order: the consignee's stored markup; else the ClientMarkupPercent setting;
            // else, when that is 0 or less, IntDefaultPercentMarkup; a negative result becomes 0.
            // No stored value, ClientMarkupPercent 0 and IntDefaultPercentMarkup 25 give 25.
            decimal initialMarkup = 0m;
            var markupFromDb = ConsigneeHelper.GetClientMarkupPercent(_WorkWithConsignee);
            if (markupFromDb.HasValue)
            {
                initialMarkup = markupFromDb.Value;
            }
            else
            {
                initialMarkup = Settings.Default.ClientMarkupPercent;
                if (initialMarkup <= 0)
                {
                    initialMarkup = Settings.Default.IntDefaultPercentMarkup;
                }

                if (initialMarkup < 0)
                {
                    initialMarkup = 0m;
                }

                // Миграция старого глобального значения в конкретного получателя
                if (!string.IsNullOrWhiteSpace(_WorkWithConsignee))
                {
                    try
                    {
                        // Writing the value to the consignee makes later loads take the first
                        // branch; a failure is ignored and the value is still used for this
                        // session.
                        ConsigneeHelper.SetClientMarkupPercent(_WorkWithConsignee, initialMarkup);
                    }
                    catch
                    {
                        // ignore
                    }
                }
            }

            // _percentageAsDefault is set before numericPercent.Value, so
            // numericPercent_ValueChanged sees equal values and leaves the default check box
            // checked, while _suppressMarkupPersist stops it from saving the value again.
            _percentageAsDefault = initialMarkup;

            _suppressMarkupPersist = true;
            try
            {
                numericPercent.DecimalPlaces = 2;
                numericPercent.Increment = 0.1m;
                // The value is clamped to the control's range; with the NumericUpDown default of 0
                // to 100, a stored 150 shows as 100.
                numericPercent.Value = Math.Max(numericPercent.Minimum, Math.Min(numericPercent.Maximum, initialMarkup));
            }
            finally
            {
                _suppressMarkupPersist = false;
            }
        }

        /// <summary>
        /// Every row gets the same default markup; the row argument is not read.
        /// </summary>
        private decimal GetMarkupPercentForRow(DataGridViewRow row)
        {
            return _percentageAsDefault;
        }

        /// <summary>
        /// создать вкладку
        /// </summary>
        /// <param name="SupplierName">имя вкладки</param>
        public void loadSupplierTabs(string SupplierName)
        {
            // An empty supplier name makes the cart tab, titled Корзина and tagged cart; any other
            // name makes a supplier tab titled with that name.
            string nameTab;
            if (SupplierName == string.Empty)
            {
                nameTab = "Корзина";
            }
            else
                nameTab = SupplierName;

            TabPage tabPage = new TabPage(nameTab);

            if (SupplierName == string.Empty)
            {
                tabPage.Tag = "cart";
            }

            // Each tab hosts a UCOrderItems for that supplier, with this control as its
            // ParentForm.
            UCOrderItems userControlNew = new UCOrderItems(SupplierName);
            userControlNew.ParentForm = this;
            userControlNew.Dock = DockStyle.Fill;
            tabPage.Controls.Add(userControlNew);

            // Each new tab is selected as it is added, so after a full reload the last supplier
            // tab ends up selected.
            tabOrderItems.TabPages.Add(tabPage);
            tabOrderItems.SelectTab(tabPage);
        }

        /// <summary>
        /// загрузить во вкладки товары из корзины
        /// </summary>
        public void loadTempOrderItems()
        {
            string connectionString = AppConfig.SqliteConnectionString;

            // The consignee is inlined into the SQL with single quotes doubled; group by yields
            // one row per supplier that has cart rows for this consignee.
            string sqlText = @"
select 
[SupplierName]
from [TempOrderItems]
where [ConsigneeName] = '" + (_WorkWithConsignee ?? string.Empty).Replace("'", "''") + @"'
group by [SupplierName]
";

            // Old pages are disposed before Clear so their hosted controls are released, and the
            // cart tab is recreated first even if the supplier query then fails.
            foreach (TabPage oldPage in tabOrderItems.TabPages.Cast<TabPage>().ToList())
                oldPage.Dispose();
            tabOrderItems.TabPages.Clear();
            loadSupplierTabs(string.Empty);

            using (SQLiteConnection connectionSQLite = new SQLiteConnection(connectionString))
            {
                try
                {
                    connectionSQLite.Open();
                    using (var command = new SQLiteCommand(sqlText, connectionSQLite))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Supplier tabs follow in the order the grouped query returns them.
                            loadSupplierTabs(reader.GetString(0));
                        }
                    }
                }
                catch (Exception error)
                {
                    // A query error is shown as a toast, leaving the cart tab and any supplier
                    // tabs created before the failure.
                    ToastNotification.ShowError("Ошибка при создании вкладок: " + error.Message);
                }
                finally
                {
                    connectionSQLite.Close();
                }
            }

            dgvPriceList.Focus();
        }

        /// <summary>
        /// загрузить новый прайс-лист на основании выбранного поставщика
        /// </summary>
        public void loadPriceListV2()
        {
            // Loads every supplier's rows; ApplyPriceListTable already shows browse view, and the
            // filter call that follows redraws it through ShowBrowseView.
            ApplyPriceListTable(LoadPriceListTable(string.Empty));
            ApplyPriceListFilters();
        }

        /// <summary>
        /// загрузить новый прайс-лист на основании выбранного поставщика
        /// </summary>
        /// <param name="supplierFilter">поставщик</param>
        private void loadPriceListV2(string supplierFilter)
        {
            // The supplier filter is applied in memory after the full table is loaded, not in SQL,
            // and it narrows only the offers grid.
            ApplyPriceListTable(LoadPriceListTable(string.Empty));
            _selectedSupplierFilter = supplierFilter ?? string.Empty;
            ApplyPriceListFilters();
        }

        /// <summary>
        /// загрузка всего прайс-листа
        /// </summary>
        /// <param name="FilterAddon">Добавочная строка для запроса полного прайс-листа</param>
        public void loadPriceListV1(string FilterAddon)
        {
            string connectionString = AppConfig.SqliteConnectionString;
            // FilterAddon is appended as raw SQL between the WHERE conditions and ORDER BY, so a
            // non-empty value has to continue the condition, for example starting with AND. Only
            // rows with a positive available count for this consignee's code are returned.
            string sqlText = @"
select
pl.[GoodCode] as [Код товара],
pl.[GoodName] as [Наименование],
pl.[ProducerName] as [Производитель],
pl.[SupplierName] as [Поставщик],
pl.[BestBefore] as [Срок годности],
pl.[JNVLS] as [ЖНВЛП?],
pl.[AvaibleCount] as [Доступно],
pl.[PriceSupplierWithNDS] as [Цена],
pl.[CountIWantBuy] as [Заказано],
pl.[SumIWantBuy] as [Сумма],
pl.[Marked] as [Признак маркировки]
from [PriceList] pl
where pl.AvaibleCount > 0
and pl.ConsigneesCode = (select codeConsignees from Consignees where ConsigneesName = @consigneeName)
" + FilterAddon + @"
order by pl.goodname asc
";
            // The connection is closed in finally rather than disposed by a using block; the
            // adapter keeps a reference to it in daPriceList.
            SQLiteConnection connectionSQLite = new SQLiteConnection(connectionString);
            try
            {
                connectionSQLite.Open();

                daPriceList = new SQLiteDataAdapter(sqlText, connectionSQLite);
                daPriceList.SelectCommand.Parameters.AddWithValue("@consigneeName", _WorkWithConsignee ?? string.Empty);
                dsPriceList = new DataSet();
                daPriceList.Fill(dsPriceList, "PriceList");

                // The table is bound directly to dgvPriceList, bypassing bsPriceList, so the
                // offers filters do not act on this view.
                dgvPriceList.DataSource = dsPriceList.Tables["PriceList"];
                BindingSource bs = new BindingSource();
                bs.DataSource = dsPriceList.Tables["PriceList"];

                dgvPriceList.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;

                dgvPriceList.RowHeadersVisible = false;
                // Every column except index 9 is read-only, so only that column accepts typing in
                // the grid.
                dgvPriceList.Columns[0].ReadOnly = true;
                dgvPriceList.Columns[1].ReadOnly = true;
                dgvPriceList.Columns[2].ReadOnly = true;
                dgvPriceList.Columns[3].ReadOnly = true;
                dgvPriceList.Columns[4].ReadOnly = true;
                dgvPriceList.Columns[5].ReadOnly = true;
                dgvPriceList.Columns[6].ReadOnly = true;
                dgvPriceList.Columns[7].ReadOnly = true;
                dgvPriceList.Columns[8].ReadOnly = true;
                dgvPriceList.Columns[9].ReadOnly = false;
                dgvPriceList.Columns[10].ReadOnly = true;

                // N0 shows column 9 as a whole number with group separators.
                dgvPriceList.Columns[9].DefaultCellStyle.Format = "N0";
                dgvPriceList.DefaultCellStyle.Font = new Font("Segoe UI", 10f, FontStyle.Regular);

                dgvPriceList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                dgvPriceList.Columns["Код товара"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                // The code column stays in the grid but is shrunk to 1 pixel wide, so it is
                // effectively hidden while its value remains readable from code.
                dgvPriceList.Columns["Код товара"].Width = 1;
                dgvPriceList.Columns["Наименование"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                dgvPriceList.Columns["Производитель"].Width = 200;
                dgvPriceList.Columns["Поставщик"].Width = 130;
                dgvPriceList.Columns["Срок годности"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                dgvPriceList.Columns["ЖНВЛП?"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            }
            catch (Exception e)
            {
                ToastNotification.ShowError("Ошибка загрузки прайс-листа: " + e.Message);
            }
            finally
            {
                connectionSQLite.Close();
            }

        }

        /// <summary>
        /// Добавить в корзину
        /// </summary>
        /// <param name="GoodCode"></param>
        /// <param name="GoodName"></param>
        /// <param name="SupplierName"></param>
        /// <param name="ItemConsigner"></param>
        /// <param name="BestBefore"></param>
        /// <param name="CountItem"></param>
        /// <param name="SumItem"></param>
        /// <param name="PriceItem"></param>
        private void AddItemInOrdersItems(string GoodCode, string GoodName, string SupplierName, string ItemConsigner, string BestBefore, string CountItem, string SumItem, string PriceItem)
        {
            // Upserts a cart row: a count over the identifying columns decides between updating
            // count and sum and inserting all eight values in table order, then the cart tabs are
            // rebuilt whether or not the write succeeded.
            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                string sqlInsert = @"
insert into [TempOrderItems] values (
@GoodCode,
@GoodName,
@SupplierName,
@ItemConsigner,
@CountItem,
@SumItem,
@PriceItem,
@BestBefore
)
";
                // The check and the update match on code, name, supplier, consignee, price and
                // best-before date, so the same good at another price or date becomes a separate
                // cart row.
                string check = @"
select count(GoodCode) from TempOrderItems where
GoodCode = @GoodCode and
GoodName = @GoodName and
SupplierName = @SupplierName and
ConsigneesName = @ItemConsigner and
SupplierPrice = @PriceItem and
BestBefore  = @BestBefore
";
                string update = @"
update TempOrderItems
set OrderedCountItems = @CountItem,
SumOrderedItems = @SumItem
where
GoodCode = @GoodCode and
GoodName = @GoodName and
SupplierName = @SupplierName and
ConsigneesName = @ItemConsigner and
SupplierPrice = @PriceItem and
BestBefore  = @BestBefore
";
                // Local factory giving each of the three statements the same eight parameters;
                // null arguments become empty strings.
                SQLiteCommand CreateCommand(string sql)
                {
                    var cmd = new SQLiteCommand(sql, cn);
                    cmd.Parameters.AddWithValue("@GoodCode", GoodCode ?? string.Empty);
                    cmd.Parameters.AddWithValue("@GoodName", GoodName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@SupplierName", SupplierName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@ItemConsigner", ItemConsigner ?? string.Empty);
                    cmd.Parameters.AddWithValue("@CountItem", CountItem ?? string.Empty);
                    cmd.Parameters.AddWithValue("@SumItem", SumItem ?? string.Empty);
                    cmd.Parameters.AddWithValue("@PriceItem", PriceItem ?? string.Empty);
                    cmd.Parameters.AddWithValue("@BestBefore", BestBefore ?? string.Empty);
                    return cmd;
                }

                try
                {
                    cn.Open();
                    if (Convert.ToInt32(CreateCommand(check).ExecuteScalar()) > 0)
                    {
                        CreateCommand(update).ExecuteNonQuery();
                    }
                    else
                    {
                        CreateCommand(sqlInsert).ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    ToastNotification.ShowError("Ошибка заполнения корзины: " + e.Message);
                }
                finally
                {
                    cn.Close();
                }

                loadTempOrderItems();
            }
        }

        /// <summary>
        /// Создание текущего заказа
        /// </summary>
        private void btnSendOrder_Click(object sender, EventArgs e)
        {
            var connectionString = AppConfig.SqliteConnectionString;
            // Creates one Orders row in state SAVE holding the consignee's item count and sum over
            // cart rows with a positive count, copies each dgvOrder row into OrderItems linked by
            // order number, and then empties the cart through EraseOrder.
            var orderNumber = OrderNumberHelper.AllocateForNewOrder();

            var date = DateTime.Now.ToString("yyyy-MM-dd");
            using (var cn = new SQLiteConnection(connectionString))
            {
                try
                {
                    cn.Open();

                    string countOfItemsInOrder = @"select count(GoodCode) from TempOrderItems where OrderedCountItems > 0 and ConsigneesName = @ItemConsigner";
                    string sumOfOrder = @"select sum(SumOrderedItems) from TempOrderItems where OrderedCountItems > 0 and ConsigneesName = @ItemConsigner";

                    SQLiteCommand GetCountOfItems = new SQLiteCommand(countOfItemsInOrder, cn);
                    SQLiteCommand GetSumOfOrder = new SQLiteCommand(sumOfOrder, cn);
                    GetCountOfItems.Parameters.AddWithValue("@ItemConsigner", _WorkWithConsignee ?? string.Empty);
                    GetSumOfOrder.Parameters.AddWithValue("@ItemConsigner", _WorkWithConsignee ?? string.Empty);

                    // Count and sum are read back as strings; with no qualifying rows the sum is
                    // DBNull, which Convert.ToString turns into an empty string passed as
                    // @OrderSum.
                    countOfItemsInOrder = Convert.ToString(GetCountOfItems.ExecuteScalar());
                    sumOfOrder = Convert.ToString(GetSumOfOrder.ExecuteScalar());

                    // The date string from DateTime.Now is passed through strftime so it is stored
                    // as YYYY-MM-DD.
                    string createNewOrder = @"
insert into [Orders] (OrderNumber, OrderDate, OrderedItemsCount, OrderSum, OrderState)
values
(
@OrderNumber,
(select strftime('%Y-%m-%d', @OrderDate)),
@OrderedItemsCount,
@OrderSum,
'SAVE'
)
";
                    var createOrderCommand = new SQLiteCommand(createNewOrder, cn);
                    createOrderCommand.Parameters.AddWithValue("@OrderNumber", orderNumber ?? string.Empty);
                    createOrderCommand.Parameters.AddWithValue("@OrderDate", date);
                    createOrderCommand.Parameters.AddWithValue("@OrderedItemsCount", countOfItemsInOrder);
                    createOrderCommand.Parameters.AddWithValue("@OrderSum", sumOfOrder);
                    createOrderCommand.ExecuteNonQuery();

                    // Cell positions map to 0 code, 1 name, 2 supplier, 3 consignee, 4 price, 5
                    // count, 6 sum, 7 best-before, 8 producer and 9 producer price; the order id,
                    // supplier code and consignee code are resolved by subqueries on order number
                    // and names.
                    foreach (DataGridViewRow item in dgvOrder.Rows)
                    {
                        string addItemInOrder = @"
    insert into OrderItems (idOrder, GoodCode, GoodName, codeSuppliers, codeConsignees, OrderedCountItems, SupplierPrice, SumOrderedItems, BestBefore, ProducerName, ProducerPrice)
    values
    (
        (select idOrder from Orders where OrderNumber = @OrderNumber),
        @GoodCode,
        @GoodName,
        (select codeSuppliers from Suppliers where SuppliersName = @SuppliersName),
        (select codeConsignees from Consignees where ConsigneesName = @ConsigneesName),
        @OrderedCountItems,
        @SupplierPrice,
        @SumOrderedItems,
        @BestBefore,
        @ProducerName,
        @ProducerPrice
    )
    ";
                        var addItemCommand = new SQLiteCommand(addItemInOrder, cn);
                        addItemCommand.Parameters.AddWithValue("@OrderNumber", orderNumber ?? string.Empty);
                        addItemCommand.Parameters.AddWithValue("@GoodCode", item.Cells[0].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@GoodName", item.Cells[1].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@SuppliersName", item.Cells[2].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@ConsigneesName", item.Cells[3].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@OrderedCountItems", item.Cells[5].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@SupplierPrice", item.Cells[4].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@SumOrderedItems", item.Cells[6].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@BestBefore", item.Cells[7].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@ProducerName", item.Cells[8].Value.ToString());
                        addItemCommand.Parameters.AddWithValue("@ProducerPrice", item.Cells[9].Value.ToString());
                        addItemCommand.ExecuteNonQuery();
                    }

                    // The cart is cleared only after every dgvOrder row has been copied; any
                    // exception before this point skips the clearing and shows a toast instead.
                    EraseOrder();
                }
                catch (Exception err)
                {
                    ToastNotification.ShowError("Ошибка формирования заказа: " + err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        private void dgvPriceList_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Clears the search and rebuilds the names list without waiting for the debounce.
        /// </summary>
        private void btnClearSearchInPriceList_Click(object sender, EventArgs e)
        {
            txtSearchGoodNameInPriceList.Text = string.Empty;
            GoodsFilter = string.Empty;
            ScheduleBrowseSearchRefresh(true);
        }
        #region Очистка корзины
        private void btnEraseOrder_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// очистить список в корзине
        /// </summary>
        private void EraseOrder()
        {
            // Clears the ordered count and sum in PriceList for goods in this consignee's cart,
            // then deletes the consignee's cart rows and rebuilds the tabs; the update has to run
            // first because it reads the rows the delete removes.
            var connectionString = AppConfig.SqliteConnectionString;

            // UPDATE ... FROM joins PriceList to the consignee's cart rows on code and name only;
            // supplier and price from the subquery are selected but not compared.
            string sqlUpdatePriceListCountIWantBuy = @"
update PriceList set 
[CountIWantBuy] = null,
[SumIWantBuy] = null
from (select GoodCode, GoodName, SupplierName, SupplierPrice from TempOrderItems where ConsigneesName = @ItemConsigner) as tempOrder
where
tempOrder.GoodCode = PriceList.GoodCode
and tempOrder.GoodName = PriceList.GoodName
";
            string sqlDeleteAllItemsInTempOrder = @"delete from TempOrderItems where ConsigneesName = @ItemConsigner";

            using (var cn = new SQLiteConnection(connectionString))
            {
                try
                {
                    cn.Open();

                    SQLiteCommand UpdatePriceListCountIWantBuy = new SQLiteCommand(sqlUpdatePriceListCountIWantBuy, cn);
                    SQLiteCommand DeleteAllItemsInTempOrder = new SQLiteCommand(sqlDeleteAllItemsInTempOrder, cn);
                    UpdatePriceListCountIWantBuy.Parameters.AddWithValue("@ItemConsigner", _WorkWithConsignee ?? string.Empty);
                    DeleteAllItemsInTempOrder.Parameters.AddWithValue("@ItemConsigner", _WorkWithConsignee ?? string.Empty);

                    UpdatePriceListCountIWantBuy.ExecuteNonQuery();
                    DeleteAllItemsInTempOrder.ExecuteNonQuery();

                    loadTempOrderItems();
                }
                catch (Exception err)
                {
                    ToastNotification.ShowError("Ошибка очистки корзины: " + err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Символы для поиска: кириллица и латиница; при allowDigitsAndSeparators добавляются цифры, пробел, точка и запятая.
        /// </summary>
        private static bool IsGoodsSearchKey(char keyChar, bool allowDigitsAndSeparators = true)
        {
            // Accepts Latin A–Z and a–z and the Cyrillic ranges А–Я and а–я; Ё and ё lie outside
            // those ranges and are not accepted.
            if ((keyChar >= 'A' && keyChar <= 'Z')
                || (keyChar >= 'a' && keyChar <= 'z')
                || (keyChar >= 'А' && keyChar <= 'Я')
                || (keyChar >= 'а' && keyChar <= 'я')
                || keyChar == 'm')
            {
                return true;
            }

            if (!allowDigitsAndSeparators)
            {
                return false;
            }

            // When allowDigitsAndSeparators is false, digits, space, dot and comma fall through to
            // false so the offers grid can use them as quantity and command keys.
            return (keyChar >= '0' && keyChar <= '9')
                || keyChar == ' '
                || keyChar == '.'
                || keyChar == ',';
        }

        /// <summary>
        /// В прайс-листе: Esc, цифры заказа, удаление позиции с клавиатуры.
        /// В режиме браузера — поиск по вхождению в название (дебаунс 180 мс).
        /// </summary>
        private void dgvPriceList_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Esc leaves offers for the names list; in browse mode it clears the search and shows
            // the full list at once.
            if (e.KeyChar == (char)Keys.Escape)
            {
                if (_browseMode != PriceBrowseMode.Browse)
                {
                    NavigateBrowseBack();
                    return;
                }

                txtSearchGoodNameInPriceList.Text = string.Empty;
                GoodsFilter = string.Empty;
                ScheduleBrowseSearchRefresh(true);
                return;
            }

            // index stays −1 and the id empty outside offers or without a selected row, which
            // later branches use to skip row work.
            var index = -1;
            var idPriceListItem = string.Empty;

            // In offers mode a quantity start key first makes sure a row is selected and the grid
            // focused, so the index read next points at a real row.
            if (_browseMode == PriceBrowseMode.Offers)
            {
                if (IsOrderQuantityStartKey(e.KeyChar))
                {
                    EnsureOffersRowSelected();
                    if (!dgvPriceList.Focused)
                    {
                        dgvPriceList.Focus();
                    }
                }

                // The item id is read from cell 11 of the selected row, only when the row has more
                // than 11 cells.
                if (dgvPriceList.SelectedRows.Count > 0)
                {
                    index = dgvPriceList.SelectedRows[0].Index;
                    if (index >= 0 && index < dgvPriceList.Rows.Count && dgvPriceList.Rows[index].Cells.Count > 11)
                    {
                        idPriceListItem = dgvPriceList.Rows[index].Cells[11].Value?.ToString() ?? string.Empty;
                    }
                }
            }

            // Backspace is handled before the mode branches because it means different things in
            // browse and offers mode.
            if (e.KeyChar == (char)Keys.Back)
            {
                HandleBackspaceInPriceList(index, idPriceListItem);
                return;
            }

            // In browse mode letters, digits, space, dot and comma extend the search and start the
            // reset timer; any other key is ignored.
            if (_browseMode != PriceBrowseMode.Offers)
            {
                if (IsGoodsSearchKey(e.KeyChar))
                {
                    dgvPriceList.ClearSelection();
                    GoodsFilter += e.KeyChar.ToString();
                    txtSearchGoodNameInPriceList.Text = GoodsFilter;
                    ScheduleBrowseSearchRefresh();
                    timerForResetSearch.Enabled = true;
                    timerForResetSearch.Start();
                }

                return;
            }

            // In offers mode only letters extend the search; the debounced refresh calls
            // ResetBrowseToNames, which leaves offers for the names list narrowed by the new text.
            if (IsGoodsSearchKey(e.KeyChar, allowDigitsAndSeparators: false))
            {
                dgvPriceList.ClearSelection();
                GoodsFilter += e.KeyChar.ToString();
                txtSearchGoodNameInPriceList.Text = GoodsFilter;
                ScheduleBrowseSearchRefresh();
                timerForResetSearch.Enabled = true;
                timerForResetSearch.Start();
                return;
            }
            else if ((e.KeyChar >= '1' && e.KeyChar <= '9')
                     || (e.KeyChar >= 'a' && e.KeyChar <= 'i')
                     || (index >= 0 && e.KeyChar == '0' && dgvPriceList.Rows[index].Cells[10].Value.ToString().Length > 1)
                     || (index >= 0 && e.KeyChar == '`' && dgvPriceList.Rows[index].Cells[10].Value.ToString().Length > 1))
            {
                // Digits 1–9 add to the quantity, while 0 and ` are only taken once the sum in
                // cell 10 is longer than one character; without a selected row nothing happens.
                if (index < 0)
                {
                    return;
                }

                // A missing or non-numeric available count in cell 6 ends the key press with no
                // change.
                if (!TryReadInt32(dgvPriceList.Rows[index].Cells[6].Value, out var AvaibleCount))
                {
                    return;
                }

                // The key is appended to the current quantity text: cell 9 '1' and key 2 give
                // "12"; unparsable text ends the key press.
                stringIWantBuy = dgvPriceList.Rows[index].Cells[9].Value.ToString() + e.KeyChar.ToString();
                if (!TryReadInt32(stringIWantBuy, out var IWantBuy))
                {
                    return;
                }

                // Within the available count the quantity and sum are written: 12 units at a price
                // of 10.5 in cell 5 put 12 into cell 9 and 126.0 into cell 10, formatted by the
                // current culture.
                if (IWantBuy <= AvaibleCount)
                {
                    dgvPriceList.Rows[index].Cells[9].Value = IWantBuy.ToString();
                    if (!TryReadDecimal(dgvPriceList.Rows[index].Cells[5].Value, out var supplierPrice))
                    {
                        return;
                    }

                    dgvPriceList.Rows[index].Cells[10].Value = (IWantBuy * supplierPrice).ToString();
                }
                else if (IWantBuy > AvaibleCount)
                {
                    // Over the available count the user is asked; Yes caps the quantity at the
                    // available count and recomputes the sum, and any other answer leaves the row
                    // as it was.
                    if (UiDialogs.ConfirmYesNoCancel($"Для заказа доступно только {AvaibleCount}. Заказать доступное количество?", "Заказ", FindForm()) == DialogResult.Yes)
                    {
                        dgvPriceList.Rows[index].Cells[9].Value = AvaibleCount.ToString();
                        if (!TryReadDecimal(dgvPriceList.Rows[index].Cells[5].Value, out var supplierPrice))
                        {
                            return;
                        }

                        dgvPriceList.Rows[index].Cells[10].Value = (AvaibleCount * supplierPrice).ToString();
                    }
                }
            }
            else if (e.KeyChar == '.')
            {
                // Dot removes the selected row from the cart through deleteGood, which needs both
                // a row and an item id.
                if (index < 0 || string.IsNullOrEmpty(idPriceListItem))
                {
                    return;
                }

                deleteGood(index, idPriceListItem);
            }
            else if (index < 0 || !(dgvPriceList.Rows[index].Cells[9].Value?.ToString() == string.Empty && e.KeyChar == '0'))
            {
                // This branch takes the remaining keys except 0 on a row with no quantity; of
                // those, ( and & remove from the cart every row whose quantity reads as 0 and stop
                // the reset timer.
                if (e.KeyChar == '(' || e.KeyChar == '&')
                {
                    if (index < 0 || string.IsNullOrEmpty(idPriceListItem))
                    {
                        return;
                    }

                    timerForResetSearch.Enabled = false;
                    timerForResetSearch.Stop();
                    // deleteGood runs once per matching row, and each successful call rebuilds the
                    // cart tabs.
                    foreach (DataGridViewRow item in dgvPriceList.Rows)
                    {
                        if (TryReadInt32(item.Cells[9].Value, out var zeroValue) && zeroValue == 0)
                        {
                            var i = item.Index;
                            deleteGood(i, item.Cells[11].Value?.ToString() ?? string.Empty);
                        }
                    }
                }
            }

            // After any branch that did not return, a selected row whose sum cell is non-blank is
            // written to the cart with its current quantity and sum, including rows the key itself
            // did not change.
            if (index < 0 || index >= dgvPriceList.Rows.Count)
            {
                return;
            }

            var sunIWantBuy = dgvPriceList.Rows[index].Cells[10].Value?.ToString() ?? string.Empty;
            if (sunIWantBuy.Trim().Length > 0)
            {
                var zakaz = dgvPriceList.Rows[index].Cells[9].Value.ToString();
                creatingTempOrder(idPriceListItem, zakaz, sunIWantBuy);
            }
        }

        /// <summary>
        /// Создать позицию в корзине
        /// </summary>
        /// <param name="idPriceListItem"></param>
        /// <param name="zakaz"></param>
        /// <param name="summaZakaza"></param>
        private void creatingTempOrder(string idPriceListItem, string zakaz, string summaZakaza)
        {
            // Stores quantity and sum on the PriceList row, then replaces this consignee's cart
            // row for the item by deleting it and inserting a fresh copy selected from PriceList,
            // so this path leaves at most one cart row per item and consignee. Errors are caught
            // without a message, and the tabs are rebuilt only when all three statements succeed.
            var consignee = _WorkWithConsignee ?? string.Empty;

            string sqlUpdateIdPricesListItem = @"update [PriceList] set [Zakaz] = @zakaz, [SummaZakaza] = @summaZakaza where [id_PriceList_Item] = @idPriceListItem";
            string sqlDeleteTempOrderItem = @"delete from [TempOrderItems] where [id_PriceList_Item] = @idPriceListItem and [ConsigneeName] = @consigneeName";
            string sqlInsetTempOrderItem = @"insert into TempOrderItems([ConsigneeName],[guid_es],[es_code],[supplier_id],[DrugName],[SupplierName],[Price],[Quantity],[ExpiryPeriod],[Description],[Zakaz],[SummaZakaza],[id_PriceList_Item],[supplier_price_id]) select @consigneeName,[guid_es],[es_code],[supplier_id],[DrugName],[SupplierName],[Price],[Quantity],[ExpiryPeriod],[Description],[Zakaz],[SummaZakaza],[id_PriceList_Item],[supplier_price_id] from [PriceList] where [id_PriceList_Item] = @idPriceListItem";

            using (var cn = new SQLiteConnection(connectionStringToLocalDB))
            {
                try
                {
                    cn.Open();

                    SQLiteCommand cmdSPLI = new SQLiteCommand(sqlUpdateIdPricesListItem, cn);
                    SQLiteCommand cmdDTOI = new SQLiteCommand(sqlDeleteTempOrderItem, cn);
                    SQLiteCommand cmdITOI = new SQLiteCommand(sqlInsetTempOrderItem, cn);

                    cmdSPLI.Parameters.AddWithValue("@zakaz", zakaz ?? string.Empty);
                    cmdSPLI.Parameters.AddWithValue("@summaZakaza", summaZakaza ?? string.Empty);
                    cmdSPLI.Parameters.AddWithValue("@idPriceListItem", idPriceListItem ?? string.Empty);
                    cmdDTOI.Parameters.AddWithValue("@idPriceListItem", idPriceListItem ?? string.Empty);
                    cmdDTOI.Parameters.AddWithValue("@consigneeName", consignee);
                    cmdITOI.Parameters.AddWithValue("@consigneeName", consignee);
                    cmdITOI.Parameters.AddWithValue("@idPriceListItem", idPriceListItem ?? string.Empty);

                    // The update must run before the insert because the insert copies Zakaz and
                    // SummaZakaza from the PriceList row.
                    cmdSPLI.ExecuteNonQuery();
                    cmdDTOI.ExecuteNonQuery();
                    cmdITOI.ExecuteNonQuery();

                    loadTempOrderItems();
                }
                catch (Exception)
                {
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Удалить позицию из корзины через автокалькуляцию без подтверждения
        /// </summary>
        /// <param name="index"></param>
        private void deleteGood(int index, string IdPriceListItem)
        {
            // Clears the row's quantity and sum in the grid first, then nulls them in PriceList
            // and deletes this consignee's cart row for the item; database errors are swallowed,
            // but the grid cells stay cleared.
            var consignee = _WorkWithConsignee ?? string.Empty;

            dgvPriceList.Rows[index].Cells[9].Value = String.Empty;
            dgvPriceList.Rows[index].Cells[10].Value = String.Empty;

            var IdPriceListItem2 = IdPriceListItem;
            string sqlUpdatePriceList_Zakaz_SummaZakaza = @"update [PriceList] set [Zakaz] = null, [SummaZakaza] = null where id_PriceList_Item = @idPriceListItem";
            string sqlDeleteItemFromTempOrder = @"delete from [TempOrderItems] where [id_PriceList_Item] = @idPriceListItem and [ConsigneeName] = @consigneeName";

            using (var cn = new SQLiteConnection(connectionStringToLocalDB))
            {
                try
                {
                    cn.Open();

                    SQLiteCommand cmdUZS = new SQLiteCommand(sqlUpdatePriceList_Zakaz_SummaZakaza, cn);
                    SQLiteCommand cmdDGTO = new SQLiteCommand(sqlDeleteItemFromTempOrder, cn);

                    cmdUZS.Parameters.AddWithValue("@idPriceListItem", IdPriceListItem2 ?? string.Empty);
                    cmdDGTO.Parameters.AddWithValue("@idPriceListItem", IdPriceListItem2 ?? string.Empty);
                    cmdDGTO.Parameters.AddWithValue("@consigneeName", consignee);

                    cmdUZS.ExecuteNonQuery();
                    cmdDGTO.ExecuteNonQuery();

                    loadTempOrderItems();
                }
                catch (Exception)
                {
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Удаляет позицию с заказом из корзина - старая версия
        /// </summary>
        private void ErasePriceListOrderItem()
        {
            // Works from the row of the first selected cell and reads positions 0, 1, 3, 7 and 9
            // as code, name, supplier, price and sum, which matches the column order of
            // loadPriceListV1's query.
            var SelectedRow = dgvPriceList.SelectedCells[0].RowIndex;
            var GoodCode = dgvPriceList.Rows[SelectedRow].Cells[0].Value.ToString();
            var GoodName = dgvPriceList.Rows[SelectedRow].Cells[1].Value.ToString();
            var SupplierName = dgvPriceList.Rows[SelectedRow].Cells[3].Value.ToString();
            var PriceSupplierWithNDS = dgvPriceList.Rows[SelectedRow].Cells[7].Value.ToString();
            var SumIWantBuy = dgvPriceList.Rows[SelectedRow].Cells[9].Value.ToString();

            // PriceList is cleared by code, name and supplier, while the cart row must also match
            // price and sum before it is deleted.
            var sqlUpdatePriceListCountIWantBuy = @"update PriceList set 
[CountIWantBuy] = null,
[SumIWantBuy] = null
where [GoodCode] = @GoodCode
and [GoodName] = @GoodName
and [SupplierName] = @SupplierName";

            var sqlDeleteOrderItemFromTempOrder = @"delete from TempOrderItems
where [GoodCode] = @GoodCode
and [GoodName] = @GoodName
and [SupplierName] = @SupplierName
and [SupplierPrice] = @SupplierPrice
and SumOrderedItems = @SumOrderedItems";

            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                try
                {
                    cn.Open();

                    var UpdatePriceListCountIWantBuy = new SQLiteCommand(sqlUpdatePriceListCountIWantBuy, cn);
                    var DeleteOrderItemFromTempOrder = new SQLiteCommand(sqlDeleteOrderItemFromTempOrder, cn);

                    UpdatePriceListCountIWantBuy.Parameters.AddWithValue("@GoodCode", GoodCode);
                    UpdatePriceListCountIWantBuy.Parameters.AddWithValue("@GoodName", GoodName);
                    UpdatePriceListCountIWantBuy.Parameters.AddWithValue("@SupplierName", SupplierName);
                    DeleteOrderItemFromTempOrder.Parameters.AddWithValue("@GoodCode", GoodCode);
                    DeleteOrderItemFromTempOrder.Parameters.AddWithValue("@GoodName", GoodName);
                    DeleteOrderItemFromTempOrder.Parameters.AddWithValue("@SupplierName", SupplierName);
                    DeleteOrderItemFromTempOrder.Parameters.AddWithValue("@SupplierPrice", PriceSupplierWithNDS);
                    DeleteOrderItemFromTempOrder.Parameters.AddWithValue("@SumOrderedItems", SumIWantBuy);

                    UpdatePriceListCountIWantBuy.ExecuteNonQuery();
                    DeleteOrderItemFromTempOrder.ExecuteNonQuery();
                }
                catch (Exception err)
                {
                    ToastNotification.ShowError("Ошибка удаления из заказа: " + err.Message);
                }
                finally
                {
                    cn.Close();
                    // The tabs are rebuilt in finally, so the cart view is refreshed even after an
                    // error.
                    loadTempOrderItems();
                }
            }
        }

        /// <summary>
        /// Пересчет цены
        /// </summary>
        private void ShowMePriceWithMarkupPercentForSelectedGood()
        {
            try
            {
                // Outside offers the name label shows the chosen base name, else the selected
                // browse row, else nothing, and the price label is cleared.
                if (_browseMode != PriceBrowseMode.Offers)
                {
                    if (!string.IsNullOrWhiteSpace(_selectedBaseName))
                    {
                        lblSelectedGoodName.Text = _selectedBaseName;
                    }
                    else if (dgvBrowseNames?.SelectedRows.Count > 0
                        && dgvBrowseNames.Columns.Contains("Наименование"))
                    {
                        lblSelectedGoodName.Text = dgvBrowseNames.SelectedRows[0].Cells["Наименование"]?.Value?.ToString() ?? string.Empty;
                    }
                    else
                    {
                        lblSelectedGoodName.Text = string.Empty;
                    }

                    lblPriceForGood.Text = string.Empty;
                    return;
                }

                // In offers mode the current row supplies the name from cell 3 and the price from
                // cell 5; no current row clears both labels.
                var row = dgvPriceList.CurrentRow;
                if (row == null || row.IsNewRow)
                {
                    lblSelectedGoodName.Text = string.Empty;
                    lblPriceForGood.Text = string.Empty;
                    return;
                }

                var drugNameValue = row.Cells[3].Value;
                lblSelectedGoodName.Text = drugNameValue == null || drugNameValue == DBNull.Value ? string.Empty : drugNameValue.ToString();

                // An unreadable price clears only the price label; the name label keeps the value
                // just set.
                if (!TryReadDouble(row.Cells[5].Value, out var price))
                {
                    lblPriceForGood.Text = string.Empty;
                    return;
                }
                var markupPercent = GetMarkupPercentForRow(row);

                // numericPercent is moved to the row's markup under _suppressMarkupPersist so this
                // display update is not saved. Its ValueChanged still fires and calls this method
                // once more, but that call sets the same value, so it stops there.
                _suppressMarkupPersist = true;
                try
                {
                    numericPercent.Value = Math.Max(numericPercent.Minimum, Math.Min(numericPercent.Maximum, markupPercent));
                }
                finally
                {
                    _suppressMarkupPersist = false;
                }

                // The label shows the cell 5 price itself with up to two decimals, e.g. 12.5 as '=
                // 12.5 руб' (12,5 under a comma culture); the markup only sets numericPercent.
                lblPriceForGood.Text = $"= {price:0.##} руб";
            }
            catch
            {
                lblSelectedGoodName.Text = string.Empty;
                lblPriceForGood.Text = string.Empty;
            }
        }

        private static bool TryReadDouble(object value, out double result) =>
            TryReadNumber(value, out result);

        private static bool TryReadDecimal(object value, out decimal result) =>
            TryReadNumber(value, out result);

        private static bool TryReadInt32(object value, out int result) =>
            TryReadNumber(value, out result);

        /// <summary>
        /// Converts a cell or parameter value to double, decimal or int: null and DBNull fail, a
        /// value already of type T is returned, decimal, double and float are cast across the
        /// floating types, and anything else is turned into text and parsed. A long 12 from SQLite
        /// becomes '12' and parses as int 12, while a decimal 12.5 read as int becomes '12.5' and
        /// fails.
        /// </summary>
        private static bool TryReadNumber<T>(object value, out T result) where T : struct
        {
            result = default;
            if (value == null || value == DBNull.Value)
            {
                return false;
            }

            if (value is T typed)
            {
                result = typed;
                return true;
            }

            if (value is decimal dec)
            {
                if (typeof(T) == typeof(double))
                {
                    result = (T)(object)(double)dec;
                    return true;
                }
            }

            if (value is double dbl)
            {
                if (typeof(T) == typeof(decimal))
                {
                    result = (T)(object)(decimal)dbl;
                    return true;
                }
            }

            if (value is float fl)
            {
                if (typeof(T) == typeof(double))
                {
                    result = (T)(object)(double)fl;
                    return true;
                }
            }

            if (value is float fl2)
            {
                if (typeof(T) == typeof(decimal))
                {
                    result = (T)(object)(decimal)fl2;
                    return true;
                }
            }

            // Text is parsed with the invariant culture first, then the current culture, then with
            // commas read as dots; NormalizeNumberText has already reduced it to digits, a dot and
            // a leading minus.
            var text = NormalizeNumberText(value.ToString());
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            if (typeof(T) == typeof(double))
            {
                if (double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
                {
                    result = (T)(object)d;
                    return true;
                }

                if (double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out d))
                {
                    result = (T)(object)d;
                    return true;
                }

                if (double.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                {
                    result = (T)(object)d;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(decimal))
            {
                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var dd))
                {
                    result = (T)(object)dd;
                    return true;
                }

                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out dd))
                {
                    result = (T)(object)dd;
                    return true;
                }

                if (decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out dd))
                {
                    result = (T)(object)dd;
                    return true;
                }

                return false;
            }

            // int parsing uses NumberStyles.Integer, so any text that still has a decimal point
            // fails.
            if (typeof(T) == typeof(int))
            {
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                {
                    result = (T)(object)i;
                    return true;
                }

                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out i))
                {
                    result = (T)(object)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps a leading minus, digits and the first dot after a digit, after turning commas into
        /// dots and removing all spaces, and stops at the first other character after a digit: '1
        /// 234,50 руб' becomes '1234.50', 'руб 15' becomes '15' and '12.345.6' becomes '12.345'.
        /// </summary>
        private static string NormalizeNumberText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // Non-breaking spaces are turned into ordinary spaces first, so thousands groups
            // written either way are removed.
            text = text.Trim()
                .Replace('\u00A0', ' ')
                .Replace(" ", string.Empty)
                .Replace(',', '.');

            var result = new System.Text.StringBuilder();
            var hasDigitBeforeSeparator = false;
            var hasDecimalSeparator = false;

            foreach (var ch in text)
            {
                if (char.IsDigit(ch))
                {
                    result.Append(ch);
                    hasDigitBeforeSeparator = true;
                    continue;
                }

                if (ch == '.' && hasDigitBeforeSeparator && !hasDecimalSeparator)
                {
                    result.Append(ch);
                    hasDecimalSeparator = true;
                    continue;
                }

                if (ch == '-' && !hasDigitBeforeSeparator)
                {
                    result.Append(ch);
                    continue;
                }

                // Characters other than digits, dot and minus before the first digit are skipped
                // rather than ending the scan, which lets a prefix such as a currency word be
                // ignored.
                if (hasDigitBeforeSeparator)
                {
                    break;
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Клавиши ввода количества в ячейке (1-9, a-i на RU-раскладке) — выделить строку и передать ввод.
        /// </summary>
        private static bool IsOrderQuantityStartKey(char keyChar)
        {
            // Used to make sure a row is selected and the grid focused before the key is handled
            // further.
            return (keyChar >= '1' && keyChar <= '9')
                || (keyChar >= 'a' && keyChar <= 'i');
        }

        private void dgvPriceList_SelectionChanged(object sender, EventArgs e)
        {
            // Ignored while selection is set from code. A user selection stops the search-reset
            // timer, so the search text is kept while a row is worked on, and refreshes the
            // labels.
            if (_suppressPriceListSelectionEvents)
            {
                return;
            }

            try
            {
                SumIWantBuy = string.Empty;

                if (timerForResetSearch.Enabled)
                {
                    timerForResetSearch.Enabled = false;
                    timerForResetSearch.Stop();
                }

                ShowMePriceWithMarkupPercentForSelectedGood();
            }
            catch
            {
                lblSelectedGoodName.Text = string.Empty;
                lblPriceForGood.Text = string.Empty;
            }
        }
        #region Отправка заказа
        /// <summary>
        /// Import price-list data from DBF on network path.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            // Reads a dBASE table through the Jet OLE DB provider, adds literal date, consignee
            // and supplier code columns to each row, and copies qualifying rows into PriceList.
            var NameTable2 = "0027379.dbf";
            var dbName2 = "ftp:\\\\USER:PASSWORD@prices.example\\session\\Region\\TestFTPFile\\";

            // The import date is DateTime.Now as a short date string, so it carries no time and
            // compares as midnight today: a stored date of yesterday lets rows in, one from
            // midnight today does not.
            var sqlText = "select '" + DateTime.Now.ToShortDateString() +
                "' as [DatePriceList], '1' as [ConsigneesCode], '2' as [SupplierCode], CODE, PRODUCT, PRODUCER, 'Поставщик 2' as [SupplierName], EXP, VTIMPORT, REGCOST, QUANTITY, COST, COUNTRY, NDS, PRODCOST, '0' as [Marked] from " + NameTable2;
            using (var db2Connection = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbName2 + ";Extended Properties=dBASE IV;User ID=Admin;Password=;"))
            {
                var Dataset = new OleDbCommand(sqlText, db2Connection);

                // The OLE DB open and fill run outside the try block, so their exceptions leave
                // this handler; only errors on the SQLite side become a toast.
                db2Connection.Open();

                var SelectDataFromDBF = new OleDbDataAdapter(Dataset);
                var dataTable = new DataTable();

                SelectDataFromDBF.Fill(dataTable);

                using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
                {
                    try
                    {
                        cn.Open();

                        foreach (DataRow row in dataTable.Rows)
                        {
                            var DatePriceList = row["DatePriceList"].ToString();
                            var ItemConsigner = row["ConsigneesCode"].ToString();
                            var GoodCode = row["CODE"].ToString();
                            var GoodName = row["PRODUCT"].ToString().ToLower();
                            var ProducerName = row["PRODUCER"].ToString();
                            var SupplierCode = row["SupplierCode"].ToString();
                            var BestBefore = Convert.ToDateTime(row["EXP"]).ToShortDateString();
                            var JNVLS = row["VTIMPORT"].ToString();
                            var PriceInRegister = row["REGCOST"].ToString();
                            var AvaibleCount = row["QUANTITY"].ToString();
                            var SupplierPriceSansTax = row["COST"].ToString();
                            var Country = row["COUNTRY"].ToString();
                            var NDS = row["NDS"].ToString();
                            var ProducerPrice = row["PRODCOST"].ToString();
                            var Marked = row["Marked"].ToString();

                            // Apostrophes are removed from name, producer and country, and the
                            // good name was lowercased above before the insert.
                            GoodName = GoodName.Replace("'", "");
                            ProducerName = ProducerName.Replace("'", "");
                            Country = Country.Replace("'", "");

                            var priceListDateCommand = new SQLiteCommand("select PriceListDate from PriceListFromSuppliers where ConsigneesCode = @ConsigneesCode and CodeSuppliers = @CodeSuppliers", cn);
                            priceListDateCommand.Parameters.AddWithValue("@ConsigneesCode", ItemConsigner);
                            priceListDateCommand.Parameters.AddWithValue("@CodeSuppliers", SupplierCode);
                            // When no PriceListFromSuppliers row matches, ExecuteScalar returns
                            // null, ToString throws and the catch ends the whole import with a
                            // toast.
                            var PriceListDateFromSupplier = Convert.ToDateTime(priceListDateCommand.ExecuteScalar().ToString());

                            MessageBox.Show(string.Format("{0} \n{1}", DatePriceList, PriceListDateFromSupplier));

                            // Rows are inserted only when today's date is later than the stored
                            // date; each row first shows both dates in a message box, and the
                            // insert text is shown as well.
                            if (!(Convert.ToDateTime(DatePriceList) > PriceListDateFromSupplier))
                                continue;

                            // SupplierName is inserted as a fixed literal rather than the supplier
                            // code read from the row.
                            var sqlInsert = @"insert into PriceList (PriceListDate, GoodCode, GoodName, ProducerName, SupplierName, BestBefore, JNVLS, PriceReestr, AvaibleCount, PriceSupplierWithNDS, Country, NDS , ProducerPrice, Marked)
                                    values (@DatePriceList, @GoodCode, @GoodName, @ProducerName, '3', @BestBefore, @JNVLS, @PriceInRegister, @AvaibleCount, @SupplierPriceSansTax, @Country, @NDS, @ProducerPrice, @Marked)
                                    ";
                            MessageBox.Show(sqlInsert);

                            var insertCommand = new SQLiteCommand(sqlInsert, cn);
                            insertCommand.Parameters.AddWithValue("@DatePriceList", DatePriceList);
                            insertCommand.Parameters.AddWithValue("@GoodCode", GoodCode);
                            insertCommand.Parameters.AddWithValue("@GoodName", GoodName);
                            insertCommand.Parameters.AddWithValue("@ProducerName", ProducerName);
                            insertCommand.Parameters.AddWithValue("@BestBefore", BestBefore);
                            insertCommand.Parameters.AddWithValue("@JNVLS", JNVLS);
                            insertCommand.Parameters.AddWithValue("@PriceInRegister", PriceInRegister);
                            insertCommand.Parameters.AddWithValue("@AvaibleCount", AvaibleCount);
                            insertCommand.Parameters.AddWithValue("@SupplierPriceSansTax", SupplierPriceSansTax);
                            insertCommand.Parameters.AddWithValue("@Country", Country);
                            insertCommand.Parameters.AddWithValue("@NDS", NDS);
                            insertCommand.Parameters.AddWithValue("@ProducerPrice", ProducerPrice);
                            insertCommand.Parameters.AddWithValue("@Marked", Marked);
                            insertCommand.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        ToastNotification.ShowError("Ошибка импорта прайс-листа: " + ex.Message);
                    }
                }
            }
        }

        #endregion

        private void dgvPriceList_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            var i = e.RowIndex;
            _ = dgvPriceList.RowCount - 1;
        }

        /// <summary>
        /// The text box only displays GoodsFilter; entering it hands focus to the grid so keys go
        /// through dgvPriceList_KeyPress.
        /// </summary>
        private void txtSearchGoodNameInPriceList_Enter(object sender, EventArgs e)
        {
            dgvPriceList.Focus();
        }

        /// <summary>
        /// A value different from _percentageAsDefault clears the default check box before the
        /// persist step copies the value into _percentageAsDefault: a default of 30 changed to 30.1
        /// clears the box, then 30.1 is saved as the consignee's markup.
        /// </summary>
        private void numericPercent_ValueChanged(object sender, EventArgs e)
        {
            if (numericPercent.Value != _percentageAsDefault)
            {
                checkUsePercentageAsDefault.Checked = false;
            }

            if (!_suppressMarkupPersist)
            {
                PersistClientMarkupPercent();
            }

            ShowMePriceWithMarkupPercentForSelectedGood();
        }

        /// <summary>
        /// Writes the value to _percentageAsDefault, to the consignee record when there is one
        /// (errors ignored) and to application settings.
        /// </summary>
        private void PersistClientMarkupPercent()
        {
            var markup = numericPercent.Value;
            _percentageAsDefault = markup;

            if (!string.IsNullOrWhiteSpace(_WorkWithConsignee))
            {
                try
                {
                    ConsigneeHelper.SetClientMarkupPercent(_WorkWithConsignee, markup);
                }
                catch
                {
                    // ignore
                }
            }

            Settings.Default.ClientMarkupPercent = markup;
            // The integer setting is rounded away from zero, so 12.5 stores 13 and 12.49 stores
            // 12.
            Settings.Default.IntDefaultPercentMarkup = Convert.ToInt32(Math.Round(markup, MidpointRounding.AwayFromZero));
            Settings.Default.Save();
        }

        /// <summary>
        /// Focus is pulled to dgvPriceList on each repaint so typed keys keep reaching its KeyPress
        /// handler, except while the supplier list is dropped down.
        /// </summary>
        private void UCPriceList_Paint(object sender, PaintEventArgs e)
        {
            if (comboSupplierFilter.DroppedDown)
            {
                // Пользователь открыл список — не перехватываем фокус.
                return;
            }

            dgvPriceList.Focus();
        }

        private void btnImport_MouseEnter(object sender, EventArgs e)
        {
        }

        private void btnImport_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Checking the box again saves the current percentage as the default; unchecking saves
        /// nothing.
        /// </summary>
        private void checkUsePercentageAsDefault_CheckedChanged(object sender, EventArgs e)
        {
            if (checkUsePercentageAsDefault.Checked)
            {
                PersistClientMarkupPercent();
            }
        }

        /// <summary>
        /// Fires once the designer's interval elapses after a search key started the timer: the
        /// search is cleared and the names list rebuilt at once, and the timer stays stopped until
        /// the next search key.
        /// </summary>
        private void timerForResetSearch_Tick(object sender, EventArgs e)
        {
            txtSearchGoodNameInPriceList.Text = string.Empty;
            GoodsFilter = string.Empty;
            ScheduleBrowseSearchRefresh(true);
            timerForResetSearch.Enabled = false;
            timerForResetSearch.Stop();
        }

        /// <summary>
        /// Uses the current price row; name and description come from their named cells, and when
        /// those values are null positions 2 and 8 are tried, before a modal HF_AboutGood dialog
        /// themed like this screen is shown.
        /// </summary>
        private void btnMoreInfoAboutGood_Click(object sender, EventArgs e)
        {
            if (dgvPriceList.CurrentRow == null) return;
            // Берём имя и описание из текущей строки прайс-листа
            string goodName = dgvPriceList.CurrentRow.Cells["Наименование"]?.Value?.ToString() ?? dgvPriceList.CurrentRow.Cells[2]?.Value?.ToString() ?? string.Empty;
            string goodDescription = dgvPriceList.CurrentRow.Cells["Описание"]?.Value?.ToString() ?? dgvPriceList.CurrentRow.Cells[8]?.Value?.ToString() ?? string.Empty;

            var moreInfo = new HF_AboutGood
            {
                goodName = goodName,
                goodDescription = goodDescription
            };
            UiThemeHelper.ApplyToControlTree(moreInfo);
            moreInfo.ShowDialog(FindForm());
        }

    }
}
