namespace SqlScripter.BusinessLogic
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using SqlScripter.BusinessEntity;

    /// <summary>Remembers the last merge of one database folder: per file the import text then
    /// merged (the source) and the project text it left (the merged target).</summary>
    /// <remarks>
    /// The records are kept in MergeCache.txt in the project's database folder, one line a file:
    /// partial file name, source and merged target, tab-separated, with backslash, tab and line
    /// breaks escaped and \N for an absent text.
    /// </remarks>
    internal class MergeResultCache
    {
        private const string CacheFileName = "MergeCache.txt";

        private Dictionary<string, string[]> records = new Dictionary<string, string[]>();
        private ConcurrentDictionary<string, Entry> entries = new ConcurrentDictionary<string, Entry>();

        /// <summary>Gets the database folder of the import.</summary>
        public string ImportFolder { get; private set; }
        /// <summary>Gets the database folder of the project.</summary>
        public string ProjectFolder { get; private set; }

        private string CacheFile
        {
            get { return ProjectFolder + "\\" + CacheFileName; }
        }

        public void Load(string importFolder, string projectFolder)
        {
            ImportFolder = importFolder;
            ProjectFolder = projectFolder;
            records = new Dictionary<string, string[]>();
            entries = new ConcurrentDictionary<string, Entry>();
            if (!File.Exists(CacheFile)) return;
            foreach (string line in FolderManager.ReadAllLines(CacheFile))
            {
                string[] fields = line.Split('\t').Select(Unescape).ToArray();
                if (fields.Length == 3) records[fields[0]] = new[] { fields[1], fields[2] };
            }
        }

        /// <summary>Reads the import and project file as they are now, with the record of the last
        /// merge. Safe to call from parallel loops.</summary>
        public Entry Get(string partialFileName)
        {
            records.TryGetValue(partialFileName, out string[] record);
            Entry entry = new Entry()
            {
                Import = ReadText(ImportFolder + partialFileName),
                Target = ReadText(ProjectFolder + partialFileName),
                TargetWriteTime = File.GetLastWriteTimeUtc(ProjectFolder + partialFileName),
                Source = record?[0],
                MergedTarget = record?[1],
            };
            entries[partialFileName] = entry;
            return entry;
        }

        /// <summary>Records the files the merge wrote or deleted, even with the text that was there,
        /// told by the project file's last write time since Get, and the whitespace-only imports
        /// taken as merged; writes the cache file. The others keep their records.</summary>
        public void Save()
        {
            foreach (KeyValuePair<string, Entry> pair in entries)
            {
                Entry entry = pair.Value;
                bool mergedWithoutWrite = entry.CompareImportToSource() == ComparisonResult.Similar && entry.IsTargetEqualToMergedTarget();
                if (File.GetLastWriteTimeUtc(ProjectFolder + pair.Key) == entry.TargetWriteTime && !mergedWithoutWrite) continue;
                if (entry.Import == null)
                    records.Remove(pair.Key);
                else
                    records[pair.Key] = new[] { entry.Import, ReadText(ProjectFolder + pair.Key) };
            }
            if (records.Count == 0 && !File.Exists(CacheFile)) return;
            Directory.CreateDirectory(ProjectFolder);
            FolderManager.WriteAllText(CacheFile, string.Concat(records.Select(t => Escape(t.Key) + "\t" + Escape(t.Value[0]) + "\t" + Escape(t.Value[1]) + "\n")));
        }

        private static string ReadText(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private static string Escape(string text)
        {
            if (text == null) return @"\N";
            return text.Replace("\\", @"\\").Replace("\t", @"\t").Replace("\r", @"\r").Replace("\n", @"\n");
        }

        private static string Unescape(string text)
        {
            if (text == @"\N") return null;
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char c = text[++i];
                    result.Append(c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c);
                }
                else
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }

        /// <summary>One file of the folder: its texts now and at the last merge; null where there
        /// is no such file or record.</summary>
        internal class Entry
        {
            /// <summary>Gets the import text recorded at the last merge.</summary>
            public string Source { get; internal set; }
            /// <summary>Gets the text of the import file now.</summary>
            public string Import { get; internal set; }
            /// <summary>Gets the text of the project file now.</summary>
            public string Target { get; internal set; }
            /// <summary>Gets the last write time of the project file when Target was read; a fixed
            /// early time where there is no such file.</summary>
            public DateTime TargetWriteTime { get; internal set; }
            /// <summary>Gets the project text recorded at the last merge.</summary>
            public string MergedTarget { get; internal set; }

            public bool SourceExists
            {
                get { return Source != null; }
            }

            public bool TargetExists
            {
                get { return Target != null; }
            }

            public ComparisonResult CompareImportToSource()
            {
                if (Import == null) return ComparisonResult.MissingInImport;
                if (Source == null) return ComparisonResult.OnlyInImport;
                if (Import == Source) return ComparisonResult.Equal;
                if (Normalize(Import) == Normalize(Source)) return ComparisonResult.Similar;
                return ComparisonResult.NotEqual;
            }

            public bool IsTargetEqualToMergedTarget()
            {
                return Target == MergedTarget;
            }

            public bool IsEqualToTarget(SqlCode code)
            {
                return code.Text == Target;
            }

            public bool IsEqualToTargetNormalized(SqlCode code)
            {
                return IsEqualNormalized(code.Text, Target);
            }

            public bool IsEqualToMergedTargetNormalized(SqlCode code)
            {
                return IsEqualNormalized(code.Text, MergedTarget);
            }

            private static bool IsEqualNormalized(string text, string other)
            {
                return text != null && other != null && Normalize(text) == Normalize(other);
            }

            private static string Normalize(string text)
            {
                return Regex.Replace(text, @"\s+", " ").Trim();
            }
        }
    }
}
