using Elfisa.UI.Controls;

namespace Электронная_Фармация.HelpForms
{
    partial class HF_Registration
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HF_Registration));
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            txtLogin = new ModernTextBox();
            txtPassword = new ModernTextBox();
            btnConfirmRegistration = new ModernButton();
            btnCloseThis = new ModernButton();
            checkTokenGained = new System.Windows.Forms.CheckBox();
            panel1 = new System.Windows.Forms.Panel();
            label3 = new System.Windows.Forms.Label();
            panel1.SuspendLayout();
            SuspendLayout();

            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Segoe UI", 12F);
            label1.Location = new System.Drawing.Point(23, 77);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(69, 28);
            label1.TabIndex = 0;
            label1.Text = "Логин";
            
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 12F);
            label2.Location = new System.Drawing.Point(23, 151);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(81, 28);
            label2.TabIndex = 1;
            label2.Text = "Пароль";
            
            txtLogin.Font = new System.Drawing.Font("Segoe UI", 12F);
            txtLogin.Location = new System.Drawing.Point(28, 108);
            txtLogin.Name = "txtLogin";
            txtLogin.Size = new System.Drawing.Size(375, 34);
            txtLogin.TabIndex = 2;
            
            txtPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            txtPassword.Location = new System.Drawing.Point(28, 182);
            txtPassword.Name = "txtPassword";
            txtPassword.Size = new System.Drawing.Size(375, 34);
            txtPassword.TabIndex = 3;
            
            btnConfirmRegistration.Location = new System.Drawing.Point(188, 244);
            btnConfirmRegistration.Name = "btnConfirmRegistration";
            btnConfirmRegistration.Size = new System.Drawing.Size(215, 43);
            btnConfirmRegistration.TabIndex = 5;
            btnConfirmRegistration.Text = "Войти";
            btnConfirmRegistration.Click += btnConfirmRegistration_Click;
            
            btnCloseThis.Location = new System.Drawing.Point(28, 244);
            btnCloseThis.Name = "btnCloseThis";
            btnCloseThis.Size = new System.Drawing.Size(125, 43);
            btnCloseThis.TabIndex = 6;
            btnCloseThis.Text = "Отмена";
            btnCloseThis.Click += btnCloseThis_Click;
            
            checkTokenGained.AutoCheck = false;
            checkTokenGained.AutoSize = true;
            checkTokenGained.Font = new System.Drawing.Font("Segoe UI", 12F);
            checkTokenGained.Location = new System.Drawing.Point(28, 304);
            checkTokenGained.Name = "checkTokenGained";
            checkTokenGained.Size = new System.Drawing.Size(171, 32);
            checkTokenGained.TabIndex = 7;
            checkTokenGained.Text = "Токен получен";
            checkTokenGained.UseVisualStyleBackColor = true;
            checkTokenGained.Visible = false;
            
            panel1.BackColor = System.Drawing.SystemColors.Control;
            panel1.Controls.Add(label3);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(436, 65);
            panel1.TabIndex = 8;
            
            label3.Font = new System.Drawing.Font("Segoe UI Semibold", 13.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)204));
            label3.ForeColor = System.Drawing.Color.White;
            label3.Image = ((System.Drawing.Image)resources.GetObject("label3.Image"));
            label3.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label3.Location = new System.Drawing.Point(12, 7);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(250, 50);
            label3.TabIndex = 0;
            label3.Text = "АВТОРИЗАЦИЯ";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(436, 300);
            Controls.Add(panel1);
            Controls.Add(checkTokenGained);
            Controls.Add(btnCloseThis);
            Controls.Add(btnConfirmRegistration);
            Controls.Add(txtPassword);
            Controls.Add(txtLogin);
            Controls.Add(label2);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "HF_Registration";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Load += HF_Registration_Load;
            panel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private ModernTextBox txtLogin;
        private ModernTextBox txtPassword;
        private ModernButton btnConfirmRegistration;
        private ModernButton btnCloseThis;
        private System.Windows.Forms.CheckBox checkTokenGained;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label3;
    }
}
