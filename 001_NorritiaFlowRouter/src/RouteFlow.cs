/*
 * Computes a right-angled path for a link between two nodes by moving a point outward from the
 * origin node in fixed steps, turning toward the destination's center and around logical nodes it
 * comes too close to, until it touches the destination node. FindRoute checks the link, then
 * FindRouteInt runs two or four attempts that differ in starting side or first turn. Each attempt
 * sets the shared fields aSegments, currentSegment and stop, adds a first segment, then calls
 * BuildRoute and Optimize in that order. The successful attempt with the fewest segments is
 * written into the link's points, and an optional Step event reports every move and can cancel an
 * attempt.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;


namespace Norritia.Flow.Router {
    /// <summary>
    /// Direction a segment grows in; North decreases Y and South increases it, as
    /// MoveCurrentPosition shows.
    /// </summary>
    internal enum MoveDir { North = 0, East, South, West }
    
    /// <summary>
    /// Chooses the sides of the origin node the route may leave from; the last four values fix one
    /// side, the others pick sides relative to the destination through AddFirstSegment and
    /// IsAllowed.
    /// </summary>
    public enum StartingMethod { 
        AllSides = 0,
        TwoBestSides,
        VerticalSides,
        HorizontalSides,
        BestVerticalSide,
        BestHorizontalSide, 
        // Fixed starting direction, layout's Left side
        LeftSide,
        TopSide,
        RightSide,
        BottomSide
    };
    
    public class RouteFlow : System.ComponentModel.Component {
        /// <summary>
        /// Upper bound on steps per attempt in BuildRoute; an attempt that has not reached the
        /// destination after this many steps counts as failed.
        /// </summary>
        private const int constMaxIter = 4000;
        /// <summary>
        /// Default step length, in layout units, for each move of the routing point.
        /// </summary>
        private const float constGrain = 8;
        /// <summary>
        /// Default clearance; GetObstacle tests a square of this side centered on the current
        /// point.
        /// </summary>
        private const float constMinDistance = 16;
        
        private float grain = constGrain;
        private float minDist = constMinDistance;
        private int iterations = constMaxIter;
        private bool sendStepEvent = false;
        private StartingMethod startingMethod = StartingMethod.AllSides;
        private System.ComponentModel.Container components;

        public RouteFlow() {
            InitializeComponent();
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }

        #region Dispose
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
        #endregion

        #region Step Event
        
        public delegate void StepEventHandler(object sender, StepEventArgs e);
        
        public event StepEventHandler Step;

        /// <summary>
        /// Raises Step only when a handler is attached; routing reaches it through the
        /// CurrentPosition setter, and only while SendStepEvent is true.
        /// </summary>
        protected virtual void OnStep(StepEventArgs e) {
            if (Step != null)
                Step(this,e);
        }

        #endregion 

        #region Properties
        
        /// <summary>
        /// When true, every position change, including steps back, clamps and the final snap,
        /// raises Step, and a handler can stop the current attempt by setting Cancel.Cancel.
        /// </summary>
        [Description("Determines whether the Step event is fired at each step.")]
        [DefaultValue(false)]
        public bool SendStepEvent {
            get { return sendStepEvent; }
            set { sendStepEvent = value; }
        }

        [DefaultValue(8)]
        [Description("Determines the number of steps taken when trying to find a route around nodes.")]
        public float Grain {
            get { return grain; }
            // Zero or negative values are ignored and the previous grain is kept.
            set { if (value>0) grain = value; }
        }

        [Description("Determines the minimum distance between a segment of the link and an obstacles.")]
        [DefaultValue(16)]
        public float MinDistance {
            get { return minDist; }
            // Zero or negative values are ignored; half this value is also the margin
            // ReplaceInsideControl clamps to.
            set { if (value>0) minDist = value; }
        }

        [Description("Determines the sides of the origin node from which the link is to start.")]
        [DefaultValue(StartingMethod.AllSides)]
        public StartingMethod StartingMethod {
            get { return startingMethod; }
            set { startingMethod = (StartingMethod)value; }
        }

        #endregion

        // Global variables used to build the route
        private AddFlow addflow;
        /// <summary>
        /// Per-call routing state, filled at the start of FindRouteInt and read by the helpers; the
        /// origin and destination rectangles and their centers decide starting sides and turn
        /// directions.
        /// </summary>
        private RectangleF rcOrg = RectangleF.Empty;
        private RectangleF rcDst = RectangleF.Empty;
        private PointF ptOrg = PointF.Empty;
        private PointF ptDst = PointF.Empty;
        /// <summary>
        /// Segments of the attempt being built; it is pointed at one of the per-attempt lists so
        /// each attempt's result survives until the best one is chosen.
        /// </summary>
        private ArrayList aSegments;
        /// <summary>
        /// Last segment in aSegments, the one that grows at its end point.
        /// </summary>
        private Segment currentSegment;
        /// <summary>
        /// Position before the last move, compared with the current one in IsMovingAway.
        /// </summary>
        private PointF previousPosition = PointF.Empty;
        /// <summary>
        /// Attempt number, 1 to 4, used by AddSecondSegmentFixed to pick the first turn.
        /// </summary>
        private int attempt;
        /// <summary>
        /// Set when a Step handler cancels; AddFirstSegment and AddFirstSegmentFixed clear it, so a
        /// cancel ends only the attempt in progress and later attempts still run.
        /// </summary>
        private bool stop;
        /// <summary>
        /// The moving point is the current segment's end point; setting it extends or shortens that
        /// segment, saves the old end for IsMovingAway and, if enabled, raises Step.
        /// </summary>
        internal PointF CurrentPosition {
            get { return currentSegment.EndPoint; }
            set {
                previousPosition=currentSegment.EndPoint;
                currentSegment.EndPoint=value;
                // Send event
                if (sendStepEvent) {
                    StepEventArgs e = new StepEventArgs(currentSegment.EndPoint);
                    OnStep(e);
                    // Stop routing
                    if (e.Cancel.Cancel)
                        stop=true;
                }
            }
        }

        /// <summary>
        /// Leaves the link untouched for a self-link, for a line style other than 0, or when
        /// AdjustOrg or AdjustDst is false.
        /// </summary>
        public void FindRoute(Link link) {
            if (link.Org==link.Dst) return;
            if (link.Line.Style!=0) return;
            // Link endpoints shouldn't overlap nodes
            if (!link.AdjustOrg || !link.AdjustDst) return;
            FindRouteInt(link);
        }

        /// <summary>
        /// Runs each attempt into its own list; a later attempt replaces the chosen one only with
        /// strictly fewer segments, so ties go to the earlier attempt, and if none succeeds the
        /// link's points are not changed.
        /// </summary>
        private void FindRouteInt(Link link) {
            // Initialize variables
            addflow=link.AddFlow;
            rcOrg=link.Org.Rect;
            rcDst=link.Dst.Rect;
            ptOrg=CenterPoint(rcOrg);
            ptDst=CenterPoint(rcDst);
            previousPosition = PointF.Empty;

            // Fixed side: both attempts start the same way and differ only in the direction of the
            // first turn, chosen in AddSecondSegmentFixed from attempt.
            if (IsFirstSegmentFixed()) {
                ArrayList aSegments1 = new ArrayList();
                ArrayList aSegments2 = new ArrayList();
                bool success1 = false;
                bool success2 = false;
                // attempt and aSegments must be set before the first segment is added, because the
                // add appends to aSegments and BuildRoute reads attempt.
                attempt=1;
                aSegments=aSegments1;
                AddFirstSegmentFixed();
                success1 = BuildRoute(link);
                if (success1) Optimize();
                attempt=2;
                aSegments=aSegments2;
                AddFirstSegmentFixed();
                success2 = BuildRoute(link);
                if (success2) Optimize();
                aSegments=null;
                if (success1) aSegments=aSegments1;
                // Example: attempt 1 succeeds with 5 segments and attempt 2 with 3; 5 > 3, so
                // attempt 2's list is used.
                if (success2 && (aSegments==null || (aSegments!=null && aSegments.Count>aSegments2.Count)))
                    aSegments=aSegments2;
                if (aSegments!=null && aSegments.Count>0)
                    SetLinkPoints(link,aSegments);
                aSegments1.Clear();
                aSegments2.Clear();
            } else {
                ArrayList aSegments1 = new ArrayList();
                ArrayList aSegments2 = new ArrayList();
                ArrayList aSegments3 = new ArrayList();
                ArrayList aSegments4 = new ArrayList();
                bool success1 = false;
                bool success2 = false;
                bool success3 = false;
                bool success4 = false;
                attempt=1;
                aSegments=aSegments1;
                AddFirstSegment(attempt);
                // A first segment rejected by IsAllowed is never walked; its list keeps that one
                // segment but success stays false, so it is never selected.
                if (IsAllowed()) {
                    success1 = BuildRoute(link);
                    if (success1) Optimize();
                }
                attempt=2;
                aSegments=aSegments2;
                AddFirstSegment(attempt);
                if (IsAllowed()) {
                    success2 = BuildRoute(link);
                    if (success2) Optimize();
                }
                // Only these three methods try all four sides; the others stop after the two sides
                // the destination lies toward.
                if (startingMethod==StartingMethod.AllSides
                    || startingMethod==StartingMethod.VerticalSides
                    || startingMethod==StartingMethod.HorizontalSides) {
                    attempt=3;
                    aSegments=aSegments3;
                    AddFirstSegment(attempt);
                    if (IsAllowed()) {
                        success3 = BuildRoute(link);
                        if (success3) Optimize();
                    }
                    attempt=4;
                    aSegments=aSegments4;
                    AddFirstSegment(attempt);
                    if (IsAllowed()) {
                        success4 = BuildRoute(link);
                        if (success4) Optimize();
                    }
                }
                aSegments=null;
                if (success1) aSegments=aSegments1;
                if (success2 && (aSegments==null || (aSegments!=null && aSegments.Count>aSegments2.Count))) aSegments=aSegments2;
                if (success3 && (aSegments==null || (aSegments!=null && aSegments.Count>aSegments3.Count))) aSegments=aSegments3;
                if (success4 && (aSegments==null || (aSegments!=null && aSegments.Count>aSegments4.Count))) aSegments=aSegments4;
                if (aSegments!=null && aSegments.Count>0)
                    SetLinkPoints(link,aSegments);
                aSegments1.Clear();
                aSegments2.Clear();
                aSegments3.Clear();
                aSegments4.Clear();
            }
        }

        private bool IsFirstSegmentFixed() {
            return (startingMethod == StartingMethod.LeftSide
                ||  startingMethod == StartingMethod.TopSide
                ||  startingMethod == StartingMethod.RightSide
                ||  startingMethod == StartingMethod.BottomSide);
        }

        /// <summary>
        /// Filters a first segment by orientation: false for a vertical one under BestVerticalSide
        /// or VerticalSides and for a horizontal one under BestHorizontalSide or HorizontalSides;
        /// every other method accepts any start.
        /// </summary>
        private bool IsAllowed() {
            if (currentSegment.IsVertical()) {
                if (startingMethod == StartingMethod.BestVerticalSide
                    ||  startingMethod == StartingMethod.VerticalSides) {
                    return false;
                }
            }
            if (currentSegment.IsHorizontal()) {
                if (startingMethod == StartingMethod.BestHorizontalSide
                    ||  startingMethod == StartingMethod.HorizontalSides) {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Turns the segment chain into link points: the first point gets the first segment's
        /// start, each later segment's start is added as a corner, and the last point is
        /// overwritten with the final segment's end, which lies on the destination's border.
        /// </summary>
        private void SetLinkPoints(Link link, ArrayList aSegments) {
            link.Points.Clear();
            link.Points[0] = ((Segment)aSegments[0]).StartPoint;
            for (int i=1; i<aSegments.Count; i++)
                link.Points.Add( ((Segment)aSegments[i]).StartPoint );
            link.Points[link.Points.Count-1] = ((Segment)aSegments[aSegments.Count-1]).EndPoint;
        }
        
        /// <summary>
        /// Moves the point one grain per iteration and after each step decides whether to turn,
        /// back off or finish; returns true only when the destination node is reached before the
        /// iteration limit or a cancel.
        /// </summary>
        private bool BuildRoute(Link link) {
            bool success = false;
            // Iterations
            for (int i=0; i<iterations; i++) {
                if (stop) break;
                // Move current position one step forward
                MoveCurrentPosition(1);
                // If outside control limits, move back inside
                if (IsOutsideControlLimits()) {
                    // Clamp to minDist/2, then handle the edge like an obstacle so the route turns
                    // or backs up.
                    ReplaceInsideControl();
                    AvoidObstacle();
                    continue;
                }
                // Check for obstacles
                Node oNode = GetObstacle();
                if (oNode!=null) {
                    // Touching the destination snaps the end onto its facing side and ends the
                    // attempt successfully.
                    if (oNode==link.Dst) {
                        AdjustLastSegment(link);
                        success = true;
                        break;
                    }
                    // While the route has at most two segments, touching the origin node is
                    // ignored, so the node being left does not turn the route back.
                    if (!(oNode==link.Org && aSegments.Count<=2))
                        AvoidObstacle();
                }
                // Continue moving straight forward
                else if ((IsSameXCoordThanTarget() && currentSegment.IsHorizontal())
                    || (IsSameYCoordThanTarget() && currentSegment.IsVertical()))
                    AddSegment();
                // When moving away from target, make one more move and then turn
                else if (IsMovingAway()) {
                    MoveCurrentPosition(1);
                    if (IsFirstSegmentFixed() && aSegments.Count==1) AddSecondSegmentFixed(attempt);
                    else AddSegment();
                }
            }
            return success;
        }

        /// <summary>
        /// Returns the first logical node, in addflow.Nodes order, whose rectangle intersects a
        /// minDist-wide square centered on the current point; with the default 16 the square
        /// reaches 8 units each way.
        /// </summary>
        private Node GetObstacle() {
            RectangleF rc = new RectangleF(CurrentPosition.X-(minDist/2), CurrentPosition.Y-(minDist/2), minDist, minDist);
            foreach (Node oNode in addflow.Nodes)
                if (oNode.Logical && oNode.Rect.IntersectsWith(rc)) return oNode;
            return null;
        }

        /// <summary>
        /// Marks the current segment as blocked, then either backs up and turns, or, when the
        /// previous segment is not blocked, drops the current segment and lets the previous one
        /// keep growing.
        /// </summary>
        private void AvoidObstacle() {
            // If first segment, step back and turn
            currentSegment.Obstacle=true;
            if (IsFirstSegment()) {
                MoveCurrentPosition(-1);
                if (currentSegment.Contains(CurrentPosition))
                    MoveCurrentPosition(-1);
                AddSegment();
            } else {
                Segment segment = (Segment)aSegments[aSegments.Count-2];
                if (segment.Obstacle) {
                    // If contiguous segment also has obstacle, step back and turn
                    MoveCurrentPosition(-1);
                    if (currentSegment.Contains(CurrentPosition))
                        MoveCurrentPosition(-1);
                    AddSegment();
                } else {
                    // Else, drop the current segment and resume the previous one
                    aSegments.RemoveAt(aSegments.Count - 1);
                    // The previous segment's end is the dropped segment's start, so the walk
                    // continues from that corner in the previous direction.
                    currentSegment = (Segment)aSegments[aSegments.Count - 1];
                }
            }
        }

        /// <summary>
        /// Moves units grains along the current direction; negative units step back. Example: grain
        /// 8, West, units -1 adds 8 to X.
        /// </summary>
        private void MoveCurrentPosition(int units) {
            PointF pt = CurrentPosition;
            previousPosition = pt;
            float grain = units * this.grain;
            switch (currentSegment.MoveDir) {
                case MoveDir.North:
                    pt.Y = pt.Y - grain;
                    break;
                case MoveDir.East:
                    pt.X = pt.X + grain;
                    break;
                case MoveDir.South:
                    pt.Y = pt.Y + grain;
                    break;
                case MoveDir.West:
                    pt.X = pt.X - grain;
                    break;
            }
            CurrentPosition = pt;
        }

        /// <summary>
        /// Snaps the end point onto the destination side facing the movement; moving East against a
        /// node whose Left is 300 sets X to 300 and keeps Y.
        /// </summary>
        private void AdjustLastSegment(Link link) {
            PointF pt = CurrentPosition;
            switch (currentSegment.MoveDir) {
                case MoveDir.North:
                    pt.Y = rcDst.Bottom;
                    break;
                case MoveDir.East:
                    pt.X = rcDst.Left;
                    break;
                case MoveDir.South:
                    pt.Y = rcDst.Top;
                    break;
                case MoveDir.West:
                    pt.X = rcDst.Right;
                    break;
            }
            CurrentPosition = pt;
            currentSegment.EndPoint = CurrentPosition;
        }

        /// <summary>
        /// Turns 90 degrees toward the destination center: a horizontal segment goes North or South
        /// by comparing Y, a vertical one West or East by X, with ties going South or East.
        /// Example: at (100,50) with the center at (100,200), 50 is not greater than 200, so the
        /// new zero-length segment heads South.
        /// </summary>
        private void AddSegment() {
            MoveDir dir;
            if (!currentSegment.IsVertical())
                dir = (CurrentPosition.Y>ptDst.Y) ? MoveDir.North : MoveDir.South;
            else
                dir = (CurrentPosition.X>ptDst.X) ? MoveDir.West : MoveDir.East;
            currentSegment = new Segment(CurrentPosition, dir);
            aSegments.Add(currentSegment);
        }

        /// <summary>
        /// First turn for a fixed starting side: attempt 1 turns West after a vertical start or
        /// North after a horizontal one, attempt 2 the opposite way, so the two fixed attempts try
        /// both directions.
        /// </summary>
        private void AddSecondSegmentFixed(int attempt) {
            MoveDir dir;
            if (currentSegment.IsVertical())
                dir = (attempt==1) ? MoveDir.West : MoveDir.East;
            else
                dir = (attempt==1) ? MoveDir.North : MoveDir.South;
            currentSegment = new Segment(CurrentPosition, dir);
            aSegments.Add(currentSegment);
        }

        /// <summary>
        /// Starts at the midpoint of the chosen side of the origin rectangle and heads outward from
        /// it; also clears stop for the new attempt.
        /// </summary>
        private void AddFirstSegmentFixed() {
            stop=false;
            MoveDir dir=MoveDir.North;
            PointF pt=PointF.Empty;
            switch (startingMethod) {
                case StartingMethod.LeftSide:
                    pt = new PointF(rcOrg.Left,ptOrg.Y);
                    dir = MoveDir.West;
                    break;
                case StartingMethod.TopSide:
                    pt = new PointF(ptOrg.X,rcOrg.Top);
                    dir = MoveDir.North;
                    break;
                case StartingMethod.RightSide:
                    pt = new PointF(rcOrg.Right,ptOrg.Y);
                    dir = MoveDir.East;
                    break;
                case StartingMethod.BottomSide:
                    pt = new PointF(ptOrg.X,rcOrg.Bottom);
                    dir = MoveDir.South;
                    break;
            }
            currentSegment = new Segment(pt, dir);
            aSegments.Add(currentSegment);
        }

        /// <summary>
        /// Picks a start from where the destination lies, using dx+dy and dx-dy (dx, dy =
        /// destination minus origin center, Y down) to place it in one of four 90-degree sectors;
        /// exactly one sector test matches. Attempt 1 leaves from the side facing that sector,
        /// attempts 2 and 3 from the perpendicular sides, the one toward the destination first, and
        /// attempt 4 from the opposite side.
        /// </summary>
        private void AddFirstSegment(int attempt) {
            stop=false;
            MoveDir dir=MoveDir.North;
            PointF pt=PointF.Empty;
            // Destination mainly above: dx=5, dy=-20 gives a sum of -15 and a difference of 25, so
            // attempt 1 starts North from the top midpoint.
            if ((ptDst.X-ptOrg.X) + (ptDst.Y-ptOrg.Y)<=0
                 && (ptDst.X-ptOrg.X) - (ptDst.Y-ptOrg.Y)> 0) {
                switch (attempt) {
                    case 1:
                        pt = new PointF(ptOrg.X,rcOrg.Top);
                        dir = MoveDir.North;
                        break;
                    case 2:
                        if (ptDst.X>ptOrg.X) {
                            pt = new PointF(rcOrg.Right,ptOrg.Y);
                            dir = MoveDir.East;
                        } else {
                            pt = new PointF(rcOrg.Left,ptOrg.Y);
                            dir = MoveDir.West;
                        }
                        break;
                    case 3:
                        if (ptDst.X>ptOrg.X) {
                            pt = new PointF(rcOrg.Left,ptOrg.Y);
                            dir = MoveDir.West;
                        } else {
                            pt = new PointF(rcOrg.Right,ptOrg.Y);
                            dir = MoveDir.East;
                        }
                        break;
                    case 4:
                        pt = new PointF(ptOrg.X,rcOrg.Bottom);
                        dir = MoveDir.South;
                        break;
                }
            }
            // Mainly to the right, dx > |dy|: attempt 1 starts East.
            if ((ptDst.X-ptOrg.X) + (ptDst.Y-ptOrg.Y)> 0
                 && (ptDst.X-ptOrg.X) - (ptDst.Y-ptOrg.Y)> 0) {
                switch (attempt) {
                    case 1:
                        pt = new PointF(rcOrg.Right,ptOrg.Y);
                        dir = MoveDir.East;
                        break;
                    case 2:
                        if (ptDst.Y<ptOrg.Y) {
                            pt = new PointF(ptOrg.X,rcOrg.Top);
                            dir = MoveDir.North;
                        } else {
                            pt = new PointF(ptOrg.X,rcOrg.Bottom);
                            dir = MoveDir.South;
                        }
                        break;
                    case 3:
                        if (ptDst.Y<ptOrg.Y) {
                            pt = new PointF(ptOrg.X,rcOrg.Bottom);
                            dir = MoveDir.South;
                        } else {
                            pt = new PointF(ptOrg.X,rcOrg.Top);
                            dir = MoveDir.North;
                        }
                        break;
                    case 4:
                        pt = new PointF(rcOrg.Left,ptOrg.Y);
                        dir = MoveDir.West;
                        break;
                }
            }
            // Mainly below, dy >= |dx| with the diagonal dx = dy > 0 included: attempt 1 starts
            // South.
            if ((ptDst.X-ptOrg.X) + (ptDst.Y-ptOrg.Y)> 0
                 && (ptDst.X-ptOrg.X) - (ptDst.Y-ptOrg.Y)<=0) {
                switch (attempt) {
                    case 1:
                        pt = new PointF(ptOrg.X,rcOrg.Bottom);
                        dir = MoveDir.South;
                        break;
                    case 2:
                        if (ptDst.X<ptOrg.X) {
                            pt = new PointF(rcOrg.Left,ptOrg.Y);
                            dir = MoveDir.West;
                        } else {
                            pt = new PointF(rcOrg.Right,ptOrg.Y);
                            dir = MoveDir.East;
                        }
                        break;
                    case 3:
                        if (ptDst.X<ptOrg.X) {
                            pt = new PointF(rcOrg.Right,ptOrg.Y);
                            dir = MoveDir.East;
                        } else {
                            pt = new PointF(rcOrg.Left,ptOrg.Y);
                            dir = MoveDir.West;
                        }
                        break;
                    case 4:
                        pt = new PointF(ptOrg.X,rcOrg.Top);
                        dir = MoveDir.North;
                        break;
                }
            }
            // Mainly to the left, which also covers coinciding centers (dx = dy = 0): attempt 1
            // starts West.
            if ((ptDst.X-ptOrg.X) + (ptDst.Y-ptOrg.Y)<=0
                 && (ptDst.X-ptOrg.X) - (ptDst.Y-ptOrg.Y)<=0) {
                switch (attempt) {
                    case 1:
                        pt = new PointF(rcOrg.Left,ptOrg.Y);
                        dir = MoveDir.West;
                        break;
                    case 2:
                        if (ptDst.Y<ptOrg.Y) {
                            pt = new PointF(ptOrg.X,rcOrg.Top);
                            dir = MoveDir.North;
                        } else {
                            pt = new PointF(ptOrg.X,rcOrg.Bottom);
                            dir = MoveDir.South;
                        }
                        break;
                    case 3:
                        if (ptDst.Y<ptOrg.Y) {
                            pt = new PointF(ptOrg.X,rcOrg.Bottom);
                            dir = MoveDir.South;
                        } else {
                            pt = new PointF(ptOrg.X,rcOrg.Top);
                            dir = MoveDir.North;
                        }
                        break;
                    case 4:
                        pt = new PointF(rcOrg.Right,ptOrg.Y);
                        dir = MoveDir.East;
                        break;
                }
            }
            currentSegment = new Segment(pt, dir);
            aSegments.Add(currentSegment);
        }

        /// <summary>
        /// Shortens a finished route in two passes, each rescanning from the start after every
        /// change until nothing changes; routes with fewer than four segments are left as they are.
        /// </summary>
        private void Optimize() {
            if (aSegments.Count<4) return;
            
            bool success;
            
            do {
                success=false;
                
                for (int i1=0; i1<aSegments.Count-3; i1++) {
                    // If the first and fourth segments cross, cut the route at the crossing
                    // and remove the two middle segments.
                    Segment segm1 = (Segment)aSegments[i1];
                    Segment segm4 = (Segment)aSegments[i1+3];
                    PointF pt=PointF.Empty;
                    // Crossing point of segments i1 and i1+3; with segm1 East from (0,0) to
                    // (100,0) and segm4 at X=50 from Y=-30 to 40, pt is (50,0), inside both, so
                    // the loop through the two middle segments is cut out.
                    if (segm1.IsHorizontal())
                        pt = new PointF(segm4.StartPoint.X, segm1.StartPoint.Y);
                    else if (segm1.IsVertical())
                        pt = new PointF(segm1.StartPoint.X, segm4.StartPoint.Y);
                    // StrictlyContains excludes endpoints, so segments that only touch at an end
                    // are not joined.
                    if (segm1.StrictlyContains(pt) && segm4.StrictlyContains(pt)) {
                        success=true;
                        segm1.EndPoint = pt;
                        segm4.StartPoint = pt;
                        aSegments.RemoveAt(i1+2);
                        aSegments.RemoveAt(i1+1);
                        break;
                    }
                }
                
            } while (success);
            
            // Remove detours where the third segment comes back towards the start of the first
            // segment and the fourth one moves away from it again: the first segment is joined
            // directly to the fourth one and the two middle segments are removed.
            
            do {
                success=false;
                
                for (int i1=0; i1<aSegments.Count-3; i1++) {
                    Segment segm1 = (Segment)aSegments[i1];
                    Segment segm3 = (Segment)aSegments[i1+2];
                    Segment segm4 = (Segment)aSegments[i1+3];
                    // Manhattan distances: segment 3 does not move away from the first segment's
                    // start, and segment 4 does not move toward it.
                    if (Distance(segm3.EndPoint,segm1.StartPoint) <= Distance(segm3.StartPoint,segm1.StartPoint)
                      && Distance(segm4.EndPoint,segm1.StartPoint) >= Distance(segm4.StartPoint,segm1.StartPoint)) {
                        // Optimize only if no node is in the rectangle between segments 1 & 3
                        PointF pt1 = segm1.EndPoint;
                        PointF pt2 = segm3.EndPoint;
                        // Rectangle spanned by the ends of segments 1 and 3, the area the shortcut
                        // would cross.
                        RectangleF rcInters = new RectangleF(Math.Min(pt1.X,pt2.X),Math.Min(pt1.Y,pt2.Y),
                            Math.Abs(pt2.X-pt1.X), Math.Abs(pt2.Y-pt1.Y));
                        bool nodeInInters = false;
                        foreach (Node oNode in addflow.Nodes) {
                            if (oNode.Logical && oNode.Rect.IntersectsWith(rcInters)) {
                                nodeInInters=true;
                                break;
                            }
                        }
                        if (!nodeInInters) {
                            success=true;
                            PointF pt=PointF.Empty;
                            // Same corner as in the first pass: segment 1 is extended or cut to
                            // meet segment 4's line.
                            if (segm1.IsHorizontal())
                                pt = new PointF(segm4.StartPoint.X, segm1.StartPoint.Y);
                            else if (segm1.IsVertical())
                                pt = new PointF(segm1.StartPoint.X, segm4.StartPoint.Y);
                            segm1.EndPoint = pt;
                            segm4.StartPoint = pt;
                            aSegments.RemoveAt(i1+2);
                            aSegments.RemoveAt(i1+1);
                            break;
                        }
                    }
                }
                
            } while (success);
        }

        /// <summary>
        /// Uses Manhattan distance, so a move that leaves that distance unchanged does not count as
        /// moving away.
        /// </summary>
        private bool IsMovingAway() {
            // True if the last move increased the distance to the target
            return (Distance(CurrentPosition, ptDst) > Distance(previousPosition, ptDst));
        }
        
        /// <summary>
        /// Within half a grain of the target center's X; with grain 8 and X 100, values 96 to 104
        /// match, a window an 8-unit step cannot jump over.
        /// </summary>
        private bool IsSameXCoordThanTarget() {
            PointF pt = CurrentPosition;
            return (pt.X >= ptDst.X-(grain/2) && pt.X <= ptDst.X+(grain/2));
        }
        
        /// <summary>
        /// Same half-grain window, on Y.
        /// </summary>
        private bool IsSameYCoordThanTarget() {
            PointF pt = CurrentPosition;
            return (pt.Y >= ptDst.Y-(grain/2) && pt.Y <= ptDst.Y+(grain/2));
        }
        
        private bool IsOutsideControlLimits() {
            PointF pt = CurrentPosition;
            return (pt.X<0 || pt.Y<0);
        }
        
        private void ReplaceInsideControl() {
            PointF pt = CurrentPosition;
            pt.X = Math.Max(minDist/2,pt.X);
            pt.Y = Math.Max(minDist/2,pt.Y);
            CurrentPosition = pt;
        }
        
        /// <summary>
        /// A single segment means the route is still leaving the origin.
        /// </summary>
        private bool IsFirstSegment() {
            return (aSegments.Count==1);
        }

        private static PointF CenterPoint(RectangleF rc) {
            return new PointF(rc.Left+(rc.Width/2),rc.Top+(rc.Height/2));
        }

        /// <summary>
        /// Manhattan distance, matching the route's right-angled moves: (0,0) to (3,-4) gives 7.
        /// </summary>
        private static float Distance(PointF pt1, PointF pt2) {
            return Math.Abs(pt1.X-pt2.X)+Math.Abs(pt1.Y-pt2.Y);
        }
    }
    
    #region StepEventArgs
    
    /// <summary>
    /// Carries the new end point of the growing segment; a handler sets Cancel.Cancel to true to
    /// stop the current routing attempt.
    /// </summary>
    public class StepEventArgs: EventArgs {
        private CancelEventArgs cancel;
        private PointF pt;

        public StepEventArgs(PointF position) {
            pt=position;
            // Created not cancelled, so routing continues unless a handler changes it.
            Cancel = new CancelEventArgs(false);
        }


        public CancelEventArgs Cancel {
            get { return cancel; }
            set { cancel = value; }
        }

        public PointF Position {
            get { return pt; }
        }
    }
    
    #endregion
    
}
