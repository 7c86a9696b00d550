using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Электронная_Фармация.Classes
{
    /// <summary>Подсветка SQL в редакторе окна отладки: ключевые слова, строки, числа, комментарии.</summary>
    public static class SqlSyntaxHighlighter
    {
        private static readonly Regex Keywords = new Regex(
            @"\b(SELECT|FROM|WHERE|AND|OR|NOT|NULL|IS|IN|LIKE|AS|ON|JOIN|LEFT|INNER|OUTER|GROUP|ORDER|BY|HAVING|LIMIT|OFFSET|DESC|ASC|INSERT|INTO|VALUES|UPDATE|SET|DELETE|CREATE|TABLE|ALTER|DROP|INDEX|DISTINCT|CASE|WHEN|THEN|ELSE|END|COUNT|SUM|MIN|MAX|AVG|CAST|IFNULL|COALESCE|UNION|ALL|EXISTS|BETWEEN|PRAGMA)\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex Numbers = new Regex(@"\b\d+(\.\d+)?\b", RegexOptions.Compiled);
        private static readonly Regex Strings = new Regex(@"'(?:[^']|'')*'?", RegexOptions.Compiled);
        private static readonly Regex Comments = new Regex(@"--[^\n]*|/\*[\s\S]*?(\*/|$)", RegexOptions.Compiled);

        public static void Apply(RichTextBox box, bool dark)
        {
            int selectionStart = box.SelectionStart;
            int selectionLength = box.SelectionLength;
            string text = box.Text;

            Paint(box, 0, text.Length, dark ? Color.Gainsboro : Color.Black);
            // Later passes win: a keyword inside a string or a comment takes the string's or the
            // comment's colour.
            foreach (Match m in Keywords.Matches(text))
                Paint(box, m.Index, m.Length, dark ? Color.FromArgb(86, 156, 214) : Color.Blue);
            foreach (Match m in Numbers.Matches(text))
                Paint(box, m.Index, m.Length, dark ? Color.FromArgb(181, 206, 168) : Color.DarkMagenta);
            foreach (Match m in Strings.Matches(text))
                Paint(box, m.Index, m.Length, dark ? Color.FromArgb(206, 145, 120) : Color.DarkRed);
            foreach (Match m in Comments.Matches(text))
                Paint(box, m.Index, m.Length, dark ? Color.FromArgb(106, 153, 85) : Color.Green);

            box.Select(selectionStart, selectionLength);
        }

        private static void Paint(RichTextBox box, int start, int length, Color color)
        {
            box.Select(start, length);
            box.SelectionColor = color;
        }
    }
}
