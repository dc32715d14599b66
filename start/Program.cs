/*
 * The start: plays MicroStation's part for the BoxLeader add-in and no more. It creates the
 * stand-in application, loads the add-in as the host does (the class marked with AddInAttribute,
 * its IntPtr constructor, then Run, and the key-in table that the attribute names), and runs the
 * WinForms message loop while it passes the lines of standard input on: a key-in of the table,
 * XY=x,y[,z] (a data point), RESET, MOVE=x,y (the cursor moves) and ROTATE=degrees (the view turns
 * to that angle). End of input ends it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation;
using Bentley.MicroStation.InteropServices;

namespace BoxLeaderStart
{
    public class AddInHost
    {
        readonly Bentley.Interop.MicroStationDGN.Application app;
        /// <summary>Key-ins of the loaded table, upper case, to their handlers.</summary>
        public readonly Dictionary<string, MethodInfo> Keyins = new Dictionary<string, MethodInfo>();

        public AddInHost(Bentley.Interop.MicroStationDGN.Application app, string addInName)
        {
            this.app = app;
            Utilities.ComApp = app;
            Assembly assembly = Assembly.Load(addInName);
            foreach (Type type in assembly.GetTypes())
            {
                AddInAttribute attribute = (AddInAttribute)Attribute.GetCustomAttribute(type, typeof(AddInAttribute));
                if (attribute == null) continue;
                ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr) }, null);
                AddIn addIn = (AddIn)constructor.Invoke(new object[] { IntPtr.Zero });
                MethodInfo run = type.GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic);
                if ((int)run.Invoke(addIn, new object[] { new string[0] }) != 0)
                {
                    throw new InvalidOperationException(attribute.MdlTaskID + " did not load");
                }
                XmlDocument tree = new XmlDocument();
                tree.Load(assembly.GetManifestResourceStream(attribute.KeyinTree));
                foreach (XmlElement handler in tree.GetElementsByTagName("KeyinHandler"))
                {
                    string function = handler.GetAttribute("Function");
                    int dot = function.LastIndexOf('.');
                    MethodInfo method = assembly.GetType(function.Substring(0, dot)).GetMethod(function.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    Keyins[Words(handler.GetAttribute("Keyin"))] = method;
                }
            }
        }

        static string Words(string text)
        {
            return string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToUpperInvariant();
        }

        static bool TryPoint(string text, out Point3d point)
        {
            point = new Point3d();
            double[] values = new double[3];
            string[] parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) return false;
            }
            point.X = values[0];
            point.Y = values[1];
            point.Z = values[2];
            return true;
        }

        /// <summary>Passes one line of input on to the add-in or the stand-in.</summary>
        public void Process(string line)
        {
            string text = Words(line);
            Point3d point;
            double degrees;
            if (text.Length == 0) return;
            if (text.StartsWith("XY=") && TryPoint(text.Substring(3), out point))
            {
                app.CommandState.DataPoint(point);
            }
            else if (text == "RESET")
            {
                app.CommandState.Reset();
            }
            else if (text.StartsWith("MOVE=") && TryPoint(text.Substring(5), out point))
            {
                app.CommandState.Move(point);
            }
            else if (text.StartsWith("ROTATE=") && double.TryParse(text.Substring(7), NumberStyles.Float, CultureInfo.InvariantCulture, out degrees))
            {
                app.CursorInformation.CurrentView.Turn(degrees);
            }
            else
            {
                string keyin = Keyins.Keys.Where(k => text == k || text.StartsWith(k + " ")).OrderByDescending(k => k.Length).FirstOrDefault();
                if (keyin == null)
                {
                    Console.WriteLine("Unknown key-in: " + line.Trim());
                    return;
                }
                Keyins[keyin].Invoke(null, new object[] { line.Trim().Substring(keyin.Length).Trim() });
            }
        }
    }

    static class Program
    {
        /// <summary>Takes the add-in's name, BoxLeader by default.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            AddInHost host = new AddInHost(new Bentley.Interop.MicroStationDGN.Application(), args.Length > 0 ? args[0] : "BoxLeader");
            Control loop = new Control();
            loop.CreateControl();
            IntPtr handle = loop.Handle;
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    loop.Invoke((MethodInvoker)(() => host.Process(line)));
                }
                loop.BeginInvoke((MethodInvoker)System.Windows.Forms.Application.Exit);
            });
            reader.IsBackground = true;
            reader.Start();
            System.Windows.Forms.Application.Run();
        }
    }
}
