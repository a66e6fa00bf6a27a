namespace SqlScripter.BusinessEntity
{
    using System.Collections.Concurrent;
    using System.IO;

    using SqlScripter.BusinessLogic;

    /// <summary>Represents a collection of database objects of the same type. i.e. SQL Scripts, Business Rules.</summary>
    public class Folder
    {
        /// <summary>Gets or sets a value indicating whether [merge].</summary>
        public bool Merge { get; set; }
        /// <summary>Gets the name of the folder.</summary>
        public string FolderName { get; internal set; }
        /// <summary>Gets the number of files in the folder and sub folders.</summary>
        public string Objects {
            get { return string.Format("{0:n0}", TotalFiles); }
        }
        /// <summary>Gets summary of the merge active for source files in this folder.</summary>
        public string Result {
            get {
                // Scanned exceeding TotalFiles is shown as a plain "scanned/total" count instead
                // of a percentage.
                if (TotalFiles < Scanned)
                    return string.Format("{0:n0}/{1:n0}", Scanned, TotalFiles) + ResultSummary("");
                else if (TotalFiles == Scanned)
                    return ResultSummary("Ok");
                else
                    return string.Format("{0:n0} Analyzed ({1:n1}%) ", Scanned, Scanned * 100d / TotalFiles) + ResultSummary("");
            }
        }

        private string ResultSummary(string ok)
        {
            // Counts read as new/changed/deleted, e.g. "(3/5/1)"; when all three are zero the
            // caller's text is used, "Ok" once the scan is complete.
            if (FilesOnlyInImport == 0 && FilesNotEqual == 0 && FilesMissingInImport == 0)
                return ok;
            else
                return string.Format("({0:n0}/{1:n0}/{2:n0})", FilesOnlyInImport, FilesNotEqual, FilesMissingInImport);
        }

        internal DirectoryInfo Dir;
        internal int TotalFiles;
        internal int FilesMissingInImport;
        internal int FilesOnlyInImport;
        internal int FilesEqual;
        internal int FilesNotEqual;
        internal int FilesIgnored;
        internal int FilesUpgraded;
        private int Scanned {
            // Every compared file lands in exactly one of these counters, so the sum is the scan
            // progress; FilesUpgraded is left out because it can overlap them.
            get { return FilesOnlyInImport + FilesNotEqual + FilesEqual + FilesIgnored + FilesMissingInImport; }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", FolderName, Merge);
        }

        internal void Add(FileComparison file)
        {
        }

        /// <summary>
        /// Concurrent collections because files in a folder are added from several threads.
        /// </summary>
        internal ConcurrentQueue<FileComparison> FilesToMerge = new ConcurrentQueue<FileComparison>();
        internal ConcurrentQueue<FileComparison> BinaryFilesToMerge = new ConcurrentQueue<FileComparison>();
        internal string[] Files;
        internal ConcurrentBag<string> VisitedFiles = new ConcurrentBag<string>();
        internal MergeResultCache MergeResultCache = new MergeResultCache();
    }
}
