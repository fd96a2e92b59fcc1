/*
 * Holds one entity of the drawing that was active at construction and resets its display
 * properties. Either constructor reads the entity, from an ObjectId or from a numeric handle. Each
 * later method reopens it for write by its ObjectId in a fresh locked transaction and replaces
 * TargetEntity with that opened object. The color, line type and line type scale methods can ask
 * for Yes/No confirmation and commit only on Yes. The hatch method scales the pattern to the map
 * scale, re-applies the pattern in a second transaction, then regenerates the view.
 */
using System;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;

namespace CyroRio.Classes
{
    public class CustomEntity 
    {
        /// <summary>
        /// Each method replaces this with the object it opened for write, and between calls only
        /// its ObjectId is used.
        /// </summary>
        private Entity _entObj;
        public Entity TargetEntity
        {
            get
            {
                return _entObj;
            }
            set
            {
                _entObj = value;
            }
        }

        /// <summary>
        /// Captured at construction, so the instance stays bound to that document even if another
        /// drawing becomes active.
        /// </summary>
        Document currDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database currDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        /// <summary>
        /// Nothing is written here, so the transaction is not committed. The cast throws if the id
        /// is not an Entity.
        /// </summary>
        public CustomEntity(ObjectId entID)
        {
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    _entObj = (Entity)Tx.GetObject(entID, OpenMode.ForRead);
                }
            }
        }

        /// <summary>
        /// Resolves a numeric handle to an ObjectId in this database. The false argument tells
        /// GetObjectId not to create an id for an unknown handle.
        /// </summary>
        public CustomEntity(long objHandle)
        {
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    Handle h = new Handle(objHandle);
                    ObjectId id = currDB.GetObjectId(false, h, 0);
                    _entObj = (Entity)Tx.GetObject(id, OpenMode.ForRead);
                }
            }
        }

        /// <summary>
        /// Sets the entity's color to ByLayer, returning false only when the prompt is declined.
        /// </summary>
        public bool SetEntityColorToByLayer(bool prompt)
        {
            bool result = false;
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    this.TargetEntity = (Entity)Tx.GetObject(this.TargetEntity.ObjectId, OpenMode.ForWrite);

                    if (prompt)
                    {
                        DialogResult dlgResult = MessageBox.Show(("رنگ عارضه انتخابی  از " + this.TargetEntity.Color.ToString() + " به ByLayer تغییر داده شود؟"),
                            "تأیید عملیات اصلاح",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RtlReading);

                        if (dlgResult != DialogResult.Yes) return false;
                    }

                    // Index 256 is the ByLayer value in the AutoCAD Color Index.
                    this.TargetEntity.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, 256);
                    Tx.Commit();
                    result = true;
                }
            }
            return result;
        }

        public bool SetEntityLinetypeToByLayer(bool prompt)
        {
            bool result = false;
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    this.TargetEntity = (Entity)Tx.GetObject(this.TargetEntity.ObjectId, OpenMode.ForWrite);

                    if (prompt)
                    {
                        DialogResult dlgResult = MessageBox.Show("نوع خط عارضه انتخابی  به ByLayer تغییر داده شود؟",
                            "تأیید عملیات اصلاح",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RtlReading);

                        if (dlgResult != DialogResult.Yes) return false;
                    }

                    // The ByLayer name makes the entity follow its layer's line type, which
                    // CustomCADLayer.MatchLinetypeWithStandard can set.
                    this.TargetEntity.Linetype = "ByLayer";
                    Tx.Commit();
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets LinetypeScale to the map scale divided by 1000, so a map scale of 2000 gives 2.0.
        /// </summary>
        public bool MatchEntityLinetypeScaleWith(double currendMapScale, bool prompt)
        {
            bool result = false;
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    this.TargetEntity = (Entity)Tx.GetObject(this.TargetEntity.ObjectId, OpenMode.ForWrite);

                    if (prompt)
                    {
                        // The {0:0.0} format shows one decimal, so a map scale of 1240 is offered
                        // as 1.2 while 1.24 is what gets applied.
                        DialogResult dlgResult = MessageBox.Show(("مقیاس نوع خط عارضه انتخابی  به " + string.Format("{0:0.0}", currendMapScale/1000d) + " تغییر داده شود؟"),
                            "تأیید عملیات اصلاح",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RtlReading);

                        if (dlgResult != DialogResult.Yes) return false;
                    }
                    this.TargetEntity.LinetypeScale = currendMapScale / 1000d;
                    Tx.Commit();
                    result = true;
                }
            }    
            return result;
        }
        
        /// <summary>
        /// Returns true unless either transaction below throws, and each failure is reported on the
        /// command line.
        /// </summary>
        public bool MatchHatchScaleWith(double currendMapScale, bool prompt)
        {
            bool result = true;
            string ptrnName = "";
            using (currDoc.LockDocument())
            {
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    // A non-hatch entity makes the cast throw, and the catch reports it and sets
                    // result to false.
                    try
                    {
                        Hatch hch = (Hatch)Tx.GetObject(this.TargetEntity.ObjectId, OpenMode.ForWrite);

                        // Worked example: a map scale of 500 gives a PatternScale of 0.5.
                        hch.PatternScale = currendMapScale / 1000d;

                        // The name is saved before switching to SOLID so that the second
                        // transaction can put it back.
                        ptrnName = hch.PatternName;

                        hch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");

                        Tx.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage("\nHatch update error: " + (ex.Message));
                        result = false;
                    }
                } 
                
                // Re-applying the saved pattern name here makes the hatch rebuild its pattern with
                // the scale stored by the first transaction.
                using (Transaction Tx = currDB.TransactionManager.StartTransaction())
                {
                    LinetypeTable ltpType = (LinetypeTable)Tx.GetObject(currDB.LinetypeTableId, OpenMode.ForWrite);

                    try
                    {
                        Hatch hch = (Hatch)Tx.GetObject(this.TargetEntity.ObjectId, OpenMode.ForWrite);
                        hch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, ptrnName);

                        Tx.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage("\nHatch update error: " + (ex.Message));
                        result = false;
                    }
                }
            }
            // Regen redraws the view so the changed hatch shows, and it runs even when a step
            // failed.
            ed.Regen();
            return result;
        }
    }
}
