/*
 * Hosts the add-in and holds the static state that every command and the panel share: the loaded
 * settings, the current mode and command title, the chosen plot scale, the host application object
 * and one reused panel form. Key-in handlers call LoadSettings and then one of the Start methods.
 * The locate command hands over to StartPlaceLeaderCommand with the stub line it found, and the
 * leader command returns to place-all or locate depending on the source string it was given. Both
 * the constructor and Run assign s_addin and s_comApp, and every Start method goes through
 * s_comApp.
 */
using System;
using System.Windows.Forms;

using Bentley.Interop.MicroStationDGN;                // Bentley.Interop.MicroStationDGN.dll
using Bentley.MicroStation;
using Bentley.MicroStation.InteropServices;

namespace SolriRa
    {
    /// <summary>The add-in implementation class for BoxLeader</summary>
    [AddInAttribute(MdlTaskID = "BoxLeader", KeyinTree = "SolriRa.commands.xml")]
    public class BoxLeaderAddIn : AddIn
        {
        //=======================================================================================
        // @bsimethod
        //+---------------+---------------+---------------+---------------+---------------+------
        private BoxLeaderAddIn (IntPtr mdlDesc) : base (mdlDesc)
            {
            s_addin = this;
            s_comApp = Utilities.ComApp;
            // The one panel instance is created here and reused; its closing handler hides it
            // rather than letting it be destroyed.
            s_Form = new BoxLeaderForm();
            }
        //=======================================================================================
        // @bsimethod
        //+---------------+---------------+---------------+---------------+---------------+------
        /// <summary>The entry point of the BoxLeader Add-In</summary>
        /// <param name="commandLine"> unused </param>
        /// <returns> Zero if Add-In is loaded successfully, non-zero otherwise </returns>
        protected override int Run(string[] commandLine)
            {
            s_addin = this;
            s_comApp = Utilities.ComApp;
            ReloadEvent += new AddIn.ReloadEventHandler(BoxLeader_ReloadEvent);
            UnloadedEvent += new AddIn.UnloadedEventHandler(BoxLeader_UnloadedEvent);


            return 0;
            }
        //=======================================================================================
        // @bsimethod
        //+---------------+---------------+---------------+---------------+---------------+------
        internal static BoxLeaderAddIn MyAddin
        {
            get { return s_addin; }
        }
        //=======================================================================================
        // @bsimethod
        //+---------------+---------------+---------------+---------------+---------------+------
        internal static Bentley.Interop.MicroStationDGN.Application ComApp
        {
            get { return s_comApp; }
        }
        //=======================================================================================
        // @bsimethod
        //+---------------+---------------+---------------+---------------+---------------+------
        internal static BoxLeaderForm MainForm
        {
            get { return s_Form; }
        }
        #region event handler
        //=============================================================================================
        void BoxLeader_ReloadEvent(AddIn sender, AddIn.ReloadEventArgs eventArgs)
        {
        }
        //=============================================================================================
        void BoxLeader_UnloadedEvent(AddIn sender, AddIn.UnloadedEventArgs eventArgs)
        {
        }
        #endregion // event handler
        //---------------------------------------------------------------------------------------------------------
        public static int LoadSettings()
        {
            // The path is the configuration variable's value followed by a backslash and the fixed
            // file name, and it is read again on every call.
            string sSettingsFile = s_comApp.ActiveWorkspace.ConfigurationVariableValue("SYNOFEN_ADDIN_SETTINGS_LOCATION", false) + "\\BoxLeaderSettings.xml";
            BLSettings = BoxLeaderSettings.LoadBoxLeaderSettings(sSettingsFile);
            // A null result from the loader is reported as 1, and the key-in handlers then start
            // no command; BLSettings has already been replaced by null in that case.
            if (BLSettings == null)
            {
                return 1;
            }
            return 0;
        }
        //---------------------------------------------------------------------------------------------------------
        internal static void StartPlaceAllCommand()
        {
            PlaceAllCmd pMyPrimitiveCmd = new PlaceAllCmd();
            // A new command object is created on every start, so no per-placement state carries
            // over from one run to the next.
            s_comApp.CommandState.StartPrimitive(pMyPrimitiveCmd, false);
        }
        //---------------------------------------------------------------------------------------------------------
        internal static void StartLocateCommand()
        {
            LocateElementCmd pMyLocateCmd = new LocateElementCmd();
            s_comApp.CommandState.StartLocate(pMyLocateCmd);
        }
        //---------------------------------------------------------------------------------------------------------
        internal static void StartPlaceLeaderCommand(LineElement StubElm, string Source)
        {
            // The stub line's end point becomes the leader's start and its graphic group is
            // reused, so the leader and arrow join the located box. Source "ALL" sends the leader
            // command back to place-all afterwards, and any other value sends it back to locate.
            PlaceLeaderCmd pMyPrimitiveCmd = new PlaceLeaderCmd(StubElm, Source);
            s_comApp.CommandState.StartPrimitive(pMyPrimitiveCmd, false);
        }
        //=======================================================================================
        // Static Variables
        //+===============+===============+===============+===============+===============+======
        public static BoxLeaderSettings BLSettings = null;
        /// <summary>
        /// Holds NOTE, ASBUILT or XOUT; the form and the leader command compare against these exact
        /// strings, so any other value gets neither panel controls nor symbology.
        /// </summary>
        public static string ActiveMode = "";
        /// <summary>
        /// Shown as the panel title.
        /// </summary>
        public static string ActiveCommand = "";
        /// <summary>
        /// 0 means no plot scale has been chosen yet, which makes the panel select the settings'
        /// default scale. After that the value persists across commands and scales arrow cells
        /// uniformly.
        /// </summary>
        public static double ActiveScale = 0.0d;
        static BoxLeaderAddIn s_addin = null;
        static Bentley.Interop.MicroStationDGN.Application s_comApp = null;
        static BoxLeaderForm s_Form = null;
        } //class BoxLeaderAddIn
}
