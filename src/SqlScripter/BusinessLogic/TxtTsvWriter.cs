namespace SqlScripter.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    internal static class TxtTsvWriter
    {
        /// <summary>Writes a header line and a tab-separated line a row, one column a selector.</summary>
        public static void SaveTSV<T>(string fileName, string[] headers, IEnumerable<T> rows, params Func<T, object>[] columns)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine(string.Join("\t", headers.Select(Format)));
                foreach (T row in rows)
                {
                    writer.WriteLine(string.Join("\t", columns.Select(column => Format(column(row)))));
                }
            }
        }

        /// <summary>Formats a value in the invariant culture; a tab or line break becomes a space.</summary>
        private static string Format(object value)
        {
            string text;
            if (value is DateTime date)
                text = date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            else if (value is IFormattable formattable)
                text = formattable.ToString(null, CultureInfo.InvariantCulture);
            else
                text = value?.ToString() ?? "";
            return Regex.Replace(text, "\t|\r\n|\r|\n", " ");
        }
    }
}
