using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.InteropServices;
using SolriRa;
using Xunit;

// The add-in keeps its state in statics, as the host loads it once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BoxLeader.Tests
{
    public class JobTests
    {
        /// <summary>Sets up the stand-in application and loads the add-in as the host does.</summary>
        internal static Application Load()
        {
            Application app = new Application();
            Utilities.ComApp = app;
            Environment.SetEnvironmentVariable("SYNOFEN_ADDIN_SETTINGS_LOCATION", AppDomain.CurrentDomain.BaseDirectory);
            BoxLeaderAddIn.ActiveScale = 0.0;
            object addIn = Activator.CreateInstance(typeof(BoxLeaderAddIn), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero }, null);
            Assert.Equal(0, typeof(BoxLeaderAddIn).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(addIn, new object[] { new string[0] }));
            return app;
        }

        internal static Point3d P(double x, double y)
        {
            return new Point3d { X = x, Y = y };
        }

        [Fact]
        public void PlaceNoteBoxAddsBoxStubLeaderAndArrowInOneGroup()
        {
            Application app = Load();
            KeyinCommands.NotesCommand("");
            app.CommandState.DataPoint(P(0, 0));
            app.CommandState.DataPoint(P(10, -3));
            app.CommandState.DataPoint(P(5, -5));

            var model = app.ActiveModelReference.Elements;
            Assert.Equal(2, model.Count);
            Point3d[] box = model[0].AsShapeElement().GetVertices();
            LineElement stub = model[1].AsLineElement();
            Assert.NotEqual(0, model[0].GraphicGroup);
            Assert.Equal(model[0].GraphicGroup, stub.GraphicGroup);
            Assert.Equal(4.0 * 1.0, box[0].Y - box[1].Y, 6);                     // NotesBox height100Scale x ActiveScale
            Assert.Equal(2.0 * 1.0, stub.StartPoint.Y - stub.EndPoint.Y, 6);      // LeaderStub length100Scale x ActiveScale

            app.CommandState.DataPoint(P(8, -12));
            Assert.Equal(4, model.Count);
            Assert.Equal(stub.EndPoint, model[2].AsLineElement().StartPoint);
            Assert.Equal("ARROWL", ((CellElement)model[3]).Name);
            Assert.All(model.Skip(2), e => Assert.Equal(stub.GraphicGroup, e.GraphicGroup));
            Assert.All(model.Skip(2), e => Assert.Equal(3, e.Color));
            Assert.IsType<PlaceAllCmd>(app.CommandState.ActiveCommand);
        }
    }
}
