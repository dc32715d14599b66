/*
 * Draws one leader from a box's stub line to a picked point, with an arrow cell at the picked end.
 * The constructor captures the stub's end point and graphic group, and Start reads the view's
 * rotation angle and starts dynamics. Dynamics redraws a temporary leader and arrow at the cursor,
 * and DataPoint adds both to the active model in the box's group. After a data point or a reset,
 * the command restarts place-all or locate according to the source string.
 */
using Bentley.Interop.MicroStationDGN;                // Bentley.Interop.MicroStationDGN.dll
using System;

namespace SolriRa
    {
    internal class PlaceLeaderCmd : IPrimitiveCommandEvents
        {
        private Point3d pntBeg;
        private string OriginSource;
        private int intGG = 0;
        /// <summary>
        /// Rotation of the view at Start; it decides only which arrow cell is drawn, not the
        /// arrow's angle.
        /// </summary>
        private double dblViewAngle = 0.0d;

        PlaceLeaderCmd()
            {
            }

        internal PlaceLeaderCmd(LineElement StubElm, string Source)
            {
            OriginSource = Source;
            pntBeg = StubElm.EndPoint;
            intGG = StubElm.GraphicGroup;
            }

        #region IPrimitiveCommandEvents Members
        public void Start()
        {
            Matrix3d wMatrix = BoxLeaderAddIn.ComApp.CursorInformation.CurrentView.Rotation;
            BoxLeaderAddIn.ComApp.Matrix3dIsXYRotation(ref wMatrix, ref dblViewAngle);
            BoxLeaderAddIn.ComApp.CommandState.CommandName = "Place Leader";
            BoxLeaderAddIn.MainForm.InitializeDialog();
            BoxLeaderAddIn.ComApp.ShowCommand("Place Leader");
            BoxLeaderAddIn.ComApp.ShowPrompt("Identify Start Point");
            BoxLeaderAddIn.ComApp.CommandState.EnableAccuSnap();
            BoxLeaderAddIn.ComApp.CommandState.StartDynamics();
        }
        public void DataPoint(ref Point3d Point, Bentley.Interop.MicroStationDGN.View View)
        {
            // The elements are created again from the same two points rather than taken from
            // Dynamics, and both get the stub's group so they stay with the box.
            Element LeaderElm = CreateLeader(pntBeg, Point);
            LeaderElm.GraphicGroup = intGG;
            BoxLeaderAddIn.ComApp.ActiveModelReference.AddElement(LeaderElm);
            Element ArrowElm = CreateArrow(pntBeg, Point);
            ArrowElm.GraphicGroup = intGG;
            BoxLeaderAddIn.ComApp.ActiveModelReference.AddElement(ArrowElm);
            // Each click places exactly one leader and then restarts: ALL returns to box
            // placement, and anything else (LDR from the locate command) returns to identifying a
            // box.
            if (OriginSource == "ALL")
            {
                BoxLeaderAddIn.StartPlaceAllCommand();
            }
            else
            {
                BoxLeaderAddIn.StartLocateCommand();
            }
        }
        public void Keyin(string Keyin)
        {
        }
        public void Dynamics(ref Point3d Point, Bentley.Interop.MicroStationDGN.View View, MsdDrawingMode DrawMode)
        {
            Element LeaderElm = CreateLeader(pntBeg, Point);
            // Redraw only displays the element in the given drawing mode; nothing is added to the
            // model here.
            LeaderElm.Redraw(DrawMode);
            Element ArrowElm = CreateArrow(pntBeg, Point);
            ArrowElm.Redraw(DrawMode);
        }
        public void Reset()
        {
            if (OriginSource == "ALL")
            {
                PlaceAllCmd pMyPrimitiveCmd = new PlaceAllCmd();
                BoxLeaderAddIn.ComApp.CommandState.StartPrimitive(pMyPrimitiveCmd, false);
            }
            else
            {
                BoxLeaderAddIn.StartLocateCommand();
            }
        }
        public void Cleanup()
        {
            BoxLeaderAddIn.MainForm.DetachFromMicroStation();
            BoxLeaderAddIn.MainForm.Hide();
        }
        #endregion // IPrimitiveCommandEvents Members

        #region Private Methods
        private Element CreateLeader(Point3d StartPoint, Point3d EndPoint)
        {
            Element myLeader = BoxLeaderAddIn.ComApp.CreateLineElement2(null, ref StartPoint, ref EndPoint);
            if (BoxLeaderAddIn.ActiveMode == "NOTE")
            {
                if (BoxLeaderAddIn.BLSettings.NoteLeaderSymb != null)
                {
                    // Symbology is applied only in NOTE and ASBUILT modes and only when the
                    // matching entry exists; otherwise the line keeps what CreateLineElement2 gave
                    // it.
                    BoxLeaderAddIn.BLSettings.NoteLeaderSymb.SetToElement(ref myLeader);
                }
            }
            else if (BoxLeaderAddIn.ActiveMode == "ASBUILT")
            {
                if (BoxLeaderAddIn.BLSettings.AsBuiltLeaderSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.AsBuiltLeaderSymb.SetToElement(ref myLeader);
                }
            }
            return myLeader;
        }

        private Element CreateArrow(Point3d StartPoint, Point3d EndPoint)
        {
            LineElement ArrowLine = BoxLeaderAddIn.ComApp.CreateLineElement2(null, ref StartPoint, ref EndPoint);
            // The helper line is turned about the start point by the view angle before the
            // quadrant test below.
            ArrowLine.RotateAboutZ(ref StartPoint, dblViewAngle);
            // dx * dy is positive only when the rotated end lies up-right or down-left of the
            // start, and then the right cell is used. Every other case, including a horizontal or
            // vertical line (product 0), uses the left cell.
            double slope = (ArrowLine.EndPoint.X - ArrowLine.StartPoint.X) * (ArrowLine.EndPoint.Y - ArrowLine.StartPoint.Y);
            string CellName = "";
            double dblRadians;

            if (slope > 0.0d)
            {
                CellName = BoxLeaderAddIn.BLSettings.ArrowCellRt;
            }
            else
            {
                CellName = BoxLeaderAddIn.BLSettings.ArrowCellLt;
            }

            dblRadians = 0.0d;
            // The angle is measured on the unrotated points. For example, start (0,0) and end
            // (-3,3) take the last branch: PI + Atan(-1) = 3*PI/4. A vertical leader divides by
            // zero, which in double arithmetic gives an infinite quotient, so Atan returns +PI/2
            // or -PI/2.
            if (EndPoint.Y == StartPoint.Y && EndPoint.X >= StartPoint.X)
            {
                dblRadians = 0.0d;
            }
            else if (EndPoint.Y == StartPoint.Y && EndPoint.X < StartPoint.X)
            {
                dblRadians = System.Math.PI;
            }
            else if (EndPoint.X >= StartPoint.X)
            {
                dblRadians = System.Math.Atan((EndPoint.Y - StartPoint.Y) / (EndPoint.X - StartPoint.X));
            }
            else
            {
                dblRadians = System.Math.PI + System.Math.Atan((EndPoint.Y - StartPoint.Y) / (EndPoint.X - StartPoint.X));
            }
            Matrix3d ArrowRotation = BoxLeaderAddIn.ComApp.Matrix3dFromAxisAndRotationAngle(2, dblRadians);
            Point3d ArrowInsPoint = BoxLeaderAddIn.ComApp.Point3dOne();
            // Scaling the unit point by ActiveScale gives a uniform factor: at ActiveScale 50 the
            // cell is placed at 50 in x, y and z.
            Point3d ArrowScaleFactor = BoxLeaderAddIn.ComApp.Point3dScale(ref ArrowInsPoint, BoxLeaderAddIn.ActiveScale);
            Element ArrowCell = BoxLeaderAddIn.ComApp.CreateCellElement2(CellName, ref EndPoint, ref ArrowScaleFactor, true, ref ArrowRotation);
            if (BoxLeaderAddIn.ActiveMode == "NOTE")
            {
                if (BoxLeaderAddIn.BLSettings.NoteArrowSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.NoteArrowSymb.SetToElement(ref ArrowCell);
                }
            }
            else if (BoxLeaderAddIn.ActiveMode == "ASBUILT")
            {
                if (BoxLeaderAddIn.BLSettings.AsBuiltArrowSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.AsBuiltArrowSymb.SetToElement(ref ArrowCell);
                }
            }
            return ArrowCell;
        }
        #endregion // Private Methods
        }
    }
