/*
 * Runs an interactive placement command. The first two data points fix the corners of a box that
 * stays aligned to the current view. In NOTE or ASBUILT mode a third point picks which long edge
 * gets a short leader stub; the box and stub are then added as one graphic group and the leader
 * command is started. In XOUT mode the second point places a crossed box at once and the command
 * restarts. HavePointBeg and HavePointEnd form the state that DataPoint, Dynamics and Reset share,
 * and dblViewAngle, read in Start, feeds every geometry call.
 */
using System;

using Bentley.Interop.MicroStationDGN;

namespace SolriRa
{
    class PlaceAllCmd : IPrimitiveCommandEvents
    {
        const int SUCCESS = 0;

        /// <summary>
        /// Corners picked so far; each is meaningful only while its matching HavePoint flag is
        /// true.
        /// </summary>
        private Point3d pntBeg;
        private Point3d pntEnd;

        /// <summary>
        /// Both flags false means waiting for the first corner, only HavePointBeg true means
        /// waiting for the second, and both true means waiting for the stub location.
        /// </summary>
        private bool HavePointBeg = false;
        private bool HavePointEnd = false;

        /// <summary>
        /// View rotation about Z in radians, set in Start; CreateBox and CreateStub turn geometry
        /// by it so boxes line up with the view.
        /// </summary>
        private double dblViewAngle = 0.0;

        internal PlaceAllCmd() { }

        #region IPrimitiveCommandEvents Methods

        /// <summary>
        /// Runs at command start and again after each XOUT placement, so a view rotated between
        /// placements is picked up by the next box. Matrix3dIsXYRotation writes the angle into
        /// dblViewAngle through its ref parameter.
        /// </summary>
        public void Start()
        {
            Matrix3d mtx;
            mtx = BoxLeaderAddIn.ComApp.CursorInformation.CurrentView.Rotation;
            BoxLeaderAddIn.ComApp.Matrix3dIsXYRotation(ref mtx, ref dblViewAngle);

            BoxLeaderAddIn.ComApp.CommandState.CommandName = BoxLeaderAddIn.ActiveCommand;

            BoxLeaderAddIn.MainForm.InitializeDialog();

            BoxLeaderAddIn.ComApp.ShowCommand(BoxLeaderAddIn.ActiveCommand);
            BoxLeaderAddIn.ComApp.ShowPrompt("Identify First Corner Point");

            BoxLeaderAddIn.ComApp.CommandState.EnableAccuSnap();
            BoxLeaderAddIn.ComApp.CommandState.StartDynamics();
        }

