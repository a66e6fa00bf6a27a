/*
 * Runs a merge of scripted SQL files from an import folder into a project folder. The load handler
 * settles both folders, then Compare starts the merger's comparison on a worker task while a
 * half-second timer polls the merger's action, step and progress fields to fill the folder grid
 * and the progress bar. Once the merger reports completion, the timer stops and UpdateFileList
 * sorts the files of the selected folders into the New, Changes, Similar, Deleted and Merge
 * Conflicts grids. Double-clicking rows writes the versions to compare into temp files on pool
 * threads and opens an external compare tool; a merged file saved by that tool marks the file
 * Merged. Merge writes a work item list and applies the merger's actions off the UI thread, then
 * either re-runs Compare or, when unattended, exits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SqlScripter.BusinessEntity;
using SqlScripter.BusinessLogic;
using MergeAction = SqlScripter.BusinessEntity.MergeAction;

namespace SqlScripter
{
    public partial class MergeResultForm : Form
    {
        /// <summary>
        /// One merger holds the folders, the comparison results and the progress state; worker
        /// tasks change it while the timer and grids read it.
        /// </summary>
        private readonly ScriptMerger merger = new ScriptMerger();
        private bool processingTick;
        private bool compareToSource;
        /// <summary>
        /// Each StartComparer call takes the next number with an atomic increment, so comparisons
        /// running at the same time on pool threads write to differently numbered temp files.
        /// </summary>
        private int globalFileCounter;
        
        public MergeResultForm()
        {
            InitializeComponent();
            // Progress is polled twice a second, but only while Compare or MergeButton_Click has
            // the timer enabled.
            timer1.Interval = 500;
        }

        /// <summary>
        /// Uses the first of three compare tools found at fixed install paths. Two of them take the
        /// output file through a save-target switch. The third is given an existing merged file as
        /// its middle pane, or otherwise the output file after /o. With no tool found, the left
        /// file opens in one text editor and the right file in a second, and only the second
        /// process is returned. The caller waits on that process, and no merged file is produced in
        /// this case.
        /// </summary>
        private Process OpenMergeTool(string left, string mergedFileName, string right)
        {
            string cmd;
            string args;

            if (File.Exists(@"C:\Program Files (x86)\Beyond Compare 4\bc4.exe"))
            {
                cmd = @"C:\Program Files (x86)\Beyond Compare 4\bc4.exe";
                args = $"/savetarget=\"{mergedFileName}\" \"{left}\" \"{right}\"";
            }
            else if (File.Exists(@"C:\Program Files (x86)\Beyond Compare 2\bc2.exe"))
            {
                cmd = @"C:\Program Files (x86)\Beyond Compare 2\bc2.exe";
                args = $"/savetarget=\"{mergedFileName}\" \"{left}\" \"{right}\"";
            }
            else if (File.Exists(@"C:\Program Files\WinMerge\WinMergeU.exe"))
            {
                cmd = @"C:\Program Files\WinMerge\WinMergeU.exe";
                if (File.Exists(mergedFileName))
                    args = $"\"{left}\" \"{mergedFileName}\" \"{right}\"";
                else
                    args = $"\"{left}\" \"{right}\" /o \"{mergedFileName}\"";
            }
            else
            {
                // This first editor process is disposed at once and is not waited for.
                Process.Start(@"C:\Windows\system32\notepad.exe", left)?.Dispose();

                cmd = @"C:\Windows\system32\notepad.exe";
                args = right;
            }

            return Process.Start(cmd, args);
        }

        public string ProjectFolder { get; set; }
        public string ImportFolder { get; set; }

        /// <summary>
        /// Without a preset import folder, the user picks a file inside the scripted output.
        /// Choosing ServerInfo.txt makes the import folder two levels up, so
        /// X\Exp\Srv\ServerInfo.txt gives X\Exp. Choosing a log file makes the import folder the
        /// log's own directory.
        /// </summary>
        private void MergeResultForm_Load(object sender, EventArgs e)
        {
            if (ImportFolder == null)
            {
                using (var o = new OpenFileDialog())
                {
                    o.AutoUpgradeEnabled = true;
                    o.Title = "Select the folder with the SqlScripter files";
                    o.Multiselect = false;
                    o.CheckPathExists = true;
                    o.FileName = "ServerInfo.txt";
                    o.Filter = "Sql Scripter Folder| ServerInfo.txt; SqlScripter-*.log";
                    o.Title = "Select Sql Scripter To Import";
                    if (o.ShowDialog(this) != DialogResult.OK)
                    {
                        Application.Exit();
                        return;
                    }
                    if (o.FileName.EndsWith("ServerInfo.txt"))
                        merger.ImportFolder = Path.GetDirectoryName(Path.GetDirectoryName(o.FileName));
                    else
                        merger.ImportFolder = Path.GetDirectoryName(o.FileName);
                }

                // The default project folder is the import path with a suffix, so C:\Exp becomes
                // C:\Exp-SqlProject.
                if (ProjectFolder == null)
                    merger.ProjectFolder = merger.ImportFolder + "-SqlProject";
                else
                    merger.ProjectFolder = ProjectFolder;


                // A missing project folder is created only if the user agrees; declining exits the
                // application.
                if (!Directory.Exists(merger.ProjectFolder))
                {
                    if (MessageBox.Show(this, "Create folder?\n" + merger.ProjectFolder, "Project folder not found", MessageBoxButtons.OKCancel) == DialogResult.OK)
                        Directory.CreateDirectory(merger.ProjectFolder);
                    else
                    {
                        Application.Exit();
                        return;
                    }
                }

            }
            else
            {
                merger.ProjectFolder = ProjectFolder;
                merger.ImportFolder = ImportFolder;
            }

            // Comparing against its own folder is refused, and the test is plain string equality
            // of the two paths.
            if (merger.ImportFolder == merger.ProjectFolder)
            {
                MessageBox.Show("Cannot use same folder for project and import - please restart the applications specifying different folders", "Cannot merge a single folder", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
                return;
            }
            Compare();
        }

        /// <summary>
        /// UpdateFileList touches controls, so a call from another thread is re-sent to the UI
        /// thread with Invoke before it runs.
        /// </summary>
        private void Merger_MergeActionChange(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler(Merger_MergeActionChange), sender, e);
                return;
            }
            UpdateFileList();
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            // Because the guard is set and reset on the UI thread, a tick that arrives while the
            // previous one is still running returns at once.
            if (processingTick) return; // proccessing is slow - prevent reentrant
            processingTick = true;
            try
            {


                // The title shows the merger's current action; an empty action name leaves the
                // plain title.
                Text = @"SQL Script Merge" + (merger.ActionName == "" ? "" : " - " + merger.ActionName);
                var completed = merger.ActionCompleted;
                if (merger.ActionName.StartsWith("Comparing") || completed)
                {
                    // The folder grid is bound only once, at the first tick that finds any folders
                    // while comparing or completed; later ticks just refresh it so changed values
                    // repaint.
                    if (folderList.DataSource == null)
                    {
                        if (merger.Folders.Count > 0)
                        {
                            folderList.DataSource = merger.Folders;
                            folderList.Columns["Merge"].Width = 40;
                            // Mono makes every column of a List<T> read-only; the tick stays editable.
                            folderList.Columns["Merge"].ReadOnly = false;
                            folderList.Columns["FolderName"].Width = 200;
                            folderList.Columns["Objects"].Width = 50;
                            folderList.Columns["Result"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        }
                    }
                    else
                        folderList.Refresh();
                }

                statusLabel.Text = merger.StepName;
                var v = merger.StepProgressValue;
                // The maximum never falls below the value, so a value of 12 with a reported
                // maximum of 10 gives a maximum of 12. Value must stay within Maximum. When the
                // new value is above the current maximum, the maximum is raised first: with a
                // maximum of 100, setting value 150 before raising the maximum to 200 would throw.
                var m = Math.Max(v, merger.StepProgressMaxValue);
                if (v > mainProgressBar.Maximum)
                {
                    mainProgressBar.Maximum = m;
                    mainProgressBar.Value = v;
                }
                else
                {
                    mainProgressBar.Value = v;
                    mainProgressBar.Maximum = m;
                }
                // On completion polling stops, the bar hides, the file grids are rebuilt and both
                // buttons are enabled again.
                if (completed)
                {
                    timer1.Enabled = false;
                    mainProgressBar.Visible = false;
                    UpdateFileList();
                    compareButton.Enabled = true;
                    mergeButton.Enabled = true;
                    folderList.Refresh();
                }
            }
            finally
            {
                // The guard is cleared even when a step throws, so later ticks still run.
                processingTick = false;
            }
        }

        private void FolderList_SelectionChanged(object sender, EventArgs e)
        {
            UpdateFileList();
        }

        /// <summary>
        /// Rebuilds all five tabs from the selected folder rows. Each folder is looked up in
        /// merger.Folders by name, and its text and binary files are kept unless their action is
        /// Ignore or NoChange.
        /// </summary>
        private void UpdateFileList()
        {
            List<FileComparison> files = new List<FileComparison>();

            foreach (DataGridViewRow r in folderList.SelectedRows)
            {
                var name = ((Folder) r.DataBoundItem).FolderName;
                var folder = merger.Folders.First(t => t.FolderName == name);
                files.AddRange(folder.FilesToMerge.Where(t => t.MergeAction != MergeAction.Ignore && t.MergeAction != MergeAction.NoChange));
                files.AddRange(folder.BinaryFilesToMerge.Where(t => t.MergeAction != MergeAction.Ignore && t.MergeAction != MergeAction.NoChange));
            }

            UpdateDataGrid(NewTab, files.Where(t => t.ImportToSourceComparison == ComparisonResult.OnlyInImport));
            // Changes and Similar split the files that exist on both sides. Similar takes exactly
            // the Equal import/source files whose upgraded/target result is Similar, and Changes
            // takes the rest. For example, Equal with Similar goes to Similar, Equal with any
            // other result goes to Changes, and any other import/source result goes to Changes.
            UpdateDataGrid(DifferecesTab, files.Where(t => t.ImportToSourceComparison != ComparisonResult.OnlyInImport && t.ImportToSourceComparison != ComparisonResult.MissingInImport && (t.ImportToSourceComparison != ComparisonResult.Equal || t.UpgradedToTargetComparison != ComparisonResult.Similar)));
            UpdateDataGrid(SimilarTab, files.Where(t => t.ImportToSourceComparison != ComparisonResult.OnlyInImport && t.ImportToSourceComparison != ComparisonResult.MissingInImport && t.ImportToSourceComparison == ComparisonResult.Equal && t.UpgradedToTargetComparison == ComparisonResult.Similar));
            UpdateDataGrid(DeletedTab, files.Where(t => t.ImportToSourceComparison == ComparisonResult.MissingInImport));
            
            List<FileComparison> allmergeConflicts = new List<FileComparison>();
            // Merge Conflicts takes only text files whose action is Conflict or Merged, whatever
            // their category, so these files also appear in one of the tabs above.
            foreach (DataGridViewRow r in folderList.SelectedRows)
            {
                var name = ((Folder)r.DataBoundItem).FolderName;
                var folder = merger.Folders.First(t => t.FolderName == name);
                allmergeConflicts.AddRange(folder.FilesToMerge.Where(t => t.MergeAction == MergeAction.Conflict || t.MergeAction == MergeAction.Merged));
            }
            UpdateDataGrid(ManualMergeTab, allmergeConflicts);
            

        }

        /// <summary>
        /// Sorts the files by path and binds a fresh list to the tab's first control. Columns are
        /// looked up by FileComparison property name, so a renamed property makes its lookup return
        /// null and the assignment throw. Binding a List is what lets DataGridView_KeyPress cast
        /// DataSource back to List&lt;FileComparison&gt;.
        /// </summary>
        private void UpdateDataGrid(TabPage tab, IEnumerable<FileComparison> files)
        {
            var sortedFiles = files.OrderBy(t => t.DbPartialFileName).ToList();

            var gridView = (DataGridView)tab.Controls[0];

            gridView.SuspendLayout();

            gridView.DataSource = sortedFiles;
            gridView.Columns["Merge"].Width = 20;
            gridView.Columns["Merge"].ReadOnly = false;
            gridView.Columns["Name"].ReadOnly = true;
            gridView.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gridView.Columns["ImportToSourceComparison"].HeaderText = "Import/Source";
            gridView.Columns["ImportToSourceComparison"].Width = 80;
            gridView.Columns["UpgradedToTargetComparison"].HeaderText = "Upgraded/Target";
            gridView.Columns["UpgradedToTargetComparison"].Width = 80;
            gridView.Columns["Result"].Width = 130;
            gridView.Columns["Notes"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            
            gridView.ResumeLayout();

            AddCounts(tab, gridView, sortedFiles);
        }

        /// <summary>
        /// Adds a count to the tab title and breakdowns to the tooltips.
        /// </summary>
        private void AddCounts(TabPage tabPage, DataGridView gridView, List<FileComparison> files)
        {
            var tabtext = tabPage.Text;
            // A previous suffix is cut at one character before '(', which removes the space added
            // below. So "New (1,234)" becomes "New" and then "New (1,240)", with n0 adding
            // thousands separators.
            var ix = tabtext.IndexOf('(');
            if (ix != -1)
                tabtext = tabtext.Substring(0,ix-1);
            tabtext += $" ({files.Count:n0})";
            tabPage.Text = tabtext;
            // An empty list clears the tab and comparison-column tooltips so old breakdowns do not
            // linger.
            if (files.Count == 0)
            {
                tabPage.ToolTipText = "";
                gridView.Columns["ImportToSourceComparison"].ToolTipText = "";
                gridView.Columns["UpgradedToTargetComparison"].ToolTipText = "";
                return;
            }

            // The tab tooltip gives one line per top-level folder, the first backslash-separated
            // segment of the path, with the count right-aligned to five characters, as in "   12
            // Tables".
            var foldercounts = files.GroupBy(f => f.DbPartialFileName.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)[0]).Select(g => g.Count().ToString().PadLeft(5) + " " + g.Key);

            tabPage.ToolTipText = string.Join(Environment.NewLine, foldercounts);

            // The column tooltips give the same right-aligned counts grouped by each comparison
            // result and by merge action.
            foldercounts = files.GroupBy(f => f.ImportToSourceComparison).Select(g => g.Count().ToString().PadLeft(5) + " " + g.Key.ToString());
            gridView.Columns["ImportToSourceComparison"].ToolTipText = string.Join(Environment.NewLine, foldercounts);

            foldercounts = files.GroupBy(f => f.UpgradedToTargetComparison).Select(g => g.Count().ToString().PadLeft(5) + " " + g.Key.ToString());
            gridView.Columns["UpgradedToTargetComparison"].ToolTipText = string.Join(Environment.NewLine, foldercounts);

            foldercounts = files.GroupBy(f => f.MergeAction).Select(g => g.Count().ToString().PadLeft(5) + " " + g.Key.ToString());
            gridView.Columns["Result"].ToolTipText = string.Join(Environment.NewLine, foldercounts);
        }

        private void DataGridView_DoubleClick(object sender, EventArgs e)
        {
            LaunchCompareUtil((DataGridView)sender);
        }

        /// <summary>
        /// The column of the current cell chooses which pair of files is compared. Each selected
        /// row gets its own pool work item, so several tools can be open at once and WaitForExit
        /// never blocks the UI thread.
        /// </summary>
        private void LaunchCompareUtil(DataGridView gridView)
        {
            var firstColumn = 0;
            if (gridView.CurrentCell != null)
                firstColumn = gridView.CurrentCell.ColumnIndex;

            foreach (DataGridViewRow r in gridView.SelectedRows)
            {
                object[] state = { r.DataBoundItem, firstColumn };
                ThreadPool.QueueUserWorkItem(StartComparer, state);
            }
            
        }

        /// <summary>
        /// With a cached merge result, the source, import, upgraded import, target and any merged
        /// content are written to temp files named with this call's number. An old merged file is
        /// deleted first, so only a file the tool saves counts as a merge result. Without a cache
        /// entry, the real import file is compared with the file at the same relative path in the
        /// project folder, and there is no merged file.
        /// </summary>
        private void StartComparer(object state)
        {
            var file = (FileComparison) ((object[])state)[0];
            var firstColumn = (int)((object[]) state)[1];

            var thisFileNum = Interlocked.Increment(ref globalFileCounter);

            string filePathLeft, filePathRight,tempFilePathLeft, tempFilePathRight, tempFilePathMerge;
             
            if (file.MergeResultCacheEntry!=null)
            {
                var tempFolder = Path.GetTempPath();
                filePathLeft = tempFolder + $"\\{thisFileNum}.Source.SQL";
                File.WriteAllText(filePathLeft, file.MergeResultCacheEntry.Source);

                filePathRight= tempFolder + $"\\{thisFileNum}.Import.SQL";
                File.WriteAllText(filePathRight, file.MergeResultCacheEntry.Import);

                tempFilePathLeft = tempFolder + $"\\{thisFileNum}.UpgradedImport.SQL";
                File.WriteAllText(tempFilePathLeft, file.UpgradedImportContent);

                tempFilePathRight = tempFolder + $"\\{thisFileNum}.Target.SQL";
                File.WriteAllText(tempFilePathRight, file.MergeResultCacheEntry.Target);

                tempFilePathMerge = tempFolder + $"\\{thisFileNum}.Merged.SQL";
                if (file.MergedContent != null)
                    File.WriteAllText(tempFilePathMerge, file.MergedContent);
                else if (File.Exists(tempFilePathMerge))
                    File.Delete(tempFilePathMerge);

            }
            else
            {
                filePathRight = file.SubFolder.Dir.FullName + file.DbPartialFileName;
                tempFilePathLeft = filePathRight;
                // The project file path swaps the import folder for the project folder in the
                // import directory, so C:\Exp\Tables becomes C:\Exp-SqlProject\Tables.
                filePathLeft = file.SubFolder.Dir.FullName.Replace(merger.ImportFolder, merger.ProjectFolder) + file.DbPartialFileName;

                tempFilePathRight = filePathLeft;
                tempFilePathMerge = null;
            }


            string left, right;
            // Column 2 compares import with source and column 3 compares upgraded import with
            // target. Any other column shows the import, or the upgraded import if upgrading
            // changed it, against the merged content for a Merged file and the target otherwise.
            if (firstColumn == 2)
            {
                left = filePathRight;
                right = filePathLeft;
            }
            else if (firstColumn == 3)
            {
                left = tempFilePathLeft;
                right = tempFilePathRight;
            }
            else
            {
                if (file.MergeResultCacheEntry == null || file.MergeResultCacheEntry.Import == file.UpgradedImportContent)
                    left = filePathRight;
                else
                    left = tempFilePathLeft;
                if (file.MergeAction == MergeAction.Merged)
                    right = tempFilePathMerge;
                else
                    right = tempFilePathRight;

            }

            try
            {
                using (var proc = OpenMergeTool(left, tempFilePathMerge, right))
                    proc.WaitForExit();

                // File.Exists returns false for a null path, so a file without a cache entry is
                // never marked Merged here.
                if (File.Exists(tempFilePathMerge))
                {
                    file.MergeAction = MergeAction.Merged;
                    file.MergedContent = File.ReadAllText(tempFilePathMerge);
                    // The grids are rebuilt on the UI thread, and this pool thread waits until
                    // that finishes.
                    this.Invoke(new Action(UpdateFileList));
                }
            }
            catch (Exception ex)
            {
                // A tool that fails to start, or a merged file that cannot be read, is shown.
                this.Invoke(new EventHandler((sender, e) => MessageBox.Show(ex.ToString())));
            }

        }

        private void FolderList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // The tick is committed right away so the bound folder holds its new value before the
            // grids are rebuilt.
            if (e.ColumnIndex == 0)
            {
                folderList.CommitEdit(DataGridViewDataErrorContexts.Commit);
                UpdateFileList();
            }
        }

        private void FolderList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void CompareButton_Click(object sender, EventArgs e)
        {
            Compare();
        }

        /// <summary>
        /// Disables Compare and runs the comparison on a worker task. Only a failure reaches the
        /// continuation; a successful run is noticed by the timer through ActionCompleted. An
        /// unattended run also applies the merge on the same worker.
        /// </summary>
        private void Compare()
        {
            compareButton.Enabled = false;

            Task.Factory.StartNew(() =>
            {
                var projectVersion = GetServerVersion(merger.ProjectFolder);
                var importVersion = GetServerVersion(merger.ImportFolder);
                // Compares to the source folder when the project version is 0 or the import is not
                // newer. For example, project 13 with import 15 compares to target, while project
                // 13 with import 13 compares to source.
                compareToSource = projectVersion == 0 || !(projectVersion < importVersion);
                if (compareToSource)
                    merger.CompareToSourceFolder();
                else
                    merger.CompareToTargetFolder();
                
                if (UnAttended)
                    ApplyMerge();
            }).ContinueWith(t => this.Invoke(new EventHandler((sender, e) =>
            {
                // A failed compare is shown, Compare can be tried again, and an unattended run
                // ends.
                timer1.Enabled = false;
                mainProgressBar.Visible = false;
                compareButton.Enabled = true;
                MessageBox.Show(t.Exception.InnerException.ToString());
                if (UnAttended)
                    Application.Exit();
            })), TaskContinuationOptions.OnlyOnFaulted);
            // These run on the UI thread right after the task is queued, so polling starts while
            // the comparison runs.
            timer1.Enabled = true;
            mainProgressBar.Visible = true;
            mergeButton.Enabled = false;
        }

        /// <summary>
        /// Returns the int in the "Version" entry of the first server read from the folder. A
        /// missing folder, no servers, no entry or a value that does not parse all give 0.
        /// </summary>
        private int GetServerVersion(string path)
        {
            if (!Directory.Exists(path))
                return 0;
            var servers = new List<Server>();
            ServerReader.LoadData(path, servers);
            var svr = servers.FirstOrDefault();
            var version = 0;
            if (svr!= null && svr.Info.ContainsKey("Version"))
                int.TryParse(svr.Info["Version"], out version);
            return version;
        }

        /// <summary>
        /// The progress bar is reset and the merge runs on a worker, with the timer showing the
        /// merger's progress.
        /// </summary>
        private void MergeButton_Click(object sender, EventArgs e)
        {
            mergeButton.Enabled = false;
            timer1.Enabled = true;
            mainProgressBar.Value = 0;
            mainProgressBar.Visible = true;
            statusLabel.Text = @"Merging..";
            Task.Factory.StartNew(() =>
            {
                ApplyMerge();
            });
        }

        /// <summary>
        /// Runs off the UI thread, called from Compare's worker or from the merge button's task. It
        /// creates the project folder if needed, then writes Workitems.tsv before the actions are
        /// applied.
        /// </summary>
        private void ApplyMerge()
        {
            DirectoryInfo di = new DirectoryInfo(merger.ProjectFolder);
            if (!di.Exists)
                di.Create();

            var now = DateTime.Now;

            // The work item list holds every Conflict or Merged text file in all folders, not just
            // the selected ones, sorted by path. Each row carries the same timestamp, the status
            // "Unassigned" and the owner "-".
            TxtTsvWriter.SaveTSV(Path.Combine(merger.ProjectFolder, "Workitems.tsv"), new[] {"Date", "Status", "Owner", "Filename", "Notes"},
                
                
                merger.Folders.SelectMany(t => t.FilesToMerge).Where(t => t.MergeAction == MergeAction.Conflict || t.MergeAction == MergeAction.Merged).OrderBy(t => t.DbPartialFileName), 
                t => now, t => "Unassigned", t => "-", t => t.DbPartialFileName,t => t.Notes);

            try
            {
                merger.ApplyMergeActions();
                this.Invoke(new EventHandler(MergeComplete));
            }
            catch (Exception ex)
            {
                // A failed merge shows the exception, but MergeComplete is not called, so the
                // merge button stays disabled; an unattended run ends.
                this.Invoke(new EventHandler((sender, e) =>
                {
                    MessageBox.Show(ex.ToString());
                    if (UnAttended)
                        Application.Exit();
                }));
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. When unattended it exits; otherwise it starts a
        /// fresh Compare so the grids show the project folder after the merge, and the statistics
        /// box appears while that comparison runs.
        /// </summary>
        private void MergeComplete(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            mainProgressBar.Visible = false;
            mergeButton.Enabled = true;
            if (UnAttended)
            {
                Application.Exit();
                return;
            }
            Compare();
            MessageBox.Show("Merge Completed in folder:\n\n" + merger.ProjectFolder + "\n\n" + merger.GetStats());
        }

        public bool UnAttended { get; set; }

        private void TabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFileList();
        }

        /// <summary>
        /// Space sets Merge on every file in the grid to the opposite of the first file's value: if
        /// the first is true, all become false even when the others were mixed. Handled stops the
        /// grid's own handling of the key. Invalidate forces a repaint because a List raises no
        /// change notifications.
        /// </summary>
        private void DataGridView_KeyPress(object sender, KeyPressEventArgs e)
        {
            var gridView = (DataGridView) sender;
            if (e.KeyChar == ' ')
            {
                var files = (List<FileComparison>) gridView.DataSource;
                var first = files.FirstOrDefault();
                if (first == null) return;
                var merge = !first.Merge;
                foreach (var t in files)
                    t.Merge = merge;
                e.Handled = true;
                gridView.Invalidate();

            }
        }
    }
}
