/*
 * Filters, checks and rewrites scripts with regex rules in four ordered groups. Filter rules
 * decide by object name whether a script is excluded, pre-validation rules tidy the text,
 * validation rules only report, and post-validation rules upgrade deprecated types.
 * LoadServerMetadata followed by StartOfBatch sets the switch for the upgrades from the server
 * version; until StartOfBatch runs, the switch is on. Each matching rule adds a RuleResult to the
 * script and counts a firing under its label, and GetStats reports these counts with the checked
 * and excluded totals.
 */
namespace SqlScripter.BusinessLogic
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    using SqlScripter.BusinessEntity;

    /// <summary>Runs the named, versioned rules that filter, check and upgrade each script.</summary>
    internal class RuleProcessor
    {
        /// <summary>The deprecated types and the types that replace them from SQL Server 2005
        /// (version 9) on.</summary>
        private static readonly string[][] DeprecatedTypes = { new[] { "TEXT", "VARCHAR(MAX)" }, new[] { "NTEXT", "NVARCHAR(MAX)" }, new[] { "IMAGE", "VARBINARY(MAX)" } };

        /// <summary>
        /// Matches the diagram support objects by their full "dbo.[name]" form, so
        /// "dbo.[sysdiagrams]" is excluded while "dbo.[A]" goes on.
        /// </summary>
        private readonly DynamicFilterRule[] filterRules =
        {
            new DynamicFilterRule("DiagramObjects", 1, @"^dbo\.\[(sysdiagrams|dt_[^\]]*|sp_[^\]]*diagram[^\]]*|fn_diagramobjects)\]$", "Database diagram support object"),
        };

        /// <summary>
        /// The empty replacement deletes spaces and tabs at each line end; Multiline makes $ match
        /// before every \n, and \r? leaves the \r of a CRLF in place.
        /// </summary>
        private readonly SqlRule[] preValidationRules =
        {
            new SqlRule("TrimTrailingBlanks", 1, RuleResult.ResultSeverity.PreUpdate, @"[ \t]+(?=\r?$)", "Trailing blanks removed", "", RegexOptions.Multiline),
        };

        /// <summary>
        /// These rules have no replacement, so they only report; the deprecated-type rules here
        /// report at Info, while the matching Upgrade rules change the text.
        /// </summary>
        private readonly SqlRule[] validationRules = new[]
        {
            new SqlRule("OldStyleOuterJoin", 1, RuleResult.ResultSeverity.ReviewHigh, @"\*=|=\*", "Old-style outer join (*= or =*)"),
            new SqlRule("SetRowcount", 1, RuleResult.ResultSeverity.Review, @"\bSET\s+ROWCOUNT\b", "SET ROWCOUNT"),
        }.Concat(DeprecatedTypes.Select(t => new SqlRule("Deprecated" + t[0], 1, RuleResult.ResultSeverity.Info, TypePattern(t[0]), "Deprecated type " + t[0]))).ToArray();

        private readonly SqlRule[] postValidationRules = DeprecatedTypes.Select(t => new SqlRule("Upgrade" + t[0], 1, RuleResult.ResultSeverity.Transform, TypePattern(t[0]), t[0] + " upgraded to " + t[1], t[1])).ToArray();

        /// <summary>
        /// Counts firings by label; rules that never fired have no key.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> firings = new ConcurrentDictionary<string, int>();
        private readonly List<Server> servers = new List<Server>();
        private int scriptsChecked;
        private int scriptsExcluded;
        /// <summary>
        /// Starts true, so the upgrades run until StartOfBatch finds an older server.
        /// </summary>
        private bool upgradeTypes = true;

        /// <summary>Gets the names and versions of the rules, one a line.</summary>
        public string RuleProcessorSignature
        {
            get { return string.Join("\r\n", this.RuleNames); }
        }

        private IEnumerable<string> RuleNames
        {
            get
            {
                // Filter rules come first, then pre-validation, validation and post-validation,
                // the order in which a script meets them; GetStats lists them in the same order.
                return this.filterRules.Select(t => Label(t.Name, t.Version))
                    .Concat(this.preValidationRules.Concat(this.validationRules).Concat(this.postValidationRules).Select(t => Label(t.Name, t.Version)));
            }
        }

        public void LoadServerMetadata(string importFolder)
        {
            this.servers.Clear();
            ServerReader.LoadData(importFolder, this.servers);
        }

        /// <summary>Readies the rules for the server: the type upgrades need version 9 or higher,
        /// or an unknown version.</summary>
        public void StartOfBatch()
        {
            Server server = this.servers.FirstOrDefault();
            int version = 0;
            // Only a parsed version below 9 turns upgrades off: "8" gives false, while "13", "9.0"
            // (not an int) or no Version key give true; the key lookup ignores case.
            this.upgradeTypes = server == null || !server.Info.ContainsKey("Version") || !int.TryParse(server.Info["Version"], out version) || version >= 9;
        }

        /// <summary>Runs the filter rules in order; the first that does not continue decides.</summary>
        public DynamicFilterRule.NextAction GetExcludeReason(SqlCode sqlCode, out string reason)
        {
            // Every call counts as checked, whether or not the script is then excluded.
            Interlocked.Increment(ref this.scriptsChecked);
            foreach (DynamicFilterRule rule in this.filterRules)
            {
                DynamicFilterRule.NextAction action = rule.Evaluate(sqlCode, out reason);
                if (action != DynamicFilterRule.NextAction.Continue)
                {
                    Interlocked.Increment(ref this.scriptsExcluded);
                    this.Fired(Label(rule.Name, rule.Version));
                    return action;
                }
            }
            // Clears the out value that the last Evaluate call set.
            reason = null;
            return DynamicFilterRule.NextAction.Continue;
        }

        public void ApplyPreValidationTransforms(SqlCode sqlCode)
        {
            this.Apply(this.preValidationRules, sqlCode);
        }

        public void EvalRules(SqlCode sqlCode)
        {
            this.Apply(this.validationRules, sqlCode);
        }

        public void ApplyPostValidationTransforms(SqlCode sqlCode)
        {
            if (this.upgradeTypes) this.Apply(this.postValidationRules, sqlCode);
        }

        public string GetStats()
        {
            StringBuilder stats = new StringBuilder();
            stats.AppendLine($"Scripts checked: {this.scriptsChecked:n0}");
            stats.AppendLine($"Scripts excluded: {this.scriptsExcluded:n0}");
            foreach (string rule in this.RuleNames)
            {
                // A rule with no firings leaves count at 0, so every rule gets a line.
                this.firings.TryGetValue(rule, out int count);
                stats.AppendLine($"{rule}: {count:n0}");
            }
            return stats.ToString();
        }

        public void ResetStats()
        {
            this.scriptsChecked = 0;
            this.scriptsExcluded = 0;
            this.firings.Clear();
        }

        private void Apply(IEnumerable<SqlRule> rules, SqlCode sqlCode)
        {
            foreach (SqlRule rule in rules)
            {
                // Each rule runs on the text as the rules before it left it.
                if (rule.Apply(sqlCode)) this.Fired(Label(rule.Name, rule.Version));
            }
        }

        /// <summary>A rule's name and version, as the signature and the statistics show it.</summary>
        private static string Label(string name, int version)
        {
            return name + " v" + version;
        }

        private void Fired(string rule)
        {
            this.firings.AddOrUpdate(rule, 1, (name, count) => count + 1);
        }

        /// <summary>A type name as a whole word, not a bracketed or qualified name.</summary>
        private static string TypePattern(string type)
        {
            // For TEXT, "@n TEXT AS" matches, but "NTEXT", "[TEXT]", "dbo.TEXT", "@text" and
            // "TEXTSIZE" do not, because a word character, bracket, dot, @ or # before it, or a
            // word character or ] after it, blocks the match.
            return @"(?<![\w\[.@#])" + type + @"(?![\w\]])";
        }

        /// <summary>A rule that reports the first match of its pattern and, where it has a
        /// replacement, replaces every match.</summary>
        private class SqlRule
        {
            private readonly RuleResult.ResultSeverity severity;
            private readonly Regex pattern;
            private readonly string description;
            private readonly string replacement;

            public SqlRule(string name, int version, RuleResult.ResultSeverity severity, string pattern, string description, string replacement = null, RegexOptions options = RegexOptions.None)
            {
                this.Name = name;
                this.Version = version;
                this.severity = severity;
                this.pattern = new Regex(pattern, options | RegexOptions.IgnoreCase);
                this.description = description;
                this.replacement = replacement;
            }

            public string Name { get; }
            public int Version { get; }

            public bool Apply(SqlCode sqlCode)
            {
                // Only the first match is reported, with its index as Position.
                Match match = this.pattern.Match(sqlCode.Text);
                if (!match.Success) return false;
                // RuleResults must already be a list, because this method only adds to it; Text
                // records the script as it was before any replacement.
                sqlCode.RuleResults.Add(new RuleResult() { Severity = this.severity, Description = this.description, Text = sqlCode.Text, Position = match.Index });
                // Replace changes every match, not only the reported one.
                if (this.replacement != null) sqlCode.Text = this.pattern.Replace(sqlCode.Text, this.replacement);
                return true;
            }
        }
    }
}
