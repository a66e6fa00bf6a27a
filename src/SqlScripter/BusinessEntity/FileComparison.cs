namespace SqlScripter.BusinessEntity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SqlScripter.BusinessLogic;

    /// <summary>Represents a source or database file comparison.</summary>
    /// <remarks>
    /// Each file in database and import is a source.
    /// A source can be missing in database (new file).
    /// A source can be missing in import (deleted file).
    /// </remarks>
    internal class FileComparison
    {
        private bool merge;

        /// <summary>Gets or sets a value indicating whether [Merge] the file into database.</summary>
        public bool Merge
        {
            // A file is merged only when both its own flag and its folder's flag are set, so
            // clearing the folder's flag excludes all its files without touching each one's stored
            // value; SubFolder must be set before this is read.
            get { return merge & SubFolder.Merge; }
            set { merge = value; }
        }

        internal string DbPartialFileName { get; set; }
        /// <summary>Gets the file name.</summary>
        public string Name { get => DbPartialFileName; }
        /// <summary>Gets the result of ImportText compared to DbText content.</summary>
        public ComparisonResult ImportToSourceComparison { get; internal set; }
        /// <summary>Gets the result of MergedImportText compared to DbText content.</summary>
        public ComparisonResult UpgradedToTargetComparison { get; internal set; }
        /// <summary>Gets or sets the merge action happened to the file.</summary>
        internal MergeAction MergeAction { get; set; }
        /// <summary>Gets the parent folder of this file with a list of all items. Used to look up the "ApplyToAllDownStream" policy for this file type.</summary>
        internal Folder SubFolder { get; set; }
        /// <summary>Track the upgrade from Import to MergedImport versions to avoid passing the same file to the upgrade process more than once.</summary>
        internal MergeResultCache.Entry MergeResultCacheEntry { get; set; }

        /// <summary>Gets a list of issues found in this file. i.e. Violation of rules.</summary>
        internal HashSet<string> Issues = new HashSet<string>();
        /// <summary>Gets a list of info on how deprecated features are upgraded during import.</summary>
        internal HashSet<string> UpgradeInfo = new HashSet<string>();

        internal int Transforms { get; set; }
        /// <summary>Gets a summary result of the merge. . i.e. Created, Issues, Upgrades.</summary>
        public string Result {
            get {
                // Builds text such as "Merged, 2 Issues, 1 Transform"; an issue or transform part
                // appears only when its count is above zero, and the plural "s" only when it is
                // above one.
                return MergeAction.ToString() + (Issues.Count > 0 ? string.Format(", {0:n0} Issue", Issues.Count) + (Issues.Count > 1 ? "s" : "") : "") + (Transforms > 0 ? string.Format(", {0:n0} Transform", Transforms) + (Transforms > 1 ? "s" : "") : "");
            }
        }
        /// <summary>Gets the issues found in this file together with the upgrade info.</summary>
        public string Notes
        {
            // Union drops text that appears in both sets, so a note listed as an issue and as
            // upgrade info shows once, issues first.
            get { return string.Join(", ", Issues.Union(UpgradeInfo)); }
        }
        internal string UpgradedImportContent { get; set; }
        /// <summary>Gets the content of the file after merge.</summary>
        internal string MergedContent { get; set; }

        public override string ToString()
        {
            // Debug text: name, effective merge flag (including the folder's), comparison result
            // and merge action.
            return string.Format("{0} {1} {2} {3}", DbPartialFileName, Merge, ImportToSourceComparison, MergeAction);
        }
    }
}
