/*
 * xUnit tests for the add-in's settings loader, symbology resolution, box-and-leader geometry,
 * panel and locate rules. They drive commands through key-ins and read back the design file's
 * elements and the active command. They use app, Input, Model, Active, XY, Radios and
 * ClosingMessageBoxes, which RuleTests inherits because it declares none of them.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Bentley.Interop.MicroStationDGN;
using SolriRa;
using Xunit;

namespace BoxLeader.Tests
{
    /// <summary>The rules that the commands rest on.</summary>
    public class RuleTests : AddInTest
    {
        /// <summary>
        /// Writes the XML as BoxLeaderSettings.xml into a new random folder under the temp path and
        /// returns the folder, not the file, so callers combine the file name again; separate
        /// folders keep calls from sharing a file.
        /// </summary>
        static string SettingsFile(string root)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "BoxLeaderSettings.xml"), root);
            return folder;
        }

        [Fact]
        public void SettingsKeepDefaultsForAbsentElementsAndScalesInFileOrder()
        {
            string folder = SettingsFile("<BoxLeaderSettings units='m'><Scales><Scale name='b' value='2'/><Scale name='a' value='0.5' isDefault='TRUE'/></Scales></BoxLeaderSettings>");
            // The file's numbers read the same where the machine's locale writes a decimal comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            BoxLeaderSettings settings = BoxLeaderSettings.LoadBoxLeaderSettings(Path.Combine(folder, "BoxLeaderSettings.xml"));
            // Restores the culture straight after the load, so the assertions and later code run
            // under the machine's own locale.
            CultureInfo.CurrentCulture = culture;

            // The file sets only units and scales, so version, stub length and box symbology keep
            // their defaults: 1.0, 0.0, colour -1 and no level.
            Assert.Equal(1.0, settings.Version);
            Assert.Equal(0.0, settings.LeaderStubLength);
            Assert.Equal(-1, settings.NoteBoxSymb.Color);
            Assert.Null(settings.NoteBoxSymb.Level);
            // Scales keep file order, b before a, rather than being sorted by name or value.
            Assert.Equal(new[] { "b", "a" }, settings.Scales.Select(s => s.Name));
            // The upper-case 'TRUE' reads as true and the absent attribute as false.
            Assert.Equal(new[] { false, true }, settings.Scales.Select(s => s.IsDefault));
            Assert.Equal(new[] { 2.0, 0.5 }, settings.Scales.Select(s => s.Scale));
        }

        [Fact]
        public void UnreadableOrMissingSettingsStartNoCommand()
        {
            // One non-numeric stub length and one isDefault of 'yes'; each must raise exactly one
            // "Open Settings File" box and yield null.
            foreach (string bad in new[] { "<BoxLeaderSettings><LeaderStub length100Scale='long'/></BoxLeaderSettings>",
                                           "<BoxLeaderSettings><Scales><Scale isDefault='yes'/></Scales></BoxLeaderSettings>" })
            {
                string file = Path.Combine(SettingsFile(bad), "BoxLeaderSettings.xml");
                // Starts non-null so the null assertion proves the loader's return replaced it.
                BoxLeaderSettings settings = new BoxLeaderSettings();
                Assert.Equal(new[] { "Open Settings File" }, ClosingMessageBoxes(() => settings = BoxLeaderSettings.LoadBoxLeaderSettings(file)));
                Assert.Null(settings);
            }

            // Points the settings location at a path that is never created, so no settings file
            // can be found there.
            System.Environment.SetEnvironmentVariable("SYNOFEN_ADDIN_SETTINGS_LOCATION", Path.GetTempPath() + Path.GetRandomFileName());
            int result = 0;
            // Across the failed load and the key-in two "Load Settings" boxes appear; LoadSettings
            // returns 1 and no command becomes active.
            Assert.Equal(new[] { "Load Settings", "Load Settings" }, ClosingMessageBoxes(() => { result = BoxLeaderAddIn.LoadSettings(); Input("BOXLEADER NOTE BOX"); }));
            Assert.Equal(1, result);
            Assert.Null(Active);
        }

        [Fact]
        public void SymbologyResolvesItsNamesAgainstTheDesignFile()
        {
            // The level must exist in the active file before a name can resolve to it.
            Level notes = app.ActiveDesignFile.Levels.Add("Notes");
            Symbology byLevel = new Symbology("Notes", "ByLevel", "ByLevel", "ByLevel");
            Assert.Same(notes, byLevel.Level);
            Assert.Equal(app.ByLevelColor(), byLevel.Color);
            Assert.Equal("ByLevel", byLevel.LineStyle.Name);
            Assert.Equal(app.ByLevelLineWeight(), byLevel.LineWeight);

            // An unknown level name falls back to the active settings' level, and the style name
            // "Dashed" resolves to "0".
            Symbology unknown = new Symbology("Nowhere", "5", "Dashed", "2");
            Assert.Same(app.ActiveSettings.Level, unknown.Level);
            Assert.Equal("0", unknown.LineStyle.Name);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<BoxSymbology levelName='Notes' colorName='red' lineStyleName='0' lineWeightName='0'/>");
            // The non-numeric colour name 'red' makes FromXmlNode return null instead of a partly
            // filled symbology.
            Assert.Null(Symbology.FromXmlNode(doc.DocumentElement));

            Point3d a = new Point3d(), b = new Point3d { X = 1 };
            Element line = app.CreateLineElement2(null, ref a, ref b);
            line.Color = 9;
            // A default symbology's SetToElement returns 1 and leaves the element's colour 9 as it
            // was.
            Assert.Equal(1, new Symbology().SetToElement(ref line));
            Assert.Equal(9, line.Color);
        }

        [Fact]
        public void StubTakesTheNearerLongEdgeAndPointsAwayFromTheBox()
        {
            // Each group is two box corners, a point picking the long edge, then RESET.
            Input("BOXLEADER NOTE BOX",
                  "XY=0,0", "XY=10,-3", "XY=5,-5", "RESET",     // far edge of a box growing down: turned
                  "XY=0,0", "XY=10,-3", "XY=5,1", "RESET",      // edge through the first corner: turned
                  "XY=0,0", "XY=10,3", "XY=5,5", "RESET");      // far edge of a box growing up: not turned
            // Stubs sit at Model 1, 3 and 5, each just after its box; each runs 2 units vertically
            // at x=5, the corners' mid x, pointing away from the box.
            Assert.Equal(new[] { "(5,-4,0) (5,-6,0)", "(5,0,0) (5,2,0)", "(5,4,0) (5,6,0)" },
                         new[] { 1, 3, 5 }.Select(i => Model[i].AsLineElement().StartPoint + " " + Model[i].AsLineElement().EndPoint));
        }

        [Fact]
        public void ArrowCellFollowsTheQuadrantTurnsAlongTheLeaderAndTakesTheScale()
        {
            // Scale 2.0 must reach the arrow cell as (2,2,2).
            BoxLeaderAddIn.ActiveScale = 2.0;
            Input("BOXLEADER NOTE BOX");
            // Each leg gives an offset from the stub end, the expected cell and its angle; (3,3)
            // and (-3,-3) take ARROWR and the other quadrants ARROWL, e.g. (3,-3) gives ARROWL at
            // -45, and straight left gives ARROWL at 180.
            foreach (object[] leg in new[] { new object[] { 3, 3, "ARROWR", 45.0 }, new object[] { -3, -3, "ARROWR", -135.0 },
                                             new object[] { -3, 3, "ARROWL", 135.0 }, new object[] { 3, -3, "ARROWL", -45.0 },
                                             new object[] { -3, 0, "ARROWL", 180.0 } })
            {
                // Each leg draws a fresh box and stub before its leader end is clicked.
                Input("XY=0,0", "XY=10,-3", "XY=5,-5");
                Point3d stubEnd = Model.Last().AsLineElement().EndPoint;
                Input(XY(stubEnd.X + (int)leg[0], stubEnd.Y + (int)leg[1]));
                CellElement arrow = (CellElement)Model.Last();
                Assert.Equal((string)leg[2], arrow.Name);
                Assert.Equal((double)leg[3], arrow.Angle, 6);
                Assert.Equal("(2,2,2)", arrow.Scale.ToString());
            }
        }

        [Fact]
        public void PanelControlsFollowTheModeAndKeepAChosenScale()
        {
            BoxLeaderForm panel = BoxLeaderAddIn.MainForm;
            Input("BOXLEADER NOTE BOX");
            // Four scale radios in this order; ActiveScale 1.0 checks 1:100, and after 2.0 the
            // next mode checks 1:200.
            Assert.Equal(new[] { "1:50", "1:100", "1:200", "1:500" }, Radios(panel).Select(r => r.Text));
            Assert.Equal("1:100", Radios(panel).Single(r => r.Checked).Text);
            Assert.Equal(1.0, BoxLeaderAddIn.ActiveScale);
            // NOTE mode shows one colour picker, ASBUILT none but two buttons, and XOUT clears the
            // panel entirely.
            Assert.Single(panel.Controls.OfType<Bentley.MicroStation.WinForms.Controls.ColorPickerPopup>());

            BoxLeaderAddIn.ActiveScale = 2.0;
            Input("BOXLEADER ASBUILT BOX");
            Assert.Equal("1:200", Radios(panel).Single(r => r.Checked).Text);
            Assert.Empty(panel.Controls.OfType<Bentley.MicroStation.WinForms.Controls.ColorPickerPopup>());
            Assert.Equal(2, panel.Controls.OfType<System.Windows.Forms.Button>().Count());

            Input("BOXLEADER XOUT BOX");
            Assert.Empty(panel.Controls);
        }

        [Fact]
        public void LocateRefusesUngroupedElementsAndBoxesThatHaveALeader()
        {
            // A finished note box whose leader ends at (8,-12), so it already has a leader.
            Input("BOXLEADER NOTE BOX", "XY=0,0", "XY=10,-3", "XY=5,-5", "XY=8,-12");
            // An ungrouped shape and then a line, as a box would hold them.
            Point3d[] square = { new Point3d { X = 20 }, new Point3d { X = 30 }, new Point3d { X = 30, Y = 10 }, new Point3d { X = 20 } };
            app.ActiveModelReference.AddElement(app.CreateShapeElement1(null, ref square, MsdFillMode.msdFillModeNotFilled));
            app.ActiveModelReference.AddElement(app.CreateLineElement2(null, ref square[1], ref square[2]));

            // The first pick hits the box that has a leader, the second the ungrouped square; both
            // are refused.
            Input("BOXLEADER NOTE LEADER", "XY=5,-4", "XY=30,5");
            Assert.IsType<LocateElementCmd>(Active);
            // Six elements means the leader command added nothing to the model.
            Assert.Equal(6, Model.Count);
        }
    }
}
