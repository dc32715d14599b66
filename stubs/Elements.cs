/*
 * Stand-in for the MicroStation API (Bentley.Interop.MicroStationDGN): elements with their graphic
 * group and symbology, the scan and locate criteria, levels and line styles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Interop.MicroStationDGN
{
    public enum MsdElementType { Line, LineString, Shape, CellHeader }
    public enum MsdDrawingMode { msdDrawingModeTemporary }
    public enum MsdFillMode { msdFillModeNotFilled }
    public enum MsdConversionMode { msdConversionModeDefault }

    public class Level
    {
        public string Name;
    }

    public class LineStyle
    {
        public string Name;
    }

    public class Element
    {
        public MsdElementType Type;
        public Point3d[] Points;
        public int GraphicGroup { get; set; }
        public int Color { get; set; }
        public int LineWeight { get; set; }
        public Level Level { get; internal set; }
        public LineStyle LineStyle { get; internal set; }

        internal Element(MsdElementType type, Point3d[] points)
        {
            Type = type;
            Points = (Point3d[])points.Clone();
        }

        public void let_Level(Level Level)
        {
            if (Level == null) throw new ArgumentNullException("Level");
            this.Level = Level;
        }

        public void let_LineStyle(LineStyle LineStyle)
        {
            if (LineStyle == null) throw new ArgumentNullException("LineStyle");
            this.LineStyle = LineStyle;
        }

        public bool IsShapeElement() { return Type == MsdElementType.Shape; }
        public bool IsLineElement() { return this is LineElement; }
        public LineElement AsLineElement() { return (LineElement)this; }
        public ShapeElement AsShapeElement() { return (ShapeElement)this; }

        /// <summary>
        /// In MicroStation, Redraw shows the element in the views in the given mode; this stub
        /// ignores DrawMode and only prints the element.
        /// </summary>
        public void Redraw(MsdDrawingMode DrawMode)
        {
            Console.WriteLine("Draw: " + this);
        }

        /// <summary>Turns every point counter-clockwise about the pivot.</summary>
        public void RotateAboutZ(ref Point3d Pivot, double Angle)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i] = Application.RotateXY(Points[i], Pivot, Angle);
            }
        }

        /// <summary>How far the element's outline passes from a point, in XY.</summary>
        internal double DistanceXY(Point3d point)
        {
            if (Points.Length == 1) return Application.DistanceToSegmentXY(point, Points[0], Points[0]);
            double best = double.MaxValue;
            for (int i = 1; i < Points.Length; i++)
            {
                best = Math.Min(best, Application.DistanceToSegmentXY(point, Points[i - 1], Points[i]));
            }
            return best;
        }

        protected string Symbology()
        {
            return "gg=" + GraphicGroup + " level=" + Level.Name + " color=" + Color
                + " style=" + LineStyle.Name + " weight=" + LineWeight;
        }

        public override string ToString()
        {
            return Type + " " + Symbology() + " " + string.Join(" ", Points.Select(p => p.ToString()));
        }
    }

    public class LineElement : Element
    {
        internal LineElement(Point3d[] points) : base(points.Length == 2 ? MsdElementType.Line : MsdElementType.LineString, points) { }
        public Point3d StartPoint { get { return Points[0]; } }
        public Point3d EndPoint { get { return Points[Points.Length - 1]; } }
    }

    public class ShapeElement : Element
    {
        internal ShapeElement(Point3d[] points) : base(MsdElementType.Shape, points) { }
        public Point3d[] GetVertices() { return (Point3d[])Points.Clone(); }
    }

    public class CellElement : Element
    {
        public string Name;
        public Point3d Scale;
        public Matrix3d Rotation;

        internal CellElement(string name, Point3d origin, Point3d scale, Matrix3d rotation)
            : base(MsdElementType.CellHeader, new[] { origin })
        {
            Name = name;
            Scale = scale;
            Rotation = rotation;
        }

        public Point3d Origin { get { return Points[0]; } }

        /// <summary>Degrees that the cell is turned about Z.</summary>
        public double Angle { get { return Math.Atan2(Rotation.RowY.X, Rotation.RowX.X) * 180.0 / Math.PI; } }

        public override string ToString()
        {
            return "Cell " + Name + " " + Symbology() + " origin=" + Origin + " scale=" + Scale + " angle=" + Application.Format(Angle);
        }
    }

    public class ElementScanCriteria
    {
        int? onlyGroup;

        /// <summary>Replaces any group given before.</summary>
        public void IncludeOnlyGraphicGroup(int GraphicGroupNumber)
        {
            onlyGroup = GraphicGroupNumber;
        }

        internal bool Includes(Element element)
        {
            return onlyGroup == null || element.GraphicGroup == onlyGroup;
        }
    }

    public class ElementScanCriteriaClass : ElementScanCriteria { }

    public class ElementEnumerator
    {
        readonly Element[] contents;
        internal ElementEnumerator(IEnumerable<Element> elements) { contents = elements.ToArray(); }
        public Element[] BuildArrayFromContents() { return (Element[])contents.Clone(); }
    }

    public class LocateCriteria
    {
        internal readonly HashSet<MsdElementType> Types = new HashSet<MsdElementType>((MsdElementType[])Enum.GetValues(typeof(MsdElementType)));
        public void ExcludeAllTypes() { Types.Clear(); }
        public void IncludeType(MsdElementType Type) { Types.Add(Type); }
    }
}
