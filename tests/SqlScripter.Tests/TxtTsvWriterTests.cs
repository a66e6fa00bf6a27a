/*
 * Checks that SaveTSV writes a header line and one line per row. Dates and numbers are written
 * without regard to culture, and tabs and line breaks inside values become spaces.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using SqlScripter.BusinessLogic;
using Xunit;

namespace SqlScripter.Tests
{
    public class TxtTsvWriterTests
    {
        [Fact]
        public void SaveTsvWritesInvariantValuesOneLineARow()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture would write 1,5 and its own date form, so it exposes any
            // culture-dependent output; the finally block restores the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            using (TempFolders folders = new TempFolders())
            {
                try
                {
                    Directory.CreateDirectory(folders.Root);
                    string fileName = Path.Combine(folders.Root, "Workitems.tsv");
                    // The three selectors map each item to the Date, Value and Notes columns.
                    TxtTsvWriter.SaveTSV(fileName, new[] { "Date", "Value", "Notes" }, new[] { 1.5 },
                        t => new DateTime(2026, 12, 14, 6, 5, 4), t => t, t => "a\tb\r\nc\nd");
                    // The Notes value "a\tb\r\nc\nd" becomes "a b c d", so the CRLF pair turns
                    // into a single space.
                    Assert.Equal("Date\tValue\tNotes" + Environment.NewLine + "2026-12-14 06:05:04\t1.5\ta b c d" + Environment.NewLine, File.ReadAllText(fileName));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
    }
}
