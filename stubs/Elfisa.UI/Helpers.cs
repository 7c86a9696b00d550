// Stand-in for the maker's UI library Elfisa.UI (not served by any registry): window chrome.
using System.Drawing;
using System.Windows.Forms;
using Elfisa.UI.Theming;

namespace Elfisa.UI.Helpers
{
    public static class WindowChromeHelper
    {
        /// <summary>The title bar belongs to the window manager here; only the window's background follows the theme.</summary>
        public static void ApplyTitleBarTheme(Form form, ThemeColors theme)
        {
            form.BackColor = theme.BackgroundPrimary;
        }

        public static void ApplyDialogChrome(Form form, Control header, Label title)
        {
            ThemeColors theme = ThemeManager.Colors;
            header.BackColor = theme.TitleBarBottom;
            title.BackColor = theme.TitleBarBottom;
            title.ForeColor = Color.White;
            title.Font = theme.FontSemibold14;
        }
    }
}
