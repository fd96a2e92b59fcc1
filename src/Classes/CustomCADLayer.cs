/*
 * Wraps one named layer of the drawing that was active when the object was built, and edits that
 * layer's table record. Each operation locks that document and opens the layer table in its own
 * transaction. It returns false when the layer is missing, and it commits only after every check
 * and optional Yes/No prompt has passed, so an early return discards anything opened for write.
 * The two Match methods look the layer up in a caller-supplied DataTable by its Layer_DWG column.
 * They then copy that row's Color_DWG or style_dwg value onto the layer.
 */
using System;
using System.Linq;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using System.Data;

namespace CyroRio.Classes
{
    public class CustomCADLayer
    {
        /// <summary>
        /// Set only by the constructor, and LayerName has no setter, so an instance always targets
        /// the same layer name.
        /// </summary>
        private string _lyrname;
        public string LayerName
        {
            get
            {
                return _lyrname;
            }
        }

        /// <summary>
        /// These three fields are captured when the instance is created, so switching the active
        /// drawing later does not retarget it. If no drawing is open, MdiActiveDocument is null and
        /// construction throws.
        /// </summary>
        Document currDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database currDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        /// <summary>
        /// Only stores the name. Whether the layer exists is checked by each method, not here.
        /// </summary>
        public CustomCADLayer(string layername)
        {
            _lyrname = layername;
        }

        /// <summary>
        /// Thaws the layer and turns it on, returning true once committed. It returns false only
        /// when the name is not in the layer table.
        /// </summary>
        public bool TurnLayerOn()
        {
            bool result = false;
            // Locking lets the write happen when the call comes from outside a command, such as a
            // dialog. The lock is released after the transaction is disposed.
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable lyrTable = (LayerTable)Tx.GetObject(currDB.LayerTableId, OpenMode.ForRead);

                    // Returning inside the using block disposes the uncommitted transaction, so
                    // nothing is changed.
                    if (!lyrTable.Has(this.LayerName)) return false;

                    LayerTableRecord lyrTblRec = (LayerTableRecord)Tx.GetObject(lyrTable[this.LayerName], OpenMode.ForWrite);
                    lyrTblRec.IsFrozen = false;
                    lyrTblRec.IsOff = false;
                    Tx.Commit();
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false only when the layer is missing. Otherwise the layer ends up off, and also
        /// frozen unless it is the current layer.
        /// </summary>
        public bool TurnLayerOff()
        {
            bool result = false;
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable lyrTable = (LayerTable)Tx.GetObject(currDB.LayerTableId, OpenMode.ForRead);

                    if (!lyrTable.Has(this.LayerName)) return false;

                    LayerTableRecord lyrTblRec = (LayerTableRecord)Tx.GetObject(lyrTable[this.LayerName], OpenMode.ForWrite);
                    // The layer is frozen as well as switched off, the mirror of TurnLayerOn. The
                    // current layer cannot be frozen, so it is only switched off.
                    if (lyrTblRec.ObjectId != currDB.Clayer) lyrTblRec.IsFrozen = true;
                    lyrTblRec.IsOff = true;
                    Tx.Commit();
                    result = true;
                }
            }
            return result;
        }

        public bool CheckWithStandard(DataTable standard)
        {
            bool result = false;

            return result;
        }

