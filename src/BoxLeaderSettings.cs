/*
 * Reads the XML settings file into one BoxLeaderSettings object. The file has a root element with
 * units and version attributes, whose children give the stub length, arrow cells, a scale list and
 * symbology for note, as-built and X-out boxes. The constructor sets defaults, and each recognised
 * child overwrites only what it carries, so absent elements leave their defaults. Loading also
 * acts on the host: it attaches the arrow cell library and looks up levels and line styles in the
 * active design file, so a design file must be open. Any failure is shown to the user and yields
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.Xml;
using System.IO;

using Bentley.Interop.MicroStationDGN;

using SolriRa;

namespace SolriRa
{
    public class BoxLeaderSettings
    {
        /// <summary>
        /// Units and Version come from attributes of the root element; Units stays empty when its
        /// attribute is missing, and Version stays 1.0 when its attribute is missing or empty.
        /// </summary>
        public String Units;
        public Double Version;
        /// <summary>
        /// Base sizes read from length100Scale and height100Scale; PlaceAllCmd multiplies them by
        /// the active scale, so 0.25 at scale 2 draws 0.5.
        /// </summary>
        public Double LeaderStubLength;
        public Double NoteBoxBaseHeight;
        public Double AsBuiltBoxBaseHeight;
        /// <summary>
        /// The library path is stored even when no file exists there; the cell names are kept
        /// exactly as given.
        /// </summary>
        public String ArrowCellLibrary;
        public String ArrowCellLt;
        public String ArrowCellRt;

        /// <summary>
        /// Filled in file order; duplicate entries and several isDefault entries are all kept.
        /// </summary>
        public List<ScaleData> Scales;

        /// <summary>
        /// Each starts as a new Symbology with no level or line style and -1 for color and weight,
        /// and is replaced only when a matching child parses; the loader never sets these to null.
        /// </summary>
        public Symbology NoteBoxSymb;
        public Symbology NoteLeaderSymb;
        public Symbology NoteArrowSymb;

        public Symbology AsBuiltBoxSymb;
        public Symbology AsBuiltLeaderSymb;
        public Symbology AsBuiltArrowSymb;

        public Symbology XOutBoxSymb;

        public BoxLeaderSettings()
        {
            Units = "";
            Version = 1.0;
            LeaderStubLength = 0.0;
            NoteBoxBaseHeight = 0.0;
            AsBuiltBoxBaseHeight = 0.0;

            ArrowCellLibrary = "";
            ArrowCellLt = "";
            ArrowCellRt = "";

            Scales = new List<ScaleData>();

            NoteBoxSymb = new Symbology();
            NoteLeaderSymb = new Symbology();
            NoteArrowSymb = new Symbology();

            AsBuiltBoxSymb = new Symbology();
            AsBuiltLeaderSymb = new Symbology();
            AsBuiltArrowSymb = new Symbology();

            XOutBoxSymb = new Symbology();
        }


        /// <summary>
        /// Returns null after telling the user when the file is missing or cannot be read, so
        /// callers must handle null.
        /// </summary>
        public static BoxLeaderSettings LoadBoxLeaderSettings(string SettingsFileName)
        {
            if (!File.Exists(SettingsFileName))
            {
                System.Windows.Forms.MessageBox.Show("The BoxLeader Settings file wasn't found, cannot continue", "Load Settings", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return null;
            }

            BoxLeaderSettings newBLSettings = new BoxLeaderSettings();

            XmlReaderSettings xrSettings = new XmlReaderSettings();
            // Fragment conformance relaxes document-level checks such as requiring a single root.
            // Whitespace and comments are dropped so the child loops below see only elements.
            xrSettings.ConformanceLevel = ConformanceLevel.Fragment;
            xrSettings.IgnoreWhitespace = true;
            xrSettings.IgnoreComments = true;

            // Serves only to build nodes through ReadNode.
            XmlDocument docSettings = new XmlDocument();

            try
            {
                using (XmlReader settingsFileReader = XmlReader.Create(SettingsFileName, xrSettings))
                {
                    // Skips to the first BoxLeaderSettings element anywhere in the file, and its
                    // attributes are read while the reader sits on it.
                    settingsFileReader.ReadToFollowing("BoxLeaderSettings");

                    newBLSettings.Units = settingsFileReader.GetAttribute("units") ?? newBLSettings.Units;

                    string strRawVersion = settingsFileReader.GetAttribute("version");
                    if (!String.IsNullOrEmpty(strRawVersion))
                    {
                        newBLSettings.Version = System.Convert.ToDouble(strRawVersion, CultureInfo.InvariantCulture);
                    }

                    // ReadNode copies the element and its whole subtree into an XmlNode, so the
                    // children are walked with DOM calls from here on.
                    XmlNode nodeBLSettings = docSettings.ReadNode(settingsFileReader);

                    if (nodeBLSettings == null)
                    {
                        // A null node is turned into a FormatException so it is reported through
                        // the same catch as other read errors.
                        throw new FormatException("Invalid Settings File Format");
                    }

                    // Children are matched by exact, case-sensitive name, and unknown ones are
                    // ignored. A repeated section overwrites earlier values, while Scales keeps
                    // appending.
                    foreach (XmlNode nodeSection in nodeBLSettings.ChildNodes)
                    {
                        if (nodeSection.Name == "LeaderStub")
                        {
                            XmlAttribute xatGetAttribute;

                            xatGetAttribute = nodeSection.Attributes["length100Scale"];

                            if (xatGetAttribute != null)
                            {
                                newBLSettings.LeaderStubLength = System.Convert.ToDouble(xatGetAttribute.Value, CultureInfo.InvariantCulture);
                            }
                        }
                        else if (nodeSection.Name == "ArrowCells")
                        {
                            XmlAttribute xatGetAttribute;

                            xatGetAttribute = nodeSection.Attributes["libraryName"];
                            if (xatGetAttribute != null)
                            {
                                newBLSettings.ArrowCellLibrary = xatGetAttribute.Value;

                                // The library is attached only when the path names an existing
                                // file.
                                if (File.Exists(newBLSettings.ArrowCellLibrary))
                                {
                                    BoxLeaderAddIn.ComApp.AttachCellLibrary(newBLSettings.ArrowCellLibrary, MsdConversionMode.msdConversionModeDefault);
                                }
                            }

                            xatGetAttribute = nodeSection.Attributes["cellNameLtSide"];
                            if (xatGetAttribute != null)
                            {
                                newBLSettings.ArrowCellLt = xatGetAttribute.Value;
                            }

                            xatGetAttribute = nodeSection.Attributes["cellNameRtSide"];
                            if (xatGetAttribute != null)
                            {
                                newBLSettings.ArrowCellRt = xatGetAttribute.Value;
                            }
                        }
                        else if (nodeSection.Name == "Scales")
                        {
                            foreach (XmlNode nodeScale in nodeSection.ChildNodes)
                            {
                                if (nodeScale.Name == "Scale")
                                {
                                    // A Scale child with missing attributes defaults to an empty
                                    // name, factor 1.0 and not default. Convert.ToBoolean accepts
                                    // true or false in any letter case; any other text throws and
                                    // fails the load.
                                    String inName = "";
                                    Double inScale = 1.0;
                                    bool inDefault = false;

                                    XmlAttribute xatGetAttribute;
                                    xatGetAttribute = nodeScale.Attributes["name"];
                                    if (xatGetAttribute != null)
                                    {
                                        inName = xatGetAttribute.Value;
                                    }

                                    xatGetAttribute = nodeScale.Attributes["value"];
                                    if (xatGetAttribute != null)
                                    {
                                        inScale = System.Convert.ToDouble(xatGetAttribute.Value, CultureInfo.InvariantCulture);
                                    }

                                    xatGetAttribute = nodeScale.Attributes["isDefault"];
                                    if (xatGetAttribute != null)
                                    {
                                        inDefault = System.Convert.ToBoolean(xatGetAttribute.Value);
                                    }

                                    ScaleData newScaleData = new ScaleData(inScale, inName, inDefault);
                                    newBLSettings.Scales.Add(newScaleData);
                                }
                            }
                        }
                        else if (nodeSection.Name == "NotesBox")
                        {
                            XmlAttribute xatGetAttribute;

                            xatGetAttribute = nodeSection.Attributes["height100Scale"];
                            if (xatGetAttribute != null)
                            {
                                newBLSettings.NoteBoxBaseHeight = System.Convert.ToDouble(xatGetAttribute.Value, CultureInfo.InvariantCulture);
                            }

                            // Only BoxSymbology, LeaderSymbology and ArrowSymbology are kept. A
                            // child that fails to parse leaves the default for its slot, and
                            // children with other names are still parsed but discarded.
                            foreach (XmlNode nodeSymb in nodeSection.ChildNodes)
                            {
                                Symbology newSymb = Symbology.FromXmlNode(nodeSymb);
                                if (newSymb != null)
                                {
                                    if (nodeSymb.Name == "BoxSymbology")
                                    {
                                        newBLSettings.NoteBoxSymb = newSymb;
                                    }
                                    else if (nodeSymb.Name == "LeaderSymbology")
                                    {
                                        newBLSettings.NoteLeaderSymb = newSymb;
                                    }
                                    else if (nodeSymb.Name == "ArrowSymbology")
                                    {
                                        newBLSettings.NoteArrowSymb = newSymb;
                                    }
                                }
                            }
                        }
                        else if (nodeSection.Name == "AsBuiltBox")
                        {
                            XmlAttribute xatGetAttribute;

                            xatGetAttribute = nodeSection.Attributes["height100Scale"];
                            if (xatGetAttribute != null)
                            {
                                newBLSettings.AsBuiltBoxBaseHeight = System.Convert.ToDouble(xatGetAttribute.Value, CultureInfo.InvariantCulture);
                            }

                            foreach (XmlNode nodeSymb in nodeSection.ChildNodes)
                            {
                                Symbology newSymb = Symbology.FromXmlNode(nodeSymb);
                                if (newSymb != null)
                                {
                                    if (nodeSymb.Name == "BoxSymbology")
                                    {
                                        newBLSettings.AsBuiltBoxSymb = newSymb;
                                    }
                                    else if (nodeSymb.Name == "LeaderSymbology")
                                    {
                                        newBLSettings.AsBuiltLeaderSymb = newSymb;
                                    }
                                    else if (nodeSymb.Name == "ArrowSymbology")
                                    {
                                        newBLSettings.AsBuiltArrowSymb = newSymb;
                                    }
                                }
                            }
                        }
                        else if (nodeSection.Name == "XOutBox")
                        {
                            // XOutBox has no height attribute because CreateBox sizes crosses from
                            // both corners; only BoxSymbology is read.
                            foreach (XmlNode nodeSymb in nodeSection.ChildNodes)
                            {
                                Symbology newSymb = Symbology.FromXmlNode(nodeSymb);
                                if (newSymb != null)
                                {
                                    if (nodeSymb.Name == "BoxSymbology")
                                    {
                                        newBLSettings.XOutBoxSymb = newSymb;
                                    }
                                }
                            }
                        }
                    }
                }

                // Returned after the using block has disposed the reader.
                return newBLSettings;
            }
            catch (Exception e)
            {
                // Catches every exception, including malformed XML and number parsing errors, and
                // reports it with the exception message.
                System.Windows.Forms.MessageBox.Show("Could not read Settings File: " + e.Message, "Open Settings File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                return null;
            }
        } // LoadBoxLeaderSettings(string SettingsFileName)
    } // class BoxLeaderSettings
} // namespace
