using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace CyroRio.Classes
{
    /// <summary>
    /// A rubber-band line from a start point to the cursor, for picking a second point.
    /// </summary>
    public class LineJigger : EntityJig
    {
        /// <summary>The point Jig gives back when the user cancels.</summary>
        public static readonly Point3d NoPoint = new Point3d(-1.5, -1.2, -1.1);

        Point3d endPoint;

        LineJigger(Line line) : base(line)
        {
            endPoint = line.EndPoint;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options = new JigPromptPointOptions("\nنقطه دوم را انتخاب نمایید:");
            options.UseBasePoint = true;
            options.BasePoint = ((Line)Entity).StartPoint;
            PromptPointResult result = prompts.AcquirePoint(options);
            if (result.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            if (result.Value.IsEqualTo(endPoint)) return SamplerStatus.NoChange;
            endPoint = result.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            ((Line)Entity).EndPoint = endPoint;
            return true;
        }

        /// <summary>
        /// Drags a line from start and returns the point picked, or NoPoint when the user cancels.
        /// With keepLine the line is added to model space.
        /// </summary>
        public static Point3d Jig(Point3d start, bool keepLine)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Line line = new Line(start, start);
            LineJigger jigger = new LineJigger(line);
            PromptResult result = doc.Editor.Drag(jigger);
            if (result.Status != PromptStatus.OK) return NoPoint;
            if (keepLine)
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                    line.SetDatabaseDefaults();
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);
                    tr.Commit();
                }
            }
            return jigger.endPoint;
        }
    }
}
