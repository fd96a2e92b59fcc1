/*
 * Builds a Windows Forms user control for AutoCAD that shows rows from the objList table in a grid
 * and offers a start menu of checks built from the controlsList table. The constructor sets the
 * thread culture and defines the columns of the working tables. The Load handler then subscribes
 * to document activation, checks LTSCALE, defines the grid columns, loads the standard tables and
 * binds objList through featDV, and finally builds the menu. Switching to a drawing with a
 * different name clears objList and tells the user. The currDB, cadDoc and ed fields are refreshed
 * on every document activation so later code uses the active drawing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CyroRio.Properties;
using System.IO;
using CyroRio.Classes;

namespace CyroRio.UI
{
    public partial class MyControlPalette : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// View over objList that is bound to the grid; it is created only at the end of LoadData,
        /// so it is null until the Load handler has run.
        /// </summary>
        System.Data.DataView featDV;


        double _currscale;
        /// <summary>
        /// The getter reads the stored setting on every call, so the backing field only mirrors it.
        /// The setter writes the setting and saves it at once, which persists any assignment
        /// immediately.
        /// </summary>
        public double CurrentMapScale
        {
            get
            {
                _currscale = Properties.Settings.Default.CurrentMapScale;
                return _currscale;
            }
            set
            {
                _currscale = value;
                Properties.Settings.Default.CurrentMapScale = value;
                Properties.Settings.Default.Save();
            }
        }
        private string _activedoc;
        /// <summary>
        /// The setter fires ActiveDocChanged only when the name actually differs. Reactivating the
        /// same drawing therefore keeps the list.
        /// </summary>
        public string ActiveDoc
        {
            get { return _activedoc; }
            set
            {
                if (!value.Equals(_activedoc))
                {
                    _activedoc = value;
                    ActiveDocChanged();
                }
            }
        }
        /// <summary>
        /// Runs after the active drawing's name has changed, because the listed rows belong to the
        /// previous drawing. featDV.Count counts the rows visible through the view, but the rows
        /// are cleared from objList itself. The dialog then tells the user that the error list was
        /// cleared and that the checks may need to be run again.
        /// </summary>
        private void ActiveDocChanged()
        {

            if (featDV.Count != 0)
            {
                this.objList.Rows.Clear();
                DialogResult m = MessageBox.Show(" توجه داشته باشید که لیست خطاها پاک شده است. در صورت نیاز، کنترلهای لازم را دوباره انجام دهید.", "پیام سیستم", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RtlReading);
            }

        }
        BindingSource customBindingSource = new BindingSource();
        /// <summary>
        /// These three fields are captured from the document that is active when the control is
        /// constructed. DocumentManager_DocumentActivated replaces them each time another document
        /// is activated.
        /// </summary>
        Autodesk.AutoCAD.DatabaseServices.Database currDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        Autodesk.AutoCAD.ApplicationServices.Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        public DataTable dwgProps = new DataTable();

        /// <summary>
        /// Holds one row per reported item and is shown in the grid through featDV. The constructor
        /// replaces this initial instance with a named table that has a full column set.
        /// </summary>
        public DataTable objList = new DataTable();
        public DataTable flagTypes = new DataTable();
        public DataTable pointsList = new DataTable();
        public DataTable controlsList = new DataTable();



        #region "Main Operations"

        public MyControlPalette()
        {
            // The culture is set on the current thread before InitializeComponent, so the controls
            // are created and formatted under fa-IR.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fa-IR");
            System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("fa-IR");

            InitializeComponent();
            InitializeControlsList();

            // The stored value is assigned back through the setter. This saves the setting once at
            // startup without changing it.
            CurrentMapScale = Settings.Default.CurrentMapScale;

            objList = new DataTable();
            objList.TableName = "objList";

            pointsList = new DataTable();
            pointsList.TableName = "pointsList";
            pointsList.Columns.Add("name", typeof(string));
            pointsList.Columns.Add("x", typeof(double));
            pointsList.Columns.Add("y", typeof(double));
            pointsList.Columns.Add("z", typeof(double));
            pointsList.Columns.Add("found", typeof(bool));


            // The flagid column numbers rows automatically from seed 0 in steps of 1. The first
            // added row gets 0, the next gets 1, and so on, so callers do not supply it.
            DataColumn dcFlagId = new DataColumn();
            dcFlagId.ColumnName = "flagid";
            dcFlagId.DataType = typeof(int);
            dcFlagId.AutoIncrement = true;
            dcFlagId.AutoIncrementSeed = 0;
            dcFlagId.AutoIncrementStep = 1;


            objList.Columns.Add(dcFlagId);
            objList.Columns.Add("featuretype");
            objList.Columns.Add("featurelayer");
            objList.Columns.Add("featurehandle", typeof(long));
            objList.Columns.Add("flagcategoryid", typeof(int));
            objList.Columns.Add("flagcategory");
            objList.Columns.Add("flagtypeid", typeof(int));
            objList.Columns.Add("flagtype");
            objList.Columns.Add("flagdescription");
            objList.Columns.Add("zoomto", typeof(int));


            objList.Columns.Add("fixed", typeof(bool));
            objList.Columns.Add("ignored", typeof(bool));
            objList.Columns.Add("removed", typeof(bool));

            // With these defaults, a row added without fixed, ignored or removed gets false
            // instead of DBNull, so boolean reads of these columns need no null check.
            objList.Columns["fixed"].DefaultValue = false;
            objList.Columns["ignored"].DefaultValue = false;
            objList.Columns["removed"].DefaultValue = false;

            flagTypes = MyFlagTypes.ToDatatale();
            // Because the column defaults to true and rejects null, every flag type already in the
            // table and every one added later starts out enabled.
            DataColumn newcol = new DataColumn("enabled", typeof(bool));
            newcol.DefaultValue = true;
            newcol.AllowDBNull = false;
            flagTypes.Columns.Add(newcol);
        }

        /// <summary>
        /// Defines the check menu as a two-level tree. Rows with parrentid -1 are top-level
        /// entries, and rows whose parrentid equals a top-level id are its sub-entries. The index
        /// column orders siblings. Ids are not unique: the first sub-entry under 25, 35 and 19
        /// reuses its parent's id, so a menu Tag alone cannot tell that sub-entry from its parent.
        /// </summary>
        void InitializeControlsList()
        {
            controlsList = new DataTable();
            controlsList.Columns.Add("id", typeof(int));
            controlsList.Columns.Add("name", typeof(string));
            controlsList.Columns.Add("parrentid", typeof(int));
            controlsList.Columns.Add("ischecked", typeof(bool));
            controlsList.Columns.Add("index", typeof(int));

            //**********************************************************//
            DataRow dr = controlsList.NewRow();
            dr["name"] = "کنترل انطباق مشخصات لایه ها با استاندارد"; dr["id"] = 0;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 0;
            controlsList.Rows.Add(dr);

            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل عمومی عوارض"; dr["id"] = 1;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 1;
            controlsList.Rows.Add(dr);

            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل نمادها"; dr["id"] = 17;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 2;
            controlsList.Rows.Add(dr);
            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل منحنی ها"; dr["id"] = 25;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 3;
            controlsList.Rows.Add(dr);

            dr = controlsList.NewRow();
            dr["name"] = "کنترل ایستگاهها"; dr["id"] = 35;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 4;
            controlsList.Rows.Add(dr);

            dr = controlsList.NewRow();
            dr["name"] = "کنترل نقاط ارتفاعی"; dr["id"] = 19;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 5;
            controlsList.Rows.Add(dr);

            dr = controlsList.NewRow();
            dr["name"] = "کنترل کاداستر"; dr["id"] = 7;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 6;
            controlsList.Rows.Add(dr);

            dr = controlsList.NewRow();
            dr["name"] = "کنترل حد پروژه و شیت بندی"; dr["id"] = 56;
            dr["ischecked"] = true; dr["parrentid"] = -1;
            dr["index"] = 7;
            controlsList.Rows.Add(dr);

            //**********************************************************//
            dr = controlsList.NewRow();
            // The id and parrentid are both 25. Only AddToolStripMenuItems reads the tree, and it
            // looks up children of top-level rows only, so this row is never treated as a parent
            // itself.
            dr["name"] = "کنترل اولیه منحنی های میزان"; dr["id"] = 25;
            dr["ischecked"] = true; dr["parrentid"] = 25;
            dr["index"] = 0;
            controlsList.Rows.Add(dr);
            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل تقاطع منحنی های میزان با هم"; dr["id"] = 54;
            dr["ischecked"] = true; dr["parrentid"] = 25;
            dr["index"] = 1;
            controlsList.Rows.Add(dr);
            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل تقاطع منحنی های میزان با سایر عوارض"; dr["id"] = 75;
            dr["ischecked"] = true; dr["parrentid"] = 25;
            dr["index"] = 2;
            controlsList.Rows.Add(dr);

            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل اولیه ایستگاهها"; dr["id"] = 35;
            dr["ischecked"] = true; dr["parrentid"] = 35;
            dr["index"] = 0;
            controlsList.Rows.Add(dr);
            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل ارتفاع ایستگاهها با منحنی های میزان"; dr["id"] = 71;
            dr["ischecked"] = true; dr["parrentid"] = 35;
            dr["index"] = 1;
            controlsList.Rows.Add(dr);
            //**********************************************************//
            dr = controlsList.NewRow();
            dr["name"] = "کنترل اولیه نقاط ارتفاعی"; dr["id"] = 19;
            dr["ischecked"] = true; dr["parrentid"] = 19;
            dr["index"] = 0;
            controlsList.Rows.Add(dr);

            dr = controlsList.NewRow();
            dr["name"] = "کنترل نقاط ارتفاعی عوارض و نمادها"; dr["id"] = 73;
            dr["ischecked"] = true; dr["parrentid"] = 19;
            dr["index"] = 1;
            controlsList.Rows.Add(dr);
      }

        /// <summary>
        /// The name is assigned first, so a change of drawing clears the list before the database,
        /// document and editor fields switch over. A null document is ignored and leaves all four
        /// fields unchanged.
        /// </summary>
        void DocumentManager_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {

            if (e.Document == null) return;
            ActiveDoc = e.Document.Name;
            currDB = e.Document.Database;
            cadDoc = e.Document;
            ed = cadDoc.Editor;
        }

        #endregion

        private void MyControlPalette_Load(object sender, EventArgs e)
        {
            // The subscription is added here rather than in the constructor, and it stays for the
            // life of the control.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            // Passing true allows the prompt and the correction. With false, the method reads
            // LTSCALE and does nothing else.
            CheckSystemVarriables(true);

            bool allCorrect = true;
            // The columns are defined before LoadData sets DataSource, so the grid shows only
            // these columns and not one per objList column.
            ArrangeGridviewColumns();
            LoadData();

            AddToolStripMenuItems();


        }
        /// <summary>
        /// Builds one menu item per top-level row in index order, each with its sub-entries under
        /// it. For id 25, the filter "parrentid=25" returns three rows, which become sub-items
        /// ordered by index 0, 1 and 2. Each item's Tag holds the row id as an int. The list is
        /// cleared first, so calling the method again does not duplicate entries.
        /// </summary>
        private void AddToolStripMenuItems()
        {
            this.toolStripSplitButton_start.DropDownItems.Clear();
            DataRow[] rows = controlsList.Select("parrentid=-1", "index asc");
            foreach (DataRow item in rows)
            {
                int id1 = (int)item["id"];
                ToolStripMenuItem mitem = new ToolStripMenuItem();
                mitem.Text = item["name"].ToString();
                mitem.Tag = id1;
                DataRow[] subitems = controlsList.Select("parrentid=" + id1.ToString(), "index asc");
                foreach (DataRow subitem in subitems)
                {
                    ToolStripMenuItem ssitem = new ToolStripMenuItem();
                    ssitem.Text = subitem["name"].ToString();
                    ssitem.Tag = (int)subitem["id"];
                    mitem.DropDownItems.Add(ssitem);
                }
                // Only top-level items that have sub-items get the handler. For these items, a
                // click on a sub-item is routed through ParrentMenu_DropDownItemClicked.
                if (subitems.Length > 0)
                {

                    mitem.DropDownItemClicked += ParrentMenu_DropDownItemClicked;
                }
                this.toolStripSplitButton_start.DropDownItems.Add(mitem);
            }
        }

        private void ParrentMenu_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Every sub-item added by AddToolStripMenuItems is a ToolStripMenuItem, so the cast
            // holds for the items created there.
            ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
            TriggerDropDownItemClick(item);
        }

        private void CheckSystemVarriables(bool fixIssues)
        {
            double ltscaleValue = System.Convert.ToDouble(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LTSCALE"));
            // The check compares against exactly 1, so any other value, such as 0.5 or 10,
            // triggers the prompt.
            if (ltscaleValue != 1 && fixIssues)
            {
                DialogResult dr = MessageBox.Show("مقدار مقیاس نوع خط فایل برابر 1 نیست. آیا تمایل دارید اصلاح شود؟", "پیام سیستم", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                if (dr == DialogResult.Yes)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("LTSCALE", 1);
                    // A regeneration and a screen update are needed so that the drawing is redrawn
                    // at the new linetype scale.
                    ed.Regen();
                    ed.UpdateScreen();
                }
            }
        }


        /// <summary>
        /// Column order in the grid follows the order of the Add calls, not the order of
        /// declaration. The display order is zoom, more, error type, layer, feature type and
        /// category.
        /// </summary>
        void ArrangeGridviewColumns()
        {
            this.dataGridView_featlist.AutoGenerateColumns = false;
            DataGridViewImageColumn col_zoomto = new DataGridViewImageColumn();
            col_zoomto.Width = 30;
            col_zoomto.DataPropertyName = "zoomto";
            // The two image columns are frozen and added first, so they stay at the left edge when
            // the grid scrolls horizontally. Each one shows its NullValue image when its bound
            // cell has no value.
            col_zoomto.Frozen = true;
            col_zoomto.DefaultCellStyle.NullValue = Resources.Zoom_16;
            col_zoomto.Resizable = DataGridViewTriState.False;

            DataGridViewImageColumn col_more = new DataGridViewImageColumn();
            col_more.Width = 30;
            col_more.DataPropertyName = "more";
            col_more.Frozen = true;
            col_more.DefaultCellStyle.NullValue = Resources.Transparent_16;
            col_more.Resizable = DataGridViewTriState.False;

            DataGridViewTextBoxColumn col_ft = new DataGridViewTextBoxColumn();
            col_ft.DataPropertyName = "featuretype";
            col_ft.HeaderText = "نوع عارضه";
            col_ft.Width = 100;
            col_ft.DefaultCellStyle.WrapMode = DataGridViewTriState.True;

            DataGridViewTextBoxColumn col_fl = new DataGridViewTextBoxColumn();
            col_fl.DataPropertyName = "featurelayer";
            col_fl.HeaderText = "لایه عارضه";
            col_fl.Width = 120;
            col_fl.DefaultCellStyle.WrapMode = DataGridViewTriState.True;

            DataGridViewTextBoxColumn col_fc = new DataGridViewTextBoxColumn();
            col_fc.DataPropertyName = "flagcategory";
            col_fc.HeaderText = "دسته بندی";
            col_fc.Width = 150;
            col_fc.DefaultCellStyle.WrapMode = DataGridViewTriState.True;

            DataGridViewTextBoxColumn col_ftitle = new DataGridViewTextBoxColumn();
            col_ftitle.DataPropertyName = "flagtype";
            col_ftitle.HeaderText = "نوع خطا";
            col_ftitle.Width = 250;
            col_ftitle.Name = "pstyle";
            col_ftitle.DefaultCellStyle.WrapMode = DataGridViewTriState.True;

            this.dataGridView_featlist.Columns.Add(col_zoomto);
            this.dataGridView_featlist.Columns.Add(col_more);
            this.dataGridView_featlist.Columns.Add(col_ftitle);
            this.dataGridView_featlist.Columns.Add(col_fl);
            this.dataGridView_featlist.Columns.Add(col_ft);
            this.dataGridView_featlist.Columns.Add(col_fc);
        }

        /// <summary>
        /// Loads the standard tables into dataSet_standard, using a cached XML file when it exists
        /// and otherwise the Access database, which is then written out as the cache. It then makes
        /// sure the standard table has a favorite column and binds objList to the grid through a
        /// new featDV.
        /// </summary>
        void LoadData()
        {
            // ACADPREFIX holds a semicolon-separated list of folders, and only the first entry is
            // used as the location of both the database and the XML file.
            string addinfolder = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            System.Data.OleDb.OleDbConnection con = new System.Data.OleDb.OleDbConnection();
            con.ConnectionString = "Provider = Microsoft.ACE.OLEDB.12.0;Data Source=" + addinfolder + @"\standard_ZAMINI.mdb;";
            // The ACE 12.0 provider is used by default, and the Jet 4.0 provider replaces it only
            // on a 32-bit operating system.
            if (!Environment.Is64BitOperatingSystem)
            {
                con.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + addinfolder + @"\standard_ZAMINI.mdb;";
            }
            try
            {
                if (!System.IO.File.Exists(addinfolder + @"\standard_ZAMINI.xml"))
                {
                    con.Open();
                    System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand("Select * From Category_Name");
                    System.Data.OleDb.OleDbCommand command2 = new System.Data.OleDb.OleDbCommand("Select * From standard");
                    command.Connection = con;
                    command2.Connection = con;
                    System.Data.OleDb.OleDbDataAdapter adapter = new System.Data.OleDb.OleDbDataAdapter(command);
                    // Fill(DataSet) with no table name creates a table called "Table". It is
                    // renamed right away, so the second Fill creates a new "Table" at index 1
                    // instead of filling the first one. The renames rely on these being the first
                    // two tables in the set.
                    adapter.Fill(this.dataSet_standard);
                    this.dataSet_standard.Tables[0].TableName = "category_name";
                    System.Data.OleDb.OleDbDataAdapter adapter2 = new System.Data.OleDb.OleDbDataAdapter(command2);
                    adapter2.Fill(this.dataSet_standard);
                    this.dataSet_standard.Tables[1].TableName = "standard";
                    con.Close();

                    // The file is written with its schema so that ReadXml on later loads restores
                    // the column types, not just the text values. After this, the database is no
                    // longer opened while the XML file exists.
                    dataSet_standard.WriteXml(addinfolder + @"\standard_ZAMINI.xml", XmlWriteMode.WriteSchema);
                }
                else
                {
                    dataSet_standard.ReadXml(addinfolder + @"\standard_ZAMINI.xml");
                }
            }
            catch (System.Exception ex)
            {
                // A failed fill leaves the connection open; closing it releases the database file.
                con.Close();
                MessageBox.Show(ex.Message, "پیام سیستم", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RtlReading);
            }

            // The null check covers a failed load, which leaves no standard table. Existing rows
            // get 0 from the default value, and the XML is rewritten so that the new column is
            // already present on the next load.
            if (dataSet_standard.Tables["standard"] != null && !dataSet_standard.Tables["standard"].Columns.Contains("favorite"))
            {
                DataColumn newcol = new DataColumn("favorite", typeof(Int32));
                newcol.DefaultValue = 0;
                newcol.AllowDBNull = false;
                dataSet_standard.Tables["standard"].Columns.Add(newcol);

                dataSet_standard.WriteXml(addinfolder + @"\standard_ZAMINI.xml", XmlWriteMode.WriteSchema);
            }
            // The view is bound instead of objList directly, so rows added to objList later appear
            // in the grid without rebinding.
            featDV = new DataView(objList);
            this.dataGridView_featlist.DataSource = featDV;
        }
    }
}
