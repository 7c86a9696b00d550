namespace Электронная_Фармация.HelpForms
{
    partial class HF_Comment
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
            this.rtxtComment = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCancel = new Elfisa.UI.Controls.ModernButton();
            this.btnAddComment = new Elfisa.UI.Controls.ModernButton();
            this.SuspendLayout();
            // 
            // rtxtComment
            // 
            this.rtxtComment.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.rtxtComment.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtxtComment.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.rtxtComment.Location = new System.Drawing.Point(16, 54);
            this.rtxtComment.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rtxtComment.Name = "rtxtComment";
            this.rtxtComment.Size = new System.Drawing.Size(555, 154);
            this.rtxtComment.TabIndex = 0;
            this.rtxtComment.Text = "";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI Semibold", 10.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(135, 25);
            this.label1.TabIndex = 1;
            this.label1.Text = "Комментарий:";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(335, 224);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 41);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnAddComment
            // 
            this.btnAddComment.Location = new System.Drawing.Point(472, 224);
            this.btnAddComment.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnAddComment.Name = "btnAddComment";
            this.btnAddComment.Size = new System.Drawing.Size(100, 41);
            this.btnAddComment.TabIndex = 3;
            this.btnAddComment.Text = "ОК";
            this.btnAddComment.Click += new System.EventHandler(this.btnAddComment_Click);
            // 
            // HF_Comment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(588, 274);
            this.Controls.Add(this.btnAddComment);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rtxtComment);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "HF_Comment";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Добавить комментарий к заказу";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RichTextBox rtxtComment;
        private System.Windows.Forms.Label label1;
        private Elfisa.UI.Controls.ModernButton btnCancel;
        private Elfisa.UI.Controls.ModernButton btnAddComment;
    }
}
