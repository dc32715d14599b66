/*
 * Stand-in for the MicroStation API (Bentley.MicroStation, its InteropServices, and
 * Bentley.Internal.MicroStation): the add-in base class and attribute, the host's application
 * object, the active model and element colors.
 */
using System;

namespace Bentley.MicroStation
{
    /// <summary>The host creates the add-in through its IntPtr constructor, then calls Run.</summary>
    public abstract class AddIn
    {
        public delegate void ReloadEventHandler(AddIn sender, ReloadEventArgs eventArgs);
        public delegate void UnloadedEventHandler(AddIn sender, UnloadedEventArgs eventArgs);
        public class ReloadEventArgs : EventArgs { }
        public class UnloadedEventArgs : EventArgs { }

        public event ReloadEventHandler ReloadEvent;
        public event UnloadedEventHandler UnloadedEvent;

        protected AddIn(IntPtr mdlDesc) { }

        protected abstract int Run(string[] commandLine);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
        /// <summary>Name of the embedded resource that holds the key-in table.</summary>
        public string KeyinTree { get; set; }
    }
}

namespace Bentley.MicroStation.InteropServices
{
    public static class Utilities
    {
        /// <summary>Set by the host to its application object.</summary>
        public static Bentley.Interop.MicroStationDGN.Application ComApp { get; set; }
    }
}

namespace Bentley.Internal.MicroStation
{
    public class ModelReference
    {
        public static readonly ModelReference Active = new ModelReference();
    }
}

namespace Bentley.Internal.MicroStation.Elements
{
    public enum ColorSupport { }

    /// <summary>A color index of the active model's color table.</summary>
    public class ElementColor
    {
        int index;

        public ElementColor(ColorSupport support) { }
        public ElementColor(ColorSupport support, ElementColor color) { index = color.index; }

        public void SetIndex(int colorIndex, ModelReference modelRef) { index = colorIndex; }
        public int GetRawColorIndex(ModelReference modelRef) { return index; }
    }
}
