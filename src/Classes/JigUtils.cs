/*
 * ComputeAngle projects the start-to-end vector onto an x direction and its in-plane
 * perpendicular. Atan then turns the two components into an angle in radians.
 */
using Autodesk.AutoCAD.Geometry;
using System;

namespace CyroRio.Classes
{
    internal class JigUtils
    {
        /// <summary>
        /// When x &lt; 0 it subtracts π, so y=1, x=-1 gives -5π/4, not 3π/4. Results for x &lt; 0
        /// lie between -3π/2 and -π/2.
        /// </summary>
        public static double Atan(double y, double x)
        {
            if (x > 0.0)
                return Math.Atan(y / x);
            else if (x < 0.0)
            {
                return Math.Atan(y / x) - Math.PI;
            }
            else
            {
                //zeor degree is on the east of UCS (3Oclock)
                if (y > 0.0)
                    return Math.PI / 2;  // 90 * Atan2InDegree;
                else if (y < 0.0)
                    return -Math.PI / 2;  // -90 * Atan2InDegree;
                else
                    return 0.0;
            }
        }

        /// <summary>
        /// Halving the vector leaves the angle unchanged. With an identity UCS and xdir along X,
        /// (0,0,0)→(2,2,0) gives π/4.
        /// </summary>
        public static double ComputeAngle(Point3d startPoint, Point3d endPoint, Vector3d xdir, Matrix3d ucs)
        {
            Vector3d vec = new Vector3d((endPoint.X - startPoint.X) / 2, (endPoint.Y - startPoint.Y) / 2, (endPoint.Z - startPoint.Z) / 2);
            double x = vec.DotProduct(xdir);
            double y;
            Vector3d zdir = Vector3d.ZAxis;
            zdir = zdir.TransformBy(ucs);
            y = vec.DotProduct(zdir.CrossProduct(xdir));
            //rotation angle to horizontal line
            return Atan(y, x);

        }

    }
}
