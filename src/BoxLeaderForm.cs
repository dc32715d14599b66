/*
 * Builds the tool-settings panel that the box and leader commands show, and rebuilds its controls
 * from the active mode each time a command starts. NOTE mode gets a color picker plus plot-scale
 * radio buttons and All/Leader buttons, ASBUILT mode gets only the scales and buttons, and any
 * other mode collapses the panel. Picks in the panel write straight into the add-in's static
 * state: the color goes into the three note symbologies in BLSettings, and the scale goes into
 * ActiveScale, which the leader command later uses to size arrow cells. The buttons restart the
 * place-all or locate command, and a close by the user only hides the single instance the add-in
 * keeps.
 */
using System; 
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.Controls;
using Bentley.Internal.MicroStation.Elements;
namespace SolriRa
    {
    public class BoxLeaderForm : Adapter
        {
        private System.Windows.Forms.Button btnPlaceAll;
        private System.Windows.Forms.Label lblColor;
        private System.Windows.Forms.Button btnPlaceLeader;
        private System.Windows.Forms.GroupBox grpScale;
        private ColorPickerPopup cppColorCtrl;
        /// <summary>
        /// True while InitializeDialog assigns control values, so the color handler does not write
        /// the preset color back into the settings.
        /// </summary>
        private bool Initializing = false;

        private System.ComponentModel.IContainer components = null;

        internal BoxLeaderForm ()
            {
            InitializeComponent();
            }

        //---------------------------------------------------------------------
        // Private Methods
        //---------------------------------------
        private void BoxLeaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is turned into detach-and-hide, because the add-in creates this
            // form once and reuses it for every command, so it must not be destroyed.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;  // Prevent form from really closing.
                DetachFromToolSettings();
                Hide();
            }
        }
        //---------------------------------------
        public void InitializeDialog ()
        {
            Initializing = true;
            // Attach comes first; after it the title and all controls are rebuilt from scratch, so
            // controls from the previous command's layout never remain. They are disposed, not
            // only removed, so their window handles are released.
            AttachToToolSettings(BoxLeaderAddIn.MyAddin);
            this.Text = BoxLeaderAddIn.ActiveCommand;
            for (int i = this.Controls.Count - 1; i >= 0; i--) this.Controls[i].Dispose();
            this.Controls.Clear();
            this.SuspendLayout();

            if (BoxLeaderAddIn.ActiveMode == "NOTE")
            {
                #region Color Choice
                lblColor = new System.Windows.Forms.Label();
                cppColorCtrl = new ColorPickerPopup();
                lblColor.AutoSize = true;
                lblColor.Location = new System.Drawing.Point(57, 22);
                lblColor.Name = "lblColor";
                lblColor.Size = new System.Drawing.Size(34, 13);
                lblColor.TabIndex = 3;
                lblColor.Text = "Color:";
                lblColor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                cppColorCtrl.Location = new System.Drawing.Point(98, 13);
                cppColorCtrl.Name = "cppBoxLeader";
                cppColorCtrl.ModelRef = Bentley.Internal.MicroStation.ModelReference.Active;
                cppColorCtrl.SelectedValueChanged += new EventHandler(cppColorCtrl_SelectedValueChanged);
                // The picker is seeded from NoteBoxSymb.Color, the same value the change handler
                // below later overwrites together with the leader and arrow colors.
                ElementColor MyElementColor = new ElementColor((ColorSupport)2);
                MyElementColor.SetIndex(BoxLeaderAddIn.BLSettings.NoteBoxSymb.Color, Bentley.Internal.MicroStation.ModelReference.Active);
                cppColorCtrl.SelectedValue = new ElementColor((ColorSupport)2, MyElementColor);
                this.Controls.Add(cppColorCtrl);
                this.Controls.Add(lblColor);
                #endregion
            }

            if (BoxLeaderAddIn.ActiveMode == "NOTE" || BoxLeaderAddIn.ActiveMode == "ASBUILT")
            {
                #region Starting Buttons
                this.btnPlaceAll = new System.Windows.Forms.Button();
                this.btnPlaceLeader = new System.Windows.Forms.Button();
                this.grpScale = new System.Windows.Forms.GroupBox();
                // 
                // btnPlaceAll
                // 
                this.btnPlaceAll.Location = new System.Drawing.Point(7, 77);
                this.btnPlaceAll.Name = "btnPlaceAll";
                this.btnPlaceAll.Size = new System.Drawing.Size(85, 23);
                this.btnPlaceAll.TabIndex = 0;
                this.btnPlaceAll.Text = "All";
                this.btnPlaceAll.UseVisualStyleBackColor = true;
                this.btnPlaceAll.Click += new System.EventHandler(this.btnPlaceAll_Click);
                // 
                // btnPlaceLeader
                // 
                this.btnPlaceLeader.Location = new System.Drawing.Point(115, 77);
                this.btnPlaceLeader.Name = "btnPlaceLeader";
                this.btnPlaceLeader.Size = new System.Drawing.Size(85, 23);
                this.btnPlaceLeader.TabIndex = 0;
                this.btnPlaceLeader.Text = "Leader";
                this.btnPlaceLeader.UseVisualStyleBackColor = true;
                this.btnPlaceLeader.Click += new System.EventHandler(this.btnPlaceLeader_Click);
                // 
                // grpScale
                // 
                this.grpScale.Name = "grpScale";
                this.grpScale.Size = new System.Drawing.Size(192, 17);
                this.grpScale.TabIndex = 4;
                this.grpScale.TabStop = false;
                this.grpScale.Text = "Plot Scale";

                // Scales are laid out two per row, so rows rounds up: 5 scales give 3 rows and a
                // group height of 22 + 3 * 19 = 79.
                int rows = Convert.ToInt32(Math.Ceiling(BoxLeaderAddIn.BLSettings.Scales.Count / 2.0d));
                this.grpScale.Height = 22 + rows * 19;
                // In NOTE mode the group sits below the color row, so its top starts at 49 instead
                // of 10 and the panel height at 115 instead of 78.
                if (BoxLeaderAddIn.ActiveMode == "NOTE")
                {
                    this.grpScale.Location = new System.Drawing.Point(8, 49);
                    this.Height = 115 + rows * 19;
                }
                else
                {
                    this.grpScale.Location = new System.Drawing.Point(8, 10);
                    this.Height = 78 + rows * 19;
                }
                // The buttons follow the group's computed height and sit 13 pixels below its
                // bottom, so the panel grows with the number of scales.
                this.btnPlaceAll.Top = this.grpScale.Top + this.grpScale.Height + 13;
                this.btnPlaceLeader.Top = this.btnPlaceAll.Top;

                int x = 58;
                int sgn = 1;
                int row = -1;
                foreach (ScaleData thisScale in BoxLeaderAddIn.BLSettings.Scales)
                {
                    System.Windows.Forms.RadioButton rdoNew = new System.Windows.Forms.RadioButton();
                    // sgn alternates -1, +1, -1, and so on, starting negative, and each negative
                    // step opens a new row: the first scale goes at left 12 in row 0, the second
                    // at 104 in row 0, the third at 12 in row 1.
                    sgn *= -1;
                    if (sgn < 0) row += 1;
                    rdoNew.Left = x + sgn * 46;
                    rdoNew.Top = 12 + row * 19;
                    rdoNew.Text = thisScale.Name;
                    rdoNew.Width = 82;
                    rdoNew.Click += new System.EventHandler(this.rdoScale_Click);
                    this.grpScale.Controls.Add(rdoNew);

                    // && binds tighter than ||, so a scale is checked either when no scale has
                    // been chosen yet (ActiveScale 0) and it is marked default, or when it equals
                    // the scale already chosen. The checked value is written back, so the default
                    // is adopted on first use and later commands keep the previous choice.
                    if (BoxLeaderAddIn.ActiveScale == 0.0d && thisScale.IsDefault || thisScale.Scale == BoxLeaderAddIn.ActiveScale)
                    {
                        rdoNew.Checked = true;
                        BoxLeaderAddIn.ActiveScale = thisScale.Scale;
                    }
                    else
                    {
                        rdoNew.Checked = false;
                    }
                }
                this.Controls.Add(this.grpScale);
                this.Controls.Add(this.btnPlaceLeader);
                this.Controls.Add(this.btnPlaceAll);
                #endregion
            }
            else
            {
                // Modes other than NOTE and ASBUILT, such as XOUT, show an almost empty panel.
                this.Height = 5;
            }
            this.ResumeLayout(true);
            Initializing = false;
        }
        //---------------------------------------
        protected override void Dispose (bool disposing)
            {
            if (disposing)
                {
                if (components != null)
                    {
                    components.Dispose();
                    }
                }
            base.Dispose (disposing);
            }
        //---------------------------------------
        private void btnPlaceAll_Click(object sender, EventArgs e)
        {
            BoxLeaderAddIn.StartPlaceAllCommand();
        }
        //---------------------------------------
        private void btnPlaceLeader_Click(object sender, EventArgs e)
        {
            BoxLeaderAddIn.StartLocateCommand();
        }
        //---------------------------------------
        private void cppColorCtrl_SelectedValueChanged(object sender, EventArgs e)
        {
            if (!Initializing)
            {
                // The picked color's raw index is applied to box, leader and arrow alike; the
                // change exists only in the in-memory BLSettings and is lost when a key-in reloads
                // the file.
                ElementColor MyElementColor = cppColorCtrl.SelectedValue;
                int MyNewColor = MyElementColor.GetRawColorIndex(Bentley.Internal.MicroStation.ModelReference.Active);
                BoxLeaderAddIn.BLSettings.NoteBoxSymb.Color = MyNewColor;
                BoxLeaderAddIn.BLSettings.NoteLeaderSymb.Color = MyNewColor;
                BoxLeaderAddIn.BLSettings.NoteArrowSymb.Color = MyNewColor;
            }
        }
        //---------------------------------------
        private void rdoScale_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.RadioButton rdoScale = (System.Windows.Forms.RadioButton)sender;
            // The clicked button is matched back to its scale by its text, which is the scale's
            // Name; when names repeat, the first matching entry wins.
            foreach (ScaleData thisScale in BoxLeaderAddIn.BLSettings.Scales)
            {
                if (thisScale.Name == rdoScale.Text)
                {
                    BoxLeaderAddIn.ActiveScale = thisScale.Scale;
                    break;
                }
            }
        }

        //---------------------------------------------------------------------
        // added to remove all windows design features
        //---------------------------------------
        private void InitializeComponent ()
            {
            // Only the empty auto-sizing shell and the close handler are set here;
            // InitializeDialog supplies all the controls.
            this.SuspendLayout();
            // 
            // BoxLeaderForm
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(221, 11);
            this.MinimumSize = new System.Drawing.Size(205, 10);
            this.Name = "BoxLeaderForm";
            this.Text = "BoxLeader"; 
            this.FormClosing+=new FormClosingEventHandler(this.BoxLeaderForm_FormClosing);
            this.ResumeLayout(false);

            }

    }
}
