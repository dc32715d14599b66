/*
 * Lets the user identify an existing box so that another leader can be drawn from it. Start limits
 * locating to shapes and lines and shows the panel. The decision is made in LocateFilter, which on
 * a valid box starts the leader command directly from the box's stub line. Accept, Dynamics and
 * the reset and failure callbacks do nothing.
 */
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.Controls;

namespace SolriRa
    {
    internal class LocateElementCmd : ILocateCommandEvents
        {
        private Element[] elmArray = null;
        /// <summary>
        /// Reused for every candidate; each call narrows it to the candidate's graphic group before
        /// scanning.
        /// </summary>
        ElementScanCriteria scanCritGG = new ElementScanCriteriaClass();

        #region constructor
        internal LocateElementCmd ()
            {
            }
        #endregion // constructor

        public void Start ()
            {
            // create a locate criteria that excludes all but shapes and lines
            LocateCriteria myLocateCriteria = BoxLeaderAddIn.ComApp.CommandState.CreateLocateCriteria(false);
            myLocateCriteria.ExcludeAllTypes();
            myLocateCriteria.IncludeType(MsdElementType.Shape);
            myLocateCriteria.IncludeType(MsdElementType.Line);
            BoxLeaderAddIn.ComApp.CommandState.SetLocateCriteria(myLocateCriteria);
            BoxLeaderAddIn.MainForm.InitializeDialog();
            BoxLeaderAddIn.ComApp.ShowCommand("Place Leader");
            BoxLeaderAddIn.ComApp.ShowPrompt("Identify Box Element");
            }

        public void Accept (Element pElement, ref Point3d pPoint, Bentley.Interop.MicroStationDGN.View iView)
            {
            }

        public void Cleanup ()
            {
            BoxLeaderAddIn.MainForm.DetachFromMicroStation();
            BoxLeaderAddIn.MainForm.Hide();
            }

        public void Dynamics (ref Point3d pPoint, Bentley.Interop.MicroStationDGN.View iView, MsdDrawingMode drawMode)
            {
            }

        public void LocateFailed ()
            {
            // Intentionally Left Blank
            }

        public void LocateFilter(Element pElement, ref Point3d pPoint, ref bool accept)
            {
            ElementEnumerator thisEE;
            // A box is recognized only as a nonzero graphic group whose scan of the active model
            // returns exactly two elements, a shape first and a line second. Ungrouped elements,
            // groups that already hold a leader and arrow (four elements), and any other order are
            // rejected.
            if (pElement.GraphicGroup != 0)
            {
                scanCritGG.IncludeOnlyGraphicGroup(pElement.GraphicGroup);
                thisEE = BoxLeaderAddIn.ComApp.ActiveModelReference.Scan(scanCritGG);
                elmArray = thisEE.BuildArrayFromContents();

                if (elmArray.Length == 2)
                {
                    if (elmArray[0].IsShapeElement() && elmArray[1].IsLineElement())
                    {
                        // accept is left as passed here; the line goes to the leader command with
                        // source LDR, so that command returns to locating when it finishes.
                        BoxLeaderAddIn.StartPlaceLeaderCommand(elmArray[1].AsLineElement(), "LDR");
                    }
                    else
                    {
                        accept = false;
                    }
                }
                else
                {
                    accept = false;
                }
            }
            else
            {
                accept = false;
            }
        }

        public void LocateReset ()
            {
            // Intentionally Left Blank
            }
        }
    }
