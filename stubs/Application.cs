/*
 * Stand-in for the MicroStation API (Bentley.Interop.MicroStationDGN): the application object with
 * its workspace, active model, design file, settings, view and element factories. The host's status
 * bar and view are standard output: ShowCommand, ShowPrompt, AddElement and Redraw print a line each.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Interop.MicroStationDGN
{
    public partial class Application
    {
        public readonly Workspace ActiveWorkspace = new Workspace();
        public readonly CommandState CommandState;
        public readonly ModelReference ActiveModelReference = new ModelReference();
        public readonly DesignFile ActiveDesignFile = new DesignFile();
        public readonly Settings ActiveSettings = new Settings();
        public readonly CursorInformation CursorInformation = new CursorInformation();
        /// <summary>Cell libraries attached, by path; their files are not read.</summary>
        public readonly List<string> CellLibraries = new List<string>();
        int lastGraphicGroup = 0;

        public Application()
        {
            CommandState = new CommandState(this);
            ActiveSettings.Level = ActiveDesignFile.Levels.Add("Default");
        }

        public void ShowCommand(string Command) { Console.WriteLine("Command: " + Command); }
        public void ShowPrompt(string Prompt) { Console.WriteLine("Prompt: " + Prompt); }

        public void AttachCellLibrary(string CellLibraryName, MsdConversionMode ConvertFromV7)
        {
            CellLibraries.Add(CellLibraryName);
        }

        /// <summary>Colour and weight -1 stand for ByLevel.</summary>
        public int ByLevelColor() { return -1; }
        public int ByLevelLineWeight() { return -1; }
        public LineStyle ByLevelLineStyle() { return new LineStyle { Name = "ByLevel" }; }

        public int UpdateGraphicGroupNumber() { return ++lastGraphicGroup; }

        T Made<T>(T element) where T : Element
        {
            element.Level = ActiveSettings.Level;
            element.LineStyle = ActiveDesignFile.LineStyles["0"];
            return element;
        }

        public LineElement CreateLineElement1(Element Template, ref Point3d[] Vertices)
        {
            return Made(new LineElement(Vertices));
        }

        public LineElement CreateLineElement2(Element Template, ref Point3d StartPoint, ref Point3d EndPoint)
        {
            return Made(new LineElement(new[] { StartPoint, EndPoint }));
        }

        public ShapeElement CreateShapeElement1(Element Template, ref Point3d[] Vertices, MsdFillMode FillMode)
        {
            return Made(new ShapeElement(Vertices));
        }

        public CellElement CreateCellElement2(string CellName, ref Point3d Origin, ref Point3d Scale, bool TrueScale, ref Matrix3d Rotation)
        {
            return Made(new CellElement(CellName, Origin, Scale, Rotation));
        }
    }

    public class Workspace
    {
        /// <summary>Reads the environment variable of that name; "" when it is unset.</summary>
        public string ConfigurationVariableValue(string ConfigurationVariable, bool Expand)
        {
            return Environment.GetEnvironmentVariable(ConfigurationVariable) ?? "";
        }
    }

    public class ModelReference
    {
        /// <summary>Elements in the order in which they were added.</summary>
        public readonly List<Element> Elements = new List<Element>();

        public void AddElement(Element Element)
        {
            Elements.Add(Element);
            Console.WriteLine("Add: " + Element);
        }

        public ElementEnumerator Scan(ElementScanCriteria ScanCriteria)
        {
            return new ElementEnumerator(Elements.Where(ScanCriteria.Includes));
        }
    }

    public class DesignFile
    {
        public readonly Levels Levels = new Levels();
        public readonly LineStyles LineStyles = new LineStyles();
    }

    public class Levels
    {
        readonly Dictionary<string, Level> levels = new Dictionary<string, Level>();

        public Level Add(string Name)
        {
            return levels[Name] = new Level { Name = Name };
        }

        public Level Find(string Name)
        {
            Level level;
            return levels.TryGetValue(Name, out level) ? level : null;
        }
    }

    /// <summary>The line styles "0" to "7".</summary>
    public class LineStyles
    {
        readonly Dictionary<string, LineStyle> styles = Enumerable.Range(0, 8).ToDictionary(i => i.ToString(), i => new LineStyle { Name = i.ToString() });

        public LineStyle Find(string Name)
        {
            LineStyle style;
            return styles.TryGetValue(Name, out style) ? style : null;
        }

        public LineStyle this[string Index] { get { return styles[Index]; } }
    }

    public class Settings
    {
        public Level Level;
    }

    public class CursorInformation
    {
        public readonly View CurrentView = new View();
    }

    public class View
    {
        /// <summary>The view's X, Y and Z axes in world coordinates, as rows.</summary>
        public Matrix3d Rotation = Application.ZRotation(0.0);

        /// <summary>Turns the view so that its X axis lies at the given angle from world X.</summary>
        public void Turn(double Degrees)
        {
            // The axes as rows are the transpose of the turn, which is the opposite turn.
            Rotation = Application.ZRotation(-Degrees * Math.PI / 180.0);
        }
    }
}
