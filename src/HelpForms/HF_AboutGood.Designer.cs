namespace Электронная_Фармация.HelpForms
{
    partial class HF_AboutGood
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
            this.lblGoodName = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.btnCloseThis = new Elfisa.UI.Controls.ModernButton();
            this.SuspendLayout();
            // 
            // lblGoodName
            // 
            this.lblGoodName.AutoSize = true;
            this.lblGoodName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblGoodName.Location = new System.Drawing.Point(12, 9);
            this.lblGoodName.Name = "lblGoodName";
            this.lblGoodName.Size = new System.Drawing.Size(67, 28);
            this.lblGoodName.TabIndex = 0;
            this.lblGoodName.Text = "Товар";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(17, 87);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(495, 252);
            this.richTextBox1.TabIndex = 1;
            this.richTextBox1.Text = "";
            // 
            // btnCloseThis
            // 
            this.btnCloseThis.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnCloseThis.Font = new System.Drawing.Font("Segoe UI Semibold", 10.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            this.btnCloseThis.Location = new System.Drawing.Point(387, 376);
            this.btnCloseThis.Name = "btnCloseThis";
            this.btnCloseThis.Size = new System.Drawing.Size(125, 43);
            this.btnCloseThis.TabIndex = 7;
            this.btnCloseThis.Text = "Закрыть";
            this.btnCloseThis.UseVisualStyleBackColor = true;
            this.btnCloseThis.Click += new System.EventHandler(this.btnCloseThis_Click);
            // 
            // HF_AboutGood
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(524, 445);
            this.Controls.Add(this.btnCloseThis);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.lblGoodName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "HF_AboutGood";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Подробно о товаре";
            this.Load += new System.EventHandler(this.HF_AboutGood_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblGoodName;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private Elfisa.UI.Controls.ModernButton btnCloseThis;
    }
}
