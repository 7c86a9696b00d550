/*
 * Shows one goods item's name and description. The caller must set goodName and goodDescription
 * before the form loads, because Load copies them into the label and text box only once, so later
 * changes are not shown.
 */
using System;
using System.Windows.Forms;

namespace Электронная_Фармация.HelpForms
{
    public partial class HF_AboutGood : Form
    {
        public string goodName;
        public string goodDescription;

        public HF_AboutGood()
        {
            this.InitializeComponent();
        }

        private void btnCloseThis_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void HF_AboutGood_Load(object sender, EventArgs e)
        {
            Classes.UiThemeHelper.ApplyToControlTree(this);
            this.lblGoodName.Text = this.goodName;
            this.richTextBox1.Text = this.goodDescription;
        }
    }
}
