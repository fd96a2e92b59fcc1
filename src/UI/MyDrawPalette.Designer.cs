namespace CyroRio.UI
{
    partial class MyDrawPalette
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyDrawPalette));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridView_search = new System.Windows.Forms.DataGridView();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBox_filter = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButton_favorites = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_searchfrommap = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButton_line = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_block = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_hatch = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_text = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButton_scale = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem_scale100 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_scale200 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_scale500 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_scale1000 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_scale2000 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_scale5000 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_customscale = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox_category = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.button_info = new System.Windows.Forms.Button();
            this.button_convert = new System.Windows.Forms.Button();
            this.button_draw = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dataGridView_featlist = new System.Windows.Forms.DataGridView();
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripDropDownButton_station = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem_basic = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_main = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_auxilary = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton_spotheight = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem_spotheightfromfile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_pointtospottext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_hidespots = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton_majorcontourlabel = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_traceboundary = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_index = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_direction = new System.Windows.Forms.ToolStripButton();
            this.label1 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel_feature = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.dataSet_standard = new System.Data.DataSet();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_search)).BeginInit();
            this.toolStrip2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_featlist)).BeginInit();
            this.toolStrip4.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet_standard)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.dataGridView_search, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.toolStrip2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.toolStrip1, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.toolStrip3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.statusStrip1, 0, 7);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 8;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(632, 598);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // dataGridView_search
            // 
            this.dataGridView_search.AllowUserToAddRows = false;
            this.dataGridView_search.AllowUserToDeleteRows = false;
            this.dataGridView_search.AllowUserToResizeColumns = false;
            this.dataGridView_search.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.dataGridView_search.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView_search.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_search.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 9F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightSkyBlue;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView_search.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView_search.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_search.Location = new System.Drawing.Point(0, 100);
            this.dataGridView_search.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.dataGridView_search.MultiSelect = false;
            this.dataGridView_search.Name = "dataGridView_search";
            this.dataGridView_search.ReadOnly = true;
            this.dataGridView_search.RowHeadersVisible = false;
            this.dataGridView_search.RowHeadersWidth = 51;
            this.dataGridView_search.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_search.Size = new System.Drawing.Size(632, 98);
            this.dataGridView_search.TabIndex = 3;
            this.dataGridView_search.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_search_CellMouseClick);
            this.dataGridView_search.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_search_CellMouseDoubleClick);
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel4,
            this.toolStripTextBox_filter,
            this.toolStripButton_favorites,
            this.toolStripButton_searchfrommap});
            this.toolStrip2.Location = new System.Drawing.Point(0, 68);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(632, 28);
            this.toolStrip2.TabIndex = 8;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripLabel4
            // 
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabel4.Size = new System.Drawing.Size(49, 25);
            this.toolStripLabel4.Text = "جستجو";
            // 
            // toolStripTextBox_filter
            // 
            this.toolStripTextBox_filter.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.toolStripTextBox_filter.Name = "toolStripTextBox_filter";
            this.toolStripTextBox_filter.Size = new System.Drawing.Size(175, 28);
            this.toolStripTextBox_filter.TextChanged += new System.EventHandler(this.toolStripTextBox_filter_TextChanged);
            // 
            // toolStripButton_favorites
            // 
            this.toolStripButton_favorites.CheckOnClick = true;
            this.toolStripButton_favorites.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_favorites.Image = global::CyroRio.Properties.Resources.Favorite_16;
            this.toolStripButton_favorites.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_favorites.Name = "toolStripButton_favorites";
            this.toolStripButton_favorites.Size = new System.Drawing.Size(25, 25);
            this.toolStripButton_favorites.Text = "فقط علاقه مندی ها";
            this.toolStripButton_favorites.ToolTipText = "فقط نمایش لیست علاقه مندی ها";
            this.toolStripButton_favorites.CheckedChanged += new System.EventHandler(this.toolStripButton_favorites_CheckedChanged);
            this.toolStripButton_favorites.Click += new System.EventHandler(this.toolStripButton_favorites_Click);
            // 
            // toolStripButton_searchfrommap
            // 
            this.toolStripButton_searchfrommap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_searchfrommap.Image = global::CyroRio.Properties.Resources.Locate_16;
            this.toolStripButton_searchfrommap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_searchfrommap.Name = "toolStripButton_searchfrommap";
            this.toolStripButton_searchfrommap.Size = new System.Drawing.Size(25, 25);
            this.toolStripButton_searchfrommap.Text = "جستجوی عارضه از نقشه";
            this.toolStripButton_searchfrommap.Click += new System.EventHandler(this.toolStripButton_searchfrommap_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.toolStripButton_line,
            this.toolStripButton_block,
            this.toolStripButton_hatch,
            this.toolStripButton_text,
            this.toolStripSeparator1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 32);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.toolStrip1.Size = new System.Drawing.Size(632, 36);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Font = new System.Drawing.Font("Tahoma", 9F);
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(71, 28);
            this.toolStripLabel2.Text = "نوع عارضه:";
            // 
            // toolStripButton_line
            // 
            this.toolStripButton_line.Checked = true;
            this.toolStripButton_line.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton_line.Image = global::CyroRio.Properties.Resources.Polyline_16;
            this.toolStripButton_line.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_line.Name = "toolStripButton_line";
            this.toolStripButton_line.Size = new System.Drawing.Size(53, 28);
            this.toolStripButton_line.Text = "خط";
            this.toolStripButton_line.Click += new System.EventHandler(this.toolStripButton_line_Click);
            // 
            // toolStripButton_block
            // 
            this.toolStripButton_block.Image = global::CyroRio.Properties.Resources.Symbol_16;
            this.toolStripButton_block.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_block.Name = "toolStripButton_block";
            this.toolStripButton_block.Size = new System.Drawing.Size(57, 28);
            this.toolStripButton_block.Text = "نماد";
            this.toolStripButton_block.Click += new System.EventHandler(this.toolStripButton_block_Click);
            // 
            // toolStripButton_hatch
            // 
            this.toolStripButton_hatch.Image = global::CyroRio.Properties.Resources.Hatch_16;
            this.toolStripButton_hatch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_hatch.Name = "toolStripButton_hatch";
            this.toolStripButton_hatch.Size = new System.Drawing.Size(71, 28);
            this.toolStripButton_hatch.Text = "هاشور";
            this.toolStripButton_hatch.Click += new System.EventHandler(this.toolStripButton_hatch_Click);
            // 
            // toolStripButton_text
            // 
            this.toolStripButton_text.Image = global::CyroRio.Properties.Resources.Text_16;
            this.toolStripButton_text.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_text.Name = "toolStripButton_text";
            this.toolStripButton_text.Size = new System.Drawing.Size(55, 28);
            this.toolStripButton_text.Text = "متن";
            this.toolStripButton_text.Click += new System.EventHandler(this.toolStripButton_text_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStrip3
            // 
            this.toolStrip3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip3.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton_scale,
            this.toolStripSeparator2,
            this.toolStripLabel1,
            this.toolStripComboBox_category,
            this.toolStripSeparator3});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(632, 28);
            this.toolStrip3.TabIndex = 9;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // toolStripDropDownButton_scale
            // 
            this.toolStripDropDownButton_scale.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_scale100,
            this.toolStripMenuItem_scale200,
            this.toolStripMenuItem_scale500,
            this.toolStripMenuItem_scale1000,
            this.toolStripMenuItem_scale2000,
            this.toolStripMenuItem_scale5000,
            this.toolStripMenuItem_customscale});
            this.toolStripDropDownButton_scale.Image = global::CyroRio.Properties.Resources.Scale_16;
            this.toolStripDropDownButton_scale.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton_scale.Name = "toolStripDropDownButton_scale";
            this.toolStripDropDownButton_scale.Size = new System.Drawing.Size(83, 25);
            this.toolStripDropDownButton_scale.Text = "مقیاس";
            this.toolStripDropDownButton_scale.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButton_scale_DropDownItemClicked);
            // 
            // toolStripMenuItem_scale100
            // 
            this.toolStripMenuItem_scale100.Checked = true;
            this.toolStripMenuItem_scale100.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItem_scale100.Name = "toolStripMenuItem_scale100";
            this.toolStripMenuItem_scale100.Size = new System.Drawing.Size(166, 24);
            this.toolStripMenuItem_scale100.Tag = "100";
            this.toolStripMenuItem_scale100.Text = "1:100";
            // 
            // toolStripMenuItem_scale200
            // 
            this.toolStripMenuItem_scale200.Name = "toolStripMenuItem_scale200";
            this.toolStripMenuItem_scale200.Size = new System.Drawing.Size(166, 24);
            this.toolStripMenuItem_scale200.Tag = "200";
            this.toolStripMenuItem_scale200.Text = "1:200";
            // 
            // toolStripMenuItem_scale500
            // 
            this.toolStripMenuItem_scale500.Name = "toolStripMenuItem_scale500";
            this.toolStripMenuItem_scale500.Size = new System.Drawing.Size(166, 24);
            this.toolStripMenuItem_scale500.Tag = "500";
            this.toolStripMenuItem_scale500.Text = "1:500";
            // 
            // toolStripMenuItem_scale1000
            // 
            this.toolStripMenuItem_scale1000.Name = "toolStripMenuItem_scale1000";
            this.toolStripMenuItem_scale1000.Size = new System.Drawing.Size(166, 24);
            this.toolStripMenuItem_scale1000.Tag = "1000";
            this.toolStripMenuItem_scale1000.Text = "1:1000";
            // 
            // toolStripMenuItem_scale2000
            // 
            this.toolStripMenuItem_scale2000.Name = "toolStripMenuItem_scale2000";
            this.toolStripMenuItem_scale2000.Size = new System.Drawing.Size(166, 24);
            this.toolStripMenuItem_scale2000.Tag = "2000";
            this.toolStripMenuItem_scale2000.Text = "1:2000";
            // 
            // toolStripMenuItem_scale5000
            // 
            this.toolStripMenuItem_scale5000.Name = "toolStripMenuItem_scale5000";
            this.toolStripMenuItem_scale5000.Size = new System.Drawing.Size(166, 24);
            this.toolStripMenuItem_scale5000.Tag = "5000";
            this.toolStripMenuItem_scale5000.Text = "1:5000";
            // 
            // toolStripMenuItem_customscale
            // 
            this.toolStripMenuItem_customscale.Name = "toolStripMenuItem_customscale";
            this.toolStripMenuItem_customscale.Size = new System.Drawing.Size(166, 24);
            this.toolStripMenuItem_customscale.Tag = "1000";
            this.toolStripMenuItem_customscale.Text = "مقیاس دلخواه";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(75, 25);
            this.toolStripLabel1.Text = "دسته بندی:";
            // 
            // toolStripComboBox_category
            // 
            this.toolStripComboBox_category.Name = "toolStripComboBox_category";
            this.toolStripComboBox_category.Size = new System.Drawing.Size(114, 28);
            this.toolStripComboBox_category.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_category_SelectedIndexChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 28);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.button_info, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.button_convert, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.button_draw, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 474);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(626, 43);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // button_info
            // 
            this.button_info.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button_info.Image = global::CyroRio.Properties.Resources.Info_16;
            this.button_info.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_info.Location = new System.Drawing.Point(3, 3);
            this.button_info.Name = "button_info";
            this.button_info.Size = new System.Drawing.Size(204, 37);
            this.button_info.TabIndex = 2;
            this.button_info.Text = "اطلاعات";
            this.button_info.UseVisualStyleBackColor = true;
            this.button_info.Click += new System.EventHandler(this.button_info_Click);
            // 
            // button_convert
            // 
            this.button_convert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button_convert.Image = global::CyroRio.Properties.Resources.Refresh_16;
            this.button_convert.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_convert.Location = new System.Drawing.Point(213, 3);
            this.button_convert.Name = "button_convert";
            this.button_convert.Size = new System.Drawing.Size(202, 37);
            this.button_convert.TabIndex = 1;
            this.button_convert.Text = "تبدیل";
            this.button_convert.UseVisualStyleBackColor = true;
            this.button_convert.Click += new System.EventHandler(this.button_convert_Click);
            // 
            // button_draw
            // 
            this.button_draw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button_draw.Image = global::CyroRio.Properties.Resources.Draw1_16;
            this.button_draw.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_draw.Location = new System.Drawing.Point(421, 3);
            this.button_draw.Name = "button_draw";
            this.button_draw.Size = new System.Drawing.Size(202, 37);
            this.button_draw.TabIndex = 0;
            this.button_draw.Text = "ترسیم";
            this.button_draw.UseVisualStyleBackColor = true;
            this.button_draw.Click += new System.EventHandler(this.button_draw_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dataGridView_featlist);
            this.panel1.Controls.Add(this.toolStrip4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 200);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(632, 271);
            this.panel1.TabIndex = 12;
            // 
            // dataGridView_featlist
            // 
            this.dataGridView_featlist.AllowUserToAddRows = false;
            this.dataGridView_featlist.AllowUserToDeleteRows = false;
            this.dataGridView_featlist.AllowUserToResizeColumns = false;
            this.dataGridView_featlist.AllowUserToResizeRows = false;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.dataGridView_featlist.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView_featlist.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_featlist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Tahoma", 9F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.LightSkyBlue;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView_featlist.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridView_featlist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_featlist.Location = new System.Drawing.Point(0, 0);
            this.dataGridView_featlist.MultiSelect = false;
            this.dataGridView_featlist.Name = "dataGridView_featlist";
            this.dataGridView_featlist.ReadOnly = true;
            this.dataGridView_featlist.RowHeadersVisible = false;
            this.dataGridView_featlist.RowHeadersWidth = 51;
            this.dataGridView_featlist.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_featlist.Size = new System.Drawing.Size(632, 271);
            this.dataGridView_featlist.TabIndex = 3;
            this.dataGridView_featlist.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_featlist_CellFormatting);
            this.dataGridView_featlist.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_featlist_CellMouseClick);
            this.dataGridView_featlist.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_featlist_CellMouseDoubleClick);
            // 
            // toolStrip4
            // 
            this.toolStrip4.Dock = System.Windows.Forms.DockStyle.Right;
            this.toolStrip4.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip4.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel3,
            this.toolStripDropDownButton_station,
            this.toolStripDropDownButton_spotheight,
            this.toolStripButton_majorcontourlabel,
            this.toolStripButton_traceboundary,
            this.toolStripButton_index,
            this.toolStripButton_direction});
            this.toolStrip4.Location = new System.Drawing.Point(592, 0);
            this.toolStrip4.Name = "toolStrip4";
            this.toolStrip4.Size = new System.Drawing.Size(40, 367);
            this.toolStrip4.TabIndex = 4;
            this.toolStrip4.Text = "toolStrip4";
            this.toolStrip4.Visible = false;
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Font = new System.Drawing.Font("Tahoma", 9F);
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(23, 102);
            this.toolStripLabel3.Text = "ابزارهای ترسیم:";
            this.toolStripLabel3.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
            // 
            // toolStripDropDownButton_station
            // 
            this.toolStripDropDownButton_station.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton_station.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_basic,
            this.toolStripMenuItem_main,
            this.toolStripMenuItem_auxilary});
            this.toolStripDropDownButton_station.Image = global::CyroRio.Properties.Resources.STN_Basic_1_16;
            this.toolStripDropDownButton_station.ImageTransparentColor = System.Drawing.Color.Black;
            this.toolStripDropDownButton_station.Name = "toolStripDropDownButton_station";
            this.toolStripDropDownButton_station.ShowDropDownArrow = false;
            this.toolStripDropDownButton_station.Size = new System.Drawing.Size(23, 24);
            this.toolStripDropDownButton_station.Text = "ایستگاه";
            this.toolStripDropDownButton_station.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButton_station_DropDownItemClicked);
            // 
            // toolStripMenuItem_basic
            // 
            this.toolStripMenuItem_basic.Image = global::CyroRio.Properties.Resources.STN_Basic_1_16;
            this.toolStripMenuItem_basic.Name = "toolStripMenuItem_basic";
            this.toolStripMenuItem_basic.Size = new System.Drawing.Size(127, 26);
            this.toolStripMenuItem_basic.Tag = "Basic";
            this.toolStripMenuItem_basic.Text = "ماندگار";
            // 
            // toolStripMenuItem_main
            // 
            this.toolStripMenuItem_main.Image = global::CyroRio.Properties.Resources.STN_Main_16;
            this.toolStripMenuItem_main.Name = "toolStripMenuItem_main";
            this.toolStripMenuItem_main.Size = new System.Drawing.Size(127, 26);
            this.toolStripMenuItem_main.Tag = "Main";
            this.toolStripMenuItem_main.Text = "اصلی";
            // 
            // toolStripMenuItem_auxilary
            // 
            this.toolStripMenuItem_auxilary.Image = global::CyroRio.Properties.Resources.STN_Auxilary_16;
            this.toolStripMenuItem_auxilary.Name = "toolStripMenuItem_auxilary";
            this.toolStripMenuItem_auxilary.Size = new System.Drawing.Size(127, 26);
            this.toolStripMenuItem_auxilary.Tag = "Auxilary";
            this.toolStripMenuItem_auxilary.Text = "فرعی";
            // 
            // toolStripDropDownButton_spotheight
            // 
            this.toolStripDropDownButton_spotheight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton_spotheight.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_spotheightfromfile,
            this.toolStripMenuItem_pointtospottext,
            this.toolStripSeparator4,
            this.toolStripMenuItem_hidespots});
            this.toolStripDropDownButton_spotheight.Image = global::CyroRio.Properties.Resources.Spot2_16;
            this.toolStripDropDownButton_spotheight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton_spotheight.Name = "toolStripDropDownButton_spotheight";
            this.toolStripDropDownButton_spotheight.ShowDropDownArrow = false;
            this.toolStripDropDownButton_spotheight.Size = new System.Drawing.Size(23, 24);
            this.toolStripDropDownButton_spotheight.Text = "نقاط ارتفاعی";
            this.toolStripDropDownButton_spotheight.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButton_spotheight_DropDownItemClicked);
            // 
            // toolStripMenuItem_spotheightfromfile
            // 
            this.toolStripMenuItem_spotheightfromfile.Name = "toolStripMenuItem_spotheightfromfile";
            this.toolStripMenuItem_spotheightfromfile.Size = new System.Drawing.Size(256, 24);
            this.toolStripMenuItem_spotheightfromfile.Tag = "0";
            this.toolStripMenuItem_spotheightfromfile.Text = "ترسیم نقاط ارتفاعی از فایل ...";
            // 
            // toolStripMenuItem_pointtospottext
            // 
            this.toolStripMenuItem_pointtospottext.Name = "toolStripMenuItem_pointtospottext";
            this.toolStripMenuItem_pointtospottext.Size = new System.Drawing.Size(256, 24);
            this.toolStripMenuItem_pointtospottext.Tag = "1";
            this.toolStripMenuItem_pointtospottext.Text = "تبدیل نفاط ارتفاعی به متن";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(253, 6);
            // 
            // toolStripMenuItem_hidespots
            // 
            this.toolStripMenuItem_hidespots.Name = "toolStripMenuItem_hidespots";
            this.toolStripMenuItem_hidespots.Size = new System.Drawing.Size(256, 24);
            this.toolStripMenuItem_hidespots.Tag = "2";
            this.toolStripMenuItem_hidespots.Text = "کاهش تراکم نقاط ارتفاعی";
            // 
            // toolStripButton_majorcontourlabel
            // 
            this.toolStripButton_majorcontourlabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_majorcontourlabel.Image = global::CyroRio.Properties.Resources.Label_16;
            this.toolStripButton_majorcontourlabel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_majorcontourlabel.Name = "toolStripButton_majorcontourlabel";
            this.toolStripButton_majorcontourlabel.Size = new System.Drawing.Size(23, 24);
            this.toolStripButton_majorcontourlabel.Text = "ترسیم برچسب منجنی میزان اصلی";
            this.toolStripButton_majorcontourlabel.Click += new System.EventHandler(this.toolStripButton_majorcontourlabel_Click);
            // 
            // toolStripButton_traceboundary
            // 
            this.toolStripButton_traceboundary.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_traceboundary.Image = global::CyroRio.Properties.Resources.Boundary_16_01;
            this.toolStripButton_traceboundary.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_traceboundary.Name = "toolStripButton_traceboundary";
            this.toolStripButton_traceboundary.Size = new System.Drawing.Size(23, 24);
            this.toolStripButton_traceboundary.Text = "ترسیم محدوده پروژه";
            this.toolStripButton_traceboundary.Click += new System.EventHandler(this.toolStripButton_traceboundary_Click);
            // 
            // toolStripButton_index
            // 
            this.toolStripButton_index.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_index.Image = global::CyroRio.Properties.Resources.Sheet_16;
            this.toolStripButton_index.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_index.Name = "toolStripButton_index";
            this.toolStripButton_index.Size = new System.Drawing.Size(23, 24);
            this.toolStripButton_index.Text = "شیت بندی";
            this.toolStripButton_index.Click += new System.EventHandler(this.toolStripButton_index_Click);
            // 
            // toolStripButton_direction
            // 
            this.toolStripButton_direction.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_direction.Image = global::CyroRio.Properties.Resources.Arrow_16_01;
            this.toolStripButton_direction.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_direction.Name = "toolStripButton_direction";
            this.toolStripButton_direction.Size = new System.Drawing.Size(23, 24);
            this.toolStripButton_direction.Text = "ترسیم فلش به طرف ...";
            this.toolStripButton_direction.Click += new System.EventHandler(this.toolStripButton_direction_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 520);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(626, 49);
            this.label1.TabIndex = 13;
            this.label1.Text = "برای شروع ترسیم، روی سطر مربوطه دوبار کلیک کنید یا دکمه ترسیم را فشار دهید";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel_feature,
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 569);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(12, 0, 1, 0);
            this.statusStrip1.Size = new System.Drawing.Size(632, 29);
            this.statusStrip1.TabIndex = 10;
            this.statusStrip1.Text = "statusStrip1";
            this.statusStrip1.Visible = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(74, 24);
            this.toolStripStatusLabel1.Text = "نوع عارضه:";
            this.toolStripStatusLabel1.Visible = false;
            // 
            // toolStripStatusLabel_feature
            // 
            this.toolStripStatusLabel_feature.Name = "toolStripStatusLabel_feature";
            this.toolStripStatusLabel_feature.Size = new System.Drawing.Size(29, 24);
            this.toolStripStatusLabel_feature.Text = "خط";
            this.toolStripStatusLabel_feature.Visible = false;
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(87, 23);
            this.toolStripProgressBar1.Visible = false;
            // 
            // dataSet_standard
            // 
            this.dataSet_standard.DataSetName = "NewDataSet";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Transparent_16.png");
            this.imageList1.Images.SetKeyName(1, "Favorite_16.png");
            // 
            // MyDrawPalette
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Name = "MyDrawPalette";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Size = new System.Drawing.Size(632, 598);
            this.Load += new System.EventHandler(this.MyDrawPalette_Load);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_search)).EndInit();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_featlist)).EndInit();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet_standard)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.DataGridView dataGridView_featlist;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton_line;
        private System.Windows.Forms.ToolStripButton toolStripButton_block;
        private System.Windows.Forms.ToolStripButton toolStripButton_hatch;
        private System.Windows.Forms.ToolStripButton toolStripButton_text;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox_filter;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton_scale;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scale100;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scale200;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scale500;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scale1000;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scale2000;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scale5000;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_customscale;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_category;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_feature;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripButton toolStripButton_favorites;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button button_info;
        private System.Windows.Forms.Button button_convert;
        private System.Windows.Forms.Button button_draw;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton_station;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_basic;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_main;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_auxilary;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton_spotheight;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_spotheightfromfile;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_pointtospottext;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_hidespots;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripButton toolStripButton_majorcontourlabel;
        private System.Windows.Forms.ToolStrip toolStrip4;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripButton toolStripButton_index;
        private System.Windows.Forms.ToolStripButton toolStripButton_traceboundary;
        private System.Windows.Forms.ToolStripButton toolStripButton_direction;
        private System.Windows.Forms.DataGridView dataGridView_search;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripButton toolStripButton_searchfrommap;
    }
}
