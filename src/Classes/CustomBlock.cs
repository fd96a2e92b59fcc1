using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace CyroRio.Classes
{
    /// <summary>
    /// This class is a custom facilitie for adjusting special symbols
    /// </summary>
    public class CustomBlock
    {
        /// <summary>
        /// Bound to the document active when the object is created. All later calls use that
        /// document's database.
        /// </summary>
        Autodesk.AutoCAD.ApplicationServices.Document currDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Autodesk.AutoCAD.DatabaseServices.Database currDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        private BlockReference _blkObj;
        public BlockReference TargetBlock
        {
            get { return _blkObj; }
            set { _blkObj = value; }
        }

        /// <summary>
        /// Consturcts Custom Block class
        /// </summary>
        /// <param name="entID">Entity ID</param>
        public CustomBlock(ObjectId entID)
        {
            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // Throws InvalidCastException unless the id is a block reference. This
                    // transaction is never committed; the methods below reopen the block by Id in
                    // their own transactions before writing.
                    _blkObj = (BlockReference)tr.GetObject(entID, OpenMode.ForWrite);
                }
            }
        }

        /// <summary>
        /// Consturcts Custom Block class
        /// </summary>
        /// <param name="objHandle">Handle of the entity</param>
        public CustomBlock(long objHandle)
        {
            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // Passing false means no id is created for a handle that is not in the
                    // drawing.
                    Handle handle = new Handle(objHandle);
                    ObjectId id = currDB.GetObjectId(false, handle, 0);
                    _blkObj = (BlockReference)tr.GetObject(id, OpenMode.ForWrite);
                }
            }
        }

        /// <summary>
        /// Sets the scale of the block
        /// </summary>
        /// <param name="scale">New Scale Value</param>
        /// <param name="prompt">Whether to show a prompt dialog verifying the operation</param>
        /// <returns></returns>
        public bool SetBlockScaleTo(double scale, bool prompt)
        {
            bool retVal = false;

            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // The dialog appears while the document is locked and the transaction is open.
                    // Any answer but Yes returns false with nothing changed.
                    if (prompt)
                    {
                        System.Windows.Forms.DialogResult promptResult = System.Windows.Forms.MessageBox.Show("مقیاس نماد انتخابی  به " + scale.ToString() + " تغییر داده شود؟", "تأیید عملیات اصلاح", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RtlReading);
                        if (promptResult != System.Windows.Forms.DialogResult.Yes)
                            return false;
                    }

                    TargetBlock = (BlockReference)tr.GetObject(TargetBlock.Id, OpenMode.ForWrite);
                    // This replaces the scale on all three axes rather than multiplying it. For
                    // example, scale 2 on a block at (1, 1.5, 1) gives (2, 2, 2).
                    TargetBlock.ScaleFactors = new Scale3d(scale, scale, scale);

                    tr.Commit();

                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Moves the block to a specific layer
        /// </summary>
        /// <param name="standard">Standard Datatable</param>
        /// <param name="prompt">Whether to show a prompt dialog verifying the operation</param>
        /// <returns></returns>
        public bool MatchBlockLayerWithStandard(System.Data.DataTable standard, bool prompt)
        {
            bool retVal = false;

            // Only one trailing "_T" or "_H" is dropped, so "TREE_T" becomes "TREE" while a name
            // ending in T or H of its own, such as "PATH", stays whole. Single quotes are doubled
            // to keep the Select literal intact, so O'X becomes 'O''X'. The block is read in a
            // transaction of its own, since the constructor's has ended.
            System.Data.DataRow[] rowsWithCurrentBlockName;
            using (Transaction tr = currDB.TransactionManager.StartTransaction())
                rowsWithCurrentBlockName = standard.Select("Block_Name='" + System.Text.RegularExpressions.Regex.Replace(((BlockReference)tr.GetObject(TargetBlock.Id, OpenMode.ForRead)).Name, "_[TH]$", "").Replace("'", "''") + "'");

            // No matching row means false, with no layer added and nothing changed.
            if (rowsWithCurrentBlockName.Length == 0)
                return retVal;

            CAD_Additions additions = new CAD_Additions();
            // Only the first matching row is used. AddLayer runs before the prompt and outside the
            // transaction below, so declining does not undo it. Convert.ToInt16 throws on a DBNull
            // color or one outside the Int16 range.
            additions.AddLayer(rowsWithCurrentBlockName[0]["layer_dwg"].ToString(), Convert.ToInt16(rowsWithCurrentBlockName[0]["color_dwg"]));

            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    if (prompt)
                    {
                        System.Windows.Forms.DialogResult promptResult = System.Windows.Forms.MessageBox.Show("لایه نماد انتخابی  به " + rowsWithCurrentBlockName[0]["layer_dwg"].ToString() + " تغییر داده شود؟", "تأیید عملیات اصلاح", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.RtlReading);
                        if (promptResult != System.Windows.Forms.DialogResult.Yes)
                            return false;
                    }

                    TargetBlock = (BlockReference)tr.GetObject(TargetBlock.Id, OpenMode.ForWrite);
                    // The layer name comes from the same row that AddLayer used.
                    TargetBlock.Layer = rowsWithCurrentBlockName[0]["layer_dwg"].ToString();

                    tr.Commit();

                    retVal = true;
                }
            }

            return retVal;
        }
    }
}