        /// <summary>
        /// Moves the state forward by one click; the third click falls through the two branches
        /// below to the placement code.
        /// </summary>
        public void DataPoint(ref Point3d Point, View View)
        {
            if (HavePointBeg == false)
            {
                pntBeg = Point;
                HavePointBeg = true;

                BoxLeaderAddIn.ComApp.ShowCommand(BoxLeaderAddIn.ActiveCommand);
                BoxLeaderAddIn.ComApp.ShowPrompt("Identify Second Corner Point");

                return;
            }
            else if (HavePointEnd == false)
            {
                pntEnd = Point;
                HavePointEnd = true;
                
                // XOUT needs no stub, so the second click finishes placement; the flags are
                // cleared and Start is rerun to wait for a new first corner.
                if (BoxLeaderAddIn.ActiveMode == "XOUT")
                {
                    Element eBoxDraw;
                    eBoxDraw = this.CreateBox(pntBeg, pntEnd);

                    if (eBoxDraw != null)
                    {
                        BoxLeaderAddIn.ComApp.ActiveModelReference.AddElement(eBoxDraw);

                        HavePointBeg = false;
                        HavePointEnd = false;

                        this.Start();
                        return;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Could not create Box, please try again", BoxLeaderAddIn.ActiveCommand, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

                        // As on the third click, the first corner is kept and the next click picks
                        // the second corner again.
                        HavePointEnd = false;
                        BoxLeaderAddIn.ComApp.CommandState.StartDynamics();

                        return;
                    }
                }
                else
                {
                    BoxLeaderAddIn.ComApp.ShowCommand(BoxLeaderAddIn.ActiveCommand);
                    BoxLeaderAddIn.ComApp.ShowPrompt("Identify Leader Stub Location");

                    return;
                }
            }

            // Reached only on the third click, with both corners set; Point is the chosen stub
            // location.
            Element eBox;
            Element eStub = null;

            eBox = this.CreateBox(pntBeg, pntEnd);

            if (eBox != null)
            {
                eStub = this.CreateStub(eBox, Point);

                if (eStub != null)
                {
                    int iCurrentGroupNumber;
                    // A fresh group number is given to both box and stub before they are added, so
                    // the model holds them as one graphic group.
                    iCurrentGroupNumber = BoxLeaderAddIn.ComApp.UpdateGraphicGroupNumber();

                    eBox.GraphicGroup = iCurrentGroupNumber;
                    eStub.GraphicGroup = iCurrentGroupNumber;
                    
                    BoxLeaderAddIn.ComApp.ActiveModelReference.AddElement(eBox);
                    BoxLeaderAddIn.ComApp.ActiveModelReference.AddElement(eStub);

                    // start place leader command...
                    BoxLeaderAddIn.StartPlaceLeaderCommand(eStub.AsLineElement(), "ALL");

                    return;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Could not create Box, please try again", BoxLeaderAddIn.ActiveCommand, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    BoxLeaderAddIn.ComApp.CommandState.StartDynamics();

                    return;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Could not create Box, please try again", BoxLeaderAddIn.ActiveCommand, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

                // Clearing only HavePointEnd keeps the first corner, so the next click picks the
                // second corner again.
                HavePointEnd = false;
                BoxLeaderAddIn.ComApp.CommandState.StartDynamics();

                return;
            }
        }

        public void Keyin(string Keyin)
        {
        }

        /// <summary>
        /// Draws the rubber-band preview on each cursor move: before the second corner the box
        /// follows the cursor, and after it the box is fixed while the stub follows the cursor.
        /// Nothing is drawn before the first corner.
        /// </summary>
        public void Dynamics(ref Point3d Point, View View, MsdDrawingMode DrawMode)
        {
            if (HavePointBeg == true)
            {
                Element eBox = null;
                Element eStub = null;

                if (HavePointEnd == true)
                {
                    eBox = this.CreateBox(pntBeg, pntEnd);
                    eStub = this.CreateStub(eBox, Point);

                }
                else
                {
                    eBox = this.CreateBox(pntBeg, Point);
                }

                if (eBox != null)
                {
                    eBox.Redraw(DrawMode);
                }

                if (eStub != null)
                {
                    eStub.Redraw(DrawMode);
                }
            }
        }

        /// <summary>
        /// Steps back one stage: with a stub pending it drops the second corner, with only the
        /// first corner it drops that, and with no point picked it does nothing.
        /// </summary>
        public void Reset()
        {
            if (HavePointEnd != true)
            {
                if (HavePointBeg == true)
                {
                    HavePointBeg = false;
                    HavePointEnd = false;

                    BoxLeaderAddIn.ComApp.ShowCommand(BoxLeaderAddIn.ActiveCommand);
                    BoxLeaderAddIn.ComApp.ShowPrompt("Identify First Corner Point");

                    BoxLeaderAddIn.ComApp.CommandState.StartDynamics();
                }
            }
            else
            {
                HavePointEnd = false;

                BoxLeaderAddIn.ComApp.ShowCommand(BoxLeaderAddIn.ActiveCommand);
                BoxLeaderAddIn.ComApp.ShowPrompt("Identify Second Corner Point");

                BoxLeaderAddIn.ComApp.CommandState.StartDynamics();
            }
        }

        public void Cleanup()
        {
            BoxLeaderAddIn.MainForm.DetachFromMicroStation();
            BoxLeaderAddIn.MainForm.Hide();
        }

        #endregion IPrimitiveCommandEvents Methods

        #region Element Creation

        /// <summary>
        /// Builds the box in a view-aligned frame. The corner-to-corner line is turned about
        /// BeginPoint by the view angle, and its end gives the second corner in that frame. The
        /// vertices are built from plain X and Y values, and the result is turned back by the
        /// opposite angle about the same point. The element is styled with the mode's symbology.
        /// </summary>
        private Element CreateBox(Point3d BeginPoint, Point3d EndPoint)
        {
            LineElement lnPointMaker  = null;
            Element boxElem = null;

            lnPointMaker = BoxLeaderAddIn.ComApp.CreateLineElement2(null, ref BeginPoint, ref EndPoint);
            lnPointMaker.RotateAboutZ(ref BeginPoint, dblViewAngle);

            if (BoxLeaderAddIn.ActiveMode == "XOUT")
            {
                // Example with begin (0,0) and corner (4,3): the vertices are (0,0), (4,3), (0,3),
                // (4,0), (0,0), (0,3), (4,3), (4,0). This open line string draws both diagonals
                // and all four sides, with the top side drawn twice.
                Point3d[] XOutVertices = new Point3d[8];

                XOutVertices[0] = BeginPoint;
                XOutVertices[1] = lnPointMaker.EndPoint;
                XOutVertices[2].X = BeginPoint.X;
                XOutVertices[2].Y = XOutVertices[1].Y;
                XOutVertices[2].Z = BeginPoint.Z;

                XOutVertices[3].X = XOutVertices[1].X;
                XOutVertices[3].Y = BeginPoint.Y;
                XOutVertices[3].Z = BeginPoint.Z;
                XOutVertices[4] = BeginPoint;
                XOutVertices[5] = XOutVertices[2];
                XOutVertices[6] = XOutVertices[1];
                XOutVertices[7] = XOutVertices[3];

                boxElem = BoxLeaderAddIn.ComApp.CreateLineElement1(null, ref XOutVertices);
                boxElem.RotateAboutZ(ref XOutVertices[0], -1.0 * dblViewAngle);
            }
            else
            {
                // Only the second corner's X sets the width. The height is fixed at base height
                // times ActiveScale, and the second corner's Y only decides whether the box grows
                // up or down. Any other mode leaves the height at 0, giving a flat shape.
                double boxHeight = 0.0;

                if (BoxLeaderAddIn.ActiveMode == "NOTE")
                {
                    boxHeight = BoxLeaderAddIn.BLSettings.NoteBoxBaseHeight * BoxLeaderAddIn.ActiveScale;
                }
                else if (BoxLeaderAddIn.ActiveMode == "ASBUILT")
                {
                    boxHeight = BoxLeaderAddIn.BLSettings.AsBuiltBoxBaseHeight * BoxLeaderAddIn.ActiveScale;
                }

                double boxYWay = 1.0;
                if (lnPointMaker.EndPoint.Y < BeginPoint.Y)
                {
                    boxYWay = -1.0;
                } 

                // Example: NoteBoxBaseHeight 0.25, ActiveScale 2, begin (0,0) and corner (10,-3)
                // give a height of 0.5 growing downward. The vertices are (0,0), (0,-0.5),
                // (10,-0.5), (10,0), (0,0), closed and unfilled. The edge from vertex 1 to vertex
                // 2 is the side away from BeginPoint, which CreateStub relies on.
                Point3d[] boxDrawVerts = new Point3d[5];

                boxDrawVerts[0] = BeginPoint;
                boxDrawVerts[1].X = BeginPoint.X;
                boxDrawVerts[1].Y = BeginPoint.Y + boxYWay * boxHeight;
                boxDrawVerts[1].Z = BeginPoint.Z;
                boxDrawVerts[2].X = lnPointMaker.EndPoint.X;
                boxDrawVerts[2].Y = BeginPoint.Y + boxYWay * boxHeight;
                boxDrawVerts[2].Z = BeginPoint.Z;
                boxDrawVerts[3].X = boxDrawVerts[2].X;
                boxDrawVerts[3].Y = BeginPoint.Y;
                boxDrawVerts[3].Z = BeginPoint.Z;
                boxDrawVerts[4] = BeginPoint;

                boxElem = BoxLeaderAddIn.ComApp.CreateShapeElement1(null, ref boxDrawVerts, MsdFillMode.msdFillModeNotFilled);
                boxElem.RotateAboutZ(ref boxDrawVerts[0], -1.0 * dblViewAngle);
            }

            // Symbology is applied after the rotation; the return value of SetToElement is not
            // checked, so the element is returned either way.
            if (BoxLeaderAddIn.ActiveMode == "NOTE")
            {
                if (BoxLeaderAddIn.BLSettings.NoteBoxSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.NoteBoxSymb.SetToElement(ref boxElem);
                }
            }
            else if (BoxLeaderAddIn.ActiveMode == "ASBUILT")
            {
                if (BoxLeaderAddIn.BLSettings.AsBuiltBoxSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.AsBuiltBoxSymb.SetToElement(ref boxElem);
                }
            }
            else if (BoxLeaderAddIn.ActiveMode == "XOUT")
            {
                if (BoxLeaderAddIn.BLSettings.XOutBoxSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.XOutBoxSymb.SetToElement(ref boxElem);
                }
            }

            return boxElem;
        }

        /// <summary>
        /// Builds a stub perpendicular to one long edge of the box, starting at that edge's
        /// midpoint, with length ActiveScale times LeaderStubLength. BoxElm is read through
        /// AsShapeElement, so it must be the closed shape built for NOTE or ASBUILT.
        /// </summary>
        private Element CreateStub(Element BoxElm, Point3d StubPoint)
        {
            Element lnLeaderStub = null;
            Point3d[] stubVerts;

            double dblStubLen;
            dblStubLen = BoxLeaderAddIn.ActiveScale * BoxLeaderAddIn.BLSettings.LeaderStubLength;

            Point3d[] boxVerts = BoxElm.AsShapeElement().GetVertices();

            stubVerts = new Point3d[2];
            // The cursor counts as nearer the far edge (v1 to v2) when it is closer to v1 than v0
            // or closer to v2 than v3; otherwise the stub goes on the edge through BeginPoint (v0
            // to v3).
            if ((BoxLeaderAddIn.ComApp.Point3dDistanceXY(ref StubPoint, ref boxVerts[1]) < BoxLeaderAddIn.ComApp.Point3dDistanceXY(ref StubPoint, ref boxVerts[0]))
                || (BoxLeaderAddIn.ComApp.Point3dDistanceXY(ref StubPoint, ref boxVerts[2]) < BoxLeaderAddIn.ComApp.Point3dDistanceXY(ref StubPoint, ref boxVerts[3]))
                )
            {
                stubVerts[0] = BoxLeaderAddIn.ComApp.Point3dInterpolate(ref boxVerts[1], 0.5, ref boxVerts[2]);
                // The direction is a quarter turn from the view-aligned X axis, plus on one edge
                // and minus on the other, with no Z change.
                stubVerts[1] = BoxLeaderAddIn.ComApp.Point3dAddAngleDistance(ref stubVerts[0], (-1.0 * dblViewAngle) + (Math.PI / 2.0), dblStubLen, 0.0);
            }
            else
            {
                stubVerts[0] = BoxLeaderAddIn.ComApp.Point3dInterpolate(ref boxVerts[0], 0.5, ref boxVerts[3]);
                stubVerts[1] = BoxLeaderAddIn.ComApp.Point3dAddAngleDistance(ref stubVerts[0], (-1.0 * dblViewAngle) - (Math.PI / 2.0), dblStubLen, 0.0);
            }

            lnLeaderStub = BoxLeaderAddIn.ComApp.CreateLineElement1(null, ref stubVerts);

            // orient properly: the point half the box's height along the stub is inside the box
            // exactly when the stub points into it, also when the stub is longer than the box is
            // high and its end lies past the opposite edge.
            double dblHalfHeightFraction = BoxLeaderAddIn.ComApp.Point3dDistanceXY(ref boxVerts[0], ref boxVerts[1]) / (2.0 * BoxLeaderAddIn.ComApp.Point3dDistanceXY(ref stubVerts[0], ref stubVerts[1]));
            Point3d pntHalfHeight = BoxLeaderAddIn.ComApp.Point3dInterpolate(ref stubVerts[0], dblHalfHeightFraction, ref stubVerts[1]);
            if (BoxLeaderAddIn.ComApp.Point3dInPolygonXY(ref pntHalfHeight, ref boxVerts, 0.0) == (int)PT_IN_POLYGON.PT_IN_POLYGON_INSIDE)
            {
                // The fixed direction can point into the box. With a view angle of 0, a downward
                // box of height 0.5 and a stub length of 0.2, the far-edge stub runs from (5,-0.5)
                // to (5,-0.3), which is inside the box. A half turn about the start moves the end
                // to (5,-0.7).
                lnLeaderStub.RotateAboutZ(ref stubVerts[0], Math.PI);
            }

            // Only NOTE and ASBUILT have leader symbology; in any other mode the stub gets none
            // here.
            if (BoxLeaderAddIn.ActiveMode == "NOTE")
            {
                if (BoxLeaderAddIn.BLSettings.NoteLeaderSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.NoteLeaderSymb.SetToElement(ref lnLeaderStub);
                }
            }
            else if (BoxLeaderAddIn.ActiveMode == "ASBUILT")
            {
                if (BoxLeaderAddIn.BLSettings.AsBuiltLeaderSymb != null)
                {
                    BoxLeaderAddIn.BLSettings.AsBuiltLeaderSymb.SetToElement(ref lnLeaderStub);
                }
            }

            return lnLeaderStub;
        }

        #endregion Element Creation
    } 
} // namespace