        /// <summary>
        /// Sets the layer's color from the Color_DWG value of its first matching row. It returns
        /// false when no row matches, the layer is missing or the user declines, and in each case
        /// the transaction is left uncommitted.
        /// </summary>
        public bool MatchColorWithStandard(DataTable standard, bool prompt)
        {
            bool result = false;

            // Only one trailing "_T" or "_H" is stripped, so "ROAD_T" looks up "ROAD" while a name
            // ending in T or H of its own, such as "PATH", stays whole. The match is
            // case-sensitive. Doubling quotes keeps a name with an apostrophe from breaking the
            // Select filter.
            DataRow[] lyrRow = standard.Select("Layer_DWG='" + System.Text.RegularExpressions.Regex.Replace(this.LayerName, "_[TH]$", "").Replace("'", "''") + "'");

            // With no matching row the method exits before locking the document or starting a
            // transaction.
            if (lyrRow.Length == 0) return false;
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable lyrTable = (LayerTable)Tx.GetObject(currDB.LayerTableId, OpenMode.ForRead);

                    if (!lyrTable.Has(this.LayerName)) return false;

                    // Only the first row is read if Layer_DWG has duplicates. Convert.ToInt16
                    // throws for a DBNull cell or for a value outside the Int16 range.
                    int clrIndx = Convert.ToInt16(lyrRow[0]["Color_DWG"]);
                    // Worked example: for ROAD_T with Color_DWG 3, the ROAD row gives 3 and this
                    // test replaces it with 7, while MAJOR_CONTOUR_T and SHEET_T keep their row
                    // color. This test lowercases the name, so it also catches road_t, even though
                    // the row lookup above did not strip that lowercase suffix.
                    if (this.LayerName.ToLower().EndsWith("_t") && !this.LayerName.ToLower().Contains("major_contour") && this.LayerName.ToLower() != "sheet_t")
                    {
                        clrIndx = 7;
                    }

                    LayerTableRecord lyrTblRec = (LayerTableRecord)Tx.GetObject(lyrTable[this.LayerName], OpenMode.ForWrite);

                    // The right-to-left box shows the current and proposed colors. Any answer
                    // other than Yes returns false, leaving the record opened for write but
                    // uncommitted.
                    if (prompt)
                    {
                        DialogResult dlgResult = MessageBox.Show(("رنگ لایه " + this.LayerName + " از " + lyrTblRec.Color.ToString() + " به " + clrIndx.ToString() + " تغییر داده شود؟"),
                            "تأیید عملیات اصلاح",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RtlReading);

                        if (dlgResult != DialogResult.Yes) return false;
                    }

                    // ByAci makes clrIndx an AutoCAD Color Index value.
                    lyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, Convert.ToInt16(clrIndx));
                    Tx.Commit();
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the layer the line type named in style_dwg, loading it from TELBEVEX.lin when the
        /// drawing lacks it. It returns false for a missing row, a missing layer, a declined prompt
        /// or a failed load.
        /// </summary>
        public bool MatchLinetypeWithStandard(DataTable standard, bool prompt)
        {
            bool result = false;

            DataRow[] lyrRow = standard.Select("Layer_DWG='" + System.Text.RegularExpressions.Regex.Replace(this.LayerName, "_[TH]$", "").Replace("'", "''") + "'");

            if (lyrRow.Length == 0) return false;

            // ACADPREFIX is a semicolon-separated search path. Only its first folder is used to
            // locate TELBEVEX.lin.
            string supportFolder = AcApp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];

            // Worked example: a style_dwg of DASHED,2 becomes DASHED, because only the text before
            // the first comma is used as the line type name.
            string ltpTypeName = lyrRow[0]["style_dwg"].ToString();
            if (ltpTypeName.Contains(","))
            {
                ltpTypeName = ltpTypeName.Split(',')[0];
            }

            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable lyrTable = (LayerTable)Tx.GetObject(currDB.LayerTableId, OpenMode.ForRead);

                    if (!lyrTable.Has(this.LayerName)) return false;

                    LayerTableRecord lyrTblRec = (LayerTableRecord)Tx.GetObject(lyrTable[this.LayerName], OpenMode.ForWrite);


                    LinetypeTable ltpType = (LinetypeTable)Tx.GetObject(currDB.LinetypeTableId, OpenMode.ForWrite);

                    // The prompt comes before any load, so declining leaves the line type table as
                    // it was.
                    if (prompt)
                    {
                        DialogResult dlgResult = MessageBox.Show(("نوع خط لایه " + this.LayerName + " به " + ltpTypeName + " تغییر داده شود؟"),
                            "تأیید عملیات اصلاح",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RtlReading);

                        if (dlgResult != DialogResult.Yes) return false;
                    }

                    // The line type is loaded from the file only when the drawing lacks it. A load
                    // failure is reported on the command line and returns false, with the layer
                    // left as it was.
                    if (!ltpType.Has(ltpTypeName))
                    {
                        try
                        {
                            // TrimEnd stops a folder that already ends in a backslash from
                            // producing a doubled separator.
                            currDB.LoadLineTypeFile(ltpTypeName, supportFolder.TrimEnd(new char[] { '\\' }) + "\\TELBEVEX.lin");
                        }
                        catch (Exception)
                        {
                            ed.WriteMessage("\nخطا در فراخوانی فایل نوع خط!");
                            return false;
                        }
                    }

                    // The indexer looks the name up again, so it resolves both a line type that
                    // was already present and one just loaded.
                    lyrTblRec.LinetypeObjectId = ltpType[ltpTypeName];
                    Tx.Commit();
                    result = true;
                }
            }
            return result;
        }

    }

}
