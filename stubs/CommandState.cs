/*
 * Stand-in for the MicroStation API (Bentley.Interop.MicroStationDGN): the command interfaces and the
 * command state, which runs one command at a time and passes the host's data points, resets and
 * cursor moves on to it. Starting a command ends the active one with Cleanup, then starts the new one.
 */
using System.Linq;

namespace Bentley.Interop.MicroStationDGN
{
    public interface IPrimitiveCommandEvents
    {
        void Start();
        void DataPoint(ref Point3d Point, View View);
        void Keyin(string Keyin);
        void Dynamics(ref Point3d Point, View View, MsdDrawingMode DrawMode);
        void Reset();
        void Cleanup();
    }

    public interface ILocateCommandEvents
    {
        void Start();
        void Accept(Element Element, ref Point3d Point, View View);
        void Cleanup();
        void Dynamics(ref Point3d Point, View View, MsdDrawingMode DrawMode);
        void LocateFailed();
        void LocateFilter(Element Element, ref Point3d Point, ref bool Accepted);
        void LocateReset();
    }

    public class CommandState
    {
        /// <summary>How far from a data point, in world units, an element's outline may pass and be located.</summary>
        public const double LocateTolerance = 0.5;

        readonly Application app;
        object active;
        LocateCriteria criteria = new LocateCriteria();
        bool dynamics;

        internal CommandState(Application app) { this.app = app; }

        public string CommandName { get; set; }
        /// <summary>The running command: an IPrimitiveCommandEvents, an ILocateCommandEvents or null.</summary>
        public object ActiveCommand { get { return active; } }

        void Begin(object command)
        {
            object ending = active;
            active = null;
            dynamics = false;
            if (ending is IPrimitiveCommandEvents) ((IPrimitiveCommandEvents)ending).Cleanup();
            if (ending is ILocateCommandEvents) ((ILocateCommandEvents)ending).Cleanup();
            active = command;
        }

        public void StartPrimitive(IPrimitiveCommandEvents CommandHandler, bool Repeat)
        {
            Begin(CommandHandler);
            CommandHandler.Start();
        }

        public void StartLocate(ILocateCommandEvents CommandHandler)
        {
            Begin(CommandHandler);
            criteria = new LocateCriteria();
            CommandHandler.Start();
        }

        public LocateCriteria CreateLocateCriteria(bool ReplaceCurrentCriteria) { return new LocateCriteria(); }
        public void SetLocateCriteria(LocateCriteria LocateCriteria) { criteria = LocateCriteria; }
        public void EnableAccuSnap() { }
        public void StartDynamics() { dynamics = true; }

        /// <summary>The host's data point. A locate command is offered the nearest element of an included type.</summary>
        public void DataPoint(Point3d point)
        {
            View view = app.CursorInformation.CurrentView;
            if (active is IPrimitiveCommandEvents)
            {
                ((IPrimitiveCommandEvents)active).DataPoint(ref point, view);
            }
            else if (active is ILocateCommandEvents)
            {
                ILocateCommandEvents locate = (ILocateCommandEvents)active;
                Element found = app.ActiveModelReference.Elements
                    .Where(e => criteria.Types.Contains(e.Type))
                    .OrderBy(e => e.DistanceXY(point)).FirstOrDefault();
                bool accept = found != null && found.DistanceXY(point) <= LocateTolerance;
                if (accept) locate.LocateFilter(found, ref point, ref accept);
                if (!accept) locate.LocateFailed();
                else if (active == locate) locate.Accept(found, ref point, view);
            }
        }

        public void Reset()
        {
            if (active is IPrimitiveCommandEvents) ((IPrimitiveCommandEvents)active).Reset();
            else if (active is ILocateCommandEvents) ((ILocateCommandEvents)active).LocateReset();
        }

        /// <summary>The cursor moves: the active command's Dynamics runs once dynamics have started.</summary>
        public void Move(Point3d point)
        {
            if (!dynamics) return;
            View view = app.CursorInformation.CurrentView;
            if (active is IPrimitiveCommandEvents) ((IPrimitiveCommandEvents)active).Dynamics(ref point, view, MsdDrawingMode.msdDrawingModeTemporary);
            else if (active is ILocateCommandEvents) ((ILocateCommandEvents)active).Dynamics(ref point, view, MsdDrawingMode.msdDrawingModeTemporary);
        }
    }
}
