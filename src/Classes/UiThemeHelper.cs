/*
 * Themes a whole control tree in two passes. ThemeService styles it first, then a recursive walk
 * sets colours and fonts from ThemeManager.Colors according to each control's type. A control
 * takes only the first type branch it matches, so the order of the tests decides which styling
 * applies. Plain panels and similar containers choose their background by a Tag string. The walk
 * always descends into children, whatever branch the parent took.
 */
using System.Drawing;
using Elfisa.UI.Controls;
using Elfisa.UI.Theming;
using System.Windows.Forms;

namespace Электронная_Фармация.Classes
{
    public static class UiThemeHelper
    {
        /// <summary>
        /// A null root does nothing. The legacy pass runs second, so wherever both passes set a
        /// property, its value is what remains.
        /// </summary>
        public static void ApplyToControlTree(Control root)
        {
            if (root == null)
                return;

            new ThemeService().Apply(root);
            // The palette is read once and passed down, so every control in one call is styled
            // from the same colours.
            ApplyLegacyControls(root, ThemeManager.Colors);
        }

        private static void ApplyLegacyControls(Control control, ThemeColors theme)
        {
            if (control is ModernDataGridView modernGrid)
            {
                modernGrid.ApplyTheme(theme);
            }
            else if (control is ModernButton modernButton)
            {
                modernButton.ApplyTheme(theme);
                // Navigation-style buttons keep their own ellipsis and styling; other buttons lose
                // text ellipsis and get an automatic style.
                if (!modernButton.HeaderNavMode && !modernButton.TopNavMode && !modernButton.SidebarMode)
                {
                    modernButton.AllowTextEllipsis = false;
                    ModernButtonStyles.ApplyAuto(modernButton);
                }
            }
            else if (control is ModernTextBox modernTextBox)
            {
                modernTextBox.ApplyTheme(theme);
            }
            else if (control is ModernNumericUpDown modernNumeric)
            {
                modernNumeric.ApplyTheme(theme);
            }
            else if (control is ModernSearchBox modernSearch)
            {
                modernSearch.ApplyTheme(theme);
            }
            else if (control is DataGridView grid)
            {
                // Header visual styles must be off first, or Windows draws the column headers
                // itself and the header colours below never show.
                grid.EnableHeadersVisualStyles = false;
                grid.BackgroundColor = theme.GridRowBackground;
                grid.GridColor = theme.GridBorder;
                grid.ColumnHeadersDefaultCellStyle.BackColor = theme.GridHeaderBackground;
                grid.ColumnHeadersDefaultCellStyle.ForeColor = theme.GridHeaderForeground;
                grid.ColumnHeadersDefaultCellStyle.Font = theme.FontSemibold14;
                grid.DefaultCellStyle.BackColor = theme.GridRowBackground;
                grid.DefaultCellStyle.ForeColor = theme.TextPrimary;
                grid.DefaultCellStyle.SelectionBackColor = theme.GridRowSelected;
                grid.DefaultCellStyle.SelectionForeColor = theme.GridRowSelectedText;
                grid.DefaultCellStyle.Font = theme.FontRegular13;
                grid.AlternatingRowsDefaultCellStyle.BackColor = theme.GridRowAlternate;
            }
            else if (control is Button button)
            {
                // Flat style is set first because FlatAppearance.BorderColor only affects flat
                // buttons.
                button.FlatStyle = FlatStyle.Flat;
                button.FlatAppearance.BorderColor = theme.Border;
                button.BackColor = theme.Surface;
                button.ForeColor = theme.TextPrimary;
                button.Font = theme.FontRegular13;
            }
            else if (control is TextBox textBox)
            {
                textBox.BackColor = theme.InputBackground;
                textBox.ForeColor = theme.TextPrimary;
                textBox.BorderStyle = BorderStyle.FixedSingle;
                textBox.Font = theme.FontRegular13;
            }
            else if (control is RichTextBox richTextBox)
            {
                richTextBox.BackColor = theme.BackgroundPrimary;
                richTextBox.ForeColor = theme.TextPrimary;
                richTextBox.BorderStyle = BorderStyle.None;
                richTextBox.Font = theme.FontRegular13;
            }
            else if (control is NumericUpDown numeric)
            {
                numeric.BackColor = theme.InputBackground;
                numeric.ForeColor = theme.TextPrimary;
                numeric.Font = theme.FontRegular13;
            }
            else if (control is CheckBox checkBox)
            {
                checkBox.ForeColor = theme.TextPrimary;
                checkBox.Font = theme.FontRegular13;
            }
            else if (control is Label label)
            {
                label.ForeColor = theme.TextPrimary;
                label.Font = theme.FontRegular13;
            }
            else if (control is ModernTabControl modernTabControl)
            {
                modernTabControl.ApplyTheme(theme);
            }
            else if (control is ModernSplitContainer modernSplitContainer)
            {
                modernSplitContainer.ApplyTheme(theme);
            }
            else if (control is TabControl tabControl)
            {
                tabControl.BackColor = theme.BackgroundSecondary;
                tabControl.Font = theme.FontRegular13;
            }
            else if (control is ToolStrip toolStrip)
            {
                toolStrip.BackColor = theme.TitleBarBottom;
                // Toolstrip text is fixed white rather than a theme colour, set against the
                // title-bar colour.
                toolStrip.ForeColor = Color.White;
            }
            else if (control is SplitContainer splitContainer)
            {
                // The container's own background shows through as the splitter bar, so it gets a
                // border colour, subtler in dark mode. Both panels get the primary background.
                splitContainer.BackColor = theme.Mode == ThemeMode.Dark ? theme.BorderSubtle : theme.Border;
                splitContainer.Panel1.BackColor = theme.BackgroundPrimary;
                splitContainer.Panel2.BackColor = theme.BackgroundPrimary;
            }
            else if ((control is Panel || control is UserControl || control is TableLayoutPanel)
                && control.Tag as string != "keep-bg" && !(control is SplitterPanel && control.Tag == null))
            {
                // The Tag string picks the background role; an untagged control or an unknown tag
                // gets the secondary background. Untagged split panels keep the colour their split
                // container gave them.
                var tag = control.Tag as string;
                // A control tagged "keep-bg" skipped this branch and keeps its colours, though its
                // children are still walked below.
                if (tag == "chrome-child")
                {
                    control.BackColor = theme.BackgroundPrimary;
                    control.ForeColor = theme.TextPrimary;
                }
                else if (tag == "toolbar")
                {
                    control.BackColor = theme.Surface;
                    control.ForeColor = theme.TextPrimary;
                }
                else if (tag == "status-footer")
                {
                    control.BackColor = theme.CartHeaderBackground;
                    control.ForeColor = theme.TextPrimary;
                }
                else if (tag == "surface-bar")
                {
                    control.BackColor = theme.SectionHeaderBackground;
                    control.ForeColor = theme.TextPrimary;
                }
                else if (tag == "markup-bar")
                {
                    control.BackColor = theme.AccentPrimarySoft;
                    control.ForeColor = theme.TextPrimary;
                }
                else
                {
                    control.BackColor = theme.BackgroundSecondary;
                    control.ForeColor = theme.TextPrimary;
                }
            }

            // Reached from every branch, including the Modern controls themed by ApplyTheme, so
            // nested children get their own type styling too.
            foreach (Control child in control.Controls)
                ApplyLegacyControls(child, theme);
        }
    }
}
