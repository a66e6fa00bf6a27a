/*
 * Runs the built program as its own process under mono, passing the import folder, the project
 * folder and /unattended. It then checks that the process exits with 0 and checks the scripts and
 * files it wrote, including rule comments, a type upgrade and an excluded diagram table. It also
 * checks the version banner text.
 */
using System;
using System.Diagnostics;
using System.IO;
using SqlScripter.BusinessLogic;
using Xunit;

namespace SqlScripter.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void UnattendedMergesIntoTheProjectAndExits()
        {
            using (TempFolders folders = new TempFolders())
            {
                folders.WriteImport();
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlScripter.exe");
                // Each path is quoted so that folders with spaces reach the program as single
                // arguments.
                using (Process process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{folders.Import}\" \"{folders.Project}\" /unattended") { UseShellExecute = false }))
                {
                    // WaitForExit gives up after 60 seconds, so a program stuck on a dialog fails
                    // the test instead of hanging it.
                    Assert.True(process.WaitForExit(60000), "The program did not exit");
                    Assert.Equal(0, process.ExitCode);
                }
                Assert.Equal("CREATE TABLE dbo.[M] (Id INT)\r\n", folders.Read("proj/[master]/Tables/dbo.[M].sql"));
                Assert.Equal("CREATE TABLE dbo.[A] (Id INT)\r\nGO\r\n", folders.Read("proj/[Sales]/Tables/dbo.[A].sql"));
                string procedure = folders.Read("proj/[Sales]/StoredProcedures/dbo.[P].sql");
                // P starts with one comment for each rule finding, each quoting the source line it
                // concerns. The ReviewHigh outer-join finding comes first.
                Assert.StartsWith("/* ToDo: ReviewHigh - Old-style outer join (*= or =*)  - SELECT * FROM a, b WHERE a.x *= b.x */", procedure);
                Assert.Contains("/* ToDo: Review - SET ROWCOUNT  - SET ROWCOUNT 10", procedure);
                Assert.Contains("/* Info: Deprecated type NTEXT  - CREATE PROCEDURE dbo.[P] @n NTEXT AS */", procedure);
                // After the comments comes the script body, with NTEXT upgraded to NVARCHAR(MAX)
                // and the rest of the text and CRLF line ends unchanged.
                Assert.EndsWith(" */" + Environment.NewLine + "CREATE PROCEDURE dbo.[P] @n NVARCHAR(MAX) AS\r\nSET ROWCOUNT 10\r\nSELECT * FROM a, b WHERE a.x *= b.x\r\nGO\r\n", procedure);
                // The diagram table is excluded by the rule filter, so it is not written to the
                // project.
                Assert.Null(folders.Read("proj/[Sales]/Tables/dbo.[sysdiagrams].sql"));
                // With no conflicts, the work item file holds only its header line.
                Assert.Equal("Date\tStatus\tOwner\tFilename\tNotes" + Environment.NewLine, folders.Read("proj/Workitems.tsv"));
                Assert.Equal(new RuleProcessor().RuleProcessorSignature, folders.Read("proj/ScripterRuleVersions.txt"));
            }
        }

        [Fact]
        public void VersionBannerNamesTheProgramVersionAndCompany()
        {
            Assert.Equal("SqlScripter v1.0.0.0 - SqlScripter", AssemblyVersionHelper.GetVersionBanner());
        }
    }
}
