using System.IO;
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
                const string text = "CREATE PROCEDURE dbo.[Q] AS\r\n\tSELECT 'Größe \\N \\t', N'日本'\n\r\nGO";
                folders.Write("imp/[Sales]/StoredProcedures/dbo.[Q].sql", text);
                folders.Merge();
                File.Delete(Path.Combine(folders.Import, "[Sales]", "Tables", "dbo.[B].sql"));
                folders.Merge();

                MergeResultCache cache = new MergeResultCache();
                cache.Load(Path.Combine(folders.Import, "[Sales]"), Path.Combine(folders.Project, "[Sales]"));
                MergeResultCache.Entry entry = cache.Get("/StoredProcedures/dbo.[Q].sql");
                Assert.Equal(text, entry.Source);
                Assert.Equal(ComparisonResult.Equal, entry.CompareImportToSource());
                Assert.True(entry.IsTargetEqualToMergedTarget());
                Assert.False(cache.Get("/Tables/dbo.[B].sql").SourceExists);
            }
        }
    }
}
