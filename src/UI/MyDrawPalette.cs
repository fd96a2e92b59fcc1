/*
 * An AutoCAD palette lists the standard map features held in dataSet_standard, filters them by
 * category, feature kind (line, symbol, hatch or text), favorites and search text, and draws or
 * converts drawing entities to the selected feature's layer, linetype, color and scale. The map
 * scale lives in CurrentMapScale, and nearly every routine turns it into a factor of scale/1000
 * for linetype scale, block scale, hatch scale and text height. The Load handler runs
 * InitializeDrawingRequirements, ArrangeGridviewColumns and LoadData in that order, so the grid
 * columns exist before the DataViews are bound. The fields currDB, cadDoc and ed start on the
 * document that is active at construction, and DocumentManager_DocumentActivated moves them to
 * whichever document becomes active. Tool buttons add survey stations, spot heights, contour
 * labels, sheet indices, a project boundary and direction arrows, and each of them runs its own
 * prompts and transactions on those fields.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

using _acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Drawing.Drawing2D;
using CyroRio.Properties;
using CyroRio.Forms;
using CyroRio.UI;
using CyroRio.Classes;
using CyroRio.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Data.Common;

namespace CyroRio.UI
{
    public partial class MyDrawPalette : UserControl
    {
        #region DECLARATIONS

        /// <summary>
        /// These initializers run when the control is constructed, before InitializeComponent, and
        /// bind every later transaction to the document that is active at that moment until
        /// DocumentActivated replaces them.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Database currDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        private Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// Every prompt, selection and command-line message in this class goes through this editor,
        /// so it has to stay paired with currDB and cadDoc from the same document.
        /// </summary>
        public Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        #endregion
        #region Necessary Structures
        /// <summary>
        /// Holds the denominator of the map scale, for example 1000 for 1:1000. Most drawing code
        /// divides it by 1000, so 1:500 gives a factor of 0.5 and 1:2000 gives a factor of 2.
        /// </summary>
        public double CurrentMapScale
        {
            get { return _currscale; }
            set { _currscale = value; }
        }
        #endregion

        #region Dll Imports
        /// <summary>
        /// SetFocus from user32 moves keyboard focus to the AutoCAD main window, so that the
        /// command line, rather than the palette, receives what the user types at the prompts that
        /// follow.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hWnd);
        #endregion
        /// <summary>
        /// Backing field for CurrentMapScale. It is loaded from the saved settings and written by
        /// the scale menu.
        /// </summary>
        double _currscale;

        /// <summary>
        /// The constructor builds the designer controls, hides the search grid row, shows the
        /// current scale on the scale button, and subscribes to scale changes made elsewhere.
        /// </summary>
        public MyDrawPalette()
        {
            InitializeComponent();
            // Row 3 of tableLayoutPanel2 holds dataGridView_search. It stays at zero height until
            // toolStripTextBox_filter_TextChanged finds text in the filter box.
            tableLayoutPanel2.RowStyles[3].Height = 0;            
            InitializePalette();
            // UpdateButtonText checks InvokeRequired in case this event is raised off the UI
            // thread.
            GlobalSettings.Instance.PropertyChanged += GlobalSettings_PropertyChanged;
        }

        private void InitializePalette()
        {
            // The scale is shown as "1:" followed by the value, so a CurrentScale of 500 shows
            // "1:500".
            toolStripDropDownButton_scale.Text = string.Format("1:{0}", GlobalSettings.Instance.CurrentScale);
        }

        private void GlobalSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property names are ignored, so only a change to CurrentScale refreshes the
            // scale menu.
            if (e.PropertyName == "CurrentScale")
            {
                UpdateButtonText();
            }
        }

        /// <summary>
        /// The method reloads CurrentMapScale from the saved settings and rewrites the button text,
        /// marshalling only that text write onto the UI thread. It then unchecks every scale item
        /// and checks the preset whose Tag equals the scale. When no preset matches, the last item,
        /// the custom scale, is checked instead.
        /// </summary>
        private void UpdateButtonText()
        {
            CurrentMapScale = CyroRio.Properties.Settings.Default.CurrentMapScale;
            // Only the button text assignment is marshalled. The menu check loops below run on
            // whatever thread raised the event.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    toolStripDropDownButton_scale.Text=string.Format("1:{0}", GlobalSettings.Instance.CurrentScale);
                }));
            }
            else
            {
                toolStripDropDownButton_scale.Text = string.Format("1:{0}", GlobalSettings.Instance.CurrentScale);
            }

            // The exact type test skips any entry that is not a ToolStripMenuItem, such as a
            // separator, before the cast.
            foreach (ToolStripDropDownItem item in toolStripDropDownButton_scale.DropDownItems)
            {
                if (
                    !item.GetType().Equals(typeof(ToolStripMenuItem))
                    )
                {
                    continue;
                }
                ToolStripMenuItem tsmi = (ToolStripMenuItem)item;
                tsmi.Checked = false;
            }

            bool isfound = false;

            // The bound Count - 1 leaves out the last item, the custom-scale entry, so only the
            // six presets can match by Tag.
            for (int i = 0; i < toolStripDropDownButton_scale.DropDownItems.Count - 1; i++)
            {
                ToolStripDropDownItem t = (ToolStripDropDownItem)toolStripDropDownButton_scale.DropDownItems[i];

                if (
                    !t.GetType().Equals(typeof(ToolStripMenuItem))
                    )
                {
                    continue;
                }
                ToolStripMenuItem menuItem = (ToolStripMenuItem)t;
                menuItem.Checked = false;
                // Preset tags are strings such as "500", and 500.0.ToString() gives "500", so only
                // whole-number scales from the list match. For example, 750 matches nothing.
                if (menuItem.Tag.Equals(CurrentMapScale.ToString()))
                {
                    menuItem.Checked = true;
                    isfound = true;
                    break;
                }
            }

            // For example, a saved scale of 2500 matches none of 100 to 5000, so the custom item
            // at the end of the menu is checked.
            if (!isfound)
            {
                ToolStripMenuItem tsmi = (ToolStripMenuItem)toolStripDropDownButton_scale.DropDownItems[toolStripDropDownButton_scale.DropDownItems.Count - 1];
                tsmi.Checked = true;
            }            
        }

        /// <summary>
        /// The feature list and the search list get hand-built columns bound by DataPropertyName.
        /// Turning AutoGenerateColumns off first keeps the other fields of the standard table out
        /// of the grids. FilterFeaturesList relies on the class column being index 3 of
        /// dataGridView_featlist.
        /// </summary>
        private void ArrangeGridviewColumns()
        {
            dataGridView_featlist.AutoGenerateColumns = false;
                       
            // The favorite column holds the integer 0 or 1. dataGridView_featlist_CellFormatting
            // turns that value into an image from imageList1 at display time.
            DataGridViewImageColumn favoriteColumn = new DataGridViewImageColumn();
            // Fill weights are relative shares of the width. The weights 12, 44, 44 and 44 give
            // the favorite icon about 8 percent of the row.
            favoriteColumn.FillWeight = 12;
            favoriteColumn.DataPropertyName = "favorite";
            dataGridView_featlist.Columns.Add(favoriteColumn);

            DataGridViewTextBoxColumn farsiNameColumn = new DataGridViewTextBoxColumn();
            farsiNameColumn.DataPropertyName = "Farsi_Name";
            farsiNameColumn.HeaderText = "نام عارضه";
            farsiNameColumn.FillWeight = 44;
            dataGridView_featlist.Columns.Add(farsiNameColumn);

            DataGridViewTextBoxColumn englishNameColumn = new DataGridViewTextBoxColumn();
            englishNameColumn.DataPropertyName = "English_Name";
            englishNameColumn.HeaderText = "نام انگلیسی";
            englishNameColumn.FillWeight = 44;
            dataGridView_featlist.Columns.Add(englishNameColumn);

            DataGridViewTextBoxColumn classColumn = new DataGridViewTextBoxColumn();
            classColumn.DataPropertyName = "class";
            classColumn.HeaderText = "دسته بندی";
            classColumn.FillWeight = 44;
            dataGridView_featlist.Columns.Add(classColumn);
            
            dataGridView_search.AutoGenerateColumns = false;

            // The search grid leads with a button column. Its NullValue text appears in every cell
            // whose bound "select" value is null.
            DataGridViewButtonColumn selectColumn = new DataGridViewButtonColumn();
            selectColumn.FillWeight = 20;
            selectColumn.DataPropertyName = "select";
            selectColumn.DefaultCellStyle.NullValue = "انتخاب";
            DataGridViewTextBoxColumn searchFarsiNameColumn = new DataGridViewTextBoxColumn();
            searchFarsiNameColumn.DataPropertyName = "Farsi_Name";
            searchFarsiNameColumn.HeaderText = "نام عارضه";
            searchFarsiNameColumn.FillWeight = 40;
            DataGridViewTextBoxColumn searchEnglishNameColumn = new DataGridViewTextBoxColumn();
            searchEnglishNameColumn.DataPropertyName = "English_Name";
            searchEnglishNameColumn.HeaderText = "نام انگلیسی";
            searchEnglishNameColumn.FillWeight = 40;
            DataGridViewTextBoxColumn searchClassColumn = new DataGridViewTextBoxColumn();
            searchClassColumn.DataPropertyName = "class";
            searchClassColumn.HeaderText = "دسته بندی";
            searchClassColumn.FillWeight = 40;

            // The order of adding fixes the button at column 0. dataGridView_search_CellMouseClick
            // acts only on that column, and the double-click handler ignores it.
            dataGridView_search.Columns.Add(selectColumn);
            dataGridView_search.Columns.Add(searchFarsiNameColumn);
            dataGridView_search.Columns.Add(searchEnglishNameColumn);
            dataGridView_search.Columns.Add(searchClassColumn);
        }

        /// <summary>
        /// The DocumentActivated subscription comes first so the fields follow document switches.
        /// The support files and the scale menu are set up next, then the grid columns, then the
        /// data binding.
        /// </summary>
        private void MyDrawPalette_Load(object sender, EventArgs e)
        {
            _acadApp.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            InitializeDrawingRequirements();
            ArrangeGridviewColumns();
            LoadData();
        }

        /// <summary>
        /// A null document is ignored. Otherwise the database, document and editor fields all move
        /// to the newly active document, so later transactions and prompts target it.
        /// </summary>
        void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null) return;

            currDB = e.Document.Database;
            cadDoc = e.Document;
            ed = cadDoc.Editor;
        }

        #region LoadData

        /// <summary>
        /// The instance is created in InitializeComponent. LoadData fills it with the tables
        /// category_name and standard. The standard rows carry Farsi_Name, English_Name, class,
        /// Layer_DWG, Block_Name, Hatch_Name, style_dwg, color_dwg and related fields, which the
        /// drawing code reads.
        /// </summary>
        public DataSet dataSet_standard;
        /// <summary>
        /// If the cached XML next to the support files is missing, both tables are read from the
        /// Access file through OleDb and cached with their schema. Otherwise the XML is read. The
        /// method then ensures a favorite column, builds two DataViews on the standard table, and
        /// binds the combo box and both grids.
        /// </summary>
        private void LoadData()
        {
            // ACADPREFIX may list several folders separated by ';'. Only the first one is used, as
            // the home of the database, the XML cache, the linetype files and the Blocks folder.
            string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            // tmpDS is a typed dataset. PGList and PNTList refer to its pglist and points tables.
            tmpDS = new CyroRio.Data.MyDataSet();

            PGList = tmpDS.Tables["pglist"];
            PNTList = tmpDS.Tables["points"];

            OleDbConnection oleCon = new OleDbConnection();

            // The ACE 12 provider is the default. On a 32-bit operating system the Jet 4.0
            // provider replaces it.
            oleCon.ConnectionString = @"Provider = Microsoft.ACE.OLEDB.12.0;Data Source=" + apppath + @"\standard_ZAMINI.mdb;";

            if (!Environment.Is64BitOperatingSystem)
            {
                oleCon.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + apppath + @"\standard_ZAMINI.mdb;";
            }

            try
            {
                // Once the XML cache exists, the .mdb is not opened again, so changes made in the
                // database reach the palette only after the XML file is removed.
                if (!File.Exists(apppath + @"\standard_ZAMINI.xml"))
                {
                    oleCon.Open();

                    OleDbCommand oleCat = new OleDbCommand("Select * From Category_Name");
                    OleDbCommand oleFeat = new OleDbCommand("Select * From standard");

                    oleCat.Connection = oleCon;
                    oleFeat.Connection = oleCon;

                    OleDbDataAdapter da1 = new OleDbDataAdapter(oleCat);
                    // Fill without a table name creates a table named "Table". Renaming it before
                    // the second Fill makes that second Fill create a new table at index 1 instead
                    // of merging rows into the first one.
                    da1.Fill(dataSet_standard);
                    dataSet_standard.Tables[0].TableName = "category_name";

                    OleDbDataAdapter da2 = new OleDbDataAdapter(oleFeat);
                    da2.Fill(dataSet_standard);
                    dataSet_standard.Tables[1].TableName = "standard";

                    oleCon.Close();
                    // WriteSchema stores the column types with the data, so ReadXml restores typed
                    // columns, including the integer favorite column, on later loads.
                    dataSet_standard.WriteXml(apppath + @"\standard_ZAMINI.xml", XmlWriteMode.WriteSchema);
                }
                else 
                {
                    dataSet_standard.ReadXml(apppath + @"\standard_ZAMINI.xml");
                }
            }
            catch (System.Exception _e)
            {
                // A load failure is reported in a message box, and execution continues with
                // whatever dataSet_standard holds.
                MessageBox.Show(_e.Message, "System Message", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            
            // A cache written before favorites existed gets an integer favorite column that
            // defaults to 0 and rejects null. The cache is rewritten so the column persists.
            if (!dataSet_standard.Tables["standard"].Columns.Contains("favorite"))
            {
                DataColumn dc = new DataColumn("favorite", typeof(int));
                dc.DefaultValue = 0;
                dc.AllowDBNull = false;
                dataSet_standard.Tables["standard"].Columns.Add(dc);

                dataSet_standard.WriteXml(apppath + @"\standard_ZAMINI.xml", XmlWriteMode.WriteSchema);
            }

            // Both views read the same table but keep separate RowFilters. A favorite toggled in
            // one grid is seen by the other, because the row itself changes.
            featDV = new DataView(dataSet_standard.Tables["standard"]);
            searchDV = new DataView(dataSet_standard.Tables["standard"]);

            // The combo items are DataRowViews of category_name. The filter methods read
            // drv["CATEGORY"] from the selected item.
            toolStripComboBox_category.ComboBox.DataSource = dataSet_standard.Tables["category_name"];
            toolStripComboBox_category.ComboBox.DisplayMember = "CATEGORY";
            toolStripComboBox_category.ComboBox.ValueMember = "CATEGORY";

            dataGridView_featlist.DataSource = featDV;
            dataGridView_search.DataSource = searchDV;

            // The search view starts with a fixed class filter. FilterSearchList replaces the
            // whole filter on the first change of the search text.
            searchDV.RowFilter = "class='"+1111+"'";
        }

        #endregion

        /// <summary>
        /// The method copies the embedded TELBEVEX.lin linetype file and its shape files into the
        /// support folder, overwriting them on every load. If any write fails, it returns false and
        /// leaves the scale menu untouched. Otherwise it loads the saved scale, checks the matching
        /// preset or the custom item, and shows the scale on the button.
        /// </summary>
        private bool InitializeDrawingRequirements()
        {
            string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            
            try
            {
                // StartDraw and button_convert_Click later load linetypes from this copy of
                // TELBEVEX.lin.
                File.WriteAllBytes(apppath + @"\TELBEVEX.lin", Resources.TELBEVEX_lin);

                File.WriteAllBytes(apppath + @"\ltypeshp.shp", Resources.ltypeshp_shp);
                File.WriteAllBytes(apppath + @"\ltypeshp.shx", Resources.ltypeshp_shx);
            }
            catch
            {
                return false;
            }

            CurrentMapScale = CyroRio.Properties.Settings.Default.CurrentMapScale;

            // The foreach casts every dropdown entry to ToolStripMenuItem. All seven entries in
            // the scale menu are menu items, and a separator added there would throw
            // InvalidCastException here.
            foreach (ToolStripMenuItem item in toolStripDropDownButton_scale.DropDownItems)
            {
                item.Checked = false;
            }

            // These are exact double comparisons. The presets are whole numbers, so a saved 1000
            // matches its item exactly.
            if (CurrentMapScale == 100) toolStripMenuItem_scale100.Checked = true;
            else if (CurrentMapScale == 200) toolStripMenuItem_scale200.Checked = true;
            else if (CurrentMapScale == 500) toolStripMenuItem_scale500.Checked = true;
            else if (CurrentMapScale == 1000) toolStripMenuItem_scale1000.Checked = true;
            else if (CurrentMapScale == 2000) toolStripMenuItem_scale2000.Checked = true;
            else if (CurrentMapScale == 5000) toolStripMenuItem_scale5000.Checked = true;

            toolStripDropDownButton_scale.Text = "1:" + CurrentMapScale.ToString();

            // anyChecked ORs together all the check states. For example, a saved 750 checks no
            // preset, so the custom item is checked while the button reads "1:750".
            bool anyChecked = false;
            foreach (ToolStripMenuItem item in toolStripDropDownButton_scale.DropDownItems)
            {
                anyChecked = anyChecked || item.Checked;
            }
            if (!anyChecked) toolStripMenuItem_customscale.Checked = true;

            return true;
        }

        /// <summary>
        /// In favorites mode, category and kind are ignored: every favorite row shows, sorted by
        /// class, with the class column visible. Otherwise the list holds rows of the selected
        /// category whose field for the active kind is not '-'. Text rows use Layer_DWG, the same
        /// as line rows.
        /// </summary>
        private void FilterFeaturesList()
        {
            // The selected combo item supplies CATEGORY. The favorites branch does not read it.
            DataRowView drv = (DataRowView)toolStripComboBox_category.ComboBox.SelectedItem;
            
            if (toolStripButton_favorites.Checked)
            {
                dataGridView_featlist.Columns[3].Visible = true;
                featDV.RowFilter = "favorite=1";
                featDV.Sort="class asc";
            }
            else
            {
                dataGridView_featlist.Columns[3].Visible = false;
                if (toolStripButton_line.Checked)
                {
                    // For a category X with the line kind active, the filter reads "class='X' and
                    // not Layer_DWG = '-'".
                    featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Layer_DWG = '-'";
                }
                if (toolStripButton_block.Checked)
                {
                    featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Block_Name = '-'";
                }
                if (toolStripButton_hatch.Checked)
                {
                    featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Hatch_Name = '-'";
                }
                if (toolStripButton_text.Checked)
                {
                    featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Layer_DWG = '-'";
                }
            }
        }

        /// <summary>
        /// This overload builds the same kind filter for the selected category and then narrows it
        /// by a Farsi name fragment. Favorites are added as one more condition rather than as a
        /// separate mode.
        /// </summary>
        private void FilterFeaturesList(string FeatureName)
        {
            DataRowView drv = (DataRowView)toolStripComboBox_category.ComboBox.SelectedItem;
           
            if (toolStripButton_line.Checked)
            {
                featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Layer_DWG = '-'";
            }
            if (toolStripButton_block.Checked)
            {
                featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Block_Name = '-'";
            }
            if (toolStripButton_hatch.Checked)
            {
                featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Hatch_Name = '-'";
            }
            if (toolStripButton_text.Checked)
            {
                featDV.RowFilter = "class='" + drv["CATEGORY"] + "' and not Layer_DWG = '-'";
            }

            // Single quotes in the fragment are doubled so they stay inside the string literal.
            // The '*' and '%' wildcards let the fragment match anywhere in the name.
            featDV.RowFilter += " and Farsi_Name Like '%*" + FeatureName.Replace("'", "''") + "*%'";

            if (toolStripButton_favorites.Checked)
                featDV.RowFilter += " and favorite=1";
        }

        /// <summary>
        /// The search ignores the category and looks through the whole standard table for rows
        /// usable by the active kind whose Farsi or English name contains the text. Favorites mode
        /// adds favorite=1.
        /// </summary>
        private void FilterSearchList(string FeatureName)
        {
            DataRowView drv = (DataRowView)toolStripComboBox_category.ComboBox.SelectedItem;
           
            if (toolStripButton_line.Checked)
            {
                searchDV.RowFilter = "not Layer_DWG = '-'";
            }
            if (toolStripButton_block.Checked)
            {
                searchDV.RowFilter = "not Block_Name = '-'";
            }
            if (toolStripButton_hatch.Checked)
            {
                searchDV.RowFilter ="not Hatch_Name = '-'";
            }
            if (toolStripButton_text.Checked)
            {
                searchDV.RowFilter = "not Layer_DWG = '-'";
            }

            // Brackets have special meaning inside a LIKE pattern in DataView expressions, so they
            // are removed, and quotes are doubled. For example, "ab" becomes "not Layer_DWG = '-'
            // and (Farsi_Name Like '%*ab*%' OR English_Name Like '%*ab*%')".
            FeatureName = FeatureName.Replace("[", "").Replace("]", "").Replace("'", "''");

            searchDV.RowFilter += " and (Farsi_Name Like '%*" + FeatureName + "*%' OR English_Name Like '%*" + FeatureName + "*%')";

            if (toolStripButton_favorites.Checked)
                searchDV.RowFilter += " and favorite=1";
        }

        /// <summary>
        /// The four kind buttons act as a radio group. Clicking the active one does nothing.
        /// Otherwise only the clicked one is checked, the status label shows its text, and the list
        /// is refiltered.
        /// </summary>
        private void toolStripButton_line_Click(object sender, EventArgs e)
        {
            if (toolStripButton_line.Checked) return;
            toolStripButton_line.Checked = true;
            toolStripButton_block.Checked = false;
            toolStripButton_hatch.Checked = false;
            toolStripButton_text.Checked = false;

            toolStripStatusLabel_feature.Text = toolStripButton_line.Text;

            FilterFeaturesList();
        }

        /// <summary>
        /// This is the symbol kind. Its rows need a Block_Name other than '-'.
        /// </summary>
        private void toolStripButton_block_Click(object sender, EventArgs e)
        {
            if (toolStripButton_block.Checked) return;
            toolStripButton_line.Checked = false;
            toolStripButton_block.Checked = true;
            toolStripButton_hatch.Checked = false;
            toolStripButton_text.Checked = false;

            toolStripStatusLabel_feature.Text = toolStripButton_block.Text;

            FilterFeaturesList();
        }

        /// <summary>
        /// This is the hatch kind. Its rows need a Hatch_Name other than '-'.
        /// </summary>
        private void toolStripButton_hatch_Click(object sender, EventArgs e)
        {
            if (toolStripButton_hatch.Checked) return;
            toolStripButton_line.Checked = false;
            toolStripButton_block.Checked = false;
            toolStripButton_hatch.Checked = true;
            toolStripButton_text.Checked = false;

            toolStripStatusLabel_feature.Text = toolStripButton_hatch.Text;

            FilterFeaturesList();
        }

        /// <summary>
        /// The block definition is taken from &lt;support&gt;\Blocks\&lt;name&gt;.dwg only when the
        /// drawing lacks it. The file is read into a side database and inserted as a definition
        /// named after the file. The transaction commits only on that import path. When the block
        /// already exists, it is disposed unchanged.
        /// </summary>
        private void ImportBlockFromArchive(string blockName)
        {
            using (cadDoc.LockDocument())
            {
                string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];

                string BlocksPath = apppath + @"\Blocks";

                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    BlockTable aBlockTable = (BlockTable)aTrans.GetObject(currDB.BlockTableId, OpenMode.ForWrite);

                    // Only the part before a comma is used. For example, "A,B" looks up and
                    // imports the block "A".
                    if (blockName.Contains(','))
                    {
                        blockName = blockName.Split(',')[0];
                    }

                    if (!aBlockTable.Has(blockName))
                    {
                        try
                        {
                            string currblock = BlocksPath + @"\" + blockName + @".dwg";
                            ObjectId id;
                            using (Database newdb = new Database(false, true))
                            {
                                // The side database is created without a default drawing and is
                                // disposed once its contents are copied into currDB.
                                newdb.ReadDwgFile(currblock, System.IO.FileShare.Read, true, "");
                                // Insert with preserveSourceDatabase set to true copies the whole
                                // file's model space into a block definition of that name.
                                id = currDB.Insert(System.IO.Path.GetFileNameWithoutExtension(currblock), newdb, true);
                            }
                            aTrans.Commit();
                        }
                        catch (System.Exception ex)
                        {
                            // A missing or unreadable file shows the error with the block name and
                            // leaves the drawing unchanged. InsertBlock calls that follow still
                            // run.
                            System.Windows.Forms.MessageBox.Show(ex.Message+"\r\n"+blockName);
                            return;
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// This is the text kind. It filters on Layer_DWG, the same as lines.
        /// </summary>
        private void toolStripButton_text_Click(object sender, EventArgs e)
        {
            if (toolStripButton_text.Checked) return;
            toolStripButton_line.Checked = false;
            toolStripButton_block.Checked = false;
            toolStripButton_hatch.Checked = false;
            toolStripButton_text.Checked = true;

            toolStripStatusLabel_feature.Text = toolStripButton_text.Text;

            FilterFeaturesList();

        }

        private void CreateHatch(Entity ent, string hatchName)
        {
        }

        public DataSet tmpDS;
        public ListBox tempListBox;
        private DataView featDV;
        private DataView searchDV;
        private DataView pgDV;

        private DataTable PGList;
        private DataTable PNTList;

        /// <summary>
        /// A double-click in the feature list moves focus to the draw button, lets pending messages
        /// run so the focus change is processed, and then draws the selected row exactly as the
        /// button does.
        /// </summary>
        public void dataGridView_featlist_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            button_draw.Focus();
            System.Windows.Forms.Application.DoEvents();
            button_draw_Click(sender, e);
        }

        /// <summary>
        /// The method checks that the row defines the active kind, prepares the feature's layer
        /// with its color and with its linetype loaded from TELBEVEX.lin, makes that layer current,
        /// and runs the kind's interactive loop. The layer that was current before is put back
        /// afterwards.
        /// </summary>
        private void StartDraw(DataRowView drv)
        {
            // Focus goes to the AutoCAD window first, so the keyboard feeds the drawing prompts
            // and not the palette.
            SetFocus(_acadApp.MainWindow.Handle);
            System.Windows.Forms.Application.DoEvents();

            if (toolStripButton_line.Checked)
            {
                // An empty value or '-' means the row has no definition of this kind. The user
                // gets a command-line message, and nothing in the drawing changes.
                if (drv["Layer_DWG"].ToString().Equals("") || drv["Layer_DWG"].ToString().Equals("-"))
                {
                    ed.WriteMessage("\nامکان ترسیم عارضه خطی از جنس سطر انتخاب شده وجود ندارد.");
                    return;
                }
            }

            if (toolStripButton_block.Checked)
            {
                if (drv["Block_Name"].ToString().Equals("") || drv["Block_Name"].ToString().Equals("-"))
                {
                    ed.WriteMessage("\nامکان ترسیم نماد از جنس سطر انتخاب شده وجود ندارد.");
                    return;
                }
            }

            if (toolStripButton_hatch.Checked)
            {
                if (drv["Hatch_Name"].ToString().Equals("")||drv["Hatch_Name"].ToString().Equals("-"))
                {
                    ed.WriteMessage("\nامکان ترسیم هاشور از جنس سطر انتخاب شده وجود ندارد.");
                    return;
                }
            }

            if (toolStripButton_text.Checked)
            {
                if (drv["Layer_DWG"].ToString().Equals("") || drv["Layer_DWG"].ToString().Equals("-"))
                {
                    ed.WriteMessage("\nامکان ترسیم متن از جنس سطر انتخاب شده وجود ندارد.");
                    return;
                }
            }


            CAD_Additions ac_add = new CAD_Additions();
            
            // The current layer is saved so it can be restored once the user finishes drawing.
            ObjectId ocurrentid = currDB.Clayer;

            // Trimming the backslash keeps paths such as apppath + "\TELBEVEX.lin" from getting a
            // doubled separator.
            string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0].TrimEnd('\\');
            apppath = apppath.TrimEnd('\\');

            // At 1:500 this factor is 0.5, and at 1:2000 it is 2. CELTSCALE is set to it below, so
            // new objects carry that linetype scale.
            double ltscale = CurrentMapScale / 1000;

            // color_dwg has to be numeric. It becomes the color index of the layer.
            short ltcolor = Convert.ToInt16(drv["color_dwg"]);
            
            string layername = drv["layer_dwg"].ToString();
            // Hatches go on "<layer>_H" and texts on "<layer>_T". button_info_Click strips these
            // suffixes to find the row again.
            if (toolStripButton_hatch.Checked) layername += "_H";
            if (toolStripButton_text.Checked)
            {
                layername += "_T";
                // Text layers get color 7 unless the name is sheet_t or contains major_contour.
                // For example, "Road_T" becomes color 7, while "Major_Contour_Line_T" keeps the
                // row color.
                if (!(layername.ToLower().Equals("sheet_t")||layername.ToLower().Contains("major_contour")))
                {
                    ltcolor = 7;
                }
            }

            string linetypename = drv["style_dwg"].ToString();
            string hatchname = drv["Hatch_Name"].ToString();
            string blockname = drv["Block_Name"].ToString();
            string name = drv["Farsi_Name"].ToString();

            // The hatch angle is in degrees and defaults to 0. The hatch scale is Hatch_Scale ×
            // ltscale; for example, 2 at 1:500 gives 1.0. A non-numeric cell leaves the default
            // (angle 0, scale ltscale).
            Double hatchAngle = 0;
            Double hatchScale = CurrentMapScale / 1000;
            try { hatchAngle = Convert.ToDouble(drv["Hatch_Rotate"]); }
            catch { }
            try { hatchScale = Convert.ToDouble(drv["Hatch_Scale"]) * ltscale; }
            catch { }

            // CELTSCALE applies to objects created from here on. Existing objects keep their
            // linetype scale.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CELTSCALE", ltscale);


            try
            {
                using (cadDoc.LockDocument())
                {
                    // The style cell may hold a linetype name followed by other text. Only the
                    // part before the first separator is looked up in TELBEVEX.lin.
                    linetypename = linetypename.Split(new char[] { ',', ';', '\'', '.', '/', ' ' })[0];

                    ObjectId _linetypeid = ac_add.LoadLineTypeFromFile(linetypename, apppath + @"\TELBEVEX.lin");

                    ed.WriteMessage("\nLinetype " + linetypename + " Loaded!");

                    // The layer is created or updated with the row's color and linetype and then
                    // made current, so everything drawn below lands on it.
                    ac_add.AddLayer(layername, ltcolor, linetypename);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("clayer", layername);
                }
                // Each pass draws one polyline with the jig and then asks whether to continue. No,
                // Escape, or any exception from the jig ends the loop.
                if (toolStripButton_line.Checked)
                {
                    while (true)
                    {
                        try
                        {
                            RunBulgePolyJig();
                            PromptKeywordOptions pko = new PromptKeywordOptions("\nآیا دستور ترسیم خط " + name + " ادامه یابد؟");
                            pko.Keywords.Add("Yes");
                            pko.Keywords.Add("No");
                            pko.Keywords.Default = "Yes";
                            PromptResult pr = ed.GetKeywords(pko);
                            // Any status other than OK, such as Escape, ends the loop just as No
                            // does.
                            if (pr.Status != PromptStatus.OK) break;
                            if (pr.StringResult.ToUpper().Equals("NO")) break;
                        }
                        catch (System.Exception _e)
                        {
                            ed.WriteMessage(_e.Message);
                            break;
                        }
                    }
                }

                if (toolStripButton_block.Checked)
                {
                    // Each pass asks for a point, imports the block definition if it is missing,
                    // and inserts it with uniform scale ltscale and rotation 0. Cancelling the
                    // point prompt leaves the method, and the finally block still restores the
                    // layer.
                    while (true)
                    {
                        PromptPointOptions ppo = new PromptPointOptions("یک نقطه انتخاب کنید:\n");
                        PromptPointResult ppr = ed.GetPoint(ppo);
                        if (ppr.Status != PromptStatus.OK)
                        {
                            ed.WriteMessage("نقطه نامعتبر!\n");
                            return;
                        }
                        // The import runs on every pass but only reads the archive file while the
                        // definition is missing, so it costs one file read per session and
                        // drawing.
                        ImportBlockFromArchive(blockname);
                        ac_add.InsertBlock(ppr.Value, blockname, ltscale, ltscale, ltscale, 0, false);
                        PromptKeywordOptions pko = new PromptKeywordOptions("\nآیا دستور ترسیم نماد " + name + " ادامه یابد؟");
                        pko.Keywords.Add("Yes");
                        pko.Keywords.Add("No");
                        pko.Keywords.Default = "Yes";
                        PromptResult pr = ed.GetKeywords(pko);
                        if (pr.Status != PromptStatus.OK) break;
                        if (pr.StringResult.ToUpper().Equals("NO")) break;
                    }
                }

                if (toolStripButton_hatch.Checked)
                {
                    // Each pass picks a point inside an area, traces the enclosing boundary, and
                    // hatches it with the row's pattern. It then ties the pattern angle and origin
                    // to the pick before asking whether to continue.
                    while (true)
                    {
                        PromptPointOptions ppo = new PromptPointOptions("\nیک نقطه در داخل محدوده مورد نظر کلیک کنید :");
                        // The pick is checked against the drawing limits, and arbitrary input is
                        // allowed at the prompt.
                        ppo.LimitsChecked = true;
                        ppo.UseDashedLine = true;
                        ppo.AllowArbitraryInput = true;

                        PromptPointResult ppr = ed.GetPoint(ppo);
                        if (ppr.Status != PromptStatus.OK) break;

                        // TraceBoundary with detectIslands set to false returns the enclosing
                        // curves without inner islands. Only the first curve becomes the hatch
                        // boundary.
                        DBObjectCollection objs = ed.TraceBoundary(ppr.Value, false);
                        // When no closed boundary surrounds the pick, the message is shown and the
                        // method ends. The layer is still restored in finally.
                        if (objs.Count == 0)
                        {
                            ed.WriteMessage("محدوده معتبری یافت نشد\n");
                            return;
                        }

                        Entity ent = ((Entity)objs[0]);

                        ObjectId hatchid= ac_add.InsertHatch(ent, hatchname, hatchScale, hatchAngle);

                        Point3d ptcenter = ppr.Value;

                        using (cadDoc.LockDocument())
                        {
                            using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                            {
                                Hatch h = (Hatch)aTrans.GetObject(hatchid, OpenMode.ForWrite);
                                // The degree value from Hatch_Rotate is converted to radians. For
                                // example, 45 becomes about 0.785.
                                h.PatternAngle = hatchAngle * Math.PI / 180;

                                // Setting the origin at the picked point anchors the pattern there
                                // instead of at the drawing origin.
                                h.Origin = new Point2d(ptcenter.X, ptcenter.Y);

                                aTrans.Commit();
                            }
                            ed.UpdateScreen();
                        }


                        PromptKeywordOptions pko = new PromptKeywordOptions("\nآیا دستور ترسیم هاشور " + name + " ادامه یابد؟");
                        pko.Keywords.Add("Yes");
                        pko.Keywords.Add("No");
                        pko.Keywords.Default = "Yes";
                        PromptResult pr = ed.GetKeywords(pko);
                        if (pr.Status != PromptStatus.OK) break;
                        if (pr.StringResult.ToUpper().Equals("NO")) break;
                    }
                }

                if (toolStripButton_text.Checked)
                {
                    // Text drawing goes through the COM application object, because the style
                    // setup and the KATEB command are sent as command strings.
                    AcadApplication acAppl = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                    // SendCommand queues these commands; the host runs them after this handler
                    // returns. Each "\n" answers one -STYLE prompt.
                    acAppl.ActiveDocument.SendCommand("-style\nTELBEVEX_NaskhC\nNASKHEC.SHX\n\n\n\ny\nn\n");
                    acAppl.ActiveDocument.SendCommand("KATEB\n");
                    // The queued KATEB writes on the current layer, so the feature's layer stays
                    // current instead of the one current before drawing.
                    ocurrentid = currDB.Clayer;
                }
                // Restores the layer that was current before drawing, or the feature's layer after
                // text, on the normal path.
                using (cadDoc.LockDocument())
                {
                    currDB.Clayer = ocurrentid;
                }
            }
            catch (System.Exception ex)
            {                
                // The message shows the support path, the linetype name and the error, since a
                // missing linetype in TELBEVEX.lin is a likely cause of failure here.
                MessageBox.Show(apppath + "\r\n" + linetypename + "\r\n"+ex.Message);
                using (cadDoc.LockDocument())
                {
                    currDB.Clayer = ocurrentid;
                }
            }
            finally
            {
                // The layer that was current before drawing is put back on every path, including
                // errors, except after a text command was queued.
                using (cadDoc.LockDocument())
                {
                    currDB.Clayer = ocurrentid;
                }
            }
        }

        /// <summary>
        /// The polyline is built by dragging the jig repeatedly. An OK result adds a trailing
        /// vertex and drags again. None (Enter) drops the trailing vertex and appends the open
        /// polyline. The undo keyword drops a vertex. The close keyword drops it and appends a
        /// closed polyline. Any other status terminates the jig without adding anything.
        /// </summary>
        private void RunBulgePolyJig()
        {
            // The jig takes the current UCS, so the vertices it collects follow the user's
            // coordinate system.
            BulgePolyJig jig = new BulgePolyJig(ed.CurrentUserCoordinateSystem);

            while (true)
            {
                PromptResult res = ed.Drag(jig);
                switch (res.Status)
                {
                    case PromptStatus.OK:
                        jig.AddDummyVertex();
                        break;
                    case PromptStatus.None:
                        jig.RemoveLastVertex();
                        jig.Append();
                        return;
                    // A keyword that is neither undo nor close simply continues dragging.
                    case PromptStatus.Keyword:
                        if (jig.IsUndoing)
                            jig.RemoveLastVertex();
                        else if (jig.IsClosing)
                        {
                            jig.RemoveLastVertex();
                            jig.Append(true);
                            return;
                        }

                        continue;
                    // Cancel and other statuses call Terminate and return, so nothing is appended.
                    default:
                        jig.Terminate();
                        return;
                }
            }
        }

        /// <summary>
        /// Every keystroke rebuilds the search filter. The search row is 100 pixels high while the
        /// box has text and collapses to 0 when it is empty.
        /// </summary>
        private void toolStripTextBox_filter_TextChanged(object sender, EventArgs e)
        {
            FilterSearchList(toolStripTextBox_filter.Text);
            if (toolStripTextBox_filter.Text == "")
            {
                tableLayoutPanel2.RowStyles[3].Height = 0;
            }
            else
            {
                tableLayoutPanel2.RowStyles[3].Height = 100;
            }
        }                

        /// <summary>
        /// Picking a preset takes its Tag as the new scale. Picking the custom item opens
        /// CustomScaleForm, and a cancelled dialog returns with nothing changed. The chosen scale
        /// is checked in the menu and saved to the settings. A real change shows a notice that
        /// earlier drawings keep their old scale.
        /// </summary>
        private void toolStripDropDownButton_scale_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The old value is kept so the notice at the end appears only when the scale actually
            // changed.
            double oldscale = CurrentMapScale;

            if (e.ClickedItem.Text.Contains("دلخواه"))
            {
                // Storing the current scale in the custom item's Tag means the dialog opens with
                // the scale in use. For example, at 1:500 it starts at 500.
                e.ClickedItem.Tag = CurrentMapScale;

                CustomScaleForm dlg = new CustomScaleForm(CurrentMapScale);
                dlg.Font = this.Font;
                dlg.CustomScale = Convert.ToDouble(toolStripMenuItem_customscale.Tag);
                DialogResult dlgres = dlg.ShowDialog();
                if(dlgres!=System.Windows.Forms.DialogResult.OK)
                return;
                CurrentMapScale = dlg.CustomScale;
                ToolStripMenuItem tsmi1 = (ToolStripMenuItem)e.ClickedItem;
                tsmi1.Checked = true;
                toolStripDropDownButton_scale.Text = "1:" + CurrentMapScale.ToString();
                // The entered value goes into the Tag, because the loop below reads the new scale
                // from the clicked item's Tag. Entering 750 therefore saves 750 and shows "1:750".
                e.ClickedItem.Tag = CurrentMapScale;
            } 

            foreach (ToolStripDropDownItem item in toolStripDropDownButton_scale.DropDownItems)
            {
                if (
                    !item.GetType().Equals(typeof(ToolStripMenuItem))
                    )
                {
                    continue;
                }
                ToolStripMenuItem tsmi = (ToolStripMenuItem)item;
                tsmi.Checked = false;
                if (e.ClickedItem.Equals(item))
                {
                    tsmi.Checked = true;
                    CurrentMapScale = Convert.ToDouble(item.Tag);
                    Settings.Default.CurrentMapScale = CurrentMapScale;
                    Settings.Default.Save();
                    // Presets show their own text, such as "1:2000". The custom item keeps the
                    // "1:<value>" text set above.
                    if (!item.Text.Contains("دلخواه"))
                        toolStripDropDownButton_scale.Text = tsmi.Text;
                }
            }
            if (oldscale != CurrentMapScale)
            {
                DialogResult res= MessageBox.Show("توجه داشته باشید که مقیاس ترسیمات پیشین تغییر نمی کند و مقیاس جدید فقط برای ترسیمات آتی مورد استفاده قرار خواهد گرفت.", "پیام سیستم", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            }
        }
        /// <summary>
        /// After a Yes answer, the method sets the pattern scale of every hatch, the scale factors
        /// of every block reference, and the linetype scale of every polyline in the drawing to one
        /// factor, then regenerates. Equal scales or a No answer leave everything as it is.
        /// </summary>
        private void UpdateElementsScale(double oldMapScale,double currentMapScale) 
        {
                        
            if (oldMapScale == currentMapScale) return;
            DialogResult res = MessageBox.Show("مقیاس ترسیم نقشه از 1:" + oldMapScale.ToString() + " به 1:" + currentMapScale.ToString() + " تغییر یافت\r\nآیا تمامی ترسیمات پیشین به روز رسانی شود؟", "پیام سیستم", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            if (res == DialogResult.No) return;
            
            toolStripProgressBar1.Visible = true;
            toolStripProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            
            CAD_Additions ac_add = new CAD_Additions();

            ac_add.ZoomExtents();

            // The factor comes from the CurrentMapScale property. The currentMapScale argument
            // only feeds the equality test and the message.
            double newScaleFactor=CurrentMapScale / 1000;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CELTSCALE", newScaleFactor);
            
            #region Hatch
            // This DXF type filter matches every hatch entity in the drawing, whatever its layer.
            TypedValue[] filList = new TypedValue[1] { 
                                        new TypedValue((int)DxfCode.Start, "HATCH") 
                                        };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult res2 = ed.SelectAll(filter);
            if (res2.Status == PromptStatus.OK)
            {
                using (cadDoc.LockDocument())
                {
                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId item in res2.Value.GetObjectIds())
                        {
                            Hatch hatch = (Hatch)aTrans.GetObject(item, OpenMode.ForWrite);
                            hatch.PatternScale = newScaleFactor;
             
                            // EvaluateHatch(true) rebuilds the pattern lines so the new scale
                            // shows without a regeneration.
                            hatch.EvaluateHatch(true);
                        }
                        aTrans.Commit();
                    }
                }
            }
            #endregion

            #region Blocks
            filList = new TypedValue[1] { 
                                        new TypedValue((int)DxfCode.Start, "INSERT") 
                                        };
            filter = new SelectionFilter(filList);
            res2 = ed.SelectAll(filter);
            if (res2.Status == PromptStatus.OK)
            {
                using (cadDoc.LockDocument())
                {
                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId item in res2.Value.GetObjectIds())
                        {
                            BlockReference bref = (BlockReference)aTrans.GetObject(item, OpenMode.ForWrite);
                            // Each reference gets the same factor on all three axes. At 1:2000
                            // that is (2, 2, 2), whatever its previous scale.
                            bref.ScaleFactors = new Scale3d(newScaleFactor, newScaleFactor, newScaleFactor);
                        }
                        aTrans.Commit();
                    }
                }
            }
            #endregion

            #region Polylines
            // The or-group matches both lightweight and old-style polylines.
            filList = new TypedValue[4] { 
                                        new TypedValue((int)DxfCode.Operator, "<or"),
                                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,
                                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                                        new TypedValue((int)DxfCode.Operator, "or>")
                                        };

            filter = new SelectionFilter(filList);
            res2 = ed.SelectAll(filter);
            if (res2.Status == PromptStatus.OK)
            {
                using (cadDoc.LockDocument())
                {
                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId item in res2.Value.GetObjectIds())
                        {
                            Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForWrite);
                            ent.LinetypeScale = newScaleFactor;
                        }
                        aTrans.Commit();
                    }
                }
            }
            #endregion
            // Regen redraws the linetype patterns at their new scales.
            ed.Regen();
            ed.UpdateScreen();
                        
            toolStripProgressBar1.Visible = false;
        }

        /// <summary>
        /// A new category refilters the feature list with the active kind.
        /// </summary>
        private void toolStripComboBox_category_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterFeaturesList();
        }

        /// <summary>
        /// Toggling favorites switches FilterFeaturesList between favorites mode and the category
        /// and kind filter.
        /// </summary>
        private void toolStripButton_favorites_CheckedChanged(object sender, EventArgs e)
        {
            FilterFeaturesList();
        }

        /// <summary>
        /// Column 0 is bound to the integer favorite value, which is swapped for an image at
        /// display time. 0 gives Transparent_16 and 1 gives Favorite_16, the two images in
        /// imageList1.
        /// </summary>
        private void dataGridView_featlist_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {                
                // Only 0 and 1 have images in imageList1.
                e.Value = imageList1.Images[(int)e.Value];
            }
        }

        private void dataGridView_featlist_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A header click gives -1 for the row or the column.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || dataGridView_featlist.Columns[e.ColumnIndex].DataPropertyName != "favorite")
                return;
            string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            DataRowView drv = (DataRowView)dataGridView_featlist.Rows[e.RowIndex].DataBoundItem;
            // The value is flipped: Convert.ToBoolean(0) is false, ! makes it true, and
            // Convert.ToInt16 yields 1, and the reverse for 1. In favorites mode an unfavorited
            // row leaves the list at once, since featDV filters on favorite=1.
            drv["favorite"] = Convert.ToInt16(!Convert.ToBoolean(drv["favorite"]));
            dataSet_standard.Tables["standard"].AcceptChanges();
            // The whole dataset is written back to the XML cache, so favorites survive restarts,
            // and LoadData reads them from there.
            dataSet_standard.WriteXml(apppath + @"\standard_ZAMINI.xml", XmlWriteMode.WriteSchema);
            dataGridView_featlist.Update();
        }

        /// <summary>
        /// The method draws with the first selected row. MultiSelect is off, so that is the only
        /// selected row.
        /// </summary>
        private void button_draw_Click(object sender, EventArgs e)
        {
            if (dataGridView_featlist.SelectedRows.Count == 0) return;
            if (dataGridView_featlist.SelectedRows[0].Index == -1) return;
            button_draw.Focus();
            DataRowView drv = (DataRowView)dataGridView_featlist.SelectedRows[0].DataBoundItem;
            StartDraw(drv);
        }

        /// <summary>
        /// The user picks an entity. Its .NET type and layer decide the feature kind and the row of
        /// the standard table, and a message box shows the kind, category and Farsi name. An
        /// unknown layer gives a command-line message instead.
        /// </summary>
        private void button_info_Click(object sender, EventArgs e)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = false;
            pso.MessageForAdding = "\nیک عارضه انتخاب کنید:";

            TypedValue[] tv = new TypedValue[7] { 
                new TypedValue((int)DxfCode.Operator,"<or"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,
                new TypedValue((int)DxfCode.Start, "POLYLINE"),
                new TypedValue((int)DxfCode.Start,"INSERT"),
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.Start, "HATCH"),
                new TypedValue((int)DxfCode.Operator,"or>")
            };
            SelectionFilter sf = new SelectionFilter(tv);
            PromptSelectionResult psr = ed.GetSelection(pso);
            if (psr.Status != PromptStatus.OK)
            {
                ed.WriteMessage("\nعارضه معتبری انتخاب نشد");
                return;
            }
                
            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)aTrans.GetObject(psr.Value.GetObjectIds()[0], OpenMode.ForRead);
                    // This is the last segment of the type name in upper case. For example,
                    // Autodesk.AutoCAD.DatabaseServices.BlockReference gives "BLOCKREFERENCE", and
                    // DBText gives "DBTEXT".
                    string typeName = ent.GetType().ToString().ToUpper().Split('.')[ent.GetType().ToString().ToUpper().Split('.').Length -1];
                    
                    string layername = ent.Layer;

                    string msg = "";
                    string entType = "";
                    
                    // Type names not listed leave entType empty, and the lookup still runs on the
                    // raw layer name.
                    switch (typeName)
                    {
                        case "POLYLINE":
                        case "LWPOLYLINE":
                        case "ARC":
                        case "LINE":
                        case "POLYLINE2D":
                        case "2DPOLYLINE":
                        case "CIRCLE":
                            entType="خط"; 
                            break;
                        case "BLOCKREFERENCE": 
                            entType="نماد"; 
                            break;
                        case "HATCH":
                            entType = "هاشور";
                            // The regex removes only a trailing "_H", so "Road_H" becomes "Road"
                            // while "Road_HX" stays as it is. This undoes the suffix that
                            // StartDraw adds to hatch layers.
                            layername = System.Text.RegularExpressions.Regex.Replace(layername, "_H$", "");
                            break;
                        case "DBTEXT":
                            entType = "متن";
                            layername = System.Text.RegularExpressions.Regex.Replace(layername, "_T$", "");
                            break;
                    }
                    DataRow[] drv;

                    // Quotes are doubled for the Select expression. When several rows share a
                    // layer, the first one is reported.
                    drv = dataSet_standard.Tables["standard"].Select("Layer_DWG='"+layername.Replace("'", "''")+"'");

                    if (drv.Length == 0)
                    { ed.WriteMessage("\nعارضه شناسایی نشد");
                    return;
                    }
                    msg += "نوع عارضه: " + entType  + "\r\nدسته بندی: " + drv[0]["Class"].ToString() + "\r\nنام: "+drv[0]["Farsi_Name"].ToString();

                    MessageBox.Show(msg,"اطلاعات عارضه", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    return;
                }
            }
        }

        /// <summary>
        /// The method sets up the layer of the selected row: it loads the linetype if missing, sets
        /// color and lineweight, and makes the layer current. It then converts entities the user
        /// selects according to the active kind. Unlike StartDraw, text layers keep the row color
        /// here.
        /// </summary>
        private void button_convert_Click(object sender, EventArgs e)
        {
            if (dataGridView_featlist.SelectedRows.Count == 0) return;
            if (dataGridView_featlist.SelectedRows[0].Index == -1) return;

            DataRowView drv = (DataRowView)dataGridView_featlist.SelectedRows[0].DataBoundItem;
            
            CAD_Additions ac_add = new CAD_Additions();
            
            string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];

            // Example: at 1:1000 the factor is 1. It sets CELTSCALE and is the default hatch
            // scale.
            double ltscale = CurrentMapScale / 1000;

            short ltcolor = Convert.ToInt16(drv["color_dwg"]);
            
            string layername = drv["layer_dwg"].ToString();
            if (toolStripButton_hatch.Checked) layername += "_H";
            if (toolStripButton_text.Checked) layername += "_T";
            string linetypename = drv["style_dwg"].ToString();
            
            string hatchname = drv["Hatch_Name"].ToString();
            string blockname = drv["Block_Name"].ToString();
            // weight_dwg is in millimetres. A missing or non-numeric value leaves 0.
            Double weight = 0;
            Double hatchAngle = 0;
            Double hatchScale = CurrentMapScale / 1000;
            try { weight = Convert.ToDouble(drv["weight_dwg"]); }
            catch { }
            try { hatchAngle = Convert.ToDouble(drv["Hatch_Rotate"]); }
            catch { }
            try { hatchScale = Convert.ToDouble(drv["Hatch_Scale"]) * ltscale; }
            catch { }
            // Weight 0 maps to LineWeight000, and 0.2, 0.3, 0.4 and 0.5 map to their enum members.
            // Any other value, such as 0.25, leaves ByLayer.
            LineWeight  lweight = LineWeight.ByLayer;
            if (weight == 0) lweight = LineWeight.LineWeight000;
            else if (weight == 0.2) lweight = LineWeight.LineWeight020;
            else if (weight == 0.3) lweight = LineWeight.LineWeight030;
            else if (weight == 0.4) lweight = LineWeight.LineWeight040;
            else if (weight == 0.5) lweight = LineWeight.LineWeight050;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CELTSCALE", ltscale);

            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable aLayerTable = (LayerTable)aTrans.GetObject(currDB.LayerTableId, OpenMode.ForWrite);
                    LinetypeTable aLineTypeTable = (LinetypeTable)aTrans.GetObject(currDB.LinetypeTableId, OpenMode.ForWrite);

                    // Only the part before a comma is used as the linetype name. For example,
                    // "A,B" loads "A".
                    if (linetypename.Contains(','))
                    {
                        linetypename = linetypename.Split(',')[0];
                    }

                    // The linetype is loaded from the TELBEVEX.lin copy written at load time, and
                    // only when the drawing lacks it.
                    if (!aLineTypeTable.Has(linetypename))
                    {
                        try
                        {
                            currDB.LoadLineTypeFile(linetypename, apppath.TrimEnd('\\') + @"\TELBEVEX.lin");
                        }
                        catch (System.Exception)
                        {
                            // Without the linetype the layer cannot be set up, so nothing is
                            // converted.
                            ed.WriteMessage("\nخطا در فراخوانی فایل نوع خط!");
                            return;
                        }
                    }

                    // A new layer is created with the row's color, linetype and weight. An
                    // existing layer is overwritten with the same values, so a conversion also
                    // refreshes a layer already in the drawing.
                    if (!aLayerTable.Has(layername))
                    {
                        LayerTableRecord aLayerTableRecord = new LayerTableRecord();
                        aLayerTableRecord.Name = layername;
                        aLayerTableRecord.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByColor, ltcolor);
                        aLayerTableRecord.LinetypeObjectId = aLineTypeTable[linetypename];
                        aLayerTableRecord.LineWeight = lweight;
                        aLayerTable.Add(aLayerTableRecord);
                        aTrans.AddNewlyCreatedDBObject(aLayerTableRecord, true);
                        aTrans.Commit();
                    }
                    else
                    {
                        LayerTableRecord aLayerTableRecord  = (LayerTableRecord)aTrans.GetObject(aLayerTable[layername], OpenMode.ForWrite);
                        aLayerTableRecord.Name = layername;
                        aLayerTableRecord.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByColor, ltcolor);
                        aLayerTableRecord.LinetypeObjectId = aLineTypeTable[linetypename];
                        aLayerTableRecord.LineWeight = lweight;
                        aTrans.Commit();
                    }
                }
                // The layer is made current after the commit, when it is sure to exist.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("clayer", layername);
            }
            
            if (toolStripButton_line.Checked)
            {
                // The polyline conversion gets hatchScale as its linetype scale. That is
                // Hatch_Scale × ltscale, or ltscale when the row has no usable Hatch_Scale.
                ConvertSelectedPolyLines(drv, layername, hatchScale, weight);
            }

            if (toolStripButton_block.Checked)
            {
                // Symbols reuse the same scale value as a uniform block scale.
                ConvertSelectedBlocks(drv, layername, blockname, hatchScale);
            }

            if (toolStripButton_hatch.Checked)
            {
                ConvertSelectedHatchs(drv, layername, hatchname, hatchScale, hatchAngle);
            }

            if (toolStripButton_text.Checked)
            {
                ConvertSelectedTexts(drv, layername);
            }
        }

        /// <summary>
        /// The method selects polylines and moves them onto the feature layer. Lineweight, linetype
        /// and color switch to ByLayer so the layer's settings show, and each polyline gets the
        /// given linetype scale. Cancelling the selection does nothing.
        /// </summary>
        private void ConvertSelectedPolyLines(DataRowView drv, string layerName, double plScale, double plWeight) 
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = false;
            pso.MessageForAdding = "\nعوارض مورد نظر را انتخاب کنید:";

            TypedValue[] tv = new TypedValue[4] { 
                new TypedValue((int)DxfCode.Operator,"<or"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,
                new TypedValue((int)DxfCode.Start, "POLYLINE"),
                new TypedValue((int)DxfCode.Operator,"or>")
            };
            SelectionFilter sf = new SelectionFilter(tv);
            PromptSelectionResult psr = ed.GetSelection(pso,sf);

            if (psr.Status != PromptStatus.OK) return;
            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    LinetypeTable aLineTypeTable = (LinetypeTable)aTrans.GetObject(currDB.LinetypeTableId, OpenMode.ForWrite);

                    foreach (ObjectId item in psr.Value.GetObjectIds())
                    {
                        Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForWrite);
                        ent.Layer=layerName;
                        ent.LineWeight = LineWeight.ByLayer;
                        // Indexing the linetype table with "ByLayer" gives the ByLayer linetype
                        // record, so the layer's linetype applies.
                        ent.LinetypeId = aLineTypeTable["ByLayer"];
                        ent.LinetypeScale = plScale;
                        // Color index 256 is ByLayer.
                        ent.ColorIndex = 256;

                    }
                    aTrans.Commit();
                }
            }
        }

        /// <summary>
        /// The user selects block references or points. Each block reference is replaced by the
        /// feature's block at the same position, with uniform scale and rotation 0, and the old
        /// reference is erased. A point gets a block placed on it and stays in the drawing.
        /// </summary>
        private void ConvertSelectedBlocks(DataRowView drv, string layerName, string blockName, double blockScale)
        {
            CAD_Additions ac_add = new CAD_Additions();

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = false;
            pso.MessageForAdding = "\nعوارض مورد نظر را انتخاب کنید:";

            // Points are accepted as well, so survey points can become symbols directly.
            TypedValue[] tv = new TypedValue[4] { 
                new TypedValue((int)DxfCode.Operator,"<or"),
                new TypedValue((int)DxfCode.Start, "INSERT") ,
                new TypedValue((int)DxfCode.Start, "POINT"),
                new TypedValue((int)DxfCode.Operator,"or>")
            };
            SelectionFilter sf = new SelectionFilter(tv);
            PromptSelectionResult psr = ed.GetSelection(pso,sf);

            if (psr.Status != PromptStatus.OK) return;
            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    LinetypeTable aLineTypeTable = (LinetypeTable)aTrans.GetObject(currDB.LinetypeTableId, OpenMode.ForWrite);

                    foreach (ObjectId item in psr.Value.GetObjectIds())
                    {
                        // The import runs once per selected entity but only reads the archive
                        // while the definition is missing.
                        ImportBlockFromArchive(blockName);
                        Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForRead);
                        // A type name containing "block" identifies a BlockReference. Everything
                        // else the filter lets through is a DBPoint.
                        if (ent.GetType().ToString().ToLower().Contains("block"))
                        {
                            BlockReference bt = (BlockReference)aTrans.GetObject(item, OpenMode.ForWrite);
                            ac_add.InsertBlock(bt.Position, blockName, blockScale, blockScale, blockScale, 0, false);
                            // The old reference is erased only after the replacement has been
                            // inserted at its position.
                            bt.Erase();
                        }
                        else 
                        {
                            DBPoint bt = (DBPoint)aTrans.GetObject(item, OpenMode.ForWrite);
                            ac_add.InsertBlock(bt.Position, blockName, blockScale, blockScale, blockScale, 0, false);
                        }

                    }
                    aTrans.Commit();
                }
            }

        }
        
        /// <summary>
        /// Each selected hatch gets the row's angle in radians, its scale, its predefined pattern
        /// and the feature layer.
        /// </summary>
        private void ConvertSelectedHatchs(DataRowView drv, string layerName, string hatchName, double hatchScale, double hatchRotation)
        {
            CAD_Additions ac_add = new CAD_Additions();

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = false;
            pso.MessageForAdding = "\nعوارض مورد نظر را انتخاب کنید:";

            TypedValue[] tv = new TypedValue[1] { 
                new TypedValue((int)DxfCode.Start, "HATCH"),                
            };
            SelectionFilter sf = new SelectionFilter(tv);
            PromptSelectionResult psr = ed.GetSelection(pso,sf);

            if (psr.Status != PromptStatus.OK) return;
            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    LinetypeTable aLineTypeTable = (LinetypeTable)aTrans.GetObject(currDB.LinetypeTableId, OpenMode.ForWrite);

                    foreach (ObjectId item in psr.Value.GetObjectIds())
                    {
                        Hatch hatch = (Hatch)aTrans.GetObject(item, OpenMode.ForWrite);
                        hatch.PatternAngle = hatchRotation * Math.PI / 180;
                        // Angle and scale are set before SetHatchPattern, because the pattern
                        // lines are generated from the values in place when the pattern is set.
                        hatch.PatternScale=hatchScale;

                        hatch.SetHatchPattern(HatchPatternType.PreDefined, hatchName);

                        hatch.Layer = layerName;

                    }
                    aTrans.Commit();
                }
            }

        }
        
        /// <summary>
        /// Selected single-line texts move onto the feature's "_T" layer with lineweight and
        /// linetype set to ByLayer. Their color and text style are left as they are.
        /// </summary>
        private void ConvertSelectedTexts(DataRowView drv, string layerName)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = false;
            pso.MessageForAdding = "\nعوارض مورد نظر را انتخاب کنید:";

            TypedValue[] tv = new TypedValue[1] { 
                new TypedValue((int)DxfCode.Start, "TEXT"),                
            };
            SelectionFilter sf = new SelectionFilter(tv);
            PromptSelectionResult psr = ed.GetSelection(pso,sf);

            if (psr.Status != PromptStatus.OK) return;

            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    LinetypeTable aLineTypeTable = (LinetypeTable)aTrans.GetObject(currDB.LinetypeTableId, OpenMode.ForWrite);

                    foreach (ObjectId item in psr.Value.GetObjectIds())
                    {
                        Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForWrite);
                        ent.Layer = layerName;
                        ent.LineWeight = LineWeight.ByLayer;
                        ent.LinetypeId = aLineTypeTable["ByLayer"];
                    }
                    aTrans.Commit();
                }
            }
        }
        
        #region Station
        /// <summary>
        /// The station dialog supplies a table of points with name, x, y and z. The clicked item's
        /// Tag picks the block and the layer. Each point gets the station block, an elevation label
        /// and a name label, all on the station layer and all sized by the map scale.
        /// </summary>
        private void toolStripDropDownButton_station_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            StationManager dlg = new StationManager();
            // DoEvents and the short sleep let the dropdown close and repaint before the modal
            // dialog opens.
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(1);
            DialogResult res = dlg.ShowDialog();

            if (res != System.Windows.Forms.DialogResult.OK) return;

            // For example, the Tag "Main" gives the block "Telbevex_Main_STATION" on the layer
            // "Main_STATION".
            string blockname = "Telbevex_" + e.ClickedItem.Tag.ToString() + "_STATION";
            string stationLayer = e.ClickedItem.Tag.ToString() + "_STATION";
            CAD_Additions ac_add = new CAD_Additions();
            ImportBlockFromArchive(blockname);

            double ltscale = CurrentMapScale / 1000;
            // The label height is 2.5 × scale factor, so 2.5 units at 1:1000 and 1.25 at 1:500.
            double hsize = 2.5 * ltscale;
            
            using (cadDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    foreach (DataRow drv in dlg.PointsList.Rows)
                    {
                        string name = drv["name"].ToString().Trim();
                        double x = Convert.ToDouble(drv["x"]);
                        double y = Convert.ToDouble(drv["y"]);
                        double z = Convert.ToDouble(drv["z"]);

                        Point3d pt = new Point3d(x, y, z);
                        ac_add.InsertBlock(pt, blockname, stationLayer, ltscale, ltscale, ltscale, 0, false);

                        // The ITALIC text style is created or fetched for each point, and both
                        // labels use it.
                        ObjectId textsid = ac_add.AddNewTextStyle("Telbevex_ITALIC", "ITALICC.shx");


                        // |z| is written with three decimals and the dot is spaced out. A '/'
                        // decimal separator, if the culture writes one, is treated the same way.
                        // For example, z = -12.3456 gives "12.346" and then "12 . 346".
                        string ptzstr = string.Format("{0:0.000}", Math.Abs(z));
                        ptzstr = ptzstr.Replace(".", " . ").Replace("/", " . ");
                        // LastIndexOf('.') counts the characters before the dot. For "12 . 346"
                        // that is 3, so at 1:1000 (hsize 2.5) the offset is 1.3333333333·2.5 +
                        // 2·2.5, about 8.33.
                        double offsetx = (1.3333333333 * hsize) + (ptzstr.LastIndexOf('.') - 1) * hsize;
                        Point3d ptz = new Point3d(x - offsetx + 0.47459716 * ltscale, y - 0.120 * ltscale - hsize / 3, z);
                        // The text always shows |z|. A negative elevation only moves the label a
                        // further 0.6 × scale factor to the left.
                        if (z < 0)
                        {
                            ptz = new Point3d(x - offsetx + 0.47459716 * ltscale - 0.6 * ltscale, y - 0.120 * ltscale - hsize / 3, z);
                        }
                        ac_add.InsertText(ptzstr, ptz, hsize, 0, stationLayer, 256, AttachmentPoint.BottomLeft, textsid);

                        // The name label is shifted left by (1.3333333333 + name length)·hsize /
                        // 2.5 and raised by 5.1 × scale factor minus hsize/3. For the name "S12"
                        // at 1:1000 that is about 4.33 to the left and 4.27 up.
                        offsetx = (1.3333333333 * hsize) + name.Length * hsize;
                        Point3d pt1 = new Point3d(x - offsetx /2.5, y + 3.4 * ltscale*1.5 - hsize / 3, z); 
                        ac_add.InsertText(name, pt1, hsize, 0, stationLayer, 256, AttachmentPoint.BottomLeft, textsid);
                    }

                    // All blocks and labels for the dialog's points are committed together.
                    tr.Commit();
                }
            }

        }
        #endregion

        #region SpotHeights
        /// <summary>
        /// The dropdown is closed and the whole palette is disabled while the chosen spot-height
        /// action runs, so the panel cannot start a second command meanwhile.
        /// </summary>
        private void toolStripDropDownButton_spotheight_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            toolStripDropDownButton_spotheight.DropDown.Close();

            tableLayoutPanel2.Enabled = false;
            Thread.Sleep(1);
            System.Windows.Forms.Application.DoEvents();
            // Menu Tags 0, 1 and 2 pick drawing from a file, point-to-text conversion and density
            // reduction. The panel is enabled again even when the action throws.
            try
            {
                switch (Convert.ToInt16(e.ClickedItem.Tag))
                {
                    case 0:
                        OpenFileDialog ofd = new OpenFileDialog();
                        // Only .txt files are offered. A cancelled file dialog ends the action
                        // without drawing.
                        ofd.Filter="Delimited Text Files (*.txt)|*.txt";

                        DialogResult dlg = ofd.ShowDialog();
                        if (dlg != System.Windows.Forms.DialogResult.OK) break;
                        DrawSpotHeightFromFile(ofd.FileName);
                        break;
                    case 1: ConvertSpotHeightToSpotText(); break;
                    case 2: DecreaseHeightPoints(); break;
                }
            }
            finally
            {
                tableLayoutPanel2.Enabled = true;
                System.Windows.Forms.Application.DoEvents();
            }
        }
        
        /// <summary>
        /// Crowded spot heights are thinned. Around each visible Spot_Text label, other labels
        /// crossing a margin window are examined. A neighbour whose probe point has no other
        /// non-point entity moves to Spot_Text_off, and the Spot_Height points inside that probe
        /// window move to Spot_Height_off. Nothing is deleted; the entities only change layer.
        /// </summary>
        private void DecreaseHeightPoints()
        {
            CAD_Additions ac_add = new CAD_Additions();
            double ltscale = CurrentMapScale / 1000;
            ProgressMeter pm = new ProgressMeter();

            using (cadDoc.LockDocument())
            {
                CAD_Additions ac = new CAD_Additions();
                // The view is zoomed to Spot_Text first, because window selections only see what
                // is on screen.
                ac.ZoomToLayer("Spot_Text", false);
                // Color 6 is used for both "off" layers.
                ac.AddLayer("Spot_Text_off", 6);                
                ac.AddLayer("Spot_Height_off", 6);

                TypedValue[] tv1 = 
                    new TypedValue[4] { 
                        new TypedValue((int)DxfCode.Operator,"<and"),
                        new TypedValue((int)DxfCode.Start,"TEXT"),
                        new TypedValue((int)DxfCode.LayerName,"Spot_Text"),
                        new TypedValue((int)DxfCode.Operator,"and>")};

                TypedValue[] tv2 = 
                    new TypedValue[4] { 
                        new TypedValue((int)DxfCode.Operator,"<and"),
                        new TypedValue((int)DxfCode.Start,"POINT"),
                        new TypedValue((int)DxfCode.LayerName,"Spot_Height"),
                        new TypedValue((int)DxfCode.Operator,"and>")};

                TypedValue[] tv3 = 
                    new TypedValue[3] { 
                        new TypedValue((int)DxfCode.Operator,"<not"),
                        new TypedValue((int)DxfCode.Start,"POINT"),
                        new TypedValue((int)DxfCode.Operator,"not>")};

                SelectionFilter sf = new SelectionFilter(tv1);
                SelectionFilter sfPoints = new SelectionFilter(tv2);
                // sfAny accepts every entity type except POINT. It is the test for whether
                // anything other than a point sits at a label's probe point.
                SelectionFilter sfAny = new SelectionFilter(tv3);

                // The set of labels to visit is fixed here. Labels moved to the off layer later in
                // the pass are still visited, and the layer test below skips them.
                PromptSelectionResult psr = ed.SelectAll(sf);

                if (psr.Status != PromptStatus.OK)
                {
                    System.Windows.Forms.MessageBox.Show("عوارض معتبری یافت نشد.", "پیام سیستم", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RightAlign);
                    return;
                }
                pm.SetLimit(psr.Value.Count);
                double offset = 0;

                // The user enters a margin percentage. Enter keeps 0, and values are clamped to
                // 0–10000.
                PromptDoubleOptions pdo = new PromptDoubleOptions("\nلطفاً درصد افزایش حاشیه بررسی تداخل را وارد کنید (بین 0 تا 10000) (مقدار پیشفرض:0)");
                pdo.AllowNegative = false;
                pdo.AllowNone = true;
                pdo.AllowZero = true;
                pdo.DefaultValue=0;

                PromptDoubleResult pdr=    ed.GetDouble(pdo);
                if (pdr.Status == PromptStatus.OK)
                {
                    if (pdr.Value < 0)
                    {
                        offset=0;
                    }
                    else if (pdr.Value > 10000)
                    {
                        offset = 10000;
                    }
                    else { offset = pdr.Value; }
                }
                
                pm.Start("در حال پردازش نقاط ارتفاعی");
                foreach (ObjectId item in psr.Value.GetObjectIds())
                {
                    pm.MeterProgress();
                    System.Windows.Forms.Application.DoEvents();
                    // Each label gets its own transaction and is committed before the next one, so
                    // labels hidden earlier are already on the off layer when later labels are
                    // tested.
                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForRead);
                        // A label already moved to an off layer does not hide others, so a hidden
                        // label cannot thin out its own neighbourhood.
                        if (ent.Layer.ToLower().Contains("spot_text_off") || ent.Layer.ToLower().Contains("spot_height_off"))
                        {
                            continue;
                        }

                        Extents3d iext = ent.Bounds.Value;
                        // Zooming to the label before the crossing-window selection keeps the
                        // window on screen, where selection works.
                        ac_add.ZoomToObject(item, false, 0.1);

                        double width = iext.MaxPoint.X - iext.MinPoint.X;
                        double height = iext.MaxPoint.Y - iext.MinPoint.Y;

                        // Each side grows by offset/200 of the label's size. For a label 4 units
                        // wide with offset 50, that adds 1 unit on each side, giving a window 6
                        // units wide.
                        PromptSelectionResult psr1= ed.SelectCrossingWindow(new Point3d(iext.MaxPoint.X + (offset / 200) * width, iext.MaxPoint.Y+(offset/200)*height, iext.MaxPoint.Z), new Point3d(iext.MinPoint.X - (offset / 200) * width, iext.MinPoint.Y - (offset / 200) * height, iext.MinPoint.Z),sf);

                        if (psr1.Status == PromptStatus.OK)
                        {
                            foreach (ObjectId item1 in psr1.Value.GetObjectIds())
                            {
                                // The label being visited appears in its own window and is
                                // skipped.
                                if (item1.Equals(ent.ObjectId))
                                    continue;
                                DBText text = (DBText)aTrans.GetObject(item1,OpenMode.ForWrite);
                                Extents3d itextext=  text.Bounds.Value;

                                // The probe point lies 2.14285714 × text height to the right of
                                // the label's insertion point. That is the same x offset
                                // ConvertSpotHeightToSpotText and DrawSpotHeightFromFile use to
                                // place labels left of their points.
                                Point3d textpt = new Point3d(text.Position.X + 2.14285714 * text.Height, text.Position.Y + 0.0476162 * text.Height, text.Position.Z);
                                
                                // The probe is a square 0.01 × scale factor wide. If any non-point
                                // entity crosses it, the neighbour label stays visible.
                                PromptSelectionResult psr2 = ed.SelectCrossingWindow(new Point3d(textpt.X - 0.005 * ltscale, textpt.Y - 0.005 * ltscale, textpt.Z), new Point3d(textpt.X + 0.005 * ltscale, textpt.Y + 0.005 * ltscale, textpt.Z),sfAny);
                                if (psr2.Status == PromptStatus.OK)
                                {
                                    continue;
                                }
                                
                                text.Layer = "Spot_Text_off";
                                // SelectWindow takes only points lying wholly inside the probe
                                // square, so only the point tied to the hidden label goes to
                                // Spot_Height_off.
                                PromptSelectionResult psr3 = ed.SelectWindow(new Point3d(textpt.X - 0.005 * ltscale, textpt.Y - 0.005 * ltscale, textpt.Z), new Point3d(textpt.X + 0.005 * ltscale, textpt.Y + 0.005 * ltscale, textpt.Z), sfPoints);
                                if (psr3.Status == PromptStatus.OK)
                                {
                                    foreach (ObjectId item3 in psr3.Value.GetObjectIds())
                                    {
                                        DBPoint pt = (DBPoint)aTrans.GetObject(item3, OpenMode.ForWrite);
                                        pt.Layer = "Spot_Height_off";
                                    }
                                }
                            }
                        }
                        aTrans.Commit();
                    }
                    ed.UpdateScreen();
                }
                // The progress meter stops and the view returns to the drawing extents.
                pm.Stop();
                ac.ZoomExtents();
            }

        }

        /// <summary>
        /// Every point on Spot_Height gets a Spot_Text label with the last two integer digits of
        /// |z| and two decimals. The label is placed below and to the left of the point at height
        /// 1.5 × scale factor. The standard table must have rows for the layers Spot_Text and
        /// Spot_Height, because their colors come from the first match of each.
        /// </summary>
        private void ConvertSpotHeightToSpotText() 
        {
            System.Windows.Forms.Application.DoEvents();

            CAD_Additions ac_add = new CAD_Additions();
            DataRow[] drv;

            drv = dataSet_standard.Tables["standard"].Select("Layer_DWG='Spot_Text'");
            ac_add.AddLayer("Spot_Text", Convert.ToInt16(drv[0]["Color_DWG"]));
            drv = dataSet_standard.Tables["standard"].Select("Layer_DWG='Spot_Height'");
            ac_add.AddLayer("Spot_Height", Convert.ToInt16(drv[0]["Color_DWG"]));
            // The view is zoomed to the Spot_Height layer before processing.
            ac_add.ZoomToLayer("Spot_Height", false);

            ProgressMeter pm = new ProgressMeter();

            // romans.shx backs the "Telbevex_Spot_Text" style that all labels use.
            ObjectId textsid = ac_add.AddNewTextStyle("Telbevex_Spot_Text", "romans.shx");

            double ltscale = CurrentMapScale / 1000;

            using (cadDoc.LockDocument())
            {
                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)trans.GetObject(currDB.LayerTableId, OpenMode.ForRead);

                    // Without the Spot_Height layer there is nothing to convert, so a message is
                    // shown and nothing is committed.
                    if (!lt.Has("Spot_Height"))
                    {
                        System.Windows.Forms.MessageBox.Show("لایه Spot_Height وجود ندارد!\r\nدوباره تلاش کنید.", "پیام سیستم", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RightAlign);
                        return;
                    }

                    // The top level of the filter ANDs its entries, so this matches entities of
                    // type POINT on the layer Spot_Height.
                    TypedValue[] tv = new TypedValue[4] { 
                            new TypedValue((int)DxfCode.Start,"POINT"),
                            new TypedValue((int)DxfCode.Operator,"<and"),
                            new TypedValue((int)DxfCode.LayerName,"Spot_Height"),
                            new TypedValue((int)DxfCode.Operator,"and>")
                        };
                    SelectionFilter sf = new SelectionFilter(tv);

                    PromptSelectionResult psr1 = ed.SelectAll(sf);
                    if (psr1.Status != PromptStatus.OK)
                    {
                        System.Windows.Forms.MessageBox.Show("هیچ نقطه ای در لایه Spot_Height وجود ندارد!\r\nدوباره تلاش کنید.", "پیام سیستم", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RightAlign);
                        return;
                    }

                    pm.SetLimit(psr1.Value.Count);
                    pm.Start("در حال تبدیل نقاط به متن نقطه ارتفاعی");
                    foreach (ObjectId id in psr1.Value.GetObjectIds())
                    {
                        pm.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();

                        DBPoint pt = (DBPoint)trans.GetObject(id, OpenMode.ForRead);
                        double x = pt.Position.X;
                        double y = pt.Position.Y;
                        double z = pt.Position.Z;

                        double hsize = 1.5*ltscale;
                        // |z| is padded to six integer digits with two decimals. For example,
                        // 1234.567 gives "001234.57", and 5.2 gives "000005.20". Any '/' separator
                        // is replaced by '.'.
                        string ptzstr = string.Format("{0:000000.00}", Math.Abs(z)).Replace("/", ".");
                        string[] heightParts = ptzstr.Split(new char[] { '.', '/' }, StringSplitOptions.RemoveEmptyEntries);

                        // Characters 4 and 5 of the padded integer part are its last two digits.
                        // So "001234" gives "34", and the label reads "34.57".
                        string intPart = heightParts[0].Substring(4, 2);
                        string fracPart = heightParts[1];

                        ptzstr = intPart + "." + fracPart;

                        // At 1:1000 (hsize 1.5) the label's bottom-left corner is about 3.21 to
                        // the left of the point and 0.57 below it.
                        Point3d ptz = new Point3d(x - 2.14285714 * hsize, y - 0.38094953 * hsize, z);

                        ac_add.InsertText(ptzstr, ptz, hsize, 0, "Spot_Text", 256, AttachmentPoint.BottomLeft, textsid);

                    }
                    pm.Stop();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// The method reads a delimited text file and draws each valid line as a Spot_Text label
        /// and a 3D point on Spot_Height, using the same label layout as
        /// ConvertSpotHeightToSpotText. Layer colors come from the standard rows of those two
        /// layers.
        /// </summary>
        private void DrawSpotHeightFromFile(string filename) 
        {
            CAD_Additions ac_add = new CAD_Additions();
            DataRow[] drv;

            drv = dataSet_standard.Tables["standard"].Select("Layer_DWG='Spot_Text'");
            ac_add.AddLayer("Spot_Text", Convert.ToInt16(drv[0]["Color_DWG"]));
            drv = dataSet_standard.Tables["standard"].Select("Layer_DWG='Spot_Height'");
            ac_add.AddLayer("Spot_Height", Convert.ToInt16(drv[0]["Color_DWG"]));

            ObjectId textsid = ac_add.AddNewTextStyle("Telbevex_Spot_Text", "romans.shx");
            double ltscale = CurrentMapScale / 1000;

            // The whole file is read before the document is locked. A missing or locked file
            // throws here, before the drawing changes.
            string[] data = System.IO.File.ReadAllLines(filename);
            using (cadDoc.LockDocument())
            {
                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {
                    
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Blank lines are skipped.
                        if (data[i] == "")
                        {
                            continue;
                        }
                        // Split keeps empty entries, so each separator has to be a single comma,
                        // space or tab. A comma followed by a space would add an empty field and
                        // shift x, y and z.
                        string[] items = data[i].Split(new char[] { ',', ' ', '\t' });
                        // A line needs at least five fields. Fields 1, 2 and 3 are read as x, y
                        // and z; field 0 and fields past 3 are not read. For example,
                        // "P1,100.5,200.25,12.3,A" gives x 100.5, y 200.25 and z 12.3.
                        if (items.Length < 5)
                            continue;

                        double x = Convert.ToDouble(items[1]);
                        double y = Convert.ToDouble(items[2]);
                        double z = Convert.ToDouble(items[3]);

                        double hsize = 1.5 * ltscale;
                        // Positive heights are formatted as in ConvertSpotHeightToSpotText:
                        // 1234.567 gives "001234.57", and the label reads "34.57".
                        string ptzstr = string.Format("{0:000000.00}", Math.Abs(z)).Replace("/", ".");
                        string[] heightParts = ptzstr.Split(new char[] { '.', '/' }, StringSplitOptions.RemoveEmptyEntries);

                        string intPart = heightParts[0].Substring(4, 2);
                        if (z < 0)
                        {
                            // Negative heights take their integer part from -Ceiling(z), the
                            // whole metres of |z|, padded with zeros to six characters. For
                            // example, -123.4 gives "000123", then "23", and the label becomes
                            // "-23.40"; -5.2 gives "-05.20".
                            intPart = (-Math.Ceiling(z)).ToString().PadLeft(6, '0').Substring(4, 2);
                            intPart = "-" + intPart;
                        }
                        string fracPart = heightParts[1];

                        ptzstr = intPart + "." + fracPart;

                        Point3d ptz = new Point3d(x - 2.14285714 * hsize, y - 0.38094953 * hsize, z);

                        ac_add.InsertText(ptzstr, ptz, hsize, 0, "Spot_Text", 256, AttachmentPoint.BottomLeft, textsid);
                        // The 3D point keeps the real elevation, while the label shows only the
                        // shortened height.
                        ac_add.Draw3DPoint(new Point3d(x, y, z), "Spot_Height", 256);
                    }
                    // All labels and points from the file are committed in one transaction.
                    trans.Commit();
                }
            }
            return;
        }

        #endregion

        /// <summary>
        /// The user draws a segment across major contours. For each contour in the window, the
        /// segment's intersections get an elevation label aligned with the contour and turned
        /// toward the orientation that GetLabelOrientation finds. The labels go on
        /// Major_Contour_Line_T.
        /// </summary>
        private void toolStripButton_majorcontourlabel_Click(object sender, EventArgs e)
        {
            CAD_Additions ac = new CAD_Additions();
            using (cadDoc.LockDocument())
            {
                PromptPointResult ppr = ed.GetPoint("\nنقطه شروع را انتخاب نمایید:\n");
                if (ppr.Status != PromptStatus.OK) return;
                Point3d jigStart = ppr.Value;
                // A returned point equal to (-1.5, -1.2, -1.1) ends the command without labeling.
                Point3d jigEnd = LineJigger.Jig(jigStart, false);
                if (jigEnd.Equals(new Point3d(-1.5, -1.2, -1.1)))
                {
                    return;
                }

                DataRow[] drv;
                // The color of the label layer comes from the Major_Contour_Line row. Without that
                // row, nothing is labeled.
                drv = dataSet_standard.Tables["standard"].Select("layer_dwg='Major_Contour_Line'");
                if (drv.Length == 0)
                    return;

                // At 1:1000 the factor is 1, giving labels 2 units high and a tangent sample
                // length of 10.
                double scaleFactor = CurrentMapScale / 1000;

                ac.AddLayer("Major_Contour_Line_T", Convert.ToInt16(drv[0]["color_dwg"]));
                ObjectId textsid = ac.AddNewTextStyle("Telbevex_ContourLabel", "romanc.shx");
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    // Keeps lightweight and old-style polylines on the contour layer. Group-70
                    // flags sharing a bit with 88 (3D polyline 8, 3D mesh 16, polyface mesh 64)
                    // are left out, so every match has a single elevation.
                    TypedValue[] tv = new TypedValue[] { 
                        new TypedValue((int)DxfCode.Operator, "<and"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                          new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                         new TypedValue((int)DxfCode.Operator, "or>"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue((int)DxfCode.Operator, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                          new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                        new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                        new TypedValue((int)DxfCode.Operator, "or>"),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };
                    SelectionFilter sf = new SelectionFilter(tv);
                    // The window is the rectangle spanned by the two picked points. A contour
                    // inside that box but missed by the segment is selected yet gets no
                    // intersection, so it gets no label.
                    PromptSelectionResult psr = ed.SelectCrossingWindow(jigStart, jigEnd, sf);

                    if (psr.Status != PromptStatus.OK)
                        return;

                    foreach (ObjectId item in psr.Value.GetObjectIds())
                    {
                        double elevation = 0;
                        Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForRead);
                        // A lightweight polyline is used as it is. An old-style 2D polyline is
                        // converted into a fresh Polyline, so Elevation and the tangent can be
                        // read the same way for both.
                        Polyline ent1 = new Polyline();
                        if (ent is Polyline)
                        {
                            ent1 = (Polyline)ent;
                        }
                        if (ent is Polyline2d)
                        {
                            Polyline2d _ent2= (Polyline2d)ent;
                            ent1.ConvertFrom(_ent2, false);
                        }
                        elevation = ent1.Elevation;
                        
                        // The helper line is drawn at the contour's elevation, so both curves lie
                        // in the same plane for IntersectWith.
                        ObjectId lineid = ac.Drawline(new Point3d(jigStart.X, jigStart.Y, elevation), new Point3d(jigEnd.X, jigEnd.Y, elevation));
                        Entity lineEnt = (Entity)aTrans.GetObject(lineid, OpenMode.ForWrite);
                        
                        Point3dCollection points1 = new Point3dCollection();
                        Point3dCollection points2 = new Point3dCollection();
                        ent.IntersectWith(lineEnt, Intersect.OnBothOperands,points1,System.IntPtr.Zero,System.IntPtr.Zero);


                        // points2 collects the positions already labeled, so an intersection
                        // reported twice, for example at a shared vertex, gets one label.
                        foreach (Point3d p in points1)
                        {
                            if (points2.Contains(p))
                            {
                                continue;
                            }
                            else
                            {
                                points2.Add(p);

                                double rotationPolyline = ac.GetPolylineTangentRotationAtPoint(ent1, p, 10 * scaleFactor);
                                // The preferred direction is 3π/2 plus the orientation from the
                                // surrounding contours. When GetLabelOrientation finds nothing, it
                                // returns NaN, the comparison below is false, and the tangent plus
                                // π is used.
                                double rotationText = ((Math.PI * 3) / 2) + GetLabelOrientation(p);
                                if (!double.IsNaN(rotationPolyline))
                                {
                                    // A tangent within 1.745 radians (100 degrees) of the
                                    // preferred angle is kept, and otherwise it is turned by π.
                                    // For example, a tangent of 0.2 against a preferred 3.3
                                    // differs by 3.1, so the label uses about 3.34.
                                    if (Math.Abs(rotationPolyline - rotationText) < 1.7453292519943295)
                                    {
                                        rotationText = rotationPolyline;
                                    }
                                    else
                                    {
                                        rotationText = rotationPolyline + Math.PI;
                                    }
                                }                                
                                // Label height is 2*scaleFactor, which is 2 units at 1:1000. The text
                                // shows the elevation to two decimals.
                                ac.InsertMText(string.Format("{0:0.00}", elevation), p, 2 * scaleFactor, rotationText, "Major_Contour_Line_T", 256, textsid, AttachmentPoint.MiddleCenter);
                            }
                        }
                        // The helper line is erased in the same transaction, so only the labels
                        // remain after the commit.
                        lineEnt.Erase();
                    }
                    aTrans.Commit();
                }
            }
        }

        /// <summary>
        /// The method looks for at least two contours, major or minor, with different elevations
        /// within a growing radius of the point. Radii of 1, 11, 21 and so on up to 91 are tried,
        /// ten in all. It takes the lowest and highest contour, finds their closest points to the
        /// target, and returns the azimuth from low to high as a math angle in radians, or NaN when
        /// no radius succeeds.
        /// </summary>
        public double GetLabelOrientation(Point3d targetPoint)
        {
            CAD_Additions ac = new CAD_Additions();
            double retVal = double.NaN;
            TypedValue[] tv = new TypedValue[] { 
                        new TypedValue((int)DxfCode.Operator, "<and"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                          new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                         new TypedValue((int)DxfCode.Operator, "or>"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue((int)DxfCode.Operator, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                        new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line"),
                        new TypedValue((int)DxfCode.Operator, "or>"),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };
            SelectionFilter sf = new SelectionFilter(tv);

            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    double radius = 1;
                    while (radius < 100)
                    {
                        // SelectObjectsByRadius uses the same polyline filter, here covering both
                        // the major and the minor contour layers.
                        PromptSelectionResult psr = ac.SelectObjectsByRadius(targetPoint, radius, sf);
                        if (psr.Status == PromptStatus.OK && psr.Value.Count >= 2)
                        {
                            double minElev = double.MaxValue;
                            double maxElev = double.MinValue;
                            Polyline polylineMin = new Polyline();
                            Polyline polylineMax = new Polyline();

                            foreach (ObjectId item in psr.Value.GetObjectIds())
                            {
                                Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForRead);

                                Polyline ent1 = new Polyline();
                                // Old-style 2D polylines are converted. Every other match is cast
                                // to Polyline, which the filter allows through for LWPOLYLINE.
                                if (ent.GetType().Name.ToLower().Equals("polyline2d"))
                                {
                                    Polyline2d _ent2 = (Polyline2d)ent;
                                    ent1.ConvertFrom(_ent2, false);
                                }
                                else
                                {
                                    ent1 = (Polyline)ent;
                                }

                                if (ent1.Elevation < minElev)
                                {
                                    minElev = ent1.Elevation;
                                    polylineMin = ent1;
                                }
                                if (ent1.Elevation > maxElev)
                                {
                                    polylineMax = ent1;
                                    maxElev = ent1.Elevation;
                                }
                            }

                            // When every contour found has the same elevation there is no slope,
                            // and the next, larger radius is tried.
                            if (minElev != maxElev)
                            {
                                Point3d ptMin = polylineMin.GetClosestPointTo(targetPoint, true);
                                Point3d ptMax = polylineMax.GetClosestPointTo(targetPoint, true);
                                double azimuth = 0;
                                azimuth = ac.ReturnAzimuthInDegrees(ptMin, ptMax);

                                // The azimuth in degrees becomes π/2 minus its value in radians.
                                // An azimuth of 90 gives 0, and 0 gives π/2.
                                retVal = ((Math.PI / 2) - (azimuth * Math.PI / 180));
                                break;
                            }
                        }

                        radius += 10;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// The user picks a boundary polyline. Sheets already crossing it are erased after
        /// confirmation; otherwise numbering can continue from the highest existing sheet label. A
        /// grid of 800 × 600 sheets, scaled by the map factor, is laid over the boundary's extents,
        /// and new sheets that miss the boundary are erased. The remaining new sheets are labeled
        /// from top to bottom and left to right.
        /// </summary>
        private void toolStripButton_index_Click(object sender, EventArgs e)
        {
            Polyline pol = new Polyline();

            string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            apppath = apppath.TrimEnd('\\');

            CAD_Additions ac = new CAD_Additions();
            
            // Exactly one row with the English name Sheet has to exist. It supplies the color, the
            // layer and the linetype of the sheets.
            DataRow[] drv = dataSet_standard.Tables["standard"].Select("English_Name='Sheet'");
            
            if (drv.Length != 1)
                return;

            TypedValue[] tv = new TypedValue[] { 
                        new TypedValue((int)DxfCode.Operator, "<and"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                          new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                         new TypedValue((int)DxfCode.Operator, "or>"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue((int)DxfCode.Operator, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.LayerName, "Boundary_Limit"),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };

            SelectionFilter sf = new SelectionFilter(tv);

            PromptEntityOptions peo = new PromptEntityOptions("\nلطفاً محدوده مورد نظر را انتخاب کنید:");
            peo.SetRejectMessage("محدوده غیر مجاز.");
            // Passing true for exact match accepts only Polyline and Polyline2d themselves, not
            // classes derived from them.
            peo.AddAllowedClass(typeof(Polyline), true);
            peo.AddAllowedClass(typeof(Polyline2d), true);

            PromptEntityResult per = ed.GetEntity(peo);
            
            #region Generate New Indices

            if (per.Status != PromptStatus.OK)
            {
                DialogResult dlgres = System.Windows.Forms.MessageBox.Show("محدوده ای شناسایی نشد.", "پیام سیستم", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RtlReading);
                return;
            }
            else 
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)aTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                    // A copy outside the drawing, still readable after this transaction ends.
                    if (ent is Polyline)
                        pol = (Polyline)ent.Clone();
                    if (ent is Polyline2d)
                    {
                        Polyline2d ent2 = (Polyline2d)ent;
                        pol.ConvertFrom(ent2, false);
                    }
                }
                
                
                
                // Polygon selection only sees what is in view, so the drawing is zoomed to the
                // boundary first, by the picked id: pol is not in the drawing.
                ac.ZoomToObject(per.ObjectId, false, 0.5);
                
                // The sheet row's values feed the sheet layer and its "_T" label layer.
                int color = Convert.ToInt16(drv[0]["color_dwg"]);
                string layername = drv[0]["layer_dwg"].ToString();
                string linetype = drv[0]["style_dwg"].ToString();

                tv = new TypedValue[] { 
                        new TypedValue((int)DxfCode.Operator, "<and"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                          new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                         new TypedValue((int)DxfCode.Operator, "or>"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue((int)DxfCode.Operator, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.LayerName, layername),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };

                sf = new SelectionFilter(tv);

                int firstSheetIndex = 0;
                // The boundary acts as a crossing polygon to find sheet polylines already on the
                // sheet layer.
                PromptSelectionResult psr = ac.SelectObjectsByCrossingPolyline(pol, sf);
                if (psr.Status == PromptStatus.OK)
                {
                    // Confirming erases every sheet found together with its labels. Declining ends
                    // the command before anything is drawn.
                    DialogResult dlgres = System.Windows.Forms.MessageBox.Show("شیت بندی موجود در محدوده انتخابی، پاک خواهد شد. آیا ادامه می دهید؟", "پیام سیستم", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RtlReading);
                    if (dlgres != System.Windows.Forms.DialogResult.Yes)
                        return;

                    using (cadDoc.LockDocument())
                    {
                        using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId item in psr.Value.GetObjectIds())
                            {
                                Polyline sheet = (Polyline)aTrans.GetObject(item, OpenMode.ForWrite);
                                tv = new TypedValue[] { 
                                    new TypedValue((int)DxfCode.Start, "TEXT"), 
                                    new TypedValue((int)DxfCode.Operator, "<and"),                        
                                    new TypedValue((int)DxfCode.LayerName, layername + "_T"),
                                    new TypedValue((int)DxfCode.Operator, "and>")
                                    };
                                sf = new SelectionFilter(tv);
                                // The labels that SelectObjectsByPolyline returns for each old
                                // sheet are erased together with that sheet.
                                PromptSelectionResult psr1 = ac.SelectObjectsByPolyline(sheet, sf);
                                if (psr1.Status == PromptStatus.OK)
                                {                                    
                                    foreach (ObjectId item1 in psr1.Value.GetObjectIds())
                                    {
                                        Entity ent = (Entity)aTrans.GetObject(item1, OpenMode.ForWrite);
                                        ent.Erase();
                                    }
                                }
                                sheet.Erase();
                            }
                            aTrans.Commit();
                        }
                    }
                }
                else 
                {
                    // With no sheets in the boundary, every label on "<layer>_T" is scanned for
                    // the highest number. The number is read from the text after its first
                    // character, so "A012" gives 12.
                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        tv = new TypedValue[] { 
                            new TypedValue((int)DxfCode.Start, "TEXT"), 
                            new TypedValue((int)DxfCode.Operator, "<and"),                        
                            new TypedValue((int)DxfCode.LayerName, layername + "_T"),
                            new TypedValue((int)DxfCode.Operator, "and>")
                        };
                        sf = new SelectionFilter(tv);

                        psr = ed.SelectAll(sf);


                        if (psr.Status == PromptStatus.OK)
                        {
                            foreach (ObjectId item in psr.Value.GetObjectIds())
                            {
                                DBText text = (DBText)aTrans.GetObject(item, OpenMode.ForRead);
                                // Every text on the label layer has to be one character followed
                                // by an integer that fits in a short. Any other text throws here.
                                int sheetNumber = Convert.ToInt16(text.TextString.Substring(1, text.TextString.Length - 1));
                                if (sheetNumber > firstSheetIndex)
                                {
                                    firstSheetIndex = sheetNumber;
                                }
                            }

                            DialogResult dlgres = System.Windows.Forms.MessageBox.Show("آخرین شماره شیت موجود برابر " + firstSheetIndex.ToString() + " است. \r\nآیا تمایل دارید شماره گذاری شیت ها از شماره بعدی ادامه داده شود؟", "پیام سیستم", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RtlReading);
                            // Answering No resets the start to 0, so the new labels begin at A001.
                            if (dlgres != System.Windows.Forms.DialogResult.Yes)
                            {
                                firstSheetIndex = 0;
                            }
                        }
                        
                    }
                }
                
                ObjectId linetypeid = ac.LoadLineTypeFromFile(linetype, apppath + @"\TELBEVEX.lin");
                ac.AddLayer(layername, color, linetype);
                // The label layer gets the same color and linetype as the sheet layer.
                ac.AddLayer(layername + "_T", color, linetype);
                ObjectId textsid = ac.AddNewTextStyle("Telbevex_SheetName", "ITALICT.shx");

                double scaleFactor = CurrentMapScale / 1000;
                // At 1:1000 a sheet is 800 × 600 drawing units, and at 1:500 it is 400 × 300.
                double sheetLength = 800 * scaleFactor;
                double sheetWidth = 600 * scaleFactor;
                // drawnSheets records the handle of each sheet created in this run. The later
                // steps use it to tell those sheets apart from older ones on the layer.
                DataTable drawnSheets = new DataTable();
                drawnSheets.Columns.Add("plid", typeof(string));
                
                using (cadDoc.LockDocument())
                {
                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        Entity ent = (Entity)aTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                        Polyline pline = new Polyline();
                        if (ent is Polyline)
                        {
                            pline = (Polyline)ent;
                        }
                        else
                        {
                            Polyline2d pline2d = (Polyline2d)ent;
                            pline.ConvertFrom(pline2d, false);

                        }
                        
                        Extents3d extents= pline.GeometricExtents;
                        
                        // The loop bounds are only guards. Both loops end through the extent
                        // checks below.
                        for (int i = 0; i < 999999; i++)
                        {
                            for (int j = 0; j < 999999; j++)
                            {
                                Point2dCollection pts = new Point2dCollection();
                                // The grid origin is the boundary's minimum X rounded down and its
                                // maximum Y rounded up to multiples of 0.1 × scale. At 1:1000,
                                // with minX 12345 and maxY 67890, that gives (12300, 67900). Sheet
                                // (i, j) has its top-left corner at origin + (j·length, −i·width).
                                Point2d pt0 = new Point2d(0.1 * CurrentMapScale * Math.Floor((extents.MinPoint.X) / (0.1 * CurrentMapScale)) + j * sheetLength, 0.1 * CurrentMapScale * Math.Ceiling((extents.MaxPoint.Y) / (0.1 * CurrentMapScale)) - i * sheetWidth);
                                pts.Add(pt0);
                                pts.Add(new Point2d(pt0.X + sheetLength, pt0.Y));
                                pts.Add(new Point2d(pt0.X + sheetLength, pt0.Y - sheetWidth));
                                pts.Add(new Point2d(pt0.X, pt0.Y - sheetWidth));

                                ObjectId sheetid = ac.Draw2DPolyline(pts, layername, 256, true);
                                Polyline polyline = (Polyline)aTrans.GetObject(sheetid, OpenMode.ForWrite);
                                polyline.Closed = true;
                                // Each sheet takes the boundary's elevation.
                                polyline.Elevation = pline.Elevation;

                                DataRow drw = drawnSheets.NewRow();
                                drw["plid"] = sheetid.Handle.Value.ToString();
                                drawnSheets.Rows.Add(drw);

                                // A row ends once the next column's left edge passes maxX. With an
                                // origin X of 12300, maxX 14000 and length 800, columns start at
                                // 12300, 13100 and 13900, and the check after the third column
                                // (14700) stops the row.
                                if (0.1 * CurrentMapScale * Math.Floor((extents.MinPoint.X) / (0.1 * CurrentMapScale)) + (j + 1) * sheetLength > (extents.MaxPoint.X))
                                {
                                    break;
                                }
                            }
                            // Rows continue downward until the next row's top lies below minY, so
                            // the grid covers the whole extents box.
                            if (0.1 * CurrentMapScale * Math.Ceiling((extents.MaxPoint.Y) / (0.1 * CurrentMapScale)) - ((i + 1) * sheetWidth) < (extents.MinPoint.Y))
                            {
                                break;
                            }
                        }
                        // The full rectangular grid is committed before any sheet is removed, so
                        // the selections below can see it.
                        aTrans.Commit();
                    }

                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        Entity ent = (Entity)aTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                        Polyline pline = new Polyline();
                        if (ent is Polyline)
                        {
                            pline = (Polyline)ent;
                        }
                        else
                        {
                            Polyline2d pline2d = (Polyline2d)ent;
                            pline.ConvertFrom(pline2d, false);

                        }


                        tv = new TypedValue[] { 
                        new TypedValue((int)DxfCode.Operator, "<and"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                          new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                         new TypedValue((int)DxfCode.Operator, "or>"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue((int)DxfCode.Operator, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.LayerName, layername),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };

                        sf = new SelectionFilter(tv);
                        PromptSelectionResult psr1 = ed.SelectAll(sf);
                        // psr1 is every sheet polyline on the layer, and psr2 is those crossing
                        // the boundary. If either is empty, the method returns without trimming or
                        // labeling.
                        PromptSelectionResult psr2 = ac.SelectObjectsByCrossingPolyline(pline, sf);

                        if (psr1.Status != PromptStatus.OK || psr2.Status != PromptStatus.OK)
                        {
                            return;
                        }

                        foreach (ObjectId item in psr1.Value.GetObjectIds())
                        {
                            // Only sheets drawn in this run are recorded in drawnSheets by handle. Older
                            // sheet polylines on the layer are never erased or renumbered here.
                            DataRow[] drw= drawnSheets.Select("plid='" + item.Handle.Value.ToString() + "'");
                            if (drw.Length==0)
                            {
                                continue;
                            }

                            // A sheet drawn in this run that does not cross the boundary lies in
                            // the extents box but outside the boundary shape, and it is erased.
                            if (!psr2.Value.GetObjectIds().Contains(item))
                            {
                                Entity ent1 = (Entity)aTrans.GetObject(item, OpenMode.ForWrite);
                                ent1.Erase();
                            }
                        }

                        aTrans.Commit();
                    }

                    using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                    {
                        tv = new TypedValue[] { 
                        new TypedValue((int)DxfCode.Operator, "<and"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                          new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                         new TypedValue((int)DxfCode.Operator, "or>"),
                         new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue((int)DxfCode.Operator, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                         new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.LayerName, layername),
                        new TypedValue((int)DxfCode.Operator, "and>")
                        };

                        sf = new SelectionFilter(tv);
                        PromptSelectionResult psr1 = ed.SelectAll(sf);

                        if (psr1.Status != PromptStatus.OK)
                        {
                            return;
                        }
                        // The centres of the remaining new sheets are collected here so the sheets
                        // can be numbered in reading order.
                        DataTable sheetCentres = new DataTable();
                        sheetCentres.Columns.Add("id", typeof(ObjectId));
                        sheetCentres.Columns.Add("x", typeof(double));
                        sheetCentres.Columns.Add("y", typeof(double));
                        sheetCentres.Columns.Add("name", typeof(string));

                        foreach (ObjectId item in psr1.Value.GetObjectIds())
                        {
                            Entity ent = (Entity)aTrans.GetObject(item, OpenMode.ForRead);
                            DataRow[] drw = drawnSheets.Select("plid='" + item.Handle.Value.ToString() + "'");
                            if (drw.Length == 0)
                            {
                                continue;
                            }
                            DataRow drw1 = sheetCentres.NewRow();
                            drw1["id"] = item;
                            
                            // The centre is the middle of the sheet's geometric extents, and the
                            // label is placed there.
                            drw1["x"] = (ent.GeometricExtents.MaxPoint.X + ent.GeometricExtents.MinPoint.X) / 2;
                            drw1["y"] = (ent.GeometricExtents.MaxPoint.Y + ent.GeometricExtents.MinPoint.Y) / 2;
                            sheetCentres.Rows.Add(drw1);
                        }
                        DataView dv = new DataView(sheetCentres);
                        // Sorting by y descending and then x ascending numbers the sheets top row
                        // first, left to right within each row.
                        dv.Sort = "y desc , x asc";
                        sheetCentres = dv.ToTable();
                        for (int i = 0; i < sheetCentres.Rows.Count; i++)
                        {
                            double x = (double)sheetCentres.Rows[i]["x"];
                            double y = (double)sheetCentres.Rows[i]["y"];

                            // Labels run A001, A002 and so on, shifted by firstSheetIndex. With a
                            // previous highest of 12, the first new sheet is A013. Text height is
                            // 60*scaleFactor.
                            ac.InsertText(string.Format("A{0:000}",i+1+firstSheetIndex), 
                            new Point3d(x, y, 0), 60 * scaleFactor, 0, layername+ "_T", 256, AttachmentPoint.MiddleCenter,textsid);
                        }


                        aTrans.Commit();
                    }
                }
            }
            
            #endregion

            
            
        }

        /// <summary>
        /// The method asks for a minimum search interval and divides a square around the drawing
        /// extents into cells through CAD_Additions.GetExtents, which fills ac.childsDT. The cells
        /// with the smallest diag value become rectangles and then regions. The regions are united
        /// and converted into boundary polylines on the Boundary Limit layer, and every region is
        /// erased afterwards.
        /// </summary>
        private void toolStripButton_traceboundary_Click(object sender, EventArgs e)
        {
            string apppath = _acadApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            apppath = apppath.TrimEnd('\\');

            // The interval has to be positive. Enter gives 100.
            PromptDoubleOptions pdo = new PromptDoubleOptions("\nمقدار حداقل بازه جستجو را وارد کنید:");
            pdo.AllowZero = false;
            pdo.AllowNegative = false;
            pdo.AllowNone = false;
            pdo.DefaultValue = 100;

            PromptDoubleResult pdr = ed.GetDouble(pdo);
            if (pdr.Status != PromptStatus.OK)
                return;

            double increament = pdr.Value;

            CAD_Additions ac = new CAD_Additions();
            ac.childsDT.Rows.Clear();
            ac.ZoomExtents();
            double width = currDB.Extmax.X - currDB.Extmin.X;
            double height = currDB.Extmax.Y - currDB.Extmin.Y;
            // The square's side is the larger of the extents' width and height. A drawing 300 wide
            // and 120 tall gets a 300 × 300 square centred on the extents' centre.
            double squareSide = Math.Max(width, height);
            Point3d pt = new Point3d((currDB.Extmax.X + currDB.Extmin.X) / 2, (currDB.Extmax.Y + currDB.Extmin.Y) / 2, 0);
            ac.GetExtents(0, new Extents3d(new Point3d(pt.X - (squareSide / 2), pt.Y - (squareSide / 2), 0), new Point3d(pt.X + (squareSide / 2), pt.Y + (squareSide / 2), 0)), increament);
            

            // Rows with a non-zero parent are sorted by diag, ascending, to find the smallest cell
            // size. Every row with that diag is then used, whatever its parent.
            DataRow[] firstLayerChildRows=ac.childsDT.Select("not parrentid=0", "diag asc");
            if (firstLayerChildRows.Length == 0) return;
            short firstLayerDiag = Convert.ToInt16(firstLayerChildRows[0]["diag"]);
            firstLayerChildRows = ac.childsDT.Select("diag=" + firstLayerDiag.ToString());

            using (cadDoc.LockDocument())
            {
                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(currDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    DBObjectCollection cellOutlines = new DBObjectCollection();


                    if (firstLayerChildRows.Length == 0)
                    {
                        return;
                    }


                    // The boundary's color, layer and linetype come from the row with the English
                    // name "Boundary Limit". Without it, nothing is drawn.
                    DataRow[] drv = dataSet_standard.Tables["standard"].Select("English_Name='Boundary Limit'");
                    if (drv.Length == 0)
                        return;
                    int color = Convert.ToInt16(drv[0]["color_dwg"]);
                    string layername = drv[0]["layer_dwg"].ToString();
                    string linetype = drv[0]["style_dwg"].ToString();
                    // Only the part before the first separator of the style cell is used as the
                    // linetype name in TELBEVEX.lin.
                    linetype = linetype.Split(new char[] { ',', ';', '\'', '.', '/', ' ' })[0];
                    ObjectId linetypeid = ac.LoadLineTypeFromFile(linetype, apppath + @"\TELBEVEX.lin");
                    ac.AddLayer(layername, (short)color, linetype);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("clayer", layername);


                    foreach (DataRow dr in firstLayerChildRows)
                    {   
                        double x1 = Convert.ToDouble(dr["x1"]);
                        double y1 = Convert.ToDouble(dr["y1"]);
                        double x2 = Convert.ToDouble(dr["x2"]);
                        double y2 = Convert.ToDouble(dr["y2"]);

                        Point2dCollection pts = new Point2dCollection();
                        pts.Add(new Point2d(x1, y1));
                        pts.Add(new Point2d(x1, y2));
                        pts.Add(new Point2d(x2, y2));
                        pts.Add(new Point2d(x2, y1));
                        // Each cell becomes a closed rectangle. It is collected for region
                        // building and then erased, so only the regions are left in the drawing.
                        ObjectId sheetid = ac.Draw2DPolyline(pts, layername, color, 0, true, true);
                        Entity ent = (Entity)trans.GetObject(sheetid, OpenMode.ForWrite);

                        cellOutlines.Add(ent);

                        ent.Erase();
                    }

                    DBObjectCollection regions = new DBObjectCollection();
                    // CreateFromCurves builds one region for each closed rectangle in the
                    // collection.
                    regions = Autodesk.AutoCAD.DatabaseServices.Region.CreateFromCurves(cellOutlines);
                    
                    foreach (Autodesk.AutoCAD.DatabaseServices.DBObject item in regions)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Region r= (Autodesk.AutoCAD.DatabaseServices.Region)item;
                        r.Layer = layername;
                        r.ColorIndex = color;
                        btr.AppendEntity(r);
                        trans.AddNewlyCreatedDBObject(r, true);
                    }
                    
                    trans.Commit();
                }

                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(currDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    TypedValue[] tv = 
                        new TypedValue[1] { 
                            new TypedValue((int)DxfCode.Start,"REGION") 
                            };
                    SelectionFilter sf = new SelectionFilter(tv);
                    // SelectAll picks every region in the drawing, so a region that existed before
                    // this command is also merged here and erased later.
                    PromptSelectionResult psr = ed.SelectAll(sf);
                    if (psr.Status == PromptStatus.OK)
                    {

                        if (psr.Value.Count > 1)
                        {
                            Autodesk.AutoCAD.DatabaseServices.Region r1 = (Autodesk.AutoCAD.DatabaseServices.Region)trans.GetObject(psr.Value.GetObjectIds()[0], OpenMode.ForWrite);

                            for (int i = 1; i < psr.Value.Count; i++)
                            {
                                try
                                {
                                    Autodesk.AutoCAD.DatabaseServices.Region r2 = (Autodesk.AutoCAD.DatabaseServices.Region)trans.GetObject(psr.Value.GetObjectIds()[i], OpenMode.ForWrite);
                                    
                                    // Each region is united into the first one and then disposed.
                                    // A union that throws is skipped and that region stays
                                    // separate.
                                    r1.BooleanOperation(BooleanOperationType.BoolUnite, r2);
                                    r2.Dispose();
                                }
                                catch 
                                {
                                }
                            }
                            // The commit happens only when there was more than one region to
                            // unite.
                            trans.Commit();
                        }
                    }
                }

                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {
                    TypedValue[] tv = 
                                new TypedValue[1] { 
                                    new TypedValue((int)DxfCode.Start,"REGION") 
                                    };
                    SelectionFilter sf = new SelectionFilter(tv);
                    PromptSelectionResult psr1 = ed.SelectAll(sf);
                    if (psr1.Status == PromptStatus.OK)
                    {
                        // The first region, which by now holds the united shape, is turned into
                        // polylines by CAD_Additions and then erased.
                        Autodesk.AutoCAD.DatabaseServices.Region re = (Autodesk.AutoCAD.DatabaseServices.Region)trans.GetObject(psr1.Value.GetObjectIds()[0], OpenMode.ForWrite);

                        ac.ConvertRegiontoMultiplePolylines(re, true);

                        re.Erase();
                        
                    }

                    trans.Commit();
                }

                // Any region left, for example one that failed to unite, is erased, so only
                // polylines remain.
                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {
                    TypedValue[] tv = 
                                new TypedValue[1] { 
                                    new TypedValue((int)DxfCode.Start,"REGION") 
                                    };
                    SelectionFilter sf = new SelectionFilter(tv);
                    PromptSelectionResult psr1 = ed.SelectAll(sf);
                    if (psr1.Status == PromptStatus.OK)
                    {
                        foreach (ObjectId item in psr1.Value.GetObjectIds())
                        {
                            Entity re = (Entity)trans.GetObject(item, OpenMode.ForWrite);

                            re.Erase();
                        }
                    }

                    trans.Commit();
                }

            }
        }

        /// <summary>
        /// Returns true when the crossing window over the extents selects any entity, using what is
        /// visible on screen.
        /// </summary>
        private bool CheckIfChildHasData(Extents3d ext)
        {
            using (cadDoc.LockDocument())
            {
                PromptSelectionResult psr = ed.SelectCrossingWindow(ext.MinPoint, ext.MaxPoint);
                return (psr.Status == PromptStatus.OK);
            }
        }

        /// <summary>
        /// The user picks a start point and drags an end point. A Telbevex_DIRECTION block is
        /// inserted at the start on the Direction layer, scaled by the map factor and turned by the
        /// azimuth of the dragged segment.
        /// </summary>
        private void toolStripButton_direction_Click(object sender, EventArgs e)
        {
            CAD_Additions ac = new CAD_Additions();
            using (cadDoc.LockDocument())
            {
                PromptPointResult ppr = ed.GetPoint("\nنقطه شروع را انتخاب نمایید:\n");
                if (ppr.Status != PromptStatus.OK) return;
                Point3d jigStart = ppr.Value;
                // The same fixed point as in the contour labels ends the command without
                // inserting.
                Point3d jigEnd = LineJigger.Jig(jigStart, false);
                if (jigEnd.Equals(new Point3d(-1.5, -1.2, -1.1)))
                {
                    return;
                }

                double azimuth = ac.ReturnAzimuthInDegrees(jigStart.X, jigStart.Y, jigEnd.X, jigEnd.Y);
                
                double scaleFactor = CurrentMapScale / 1000;

                

                Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();

                ImportBlockFromArchive("Telbevex_DIRECTION");
                // The rotation is −azimuth in radians, so an azimuth of 90 turns the block by
                // −π/2.
                ac.InsertBlock(jigStart, "Telbevex_DIRECTION", "Direction", scaleFactor, scaleFactor, scaleFactor, -1 * (azimuth) * Math.PI / 180, false);
            }
        }

        private void dataGridView_search_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only the select button in column 0 jumps to the feature; a header click has row -1.
            if (e.ColumnIndex != 0 || e.RowIndex < 0)
                return;
            DataRowView drv = (DataRowView)dataGridView_search.Rows[e.RowIndex].DataBoundItem;
            // Selecting the row's category fires SelectedIndexChanged, which refilters featDV to
            // that category and the active kind.
            for (int i = 0; i < toolStripComboBox_category.Items.Count; i++)
            {
                DataRowView drv1 = (DataRowView)toolStripComboBox_category.Items[i];
                if (drv1["CATEGORY"].ToString() == drv["class"].ToString())
                {
                    toolStripComboBox_category.SelectedIndex = i;
                    break;
                }
            }
            // DoEvents lets the grid rebind to the refiltered view before its rows are scanned.
            System.Windows.Forms.Application.DoEvents();
            for (int i = 0; i < dataGridView_featlist.Rows.Count; i++)
            {
                DataRowView drv1 = (DataRowView)dataGridView_featlist.Rows[i].DataBoundItem;
                // A row matches on both Farsi name and class. CurrentCell is set to column 1, the
                // first text column, which scrolls the row into view.
                if (drv1["Farsi_Name"].ToString() == drv["Farsi_Name"].ToString() && drv1["class"].ToString()==drv["class"].ToString())
                {
                    dataGridView_featlist.Rows[i].Selected = true;
                    dataGridView_featlist.CurrentCell = dataGridView_featlist.Rows[i].Cells[1];
                    break;
                }
            }
            // Clearing the filter text raises TextChanged, which collapses the search row again.
            toolStripTextBox_filter.Text = "";
        }

        private void dataGridView_search_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Column 0 is the select button, handled by the single-click handler, so a
            // double-click there does not draw.
            if (e.ColumnIndex == 0 || e.RowIndex < 0)
                return;
            DataRowView drv = (DataRowView)dataGridView_search.Rows[e.RowIndex].DataBoundItem;
            for (int i = 0; i < toolStripComboBox_category.Items.Count; i++)
            {
                DataRowView drv1 = (DataRowView)toolStripComboBox_category.Items[i];
                if (drv1["CATEGORY"].ToString() == drv["class"].ToString())
                {
                    toolStripComboBox_category.SelectedIndex = i;
                    break;
                }
            }
            System.Windows.Forms.Application.DoEvents();
            for (int i = 0; i < dataGridView_featlist.Rows.Count; i++)
            {
                DataRowView drv1 = (DataRowView)dataGridView_featlist.Rows[i].DataBoundItem;
                if (drv1["Farsi_Name"].ToString() == drv["Farsi_Name"].ToString() && drv1["class"].ToString() == drv["class"].ToString())
                {
                    dataGridView_featlist.Rows[i].Selected = true;
                    dataGridView_featlist.CurrentCell = dataGridView_featlist.Rows[i].Cells[1];
                    // The matching row is drawn through the same path as a double-click in the
                    // feature list.
                    dataGridView_featlist_CellMouseDoubleClick(this, e);                    
                    break;
                }
            }
            toolStripTextBox_filter.Text = "";
        }

        #region Search

        private void toolStripButton_favorites_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The user picks an entity in the drawing. Its layer name is matched against Layer_DWG in
        /// the standard table, and the palette switches to that row's category and selects the
        /// matching row. An unknown layer gives a command-line message.
        /// </summary>
        private void toolStripButton_searchfrommap_Click(object sender, EventArgs e)
        {
            SetFocus(_acadApp.MainWindow.Handle);
            System.Windows.Forms.Application.DoEvents();
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = false;
            pso.MessageForAdding = "\nیک عارضه انتخاب کنید:";

            TypedValue[] tv = new TypedValue[7] { 
                new TypedValue((int)DxfCode.Operator,"<or"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,
                new TypedValue((int)DxfCode.Start, "POLYLINE"),
                new TypedValue((int)DxfCode.Start,"INSERT"),
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.Start, "HATCH"),
                new TypedValue((int)DxfCode.Operator,"or>")
            };
            SelectionFilter sf = new SelectionFilter(tv);
            PromptSelectionResult psr = ed.GetSelection(pso);
            if (psr.Status != PromptStatus.OK)
            {
                ed.WriteMessage("\nعارضه معتبری انتخاب نشد");
                return;
            }

            using (cadDoc.LockDocument())
            {
                using (Transaction aTrans = currDB.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)aTrans.GetObject(psr.Value.GetObjectIds()[0], OpenMode.ForRead);

                    string layername = ent.Layer;

                    DataRow[] drv;

                    drv = dataSet_standard.Tables["standard"].Select("layer_dwg='" + layername.Replace("'", "''") + "'");

                    if (drv.Length == 0)
                    {
                        ed.WriteMessage("\nعارضه شناسایی نشد");
                        return;
                    }
                    // Unchecking favorites fires CheckedChanged, which leaves favorites mode so
                    // the category filter applies before the category is chosen.
                    toolStripButton_favorites.Checked = false;
                    for (int i = 0; i < toolStripComboBox_category.Items.Count; i++)
                    {
                        DataRowView drv1 = (DataRowView)toolStripComboBox_category.Items[i];
                        if (drv1["CATEGORY"].ToString().Equals(drv[0]["Class"].ToString()))
                        {
                            toolStripComboBox_category.SelectedIndex = i;
                            ed.WriteMessage("\n" + "لایه " + drv[0]["Farsi_Name"].ToString() + " انتخاب شد.");
                            break;
                        }
                    }
                    // DoEvents lets the feature grid rebind after the category change before its
                    // rows are searched for the layer.
                    System.Windows.Forms.Application.DoEvents();
                    for (int i = 0; i < dataGridView_featlist.Rows.Count; i++)
                    {
                        DataRowView drv1 = (DataRowView)dataGridView_featlist.Rows[i].DataBoundItem;
                        if (drv1["layer_dwg"].ToString() == layername)
                        {
                            dataGridView_featlist.Rows[i].Selected = true;
                            dataGridView_featlist.CurrentCell = dataGridView_featlist.Rows[i].Cells[1];
                            break;
                        }
                    }

                    return;
                }
            }
        }

        #endregion
    }
}
