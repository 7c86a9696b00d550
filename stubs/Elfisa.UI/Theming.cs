// Stand-in for the maker's UI library Elfisa.UI (not served by any registry): theme colours and fonts.
using System.Drawing;
using System.Windows.Forms;
using Elfisa.UI.Controls;

namespace Elfisa.UI.Theming
{
    public enum ThemeMode
    {
        Light,
        Dark
    }

    public sealed class ThemeColors
    {
        public ThemeMode Mode { get; set; } = ThemeMode.Light;
        public Color BackgroundPrimary { get; set; } = Color.White;
        public Color BackgroundSecondary { get; set; } = Color.FromArgb(243, 245, 248);
        public Color Surface { get; set; } = Color.FromArgb(250, 251, 252);
        public Color InputBackground { get; set; } = Color.White;
        public Color TextPrimary { get; set; } = Color.FromArgb(33, 37, 41);
        public Color Border { get; set; } = Color.FromArgb(206, 212, 218);
        public Color BorderSubtle { get; set; } = Color.FromArgb(226, 230, 234);
        public Color AccentPrimary { get; set; } = Color.FromArgb(0, 120, 212);
        public Color AccentPrimarySoft { get; set; } = Color.FromArgb(222, 236, 249);
        public Color TitleBarBottom { get; set; } = Color.FromArgb(0, 94, 166);
        public Color SectionHeaderBackground { get; set; } = Color.FromArgb(233, 238, 244);
        public Color CartHeaderBackground { get; set; } = Color.FromArgb(228, 240, 232);
        public Color GridRowBackground { get; set; } = Color.White;
        public Color GridRowAlternate { get; set; } = Color.FromArgb(246, 248, 250);
        public Color GridRowSelected { get; set; } = Color.FromArgb(204, 228, 247);
        public Color GridRowSelectedText { get; set; } = Color.Black;
        public Color GridBorder { get; set; } = Color.FromArgb(222, 226, 230);
        public Color GridHeaderBackground { get; set; } = Color.FromArgb(233, 238, 244);
        public Color GridHeaderForeground { get; set; } = Color.FromArgb(33, 37, 41);
        public Font FontRegular13 { get; set; } = new Font("Segoe UI", 10F);
        public Font FontSemibold14 { get; set; } = new Font("Segoe UI", 10.5F, FontStyle.Bold);
    }

    public static class ThemeManager
    {
        public static ThemeColors Colors { get; set; } = new ThemeColors();

        public static bool IsDarkProductivityActive => Colors.Mode == ThemeMode.Dark;
    }

    public sealed class ThemeService
    {
        /// <summary>Sets the base colours on the whole tree; UiThemeHelper refines them afterwards.</summary>
        public void Apply(Control root)
        {
            ThemeColors theme = ThemeManager.Colors;
            root.BackColor = theme.BackgroundPrimary;
            root.ForeColor = theme.TextPrimary;
            foreach (Control child in root.Controls)
            {
                if (child is ModernButton button)
                    button.ApplyTheme(theme);
                Apply(child);
            }
        }
    }
}
