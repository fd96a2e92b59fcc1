/*
 * Builds a polyline one vertex at a time inside an AutoCAD jig. The constructor seeds a single
 * vertex in the UCS plane, each Sampler call reads a point or a keyword, and Update moves the last
 * vertex to that point. The last vertex is always the one being dragged, so fixing a point and
 * starting the next segment needs AddDummyVertex, and an undo needs RemoveLastVertex. The polyline
 * ends either in Append, which puts it in a database, or in Terminate, which frees it.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace CyroRio.Classes
{
    /// <summary>
    /// Drags a new polyline vertex by vertex: the last vertex follows the cursor, Undo and Close are
    /// offered as keywords, and Append adds the polyline to model space.
    /// </summary>
    public class BulgePolyJig : EntityJig
    {
        /// <summary>
        /// The last point picked, in world coordinates; Update projects it into the polyline's
        /// plane.
        /// </summary>
        Point3d tempPoint;
        readonly Plane plane;

        public bool IsUndoing { get; private set; }
        public bool IsClosing { get; private set; }

        public BulgePolyJig(Matrix3d ucs) : base(new Polyline())
        {
            Polyline pline = (Polyline)Entity;
            pline.SetDatabaseDefaults();
            pline.Normal = Vector3d.ZAxis.TransformBy(ucs);
            // A plane through the UCS origin with the polyline's normal; Convert2d uses it to turn
            // world points into the polyline's own 2D coordinates.
            plane = new Plane(Point3d.Origin.TransformBy(ucs), pline.Normal);
            // The seed vertex is the one dragged for the start point, so Update overwrites its
            // (0,0).
            pline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
        }

        Polyline Pline => (Polyline)Entity;

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Both flags are cleared on every sample, so a keyword from an earlier sample does not
            // linger.
            IsUndoing = false;
            IsClosing = false;
            JigPromptPointOptions options = new JigPromptPointOptions();
            if (Pline.NumberOfVertices == 1)
            {
                options.Message = "\nنقطه شروع:";
            }
            else
            {
                options.Message = "\nنقطه بعدی:";
                options.Keywords.Add("Undo");
                // Close is offered only when there are more than two vertices, counting the
                // dragged one.
                if (Pline.NumberOfVertices > 2) options.Keywords.Add("Close");
                options.UserInputControls = UserInputControls.NullResponseAccepted;
                options.UseBasePoint = true;
                // The rubber band starts at the vertex before the dragged one, which is the last
                // one fixed. With 3 vertices, that is index 1.
                options.BasePoint = Pline.GetPoint3dAt(Pline.NumberOfVertices - 2);
            }
            PromptPointResult result = prompts.AcquirePoint(options);
            if (result.Status == PromptStatus.Keyword)
            {
                IsUndoing = result.StringResult == "Undo";
                IsClosing = result.StringResult == "Close";
                return SamplerStatus.OK;
            }
            // A bare Enter (None) returns OK rather than Cancel, and tempPoint keeps its old
            // value; any other failure returns Cancel.
            if (result.Status != PromptStatus.OK) return result.Status == PromptStatus.None ? SamplerStatus.OK : SamplerStatus.Cancel;
            tempPoint = result.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            // Only the last vertex moves, so the vertices before it stay where they were placed.
            Pline.SetPointAt(Pline.NumberOfVertices - 1, tempPoint.Convert2d(plane));
            return true;
        }

        /// <summary>Starts the next segment at the vertex just placed.</summary>
        public void AddDummyVertex()
        {
            // The copy sits on the last vertex, which makes a zero-length segment until the next
            // Update moves it.
            Pline.AddVertexAt(Pline.NumberOfVertices, Pline.GetPoint2dAt(Pline.NumberOfVertices - 1), 0, 0, 0);
        }

        public void RemoveLastVertex()
        {
            // The guard keeps an empty polyline from being indexed at -1.
            if (Pline.NumberOfVertices > 0) Pline.RemoveVertexAt(Pline.NumberOfVertices - 1);
        }

        public void Append() => Append(false);

        /// <summary>Adds the polyline to model space when it has a segment to draw.</summary>
        public void Append(bool closed)
        {
            // The dragged vertex counts here. With fewer than two vertices nothing is appended,
            // and the entity stays outside any database.
            if (Pline.NumberOfVertices < 2) return;
            Pline.Closed = closed;
            // The active document's database is used, because the jig holds no document of its
            // own.
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // CurrentSpaceId is whichever space the database reports as current, opened for
                // write so the entity can be appended.
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                btr.AppendEntity(Pline);
                tr.AddNewlyCreatedDBObject(Pline, true);
                tr.Commit();
            }
        }

        /// <summary>Drops the polyline without adding it.</summary>
        public void Terminate()
        {
            // Frees the in-memory polyline; it has no database to own it unless Append ran.
            Pline.Dispose();
        }
    }
}
