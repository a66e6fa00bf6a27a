/*
 * Makes a first merge, then changes the import in several ways and runs CompareToSourceFolder.
 * Each script and data file in Sales is checked for its comparison, merge action and notes, and so
 * are the folder result and the upgraded view text. The deleted master script and the statistics,
 * which reset on each read, are checked too.
 */
using System.IO;
using System.Linq;
using SqlScripter.BusinessEntity;
using SqlScripter.BusinessLogic;
using Xunit;

namespace SqlScripter.Tests
{
    public class ScriptMergerTests
    {
        [Fact]
        public void CompareToSourceClassifiesScriptsAndDataFilesSinceTheLastMerge()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                folders.Merge();
                // A changes only in the import since the last merge; its notes read Changed in
                // Source.
                folders.Write("imp/[Sales]/Tables/dbo.[A].sql", "CREATE TABLE dbo.[A] (Id INT, Name INT)\r\nGO\r\n");
                // B gains only whitespace and a line break, so it compares Similar with the note
                // No Code Changes.
                folders.Write("imp/[Sales]/Tables/dbo.[B].sql", "CREATE TABLE  dbo.[B]\r\n(Id INT)\r\nGO\r\n");
                // V is new, and its CAST to text and the trailing spaces after AS both change in
                // the upgraded content.
                folders.Write("imp/[Sales]/Views/dbo.[V].sql", "CREATE VIEW dbo.[V] AS   \r\nSELECT CAST(Notes AS text) AS [Text] FROM dbo.[T]\r\n");
                // The data file grows from 10 bytes, two rows of five characters each with CRLF,
                // to 15 bytes; the notes show this as 15 <> 10.
                folders.Write("imp/[Sales]/Data/A.tsv", "a\tb\r\n1\t2\r\n3\t4\r\n");
                folders.Write("imp/[Sales]/Data/B.csv", "a,b\r\n");
                File.Delete(Path.Combine(folders.Import, "[master]", "Tables", "dbo.[M].sql"));

                ScriptMerger merger = new ScriptMerger() { ImportFolder = folders.Import, ProjectFolder = folders.Project };
                merger.CompareToSourceFolder();

                Folder sales = merger.Folders.Single(f => f.FolderName == "Sales");
                // Each line is built from the name, comparison, action and notes and then sorted,
                // so the order in which the merger lists files does not matter.
                Assert.Equal(new[]
                {
                    "/Data/A.tsv NotEqual AutoMerged Import 15 <> 10 Bytes in project",
                    "/Data/B.csv NotEqual AutoMerged ",
                    "/StoredProcedures/dbo.[P].sql Equal NoChange ",
                    "/Tables/dbo.[A].sql NotEqual Conflict Changed in Source",
                    "/Tables/dbo.[B].sql Similar AutoMerged No Code Changes",
                    "/Tables/dbo.[sysdiagrams].sql OnlyInImport Ignore Database diagram support object",
                    "/Views/dbo.[V].sql OnlyInImport AutoMerged Deprecated type TEXT, TEXT upgraded to VARCHAR(MAX)",
                }, sales.FilesToMerge.Concat(sales.BinaryFilesToMerge).Select(t => $"{t.Name} {t.ImportToSourceComparison} {t.MergeAction} {t.Notes}").OrderBy(t => t));
                Assert.Equal("(2/2/0)", sales.Result);
                FileComparison view = sales.FilesToMerge.Single(t => t.Name.EndsWith("[V].sql"));
                Assert.EndsWith("CREATE VIEW dbo.[V] AS\r\nSELECT CAST(Notes AS VARCHAR(MAX)) AS [Text] FROM dbo.[T]\r\n", view.UpgradedImportContent);
                Assert.Equal("AutoMerged, 1 Transform", view.Result);

                FileComparison deleted = merger.Folders.Single(f => f.FolderName == " master").FilesToMerge.Single();
                Assert.Equal(new object[] { ComparisonResult.MissingInImport, MergeAction.Delete }, new object[] { deleted.ImportToSourceComparison, deleted.MergeAction });
                // The statistics count six scripts checked, one excluded (the diagram table) and
                // one TEXT upgrade (the view).
                string stats = merger.GetStats();
                Assert.Contains("Scripts checked: 6", stats);
                Assert.Contains("Scripts excluded: 1", stats);
                Assert.Contains("UpgradeTEXT v1: 1", stats);
                // A second GetStats reports zero, so reading the statistics resets the counts.
                Assert.Contains("Scripts checked: 0", merger.GetStats());
            }
        }
    }
}
