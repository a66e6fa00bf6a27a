/*
 * Checks that FolderManager's worker carries out queued operations in order, skips null content,
 * and keeps a failed operation's error until Flush, which then throws it as an IOException.
 */
using System.IO;
using System.Text;
using SqlScripter.BusinessLogic;
using Xunit;

namespace SqlScripter.Tests
{
    public class FolderManagerTests
    {
        [Fact]
        public void WriterWritesInOrderSkipsNullContentAndReportsFailuresOnFlush()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.Write("[Db]/Tables/old.sql", "old");
                using (FolderManager writer = new FolderManager(Path.Combine(folders.Root, "[Db]"), false))
                {
                    // The delete runs before the write of the same file, so the new UTF-8 bytes,
                    // without a byte order mark, are what remains.
                    writer.DeleteFile("/Tables", "old.sql");
                    writer.WriteText("/Tables", "old.sql", "Größe");
                    writer.WriteText("/Views", "new.sql", null);
                    writer.Flush();
                    Assert.Equal(0, writer.FilesQueueLength);
                    Assert.Equal(Encoding.UTF8.GetBytes("Größe"), File.ReadAllBytes(Path.Combine(folders.Root, "[Db]", "Tables", "old.sql")));
                    Assert.False(Directory.Exists(Path.Combine(folders.Root, "[Db]", "Views")));

                    // Tables\old.sql is a file, so creating a folder at that path fails on the
                    // worker thread.
                    writer.WriteText("/Tables/old.sql", "a.sql", "a file stands where its folder would be");
                    Assert.Throws<IOException>(() => writer.Flush());
                }
            }
        }
    }
}
