namespace CyroRio.UI
{
    partial class MyControlPalette
    { 
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyControlPalette));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSplitButton_start = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripMenuItem_checklayers = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkfeatures = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkblocks = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_contours = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkcontours = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkcontoursintersections = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkcontourswithothers = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_stations = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkstations = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkstationswithcontours = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_heightpoints = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkheightpoints = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkpointswithfeatures = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checkcadastre = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_checksheets = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSplitButton_run = new System.Windows.Forms.ToolStripSplitButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dataGridView_featlist = new System.Windows.Forms.DataGridView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_importlist = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_exportlist = new System.Windows.Forms.ToolStripButton();
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButton_filter = new System.Windows.Forms.ToolStripDropDownButton();
            this.dataSet_standard = new System.Data.DataSet();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_fix = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_fixall = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ignore = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_remove = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_featlist)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStrip4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet_standard)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButton_start,
            this.toolStripSplitButton_run});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripSplitButton_start
            // 
            resources.ApplyResources(this.toolStripSplitButton_start, "toolStripSplitButton_start");
            this.toolStripSplitButton_start.DropDownButtonWidth = 30;
            this.toolStripSplitButton_start.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_checklayers,
            this.toolStripMenuItem_checkfeatures,
            this.toolStripMenuItem_checkblocks,
            this.toolStripMenuItem_contours,
            this.toolStripMenuItem_stations,
            this.toolStripMenuItem_heightpoints,
            this.toolStripMenuItem_checkcadastre,
            this.toolStripMenuItem_checksheets});
            this.toolStripSplitButton_start.Image = global::CyroRio.Properties.Resources.Control2_32;
            this.toolStripSplitButton_start.Name = "toolStripSplitButton_start";
            this.toolStripSplitButton_start.ButtonClick += new System.EventHandler(this.toolStripSplitButton_start_ButtonClick);
            this.toolStripSplitButton_start.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripSplitButton_start_DropDownItemClicked);
            // 
            // toolStripMenuItem_checklayers
            // 
            resources.ApplyResources(this.toolStripMenuItem_checklayers, "toolStripMenuItem_checklayers");
            this.toolStripMenuItem_checklayers.Name = "toolStripMenuItem_checklayers";
            this.toolStripMenuItem_checklayers.Click += new System.EventHandler(this.toolStripMenuItem_checklayers_Click);
            // 
            // toolStripMenuItem_checkfeatures
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkfeatures, "toolStripMenuItem_checkfeatures");
            this.toolStripMenuItem_checkfeatures.Name = "toolStripMenuItem_checkfeatures";
            this.toolStripMenuItem_checkfeatures.Click += new System.EventHandler(this.toolStripMenuItem_checkfeatures_Click);
            // 
            // toolStripMenuItem_checkblocks
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkblocks, "toolStripMenuItem_checkblocks");
            this.toolStripMenuItem_checkblocks.Name = "toolStripMenuItem_checkblocks";
            this.toolStripMenuItem_checkblocks.Click += new System.EventHandler(this.toolStripMenuItem_checkblocks_Click);
            // 
            // toolStripMenuItem_contours
            // 
            resources.ApplyResources(this.toolStripMenuItem_contours, "toolStripMenuItem_contours");
            this.toolStripMenuItem_contours.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_checkcontours,
            this.toolStripMenuItem_checkcontoursintersections,
            this.toolStripMenuItem_checkcontourswithothers});
            this.toolStripMenuItem_contours.Name = "toolStripMenuItem_contours";
            // 
            // toolStripMenuItem_checkcontours
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkcontours, "toolStripMenuItem_checkcontours");
            this.toolStripMenuItem_checkcontours.Name = "toolStripMenuItem_checkcontours";
            this.toolStripMenuItem_checkcontours.Click += new System.EventHandler(this.toolStripMenuItem_checkcontours_Click);
            // 
            // toolStripMenuItem_checkcontoursintersections
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkcontoursintersections, "toolStripMenuItem_checkcontoursintersections");
            this.toolStripMenuItem_checkcontoursintersections.Name = "toolStripMenuItem_checkcontoursintersections";
            this.toolStripMenuItem_checkcontoursintersections.Click += new System.EventHandler(this.toolStripMenuItem_checkcontoursintersections_Click);
            // 
            // toolStripMenuItem_checkcontourswithothers
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkcontourswithothers, "toolStripMenuItem_checkcontourswithothers");
            this.toolStripMenuItem_checkcontourswithothers.Name = "toolStripMenuItem_checkcontourswithothers";
            // 
            // toolStripMenuItem_stations
            // 
            resources.ApplyResources(this.toolStripMenuItem_stations, "toolStripMenuItem_stations");
            this.toolStripMenuItem_stations.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_checkstations,
            this.toolStripMenuItem_checkstationswithcontours});
            this.toolStripMenuItem_stations.Name = "toolStripMenuItem_stations";
            // 
            // toolStripMenuItem_checkstations
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkstations, "toolStripMenuItem_checkstations");
            this.toolStripMenuItem_checkstations.Name = "toolStripMenuItem_checkstations";
            this.toolStripMenuItem_checkstations.Click += new System.EventHandler(this.toolStripMenuItem_checkstations_Click);
            // 
            // toolStripMenuItem_checkstationswithcontours
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkstationswithcontours, "toolStripMenuItem_checkstationswithcontours");
            this.toolStripMenuItem_checkstationswithcontours.Name = "toolStripMenuItem_checkstationswithcontours";
            this.toolStripMenuItem_checkstationswithcontours.Click += new System.EventHandler(this.toolStripMenuItem_checkstationswithcontours_Click);
            // 
            // toolStripMenuItem_heightpoints
            // 
            resources.ApplyResources(this.toolStripMenuItem_heightpoints, "toolStripMenuItem_heightpoints");
            this.toolStripMenuItem_heightpoints.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_checkheightpoints,
            this.toolStripMenuItem_checkpointswithfeatures});
            this.toolStripMenuItem_heightpoints.Name = "toolStripMenuItem_heightpoints";
            // 
            // toolStripMenuItem_checkheightpoints
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkheightpoints, "toolStripMenuItem_checkheightpoints");
            this.toolStripMenuItem_checkheightpoints.Name = "toolStripMenuItem_checkheightpoints";
            this.toolStripMenuItem_checkheightpoints.Click += new System.EventHandler(this.toolStripMenuItem_checkheightpoints_Click);
            // 
            // toolStripMenuItem_checkpointswithfeatures
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkpointswithfeatures, "toolStripMenuItem_checkpointswithfeatures");
            this.toolStripMenuItem_checkpointswithfeatures.Name = "toolStripMenuItem_checkpointswithfeatures";
            this.toolStripMenuItem_checkpointswithfeatures.Click += new System.EventHandler(this.toolStripMenuItem_checkpointswithfeatures_Click);
            // 
            // toolStripMenuItem_checkcadastre
            // 
            resources.ApplyResources(this.toolStripMenuItem_checkcadastre, "toolStripMenuItem_checkcadastre");
            this.toolStripMenuItem_checkcadastre.Name = "toolStripMenuItem_checkcadastre";
            this.toolStripMenuItem_checkcadastre.Click += new System.EventHandler(this.toolStripMenuItem_checkcadastre_Click);
            // 
            // toolStripMenuItem_checksheets
            // 
            resources.ApplyResources(this.toolStripMenuItem_checksheets, "toolStripMenuItem_checksheets");
            this.toolStripMenuItem_checksheets.Name = "toolStripMenuItem_checksheets";
            this.toolStripMenuItem_checksheets.Click += new System.EventHandler(this.toolStripMenuItem_checksheets_Click);
            // 
            // toolStripSplitButton_run
            // 
            resources.ApplyResources(this.toolStripSplitButton_run, "toolStripSplitButton_run");
            this.toolStripSplitButton_run.DropDownButtonWidth = 25;
            this.toolStripSplitButton_run.Image = global::CyroRio.Properties.Resources.Control2_32;
            this.toolStripSplitButton_run.Name = "toolStripSplitButton_run";
            this.toolStripSplitButton_run.ButtonClick += new System.EventHandler(this.toolStripSplitButton_run_ButtonClick);
            this.toolStripSplitButton_run.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripSplitButton_run_DropDownItemClicked);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Name = "panel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.dataGridView_featlist);
            this.groupBox1.Controls.Add(this.tableLayoutPanel2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // dataGridView_featlist
            // 
            resources.ApplyResources(this.dataGridView_featlist, "dataGridView_featlist");
            this.dataGridView_featlist.AllowUserToAddRows = false;
            this.dataGridView_featlist.AllowUserToDeleteRows = false;
            this.dataGridView_featlist.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.dataGridView_featlist.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView_featlist.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView_featlist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 9F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightSkyBlue;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView_featlist.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView_featlist.MultiSelect = false;
            this.dataGridView_featlist.Name = "dataGridView_featlist";
            this.dataGridView_featlist.ReadOnly = true;
            this.dataGridView_featlist.RowHeadersVisible = false;
            this.dataGridView_featlist.RowTemplate.Height = 30;
            this.dataGridView_featlist.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_featlist.DataSourceChanged += new System.EventHandler(this.dataGridView_featlist_DataSourceChanged);
            this.dataGridView_featlist.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_featlist_CellMouseClick);
            this.dataGridView_featlist.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_featlist_CellMouseDoubleClick);
            this.dataGridView_featlist.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_featlist_CellMouseEnter);
            this.dataGridView_featlist.SelectionChanged += new System.EventHandler(this.dataGridView_featlist_SelectionChanged);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.toolStrip2, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.toolStrip4, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // toolStrip2
            // 
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_importlist,
            this.toolStripButton_exportlist});
            this.toolStrip2.Name = "toolStrip2";
            // 
            // toolStripButton_importlist
            // 
            resources.ApplyResources(this.toolStripButton_importlist, "toolStripButton_importlist");
            this.toolStripButton_importlist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_importlist.Image = global::CyroRio.Properties.Resources.Import_24;
            this.toolStripButton_importlist.Name = "toolStripButton_importlist";
            this.toolStripButton_importlist.Click += new System.EventHandler(this.toolStripButton_importlist_Click);
            // 
            // toolStripButton_exportlist
            // 
            resources.ApplyResources(this.toolStripButton_exportlist, "toolStripButton_exportlist");
            this.toolStripButton_exportlist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_exportlist.Image = global::CyroRio.Properties.Resources.Export_24;
            this.toolStripButton_exportlist.Name = "toolStripButton_exportlist";
            this.toolStripButton_exportlist.Click += new System.EventHandler(this.toolStripButton_exportlist_Click);
            // 
            // toolStrip4
            // 
            resources.ApplyResources(this.toolStrip4, "toolStrip4");
            this.toolStrip4.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip4.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton_filter});
            this.toolStrip4.Name = "toolStrip4";
            // 
            // toolStripDropDownButton_filter
            // 
            resources.ApplyResources(this.toolStripDropDownButton_filter, "toolStripDropDownButton_filter");
            this.toolStripDropDownButton_filter.Image = global::CyroRio.Properties.Resources.filter_16;
            this.toolStripDropDownButton_filter.Name = "toolStripDropDownButton_filter";
            this.toolStripDropDownButton_filter.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButton_filter_DropDownItemClicked);
            // 
            // dataSet_standard
            // 
            this.dataSet_standard.DataSetName = "NewDataSet";
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_fix,
            this.toolStripMenuItem_fixall,
            this.toolStripMenuItem_ignore,
            this.toolStripMenuItem_remove});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // toolStripMenuItem_fix
            // 
            resources.ApplyResources(this.toolStripMenuItem_fix, "toolStripMenuItem_fix");
            this.toolStripMenuItem_fix.Image = global::CyroRio.Properties.Resources.Fix_16;
            this.toolStripMenuItem_fix.Name = "toolStripMenuItem_fix";
            this.toolStripMenuItem_fix.Click += new System.EventHandler(this.toolStripMenuItem_fix_Click);
            // 
            // toolStripMenuItem_fixall
            // 
            resources.ApplyResources(this.toolStripMenuItem_fixall, "toolStripMenuItem_fixall");
            this.toolStripMenuItem_fixall.Image = global::CyroRio.Properties.Resources.FixAll_16;
            this.toolStripMenuItem_fixall.Name = "toolStripMenuItem_fixall";
            this.toolStripMenuItem_fixall.Click += new System.EventHandler(this.toolStripMenuItem_fixall_Click);
            // 
            // toolStripMenuItem_ignore
            // 
            resources.ApplyResources(this.toolStripMenuItem_ignore, "toolStripMenuItem_ignore");
            this.toolStripMenuItem_ignore.Image = global::CyroRio.Properties.Resources.Ignore_16;
            this.toolStripMenuItem_ignore.Name = "toolStripMenuItem_ignore";
            this.toolStripMenuItem_ignore.Click += new System.EventHandler(this.toolStripMenuItem_ignore_Click);
            // 
            // toolStripMenuItem_remove
            // 
            resources.ApplyResources(this.toolStripMenuItem_remove, "toolStripMenuItem_remove");
            this.toolStripMenuItem_remove.Image = global::CyroRio.Properties.Resources.Delete_16;
            this.toolStripMenuItem_remove.Name = "toolStripMenuItem_remove";
            this.toolStripMenuItem_remove.Click += new System.EventHandler(this.toolStripMenuItem_remove_Click);
            // 
            // MyControlPalette
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MyControlPalette";
            this.Load += new System.EventHandler(this.MyControlPalette_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_featlist)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet_standard)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Data.DataSet dataSet_standard;
        private System.Windows.Forms.DataGridView dataGridView_featlist;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_remove;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_fix;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ignore;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton_run;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButton_importlist;
        private System.Windows.Forms.ToolStripButton toolStripButton_exportlist;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStrip toolStrip4;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton_filter;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_fixall;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton_start;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checklayers;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkfeatures;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_contours;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkcontours;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkcontoursintersections;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkcontourswithothers;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_stations;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkstations;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkstationswithcontours;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_heightpoints;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkheightpoints;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkpointswithfeatures;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkcadastre;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checksheets;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_checkblocks;

    }
}
