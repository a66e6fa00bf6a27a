namespace SqlScripter
{
    partial class MergeResultForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeResultForm));
            this.folderList = new System.Windows.Forms.DataGridView();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.statusLabel = new System.Windows.Forms.Label();
            this.differenceGridView = new System.Windows.Forms.DataGridView();
            this.mainProgressBar = new System.Windows.Forms.ProgressBar();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.ManualMergeTab = new System.Windows.Forms.TabPage();
            this.manualMergeGridView = new System.Windows.Forms.DataGridView();
            this.NewTab = new System.Windows.Forms.TabPage();
            this.newGridView = new System.Windows.Forms.DataGridView();
            this.DifferecesTab = new System.Windows.Forms.TabPage();
            this.SimilarTab = new System.Windows.Forms.TabPage();
            this.similarGridView = new System.Windows.Forms.DataGridView();
            this.DeletedTab = new System.Windows.Forms.TabPage();
            this.deletedGridView = new System.Windows.Forms.DataGridView();
            this.mergeButton = new System.Windows.Forms.Button();
            this.compareButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.folderList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.differenceGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.ManualMergeTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.manualMergeGridView)).BeginInit();
            this.NewTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.newGridView)).BeginInit();
            this.DifferecesTab.SuspendLayout();
            this.SimilarTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.similarGridView)).BeginInit();
            this.DeletedTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deletedGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // folderList
            // 
            this.folderList.AllowUserToAddRows = false;
            this.folderList.AllowUserToDeleteRows = false;
            this.folderList.AllowUserToResizeRows = false;
            this.folderList.ColumnHeadersHeight = 29;
            this.folderList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.folderList.Location = new System.Drawing.Point(0, 0);
            this.folderList.Margin = new System.Windows.Forms.Padding(4);
            this.folderList.MultiSelect = false;
            this.folderList.Name = "folderList";
            this.folderList.RowHeadersVisible = false;
            this.folderList.RowHeadersWidth = 100;
            this.folderList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.folderList.Size = new System.Drawing.Size(288, 496);
            this.folderList.TabIndex = 0;
            this.folderList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.FolderList_CellContentClick);
            this.folderList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.FolderList_CellDoubleClick);
            this.folderList.SelectionChanged += new System.EventHandler(this.FolderList_SelectionChanged);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.Location = new System.Drawing.Point(16, 11);
            this.statusLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(649, 28);
            this.statusLabel.TabIndex = 1;
            // 
            // differenceGridView
            // 
            this.differenceGridView.AllowUserToAddRows = false;
            this.differenceGridView.AllowUserToDeleteRows = false;
            this.differenceGridView.AllowUserToOrderColumns = true;
            this.differenceGridView.AllowUserToResizeRows = false;
            this.differenceGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.differenceGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.differenceGridView.Location = new System.Drawing.Point(4, 4);
            this.differenceGridView.Margin = new System.Windows.Forms.Padding(4);
            this.differenceGridView.MultiSelect = false;
            this.differenceGridView.Name = "differenceGridView";
            this.differenceGridView.RowHeadersVisible = false;
            this.differenceGridView.RowHeadersWidth = 51;
            this.differenceGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.differenceGridView.Size = new System.Drawing.Size(558, 459);
            this.differenceGridView.TabIndex = 0;
            this.differenceGridView.VirtualMode = true;
            this.differenceGridView.DoubleClick += new System.EventHandler(this.DataGridView_DoubleClick);
            // 
            // mainProgressBar
            // 
            this.mainProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainProgressBar.Location = new System.Drawing.Point(16, 43);
            this.mainProgressBar.Margin = new System.Windows.Forms.Padding(4);
            this.mainProgressBar.Name = "mainProgressBar";
            this.mainProgressBar.Size = new System.Drawing.Size(865, 28);
            this.mainProgressBar.TabIndex = 2;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(16, 80);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.folderList);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new System.Drawing.Size(867, 496);
            this.splitContainer1.SplitterDistance = 288;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 3;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.ManualMergeTab);
            this.tabControl1.Controls.Add(this.NewTab);
            this.tabControl1.Controls.Add(this.DifferecesTab);
            this.tabControl1.Controls.Add(this.SimilarTab);
            this.tabControl1.Controls.Add(this.DeletedTab);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.ShowToolTips = true;
            this.tabControl1.Size = new System.Drawing.Size(574, 496);
            this.tabControl1.TabIndex = 1;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.TabControl1_SelectedIndexChanged);
            // 
            // ManualMergeTab
            // 
            this.ManualMergeTab.Controls.Add(this.manualMergeGridView);
            this.ManualMergeTab.Location = new System.Drawing.Point(4, 25);
            this.ManualMergeTab.Margin = new System.Windows.Forms.Padding(4);
            this.ManualMergeTab.Name = "ManualMergeTab";
            this.ManualMergeTab.Padding = new System.Windows.Forms.Padding(4);
            this.ManualMergeTab.Size = new System.Drawing.Size(566, 467);
            this.ManualMergeTab.TabIndex = 1;
            this.ManualMergeTab.Text = "Merge Conflicts";
            this.ManualMergeTab.UseVisualStyleBackColor = true;
            // 
            // manualMergeGridView
            // 
            this.manualMergeGridView.AllowUserToAddRows = false;
            this.manualMergeGridView.AllowUserToDeleteRows = false;
            this.manualMergeGridView.AllowUserToOrderColumns = true;
            this.manualMergeGridView.AllowUserToResizeRows = false;
            this.manualMergeGridView.ColumnHeadersHeight = 29;
            this.manualMergeGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.manualMergeGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.manualMergeGridView.Location = new System.Drawing.Point(4, 4);
            this.manualMergeGridView.Margin = new System.Windows.Forms.Padding(4);
            this.manualMergeGridView.Name = "manualMergeGridView";
            this.manualMergeGridView.RowHeadersVisible = false;
            this.manualMergeGridView.RowHeadersWidth = 51;
            this.manualMergeGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.manualMergeGridView.Size = new System.Drawing.Size(558, 459);
            this.manualMergeGridView.TabIndex = 0;
            this.manualMergeGridView.VirtualMode = true;
            this.manualMergeGridView.DoubleClick += new System.EventHandler(this.DataGridView_DoubleClick);
            this.manualMergeGridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DataGridView_KeyPress);
            // 
            // NewTab
            // 
            this.NewTab.Controls.Add(this.newGridView);
            this.NewTab.Location = new System.Drawing.Point(4, 25);
            this.NewTab.Name = "NewTab";
            this.NewTab.Padding = new System.Windows.Forms.Padding(3);
            this.NewTab.Size = new System.Drawing.Size(566, 467);
            this.NewTab.TabIndex = 3;
            this.NewTab.Text = "New";
            this.NewTab.UseVisualStyleBackColor = true;
            // 
            // newGridView
            // 
            this.newGridView.AllowUserToAddRows = false;
            this.newGridView.AllowUserToDeleteRows = false;
            this.newGridView.AllowUserToOrderColumns = true;
            this.newGridView.AllowUserToResizeRows = false;
            this.newGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.newGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newGridView.Location = new System.Drawing.Point(3, 3);
            this.newGridView.Margin = new System.Windows.Forms.Padding(4);
            this.newGridView.MultiSelect = false;
            this.newGridView.Name = "newGridView";
            this.newGridView.RowHeadersVisible = false;
            this.newGridView.RowHeadersWidth = 51;
            this.newGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.newGridView.Size = new System.Drawing.Size(560, 461);
            this.newGridView.TabIndex = 1;
            this.newGridView.VirtualMode = true;
            this.newGridView.DoubleClick += new System.EventHandler(this.DataGridView_DoubleClick);
            this.newGridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DataGridView_KeyPress);
            // 
            // DifferecesTab
            // 
            this.DifferecesTab.Controls.Add(this.differenceGridView);
            this.DifferecesTab.Location = new System.Drawing.Point(4, 25);
            this.DifferecesTab.Margin = new System.Windows.Forms.Padding(4);
            this.DifferecesTab.Name = "DifferecesTab";
            this.DifferecesTab.Padding = new System.Windows.Forms.Padding(4);
            this.DifferecesTab.Size = new System.Drawing.Size(566, 467);
            this.DifferecesTab.TabIndex = 0;
            this.DifferecesTab.Text = "Changes";
            this.DifferecesTab.UseVisualStyleBackColor = true;
            // 
            // SimilarTab
            // 
            this.SimilarTab.Controls.Add(this.similarGridView);
            this.SimilarTab.Location = new System.Drawing.Point(4, 25);
            this.SimilarTab.Name = "SimilarTab";
            this.SimilarTab.Padding = new System.Windows.Forms.Padding(3);
            this.SimilarTab.Size = new System.Drawing.Size(566, 467);
            this.SimilarTab.TabIndex = 2;
            this.SimilarTab.Text = "Similar";
            this.SimilarTab.UseVisualStyleBackColor = true;
            // 
            // similarGridView
            // 
            this.similarGridView.AllowUserToAddRows = false;
            this.similarGridView.AllowUserToDeleteRows = false;
            this.similarGridView.AllowUserToOrderColumns = true;
            this.similarGridView.AllowUserToResizeRows = false;
            this.similarGridView.ColumnHeadersHeight = 29;
            this.similarGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.similarGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.similarGridView.Location = new System.Drawing.Point(3, 3);
            this.similarGridView.Margin = new System.Windows.Forms.Padding(4);
            this.similarGridView.Name = "similarGridView";
            this.similarGridView.RowHeadersVisible = false;
            this.similarGridView.RowHeadersWidth = 51;
            this.similarGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.similarGridView.Size = new System.Drawing.Size(560, 461);
            this.similarGridView.TabIndex = 1;
            this.similarGridView.VirtualMode = true;
            this.similarGridView.DoubleClick += new System.EventHandler(this.DataGridView_DoubleClick);
            this.similarGridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DataGridView_KeyPress);
            // 
            // DeletedTab
            // 
            this.DeletedTab.Controls.Add(this.deletedGridView);
            this.DeletedTab.Location = new System.Drawing.Point(4, 25);
            this.DeletedTab.Name = "DeletedTab";
            this.DeletedTab.Padding = new System.Windows.Forms.Padding(3);
            this.DeletedTab.Size = new System.Drawing.Size(566, 467);
            this.DeletedTab.TabIndex = 4;
            this.DeletedTab.Text = "Deleted";
            this.DeletedTab.UseVisualStyleBackColor = true;
            // 
            // deletedGridView
            // 
            this.deletedGridView.AllowUserToAddRows = false;
            this.deletedGridView.AllowUserToDeleteRows = false;
            this.deletedGridView.AllowUserToOrderColumns = true;
            this.deletedGridView.AllowUserToResizeRows = false;
            this.deletedGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.deletedGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deletedGridView.Location = new System.Drawing.Point(3, 3);
            this.deletedGridView.Margin = new System.Windows.Forms.Padding(4);
            this.deletedGridView.MultiSelect = false;
            this.deletedGridView.Name = "deletedGridView";
            this.deletedGridView.RowHeadersVisible = false;
            this.deletedGridView.RowHeadersWidth = 51;
            this.deletedGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.deletedGridView.Size = new System.Drawing.Size(560, 461);
            this.deletedGridView.TabIndex = 2;
            this.deletedGridView.VirtualMode = true;
            this.deletedGridView.DoubleClick += new System.EventHandler(this.DataGridView_DoubleClick);
            this.deletedGridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DataGridView_KeyPress);
            // 
            // mergeButton
            // 
            this.mergeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mergeButton.Enabled = false;
            this.mergeButton.Location = new System.Drawing.Point(781, 11);
            this.mergeButton.Margin = new System.Windows.Forms.Padding(4);
            this.mergeButton.Name = "mergeButton";
            this.mergeButton.Size = new System.Drawing.Size(100, 28);
            this.mergeButton.TabIndex = 4;
            this.mergeButton.Text = "Merge ...";
            this.mergeButton.UseVisualStyleBackColor = true;
            this.mergeButton.Click += new System.EventHandler(this.MergeButton_Click);
            // 
            // compareButton
            // 
            this.compareButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.compareButton.Location = new System.Drawing.Point(673, 11);
            this.compareButton.Margin = new System.Windows.Forms.Padding(4);
            this.compareButton.Name = "compareButton";
            this.compareButton.Size = new System.Drawing.Size(100, 28);
            this.compareButton.TabIndex = 5;
            this.compareButton.Text = "Compare";
            this.compareButton.UseVisualStyleBackColor = true;
            this.compareButton.Click += new System.EventHandler(this.CompareButton_Click);
            // 
            // MergeResultForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(899, 591);
            this.Controls.Add(this.compareButton);
            this.Controls.Add(this.mergeButton);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.mainProgressBar);
            this.Controls.Add(this.statusLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "MergeResultForm";
            this.Text = "SQL Script Merge";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MergeResultForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.folderList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.differenceGridView)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.ManualMergeTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.manualMergeGridView)).EndInit();
            this.NewTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.newGridView)).EndInit();
            this.DifferecesTab.ResumeLayout(false);
            this.SimilarTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.similarGridView)).EndInit();
            this.DeletedTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.deletedGridView)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridView folderList;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.DataGridView differenceGridView;
        private System.Windows.Forms.ProgressBar mainProgressBar;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage DifferecesTab;
        private System.Windows.Forms.TabPage ManualMergeTab;
        private System.Windows.Forms.DataGridView manualMergeGridView;
        private System.Windows.Forms.Button mergeButton;
        private System.Windows.Forms.Button compareButton;
        private System.Windows.Forms.TabPage SimilarTab;
        private System.Windows.Forms.DataGridView similarGridView;
        private System.Windows.Forms.TabPage NewTab;
        private System.Windows.Forms.DataGridView newGridView;
        private System.Windows.Forms.TabPage DeletedTab;
        private System.Windows.Forms.DataGridView deletedGridView;
    }
}
