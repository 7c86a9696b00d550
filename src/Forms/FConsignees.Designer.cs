namespace Электронная_Фармация.Forms
{
    partial class FConsignees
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSetDefault = new Elfisa.UI.Controls.ModernButton();
            this.btnAdd = new Elfisa.UI.Controls.ModernButton();
            this.btnSave = new Elfisa.UI.Controls.ModernButton();
            this.txtInteractiveShowMeConsignees = new Elfisa.UI.Controls.ModernTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dgvConsignees = new Elfisa.UI.Controls.ModernDataGridView();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConsignees)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panel1.Controls.Add(this.btnSetDefault);
            this.panel1.Controls.Add(this.btnAdd);
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.txtInteractiveShowMeConsignees);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.dgvConsignees);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(12);
            this.panel1.Size = new System.Drawing.Size(820, 480);
            this.panel1.TabIndex = 4;
            // 
            // btnSetDefault
            // 
            this.btnSetDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSetDefault.Location = new System.Drawing.Point(280, 430);
            this.btnSetDefault.Name = "btnSetDefault";
            this.btnSetDefault.Size = new System.Drawing.Size(180, 34);
            this.btnSetDefault.TabIndex = 6;
            this.btnSetDefault.Text = "По умолчанию";
            this.btnSetDefault.Click += new System.EventHandler(this.btnSetDefault_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAdd.Location = new System.Drawing.Point(148, 430);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(120, 34);
            this.btnAdd.TabIndex = 5;
            this.btnAdd.Text = "Добавить";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSave.Location = new System.Drawing.Point(16, 430);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(120, 34);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "Сохранить";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // txtInteractiveShowMeConsignees
            // 
            this.txtInteractiveShowMeConsignees.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtInteractiveShowMeConsignees.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtInteractiveShowMeConsignees.Location = new System.Drawing.Point(91, 16);
            this.txtInteractiveShowMeConsignees.Margin = new System.Windows.Forms.Padding(4);
            this.txtInteractiveShowMeConsignees.Name = "txtInteractiveShowMeConsignees";
            this.txtInteractiveShowMeConsignees.Size = new System.Drawing.Size(700, 32);
            this.txtInteractiveShowMeConsignees.TabIndex = 3;
            this.txtInteractiveShowMeConsignees.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInteractiveShowMeConsignees_KeyPress);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label2.Location = new System.Drawing.Point(16, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 28);
            this.label2.TabIndex = 2;
            this.label2.Text = "Поиск:";
            // 
            // dgvConsignees
            // 
            this.dgvConsignees.AllowUserToAddRows = false;
            this.dgvConsignees.AllowUserToDeleteRows = false;
            this.dgvConsignees.AllowUserToResizeRows = false;
            this.dgvConsignees.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvConsignees.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvConsignees.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.dgvConsignees.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConsignees.Location = new System.Drawing.Point(16, 56);
            this.dgvConsignees.Name = "dgvConsignees";
            this.dgvConsignees.ReadOnly = false;
            this.dgvConsignees.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.dgvConsignees.Size = new System.Drawing.Size(775, 360);
            this.dgvConsignees.TabIndex = 1;
            // 
            // FConsignees
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 480);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(700, 420);
            this.Name = "FConsignees";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Грузополучатели (аптеки)";
            this.Load += new System.EventHandler(this.FConsignees_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConsignees)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private Elfisa.UI.Controls.ModernTextBox txtInteractiveShowMeConsignees;
        private System.Windows.Forms.Label label2;
        private Elfisa.UI.Controls.ModernDataGridView dgvConsignees;
        private Elfisa.UI.Controls.ModernButton btnSave;
        private Elfisa.UI.Controls.ModernButton btnAdd;
        private Elfisa.UI.Controls.ModernButton btnSetDefault;
    }
}
