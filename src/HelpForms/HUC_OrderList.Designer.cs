namespace Электронная_Фармация.HelpForms
{
    partial class HUC_OrderList
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnDeleteOrder = new System.Windows.Forms.Button();
            this.btnSendAllOrders = new System.Windows.Forms.Button();
            this.btnSendThisOrder = new System.Windows.Forms.Button();
            this.dgvOrders = new System.Windows.Forms.DataGridView();
            this.btnAddComment = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOrders)).BeginInit();
            this.SuspendLayout();
            // 
            // btnDeleteOrder
            // 
            this.btnDeleteOrder.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnDeleteOrder.Location = new System.Drawing.Point(369, 7);
            this.btnDeleteOrder.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnDeleteOrder.Name = "btnDeleteOrder";
            this.btnDeleteOrder.Size = new System.Drawing.Size(105, 24);
            this.btnDeleteOrder.TabIndex = 13;
            this.btnDeleteOrder.Text = "Удалить";
            this.btnDeleteOrder.UseVisualStyleBackColor = true;
            this.btnDeleteOrder.Click += new System.EventHandler(this.btnDeleteOrder_Click);
            // 
            // btnSendAllOrders
            // 
            this.btnSendAllOrders.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnSendAllOrders.Location = new System.Drawing.Point(96, 6);
            this.btnSendAllOrders.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnSendAllOrders.Name = "btnSendAllOrders";
            this.btnSendAllOrders.Size = new System.Drawing.Size(105, 24);
            this.btnSendAllOrders.TabIndex = 12;
            this.btnSendAllOrders.Text = "Отправить все";
            this.btnSendAllOrders.UseVisualStyleBackColor = true;
            // 
            // btnSendThisOrder
            // 
            this.btnSendThisOrder.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnSendThisOrder.Location = new System.Drawing.Point(5, 6);
            this.btnSendThisOrder.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnSendThisOrder.Name = "btnSendThisOrder";
            this.btnSendThisOrder.Size = new System.Drawing.Size(86, 25);
            this.btnSendThisOrder.TabIndex = 11;
            this.btnSendThisOrder.Text = "Отправить";
            this.btnSendThisOrder.UseVisualStyleBackColor = true;
            this.btnSendThisOrder.Click += new System.EventHandler(this.btnSendThisOrder_Click);
            // 
            // dgvOrders
            // 
            this.dgvOrders.AllowUserToAddRows = false;
            this.dgvOrders.AllowUserToDeleteRows = false;
            this.dgvOrders.AllowUserToResizeColumns = false;
            this.dgvOrders.AllowUserToResizeRows = false;
            this.dgvOrders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvOrders.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvOrders.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgvOrders.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvOrders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvOrders.Location = new System.Drawing.Point(5, 36);
            this.dgvOrders.MultiSelect = false;
            this.dgvOrders.Name = "dgvOrders";
            this.dgvOrders.ReadOnly = true;
            this.dgvOrders.RowHeadersVisible = false;
            this.dgvOrders.RowHeadersWidth = 51;
            this.dgvOrders.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvOrders.Size = new System.Drawing.Size(549, 84);
            this.dgvOrders.TabIndex = 10;
            this.dgvOrders.SelectionChanged += new System.EventHandler(this.dgvOrders_SelectionChanged);
            this.dgvOrders.DoubleClick += new System.EventHandler(this.dgvOrders_DoubleClick);
            this.dgvOrders.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dgvOrders_KeyPress);
            // 
            // btnAddComment
            // 
            this.btnAddComment.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnAddComment.Location = new System.Drawing.Point(233, 6);
            this.btnAddComment.Margin = new System.Windows.Forms.Padding(2);
            this.btnAddComment.Name = "btnAddComment";
            this.btnAddComment.Size = new System.Drawing.Size(105, 24);
            this.btnAddComment.TabIndex = 14;
            this.btnAddComment.Text = "Комментарий";
            this.btnAddComment.UseVisualStyleBackColor = true;
            this.btnAddComment.Click += new System.EventHandler(this.btnAddComment_Click);
            // 
            // HUC_OrderList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnAddComment);
            this.Controls.Add(this.btnDeleteOrder);
            this.Controls.Add(this.btnSendAllOrders);
            this.Controls.Add(this.btnSendThisOrder);
            this.Controls.Add(this.dgvOrders);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "HUC_OrderList";
            this.Size = new System.Drawing.Size(559, 124);
            this.Load += new System.EventHandler(this.HUC_OrderList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvOrders)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btnDeleteOrder;
        private System.Windows.Forms.Button btnSendAllOrders;
        private System.Windows.Forms.Button btnSendThisOrder;
        private System.Windows.Forms.DataGridView dgvOrders;
        private System.Windows.Forms.Button btnAddComment;
    }
}
