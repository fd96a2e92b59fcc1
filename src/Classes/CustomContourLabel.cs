/*
 * Checks and corrects text labels that sit on contour lines. One pair of methods tests and fixes a
 * label's rotation against the direction from a lower contour to a higher one. The other pair
 * tests and fixes the label's number against the elevation of the contour under it. The
 * constructor keeps the label and its rotation in textRotation, and each method then reopens the
 * label in its own locked transaction. Each method builds the same filter for contour polylines
 * and calls SelectObjectsByRadius from CAD_Additions with a growing radius until a usable contour
 * set turns up or the radius limit is reached. Only the two Fix methods commit, and every method
 * returns false when no usable contour was found.
 */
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
    /// This class serves as a custom facility for adjusting contour line labels
    /// </summary>
    public class CustomContourLabel
    {
        /// <summary>
        /// Set when the object is created, so every method works on the document that was active
        /// then, even if another drawing is active when the method runs.
        /// </summary>
        Autodesk.AutoCAD.ApplicationServices.Document currDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Autodesk.AutoCAD.DatabaseServices.Database currDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        private Entity _txtObj;
        /// <summary>
        /// Holds the entity opened in the constructor; each method below opens it again in its own
        /// transaction before reading it. The methods branch only on DBText and MText.
        /// </summary>
        public Entity TargetLabel
        {
            get { return _txtObj; }
            set { _txtObj = value; }
        }

        private double _rot;
        /// <summary>
        /// Written in this class only by the constructor, from the label's Rotation in radians; it
        /// stays 0 for an entity that is neither DBText nor MText. FixLabelOrientation does not
        /// update it, so a later CheckLabelOrientation on the same instance still compares against
        /// the rotation read at construction.
        /// </summary>
        public double textRotation
        {
            get { return _rot; }
            set { _rot = value; }
        }

        /// <summary>
        /// Consturcts Custom Contour Label class
        /// </summary>
        /// <param name="entID">Entity ID</param>
        public CustomContourLabel(ObjectId entID)
        {
            // The lock lets the label be opened for write even when the call does not come from a
            // command context.
            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {                    
                    // Opened for read first only to test its type; an id whose object is not an
                    // Entity makes this cast throw InvalidCastException.
                    _txtObj = (Entity)tr.GetObject(entID, OpenMode.ForRead);
                    if (_txtObj is DBText)
                    {
                        // Opened again for write only to read Rotation; the transaction is
                        // disposed without Commit, so nothing in the drawing changes here.
                        DBText currentText = (DBText)tr.GetObject(entID, OpenMode.ForWrite);
                        textRotation = currentText.Rotation;
                    }
                    if (_txtObj is MText)
                    {
                        MText currentText = (MText)tr.GetObject(entID, OpenMode.ForWrite);
                        textRotation = currentText.Rotation;
                    }
                }
            }
        }

        /// <summary>
        /// Checks to see if contour line label has proper left to right orientation
        /// </summary>
        /// <returns></returns>
        public bool CheckLabelOrientation()
        {
            CAD_Additions additions = new CAD_Additions();
            Boolean retVal = false;

            // Matches LWPOLYLINE or POLYLINE entities on layer Major_Contour_Line or
            // Minor_Contour_Line whose group 70 flags share no bit with 88 (3D polyline 8, 3D mesh
            // 16, polyface mesh 64), so no 3D polyline or mesh passes. The loop below casts
            // everything that is not a Polyline2d to Polyline, so any other type let through here
            // throws InvalidCastException.
            TypedValue[] typedValues = new TypedValue[] { new TypedValue((int)DxfCode.Operator, "<and"),
                                                            new TypedValue((int)DxfCode.Operator, "<and"),
                                                                new TypedValue((int)DxfCode.Operator, "<or"),
                                                                    new TypedValue((int)DxfCode.Start , "LWPOLYLINE"),
                                                                    new TypedValue((int)DxfCode.Start , "POLYLINE"),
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
                                                         new TypedValue((int)DxfCode.Operator, "and>") };

            // The filter is built the same way in all four methods, so all of them consider the
            // same kinds of contour polylines on the same two layers.
            SelectionFilter sf = new SelectionFilter(typedValues);
            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // The label is read in this transaction, since the constructor's has ended.
                    TargetLabel = (Entity)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForRead);
                    // The search centre is the middle of the label's bounding box in X and Y, at
                    // the box's top Z. For extents from (10,20) to (14,22) it is (12,21).
                    Point3d pntForCheck = new Autodesk.AutoCAD.Geometry.Point3d((TargetLabel.GeometricExtents.MinPoint.X + TargetLabel.GeometricExtents.MaxPoint.X) / 2, (TargetLabel.GeometricExtents.MinPoint.Y + TargetLabel.GeometricExtents.MaxPoint.Y) / 2, TargetLabel.GeometricExtents.MaxPoint.Z);

                    // The radius starts at 1 and grows by 1 on each pass that does not break out,
                    // so at most 99 searches are made, with radii 1 through 99.
                    Double rad = 1;

                    while (rad < 100)
                    {
                        // A fresh search runs on every pass; only a status of OK with two or more
                        // hits goes further.
                        PromptSelectionResult result_main = additions.SelectObjectsByRadius(pntForCheck, rad, sf);
                        
                        //continue ONLY when there is a result
                        if (result_main.Status == PromptStatus.OK)
                        {
                            // Two contours are the fewest that can give both a lowest and a
                            // highest elevation to take a direction from.
                            if (result_main.Value.Count >= 2)
                            {
                                // minElevation starts high and ends as the lowest elevation
                                // found, and maxElevation starts low and ends as the highest.
                                double minElevation = double.MaxValue;
                                double maxElevation = double.MinValue;

                                if (minElevation != maxElevation)
                                {
                                    // These empty polylines are replaced by the first entity the
                                    // loop reads, since any finite elevation is below
                                    // double.MaxValue and above double.MinValue.
                                    Polyline minPoly = new Polyline();
                                    Polyline maxPoly = new Polyline();

                                    foreach (ObjectId objID in result_main.Value.GetObjectIds())
                                    {
                                        Entity contourEnt = (Entity)tr.GetObject(objID, OpenMode.ForRead);

                                        // Overwritten by the cast in the else branch; only a
                                        // Polyline2d fills this new object, through ConvertFrom.
                                        Polyline sourcePoly = new Polyline();

                                        //in order to select the correct object, Z values of lines should be checked
                                        if (contourEnt.GetType().Name.ToLower().Equals("polyline2d"))
                                        {
                                            // An old-style 2D polyline is converted into a
                                            // lightweight Polyline so that Elevation and
                                            // GetClosestPointTo below are read the same way for
                                            // both kinds.
                                            Polyline2d polyLine2D = (Polyline2d)contourEnt;
                                            sourcePoly.ConvertFrom(polyLine2D, false);
                                        }
                                        else
                                        {
                                            sourcePoly = (Polyline)contourEnt;
                                        }

                                        // The two tests are separate rather than else-if, so the
                                        // first polyline sets both extremes. Because the
                                        // comparisons are strict, ties keep the polyline found
                                        // first. For elevations 100, 105 and 105, the highest
                                        // stays on the first 105.
                                        if (sourcePoly.Elevation < minElevation)
                                        {
                                            minElevation = sourcePoly.Elevation;
                                            minPoly = sourcePoly;
                                        }

                                        if (sourcePoly.Elevation > maxElevation)
                                        {
                                            maxPoly = sourcePoly;
                                            maxElevation = sourcePoly.Elevation;
                                        }
                                    }

                                    // When every contour found has the same elevation, no
                                    // direction can be taken. The loop does not break in that
                                    // case, so the search is tried again with a radius 1 larger.
                                    if (minElevation != maxElevation)
                                    {
                                        // These are the nearest points on the lowest and the
                                        // highest contour to the search centre, with the curves
                                        // allowed to extend past their ends.
                                        Point3d nearestMinPointFromPt = minPoly.GetClosestPointTo(pntForCheck, true);
                                        Point3d nearestMaxPointFromPt = maxPoly.GetClosestPointTo(pntForCheck, true);

                                        double azimVector12 = 0.0;//shows the angle of the vector from pnt1 to pnt2

                                        // textRotation is in radians, counterclockwise as AutoCAD
                                        // stores text rotation. Negating it and converting to
                                        // degrees, then adding 360 to a negative result, gives the
                                        // value compared below. For a rotation of π/6 this gives
                                        // -30, then 330; a rotation of 0 stays 0.
                                        // FixLabelOrientation writes Rotation with the reverse of
                                        // this formula.
                                        double sourceAzim = -textRotation * 180 / Math.PI;
                                        if (sourceAzim < 0)
                                            sourceAzim = sourceAzim + 360;

                                        // This is the direction from the nearest point on the
                                        // lowest contour to the nearest point on the highest, in
                                        // degrees as ReturnAzimuthInDegrees gives it. It is the
                                        // value sourceAzim is compared with.
                                        azimVector12 = additions.ReturnAzimuthInDegrees(nearestMinPointFromPt, nearestMaxPointFromPt);


                                        // The label is accepted when the two directions differ by
                                        // under 150 degrees, the short way round. For example, 90
                                        // and 30 differ by 60 and pass, 350 and 10 differ by 20
                                        // and pass, while 90 and 270 differ by 180 and fail.
                                        retVal = Math.Abs(Math.IEEERemainder(azimVector12 - sourceAzim, 360)) < 150.0;

                                        // The answer comes from the first radius that yields two
                                        // distinct elevations; larger radii are not tried.
                                        break;
                                    }
                                }
                            }
                        }//result_main.Status OK

                        rad++;
                    }//while (rad < 100)
                }
            }

            // Stays false when no radius below 100 produced two contours of different elevations.
            // So false means either a wrong orientation or that no usable contours were found.
            return retVal;
        }

        /// <summary>
        /// Fixes orientation of contour label so that the label would be oriented left to right
        /// </summary>
        /// <returns></returns>
        public bool FixLabelOrientation()
        {
            CAD_Additions additions = new CAD_Additions();
            Boolean retVal = false;

            // Same contour filter as in CheckLabelOrientation, with the same limits on entity
            // type, polyline flags and layer.
            TypedValue[] typedValues = new TypedValue[] { new TypedValue((int)DxfCode.Operator, "<and"),
                                                            new TypedValue((int)DxfCode.Operator, "<and"),
                                                                new TypedValue((int)DxfCode.Operator, "<or"),
                                                                    new TypedValue((int)DxfCode.Start , "LWPOLYLINE"),
                                                                    new TypedValue((int)DxfCode.Start , "POLYLINE"),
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
                                                         new TypedValue((int)DxfCode.Operator, "and>") };

            SelectionFilter sf = new SelectionFilter(typedValues);
            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // Reopened in this transaction; its type, tested below, decides whether a
                    // DBText or an MText is written.
                    TargetLabel = (Entity)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForRead);
                    Point3d pntForCheck = new Autodesk.AutoCAD.Geometry.Point3d((TargetLabel.GeometricExtents.MinPoint.X + TargetLabel.GeometricExtents.MaxPoint.X) / 2, (TargetLabel.GeometricExtents.MinPoint.Y + TargetLabel.GeometricExtents.MaxPoint.Y) / 2, TargetLabel.GeometricExtents.MaxPoint.Z);

                    Double rad = 1;

                    // Same search as CheckLabelOrientation: radii 1 through 99, stopping at the
                    // first set of contours with two different elevations.
                    while (rad < 100)
                    {
                        PromptSelectionResult result_main = additions.SelectObjectsByRadius(pntForCheck, rad, sf);

                        //continue ONLY when there is a result
                        if (result_main.Status == PromptStatus.OK)
                        {
                            if (result_main.Value.Count >= 2)
                            {
                                double minElevation = double.MaxValue;
                                double maxElevation = double.MinValue;

                                if (minElevation != maxElevation)
                                {
                                    Polyline minPoly = new Polyline();
                                    Polyline maxPoly = new Polyline();

                                    foreach (ObjectId objID in result_main.Value.GetObjectIds())
                                    {
                                        Entity contourEnt = (Entity)tr.GetObject(objID, OpenMode.ForRead);

                                        Polyline sourcePoly = new Polyline();

                                        //in order to select the correct object, Z values of lines should be checked
                                        if (contourEnt.GetType().Name.ToLower().Equals("polyline2d"))
                                        {
                                            Polyline2d polyLine2D = (Polyline2d)contourEnt;
                                            sourcePoly.ConvertFrom(polyLine2D, false);
                                        }
                                        else
                                        {
                                            sourcePoly = (Polyline)contourEnt;
                                        }

                                        if (sourcePoly.Elevation < minElevation)
                                        {
                                            minElevation = sourcePoly.Elevation;
                                            minPoly = sourcePoly;
                                        }

                                        if (sourcePoly.Elevation > maxElevation)
                                        {
                                            maxPoly = sourcePoly;
                                            maxElevation = sourcePoly.Elevation;
                                        }
                                    }

                                    if (minElevation != maxElevation)
                                    {
                                        Point3d nearestMinPointFromPt = minPoly.GetClosestPointTo(pntForCheck, true);
                                        Point3d nearestMaxPointFromPt = maxPoly.GetClosestPointTo(pntForCheck, true);

                                        double azimVector12 = 0.0;//shows the angle of the vector from pnt1 to pnt2

                                        // The new rotation follows this direction only, with no
                                        // check of the current rotation. A label that already
                                        // passes CheckLabelOrientation is still set to exactly
                                        // this direction. For an azimuth of 90, Rotation becomes
                                        // -π/2.
                                        azimVector12 = additions.ReturnAzimuthInDegrees(nearestMinPointFromPt, nearestMaxPointFromPt);

                                        bool shouldReturn = false;

                                        try
                                        {
                                            if (TargetLabel is DBText)
                                            {
                                                DBText currentText = (DBText)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForWrite);
                                                currentText.Rotation = -azimVector12 * Math.PI / 180;
                                            }

                                            if (TargetLabel is MText)
                                            {
                                                MText currentText = (MText)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForWrite);
                                                currentText.Rotation = -azimVector12 * Math.PI / 180;
                                            }

                                            // Commit is inside the try, so a failure while opening
                                            // for write or committing gives false. The uncommitted
                                            // transaction is then discarded when its using block
                                            // ends.
                                            tr.Commit();
                                            shouldReturn = true;
                                        }
                                        catch
                                        {
                                            shouldReturn = false;
                                        }

                                        // The search ends here whether or not the write succeeded;
                                        // a failed write is not retried at a larger radius.
                                        retVal = shouldReturn;

                                        break;
                                    }
                                }
                            }
                        }//result_main.Status OK

                        rad++;
                    }//while (rad < 100)
                }
            }

            // Also false when no usable pair of contours was found, in which case the label is
            // left untouched.
            return retVal;
        }

        /// <summary>
        /// Checks to see if value of the label is what it is expected to be
        /// </summary>
        /// <returns></returns>
        public bool CheckLabelElevationValue()
        {
            string decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            CAD_Additions additions = new CAD_Additions();
            Boolean retVal = false;

            TypedValue[] typedValues = new TypedValue[] { new TypedValue((int)DxfCode.Operator, "<and"),
                                                            new TypedValue((int)DxfCode.Operator, "<and"),
                                                                new TypedValue((int)DxfCode.Operator, "<or"),
                                                                    new TypedValue((int)DxfCode.Start , "LWPOLYLINE"),
                                                                    new TypedValue((int)DxfCode.Start , "POLYLINE"),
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
                                                         new TypedValue((int)DxfCode.Operator, "and>") };

            SelectionFilter sf = new SelectionFilter(typedValues);

            // Stays at the origin when the label is neither DBText nor MText, since neither branch
            // below sets it.
            Point3d pntForCheck = new Point3d();

            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    TargetLabel = (Entity)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForRead);
                    string txtValue = "";

                    if (TargetLabel is DBText)
                    {
                        DBText dbTxt = (DBText)TargetLabel;
                        // The search centre comes from GetPolarPoint, given the text's Position,
                        // half its Height, and textRotation plus a quarter turn. textRotation is
                        // the value read by the constructor, not the Rotation of this newly opened
                        // text.
                        pntForCheck = additions.GetPolarPoint(dbTxt.Position, dbTxt.Height / 2, textRotation + Math.PI / 2);
                        txtValue = dbTxt.TextString;
                    }

                    if (TargetLabel is MText)
                    {
                        MText mText = (MText)TargetLabel;
                        pntForCheck = additions.GetPolarPoint(mText.Location, mText.Height / 2, textRotation + Math.PI / 2);
                        // MText.Text gives the contents without the formatting codes kept in
                        // Contents, so only the visible characters are parsed.
                        txtValue = mText.Text;
                    }

                    // The radius starts at 0.5 and grows by 0.5 per pass, giving up to 199
                    // searches with radii 0.5 through 99.5.
                    Double rad = 0.5;

                    while (rad < 100)
                    {
                        PromptSelectionResult result_main = additions.SelectObjectsByRadius(pntForCheck, rad, sf);
                        if (result_main.Status == PromptStatus.OK)
                        {
                            // Unlike the orientation methods, one contour is enough here. The
                            // first id in the selection is used, whatever the elevations of any
                            // others found with it.
                            if (result_main.Value.Count != 0)
                            {
                                Entity ent = (Entity)tr.GetObject(result_main.Value.GetObjectIds()[0], OpenMode.ForRead);

                                Polyline poly = new Polyline();
                                //in order to select the correct object, Z values of lines should be checked
                                if (ent.GetType().Name.ToLower().Equals("polyline2d"))
                                {
                                    Polyline2d polyLine2D = (Polyline2d)ent;
                                    poly.ConvertFrom(polyLine2D, false);
                                }
                                else
                                {
                                    poly = (Polyline)ent;
                                }

                                double poly_elev = poly.Elevation;

                                retVal = Math.Abs(poly.Elevation - Convert.ToDouble(txtValue.Replace(".", decimalSeparator).Replace("/", decimalSeparator))) < 0.01/*meters*/;
                                // The first contour found settles the result; larger radii are not
                                // searched.
                                break;
                            }
                        }

                        rad = rad + 0.5;
                    }//while(rad<100)
                }
            }

            // False both when the value differs and when no contour was found within a radius of
            // 99.5.
            return retVal;
        }
            
        /// <summary>
        /// Attempts to fixes value of the contour label so that it would be the same as contour line on which it is located
        /// </summary>
        /// <returns></returns>
        public bool FixLabelElevationValue()
        {
            CAD_Additions additions = new CAD_Additions();
            Boolean retVal = false;

            TypedValue[] typedValues = new TypedValue[] { new TypedValue((int)DxfCode.Operator, "<and"),
                                                            new TypedValue((int)DxfCode.Operator, "<and"),
                                                                new TypedValue((int)DxfCode.Operator, "<or"),
                                                                    new TypedValue((int)DxfCode.Start , "LWPOLYLINE"),
                                                                    new TypedValue((int)DxfCode.Start , "POLYLINE"),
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
                                                         new TypedValue((int)DxfCode.Operator, "and>") };

            SelectionFilter sf = new SelectionFilter(typedValues);

            Point3d pntForCheck = new Point3d();

            using (currDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // The centre point, the radii and the choice of the first contour are worked
                    // out the same way as in CheckLabelElevationValue.
                    TargetLabel = (Entity)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForRead);
                    string txtValue = "";

                    if (TargetLabel is DBText)
                    {
                        DBText dbTxt = (DBText)TargetLabel;
                        pntForCheck = additions.GetPolarPoint(dbTxt.Position, dbTxt.Height / 2, textRotation + Math.PI / 2);
                        txtValue = dbTxt.TextString;
                    }

                    if (TargetLabel is MText)
                    {
                        MText mText = (MText)TargetLabel;
                        pntForCheck = additions.GetPolarPoint(mText.Location, mText.Height / 2, textRotation + Math.PI / 2);
                        txtValue = mText.Text;
                    }

                    Double rad = 0.5;

                    while (rad < 100)
                    {
                        PromptSelectionResult result_main = additions.SelectObjectsByRadius(pntForCheck, rad, sf);
                        if (result_main.Status == PromptStatus.OK)
                        {
                            if (result_main.Value.Count != 0)
                            {
                                Entity ent = (Entity)tr.GetObject(result_main.Value.GetObjectIds()[0], OpenMode.ForRead);

                                Polyline poly = new Polyline();
                                //in order to select the correct object, Z values of lines should be checked
                                if (ent.GetType().Name.ToLower().Equals("polyline2d"))
                                {
                                    Polyline2d polyLine2D = (Polyline2d)ent;
                                    poly.ConvertFrom(polyLine2D, false);
                                }
                                else
                                {
                                    poly = (Polyline)ent;
                                }

                                double poly_elev = poly.Elevation;

                                bool shouldReturn = false;

                                try
                                {
                                    if (TargetLabel is DBText)
                                    {
                                        DBText currentText = (DBText)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForWrite);
                                        // Written with two decimals in the current culture, so an
                                        // elevation of 125.456 becomes '125.46', or '125,46' under
                                        // a comma culture. CheckLabelElevationValue parses either
                                        // form back.
                                        currentText.TextString = string.Format("{0:0.00}",poly_elev);
                                    }

                                    if (TargetLabel is MText)
                                    {
                                        MText currentText = (MText)tr.GetObject(TargetLabel.ObjectId, OpenMode.ForWrite);
                                        // Contents is replaced as a whole, so any formatting codes
                                        // the MText had are dropped along with the old value.
                                        currentText.Contents = string.Format("{0:0.00}", poly_elev);
                                    }

                                    // When the label is neither DBText nor MText, nothing is
                                    // written, yet the commit still runs and the method returns
                                    // true.
                                    tr.Commit();
                                    shouldReturn = true;
                                }
                                catch
                                {
                                    shouldReturn = false;
                                }

                                // As in FixLabelOrientation, the loop ends after the first contour
                                // found, whether or not the write worked.
                                retVal = shouldReturn;

                                break;
                            }
                        }

                        rad = rad + 0.5;
                    }//while(rad<100)
                }
            }

            return retVal;
        }
    }
}
