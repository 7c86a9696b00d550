/*
 * Provides a Windows Forms window for running ad hoc SQL against the application's SQLite
 * database. A list of built-in templates loads SQL text into an editor and builds one text box per
 * declared parameter; the scan button can also rebuild those boxes from the names found in the
 * text. Each edit restarts a short timer that recolors the SQL. When a statement runs, {{name}}
 * placeholders are first replaced as text with the box values, and then every @name is bound as a
 * command parameter from the same boxes. Query-like statements fill the grid, while any other
 * statement runs as a non-query and reports the number of affected rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Электронная_Фармация.Classes;
using Elfisa.UI.Controls;
using Elfisa.UI.Theming;

namespace Электронная_Фармация.Forms
{
    public class FDebug : Form
    {
        /// <summary>
        /// Kept in the same order as the items in listTemplates, so a list index selects the
        /// matching template.
        /// </summary>
        private readonly List<SqlTemplate> _templates = new List<SqlTemplate>();
        private readonly Dictionary<string, TextBox> _paramBoxes = new Dictionary<string, TextBox>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Debounces highlighting: each edit restarts it, so recoloring runs once, 180 ms after the
        /// last keystroke.
        /// </summary>
        private readonly Timer _highlightTimer = new Timer();
        /// <summary>
        /// Set while the highlighter is running, so that TextChanged events raised by its own
        /// formatting do not restart the timer.
        /// </summary>
        private bool _highlighting;

        private IContainer components;
        private SplitContainer splitMain;
        private ListBox listTemplates;
        private Label lblTemplates;
        private SplitContainer splitRight;
        private Panel panelTop;
        private ModernButton btnScanParams;
        private ModernButton btnExecuteSelectSqlScript;
        private ModernButton btnExecuteSqlScript;
        private ModernButton btnCleanSqlScript;
        private Label lblDbPath;
        private Label label1;
        private RichTextBox RTXT_Sql;
        private Label lblParams;
        private Panel panelParams;
        private ModernDataGridView dgvSelectCommand;
        private Label lblStatus;

        public FDebug()
        {
            InitializeComponent();
            _highlightTimer.Interval = 180;
            // One-shot tick: the timer is stopped before highlighting, so it fires again only
            // after a new edit.
            _highlightTimer.Tick += (_, __) =>
            {
                _highlightTimer.Stop();
                ApplySqlHighlight();
            };
        }

        private void FDebug_Load(object sender, EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            Text = "SQL-отладка";
            lblDbPath.Text = AppConfig.SqliteDbPath;
            RTXT_Sql.DetectUrls = false;
            RTXT_Sql.AcceptsTab = true;
            RTXT_Sql.TextChanged += RTXT_Sql_TextChanged;
            // The templates are built before the list is filled, which keeps both collections in
            // the same order.
            BuildTemplates();
            listTemplates.Items.Clear();
            foreach (SqlTemplate t in _templates)
                listTemplates.Items.Add(t.Title);
            SetStatus("Готово. Выберите шаблон или введите свой SQL.");
            ApplySqlHighlight();
            // The timer is not in components, so it is stopped and disposed here rather than in
            // Dispose.
            FormClosed += (_, __) =>
            {
                _highlightTimer.Stop();
                _highlightTimer.Dispose();
            };
        }

        private void RTXT_Sql_TextChanged(object sender, EventArgs e)
        {
            if (_highlighting)
                return;
            _highlightTimer.Stop();
            _highlightTimer.Start();
        }

        private void ApplySqlHighlight()
        {
            // Returns early on re-entry and on a disposed editor, since a pending tick can still
            // arrive during close.
            if (_highlighting || RTXT_Sql == null || RTXT_Sql.IsDisposed)
                return;
            _highlighting = true;
            try
            {
                // The dark or light palette is chosen at each call, so a theme switch shows after
                // the next edit.
                SqlSyntaxHighlighter.Apply(RTXT_Sql, ThemeManager.IsDarkProductivityActive);
            }
            finally
            {
                _highlighting = false;
            }
        }

        /// <summary>
        /// Templates with no Parameters leave that property null, which RebuildParamEditors treats
        /// the same as an empty list.
        /// </summary>
        private void BuildTemplates()
        {
            _templates.Clear();
            _templates.Add(new SqlTemplate
            {
                Title = "Счётчик прайса",
                Sql = "SELECT COUNT(*) AS [Позиций] FROM PriceList;"
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Прайс по поставщикам",
                Sql = "SELECT SupplierName AS [Поставщик],\r\n       COUNT(*) AS [Позиций],\r\n       MIN(Price) AS [МинЦена],\r\n       MAX(Price) AS [МаксЦена]\r\nFROM PriceList\r\nGROUP BY SupplierName\r\nORDER BY COUNT(*) DESC;"
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Заказы по статусам",
                Sql = "SELECT OrderState AS [Статус], COUNT(*) AS [Кол-во]\r\nFROM Orders\r\nGROUP BY OrderState\r\nORDER BY COUNT(*) DESC;"
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Грузополучатели + LocationId",
                Sql = "SELECT codeConsignees AS [Код],\r\n       ConsigneesName AS [Аптека],\r\n       ConsigneesAddress AS [Адрес],\r\n       ifnull(LocationId, '') AS [LocationId],\r\n       ConsigneesUseAsDefault AS [ПоУмолчанию]\r\nFROM Consignees\r\nORDER BY ConsigneesUseAsDefault DESC, ConsigneesName;"
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Корзина TempOrderItems",
                Sql = "SELECT COUNT(*) AS [Строк],\r\n       ifnull(SUM(CAST(SummaZakaza AS REAL)), 0) AS [Сумма]\r\nFROM TempOrderItems;"
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Поиск по наименованию",
                Sql = "SELECT DrugName, SupplierName, Price, Quantity, supplier_price_id\r\nFROM PriceList\r\nWHERE DrugName LIKE '%' || @q || '%'\r\nORDER BY DrugName\r\nLIMIT 200;",
                Parameters = new[] { "q" }
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Последние заказы",
                Sql = "SELECT Id_Order, OrderNumber, OrderDate, SupplierName, ConsigneeName, OrderState, SummaZakaza\r\nFROM Orders\r\nORDER BY Id_Order DESC\r\nLIMIT 50;"
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Список таблиц",
                Sql = "SELECT name AS [Таблица], type AS [Тип]\r\nFROM sqlite_master\r\nWHERE type IN ('table', 'view')\r\nORDER BY name;"
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Позиции заказа",
                Sql = "SELECT oi.Id_Order, oi.DrugName, oi.Zakaz, oi.Price, oi.supplier_price_id, o.ConsigneeName, o.OrderState\r\nFROM OrderItems oi\r\nINNER JOIN Orders o ON o.Id_Order = oi.Id_Order\r\nWHERE oi.Id_Order = @orderId\r\nORDER BY oi.DrugName;",
                Parameters = new[] { "orderId" }
            });
            _templates.Add(new SqlTemplate
            {
                Title = "Очистить корзину (DML)",
                Sql = "DELETE FROM TempOrderItems;"
            });
        }

        private void listTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also guards index -1, which the list reports while nothing is selected.
            if (listTemplates.SelectedIndex < 0 || listTemplates.SelectedIndex >= _templates.Count)
                return;
            SqlTemplate t = _templates[listTemplates.SelectedIndex];
            // Setting Text raises TextChanged, so the new SQL is recolored through the debounce
            // timer.
            RTXT_Sql.Text = t.Sql;
            // Replaces the editors with the template's parameters, so values typed for an earlier
            // template are lost.
            RebuildParamEditors(t.Parameters);
            SetStatus("Шаблон: " + t.Title);
        }

        private void RebuildParamEditors(string[] parameters)
        {
            // Old boxes are removed and disposed together with the dictionary entries, so values
            // can't be read from editors that are no longer shown.
            foreach (Control oldEditor in panelParams.Controls.Cast<Control>().ToList())
                oldEditor.Dispose();
            panelParams.Controls.Clear();
            _paramBoxes.Clear();
            if (parameters == null || parameters.Length == 0)
            {
                // A MaximumSize height of 0 leaves the height unlimited, so the hint wraps at the
                // panel width minus 20.
                Label lbl = new Label
                {
                    Text = "Параметры не требуются. Можно писать {{name}} или @name в SQL.",
                    AutoSize = true,
                    MaximumSize = new Size(panelParams.Width - 20, 0),
                    Location = new Point(8, 8)
                };
                panelParams.Controls.Add(lbl);
                return;
            }
            // Each row is 34 px tall, with the label 4 px lower than its box. Three parameters put
            // boxes at y = 8, 42 and 76. The scrolling panel shows rows beyond its height.
            int y = 8;
            foreach (string name in parameters)
            {
                Label lab = new Label
                {
                    Text = "@" + name,
                    AutoSize = true,
                    Location = new Point(8, y + 4)
                };
                TextBox box = new TextBox
                {
                    Name = "param_" + name,
                    Width = Math.Max(180, panelParams.Width - 140),
                    Location = new Point(120, y)
                };
                panelParams.Controls.Add(lab);
                panelParams.Controls.Add(box);
                _paramBoxes[name] = box;
                y += 34;
            }
        }

        private void btnCleanSqlScript_Click(object sender, EventArgs e)
        {
            RTXT_Sql.Text = string.Empty;
            dgvSelectCommand.DataSource = null;
            // Passing null shows the no-parameters hint and empties _paramBoxes, so later runs
            // bind nothing from old boxes.
            RebuildParamEditors(null);
            SetStatus("Очищено.");
        }

        private void btnExecuteSqlScript_Click(object sender, EventArgs e)
        {
            ExecuteSql(forceSelect: false);
        }

        private void btnExecuteSelectSqlScript_Click(object sender, EventArgs e)
        {
            ExecuteSql(forceSelect: true);
        }

        private void ExecuteSql(bool forceSelect)
        {
            // A null or blank editor stops here with a status message. No connection is opened.
            string sql = (RTXT_Sql.Text ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(sql))
            {
                SetStatus("Пустой SQL.");
                return;
            }
            // Placeholders are replaced before the SELECT check and before binding, so both see
            // the substituted text.
            sql = ApplyMustachePlaceholders(sql);
            // The SELECT button forces the grid path, even for text that LooksLikeSelect would
            // reject.
            bool isSelect = forceSelect || LooksLikeSelect(sql);
            Stopwatch sw = Stopwatch.StartNew();
            // A new connection is opened for each run and disposed afterwards, so no state carries
            // over between executions.
            using (SQLiteConnection connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                try
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        BindParameters(command, sql);
                        if (isSelect)
                        {
                            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                            {
                                DataTable table = new DataTable();
                                adapter.Fill(table);
                                // The grid binds to a new DataTable each time, and its columns
                                // come from the query's result columns or aliases.
                                dgvSelectCommand.DataSource = table;
                                sw.Stop();
                                SetStatus(string.Format("SELECT: {0} строк за {1} мс", table.Rows.Count, sw.ElapsedMilliseconds));
                            }
                        }
                        else
                        {
                            int rows = command.ExecuteNonQuery();
                            // The grid is cleared so it cannot show an earlier result next to the
                            // count from the non-query.
                            dgvSelectCommand.DataSource = null;
                            sw.Stop();
                            SetStatus(string.Format("Выполнено. Затронуто строк: {0}. {1} мс", rows, sw.ElapsedMilliseconds));
                        }
                    }
                }
                catch (Exception ex)
                {
                    sw.Stop();
                    SetStatus("Ошибка: " + ex.Message);
                    MessageBox.Show(string.Format("При выполнении запроса возникла ошибка.\n{0}", ex), "SQL-отладка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Checks only the first keyword, ignoring case. "  with x as (...) select ..." counts as a
        /// query, while text that starts with a comment or with INSERT counts as a non-query unless
        /// the SELECT button is used.
        /// </summary>
        private static bool LooksLikeSelect(string sql)
        {
            string trimmed = sql.TrimStart();
            return trimmed.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase)
                   || trimmed.StartsWith("PRAGMA", StringComparison.OrdinalIgnoreCase)
                   || trimmed.StartsWith("WITH", StringComparison.OrdinalIgnoreCase)
                   || trimmed.StartsWith("EXPLAIN", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces each {{name}} with its box's text, with single quotes doubled. For example, {{
        /// q }} with the value O'Neil becomes O''Neil, inserted straight into the SQL. A name with
        /// no box keeps its original {{...}} text.
        /// </summary>
        private string ApplyMustachePlaceholders(string sql)
        {
            return Regex.Replace(sql, @"\{\{\s*([A-Za-z_][A-Za-z0-9_]*)\s*\}\}", match =>
            {
                string name = match.Groups[1].Value;
                if (_paramBoxes.TryGetValue(name, out TextBox box))
                {
                    string value = box.Text ?? string.Empty;
                    return value.Replace("'", "''");
                }
                return match.Value;
            });
        }

        private void BindParameters(SQLiteCommand command, string sql)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(sql, @"@([A-Za-z_][A-Za-z0-9_]*)"))
                names.Add(m.Groups[1].Value);
            foreach (string name in names)
            {
                object value = string.Empty;
                if (_paramBoxes.TryGetValue(name, out TextBox box))
                    value = box.Text ?? string.Empty;
                command.Parameters.AddWithValue("@" + name, value);
            }
            // Boxes whose names do not appear in the SQL are still added as parameters, so every
            // shown editor reaches the command.
            foreach (KeyValuePair<string, TextBox> kv in _paramBoxes)
            {
                if (!names.Contains(kv.Key))
                    command.Parameters.AddWithValue("@" + kv.Key, kv.Value.Text ?? string.Empty);
            }
        }

        private void SetStatus(string text)
        {
            lblStatus.Text = text;
        }

        private void btnScanParams_Click(object sender, EventArgs e)
        {
            string sql = RTXT_Sql.Text ?? string.Empty;
            // Scans the raw editor text. Placeholders are not substituted, so each syntax is
            // collected separately.
            string[] fromAt = Regex.Matches(sql, @"@([A-Za-z_][A-Za-z0-9_]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            string[] fromMustache = Regex.Matches(sql, @"\{\{\s*([A-Za-z_][A-Za-z0-9_]*)\s*\}\}").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            // Merges the names, drops duplicates while ignoring case, and keeps the first spelling
            // seen, with @ names ahead of {{ }} names.
            string[] all = fromAt.Concat(fromMustache).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            // Saved before the rebuild disposes the boxes, so values typed for names that survive
            // the scan are put back into the new boxes.
            Dictionary<string, string> previousValues = _paramBoxes.ToDictionary(p => p.Key, p => p.Value.Text, StringComparer.OrdinalIgnoreCase);
            RebuildParamEditors(all);
            foreach (KeyValuePair<string, string> kv in previousValues)
            {
                if (_paramBoxes.TryGetValue(kv.Key, out TextBox box))
                    box.Text = kv.Value;
            }
            // An empty scan leaves only the hint label, and the values typed earlier are
            // discarded.
            SetStatus(all.Length == 0 ? "Параметры в SQL не найдены." : string.Format("Найдено параметров: {0}", all.Length));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docked controls are laid out from the last added to the first. So panelTop takes the top
        /// edge, lblParams sits below it, panelParams takes the bottom, and RTXT_Sql fills the
        /// space left in between.
        /// </summary>
        private void InitializeComponent()
        {
            splitMain = new SplitContainer();
            listTemplates = new ListBox();
            lblTemplates = new Label();
            splitRight = new SplitContainer();
            panelTop = new Panel();
            btnScanParams = new ModernButton();
            btnExecuteSelectSqlScript = new ModernButton();
            btnExecuteSqlScript = new ModernButton();
            btnCleanSqlScript = new ModernButton();
            lblDbPath = new Label();
            label1 = new Label();
            RTXT_Sql = new RichTextBox();
            lblParams = new Label();
            panelParams = new Panel();
            dgvSelectCommand = new ModernDataGridView();
            lblStatus = new Label();
            ((ISupportInitialize)splitMain).BeginInit();
            splitMain.Panel1.SuspendLayout();
            splitMain.Panel2.SuspendLayout();
            splitMain.SuspendLayout();
            ((ISupportInitialize)splitRight).BeginInit();
            splitRight.Panel1.SuspendLayout();
            splitRight.Panel2.SuspendLayout();
            splitRight.SuspendLayout();
            panelTop.SuspendLayout();
            ((ISupportInitialize)dgvSelectCommand).BeginInit();
            SuspendLayout();
            // splitMain
            splitMain.Dock = DockStyle.Fill;
            splitMain.Location = new Point(0, 0);
            splitMain.Name = "splitMain";
            splitMain.Panel1.Controls.Add(listTemplates);
            splitMain.Panel1.Controls.Add(lblTemplates);
            splitMain.Panel1MinSize = 180;
            splitMain.Panel2.Controls.Add(splitRight);
            splitMain.Size = new Size(980, 620);
            splitMain.SplitterDistance = 240;
            splitMain.TabIndex = 0;
            // listTemplates
            listTemplates.Dock = DockStyle.Fill;
            listTemplates.Font = new Font("Segoe UI", 10f);
            listTemplates.FormattingEnabled = true;
            listTemplates.ItemHeight = 23;
            listTemplates.Location = new Point(0, 28);
            listTemplates.Name = "listTemplates";
            listTemplates.Size = new Size(240, 592);
            listTemplates.TabIndex = 1;
            listTemplates.SelectedIndexChanged += listTemplates_SelectedIndexChanged;
            // lblTemplates
            lblTemplates.Dock = DockStyle.Top;
            lblTemplates.Font = new Font("Segoe UI Semibold", 10f, FontStyle.Bold);
            lblTemplates.Location = new Point(0, 0);
            lblTemplates.Name = "lblTemplates";
            lblTemplates.Padding = new Padding(8, 4, 0, 0);
            lblTemplates.Size = new Size(240, 28);
            lblTemplates.TabIndex = 0;
            lblTemplates.Text = "Шаблоны SQL";
            // splitRight
            splitRight.Dock = DockStyle.Fill;
            splitRight.Location = new Point(0, 0);
            splitRight.Name = "splitRight";
            splitRight.Orientation = Orientation.Horizontal;
            splitRight.Panel1.Controls.Add(RTXT_Sql);
            splitRight.Panel1.Controls.Add(panelParams);
            splitRight.Panel1.Controls.Add(lblParams);
            splitRight.Panel1.Controls.Add(panelTop);
            splitRight.Panel1MinSize = 220;
            splitRight.Panel2.Controls.Add(dgvSelectCommand);
            splitRight.Panel2.Controls.Add(lblStatus);
            splitRight.Panel2MinSize = 120;
            splitRight.Size = new Size(736, 620);
            splitRight.SplitterDistance = 320;
            splitRight.TabIndex = 0;
            // panelTop
            panelTop.Controls.Add(btnScanParams);
            panelTop.Controls.Add(btnExecuteSelectSqlScript);
            panelTop.Controls.Add(btnExecuteSqlScript);
            panelTop.Controls.Add(btnCleanSqlScript);
            panelTop.Controls.Add(lblDbPath);
            panelTop.Controls.Add(label1);
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(736, 72);
            panelTop.TabIndex = 0;
            // btnScanParams
            btnScanParams.Location = new Point(430, 36);
            btnScanParams.Name = "btnScanParams";
            btnScanParams.Size = new Size(150, 28);
            btnScanParams.TabIndex = 5;
            btnScanParams.Text = "Параметры из SQL";
            btnScanParams.Click += btnScanParams_Click;
            // btnExecuteSelectSqlScript
            btnExecuteSelectSqlScript.Location = new Point(232, 36);
            btnExecuteSelectSqlScript.Name = "btnExecuteSelectSqlScript";
            btnExecuteSelectSqlScript.Size = new Size(182, 28);
            btnExecuteSelectSqlScript.TabIndex = 4;
            btnExecuteSelectSqlScript.Text = "Выполнить SELECT";
            btnExecuteSelectSqlScript.Click += btnExecuteSelectSqlScript_Click;
            // btnExecuteSqlScript
            btnExecuteSqlScript.Location = new Point(116, 36);
            btnExecuteSqlScript.Name = "btnExecuteSqlScript";
            btnExecuteSqlScript.Size = new Size(100, 28);
            btnExecuteSqlScript.TabIndex = 3;
            btnExecuteSqlScript.Text = "Выполнить";
            btnExecuteSqlScript.Click += btnExecuteSqlScript_Click;
            // btnCleanSqlScript
            btnCleanSqlScript.Location = new Point(10, 36);
            btnCleanSqlScript.Name = "btnCleanSqlScript";
            btnCleanSqlScript.Size = new Size(100, 28);
            btnCleanSqlScript.TabIndex = 2;
            btnCleanSqlScript.Text = "Очистить";
            btnCleanSqlScript.Click += btnCleanSqlScript_Click;
            // lblDbPath
            lblDbPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblDbPath.Location = new Point(100, 8);
            lblDbPath.Name = "lblDbPath";
            lblDbPath.Size = new Size(620, 20);
            lblDbPath.TabIndex = 1;
            lblDbPath.Text = "db";
            // label1
            label1.AutoSize = true;
            label1.Location = new Point(8, 8);
            label1.Name = "label1";
            label1.Size = new Size(84, 16);
            label1.TabIndex = 0;
            label1.Text = "SQL / база:";
            // RTXT_Sql
            RTXT_Sql.Dock = DockStyle.Fill;
            RTXT_Sql.Font = new Font("Consolas", 10f);
            RTXT_Sql.Location = new Point(0, 100);
            RTXT_Sql.Name = "RTXT_Sql";
            RTXT_Sql.Size = new Size(736, 120);
            RTXT_Sql.TabIndex = 3;
            RTXT_Sql.Text = "";
            // lblParams
            lblParams.Dock = DockStyle.Top;
            lblParams.Location = new Point(0, 72);
            lblParams.Name = "lblParams";
            lblParams.Padding = new Padding(8, 4, 0, 0);
            lblParams.Size = new Size(736, 28);
            lblParams.TabIndex = 1;
            lblParams.Text = "Параметры (@name / {{name}})";
            // panelParams
            panelParams.AutoScroll = true;
            panelParams.Dock = DockStyle.Bottom;
            panelParams.Location = new Point(0, 220);
            panelParams.Name = "panelParams";
            panelParams.Size = new Size(736, 100);
            panelParams.TabIndex = 2;
            // dgvSelectCommand
            dgvSelectCommand.AllowUserToAddRows = false;
            dgvSelectCommand.AllowUserToDeleteRows = false;
            dgvSelectCommand.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            dgvSelectCommand.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvSelectCommand.Dock = DockStyle.Fill;
            dgvSelectCommand.Location = new Point(0, 0);
            dgvSelectCommand.Name = "dgvSelectCommand";
            dgvSelectCommand.ReadOnly = true;
            dgvSelectCommand.RowHeadersWidth = 51;
            dgvSelectCommand.RowTemplate.Height = 24;
            dgvSelectCommand.Size = new Size(736, 268);
            dgvSelectCommand.TabIndex = 0;
            // lblStatus
            lblStatus.Dock = DockStyle.Bottom;
            lblStatus.Location = new Point(0, 268);
            lblStatus.Name = "lblStatus";
            lblStatus.Padding = new Padding(8, 4, 8, 4);
            lblStatus.Size = new Size(736, 28);
            lblStatus.TabIndex = 1;
            lblStatus.Text = "Готово";
            // FDebug
            AutoScaleDimensions = new SizeF(8f, 16f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(980, 620);
            Controls.Add(splitMain);
            MinimumSize = new Size(800, 500);
            Name = "FDebug";
            StartPosition = FormStartPosition.CenterParent;
            Text = "SQL-отладка";
            Load += FDebug_Load;
            splitMain.Panel1.ResumeLayout(false);
            splitMain.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitMain).EndInit();
            splitMain.ResumeLayout(false);
            splitRight.Panel1.ResumeLayout(false);
            splitRight.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitRight).EndInit();
            splitRight.ResumeLayout(false);
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            ((ISupportInitialize)dgvSelectCommand).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Holds one built-in entry. Parameters lists the names without @ or braces and is null
        /// when the SQL needs no input.
        /// </summary>
        private sealed class SqlTemplate
        {
            public string Title { get; set; }
            public string Sql { get; set; }
            public string[] Parameters { get; set; }
        }
    }
}
