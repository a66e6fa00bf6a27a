namespace SqlScripter.BusinessLogic
{
    using System.Collections.Generic;

    /// <summary>A script with what the rules know of it and what they found.</summary>
    internal class SqlCode
    {
        /// <param name="text">The script, null for a file that is only in the project.</param>
        /// <param name="fileName">Not used by the merge, which passes null.</param>
        /// <param name="batchSeparator">Not used by the merge, which passes null.</param>
        public SqlCode(string text, string fileName, string batchSeparator)
        {
            this.Text = text;
        }

        public string Text { get; set; }
        public string ServerName { get; set; }
        public string ObjectType { get; set; }
        public string DbName { get; set; }
        public string Path { get; set; }
        public string ObjectName { get; set; }
        public List<RuleResult> RuleResults { get; set; }
    }
}
