/*
 * Exercises RuleProcessor on scripts built in memory. One test covers the filter that excludes
 * database diagram support objects. The other covers the upgrade of TEXT, NTEXT and IMAGE, which
 * depends on the server version the processor reads from the import's ServerInfo.txt.
 */
using System.Collections.Generic;
using System.Linq;
using SqlScripter.BusinessLogic;
using Xunit;

namespace SqlScripter.Tests
{
    public class RuleProcessorTests
    {
        /// <summary>
        /// RuleResults starts as an empty list so the rules can add their findings to it.
        /// </summary>
        private static SqlCode Script(string objectName, string text)
        {
            return new SqlCode(text, null, null) { ObjectName = objectName, RuleResults = new List<RuleResult>() };
        }

        [Fact]
        public void FilterExcludesOnlyDatabaseDiagramSupportObjects()
        {
            RuleProcessor rules = new RuleProcessor();
            foreach (string name in new[] { "dbo.[sysdiagrams]", "dbo.[dt_addtosourcecontrol]", "dbo.[sp_helpdiagramdefinition]", "dbo.[fn_diagramobjects]" })
            {
                // The text is null here, so the object name alone decides the exclusion.
                Assert.Equal(DynamicFilterRule.NextAction.Exclude, rules.GetExcludeReason(Script(name, null), out string reason));
                Assert.Equal("Database diagram support object", reason);
            }
            // A similar name, another name and the same table in another schema are all kept.
            foreach (string name in new[] { "dbo.[sp_help]", "dbo.[Diagrams]", "sales.[sysdiagrams]" })
            {
                Assert.Equal(DynamicFilterRule.NextAction.Continue, rules.GetExcludeReason(Script(name, "SELECT 1"), out string reason));
                Assert.Null(reason);
            }
        }

        [Fact]
        public void TypeUpgradesNeedVersion9AndTakeWholeTypeNamesOnly()
        {
            using (TempFolders folders = new TempFolders())
            {
                // The column [Text] and TEXTIMAGE_ON contain the type words but must stay
                // unchanged, and the types are written in mixed case.
                const string table = "CREATE TABLE dbo.[T] ([Text] text, b NTEXT, c Image, d INT) TEXTIMAGE_ON [PRIMARY]";
                const string upgraded = "CREATE TABLE dbo.[T] ([Text] VARCHAR(MAX), b NVARCHAR(MAX), c VARBINARY(MAX), d INT) TEXTIMAGE_ON [PRIMARY]";
                // With no ServerInfo.txt the types are upgraded the same way as with version 9.
                // With version 8 the text stays as it was and each type is reported, in order, as
                // deprecated.
                Assert.Equal(upgraded, Upgrade(folders.Import, table).Text);
                folders.Write("imp/Server/ServerInfo.txt", "Version: 9\r\n");
                Assert.Equal(upgraded, Upgrade(folders.Import, table).Text);
                folders.Write("imp/Server/ServerInfo.txt", "Version: 8\r\n");
                SqlCode old = Upgrade(folders.Import, table);
                Assert.Equal(table, old.Text);
                Assert.Equal(new[] { "Deprecated type TEXT", "Deprecated type NTEXT", "Deprecated type IMAGE" }, old.RuleResults.Select(t => t.Description));
            }
        }

        private static SqlCode Upgrade(string importFolder, string text)
        {
            // The calls run in a fixed order: load metadata, start a batch, evaluate the rules,
            // then apply the transforms that follow validation.
            RuleProcessor rules = new RuleProcessor();
            rules.LoadServerMetadata(importFolder);
            rules.StartOfBatch();
            SqlCode sqlCode = Script("dbo.[T]", text);
            rules.EvalRules(sqlCode);
            rules.ApplyPostValidationTransforms(sqlCode);
            return sqlCode;
        }
    }
}
