// Stand-in for the maker's UI library Elfisa.UI (not served by any registry): the Modern* controls.
using System.Drawing;
using System.Windows.Forms;
using Elfisa.UI.Theming;

namespace Elfisa.UI.Controls
{
    public class ModernButton : Button
    {
        public bool HeaderNavMode { get; set; }
        public bool TopNavMode { get; set; }
        public bool SidebarMode { get; set; }
        public bool AllowTextEllipsis { get; set; }

        public void ApplyTheme(ThemeColors theme)
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = theme.Border;
            BackColor = HeaderNavMode || TopNavMode || SidebarMode ? theme.TitleBarBottom : theme.Surface;
            ForeColor = HeaderNavMode || TopNavMode || SidebarMode ? Color.White : theme.TextPrimary;
            AutoEllipsis = AllowTextEllipsis;
        }
    }

    public static class ModernButtonStyles
    {
        public static void ApplyAuto(ModernButton button)
        {
            button.BackColor = ThemeManager.Colors.AccentPrimary;
            button.ForeColor = Color.White;
            button.FlatAppearance.BorderSize = 0;
        }

        public static void ApplyClear(Button button)
        {
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.BackColor = ThemeManager.Colors.InputBackground;
            button.ForeColor = ThemeManager.Colors.TextPrimary;
        }

        public static void FitToText(Button button, int height)
        {
            button.Height = height;
            button.Width = TextRenderer.MeasureText(button.Text, button.Font).Width + 24;
        }
    }

    public class ModernComboBox : ComboBox
    {
    }

    public class ModernDataGridView : DataGridView
    {
        public void ApplyTheme(ThemeColors theme)
        {
            EnableHeadersVisualStyles = false;
            BackgroundColor = theme.GridRowBackground;
            GridColor = theme.GridBorder;
            ColumnHeadersDefaultCellStyle.BackColor = theme.GridHeaderBackground;
            ColumnHeadersDefaultCellStyle.ForeColor = theme.GridHeaderForeground;
            DefaultCellStyle.BackColor = theme.GridRowBackground;
            DefaultCellStyle.ForeColor = theme.TextPrimary;
            DefaultCellStyle.SelectionBackColor = theme.GridRowSelected;
            DefaultCellStyle.SelectionForeColor = theme.GridRowSelectedText;
            AlternatingRowsDefaultCellStyle.BackColor = theme.GridRowAlternate;
        }
    }

    public class ModernTextBox : TextBox
    {
        public void ApplyTheme(ThemeColors theme)
        {
            BackColor = theme.InputBackground;
            ForeColor = theme.TextPrimary;
        }
    }

    public class ModernNumericUpDown : NumericUpDown
    {
        public void ApplyTheme(ThemeColors theme)
        {
            BackColor = theme.InputBackground;
            ForeColor = theme.TextPrimary;
        }
    }

    public class ModernSearchBox : TextBox
    {
        public void ApplyTheme(ThemeColors theme)
        {
            BackColor = theme.InputBackground;
            ForeColor = theme.TextPrimary;
        }
    }

    public class ModernTabControl : TabControl
    {
        public void ApplyTheme(ThemeColors theme)
        {
            Font = theme.FontRegular13;
            foreach (TabPage page in TabPages)
                page.BackColor = theme.BackgroundPrimary;
        }
    }

    public class ModernSplitContainer : SplitContainer
    {
        public void ApplyTheme(ThemeColors theme)
        {
            BackColor = theme.Border;
            Panel1.BackColor = theme.BackgroundPrimary;
            Panel2.BackColor = theme.BackgroundPrimary;
        }
    }

    public class ModernSectionHeader : Label
    {
        public string HeaderText
        {
            get => Text;
            set => Text = value;
        }

        public void ApplyTheme(ThemeColors theme, bool accent)
        {
            TextAlign = ContentAlignment.MiddleLeft;
            Padding = new Padding(8, 0, 0, 0);
            BackColor = accent ? theme.CartHeaderBackground : theme.SectionHeaderBackground;
            ForeColor = theme.TextPrimary;
            Font = theme.FontSemibold14;
        }
    }
}
