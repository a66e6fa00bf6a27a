/*
 * Compares script folders exported under an import folder with a project folder of the same
 * layout, sorts each file into an outcome, and then writes those outcomes into the project. A
 * comparison must run before ApplyMergeActions. CompareFolders fills Folders, and each Folder
 * carries counters, a merge cache and queues of FileComparison entries. Files whose names end in
 * "].sql" go through the RuleProcessor, which builds upgraded text and picks a MergeAction.
 * ApplyMergeActions walks those queues, writes, deletes or copies files through one FolderManager
 * per subfolder, saves each merge cache and stores the rule signature. Progress goes out through
 * StepName and the step values, which NewStep resets at each phase and parallel workers advance
 * with Interlocked.
 */
using SqlScripter.BusinessEntity;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SqlScripter.BusinessLogic
{
    class ScriptMerger
    {
        /// <summary>
        /// One RuleProcessor serves every file of a run. Its signature decides whether rules are
        /// evaluated again, and its stats build up until GetStats resets them.
        /// </summary>
        private readonly RuleProcessor ruleProcessor = new RuleProcessor();
        private readonly List<Folder> folders = new List<Folder>();
        /// <summary>
        /// A plain field rather than a property, so that parallel workers can pass it by ref to
        /// Interlocked. NewStep sets it back to zero.
        /// </summary>
        private int stepProgressValue = 0;
        public List<Folder> Folders
        {
            get { return this.folders;}
        }
        public string StepName { get; private set; }

        public int StepProgressValue { get { return stepProgressValue; } }

        public int StepProgressMaxValue { get; private set; }
        /// <summary>
        /// Set false when a comparison or a merge starts, and true once a comparison has finished.
        /// </summary>
        public bool ActionCompleted { get; set; }
        public string ActionName { get; set; } = "";

        /// <summary>
        /// Import subfolders with this name are left out of comparison. The same name holds the
        /// target backups written for conflicts.
        /// </summary>
        private const string MergeConflictsFolderName = "MergeConflicts";

        /// <summary>
        /// Static, so a value set through one instance is seen by every instance, together with the
        /// import folder.
        /// </summary>
        private static string projectFolder;

        /// <summary>
        /// True when the signature stored in the project equals the current rule signature.
        /// Unchanged scripts then keep their cached outcome instead of running the rules again.
        /// ApplyMergeActions sets it after writing that signature.
        /// </summary>
        public bool skipRuleReevaluation = false;

        public string ProjectFolder
        {
            get { return projectFolder; }
            set
            {
                // Stored as an absolute path, because later code glues relative parts, cut from
                // DirectoryInfo.FullName values, onto this string.
                ScriptMerger.projectFolder = Path.GetFullPath(value);
            }
        }

        /// <summary>
        /// Filled by LoadServerName before the parallel comparison and read by
        /// CreateSqlCodeFromImport. It stays null when none of the four files gives a ServerName.
        /// </summary>
        string serverName;
        private static string importFolder;

        public string ImportFolder
        {
            get { return importFolder; }
            set { importFolder = Path.GetFullPath(value); }
        }

        /// <summary>
        /// Runs a comparison over every import subfolder, then reports the step as one of one done.
        /// </summary>
        public void CompareToSourceFolder()
        {
            this.CompareFolders(true);
            this.NewStep("Source Comparison Complete", 1);
            this.stepProgressValue = 1;
            this.ActionCompleted = true;
            this.ActionName = "Source Comparison Complete";
        }

        /// <summary>
        /// Like CompareToSourceFolder, but only import subfolders that also exist in the project
        /// are taken, and files go through CompareFromTarget.
        /// </summary>
        public void CompareToTargetFolder()
        {
            this.CompareFolders(false);
            this.NewStep("Target Comparison Complete", 1);
            this.stepProgressValue = 1;
            this.ActionCompleted = true;
            this.ActionName = "Target Comparison Complete";
        }

        private void CompareFolders(bool compareToSource)
        {
            // The file holds the signature written by the last ApplyMergeActions, and only an
            // exact match of its whole text skips rule reevaluation. When the file is absent, the
            // flag keeps whatever value it already had.
            string ruleProcessorVersionFileName = Path.Combine(projectFolder, "ScripterRuleVersions.txt");
            if (File.Exists(ruleProcessorVersionFileName))
            {
                this.skipRuleReevaluation = File.ReadAllText(ruleProcessorVersionFileName) == this.ruleProcessor.RuleProcessorSignature;
            }
            this.ActionName = "Comparing " + (compareToSource ? "To Source" : "To Target");
            if (!this.skipRuleReevaluation)
            {
                this.ActionName += " (Using New Rules)";
            }

            this.ActionCompleted = false;
            // Drops the previous run's folders together with their queues and counters, so a later
            // ApplyMergeActions sees only this run.
            this.Folders.Clear();
            DirectoryInfo dirImport = new DirectoryInfo(importFolder);
            // Length of the import path, used to cut each subfolder's full path down to the part
            // below the import folder.
            int dirLen = dirImport.FullName.Length;


            DirectoryInfo dirProject = new DirectoryInfo(projectFolder);
            int projectDirLen = dirProject.FullName.Length;
            HashSet<string> projectDirSubFolders;
            if (dirProject.Exists)
            {
                // Only the names are kept. Matching against import subfolders is therefore by
                // name, and case-sensitive under the default string comparer.
                projectDirSubFolders = new HashSet<string>(dirProject.GetDirectories().Select(t => t.Name));
            }
            else
            {
                projectDirSubFolders = new HashSet<string>();
            }
            this.NewStep($"Scanning Folders in {dirImport.Name}");

            // Against the source, every import subfolder is taken; against the target, only those
            // whose name also exists under the project. MergeConflicts is left out in both cases.
            this.Folders.AddRange(
                dirImport.GetDirectories()
                .Where(t => compareToSource || projectDirSubFolders.Contains(t.Name))
                .Where(t => t.Name != MergeConflictsFolderName)
                    .Select(subFolder => new Folder()
                    {
                        Dir = subFolder,
                        FolderName = GetDatabaseName(dirLen, subFolder)
                    }
                        ));
            this.stepProgressValue = 1;
            // Sorted by FolderName with a culture-sensitive compare. This fixes the order in which
            // ApplyMergeActions later walks the folders.
            this.Folders.Sort((a, b) => string.Compare(a.FolderName, b.FolderName));
            this.NewStep($"Scanning Files in {dirImport.Name}", this.Folders);
            int totalFiles = 0;
            // Folders list their files in parallel. Files holds every file, while TotalFiles
            // counts only comparable ones. totalFiles is shared by the workers, so it is summed
            // with Interlocked.
            Parallel.ForEach(this.Folders, subFolder =>
            {
                subFolder.Files = FolderManager.GetFiles(subFolder.Dir.FullName, "*.*", SearchOption.AllDirectories);
                subFolder.TotalFiles = subFolder.Files.Count(@file => this.IsComparableFiletype(@file));
                Interlocked.Increment(ref this.stepProgressValue);
                Interlocked.Add(ref totalFiles, subFolder.TotalFiles);
            });
            
            this.NewStep($"Loading Server Metadata", this.Folders);
            this.ruleProcessor.LoadServerMetadata(this.ImportFolder);
            this.stepProgressValue = 1;
            this.NewStep($"Loading Merge Cache", this.Folders);
            foreach (Folder subFolder in this.Folders)
            {
                StepName = $"Loading Merge Cache {subFolder.FolderName}";
                // The project side is the project path plus the import subfolder's path below
                // dirLen. Example: import "C:\imp\[db1]" gives "\[db1]", so the project side is
                // "C:\proj\[db1]".
                subFolder.MergeResultCache.Load(subFolder.Dir.FullName, projectFolder + subFolder.Dir.FullName.Substring(dirLen));
                Interlocked.Increment(ref this.stepProgressValue);
            }

            ruleProcessor.StartOfBatch();
            // The maximum allows one tick per comparable file plus one per folder; the loop below
            // adds one per import file and one per finished folder.
            this.NewStep($"Comparing Files in {dirImport.Name}", totalFiles + this.Folders.Count());
            // Must run before the parallel loop, since every CreateSqlCodeFromImport call reads
            // serverName.
            this.LoadServerName();

            Parallel.ForEach(this.Folders, (Folder currentImportFolder) =>
            {
                HashSet<string> hashProjectfiles;

                if (Directory.Exists(projectFolder + "\\" + currentImportFolder.Dir.Name))
                {
                    // Skips the project path, the separator and the folder name, but keeps the
                    // backslash that follows. Example: "C:\proj" (7) + 1 + "[db1]" (5) = 13, and
                    // "C:\proj\[db1]\Tables\T.sql" becomes "\Tables\T.sql".
                    int currentFolderDirLen = projectDirLen + 1 + currentImportFolder.Dir.Name.Length;
                    string currentProjectFolder = projectFolder + "\\" + currentImportFolder.Dir.Name;
                    hashProjectfiles = new HashSet<string>(
                        FolderManager.GetFiles(currentProjectFolder, "*.*", SearchOption.AllDirectories)
                        .Where(currentFile => IsComparableFiletype(currentFile))
                        .Select(currentFile => currentFile.Substring(currentFolderDirLen)));
                }
                else
                {
                    hashProjectfiles = new HashSet<string>();
                }
                // Cutting at the import subfolder's length likewise keeps the leading backslash,
                // so import and project relative paths form the same keys.
                int relativePathStartPos = currentImportFolder.Dir.FullName.Length;
                // Files within a folder are compared in parallel, while folders also run in
                // parallel. This is why the counters are updated with Interlocked.
                Parallel.ForEach(currentImportFolder.Files, currentFile =>
                {
                    string partialFileName = currentFile.Substring(relativePathStartPos);
                    if (compareToSource)
                    {
                        this.CompareFromSource(currentImportFolder, partialFileName);
                    }
                    else
                    {
                        this.CompareFromTarget(currentImportFolder, partialFileName);
                    }
                    Interlocked.Increment(ref this.stepProgressValue);
                    currentImportFolder.VisitedFiles.Add(partialFileName);
                    // Merge becomes true as soon as any of these four counters is positive, and
                    // the OR keeps it true. Equal and ignored files alone never set it.
                    currentImportFolder.Merge |= currentImportFolder.FilesNotEqual + currentImportFolder.FilesOnlyInImport +
                    currentImportFolder.FilesMissingInImport + currentImportFolder.FilesUpgraded > 0;
                });
                // What is left after removing every visited import path exists only in the
                // project. These files are compared one at a time within this folder's task. Each
                // adds one to TotalFiles, since the earlier count covered import files only.
                hashProjectfiles.ExceptWith(currentImportFolder.VisitedFiles);
                foreach (string file in hashProjectfiles)
                {
                    currentImportFolder.TotalFiles += 1;

                    if (compareToSource)
                    {
                        this.CompareFromSource(currentImportFolder, file);
                    }
                    else
                    {
                        this.CompareFromTarget(currentImportFolder, file);
                    }

                    currentImportFolder.Merge |= currentImportFolder.FilesNotEqual + currentImportFolder.FilesOnlyInImport +
                    currentImportFolder.FilesMissingInImport + currentImportFolder.FilesUpgraded > 0;
                }
                // One tick per finished folder, the per-folder share of the step maximum.
                Interlocked.Increment(ref this.stepProgressValue);
            });
        }

        /// <summary>
        /// Uses the collection's count as the step maximum.
        /// </summary>
        private void NewStep(string stepName, ICollection collection)
        {
            this.NewStep(stepName, collection.Count);
        }

        /// <summary>
        /// Starts a progress phase: it sets the name, zeroes the shared counter and sets the
        /// maximum, which defaults to one.
        /// </summary>
        private void NewStep(string stepName, int maxValue = 1)
        {
            StepName = stepName;
            this.stepProgressValue = 0;
            this.StepProgressMaxValue = maxValue;
        }

        /// <summary>
        /// Cuts the import path and its separator from the subfolder path. Example: dirLen 6 for
        /// "C:\imp" and "C:\imp\[master]" give "[master]", then "master", then " master".
        /// </summary>
        private static string GetDatabaseName(int dirLen, DirectoryInfo subFolder)
        {
            string result = subFolder.FullName.Substring(dirLen + 1);
            if (result.StartsWith("["))
            {
                // Drops the first and last characters, so "[Sales]" becomes "Sales".
                result = result.Substring(1, result.Length - 2);
                if (result == "master" || result == "msdb" || result == "tempdb" || result == "model")
                {
                    // The leading space marks the four system databases. CreateSqlCodeFromImport
                    // trims it again when it sets DbName.
                    result = " " + result;
                }
            }
            return result;
        }

        /// <summary>
        /// Scripts go to the SQL comparison and other comparable files to the size comparison. Any
        /// other file gets no entry and no counter.
        /// </summary>
        private void CompareFromSource(Folder currentImportFolder, string importfile)
        {
            if (importfile.EndsWith("].sql", StringComparison.InvariantCultureIgnoreCase))
            {
                CompareSqlFileFromSource(currentImportFolder, importfile);
            }
            else if (IsComparableFiletype(importfile))
            {
                CompareBinaryFiles(true, currentImportFolder, importfile);
            }
        }

        /// <summary>
        /// Dispatches as CompareFromSource does: a script to CompareSqlFilesFromTarget, another
        /// comparable file to CompareBinaryFiles.
        /// </summary>
        private ComparisonResult CompareFromTarget(Folder currentImportFolder, string importfile)
        {
            if (importfile.EndsWith("].sql", StringComparison.InvariantCultureIgnoreCase))
            {
                return CompareSqlFilesFromTarget(currentImportFolder, currentImportFolder.Dir.FullName + importfile, importfile, projectFolder);
            }
            else if (IsComparableFiletype(importfile))
            {
                CompareBinaryFiles(false, currentImportFolder, importfile);
            }
            return ComparisonResult.Skipped;
        }

        /// <summary>
        /// Order matters. The "].sql" test comes first, and MergeCache.txt is rejected before the
        /// general ".txt" rule could accept it.
        /// </summary>
        private bool IsComparableFiletype(string partialFileName)
        {
            if (partialFileName.EndsWith("].sql", StringComparison.InvariantCultureIgnoreCase)) return true;
            if (partialFileName.EndsWith("MergeCache.txt")) return false;
            if (partialFileName.Contains(@"\MergeConflicts\")) return false;
            if (partialFileName.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase)) return true;
            if (partialFileName.EndsWith(".tsv", StringComparison.InvariantCultureIgnoreCase)) return true;
            if (partialFileName.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase)) return true;
            if (partialFileName.EndsWith(".tab", StringComparison.InvariantCultureIgnoreCase)) return true;
            if (partialFileName.EndsWith(".dgml", StringComparison.InvariantCultureIgnoreCase)) return true;
            if (partialFileName.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase)) return true;
            return false;
        }

      

        private ComparisonResult CompareSqlFilesFromTarget(Folder currentImportFolder, string importFileName, string partialFileName, string projectFolder)
        {
            Interlocked.Increment(ref currentImportFolder.FilesIgnored);
            return ComparisonResult.Skipped;
        }

        /// <summary>
        /// Returns the rule statistics gathered since the last call, then clears them, so each call
        /// reports one interval.
        /// </summary>
        internal string GetStats()
        {
            string result = this.ruleProcessor.GetStats();
            this.ruleProcessor.ResetStats();
            return result;
        }

        /// <summary>
        /// Compares only the byte sizes of the import and project copies; contents are never read.
        /// Paths come from the folder's merge cache roots plus the relative path.
        /// </summary>
        private void CompareBinaryFiles(bool compareToSource, Folder currentImportSubFolder, string partialFileName)
        {
            long importFileSize = FolderManager.GetSize(currentImportSubFolder.MergeResultCache.ImportFolder + partialFileName);
            long projectFileSize = FolderManager.GetSize(currentImportSubFolder.MergeResultCache.ProjectFolder + partialFileName);
            // A project size of zero is checked first. If both sizes are zero, the file still
            // counts as only in the import and is queued to be copied.
            if (projectFileSize == 0)
            {
                FileComparison file = new FileComparison() { ImportToSourceComparison = ComparisonResult.NotEqual, SubFolder = currentImportSubFolder, DbPartialFileName = partialFileName, Merge = true, MergeAction = MergeAction.AutoMerged };
                currentImportSubFolder.Add(file);
                Interlocked.Increment(ref currentImportSubFolder.FilesOnlyInImport);
                currentImportSubFolder.BinaryFilesToMerge.Enqueue(file);
            }
            else if (importFileSize == 0)
            {
                FileComparison file = new FileComparison() { ImportToSourceComparison = ComparisonResult.NotEqual, SubFolder = currentImportSubFolder, DbPartialFileName = partialFileName, Merge = true, MergeAction = MergeAction.AutoMerged };
                currentImportSubFolder.Add(file);
                Interlocked.Increment(ref currentImportSubFolder.FilesMissingInImport);
                // Counted as missing in the import, and set to Ignore, so the merge pass leaves
                // the project copy in place.
                file.MergeAction = MergeAction.Ignore;
                currentImportSubFolder.BinaryFilesToMerge.Enqueue(file);
            }
            else if (projectFileSize == importFileSize)
            {
                FileComparison file = new FileComparison() { ImportToSourceComparison = ComparisonResult.Equal, MergeAction = MergeAction.NoChange, SubFolder = currentImportSubFolder, DbPartialFileName = partialFileName, Merge = true };
                currentImportSubFolder.Add(file);
                Interlocked.Increment(ref currentImportSubFolder.FilesEqual);
            }
            else
            {
                FileComparison file = new FileComparison() { ImportToSourceComparison = ComparisonResult.NotEqual, SubFolder = currentImportSubFolder, DbPartialFileName = partialFileName, Merge = true, MergeAction = MergeAction.AutoMerged };
                currentImportSubFolder.Add(file);
                Interlocked.Increment(ref currentImportSubFolder.FilesNotEqual);
                // The sizes are written with group separators, for example "Import 1,200 <> 1,180
                // Bytes in project".
                file.Issues.Add(string.Format("Import {0:n0} <> {1:n0} Bytes in project", importFileSize, projectFileSize));
                currentImportSubFolder.BinaryFilesToMerge.Enqueue(file);
            }
        }

        /// <summary>
        /// Decides what the merge pass does with one script. It reads the cached comparison of
        /// import to source, applies exclusion rules, may shortcut on cached results, and otherwise
        /// upgrades the import text and compares it with the target.
        /// </summary>
        private void CompareSqlFileFromSource(Folder currentImportSubFolder, string importFileName)
        {
            FileComparison file = new FileComparison() { SubFolder = currentImportSubFolder, DbPartialFileName = importFileName, Merge = true };
            // Queued before any decision, so every script reaches ApplyMergeActions; MergeAction
            // alone decides what happens there.
            file.SubFolder.FilesToMerge.Enqueue(file);
            file.MergeResultCacheEntry = currentImportSubFolder.MergeResultCache.Get(importFileName);
            file.ImportToSourceComparison = file.MergeResultCacheEntry.CompareImportToSource();

            SqlCode sqlCodeToUpgrade = CreateSqlCodeFromImport(file);

            string copyReason;
            // Any answer other than Continue excludes the script. It is counted as ignored and the
            // rule's reason is recorded.
            DynamicFilterRule.NextAction action = ruleProcessor.GetExcludeReason(sqlCodeToUpgrade, out copyReason);
            if (action != DynamicFilterRule.NextAction.Continue)
            {
                currentImportSubFolder.Add(file);
                Interlocked.Increment(ref currentImportSubFolder.FilesIgnored);
                file.MergeAction = MergeAction.Ignore;
                file.Issues.Add(copyReason);
                return;
            }
            switch (file.ImportToSourceComparison)
            {
                case ComparisonResult.OnlyInImport:
                    currentImportSubFolder.Add(file);
                    Interlocked.Increment(ref currentImportSubFolder.FilesOnlyInImport);
                    break;
                case ComparisonResult.Similar:
                    currentImportSubFolder.Add(file);
                    Interlocked.Increment(ref currentImportSubFolder.FilesEqual);
                    file.Issues.Add("No Code Changes");
                    // When rules are unchanged, a cosmetic-only change is settled from the cache.
                    // If the target still equals the last merged target it is auto-merged;
                    // otherwise it is a conflict. The upgrade is skipped.
                    if (skipRuleReevaluation)
                    {
                        if (file.MergeResultCacheEntry.IsTargetEqualToMergedTarget())
                        {
                            file.MergeAction = MergeAction.AutoMerged;
                        }
                        else
                        {
                            file.MergeAction = MergeAction.Conflict;
                        }
                        return;
                    }
                    break;
                case ComparisonResult.Equal:
                    currentImportSubFolder.Add(file);
                    Interlocked.Increment(ref currentImportSubFolder.FilesEqual);
                    // When rules are unchanged, identical source and import mean nothing to do,
                    // without running the rules.
                    if (skipRuleReevaluation)
                    {
                        file.MergeAction = MergeAction.NoChange;
                        return;
                    }
                    break;
                case ComparisonResult.NotEqual: // File with same name but different content 
                    currentImportSubFolder.Add(file);
                    Interlocked.Increment(ref currentImportSubFolder.FilesNotEqual);
                    file.Issues.Add("Changed in Source");
                    break;
                case ComparisonResult.MissingInImport:
                    currentImportSubFolder.Add(file);
                    Interlocked.Increment(ref currentImportSubFolder.FilesMissingInImport);
                    file.Issues.Add("New");
                    // Missing in the import means deleting the project file, but only when the
                    // cache reports that a source exists; otherwise nothing is done.
                    if (file.MergeResultCacheEntry.SourceExists)
                    {
                        file.MergeAction = MergeAction.Delete;
                    }
                    else
                    {
                        file.MergeAction = MergeAction.Ignore;
                    }
                    return;
                default:
                    break;
            }

            // UpgradeContent rewrites sqlCodeToUpgrade in place, so the checks below see the
            // upgraded text.
            this.UpgradeContent(file, sqlCodeToUpgrade);
            // An upgraded text equal to the target needs no write.
            if (file.MergeResultCacheEntry.IsEqualToTarget(sqlCodeToUpgrade))
            {
                file.MergeAction = MergeAction.NoChange;
                file.UpgradedToTargetComparison = ComparisonResult.Equal;
                return;
            }
            // FilesUpgraded counts only scripts that some transform rule changed; it also feeds
            // the folder's Merge flag.
            if (file.Transforms > 0)
            {
                Interlocked.Increment(ref file.SubFolder.FilesUpgraded);
            }
            // Kept for WriteUpgraded, which every path below that sets Save, AutoMerged or
            // Conflict relies on.
            file.UpgradedImportContent = sqlCodeToUpgrade.Text;

            // The cache reports the target unchanged since the last merge. A normalized match
            // means only formatting differs, so the file is saved. An existing target that differs
            // is kept when import equals source, and is a conflict otherwise.
            if (file.MergeResultCacheEntry.IsTargetEqualToMergedTarget())
            {
                if (file.MergeResultCacheEntry.IsEqualToTargetNormalized(sqlCodeToUpgrade))
                {
                    file.MergeAction = MergeAction.Save;
                    file.UpgradedToTargetComparison = ComparisonResult.Similar;
                }
                else if (file.MergeResultCacheEntry.TargetExists)
                {
                    if (file.ImportToSourceComparison == ComparisonResult.Equal)
                    {
                        file.MergeAction = MergeAction.NoChange;
                    }
                    else
                    {
                        file.MergeAction = MergeAction.Conflict;
                    }
                    file.UpgradedToTargetComparison = ComparisonResult.NotEqual;
                }
                else
                {
                    // A file that is new to the target is written as upgraded.
                    file.MergeAction = MergeAction.AutoMerged;
                    file.UpgradedToTargetComparison = ComparisonResult.OnlyInImport;
                }
                return;
            }
            // The target was edited after the last merge, but the upgrade matches the last merged
            // target once normalized. It is kept if import equals source, and is a conflict
            // otherwise.
            if (file.MergeResultCacheEntry.IsEqualToMergedTargetNormalized(sqlCodeToUpgrade))
            {
                if (file.ImportToSourceComparison == ComparisonResult.Equal)
                {
                    file.MergeAction = MergeAction.NoChange;
                }
                else
                {
                    file.MergeAction = MergeAction.Conflict;
                }
                file.UpgradedToTargetComparison = ComparisonResult.Similar;
                return;
            }
            file.Issues.Add("Changed in Target");

            // Anything still left differs from an edited target, so it is always a conflict. Only
            // the recorded comparison tells an existing target from a missing one.
            if (file.MergeResultCacheEntry.TargetExists)
            {
                file.MergeAction = MergeAction.Conflict;
                file.UpgradedToTargetComparison = ComparisonResult.NotEqual;
            }
            else
            {
                file.MergeAction = MergeAction.Conflict;
                file.UpgradedToTargetComparison = ComparisonResult.OnlyInImport;
            }
        }

        /// <summary>
        /// Looks for ServerName in four files in a fixed order: project ServerInfo, import
        /// ServerInfo, project Readme, import Readme. The first non-null value wins.
        /// </summary>
        private void LoadServerName()
        {
            this.serverName = GetKeyFromFile(projectFolder + @"\Server\ServerInfo.txt", "ServerName");
            if (this.serverName == null)
            {
                this.serverName = GetKeyFromFile(importFolder + @"\Server\ServerInfo.txt", "ServerName");
            }
            if (this.serverName == null)
            {
                this.serverName = GetKeyFromFile(projectFolder + @"\Server\Readme.txt", "ServerName");
            }
            if (this.serverName == null)
            {
                this.serverName = GetKeyFromFile(importFolder + @"\Server\Readme.txt", "ServerName");
            }
        }

        /// <summary>
        /// Builds the rule input from the cached import text. DbName drops the leading space
        /// GetDatabaseName adds, and ObjectName is the file name without extension, so
        /// "\Tables\[dbo].[T].sql" gives "[dbo].[T]".
        /// </summary>
        public SqlCode CreateSqlCodeFromImport(FileComparison file)
        {
            SqlCode sqlCode = new SqlCode(file.MergeResultCacheEntry.Import, null, null)
            {
                ServerName = this.serverName,
                ObjectType = PathHelper.GetObjectType(file.DbPartialFileName),
                DbName = file.SubFolder.FolderName.TrimStart(),
                Path = importFolder,
                ObjectName = Path.GetFileNameWithoutExtension(file.DbPartialFileName),
                RuleResults = new List<RuleResult>()
            };
            return sqlCode;
        }
        /// <summary>
        /// Shared by all instances and keyed by file name and key joined with a tab.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> FileKeyCache = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Returns the trimmed text after the first colon on the first line whose part before it
        /// matches key, ignoring case. Only found values are cached, so a key that is absent makes
        /// each call read the file again.
        /// </summary>
        public static string GetKeyFromFile(string filename, string key)
        {

            if (FileKeyCache.TryGetValue(filename + "\t" + key, out string value)) return value;
            if (!File.Exists(filename)) return null;

            foreach (string line in FolderManager.ReadAllLines(filename))
            {
                // Splitting into at most two parts keeps later colons in the value: "Url: a:b"
                // yields "a:b".
                string[] keyAndValue = line.Split(new char[] { ':' }, 2);
                if (string.Compare(keyAndValue[0].Trim(), key, true, CultureInfo.InvariantCulture) == 0)
                {
                    value = keyAndValue[1].Trim();
                    FileKeyCache.TryAdd(filename + "\t" + key, value);
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs rules in three stages on sqlCode. Pre-validation transforms come first, then
        /// evaluation, then post-validation transforms. Evaluation results become comment lines
        /// placed above the text. Transform descriptions go to UpgradeInfo, and review findings go
        /// to Issues.
        /// </summary>
        public SqlCode UpgradeContent(FileComparison file, SqlCode sqlCode)
        {
            StringBuilder todoTask = null;

            ruleProcessor.ApplyPreValidationTransforms(sqlCode);

            // Marks where evaluation results will start, so the loop after EvalRules sees only
            // that stage's results.
            int nResults = sqlCode.RuleResults.Count;


            if (sqlCode.RuleResults.Count() > 0)
            {
                // The list starts empty in CreateSqlCodeFromImport, so these are the transforms
                // from the pre-validation stage.
                foreach (RuleResult ruleresult in sqlCode.RuleResults)
                    if (ruleresult.Severity == RuleResult.ResultSeverity.Transform)
                    {
                        file.UpgradeInfo.Add(ruleresult.Description);
                    }
            }


            ruleProcessor.EvalRules(sqlCode);

            if (sqlCode.RuleResults.Count() > 0)
            {
                foreach (var ruleresult in sqlCode.RuleResults.Skip(nResults))
                {
                    if (ruleresult.Severity == RuleResult.ResultSeverity.Review || ruleresult.Severity == RuleResult.ResultSeverity.ReviewHigh)
                    {
                        if (todoTask == null)
                        {
                            todoTask = new StringBuilder(ruleresult.Text.Length + 200);
                        }
                        todoTask.AppendLine($"/* ToDo: {ruleresult.Severity} - {ruleresult.Description} {GenerateSnippet(ruleresult.Text, ruleresult.Position)} */");
                        file.Issues.Add(ruleresult.Description);
                    }
                    else
                    {
                        if (todoTask == null)
                        {
                            todoTask = new StringBuilder(ruleresult.Text.Length + 200);
                        }
                        // Any other evaluation result becomes an Info comment line and is listed
                        // as upgrade information.
                        todoTask.AppendLine(@"/* Info: " + ruleresult.Description + " " + GenerateSnippet(ruleresult.Text, ruleresult.Position) + " */");

                        file.UpgradeInfo.Add(ruleresult.Description);
                    }
                }
            }

            // A snapshot of existing results, so only those added by the post-validation
            // transforms are picked out next.
            HashSet<RuleResult> preResults = new HashSet<RuleResult>(sqlCode.RuleResults);

            ruleProcessor.ApplyPostValidationTransforms(sqlCode);
            var transformResults = sqlCode.RuleResults.Where(t => !preResults.Contains(t)).ToArray();

            // Counts Transform results from every stage, not just the last one;
            // CompareSqlFileFromSource uses this to count the file as upgraded.
            file.Transforms = sqlCode.RuleResults.Count(t => t.Severity == RuleResult.ResultSeverity.Transform);
            if (transformResults.Count() > 0)
            {
                foreach (var ruleresult in transformResults)
                {
                    // PreUpdate results from the last stage are left out of the upgrade
                    // information.
                    if (ruleresult.Severity != RuleResult.ResultSeverity.PreUpdate)
                    {
                        file.UpgradeInfo.Add(ruleresult.Description);
                    }
                }

            }

            // The gathered comment lines are placed before the code, after all transforms have run
            // on the code text.
            if (todoTask != null && todoTask.Length > 0)
            {
                todoTask.Append(sqlCode.Text);
                sqlCode.Text = todoTask.ToString();
            }

            return sqlCode;

        }

        /// <summary>
        /// Returns " - " plus up to maxLength characters of the line around pos, or an empty string
        /// when pos is zero.
        /// </summary>
        private string GenerateSnippet(string text, int pos, int maxLength = 60)
        {
            if (pos == 0) return "";
            // Starts at the later of the line start and half the length before pos. Example: pos
            // 100 with the last line break at 90 gives max(91, 70) = 91.
            pos = Math.Max(text.LastIndexOfAny(new char[] { '\n', '\r' }, pos) + 1, pos - maxLength / 2);
            string snippet = text.Substring(pos, Math.Min(text.Length - pos, maxLength)).Trim();
            int nCRPos = snippet.IndexOfAny(new char[] { '\n', '\r' });
            // A line break found after more than a quarter of the length ends the snippet there;
            // an earlier one stays after trimming.
            if (nCRPos > maxLength / 4)
            {
                snippet = snippet.Substring(0, nCRPos);
            }
            return " - " + snippet.Replace("*/", "* / ").Replace("/*", "/ * ");
        }

        /// <summary>
        /// Carries out the MergeAction chosen for each queued file, folder by folder. Writes go
        /// through a FolderManager and are waited for, object folders are synced and the merge
        /// cache is saved. Finally it stores the rule signature so later comparisons can skip
        /// reevaluation.
        /// </summary>
        public void ApplyMergeActions()
        {
            // Collects relative directory paths of scripts whose import differs from the source;
            // it is declared outside the loop and kept across folders.
            HashSet<string> subDirNames = new HashSet<string>();
            this.ActionCompleted = false;
            this.ActionName = "Merging";
            this.stepProgressValue = 0;
            // The maximum allows two steps per folder: its files queued, then its files written.
            this.StepProgressMaxValue = this.Folders.Count() * 2;
            foreach (Folder subFolder in this.folders)
            {
                this.StepName = $"Merging folder {subFolder.FolderName}";
                using (FolderManager folderManager = new FolderManager(Path.Combine(projectFolder, subFolder.Dir.Name), false))
                {
                    foreach (FileComparison file in subFolder.FilesToMerge)
                    {
                        if (file.Merge)
                        {
                            if (file.ImportToSourceComparison == ComparisonResult.NotEqual ||
                                file.ImportToSourceComparison == ComparisonResult.Similar ||
                                file.ImportToSourceComparison == ComparisonResult.OnlyInImport ||
                                file.ImportToSourceComparison == ComparisonResult.MissingInImport
                                )
                            {
                                // Example: folder "[db1]" and "\Tables\[dbo].[T].sql" give
                                // "[db1]\Tables".
                                string folder = Path.GetDirectoryName(file.DbPartialFileName);
                                string path = subFolder.Dir.Name + folder;
                                if (!subDirNames.Contains(path)) subDirNames.Add(path);
                            }
                            switch (file.MergeAction)
                            {
                                case MergeAction.CodeChanged:
                                    break;
                                case MergeAction.PortCode:
                                    break;
                                case MergeAction.NoChange:
                                    break;
                                case MergeAction.Delete:
                                    DeleteFile(file, folderManager);
                                    break;
                                case MergeAction.AutoMerged:
                                    WriteUpgraded(file, folderManager);
                                    break;
                                case MergeAction.Save:
                                    WriteUpgraded(file, folderManager);
                                    break;
                                case MergeAction.Conflict:
                                    // For a conflict, the current target is first saved under
                                    // MergeConflicts, then overwritten with the upgraded text.
                                    WriteTargetAsBackup(file, subFolder.Dir.Name);
                                    WriteUpgraded(file, folderManager);
                                    break;
                                case MergeAction.Merged:
                                    WriteMerged(file, folderManager);
                                    break;
                                case MergeAction.Ignore:
                                    break;


                            }
                        }
                    }
                    // Binary files bypass the FolderManager and are copied directly with
                    // overwrite. Only AutoMerged entries are copied; Ignore entries leave the
                    // project copy untouched.
                    foreach (FileComparison file in subFolder.BinaryFilesToMerge)
                    {
                        if (file.Merge)
                        {
                            if (file.MergeAction == MergeAction.AutoMerged)
                            {
                                string folder = Path.GetDirectoryName(projectFolder + "\\" + file.SubFolder.Dir.Name + file.DbPartialFileName);
                                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                                File.Copy(importFolder + "\\" + file.SubFolder.Dir.Name + file.DbPartialFileName, projectFolder + "\\" + file.SubFolder.Dir.Name + file.DbPartialFileName, true);
                            }
                        }
                    }
                    this.stepProgressValue += 1;
                    // Polls every 100 ms until the FolderManager has no queued files, reporting
                    // how many remain, before flushing and touching object folders.
                    while (true)
                    {
                        var fileQueueLength = folderManager.FilesQueueLength;
                        this.StepName = $"Writing target files to {subFolder.FolderName} - {fileQueueLength:n0} files left";
                        if (fileQueueLength == 0)
                            break;
                        Thread.Sleep(100);
                    }

                    folderManager.Flush();
                    foreach (string path in subDirNames)
                    {
                        // Each collected path gets a file named after its last segment.
                        // "[db1]\Tables" gives "\[db1]\Tables\Tables.sql" and a matching ".split"
                        // file.
                        string objectName = Path.GetFileName(path);
                        string pathFilePart = @"\" + path + @"\" + objectName + ".sql";
                        string pathFileName = @"\" + path + @"\" + objectName + ".split";
                        // The reader for that project folder is unloaded before its files are
                        // replaced or deleted.
                        FolderManager.UnloadFolderReader(Path.GetDirectoryName(projectFolder + pathFilePart));
                        // If the import has the .sql file, both the .sql and the .split files are
                        // copied over; if not, both are removed from the project.
                        if (File.Exists(importFolder + pathFilePart))
                        {
                            string folder = Path.GetDirectoryName(projectFolder + pathFilePart);
                            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                            File.Copy(importFolder + pathFilePart, projectFolder + pathFilePart, true);
                            File.Copy(importFolder + pathFileName, projectFolder + pathFileName, true);
                        }
                        else
                        {
                            File.Delete(projectFolder + pathFilePart);
                            File.Delete(projectFolder + pathFileName);
                        }
                    }
                    this.StepName = "Writing merge result cache for " + subFolder.FolderName;
                    // Saved after all writes for the folder are done, so the cache matches the
                    // project contents.
                    subFolder.MergeResultCache.Save();
                }
                this.stepProgressValue += 1;
            }
            // Written only after every folder is merged; CompareFolders reads it to decide whether
            // rules must run again.
            File.WriteAllText(Path.Combine(projectFolder, "ScripterRuleVersions.txt"), this.ruleProcessor.RuleProcessorSignature);
            skipRuleReevaluation = true;
        }

        /// <summary>
        /// Copies the current target text to
        /// ProjectFolder\MergeConflicts\&lt;subfolder&gt;&lt;relative path&gt;, for example
        /// "...\MergeConflicts\[db1]\Tables\T.sql". Nothing is written when the cache has no target
        /// text.
        /// </summary>
        private void WriteTargetAsBackup(FileComparison file, string subfolderName)
        {
            if (file.MergeResultCacheEntry.Target != null)
            {

                string targetFile = Path.Combine(ProjectFolder, MergeConflictsFolderName) + "\\" + subfolderName + file.DbPartialFileName;
                if (!Directory.Exists(Path.GetDirectoryName(targetFile))) Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                FolderManager.WriteAllText(targetFile, file.MergeResultCacheEntry.Target);
            }
        }

        /// <summary>
        /// Splits the relative path into its directory and file name for the FolderManager, and
        /// writes the upgraded import text there.
        /// </summary>
        private void WriteUpgraded(FileComparison file, FolderManager fw)
        {
            fw.WriteText(Path.GetDirectoryName(file.DbPartialFileName), Path.GetFileName(file.DbPartialFileName), file.UpgradedImportContent);
        }

        private void WriteMerged(FileComparison file, FolderManager fw)
        {
            // Writes the merged content rather than the upgraded import text.
            fw.WriteText(Path.GetDirectoryName(file.DbPartialFileName), Path.GetFileName(file.DbPartialFileName), file.MergedContent);
        }

        private void DeleteFile(FileComparison file, FolderManager fw)
        {
            // Asks the FolderManager to delete the file at the relative path, split into its
            // directory and file name.
            fw.DeleteFile(Path.GetDirectoryName(file.DbPartialFileName), Path.GetFileName(file.DbPartialFileName));
        }
    }
}
