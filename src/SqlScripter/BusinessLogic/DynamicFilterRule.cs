namespace SqlScripter.BusinessLogic
{
    using System.Text.RegularExpressions;

    /// <summary>A rule that decides by the object's name whether a script takes part in the merge.</summary>
    internal class DynamicFilterRule
    {
        public enum NextAction
        {
            /// <summary>The script goes on to the other rules.</summary>
            Continue,
            Exclude,
        }

        private readonly Regex objectNamePattern;
        private readonly string reason;

        public DynamicFilterRule(string name, int version, string objectNamePattern, string reason)
        {
            this.Name = name;
            this.Version = version;
            this.objectNamePattern = new Regex(objectNamePattern, RegexOptions.IgnoreCase);
            this.reason = reason;
        }

        public string Name { get; }
        public int Version { get; }

        public NextAction Evaluate(SqlCode sqlCode, out string reason)
        {
            reason = this.objectNamePattern.IsMatch(sqlCode.ObjectName ?? "") ? this.reason : null;
            return reason == null ? NextAction.Continue : NextAction.Exclude;
        }
    }
}
