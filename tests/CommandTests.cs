using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.WinForms.Controls;
using BoxLeaderStart;
using SolriRa;
using Xunit;

// The add-in keeps its state in statics, as the host loads it once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BoxLeader.Tests
{
    /// <summary>Loads the add-in into a new stand-in application through the start's loader.</summary>
    public abstract class AddInTest
    {
        /// <summary>
        /// xUnit builds a new test object for each test, so each test starts with an empty model
        /// and no active command.
        /// </summary>
        protected readonly Bentley.Interop.MicroStationDGN.Application app = new Bentley.Interop.MicroStationDGN.Application();
        protected readonly AddInHost host;

        protected AddInTest()
        {
            // The stub's Workspace reads configuration variables from the process environment, so
            // setting this variable here is how a variable of this name reaches the add-in; it
            // names the test output folder.
            Environment.SetEnvironmentVariable("SYNOFEN_ADDIN_SETTINGS_LOCATION", AppDomain.CurrentDomain.BaseDirectory);
            // ActiveScale is static and would otherwise carry over from the previous test.
            BoxLeaderAddIn.ActiveScale = 0.0;
            // This comes last because AddInHost calls the add-in's Run from its constructor, so
            // the variable and the scale must already be set.
            host = new AddInHost(app, "BoxLeader");
        }

        /// <summary>Passes lines on as the start does with standard input.</summary>
        protected void Input(params string[] lines)
        {
            foreach (string line in lines) host.Process(line);
        }

        protected static string XY(double x, double y)
        {
            // Gives only X and Y; the host's TryPoint leaves Z at 0, so XY(5,-5) becomes "XY=5,-5"
            // and the point (5,-5,0). Invariant culture keeps a period as the decimal mark on any
            // locale.
            return "XY=" + x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The panel's plot-scale buttons.</summary>
        protected static IEnumerable<RadioButton> Radios(BoxLeaderForm panel)
        {
            // Single throws unless the panel holds exactly one GroupBox.
            return panel.Controls.OfType<GroupBox>().Single().Controls.OfType<RadioButton>();
        }

        protected List<Element> Model { get { return app.ActiveModelReference.Elements; } }
        protected object Active { get { return app.CommandState.ActiveCommand; } }

        /// <summary>Runs an action that shows message boxes, closes each one, and gives their titles.</summary>
        protected static List<string> ClosingMessageBoxes(Action action)
        {
            List<string> titles = new List<string>();
            // This WinForms timer ticks on the message-loop thread, so it can only fire while the
            // action sits in a modal box's own loop.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the list first, because closing a form changes OpenForms while
                    // it is being walked.
                    foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        titles.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return titles;
        }
    }

    public class CommandTests : AddInTest
    {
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
            // The loader upper-cases key-ins, so both sides are upper case and sorted before they
            // are compared.
            Assert.Equal(keyins.Select(k => k[0]).OrderBy(k => k), host.Keyins.Keys.OrderBy(k => k));
            foreach (string[] keyin in keyins)
            {
                // Lower case checks that Process upper-cases a line before it matches a key-in.
                Input(keyin[0].ToLowerInvariant());
                Assert.Equal(keyin[1], BoxLeaderAddIn.ActiveMode);
                Assert.Equal(keyin[2], BoxLeaderAddIn.ActiveCommand);
            }
        }

        [Fact]
        public void PlaceNoteBoxAddsBoxStubLeaderAndArrowInOneGroup()
        {
            Input("BOXLEADER NOTE BOX", "XY=0,0", "XY=10,-3", "XY=5,-5");

            // Three points give only the box shape and the stub line, sharing a nonzero group.
            Assert.Equal(2, Model.Count);
            Point3d[] box = Model[0].AsShapeElement().GetVertices();
            LineElement stub = Model[1].AsLineElement();
            Assert.NotEqual(0, Model[0].GraphicGroup);
            Assert.Equal(Model[0].GraphicGroup, stub.GraphicGroup);
            // The height is 4 although the picked corners are only 3 apart in Y, so the height
            // does not come from the picks.
            Assert.Equal(4.0 * 1.0, box[0].Y - box[1].Y, 6);                     // NotesBox height100Scale x ActiveScale
            Assert.Equal(2.0 * 1.0, stub.StartPoint.Y - stub.EndPoint.Y, 6);      // LeaderStub length100Scale x ActiveScale

            // A fourth point adds a leader from the stub's end and the ARROWL cell, in the box's
            // group with color 3, and the command stays ready for another box.
            Input("XY=8,-12");
            Assert.Equal(4, Model.Count);
            Assert.Equal(stub.EndPoint, Model[2].AsLineElement().StartPoint);
            Assert.Equal("ARROWL", ((CellElement)Model[3]).Name);
            Assert.All(Model.Skip(2), e => Assert.Equal(stub.GraphicGroup, e.GraphicGroup));
            Assert.All(Model.Skip(2), e => Assert.Equal(3, e.Color));
            Assert.IsType<PlaceAllCmd>(Active);

            // A box picked at a depth lies flat at that depth.
            Input("XY=0,0,5", "XY=10,-3,5", "XY=5,-5,5");
            Assert.All(Model[4].AsShapeElement().GetVertices().Concat(Model[5].AsLineElement().Points), p => Assert.Equal(5.0, p.Z));
        }

        [Fact]
        public void PlaceNoteLeaderAddsALeaderToALocatedBox()
        {
            // RESET ends the box command. The leader's first point, (5,-4), must lie within
            // LocateTolerance (0.5) of some element's outline for the box to be located.
            Input("BOXLEADER NOTE BOX", "XY=0,0", "XY=10,-3", "XY=5,-5", "RESET");
            Input("BOXLEADER NOTE LEADER", "XY=5,-4", "XY=9,-9");

            Assert.Equal(4, Model.Count);
            // The new leader starts at the existing stub's end, and all four elements share the
            // box's group.
            Assert.Equal(Model[1].AsLineElement().EndPoint, Model[2].AsLineElement().StartPoint);
            Assert.All(Model, e => Assert.Equal(Model[0].GraphicGroup, e.GraphicGroup));
            Assert.IsType<LocateElementCmd>(Active);
        }

        [Fact]
        public void AsBuiltBoxAndLeaderUseTheAsBuiltHeightAndSymbology()
        {
            // Here the second corner is above the first, at Y 3.
            Input("BOXLEADER ASBUILT BOX", "XY=0,0", "XY=10,3", "XY=5,5", "RESET");
            Input("BOXLEADER ASBUILT LEADER", "XY=5,3", "XY=9,9");

            Assert.Equal(4, Model.Count);
            Point3d[] box = Model[0].AsShapeElement().GetVertices();
            // The as-built box comes out 3 high, so it follows its own setting rather than the
            // note box's height of 4.
            Assert.Equal(3.0, box[1].Y - box[0].Y, 6);
            Assert.Equal("2", Model[0].LineStyle.Name);
            Assert.All(Model, e => Assert.Equal(1, e.Color));
            Assert.All(Model, e => Assert.Equal(Model[0].GraphicGroup, e.GraphicGroup));
            Assert.IsType<LocateElementCmd>(Active);
        }

        [Fact]
        public void XOutBoxIsOneCrossedLineStringAndWaitsForTheNext()
        {
            // Two corners are enough; no third point is taken.
            Input("BOXLEADER XOUT BOX", "XY=0,0", "XY=4,3");

            Element xout = Assert.Single(Model);
            // One line string runs from (0,0) along a diagonal to (4,3), across the top to (0,3),
            // along the other diagonal to (4,0), then round the edges: eight points in all.
            Assert.Equal(new[] { "(0,0,0)", "(4,3,0)", "(0,3,0)", "(4,0,0)", "(0,0,0)", "(0,3,0)", "(4,3,0)", "(4,0,0)" },
                         xout.AsLineElement().Points.Select(p => p.ToString()));
            Assert.Equal(4, xout.Color);
            Assert.Equal(2, xout.LineWeight);
            // Two more corners at Z 5 make a second X-out lying flat at that depth.
            Input("XY=10,0,5", "XY=12,2,5");
            Assert.Equal(2, Model.Count);
            Assert.All(Model[1].AsLineElement().Points, p => Assert.Equal(5.0, p.Z));
        }

        [Fact]
        public void ResetStepsBack()
        {
            // place-all: the first corner is dropped, then the second.
            Input("BOXLEADER NOTE BOX", "XY=0,0", "RESET", "XY=2,0", "XY=10,-3", "RESET", "XY=20,-3", "XY=5,-5");
            Point3d[] box = Model[0].AsShapeElement().GetVertices();
            // The first RESET dropped corner (0,0) and the second dropped (10,-3), so the box
            // spans X 2 to 20.
            Assert.Equal(2.0, box[0].X, 6);
            Assert.Equal(20.0, box[3].X, 6);

            // the leader command goes back to where it came from.
            Input("RESET");
            // With no corner picked, RESET leaves the place-all command active.
            Assert.IsType<PlaceAllCmd>(Active);
            Input("BOXLEADER NOTE LEADER", "XY=2,-2");
            Assert.IsType<PlaceLeaderCmd>(Active);
            // RESET before the leader's end point adds nothing and goes back to locating.
            Input("RESET");
            Assert.IsType<LocateElementCmd>(Active);
            Assert.Equal(2, Model.Count);
        }

        [Fact]
        public void PanelPicksReachTheSettingsAndItsButtonsRestartCommands()
        {
            // The panel is read before any key-in; starting a command shows it with the command's
            // name as its title.
            BoxLeaderForm panel = BoxLeaderAddIn.MainForm;
            Input("BOXLEADER NOTE BOX");
            Assert.True(panel.Visible);
            Assert.Equal("Place Note Box", panel.Text);

            // Setting Value on the stub picker raises SelectedValueChanged. Only the note box,
            // leader and arrow colors take the 7; the as-built colors stay 1.
            panel.Controls.OfType<ColorPickerPopup>().Single().Value = 7;
            BoxLeaderSettings settings = BoxLeaderAddIn.BLSettings;
            Assert.Equal(new[] { 7, 7, 7 }, new[] { settings.NoteBoxSymb.Color, settings.NoteLeaderSymb.Color, settings.NoteArrowSymb.Color });
            Assert.Equal(new[] { 1, 1, 1 }, new[] { settings.AsBuiltBoxSymb.Color, settings.AsBuiltLeaderSymb.Color, settings.AsBuiltArrowSymb.Color });

            Radios(panel).Single(r => r.Text == "1:500").PerformClick();
            Assert.Equal(5.0, BoxLeaderAddIn.ActiveScale);

            panel.Controls.OfType<Button>().Single(b => b.Text == "Leader").PerformClick();
            Assert.IsType<LocateElementCmd>(Active);
            panel.Controls.OfType<Button>().Single(b => b.Text == "All").PerformClick();
            Assert.IsType<PlaceAllCmd>(Active);

            // Closing hides the panel but leaves it undisposed.
            panel.Close();
            Assert.False(panel.Visible);
            Assert.False(panel.IsDisposed);
        }

        [Fact]
        public void BoxStubAndArrowFollowARotatedView()
        {
            // At 90 degrees the view's X axis lies along world Y.
            Input("ROTATE=90", "BOXLEADER NOTE BOX", "XY=0,0", "XY=3,10", "XY=5,5");

            // The box's width runs along the view's X axis, world Y, and its height across it.
            Point3d[] box = Model[0].AsShapeElement().GetVertices();
            Assert.Equal(new[] { "(0,0,0)", "(4,0,0)", "(4,10,0)", "(0,10,0)", "(0,0,0)" }, box.Select(p => p.ToString()));
            // The stub leaves the box's side at X 4, halfway along its 10 of width at Y 5, and
            // runs 2 along world X.
            LineElement stub = Model[1].AsLineElement();
            Assert.Equal("(4,5,0)", stub.StartPoint.ToString());
            Assert.Equal("(6,5,0)", stub.EndPoint.ToString());

            // Up and right in the world is down and right in the view.
            Input("XY=10,8");
            // The same ARROWL cell as in the unturned note test is chosen.
            Assert.Equal("ARROWL", ((CellElement)Model[3]).Name);
        }
    }
}
