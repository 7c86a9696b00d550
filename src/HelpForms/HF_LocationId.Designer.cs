using Elfisa.UI.Controls;

namespace Электронная_Фармация.HelpForms
{
    partial class HF_LocationId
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            panelHeader        = new System.Windows.Forms.Panel();
            lblTitle           = new System.Windows.Forms.Label();
            lblHint            = new System.Windows.Forms.Label();
            lblConsigneeName   = new System.Windows.Forms.Label();
            lblConsigneeAddress = new System.Windows.Forms.Label();
            lblLocationId      = new System.Windows.Forms.Label();
            txtLocationId      = new ModernTextBox();
            btnCancel          = new ModernButton();
            btnSave            = new ModernButton();
            panelHeader.SuspendLayout();
            SuspendLayout();
            
            panelHeader.Controls.Add(lblTitle);
            panelHeader.Dock   = System.Windows.Forms.DockStyle.Top;
            panelHeader.Location = new System.Drawing.Point(0, 0);
            panelHeader.Name   = "panelHeader";
            panelHeader.Size   = new System.Drawing.Size(460, 56);
            panelHeader.TabIndex = 0;
            
            lblTitle.Font      = new System.Drawing.Font("Segoe UI Semibold", 13.8F, System.Drawing.FontStyle.Bold);
            lblTitle.ForeColor = System.Drawing.Color.White;
            lblTitle.Location  = new System.Drawing.Point(12, 10);
            lblTitle.Name      = "lblTitle";
            lblTitle.Size      = new System.Drawing.Size(430, 36);
            lblTitle.TabIndex  = 0;
            lblTitle.Text      = "Location ID";
            lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            
            lblHint.Font     = new System.Drawing.Font("Segoe UI", 10F);
            lblHint.Location = new System.Drawing.Point(20, 70);
            lblHint.Name     = "lblHint";
            lblHint.Size     = new System.Drawing.Size(420, 48);
            lblHint.TabIndex = 1;
            lblHint.Text     = "Укажите UUID торговой точки. Он будет использоваться при отправке заказов на сервер.";
            
            lblConsigneeName.AutoSize = true;
            lblConsigneeName.Font     = new System.Drawing.Font("Segoe UI Semibold", 10F, System.Drawing.FontStyle.Bold);
            lblConsigneeName.Location = new System.Drawing.Point(20, 128);
            lblConsigneeName.Name     = "lblConsigneeName";
            lblConsigneeName.Size     = new System.Drawing.Size(0, 0);
            lblConsigneeName.TabIndex = 2;
            lblConsigneeName.Text     = "";

            lblConsigneeAddress.AutoSize = true;
            lblConsigneeAddress.Font     = new System.Drawing.Font("Segoe UI", 10F);
            lblConsigneeAddress.Location = new System.Drawing.Point(20, 150);
            lblConsigneeAddress.Name     = "lblConsigneeAddress";
            lblConsigneeAddress.Size     = new System.Drawing.Size(0, 0);
            lblConsigneeAddress.TabIndex = 3;
            lblConsigneeAddress.Text     = "";

            lblLocationId.AutoSize = true;
            lblLocationId.Font     = new System.Drawing.Font("Segoe UI", 12F);
            lblLocationId.Location = new System.Drawing.Point(20, 182);
            lblLocationId.Name     = "lblLocationId";
            lblLocationId.Size     = new System.Drawing.Size(108, 28);
            lblLocationId.TabIndex = 4;
            lblLocationId.Text     = "Location ID";
            
            txtLocationId.Font     = new System.Drawing.Font("Segoe UI", 12F);
            txtLocationId.Location = new System.Drawing.Point(24, 214);
            txtLocationId.Name     = "txtLocationId";
            txtLocationId.Size     = new System.Drawing.Size(412, 34);
            txtLocationId.TabIndex = 5;
            
            btnCancel.Location = new System.Drawing.Point(24, 275);
            btnCancel.Name     = "btnCancel";
            btnCancel.Size     = new System.Drawing.Size(125, 40);
            btnCancel.TabIndex = 6;
            btnCancel.Text     = "Отмена";
            btnCancel.Click   += btnCancel_Click;
            
            btnSave.Location = new System.Drawing.Point(221, 275);
            btnSave.Name     = "btnSave";
            btnSave.Size     = new System.Drawing.Size(215, 40);
            btnSave.TabIndex = 7;
            btnSave.Text     = "Сохранить";
            btnSave.Click   += btnSave_Click;
            
            AcceptButton         = btnSave;
            AutoScaleDimensions  = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode        = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton         = btnCancel;
            ClientSize           = new System.Drawing.Size(460, 330);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            Controls.Add(txtLocationId);
            Controls.Add(lblConsigneeAddress);
            Controls.Add(lblConsigneeName);
            Controls.Add(lblLocationId);
            Controls.Add(lblHint);
            Controls.Add(panelHeader);
            FormBorderStyle      = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox          = false;
            MinimizeBox          = false;
            Name                 = "HF_LocationId";
            ShowIcon             = false;
            ShowInTaskbar        = false;
            StartPosition        = System.Windows.Forms.FormStartPosition.CenterParent;
            Load                += HF_LocationId_Load;
            panelHeader.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel      panelHeader;
        private System.Windows.Forms.Label      lblTitle;
        private System.Windows.Forms.Label      lblHint;
        private System.Windows.Forms.Label      lblConsigneeName;
        private System.Windows.Forms.Label      lblConsigneeAddress;
        private System.Windows.Forms.Label      lblLocationId;
        private ModernTextBox                   txtLocationId;
        private ModernButton                    btnCancel;
        private ModernButton                    btnSave;
    }
}
