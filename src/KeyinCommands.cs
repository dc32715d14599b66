/*
 * Maps each key-in to a box or leader command. Every handler reloads the XML settings, and only
 * when that returns 0 does it record the command title and mode in the add-in's static state. It
 * then starts either the place-all primitive or the box-locating command. The mode string set here
 * (NOTE, ASBUILT or XOUT) later decides which controls the tool-settings panel builds and which
 * symbology the leader and arrow receive.
 */
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.WinForms.Controls;
using Bentley.Internal.MicroStation.Elements;
using SolriRa.Properties;
#pragma warning disable 1591 // warning CS1591: Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace SolriRa
{
    //=======================================================================================
    // The MDL application's KeyinCommands class. 
    //=======================================================================================
    internal class KeyinCommands
    {
        private const int SUCCESS = 0;
        //-------------------------------------------------------------------------------------------------
        public static void NotesCommand(string unparsed)
        {
            // Settings are reread on every key-in, so a color picked in the panel lasts only until
            // the next key-in replaces BLSettings; on a nonzero result no command starts.
            if (BoxLeaderAddIn.LoadSettings() == SUCCESS)
            {
                BoxLeaderAddIn.ActiveCommand = "Place Note Box";
                BoxLeaderAddIn.ActiveMode = "NOTE";
                BoxLeaderAddIn.StartPlaceAllCommand();
            }
        }

        public static void NotesLeaderCommand(string unparsed)
        {
            if (BoxLeaderAddIn.LoadSettings() == SUCCESS)
            {
                BoxLeaderAddIn.ActiveCommand = "Place Note Leader";
                BoxLeaderAddIn.ActiveMode = "NOTE";
                // ActiveMode and ActiveCommand must be set first because LocateElementCmd.Start
                // calls InitializeDialog, which reads both.
                BoxLeaderAddIn.StartLocateCommand();
            }
        }

        public static void AsBuiltCommand(string unparsed)
        {
            if (BoxLeaderAddIn.LoadSettings() == SUCCESS)
            {
                BoxLeaderAddIn.ActiveCommand = "Place As-Built Box";
                BoxLeaderAddIn.ActiveMode = "ASBUILT";
                BoxLeaderAddIn.StartPlaceAllCommand();
            }
        }

        public static void AsBuiltLeaderCommand(string unparsed)
        {
            if (BoxLeaderAddIn.LoadSettings() == SUCCESS)
            {
                BoxLeaderAddIn.ActiveCommand = "Place As Built Leader";
                BoxLeaderAddIn.ActiveMode = "ASBUILT";
                BoxLeaderAddIn.StartLocateCommand();
            }
        }

        public static void XOutCommand(string unparsed)
        {
            if (BoxLeaderAddIn.LoadSettings() == SUCCESS)
            {
                BoxLeaderAddIn.ActiveCommand = "Place X-Out Box";
                BoxLeaderAddIn.ActiveMode = "XOUT";
                // In XOUT mode the panel builds neither the color picker nor the scale controls.
                BoxLeaderAddIn.StartPlaceAllCommand();
            }
        }
        //-------------------------------------------------------------------------------------------------
    }
}
