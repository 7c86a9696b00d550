/*
 * Shows a buyer's order report for a chosen date range, plus a generator for free-text AI reports.
 * The build button fetches report lines for the picked dates into _lines. Render then regroups
 * that cached list into a fresh DataTable for the selected report kind, so switching the kind
 * needs no new request. The AI path sends the prompt and chosen format to the API, saves the
 * returned bytes in the user's Documents folder and opens the file through the shell. Both paths
 * read the auth token from settings and stop with an error toast when it is blank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Электронная_Фармация.Classes;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.UserControls
{
    /// <summary>
    /// Отчёты заказчика по своим заказам за период.
    /// Данные — REST GetBuyerReport. Группировка на клиенте:
    /// по поставщику / по товарам / по аптекам.
    /// </summary>
    public class UCReports : UserControl
    {
        /// <summary>
        /// Created once in the constructor and kept as fields so the handlers and Render can read
        /// user choices later.
        /// </summary>
        private readonly DateTimePicker _dtFrom, _dtTo;
        private readonly ComboBox _cboReport;
        private readonly Button _btnBuild;
        private readonly Label _lblTotals;
        private readonly DataGridView _grid;
        private readonly TextBox _txtPrompt;
        private readonly ComboBox _cboFormat;
        private readonly Button _btnAi;

        /// <summary>
        /// Palette shared by the column headers, buttons, alternating grid rows, selection and
        /// totals label.
        /// </summary>
        private static readonly Color Accent = Color.FromArgb(15, 118, 110);
        private static readonly Color AccentHover = Color.FromArgb(13, 148, 136);
        private static readonly Color TextMain = Color.FromArgb(31, 41, 55);
        private static readonly Color TextMuted = Color.FromArgb(120, 128, 134);
        private static readonly Color RowAlt = Color.FromArgb(247, 250, 250);
        private static readonly Color SelBack = Color.FromArgb(178, 240, 230);
        private static readonly Color GridLine = Color.FromArgb(230, 234, 236);

        /// <summary>
        /// Gives a flat, borderless accent button; hover and press both use the lighter shade, so
        /// pressing has no separate look.
        /// </summary>
        private static void StylePrimaryButton(Button b)
        {
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderSize = 0;
            b.FlatAppearance.MouseOverBackColor = AccentHover;
            b.FlatAppearance.MouseDownBackColor = AccentHover;
            b.BackColor = Accent;
            b.ForeColor = Color.White;
            b.Cursor = Cursors.Hand;
            b.Font = new Font("Segoe UI", 9f, FontStyle.Regular);
        }

        /// <summary>
        /// Ungrouped lines from the last successful load; each load replaces the whole list. It
        /// starts empty, so the first Render shows zero totals and no rows.
        /// </summary>
        private List<BuyerReportLineDto> _lines = new List<BuyerReportLineDto>();

        public UCReports()
        {
            this.Dock = DockStyle.Fill;
            var f = new Font("Segoe UI", 9f);

            // === Верхняя панель управления ===
            var pnlTop = new Panel { Dock = DockStyle.Top, Height = 100, BackColor = Color.White };
            var lblFrom = new Label { Text = "С", AutoSize = true, Left = 12, Top = 17, ForeColor = TextMain, Font = f };
            // The default range runs from one month back up to today, e.g. from the 15th of last
            // month to the 15th of this one.
            _dtFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 112, Left = 32, Top = 13, Value = DateTime.Today.AddMonths(-1), Font = f };
            var lblTo = new Label { Text = "по", AutoSize = true, Left = 150, Top = 17, ForeColor = TextMain, Font = f };
            _dtTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 112, Left = 176, Top = 13, Value = DateTime.Today, Font = f };
            _cboReport = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 190, Left = 298, Top = 13, Font = f, FlatStyle = FlatStyle.Flat };
            // Item order matters: Render switches on SelectedIndex 0–3 in exactly this order.
            _cboReport.Items.AddRange(new object[] { "Мои заказы", "По поставщикам", "По товарам", "По аптекам" });
            // Set before the SelectedIndexChanged handler is attached, so no Render runs during
            // construction and the grid stays empty until the first build or report switch.
            _cboReport.SelectedIndex = 0;
            _btnBuild = new Button { Text = "Сформировать", Left = 498, Top = 12, Width = 140, Height = 28 };
            _lblTotals = new Label { AutoSize = true, Left = 654, Top = 17, Text = "", ForeColor = Accent, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            pnlTop.Controls.AddRange(new Control[] { lblFrom, _dtFrom, lblTo, _dtTo, _cboReport, _btnBuild, _lblTotals });

            // === Вторая строка: ИИ-отчёт ===
            var lblAi = new Label { Text = "Запрос ИИ:", AutoSize = true, Left = 12, Top = 61, ForeColor = TextMain, Font = f };
            _txtPrompt = new TextBox { Left = 92, Top = 57, Width = 470, Font = f, BorderStyle = BorderStyle.FixedSingle };
            _cboFormat = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 574, Top = 57, Width = 92, Font = f, FlatStyle = FlatStyle.Flat };
            // BuildAiAsync maps index 1 to xlsx and every other index to docx.
            _cboFormat.Items.AddRange(new object[] { "Word", "Excel" });
            _cboFormat.SelectedIndex = 0;
            _btnAi = new Button { Text = "\uD83E\uDD16 Сформировать ИИ", Left = 676, Top = 56, Width = 170, Height = 28 };
            _btnAi.Text = "Сформировать ИИ";
            var lblHint = new Label { AutoSize = true, Left = 92, Top = 83, ForeColor = TextMuted, Font = new Font("Segoe UI", 8f),
                Text = "Напр.: «закупки по поставщикам за июль», «топ товаров за 3 месяца», «заказы у ЗдравТорг»" };
            StylePrimaryButton(_btnBuild);
            StylePrimaryButton(_btnAi);
            var tip = new ToolTip();
            tip.SetToolTip(_txtPrompt, "Опишите нужный отчёт словами — ИИ подберёт тип, период и соберёт документ.");
            pnlTop.Controls.AddRange(new Control[] { lblAi, _txtPrompt, _cboFormat, _btnAi, lblHint });

            // === Таблица ===
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BorderStyle = BorderStyle.None,
                BackgroundColor = Color.White,
                EnableHeadersVisualStyles = false,
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                ColumnHeadersHeight = 34,
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal,
                GridColor = GridLine,
                RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None
            };
            _grid.ColumnHeadersDefaultCellStyle.BackColor = Accent;
            _grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            _grid.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            _grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            _grid.ColumnHeadersDefaultCellStyle.Padding = new Padding(6, 0, 0, 0);
            _grid.DefaultCellStyle.Font = new Font("Segoe UI", 9.5f);
            _grid.DefaultCellStyle.ForeColor = TextMain;
            _grid.DefaultCellStyle.SelectionBackColor = SelBack;
            _grid.DefaultCellStyle.SelectionForeColor = TextMain;
            _grid.DefaultCellStyle.Padding = new Padding(6, 0, 6, 0);
            _grid.AlternatingRowsDefaultCellStyle.BackColor = RowAlt;
            _grid.RowTemplate.Height = 30;

            // The Fill grid is added before the Top panel because docking lays out the last-added
            // control first; the panel takes its strip, and the grid fills the rest.
            this.Controls.Add(_grid);
            this.Controls.Add(pnlTop);

            _btnBuild.Click += async (_, __) => await LoadAsync();
            // Switching the report kind only regroups the cached _lines; changed dates take effect
            // only after the next build.
            _cboReport.SelectedIndexChanged += (_, __) => Render();
            _btnAi.Click += async (_, __) => await BuildAiAsync();
            // Enter in the prompt runs the AI report; SuppressKeyPress keeps the single-line
            // TextBox from also handling the key.
            _txtPrompt.KeyDown += async (_, e) => { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; await BuildAiAsync(); } };
        }

        /// <summary>Свободный ИИ-отчёт: prompt → docx/xlsx → в Документы и открыть.</summary>
        private async System.Threading.Tasks.Task BuildAiAsync()
        {
            // Trimmed empty or whitespace prompts are rejected before the token is even checked.
            string prompt = _txtPrompt.Text?.Trim();
            if (string.IsNullOrWhiteSpace(prompt)) { ToastNotification.ShowError("Введите запрос для ИИ."); return; }
            var token = Properties.Settings.Default.stringToken;
            if (string.IsNullOrWhiteSpace(token)) { ToastNotification.ShowError("Не найден токен авторизации. Войдите в систему."); return; }
            try
            {
                // The button is disabled for the whole request; finally restores it whether
                // generation succeeds or throws.
                _btnAi.Enabled = false; _btnAi.Text = "Формирую…";
                string fmt = _cboFormat.SelectedIndex == 1 ? "xlsx" : "docx";
                var api = new ApiClient(null); api.SetToken(token);
                var r = await api.GenerateAiReportAsync(prompt, fmt);
                string dir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // A null server file name falls back to a default, and each invalid file-name
                // character becomes "_", e.g. "a/b:c.docx" becomes "a_b_c.docx".
                string name = string.Join("_", (r.FileName ?? "Отчёт").Split(Path.GetInvalidFileNameChars()));
                string path = Path.Combine(dir, name);
                // Existing files are not overwritten: a local timestamp is appended as
                // stem_yyyyMMdd_HHmmss.ext, keeping the original extension.
                if (File.Exists(path))
                {
                    string stem = Path.GetFileNameWithoutExtension(name), ext = Path.GetExtension(name);
                    path = Path.Combine(dir, $"{stem}_{DateTime.Now:yyyyMMdd_HHmmss}{ext}");
                }
                File.WriteAllBytes(path, r.Content);
                ToastNotification.ShowCustom("Отчёт готов, открываю…", Color.SeaGreen, Color.White);
                // UseShellExecute opens the saved file in whatever application is associated with
                // its extension.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = path, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Any failure lands here, whether from the request, the file write or the launch;
                // it is logged and shown as a toast.
                AppDebugLog.Error("UCReports", "Ошибка ИИ-отчёта", ex);
                ToastNotification.ShowError("Ошибка ИИ-отчёта: " + ex.Message);
            }
            finally { _btnAi.Enabled = true; _btnAi.Text = "\uD83E\uDD16 Сформировать ИИ"; }
        }

        /// <summary>
        /// Fetches lines for the picked date range into _lines and re-renders. The token check sits
        /// inside try, so finally re-enables the button even on that early return.
        /// </summary>
        private async System.Threading.Tasks.Task LoadAsync()
        {
            try
            {
                _btnBuild.Enabled = false;
                var token = Settings.Default.stringToken;
                if (string.IsNullOrWhiteSpace(token))
                { ToastNotification.ShowError("Не найден токен авторизации. Войдите в систему."); return; }
                var api = new ApiClient(null);
                api.SetToken(token);
                // Only the date parts are sent; the pickers' time of day is dropped.
                var rows = await api.GetBuyerReportAsync(_dtFrom.Value.Date, _dtTo.Value.Date);
                // A null response is treated as an empty list, so Render and the Count check below
                // never see null.
                _lines = rows ?? new List<BuyerReportLineDto>();
                Render();
                // The empty-period toast comes after Render, so the grid and totals have already
                // been cleared to zero.
                if (_lines.Count == 0)
                    ToastNotification.ShowCustom("За выбранный период заказов нет.", Color.DarkOrange, Color.White);
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("UCReports", "Ошибка формирования отчёта", ex);
                ToastNotification.ShowError("Ошибка отчёта: " + ex.Message);
            }
            finally { _btnBuild.Enabled = true; }
        }

        /// <summary>
        /// Rebuilds the grid from _lines for the selected report kind. Assigning DataSource
        /// regenerates the columns, so the styling loop must run afterwards. An index outside 0–3
        /// yields an empty table.
        /// </summary>
        private void Render()
        {
            var t = new DataTable();
            switch (_cboReport.SelectedIndex)
            {
                case 0: // Мои заказы — по одному заказу в строке
                    t.Columns.Add("Дата", typeof(string));
                    t.Columns.Add("Номер", typeof(string));
                    t.Columns.Add("Поставщик", typeof(string));
                    t.Columns.Add("Аптека", typeof(string));
                    t.Columns.Add("Позиций", typeof(int));
                    t.Columns.Add("Сумма", typeof(decimal));
                    t.Columns.Add("Статус", typeof(string));
                    // Lines are grouped per order, and header fields come from the group's first
                    // line. Orders sort newest first, with null dates last via MinValue.
                    foreach (var g in _lines.GroupBy(l => l.OrderID).OrderByDescending(x => x.First().OrderDate ?? DateTime.MinValue))
                    {
                        var h = g.First();
                        // Gathers an order's suppliers, dropping blanks and duplicates: lines with
                        // "A", "A", "" and "B" give "A, B".
                        string supp = string.Join(", ", g.Select(x => x.Supplier).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct());
                        // The date is converted to local time before formatting, and a null date
                        // shows as empty. Позиций is the line count and Сумма the sum of line
                        // sums.
                        t.Rows.Add(h.OrderDate?.ToLocalTime().ToString("dd.MM.yyyy") ?? "", h.GlobalSign, supp,
                                   h.Location, g.Count(), g.Sum(x => x.Sum), h.Status);
                    }
                    break;
                case 1: // По поставщикам
                    t.Columns.Add("Поставщик", typeof(string));
                    t.Columns.Add("Заказов", typeof(int));
                    t.Columns.Add("Позиций", typeof(int));
                    t.Columns.Add("Сумма", typeof(decimal));
                    // Blank suppliers share one placeholder group, and groups sort by total sum
                    // descending. Заказов counts distinct orders and Позиций counts lines: 3 lines
                    // across 2 orders give 2 and 3.
                    foreach (var g in _lines.GroupBy(l => string.IsNullOrWhiteSpace(l.Supplier) ? "(не указан)" : l.Supplier).OrderByDescending(x => x.Sum(y => y.Sum)))
                        t.Rows.Add(g.Key, g.Select(x => x.OrderID).Distinct().Count(), g.Count(), g.Sum(x => x.Sum));
                    break;
                case 2: // По товарам
                    t.Columns.Add("Товар", typeof(string));
                    t.Columns.Add("Код", typeof(string));
                    t.Columns.Add("Кол-во", typeof(decimal));
                    t.Columns.Add("Сумма", typeof(decimal));
                    // The key joins the trimmed name and the code with "|", so one name with two
                    // codes gives two rows. The displayed name is the first line's untrimmed
                    // value.
                    foreach (var g in _lines.GroupBy(l => (l.ItemName ?? "").Trim() + "|" + l.ItemCode).OrderByDescending(x => x.Sum(y => y.Sum)))
                    {
                        var f = g.First();
                        t.Rows.Add(f.ItemName, f.ItemCode, g.Sum(x => x.Qty), g.Sum(x => x.Sum));
                    }
                    break;
                case 3: // По аптекам
                    t.Columns.Add("Аптека", typeof(string));
                    t.Columns.Add("Заказов", typeof(int));
                    t.Columns.Add("Позиций", typeof(int));
                    t.Columns.Add("Сумма", typeof(decimal));
                    // Same grouping as the supplier report, but by pharmacy, with its own
                    // placeholder for blank locations.
                    foreach (var g in _lines.GroupBy(l => string.IsNullOrWhiteSpace(l.Location) ? "(не указана)" : l.Location).OrderByDescending(x => x.Sum(y => y.Sum)))
                        t.Rows.Add(g.Key, g.Select(x => x.OrderID).Distinct().Count(), g.Count(), g.Sum(x => x.Sum));
                    break;
            }
            _grid.DataSource = t;

            foreach (DataGridViewColumn c in _grid.Columns)
            {
                // Styling is keyed by column header name, so renaming a column in the switch above
                // silently drops its format, alignment and width.
                bool isNumeric = c.Name == "Сумма" || c.Name == "Кол-во" || c.Name == "Позиций" || c.Name == "Заказов";
                // Sums show two decimals, and quantities show three for fractional amounts.
                if (c.Name == "Сумма") c.DefaultCellStyle.Format = "N2";
                if (c.Name == "Кол-во") c.DefaultCellStyle.Format = "N3";
                if (isNumeric) { c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                                 c.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                                 c.HeaderCell.Style.Padding = new Padding(0, 0, 6, 0); }
                // Under Fill mode widths are proportional to FillWeight: in the supplier report
                // 150+45+45+70=310, so the name column gets about 48% of the width.
                if (c.Name == "Позиций" || c.Name == "Заказов") c.FillWeight = 45f;
                else if (c.Name == "Сумма" || c.Name == "Кол-во") c.FillWeight = 70f;
                else if (c.Name == "Дата" || c.Name == "Статус" || c.Name == "Код") c.FillWeight = 75f;
                else if (c.Name == "Номер") c.FillWeight = 90f;
                else c.FillWeight = 150f;
            }

            // Totals cover all loaded lines regardless of grouping: 5 lines in 2 orders show
            // Заказов: 2, Позиций: 5.
            int docs = _lines.Select(l => l.OrderID).Distinct().Count();
            decimal total = _lines.Sum(l => l.Sum);
            _lblTotals.Text = $"Заказов: {docs}    Позиций: {_lines.Count}    Сумма: {total:N2}";
        }
    }
}
