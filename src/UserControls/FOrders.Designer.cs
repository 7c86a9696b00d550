namespace Электронная_Фармация.UserControls
{
    partial class FOrders
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FOrders));
            this.panelToolbar = new System.Windows.Forms.Panel();
            this.panelToolbar = new System.Windows.Forms.Panel();
            this.txtGoodFromOrders = new Elfisa.UI.Controls.ModernTextBox();
            this.btnClearSuppliers = new Elfisa.UI.Controls.ModernButton();
            this.comboSuppliers = new Elfisa.UI.Controls.ModernComboBox();
            this.panelOrderItems = new System.Windows.Forms.Panel();
            this.dataGridView1 = new Elfisa.UI.Controls.ModernDataGridView();
            this.dgvOrderItems = new Elfisa.UI.Controls.ModernDataGridView();
            this.label3 = new System.Windows.Forms.Label();
            this.panelOrdersHeader = new System.Windows.Forms.Panel();
            this.DGVOrders = new Elfisa.UI.Controls.ModernDataGridView();
            this.tabOrders = new System.Windows.Forms.TabControl();
            this.tabPageAllOrders = new System.Windows.Forms.TabPage();
            this.SCOrders = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dtpDateTo = new System.Windows.Forms.DateTimePicker();
            this.dtpDateFrom = new System.Windows.Forms.DateTimePicker();
            this.btnClearGoodSearch = new Elfisa.UI.Controls.ModernButton();
            this.btnClearOrderNumberFilter = new Elfisa.UI.Controls.ModernButton();
            this.txtOrderNumberFilter = new Elfisa.UI.Controls.ModernTextBox();
            this.btnAddComment = new Elfisa.UI.Controls.ModernButton();
            this.btnDeleteOrder = new Elfisa.UI.Controls.ModernButton();
            this.panelOrderItems.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOrderItems)).BeginInit();
            this.panelOrdersHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DGVOrders)).BeginInit();
            this.tabOrders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SCOrders)).BeginInit();
            this.SCOrders.Panel1.SuspendLayout();
            this.SCOrders.Panel2.SuspendLayout();
            this.SCOrders.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelToolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtGoodFromOrders
            // 
            this.txtGoodFromOrders.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtGoodFromOrders.Location = new System.Drawing.Point(8, 50);
            this.txtGoodFromOrders.Margin = new System.Windows.Forms.Padding(4);
            this.txtGoodFromOrders.Name = "txtGoodFromOrders";
            this.txtGoodFromOrders.Size = new System.Drawing.Size(240, 30);
            this.txtGoodFromOrders.TabIndex = 23;
            this.txtGoodFromOrders.Text = "Товар";
            this.txtGoodFromOrders.Enter += new System.EventHandler(this.txtGoodFromOrders_Enter);
            this.txtGoodFromOrders.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtGoodFromOrders_KeyPress);
            this.txtGoodFromOrders.Leave += new System.EventHandler(this.txtGoodFromOrders_Leave);
            // 
            // btnClearSuppliers
            // 
            this.btnClearSuppliers.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnClearSuppliers.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnClearSuppliers.Font = new System.Drawing.Font("Segoe UI Semibold", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnClearSuppliers.Location = new System.Drawing.Point(1035, 31);
            this.btnClearSuppliers.Margin = new System.Windows.Forms.Padding(4);
            this.btnClearSuppliers.Name = "btnClearSuppliers";
            this.btnClearSuppliers.Size = new System.Drawing.Size(28, 29);
            this.btnClearSuppliers.TabIndex = 22;
            this.btnClearSuppliers.Text = "X";
            this.btnClearSuppliers.UseVisualStyleBackColor = true;
            this.btnClearSuppliers.Visible = false;
            this.btnClearSuppliers.Click += new System.EventHandler(this.btnClearSuppliers_Click);
            // 
            // comboSuppliers
            // 
            this.comboSuppliers.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.comboSuppliers.FormattingEnabled = true;
            this.comboSuppliers.Location = new System.Drawing.Point(874, 31);
            this.comboSuppliers.Margin = new System.Windows.Forms.Padding(4);
            this.comboSuppliers.Name = "comboSuppliers";
            this.comboSuppliers.Size = new System.Drawing.Size(170, 33);
            this.comboSuppliers.TabIndex = 21;
            this.comboSuppliers.Text = "Поставщик";
            this.comboSuppliers.Visible = false;
            this.comboSuppliers.SelectedIndexChanged += new System.EventHandler(this.comboSuppliers_SelectedIndexChanged);
            // 
            // panelOrderItems
            // 
            this.panelOrderItems.BackColor = System.Drawing.SystemColors.Control;
            this.panelOrderItems.Controls.Add(this.dataGridView1);
            this.panelOrderItems.Controls.Add(this.dgvOrderItems);
            this.panelOrderItems.Controls.Add(this.label3);
            this.panelOrderItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOrderItems.Location = new System.Drawing.Point(0, 0);
            this.panelOrderItems.Margin = new System.Windows.Forms.Padding(2);
            this.panelOrderItems.Name = "panelOrderItems";
            this.panelOrderItems.Padding = new System.Windows.Forms.Padding(8, 4, 8, 0);
            this.panelOrderItems.Size = new System.Drawing.Size(1178, 194);
            this.panelOrderItems.TabIndex = 0;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidth = 51;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(1161, 150);
            this.dataGridView1.TabIndex = 3;
            // 
            // dgvOrderItems
            // 
            this.dgvOrderItems.AllowUserToAddRows = false;
            this.dgvOrderItems.AllowUserToDeleteRows = false;
            this.dgvOrderItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvOrderItems.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.dgvOrderItems.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvOrderItems.Location = new System.Drawing.Point(1023, 12);
            this.dgvOrderItems.Margin = new System.Windows.Forms.Padding(4);
            this.dgvOrderItems.Name = "dgvOrderItems";
            this.dgvOrderItems.RowHeadersVisible = false;
            this.dgvOrderItems.RowHeadersWidth = 51;
            this.dgvOrderItems.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvOrderItems.Size = new System.Drawing.Size(146, 15);
            this.dgvOrderItems.TabIndex = 2;
            this.dgvOrderItems.Visible = false;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Font = new System.Drawing.Font("Segoe UI Semibold", 10.2F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(8, 4);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(0, 2, 0, 8);
            this.label3.Size = new System.Drawing.Size(1162, 34);
            this.label3.TabIndex = 0;
            this.label3.Text = "Позиции заказа";
            // 
            // panelOrdersHeader
            // 
            this.panelOrdersHeader.BackColor = System.Drawing.SystemColors.Control;
            this.panelOrdersHeader.Controls.Add(this.DGVOrders);
            this.panelOrdersHeader.Controls.Add(this.tabOrders);
            this.panelOrdersHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOrdersHeader.Location = new System.Drawing.Point(0, 0);
            this.panelOrdersHeader.Margin = new System.Windows.Forms.Padding(2);
            this.panelOrdersHeader.Name = "panelOrdersHeader";
            this.panelOrdersHeader.Padding = new System.Windows.Forms.Padding(8, 14, 8, 6);
            this.panelOrdersHeader.Size = new System.Drawing.Size(1178, 200);
            this.panelOrdersHeader.TabIndex = 0;
            // 
            // DGVOrders
            // 
            this.DGVOrders.AllowUserToAddRows = false;
            this.DGVOrders.AllowUserToDeleteRows = false;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.DGVOrders.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle2;
            this.DGVOrders.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DGVOrders.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.DGVOrders.BackgroundColor = System.Drawing.SystemColors.Control;
            this.DGVOrders.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DGVOrders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGVOrders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DGVOrders.Location = new System.Drawing.Point(0, 0);
            this.DGVOrders.MultiSelect = false;
            this.DGVOrders.Name = "DGVOrders";
            this.DGVOrders.ReadOnly = true;
            this.DGVOrders.RowHeadersVisible = false;
            this.DGVOrders.RowHeadersWidth = 51;
            this.DGVOrders.RowTemplate.Height = 24;
            this.DGVOrders.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DGVOrders.Size = new System.Drawing.Size(1178, 200);
            this.DGVOrders.TabIndex = 0;
            this.DGVOrders.SelectionChanged += new System.EventHandler(this.DGVOrders_SelectionChanged);
            // 
            // tabOrders
            // 
            this.tabOrders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabOrders.Controls.Add(this.tabPageAllOrders);
            this.tabOrders.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tabOrders.Location = new System.Drawing.Point(1023, 25);
            this.tabOrders.Margin = new System.Windows.Forms.Padding(2);
            this.tabOrders.Name = "tabOrders";
            this.tabOrders.SelectedIndex = 0;
            this.tabOrders.Size = new System.Drawing.Size(1171, 194);
            this.tabOrders.TabIndex = 0;
            this.tabOrders.Visible = false;
            this.tabOrders.SelectedIndexChanged += new System.EventHandler(this.tabOrders_SelectedIndexChanged);
            // 
            // tabPageAllOrders
            // 
            this.tabPageAllOrders.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.tabPageAllOrders.Location = new System.Drawing.Point(4, 32);
            this.tabPageAllOrders.Margin = new System.Windows.Forms.Padding(2);
            this.tabPageAllOrders.Name = "tabPageAllOrders";
            this.tabPageAllOrders.Padding = new System.Windows.Forms.Padding(2);
            this.tabPageAllOrders.Size = new System.Drawing.Size(1163, 158);
            this.tabPageAllOrders.TabIndex = 0;
            this.tabPageAllOrders.Text = "Все заказы";
            this.tabPageAllOrders.UseVisualStyleBackColor = true;
            // 
            // SCOrders
            // 
            this.SCOrders.BackColor = System.Drawing.SystemColors.Control;
            this.SCOrders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SCOrders.Location = new System.Drawing.Point(0, 0);
            this.SCOrders.Margin = new System.Windows.Forms.Padding(2);
            this.SCOrders.Name = "SCOrders";
            this.SCOrders.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // SCOrders.Panel1
            // 
            this.SCOrders.Panel1.Controls.Add(this.panelOrdersHeader);
            // 
            // SCOrders.Panel2
            // 
            this.SCOrders.Panel2.Controls.Add(this.panelOrderItems);
            this.SCOrders.Size = new System.Drawing.Size(1178, 398);
            this.SCOrders.SplitterDistance = 220;
            this.SCOrders.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 114);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1201, 354);
            this.panel1.TabIndex = 20;
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.SCOrders);
            // 
            // panelToolbar
            // 
            this.panelToolbar.Controls.Add(this.label2);
            this.panelToolbar.Controls.Add(this.label1);
            this.panelToolbar.Controls.Add(this.dtpDateFrom);
            this.panelToolbar.Controls.Add(this.dtpDateTo);
            this.panelToolbar.Controls.Add(this.btnDeleteOrder);
            this.panelToolbar.Controls.Add(this.txtGoodFromOrders);
            this.panelToolbar.Controls.Add(this.btnClearGoodSearch);
            this.panelToolbar.Controls.Add(this.txtOrderNumberFilter);
            this.panelToolbar.Controls.Add(this.btnClearOrderNumberFilter);
            this.panelToolbar.Controls.Add(this.btnAddComment);
            this.panelToolbar.Controls.Add(this.comboSuppliers);
            this.panelToolbar.Controls.Add(this.btnClearSuppliers);
            this.panelToolbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelToolbar.Location = new System.Drawing.Point(0, 0);
            this.panelToolbar.Name = "panelToolbar";
            this.panelToolbar.Padding = new System.Windows.Forms.Padding(12, 10, 12, 14);
            this.panelToolbar.Size = new System.Drawing.Size(1201, 114);
            this.panelToolbar.TabIndex = 31;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(8, 12);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 23);
            this.label2.TabIndex = 19;
            this.label2.Text = "Период:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI Semibold", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(224, 12);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(20, 25);
            this.label1.TabIndex = 18;
            this.label1.Text = "-";
            // 
            // dtpDateTo
            // 
            this.dtpDateTo.CalendarFont = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpDateTo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpDateTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDateTo.Location = new System.Drawing.Point(244, 8);
            this.dtpDateTo.Margin = new System.Windows.Forms.Padding(4);
            this.dtpDateTo.Name = "dtpDateTo";
            this.dtpDateTo.Size = new System.Drawing.Size(130, 29);
            this.dtpDateTo.TabIndex = 17;
            this.dtpDateTo.ValueChanged += new System.EventHandler(this.dtpDateTo_ValueChanged);
            this.dtpDateTo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtpDateTo_KeyPress);
            // 
            // dtpDateFrom
            // 
            this.dtpDateFrom.CalendarFont = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpDateFrom.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpDateFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDateFrom.Location = new System.Drawing.Point(88, 8);
            this.dtpDateFrom.Margin = new System.Windows.Forms.Padding(4);
            this.dtpDateFrom.Name = "dtpDateFrom";
            this.dtpDateFrom.Size = new System.Drawing.Size(130, 29);
            this.dtpDateFrom.TabIndex = 16;
            this.dtpDateFrom.ValueChanged += new System.EventHandler(this.dtpDateFrom_ValueChanged);
            this.dtpDateFrom.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtpDateFrom_KeyPress);
            // 
            // btnClearGoodSearch
            // 
            this.btnClearGoodSearch.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnClearGoodSearch.Location = new System.Drawing.Point(252, 48);
            this.btnClearGoodSearch.Margin = new System.Windows.Forms.Padding(4);
            this.btnClearGoodSearch.Name = "btnClearGoodSearch";
            this.btnClearGoodSearch.Size = new System.Drawing.Size(34, 32);
            this.btnClearGoodSearch.TabIndex = 26;
            this.btnClearGoodSearch.Text = "×";
            this.btnClearGoodSearch.Click += new System.EventHandler(this.btnClearGoodSearch_Click);
            // 
            // btnClearOrderNumberFilter
            // 
            this.btnClearOrderNumberFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnClearOrderNumberFilter.Location = new System.Drawing.Point(540, 48);
            this.btnClearOrderNumberFilter.Margin = new System.Windows.Forms.Padding(4);
            this.btnClearOrderNumberFilter.Name = "btnClearOrderNumberFilter";
            this.btnClearOrderNumberFilter.Size = new System.Drawing.Size(34, 32);
            this.btnClearOrderNumberFilter.TabIndex = 28;
            this.btnClearOrderNumberFilter.Text = "×";
            this.btnClearOrderNumberFilter.Click += new System.EventHandler(this.btnClearOrderNumberFilter_Click);
            // 
            // txtOrderNumberFilter
            // 
            this.txtOrderNumberFilter.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtOrderNumberFilter.Location = new System.Drawing.Point(296, 50);
            this.txtOrderNumberFilter.Margin = new System.Windows.Forms.Padding(4);
            this.txtOrderNumberFilter.Name = "txtOrderNumberFilter";
            this.txtOrderNumberFilter.Size = new System.Drawing.Size(240, 30);
            this.txtOrderNumberFilter.TabIndex = 27;
            this.txtOrderNumberFilter.Text = "Номер заказа";
            this.txtOrderNumberFilter.Enter += new System.EventHandler(this.txtOrderNumberFilter_Enter);
            this.txtOrderNumberFilter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtOrderNumberFilter_KeyPress);
            this.txtOrderNumberFilter.Leave += new System.EventHandler(this.txtOrderNumberFilter_Leave);
            // 
            // btnAddComment
            // 
            this.btnAddComment.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnAddComment.Location = new System.Drawing.Point(584, 46);
            this.btnAddComment.Margin = new System.Windows.Forms.Padding(4);
            this.btnAddComment.Name = "btnAddComment";
            this.btnAddComment.Size = new System.Drawing.Size(200, 34);
            this.btnAddComment.TabIndex = 29;
            this.btnAddComment.Text = "КОММЕНТАРИЙ";
            this.btnAddComment.Click += new System.EventHandler(this.btnAddComment_Click);
            // 
            // btnDeleteOrder
            // 
            this.btnDeleteOrder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnDeleteOrder.Location = new System.Drawing.Point(390, 6);
            this.btnDeleteOrder.Margin = new System.Windows.Forms.Padding(4);
            this.btnDeleteOrder.Name = "btnDeleteOrder";
            this.btnDeleteOrder.Size = new System.Drawing.Size(130, 34);
            this.btnDeleteOrder.TabIndex = 30;
            this.btnDeleteOrder.Text = "УДАЛИТЬ";
            this.btnDeleteOrder.Click += new System.EventHandler(this.btnDeleteOrder_Click);
            // 
            // FOrders
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1201, 450);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelToolbar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "FOrders";
            this.Text = "FOrders";
            this.Load += new System.EventHandler(this.FOrders_Load);
            this.panelOrderItems.ResumeLayout(false);
            this.panelOrderItems.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOrderItems)).EndInit();
            this.panelOrdersHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DGVOrders)).EndInit();
            this.tabOrders.ResumeLayout(false);
            this.SCOrders.Panel1.ResumeLayout(false);
            this.SCOrders.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SCOrders)).EndInit();
            this.SCOrders.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelToolbar.ResumeLayout(false);
            this.panelToolbar.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Elfisa.UI.Controls.ModernButton btnClearSuppliers;
        private Elfisa.UI.Controls.ModernComboBox comboSuppliers;
        private System.Windows.Forms.Panel panelOrderItems;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelOrdersHeader;
        private System.Windows.Forms.TabControl tabOrders;
        private System.Windows.Forms.TabPage tabPageAllOrders;
        private System.Windows.Forms.SplitContainer SCOrders;
        private System.Windows.Forms.Panel panelToolbar;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        public Elfisa.UI.Controls.ModernTextBox txtGoodFromOrders;
        private Elfisa.UI.Controls.ModernButton btnClearGoodSearch;
        private Elfisa.UI.Controls.ModernDataGridView DGVOrders;
        private Elfisa.UI.Controls.ModernButton btnClearOrderNumberFilter;
        public Elfisa.UI.Controls.ModernTextBox txtOrderNumberFilter;
        private Elfisa.UI.Controls.ModernButton btnAddComment;
        private Elfisa.UI.Controls.ModernDataGridView dgvOrderItems;
        private Elfisa.UI.Controls.ModernDataGridView dataGridView1;
        public System.Windows.Forms.DateTimePicker dtpDateFrom;
        public System.Windows.Forms.DateTimePicker dtpDateTo;
        private Elfisa.UI.Controls.ModernButton btnDeleteOrder;
    }
}
