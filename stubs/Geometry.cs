/*
 * Stand-in for the MicroStation API (Bentley.Interop.MicroStationDGN): points, matrices and the
 * geometry calls of Application that BoxLeader makes, computed for real in the XY plane.
 */
using System;

namespace Bentley.Interop.MicroStationDGN
{
    public struct Point3d
    {
        public double X;
        public double Y;
        public double Z;

        public override string ToString()
        {
            return "(" + Application.Format(X) + "," + Application.Format(Y) + "," + Application.Format(Z) + ")";
        }
    }

    /// <summary>Rows of a matrix that turns column vectors.</summary>
    public struct Matrix3d
    {
        public Point3d RowX;
        public Point3d RowY;
        public Point3d RowZ;
    }

    public partial class Application
    {
        internal static string Format(double value)
        {
            return Math.Round(value, 4).ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static Point3d NewPoint(double x, double y, double z)
        {
            Point3d p;
            p.X = x;
            p.Y = y;
            p.Z = z;
            return p;
        }

        /// <summary>Turns p counter-clockwise about pivot by angle radians.</summary>
        internal static Point3d RotateXY(Point3d p, Point3d pivot, double angle)
        {
            double dx = p.X - pivot.X, dy = p.Y - pivot.Y;
            return NewPoint(pivot.X + dx * Math.Cos(angle) - dy * Math.Sin(angle),
                         pivot.Y + dx * Math.Sin(angle) + dy * Math.Cos(angle), p.Z);
        }

        internal static Matrix3d ZRotation(double angle)
        {
            Matrix3d m;
            m.RowX = NewPoint(Math.Cos(angle), -Math.Sin(angle), 0.0);
            m.RowY = NewPoint(Math.Sin(angle), Math.Cos(angle), 0.0);
            m.RowZ = NewPoint(0.0, 0.0, 1.0);
            return m;
        }

        /// <summary>Sets angle to the turn that the matrix gives column vectors about Z.</summary>
        public bool Matrix3dIsXYRotation(ref Matrix3d Matrix, ref double Angle)
        {
            if (Matrix.RowZ.X != 0.0 || Matrix.RowZ.Y != 0.0 || Matrix.RowX.Z != 0.0 || Matrix.RowY.Z != 0.0)
            {
                return false;
            }
            Angle = Math.Atan2(Matrix.RowY.X, Matrix.RowX.X);
            return true;
        }

        /// <summary>Axis 2 is Z, the one axis that BoxLeader turns about.</summary>
        public Matrix3d Matrix3dFromAxisAndRotationAngle(int Axis, double Radians)
        {
            // MicroStation also builds turns about X (0) and Y (1); this stub throws for every
            // axis but 2.
            if (Axis != 2) throw new NotSupportedException("The stand-in turns about the Z axis (2) only");
            return ZRotation(Radians);
        }

        public Point3d Point3dOne()
        {
            return NewPoint(1.0, 1.0, 1.0);
        }

        public Point3d Point3dScale(ref Point3d Vector, double Scale)
        {
            return NewPoint(Vector.X * Scale, Vector.Y * Scale, Vector.Z * Scale);
        }

        public double Point3dDistanceXY(ref Point3d Point1, ref Point3d Point2)
        {
            return Math.Sqrt((Point2.X - Point1.X) * (Point2.X - Point1.X) + (Point2.Y - Point1.Y) * (Point2.Y - Point1.Y));
        }

        public Point3d Point3dInterpolate(ref Point3d Point0, double FractionParameter, ref Point3d Point1)
        {
            return NewPoint(Point0.X + FractionParameter * (Point1.X - Point0.X),
                         Point0.Y + FractionParameter * (Point1.Y - Point0.Y),
                         Point0.Z + FractionParameter * (Point1.Z - Point0.Z));
        }

        public Point3d Point3dAddAngleDistance(ref Point3d Point, double AngleRadians, double DistanceXY, double DeltaZ)
        {
            return NewPoint(Point.X + DistanceXY * Math.Cos(AngleRadians), Point.Y + DistanceXY * Math.Sin(AngleRadians), Point.Z + DeltaZ);
        }

        /// <summary>1 inside, 0 within Tolerance of an edge, -1 outside.</summary>
        public int Point3dInPolygonXY(ref Point3d Point, ref Point3d[] PolygonVertices, double Tolerance)
        {
            bool inside = false;
            int n = PolygonVertices.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Point3d a = PolygonVertices[j], b = PolygonVertices[i];
                if (DistanceToSegmentXY(Point, a, b) <= Tolerance)
                {
                    return 0;
                }
                if ((b.Y > Point.Y) != (a.Y > Point.Y)
                    && Point.X < (a.X - b.X) * (Point.Y - b.Y) / (a.Y - b.Y) + b.X)
                {
                    inside = !inside;
                }
            }
            return inside ? 1 : -1;
        }

        internal static double DistanceToSegmentXY(Point3d p, Point3d a, Point3d b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            double t = len2 == 0.0 ? 0.0 : Math.Max(0.0, Math.Min(1.0, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2));
            double ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
            return Math.Sqrt(ex * ex + ey * ey);
        }
    }
}
