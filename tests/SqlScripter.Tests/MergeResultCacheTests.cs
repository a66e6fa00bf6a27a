/*
 * Checks the cache of the last merge, which keeps each script's import text and merged project
 * text. The first test merges twice, deleting one import script in between. It then loads the
 * cache for the Sales folder and reads entries by their path relative to that folder. The second
 * test resolves a conflict by hand, unticks one change and applies, then compares again. This
 * shows that the hand merge was recorded and that the unticked change is still pending.
 */
using System.IO;
using System.Linq;
using SqlScripter.BusinessEntity;
using SqlScripter.BusinessLogic;
using Xunit;

namespace SqlScripter.Tests
{
    public class MergeResultCacheTests
    {
        [Fact]
        public void CacheGivesBackScriptsAsTheyWereAndForgetsDeletedOnes()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                // The text mixes CRLF and bare LF line ends, literal backslash sequences and
                // non-ASCII characters, so reading it back equal shows the cache stores the script
                // without normalising or escaping it.
                const string text = "CREATE PROCEDURE dbo.[Q] AS\r\n\tSELECT 'Größe \\N \\t', N'日本'\n\r\nGO";
                folders.Write("imp/[Sales]/StoredProcedures/dbo.[Q].sql", text);
                folders.Merge();
                // B is removed from the import between the two merges, so the cache is expected to
                // report no source for it afterwards.
                File.Delete(Path.Combine(folders.Import, "[Sales]", "Tables", "dbo.[B].sql"));
                folders.Merge();

                MergeResultCache cache = new MergeResultCache();
                // Load takes the import and project folders of one database, and Get then keys
                // entries by a path relative to them that starts with a slash.
                cache.Load(Path.Combine(folders.Import, "[Sales]"), Path.Combine(folders.Project, "[Sales]"));
                MergeResultCache.Entry entry = cache.Get("/StoredProcedures/dbo.[Q].sql");
                Assert.Equal(text, entry.Source);
                // Right after a merge the import matches the cached source and the project file
                // matches the cached merged target.
                Assert.Equal(ComparisonResult.Equal, entry.CompareImportToSource());
                Assert.True(entry.IsTargetEqualToMergedTarget());
                Assert.False(cache.Get("/Tables/dbo.[B].sql").SourceExists);
            }
        }

        [Fact]
        public void HandMergeThatKeepsTheProjectTextIsRecordedAndUntickedChangesStayPending()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                folders.Merge();
                // A gets a Kept column in the project but a Name column in the import, so both
                // sides differ from the last merge. B changes only in the import.
                const string kept = "CREATE TABLE dbo.[A] (Id INT, Kept INT)\r\nGO\r\n";
                folders.Write("proj/[Sales]/Tables/dbo.[A].sql", kept);
                folders.Write("imp/[Sales]/Tables/dbo.[A].sql", "CREATE TABLE dbo.[A] (Id INT, Name INT)\r\nGO\r\n");
                folders.Write("imp/[Sales]/Tables/dbo.[B].sql", "CREATE TABLE dbo.[B] (Id INT, Name INT)\r\nGO\r\n");
                // A write within the file system's time resolution would keep the time Get read.
                File.SetLastWriteTimeUtc(Path.Combine(folders.Project, "[Sales]", "Tables", "dbo.[A].sql"), System.DateTime.UtcNow.AddMinutes(-1));

                ScriptMerger merger = new ScriptMerger() { ImportFolder = folders.Import, ProjectFolder = folders.Project };
                merger.CompareToSourceFolder();
                Folder sales = merger.Folders.Single(f => f.FolderName == "Sales");
                FileComparison conflict = sales.FilesToMerge.Single(t => t.Name.EndsWith("[A].sql"));
                Assert.Equal(MergeAction.Conflict, conflict.MergeAction);
                // The conflict is resolved by taking the entry's Target, the project's current
                // text, as the merged content.
                conflict.MergeAction = MergeAction.Merged;
                conflict.MergedContent = conflict.MergeResultCacheEntry.Target;
                // Unticking B keeps it out of ApplyMergeActions.
                sales.FilesToMerge.Single(t => t.Name.EndsWith("[B].sql")).Merge = false;
                merger.ApplyMergeActions();

                // A now compares NoChange, so the hand merge was recorded. B still compares
                // NotEqual to the source, so its skipped change stays pending.
                merger.CompareToSourceFolder();
                sales = merger.Folders.Single(f => f.FolderName == "Sales");
                Assert.Equal(MergeAction.NoChange, sales.FilesToMerge.Single(t => t.Name.EndsWith("[A].sql")).MergeAction);
                Assert.Equal(ComparisonResult.NotEqual, sales.FilesToMerge.Single(t => t.Name.EndsWith("[B].sql")).ImportToSourceComparison);
                // The project file of A keeps the text chosen in the hand merge.
                Assert.Equal(kept, folders.Read("proj/[Sales]/Tables/dbo.[A].sql"));
            }
        }
    }
}
