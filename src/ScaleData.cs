/*
 * Holds one Scales entry from the settings file: a factor, its name and a default flag; the
 * parameterless form gives 1.0, empty name, not default.
 */
using System;

namespace SolriRa
{
    public class ScaleData
    {
        public Double Scale;
        public String Name;
        public Boolean IsDefault;

        public ScaleData() {
            this.Scale = 1.0;
            this.Name = "";
            this.IsDefault = false;
        }

        public ScaleData(Double NewScale, String NewName, Boolean NewIsDefault)
        {
            this.Scale = NewScale;
            this.Name = NewName;
            this.IsDefault = NewIsDefault;
        }
    }
}
