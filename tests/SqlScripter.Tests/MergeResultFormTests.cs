/*
 * Drives the merge window through FormDriver, which opens it on given import and project folders,
 * or on none. The tests read controls through Get, act on them through Do, answer dialogs and wait
 * for a comparison or for exit. They cover start-up with and without folders and refusing one
 * folder for both sides. They also cover the target comparison used when the project already holds
 * older server info, and choosing what merges with the folder tick and the Space key. A full merge
 * writes the project, records conflicts and work items, and compares again.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SqlScripter.BusinessEntity;
using SqlScripter.BusinessLogic;
using Xunit;

namespace SqlScripter.Tests
{
    public class MergeResultFormTests
    {
        [Fact]
        public void StartWithFoldersComparesAndListsFoldersAndFiles()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                using (FormDriver ui = new FormDriver(folders.Import, folders.Project))
                {
                    ui.WaitForCompare();
                    // The caption tells which comparison ran: Source here, and Target in the test
                    // where the project already has server info.
                    Assert.Equal("SQL Script Merge - Source Comparison Complete", ui.Get(f => f.Text));
                    DataGridView folderList = ui.Get(f => ui.Control<DataGridView>("folderList"));
                    // The expected names show master with a leading space and listed first, with
                    // the database folders shown without their brackets.
                    Assert.Equal(new[] { " master", "Sales", "Server" }, ui.Get(f => folderList.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["FolderName"].Value).ToArray()));
                    // The Sales row is ticked for merge; its Objects and Result cells hold text,
                    // the count "5" and "(4/0/0)".
                    Assert.Equal(new object[] { true, "5", "(4/0/0)" }, ui.Get(f => new[] { "Merge", "Objects", "Result" }.Select(c => folderList.Rows[1].Cells[c].Value).ToArray()));

                    // Making a Sales cell current fills the tabs and file grids with that folder's
                    // files.
                    ui.Do(f => folderList.CurrentCell = folderList.Rows[1].Cells[1]);
                    // Each tab title carries the number of files on it: here three new scripts and
                    // one change.
                    Assert.Equal(new[] { "Merge Conflicts (0)", "New (3)", "Changes (1)", "Similar (0)", "Deleted (0)" },
                        ui.Get(f => ui.Control<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text).ToArray()));
                    Assert.Contains("StoredProcedures", ui.Get(f => ui.Control<TabPage>("NewTab").ToolTipText));
                    // The column tooltip sums the rows by comparison result, with the count
                    // right-aligned in five characters: four spaces, then 3.
                    Assert.Equal("    3 OnlyInImport", ui.Get(f => ui.Control<DataGridView>("newGridView").Columns["ImportToSourceComparison"].ToolTipText));
                    // Result joins the merge action with the counts of rule issues and transforms
                    // found in the script.
                    Assert.Equal("AutoMerged, 2 Issues, 1 Transform", ui.Get(f => ui.Control<DataGridView>("newGridView").Rows.Cast<DataGridViewRow>()
                        .Select(r => (FileComparison)r.DataBoundItem).Single(t => t.Name.EndsWith("[P].sql")).Result));
                }
            }
        }

        [Fact]
        public void StartWithoutFoldersAsksForTheImportAndCreatesTheProject()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                // With no folders given, the form opens a file dialog. Answering it with
                // ServerInfo.txt inside the import's Server folder picks that import.
                using (FormDriver ui = new FormDriver(null, null))
                {
                    ui.Answer("Open", Path.Combine(folders.Import, "Server", "ServerInfo.txt"));
                    // The project folder does not exist yet, so the form asks before creating it.
                    // OK creates it beside the import, with -SqlProject added to the import
                    // folder's name.
                    Assert.Contains("Create folder?", ui.Answer("OK"));
                    ui.WaitForCompare();
                    Assert.True(Directory.Exists(folders.Import + "-SqlProject"));
                    Assert.Equal(3, ui.Get(f => ui.Control<DataGridView>("folderList").Rows.Count));
                }
            }
        }

        [Fact]
        public void SameFolderForImportAndProjectShowsTheMessageAndExits()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                // Passing the import as the project makes the form show the message and then exit
                // without comparing.
                using (FormDriver ui = new FormDriver(folders.Import, folders.Import))
                {
                    Assert.Contains("Cannot merge a single folder", ui.Answer("OK"));
                    ui.WaitForExit();
                }
            }
        }

        [Fact]
        public void CompareToTargetWhenTheProjectServerIsOlder()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                // Server info already in the project, which the test name calls older than the
                // import's, makes the form compare against the target instead of the source.
                folders.Write("proj/Server/ServerInfo.txt", "ServerName: SRV1\r\nVersion: 12\r\n");
                // The project's data file lacks the import's second row. The project's table A
                // declares Id as BIGINT.
                folders.Write("proj/[Sales]/Data/A.tsv", "a\tb\r\n");
                folders.Write("proj/[Sales]/Tables/dbo.[A].sql", "CREATE TABLE dbo.[A] (Id BIGINT)\r\n");
                using (FormDriver ui = new FormDriver(folders.Import, folders.Project))
                {
                    ui.WaitForCompare();
                    Assert.Equal("SQL Script Merge - Target Comparison Complete", ui.Get(f => f.Text));
                    DataGridView folderList = ui.Get(f => ui.Control<DataGridView>("folderList"));
                    // Only the data file counts as a difference in Sales, and the table with the
                    // other column type is not listed.
                    Assert.Equal(new[] { "Sales (0/1/0)", "Server Ok" }, ui.Get(f => folderList.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["FolderName"].Value + " " + r.Cells["Result"].Value).ToArray()));
                    ui.Do(f => folderList.CurrentCell = folderList.Rows[0].Cells[1]);
                    Assert.Equal("/Data/A.tsv", ui.Get(f => ((FileComparison)ui.Control<DataGridView>("differenceGridView").Rows.Cast<DataGridViewRow>().Single().DataBoundItem).Name));

                    // Merging answers the completion message with OK and then compares again.
                    ui.Do(f => ui.Control<Button>("mergeButton").PerformClick());
                    ui.Answer("OK");
                    ui.WaitForCompare();
                    // The missing row is added to the project data file, and the project's BIGINT
                    // table script is left as it was.
                    Assert.Equal("a\tb\r\n1\t2\r\n", folders.Read("proj/[Sales]/Data/A.tsv"));
                    Assert.Equal("CREATE TABLE dbo.[A] (Id BIGINT)\r\n", folders.Read("proj/[Sales]/Tables/dbo.[A].sql"));
                }
            }
        }

        [Fact]
        public void FolderTickAndSpaceChooseWhatMerges()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                using (FormDriver ui = new FormDriver(folders.Import, folders.Project))
                {
                    ui.WaitForCompare();
                    DataGridView folderList = ui.Get(f => ui.Control<DataGridView>("folderList"));
                    // The user clicks the tick of master, the first row.
                    ui.Do(f => folderList.CurrentCell = folderList.Rows[0].Cells[0]);
                    ui.Do(f => FormDriver.Raise(folderList, "OnCellContentClick", new DataGridViewCellEventArgs(0, 0)));
                    Assert.False(ui.Get(f => ((Folder)folderList.Rows[0].DataBoundItem).Merge));
                    // The user selects Sales and presses Space on its New tab.
                    ui.Do(f => folderList.CurrentCell = folderList.Rows[1].Cells[1]);
                    DataGridView newGridView = ui.Get(f => ui.Control<DataGridView>("newGridView"));
                    Assert.Equal(3, ui.Get(f => newGridView.Rows.Count));
                    // Space on the file grid clears Merge on all three New rows, not only on the
                    // current one.
                    ui.Do(f => FormDriver.Raise(newGridView, "OnKeyPress", new KeyPressEventArgs(' ')));
                    Assert.All(ui.Get(f => newGridView.Rows.Cast<DataGridViewRow>().Select(r => (FileComparison)r.DataBoundItem).ToList()), t => Assert.False(t.Merge));

                    ui.Do(f => ui.Control<Button>("mergeButton").PerformClick());
                    ui.Answer("OK");
                    ui.WaitForCompare();
                    // Unticked files are not written to the project, while the data file, which
                    // was not among the unticked rows, still is.
                    Assert.Null(folders.Read("proj/[master]/Tables/dbo.[M].sql"));
                    Assert.Null(folders.Read("proj/[Sales]/Tables/dbo.[A].sql"));
                    Assert.NotNull(folders.Read("proj/[Sales]/Data/A.tsv"));
                    // After the merge the comparison runs again, and the three unticked files
                    // still count as new.
                    Assert.Equal("New (3)", ui.Get(f => ui.Control<TabPage>("NewTab").Text));
                }
            }
        }

        [Fact]
        public void MergeWritesTheProjectAndComparesAgain()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                // After a first merge, A is changed in both import and project, B is deleted from
                // the import and C is added to it.
                folders.Merge();
                folders.Write("imp/[Sales]/Tables/dbo.[A].sql", "CREATE TABLE dbo.[A] (Id INT, Name NVARCHAR(50))\r\nGO\r\n");
                folders.Write("proj/[Sales]/Tables/dbo.[A].sql", "CREATE TABLE dbo.[A] (Id INT) -- edited\r\nGO\r\n");
                File.Delete(Path.Combine(folders.Import, "[Sales]", "Tables", "dbo.[B].sql"));
                folders.Write("imp/[Sales]/Tables/dbo.[C].sql", "CREATE TABLE dbo.[C] (Id INT)\r\n");
                using (FormDriver ui = new FormDriver(folders.Import, folders.Project))
                {
                    ui.WaitForCompare();
                    ui.Do(f => ui.Control<Button>("mergeButton").PerformClick());
                    // The completion message names the project folder and includes the statistics.
                    string message = ui.Answer("OK");
                    Assert.Contains("Merge Completed in folder:", message);
                    Assert.Contains("Scripts checked: ", message);
                    ui.WaitForCompare();
                    DataGridView folderList = ui.Get(f => ui.Control<DataGridView>("folderList"));
                    ui.Do(f => folderList.CurrentCell = folderList.Rows[1].Cells[1]);
                    // Once the merge is applied and compared again, every tab of Sales is empty.
                    Assert.Equal(new[] { "Merge Conflicts (0)", "New (0)", "Changes (0)", "Similar (0)", "Deleted (0)" },
                        ui.Get(f => ui.Control<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text).ToArray()));
                }
                // The conflict goes to the import's version of A. The edited project copy is kept
                // under MergeConflicts at the same relative path.
                Assert.Equal("CREATE TABLE dbo.[A] (Id INT, Name NVARCHAR(50))\r\nGO\r\n", folders.Read("proj/[Sales]/Tables/dbo.[A].sql"));
                Assert.Equal("CREATE TABLE dbo.[A] (Id INT) -- edited\r\nGO\r\n", folders.Read("proj/MergeConflicts/[Sales]/Tables/dbo.[A].sql"));
                Assert.Null(folders.Read("proj/[Sales]/Tables/dbo.[B].sql"));
                Assert.Equal("CREATE TABLE dbo.[C] (Id INT)\r\n", folders.Read("proj/[Sales]/Tables/dbo.[C].sql"));
                // Work items are split on Environment.NewLine, so the header and the single row
                // can be checked apart.
                string[] workitems = folders.Read("proj/Workitems.tsv").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("Date\tStatus\tOwner\tFilename\tNotes", workitems[0]);
                // A row holds the timestamp, status Unassigned, owner "-", the relative file name
                // and the notes on the conflict.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\tUnassigned\t-\t/Tables/dbo.\[A\].sql\tChanged in Source, Changed in Target$", workitems.Single(t => t != workitems[0]));
                // The project records the signature of the rule set that produced it.
                Assert.Equal(new RuleProcessor().RuleProcessorSignature, folders.Read("proj/ScripterRuleVersions.txt"));
            }
        }
    }
}
