/*
 * Stand-in for the MicroStation API (Bentley.MicroStation.WinForms): the form base that the host
 * docks into its tool-settings window, here a plain form that shows itself, and the color picker,
 * here an up-down box of color indices (-1 is ByLevel).
 */
using System;
using System.Windows.Forms;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.WinForms
{
    public class Adapter : Form
    {
        /// <summary>Shows the form as the host's tool-settings window.</summary>
        public void AttachToToolSettings(AddIn addIn) { Show(); }
        /// <summary>The host has no window to take the form out of; the form stays as it is.</summary>
        public void DetachFromToolSettings() { }
        public void DetachFromMicroStation() { }
    }
}

namespace Bentley.MicroStation.WinForms.Controls
{
    public class ColorPickerPopup : NumericUpDown
    {
        bool raised;

        public ColorPickerPopup()
        {
            Minimum = -1;
            Maximum = 255;
        }

        public Bentley.Internal.MicroStation.ModelReference ModelRef { get; set; }

        /// <summary>Raised by a pick and by setting SelectedValue.</summary>
        public event EventHandler SelectedValueChanged;

        public ElementColor SelectedValue
        {
            get
            {
                ElementColor color = new ElementColor(default(ColorSupport));
                color.SetIndex((int)Value, ModelRef);
                return color;
            }
            set
            {
                raised = false;
                Value = value.GetRawColorIndex(ModelRef);
                if (!raised) OnValueChanged(EventArgs.Empty);
            }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            raised = true;
            if (SelectedValueChanged != null) SelectedValueChanged(this, e);
        }
    }
}
