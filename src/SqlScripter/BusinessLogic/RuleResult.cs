namespace SqlScripter.BusinessLogic
{
    /// <summary>What a rule found in, or did to, a script.</summary>
    internal class RuleResult
    {
        public enum ResultSeverity
        {
            /// <summary>Written above the script as "/* Info: ... */".</summary>
            Info,
            /// <summary>A change made before the rules run; not reported.</summary>
            PreUpdate,
            /// <summary>An upgrade of the script.</summary>
            Transform,
            Review,
            ReviewHigh,
        }

        public ResultSeverity Severity { get; set; }
        public string Description { get; set; }
        /// <summary>Gets or sets the text the rule ran on.</summary>
        public string Text { get; set; }
        /// <summary>Gets or sets the position of the match in Text, 0 for no position.</summary>
        public int Position { get; set; }
    }
}
