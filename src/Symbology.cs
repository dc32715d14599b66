/*
 * Holds the level, color, line style and line weight to stamp on an element, built from attribute
 * strings in a settings node. FromXmlNode reads the four attributes and passes them to the name
 * constructor, which resolves them against the active design file. SetToElement later copies the
 * result onto an element.
 */
using System;

using System.Xml;

using Bentley.Interop.MicroStationDGN;

namespace SolriRa
{
    public class Symbology
    {
        public Level Level;
        public Int32 Color;
        public LineStyle LineStyle;
        public Int32 LineWeight;

        /// <summary>
        /// The null and -1 values mark settings that were not read from a file.
        /// </summary>
        public Symbology()
        {
            this.Level = null;
            this.Color = -1;
            this.LineStyle = null;
            this.LineWeight = -1;
        }

        /// <summary>
        /// Level and line style fall back when not found. Color and weight have no fallback, so any
        /// text other than "ByLevel" that is not an integer throws FormatException to the caller.
        /// </summary>
        public Symbology(String LevelName, String ColorName, String LineStyleName, String LineWeightName)
        {
            try
            {
                // A level name that is not found, or that makes Find throw, falls back to the
                // active level.
                this.Level = BoxLeaderAddIn.ComApp.ActiveDesignFile.Levels.Find(LevelName);

                if (this.Level == null)
                {
                    this.Level = BoxLeaderAddIn.ComApp.ActiveSettings.Level;
                }
            }
            catch
            {
                this.Level = BoxLeaderAddIn.ComApp.ActiveSettings.Level;
            }

            if (ColorName == "ByLevel")
            {
                this.Color = BoxLeaderAddIn.ComApp.ByLevelColor();
            }
            else
            {
                this.Color = System.Convert.ToInt32(ColorName);
            }

            if (LineStyleName == "ByLevel")
            {
                this.LineStyle = BoxLeaderAddIn.ComApp.ByLevelLineStyle();
            }
            else
            {
                try
                {
                    this.LineStyle = BoxLeaderAddIn.ComApp.ActiveDesignFile.LineStyles.Find(LineStyleName);

                    // An unknown style name falls back to the entry with key "0" in the design
                    // file's line style collection.
                    if (this.LineStyle == null)
                    {
                        this.LineStyle = BoxLeaderAddIn.ComApp.ActiveDesignFile.LineStyles["0"];
                    }
                }
                catch
                {
                    this.LineStyle = BoxLeaderAddIn.ComApp.ActiveDesignFile.LineStyles["0"];
                }
            }

            if (LineWeightName == "ByLevel")
            {
                this.LineWeight = BoxLeaderAddIn.ComApp.ByLevelLineWeight();
            }
            else
            {
                this.LineWeight = System.Convert.ToInt32(LineWeightName);
            }
        }

        /// <summary>
        /// Missing attributes become empty strings. An empty colorName or lineWeightName makes
        /// Convert.ToInt32 throw, so both are in effect required, and the method returns null
        /// instead.
        /// </summary>
        public static Symbology FromXmlNode(XmlNode SymbologyNode)
        {
            Symbology newSymb = new Symbology();

            try
            {
                String inLevelName = "";
                String inColorName = "";
                String inLineStyleName = "";
                String inLineWeightName = "";

                XmlAttribute xatGetAttribute;

                xatGetAttribute = SymbologyNode.Attributes["levelName"];
                if (xatGetAttribute != null) { inLevelName = xatGetAttribute.Value; }

                xatGetAttribute = SymbologyNode.Attributes["colorName"];
                if (xatGetAttribute != null) { inColorName = xatGetAttribute.Value; }

                xatGetAttribute = SymbologyNode.Attributes["lineStyleName"];
                if (xatGetAttribute != null) { inLineStyleName = xatGetAttribute.Value; }

                xatGetAttribute = SymbologyNode.Attributes["lineWeightName"];
                if (xatGetAttribute != null) { inLineWeightName = xatGetAttribute.Value; }

                newSymb = new Symbology(inLevelName, inColorName, inLineStyleName, inLineWeightName);
            }
            catch
            {
                newSymb = null;
            }

            return newSymb;
        }

        /// <summary>
        /// Returns 0 on success and 1 if any setter throws; values set before the failing one stay
        /// on the element.
        /// </summary>
        public Int32 SetToElement(ref Element Element)
        {
            Int32 result = 0;

            try
            {
                Element.let_Level(this.Level);
                Element.Color = this.Color;
                Element.let_LineStyle(this.LineStyle);
                Element.LineWeight = this.LineWeight;
            }
            catch
            {
                result = 1;
            }

            return result;
        }
    }
}
