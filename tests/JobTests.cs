using System;
using System.Linq;
using Bentley.Interop.MicroStationDGN;
using BoxLeaderStart;
using SolriRa;
using Xunit;

// The add-in keeps its state in statics, as the host loads it once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BoxLeader.Tests
{
    /// <summary>Each test loads the add-in into a new stand-in application through the start's loader.</summary>
    public class JobTests
    {
        protected readonly Application app = new Application();
        protected readonly AddInHost host;

        public JobTests()
        {
            Environment.SetEnvironmentVariable("SYNOFEN_ADDIN_SETTINGS_LOCATION", AppDomain.CurrentDomain.BaseDirectory);
            BoxLeaderAddIn.ActiveScale = 0.0;
            host = new AddInHost(app, "BoxLeader");
        }

        /// <summary>Passes lines on as the start does with standard input.</summary>
        protected void Input(params string[] lines)
        {
            foreach (string line in lines) host.Process(line);
        }

        protected System.Collections.Generic.List<Element> Model { get { return app.ActiveModelReference.Elements; } }

        [Fact]
        public void EachKeyinOfTheTableReachesItsHandler()
        {
            var keyins = new[]
            {
                new[] { "BOXLEADER NOTE BOX", "NOTE", "Place Note Box" },
                new[] { "BOXLEADER NOTE LEADER", "NOTE", "Place Note Leader" },
                new[] { "BOXLEADER ASBUILT BOX", "ASBUILT", "Place As-Built Box" },
                new[] { "BOXLEADER ASBUILT LEADER", "ASBUILT", "Place As Built Leader" },
                new[] { "BOXLEADER XOUT BOX", "XOUT", "Place X-Out Box" },
            };
            Assert.Equal(keyins.Select(k => k[0]).OrderBy(k => k), host.Keyins.Keys.OrderBy(k => k));
            foreach (string[] keyin in keyins)
            {
                Input(keyin[0].ToLowerInvariant());
                Assert.Equal(keyin[1], BoxLeaderAddIn.ActiveMode);
                Assert.Equal(keyin[2], BoxLeaderAddIn.ActiveCommand);
            }
        }

        [Fact]
        public void PlaceNoteBoxAddsBoxStubLeaderAndArrowInOneGroup()
        {
            Input("BOXLEADER NOTE BOX", "XY=0,0", "XY=10,-3", "XY=5,-5");

            Assert.Equal(2, Model.Count);
            Point3d[] box = Model[0].AsShapeElement().GetVertices();
            LineElement stub = Model[1].AsLineElement();
            Assert.NotEqual(0, Model[0].GraphicGroup);
            Assert.Equal(Model[0].GraphicGroup, stub.GraphicGroup);
            Assert.Equal(4.0 * 1.0, box[0].Y - box[1].Y, 6);                     // NotesBox height100Scale x ActiveScale
            Assert.Equal(2.0 * 1.0, stub.StartPoint.Y - stub.EndPoint.Y, 6);      // LeaderStub length100Scale x ActiveScale

            Input("XY=8,-12");
            Assert.Equal(4, Model.Count);
            Assert.Equal(stub.EndPoint, Model[2].AsLineElement().StartPoint);
            Assert.Equal("ARROWL", ((CellElement)Model[3]).Name);
            Assert.All(Model.Skip(2), e => Assert.Equal(stub.GraphicGroup, e.GraphicGroup));
            Assert.All(Model.Skip(2), e => Assert.Equal(3, e.Color));
            Assert.IsType<PlaceAllCmd>(app.CommandState.ActiveCommand);
        }
    }
}
