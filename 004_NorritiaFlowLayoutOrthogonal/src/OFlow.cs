/*
 * Lays out a diagram's logical nodes and links on an orthogonal grid: Layout builds an undirected
 * graph of Vertex and Segment objects, lays out each connected component in grid units, then
 * writes the pixel result back to the diagram. Within a component, OrderVertices orders the
 * vertices with depth-first walks that splice cycles into a chain. PlaceVertices then gives each
 * vertex its own band of rows in that order, at the median column of its earlier neighbours, and
 * the Route methods record each segment's grid points as Gaps. NormalizeComponent sets the
 * components side by side and ApplyOrientation rotates the whole drawing. ApplyLayout converts to
 * pixels, sets node locations, sizes and link points, and clears the shared working lists. Until
 * ApplyLayout restores them, the Tag properties of nodes and links hold layout objects.
 */
namespace Norritia.Flow.Layout.Orthogonal
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using App;

    /// <summary>
    /// The provider is what LicenseManager.Validate in ValidateLicense looks up for this type; a
    /// failed check is caught there and only leaves IsLicensed false.
    /// </summary>
    [LicenseProvider(typeof(OFlowLicenseProvider))]
    public class OFlow : Component
    {
        /// <summary>
        /// Counters for FindComponents: vertices labelled so far and components found;
        /// componentCount also sizes groups and bounds the per-component loops.
        /// </summary>
        private int visitedCount;
        private int componentCount;
        /// <summary>
        /// One list of vertices per connected component, indexed by component number minus one;
        /// OrderVertices rewrites each list into chain order.
        /// </summary>
        private ArrayList[] groups;
        /// <summary>
        /// The list that the ordering, placing, normalizing, dummy and traversal helpers all work
        /// on; LayoutComponents sets it before each component's steps.
        /// </summary>
        private ArrayList currentComponent;
        private Orientation orientation;
        /// <summary>
        /// Leftmost and rightmost grid columns claimed by segments in the current component,
        /// widened only through SetColumn; new side columns are taken just outside this range, and
        /// NormalizeComponent shifts by minColumn.
        /// </summary>
        private int minColumn;
        private int maxColumn;
        /// <summary>
        /// Column where the next component starts; each NormalizeComponent advances it past the
        /// component it just finished.
        /// </summary>
        private int offsetX;
        internal bool IsLicensed;
        /// <summary>
        /// Static fallback key, consulted only when LicenseManager validation throws; it only
        /// affects instances constructed after it is set.
        /// </summary>
        private static string licenseKey;
        private Container components;
        internal License License;
        /// <summary>
        /// Every Vertex built from a logical node, in node order; dummy vertices are never added
        /// here, so the output stage does not see them.
        /// </summary>
        private ArrayList vertices = new ArrayList();
        /// <summary>
        /// Vertices ordered by BuildChain; after OrderVertices this is the order in which
        /// PlaceVertices assigns rows.
        /// </summary>
        private ArrayList chain = new ArrayList();
        /// <summary>
        /// Grid cell size in pixels that multiplies grid coordinates in ApplyLayout and GetBounds;
        /// the initial node size is 50 percent of it, matching nodeSizeRatio.
        /// </summary>
        private SizeF gridSize = new SizeF(40f, 40f);
        private SizeF nodeSize = new SizeF(20f, 20f);
        private SizeF marginSize = new SizeF(40f, 40f);
        private int nodeSizeRatio = 50;

        public OFlow()
        {
            this.InitializeComponent();
            this.ValidateLicense();
        }

        private void ValidateLicense()
        {
            this.IsLicensed = false;
            try
            {
                // LicenseManager.Validate throws when no valid license is found, so reaching the
                // next line means the component is licensed.
                this.License = LicenseManager.Validate(typeof(OFlow), this);
                this.IsLicensed = true;
            }
            catch
            {
                // Any exception from validation lands here, and the static key, if one is set,
                // decides instead.
                if (licenseKey != null)
                {
                    this.IsLicensed = OFlowLicenseProvider.ValidateKey(licenseKey);
                }
                else
                {
                    this.IsLicensed = false;
                }
            }
        }

        private void CheckLicense()
        {
            // When unlicensed, the about dialog opens modally on calls where the current tick
            // count is a multiple of 7, so it appears on some Layout calls and not others and
            // holds up the layout until closed.
            if (!this.IsLicensed && ((DateTime.Now.Ticks % 7L) == 0L))
            {
                AboutForm aboutForm = new AboutForm(this);
                aboutForm.ShowDialog();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Nulling the license after disposing it keeps a second Dispose call from disposing it
            // again.
            if (this.License != null)
            {
                this.License.Dispose();
                this.License = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        /// <summary>
        /// Write-only and static; validation runs once in the constructor, so existing instances
        /// are not affected by a new value.
        /// </summary>
        public static string LicenseKey
        {
            set
            {
                licenseKey = value;
            }
        }

        [Description("Returns/sets the horizontal and vertical grid size.")]
        public SizeF GridSize
        {
            get
            {
                return this.gridSize;
            }
            set
            {
                // Both dimensions must be strictly positive; zero would collapse both the grid and
                // the node size derived from it.
                if ((value.Width <= 0f) || (value.Height <= 0f))
                {
                    throw new OFlowException(StringResources.GridSizeMustBePositive);
                }
                this.gridSize = value;
                // Node size follows the grid: with a 40 by 30 grid and ratio 50, nodes become 20
                // by 15.
                this.nodeSize = new SizeF((this.gridSize.Width * this.nodeSizeRatio) / 100f, (this.gridSize.Height * this.nodeSizeRatio) / 100f);
            }
        }

        [Description("Returns/sets the node size expressed in percentage of the grid size.")]
        public int NodeSizeRatio
        {
            get
            {
                return this.nodeSizeRatio;
            }
            set
            {
                // Accepts 1 to 100, so a node never exceeds one grid cell.
                if ((value <= 0) || (value > 100))
                {
                    throw new OFlowException(StringResources.NodeSizeRatioValidRange);
                }
                this.nodeSizeRatio = value;
                // Recomputed here as in GridSize, so both setters keep nodeSize at ratio percent
                // of the grid.
                this.nodeSize = new SizeF((this.gridSize.Width * this.nodeSizeRatio) / 100f, (this.gridSize.Height * this.nodeSizeRatio) / 100f);
            }
        }

        [Description("Returns/sets the horizontal and vertical margin size.")]
        public SizeF MarginSize
        {
            get
            {
                return this.marginSize;
            }
            set
            {
                // Zero is allowed; only negative margins are rejected.
                if ((value.Width < 0f) || (value.Height < 0f))
                {
                    throw new OFlowException(StringResources.MarginSizeMustBePositive);
                }
                this.marginSize = value;
            }
        }

        [Category("Parameters"), Description("Returns/sets the layout orientation."), DefaultValue(Orientation.North)]
        public Orientation Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                this.orientation = value;
            }
        }

        /// <summary>
        /// The steps must run in this order: the graph is built from the diagram, laid out in grid
        /// units, then converted to pixels and written back, and that last step also clears the
        /// working state for the next call.
        /// </summary>
        public void Layout(AddFlow addflow)
        {
            this.CheckLicense();
            this.BuildGraph(addflow);
            this.LayoutComponents();
            this.ApplyLayout(addflow);
        }

        /// <summary>
        /// Two passes are needed because AddSegment reads each endpoint's Vertex from its node's
        /// Tag, which the first pass sets for every logical node. Self-loops and links touching a
        /// non-logical node get no segment; ApplyLayout only carries self-loops along with their
        /// node.
        /// </summary>
        private void BuildGraph(AddFlow addflow)
        {
            foreach (Node node in addflow.Nodes)
            {
                if (node.Logical)
                {
                    this.AddVertex(node);
                }
            }
            foreach (Node node in addflow.Nodes)
            {
                if (node.Logical)
                {
                    foreach (Link link in node.OutLinks)
                    {
                        if (link.Logical && (link.Org != link.Dst) && link.Org.Logical && link.Dst.Logical)
                        {
                            Vertex source = (Vertex)link.Org.Tag;
                            Vertex target = (Vertex)link.Dst.Tag;
                            this.AddSegment(source, target, link);
                        }
                    }
                }
            }
        }

        private void ApplyLayout(AddFlow addflow)
        {
            // Orientation is applied first, in grid units, so GetBounds and the pixel conversion
            // see the final rotated positions.
            this.ApplyOrientation();
            addflow.BeginUpdate();
            // GetBounds also reverses the gap lists of segments whose direction differs from their
            // link's, so it must run exactly once before the gap loop below; a second call would
            // flip them back.
            RectangleF bounds = this.GetBounds();
            foreach (Vertex vertex in this.vertices)
            {
                Node node = vertex.FlowNode;
                if (node != null)
                {
                    // Top-left corner in pixels: the grid point times the cell size, shifted so
                    // the bounds start at zero, then back by half a node because the grid point is
                    // the node's centre, then forward by the margin. Example: grid 40, node 20, X
                    // 3, bounds.Left -10, margin 40: 120 + 10 - 10 + 40 = 160.
                    PointF location = PointF.Empty;
                    location.X = vertex.Position.X * this.gridSize.Width;
                    location.Y = vertex.Position.Y * this.gridSize.Height;
                    location.X += -bounds.Left - this.nodeSize.Width / 2f;
                    location.Y += -bounds.Top - this.nodeSize.Height / 2f;
                    location.X += this.marginSize.Width;
                    location.Y += this.marginSize.Height;
                    // Read before the move so the self-loop points below can be shifted by the
                    // same offset as the node.
                    PointF oldLocation = vertex.FlowNode.Location;
                    node.Location = location;
                    // A vertex spans Order columns and Level rows; with grid 40 and node 20, Level
                    // 3 gives a height of 20 + 2 * 40 = 100.
                    node.Size = new SizeF(this.nodeSize.Width + (vertex.Order - 1) * this.gridSize.Width, this.nodeSize.Height + (vertex.Level - 1) * this.gridSize.Height);
                    // Restores the tag that AddVertex saved when it put the Vertex into node.Tag.
                    node.Tag = vertex.Tag;
                    foreach (Link link in node.OutLinks)
                    {
                        // Self-loops have no segment, so their existing points move with the node
                        // instead: interior points always move, and the end points move only when
                        // the link's AdjustOrg or AdjustDst flag is set.
                        if (link.Logical && link.Dst.Logical && (link.Org == link.Dst))
                        {
                            float dx = vertex.FlowNode.Location.X - oldLocation.X;
                            float dy = vertex.FlowNode.Location.Y - oldLocation.Y;
                            if (link.AdjustOrg)
                            {
                                link.Points[0] = new PointF(link.Points[0].X + dx, link.Points[0].Y + dy);
                            }
                            for (int i = 1; i < link.Points.Count - 1; i++)
                            {
                                link.Points[i] = new PointF(link.Points[i].X + dx, link.Points[i].Y + dy);
                            }
                            if (link.AdjustDst)
                            {
                                int last = link.Points.Count - 1;
                                link.Points[last] = new PointF(link.Points[last].X + dx, link.Points[last].Y + dy);
                            }
                        }
                    }
                }
            }
            foreach (Vertex vertex in this.vertices)
            {
                foreach (Segment segment in vertex.Bends)
                {
                    Link link = segment.FlowLink;
                    // Restores the link's own tag saved by AddSegment.
                    link.Tag = segment.Owner;
                    link.Line.Style = LineStyle.Polyline;
                    if (link.Points.Count > 2)
                    {
                        link.Points.Clear();
                    }
                    link.AdjustOrg = true;
                    link.AdjustDst = true;
                    // Gaps are already in origin-to-destination order from GetBounds. They map to
                    // pixels like node positions but without the half-node shift, because they are
                    // centre points, not corners.
                    for (int i = 0; i < segment.Gaps.Count; i++)
                    {
                        Point gap = (Point)segment.Gaps[i];
                        PointF point = new PointF(gap.X * this.gridSize.Width, gap.Y * this.gridSize.Height);
                        point.X += -bounds.Left;
                        point.Y += -bounds.Top;
                        point.X += this.marginSize.Width;
                        point.Y += this.marginSize.Height;
                        // The first gap is the origin node's centre and is moved onto the node's
                        // border on the side facing the second gap, which keeps the first leg
                        // vertical or horizontal. Example: if the next gap lies below it in the
                        // same column, Y becomes the node's bottom edge.
                        if (i == 0)
                        {
                            Point next = (Point)segment.Gaps[1];
                            RectangleF rect = link.Org.Rect;
                            if (gap.X == next.X)
                            {
                                point.Y = (next.Y > gap.Y) ? rect.Bottom : rect.Top;
                            }
                            if (gap.Y == next.Y)
                            {
                                point.X = (next.X > gap.X) ? rect.Right : rect.Left;
                            }
                            link.Points[0] = point;
                        }
                        else if (i == segment.Gaps.Count - 1)
                        {
                            // The last gap is handled like the first, snapped to the side of the
                            // destination node that faces the previous gap.
                            Point previous = (Point)segment.Gaps[segment.Gaps.Count - 2];
                            RectangleF rect = link.Dst.Rect;
                            if (gap.X == previous.X)
                            {
                                point.Y = (previous.Y > gap.Y) ? rect.Bottom : rect.Top;
                            }
                            if (gap.Y == previous.Y)
                            {
                                point.X = (previous.X > gap.X) ? rect.Right : rect.Left;
                            }
                            link.Points[link.Points.Count - 1] = point;
                        }
                        else
                        {
                            link.Points.Add(point);
                        }
                    }
                }
            }
            // Working state is cleared so the next Layout call starts from an empty graph; node
            // and link tags were restored above.
            for (int i = 0; i < this.componentCount; i++)
            {
                this.groups[i].Clear();
            }
            this.chain.Clear();
            this.vertices.Clear();
            this.currentComponent = null;
            addflow.EndUpdate();
        }

        private RectangleF GetBounds()
        {
            // Starts from the first vertex's rectangle; each vertex box is centred on its grid
            // point and sized like the node in ApplyLayout.
            RectangleF bounds = RectangleF.Empty;
            foreach (Vertex vertex in this.vertices)
            {
                RectangleF rect = new RectangleF(vertex.Position.X * this.gridSize.Width - this.nodeSize.Width / 2f, vertex.Position.Y * this.gridSize.Height - this.nodeSize.Height / 2f, this.nodeSize.Width + (vertex.Order - 1) * this.gridSize.Width, this.nodeSize.Height + (vertex.Level - 1) * this.gridSize.Height);
                if (bounds.IsEmpty)
                {
                    bounds = rect;
                }
                else
                {
                    bounds = RectangleF.Union(bounds, rect);
                }
            }
            foreach (Vertex vertex in this.vertices)
            {
                foreach (Segment segment in vertex.Bends)
                {
                    // Segment ends may have been swapped during ordering. Reversing here puts each
                    // gap list in its link's direction, which ApplyLayout relies on when snapping
                    // the first and last points.
                    if (segment.Source.FlowNode != segment.FlowLink.Org)
                    {
                        segment.Gaps.Reverse();
                    }
                    for (int i = 0; i < segment.Gaps.Count; i++)
                    {
                        Point gap = (Point)segment.Gaps[i];
                        PointF point = new PointF(gap.X * this.gridSize.Width, gap.Y * this.gridSize.Height);
                        // Gap points can only widen the bounds; a point left of the box moves the
                        // left edge and grows the width by the same amount, so the right edge
                        // stays put.
                        if (point.X < bounds.Left)
                        {
                            bounds.Width = bounds.Width + (bounds.Left - point.X);
                            bounds.X = point.X;
                        }
                        else if (point.X > bounds.Right)
                        {
                            bounds.Width = bounds.Width + (point.X - bounds.Right);
                        }
                        if (point.Y < bounds.Top)
                        {
                            bounds.Height = bounds.Height + (bounds.Top - point.Y);
                            bounds.Y = point.Y;
                        }
                        else if (point.Y > bounds.Bottom)
                        {
                            bounds.Height = bounds.Height + (point.Y - bounds.Bottom);
                        }
                    }
                }
            }
            return bounds;
        }

        private Vertex AddVertex(Node node)
        {
            // The node's own Tag is kept in the vertex and replaced by the vertex itself, so
            // BuildGraph can reach both endpoint vertices of a link through node.Tag.
            Vertex vertex = new Vertex();
            vertex.FlowNode = node;
            if (node != null)
            {
                vertex.Tag = node.Tag;
                node.Tag = vertex;
            }
            this.vertices.Add(vertex);
            return vertex;
        }

        private Segment AddSegment(Vertex source, Vertex target, Link link)
        {
            // Null ends, self-loops and a second link between the same two vertices, in either
            // direction, get no segment, and that link's Tag is left untouched.
            if ((source == null) || (target == null))
            {
                return null;
            }
            if (source == target)
            {
                return null;
            }
            if (this.FindSegment(source, target) != null)
            {
                return null;
            }
            Segment segment = new Segment();
            segment.Source = source;
            segment.Target = target;
            segment.FlowLink = link;
            if (link != null)
            {
                segment.Owner = link.Tag;
                link.Tag = segment;
            }
            // The same segment goes into both ends' Incoming lists, so Incoming holds every
            // incident segment whatever its direction, and from here on the graph is treated as
            // undirected.
            source.Incoming.Add(segment);
            target.Incoming.Add(segment);
            return segment;
        }

        /// <summary>
        /// Dummy vertices join only the current component, never the vertices list, and carry no
        /// node.
        /// </summary>
        private Vertex AddDummyVertex()
        {
            Vertex vertex = new Vertex();
            this.currentComponent.Add(vertex);
            return vertex;
        }

        /// <summary>
        /// Walks backwards because RemoveSegment removes entries from this same Incoming list.
        /// </summary>
        private void RemoveVertex(Vertex vertex)
        {
            for (int i = vertex.Incoming.Count - 1; i >= 0; i--)
            {
                this.RemoveSegment((Segment)vertex.Incoming[i]);
            }
            this.currentComponent.Remove(vertex);
        }

        private void RemoveSegment(Segment segment)
        {
            segment.Source.Incoming.Remove(segment);
            segment.Target.Incoming.Remove(segment);
        }

        private void ApplyOrientation()
        {
            // Extents of the whole drawing in grid units, after all components are placed: a
            // vertex reaches Level minus one rows and Order minus one columns past its position,
            // and gap points count too.
            int maxX = 0;
            int maxY = 0;
            foreach (Vertex vertex in this.vertices)
            {
                if ((vertex.Position.Y + vertex.Level - 1) > maxY)
                {
                    maxY = vertex.Position.Y + vertex.Level - 1;
                }
                if ((vertex.Position.X + vertex.Order - 1) > maxX)
                {
                    maxX = vertex.Position.X + vertex.Order - 1;
                }
                foreach (Segment segment in vertex.Bends)
                {
                    for (int i = 0; i < segment.Gaps.Count; i++)
                    {
                        Point point = (Point)segment.Gaps[i];
                        if (point.Y > maxY)
                        {
                            maxY = point.Y;
                        }
                        if (point.X > maxX)
                        {
                            maxX = point.X;
                        }
                    }
                }
            }
            foreach (Vertex vertex in this.vertices)
            {
                int swap = 0;
                // North keeps positions as computed. South mirrors both axes, and the Level term
                // keeps a tall vertex over the same rows. West and East turn the layout a quarter
                // turn each way, swapping X with Y and Order with Level, so a tall box becomes a
                // wide one. Example for South with maxX 5: column 2 becomes 3.
                switch (this.orientation)
                {
                    case Orientation.West:
                        swap = vertex.Position.X;
                        vertex.Position.X = vertex.Position.Y;
                        vertex.Position.Y = maxX - swap;
                        swap = vertex.Order;
                        vertex.Order = vertex.Level;
                        vertex.Level = swap;
                        break;
                    case Orientation.South:
                        vertex.Position.X = maxX - vertex.Position.X;
                        vertex.Position.Y = maxY - vertex.Position.Y - vertex.Level + 1;
                        break;
                    case Orientation.East:
                        swap = vertex.Position.X;
                        vertex.Position.X = maxY - vertex.Position.Y - vertex.Level + 1;
                        vertex.Position.Y = swap;
                        swap = vertex.Order;
                        vertex.Order = vertex.Level;
                        vertex.Level = swap;
                        break;
                    case Orientation.North:
                        break;
                }
                foreach (Segment segment in vertex.Bends)
                {
                    for (int i = 0; i < segment.Gaps.Count; i++)
                    {
                        // Point is a value type stored boxed in the list, so the changed copy has
                        // to be written back, as the last line of this loop does.
                        Point point = (Point)segment.Gaps[i];
                        switch (this.orientation)
                        {
                            case Orientation.West:
                                swap = point.X;
                                point.X = point.Y;
                                point.Y = maxX - swap;
                                break;
                            case Orientation.South:
                                point.X = maxX - point.X;
                                point.Y = maxY - point.Y;
                                break;
                            case Orientation.East:
                                swap = point.X;
                                point.X = maxY - point.Y;
                                point.Y = swap;
                                break;
                            case Orientation.North:
                                break;
                        }
                        segment.Gaps[i] = point;
                    }
                }
            }
        }

        private void FindComponents()
        {
            // A vertex whose Index is zero counts as unlabelled; labels start at 1, so component k
            // gets Index k.
            this.visitedCount = 0;
            this.componentCount = 0;
            // Each pass picks the first unlabelled vertex, starts a new component number and
            // labels everything reachable from it; the loop ends once every vertex is labelled.
            while (this.visitedCount < this.vertices.Count)
            {
                Vertex start = null;
                foreach (Vertex vertex in this.vertices)
                {
                    if (vertex.Index == 0)
                    {
                        this.componentCount++;
                        start = vertex;
                        break;
                    }
                }
                if (start != null)
                {
                    this.MarkComponent(start);
                }
            }
            this.GroupComponents();
        }

        /// <summary>
        /// Depth-first flood over incident segments in both directions, since Incoming holds every
        /// segment at the vertex.
        /// </summary>
        private void MarkComponent(Vertex vertex)
        {
            vertex.Index = this.componentCount;
            this.visitedCount++;
            foreach (Segment segment in vertex.Incoming)
            {
                Vertex other = (vertex == segment.Source) ? segment.Target : segment.Source;
                if (other.Index == 0)
                {
                    this.MarkComponent(other);
                }
            }
        }

        private void GroupComponents()
        {
            this.groups = new ArrayList[this.componentCount];
            for (int i = 0; i < this.componentCount; i++)
            {
                this.groups[i] = new ArrayList();
            }
            foreach (Vertex vertex in this.vertices)
            {
                // Component numbers start at 1, hence the minus one.
                this.groups[vertex.Index - 1].Add(vertex);
            }
        }

        /// <summary>
        /// Components are handled one after another in group order; each is ordered, placed, then
        /// shifted right of the previous one by NormalizeComponent.
        /// </summary>
        private void LayoutComponents()
        {
            this.offsetX = 0;
            this.FindComponents();
            for (int i = 0; i < this.componentCount; i++)
            {
                this.currentComponent = this.groups[i];
                this.OrderVertices();
                this.PlaceVertices();
                this.NormalizeComponent();
            }
        }

        private void OrderVertices()
        {
            // A lone vertex needs no ordering; PlaceVertices puts it at column 0.
            if (this.currentComponent.Count <= 1)
            {
                return;
            }
            // In a component of two or more vertices the first vertex has at least one incident
            // segment, because components are connected.
            Vertex first = (Vertex)this.currentComponent[0];
            Segment segment = (Segment)first.Incoming[0];
            this.BuildChain(segment);
            // If one chain does not reach every vertex, further chains are built from vertices not
            // yet marked IsDummy; BuildChain sets that mark on every chained vertex and
            // ResetTraversal never clears it. One root per chain is collected, a dummy vertex is
            // linked to all the roots, and a final chain from the first root through the dummy
            // orders the whole component.
            if (this.chain.Count < this.currentComponent.Count)
            {
                ArrayList roots = new ArrayList();
                Vertex completed = this.FindCompletedVertex();
                // A root is the first chained vertex whose neighbours all have a rank, with the
                // starting vertex as fallback.
                roots.Add((completed != null) ? completed : first);
                int placed = this.chain.Count;
                while (placed < this.currentComponent.Count)
                {
                    Vertex start = null;
                    foreach (Vertex vertex in this.currentComponent)
                    {
                        if (!vertex.IsDummy)
                        {
                            start = vertex;
                            break;
                        }
                    }
                    if (start != null)
                    {
                        segment = null;
                        foreach (Segment candidate in start.Incoming)
                        {
                            Vertex other = start.GetOpposite(candidate);
                            if (!other.IsDummy)
                            {
                                segment = candidate;
                                break;
                            }
                        }
                        if (segment != null)
                        {
                            this.BuildChain(segment);
                            placed = this.CountPlaced();
                            completed = this.FindCompletedVertex();
                            roots.Add((completed != null) ? completed : start);
                        }
                        else
                        {
                            // A vertex with no unchained neighbour becomes a one-vertex chain of
                            // its own and is counted as placed.
                            start.IsDummy = true;
                            start.Rank = 1;
                            placed++;
                            roots.Add(start);
                        }
                    }
                }
                // AddSegment ignores a repeated root, so each root gets at most one segment to the
                // dummy.
                Vertex dummy = this.AddDummyVertex();
                foreach (Vertex root in roots)
                {
                    this.AddSegment(root, dummy, null);
                }
                segment = this.FindSegment((Vertex)roots[0], dummy);
                this.BuildChain(segment);
                // The dummy only connects the chains; removing it also drops its segments from
                // each root's Incoming list.
                this.chain.Remove(dummy);
                this.RemoveVertex(dummy);
                dummy = null;
            }
            // Each segment is turned to run from its lower-ranked to its higher-ranked end. At
            // each vertex, segments it starts go into Bends and segments ending there go into
            // Outgoing. The component list is then rewritten in chain order, which PlaceVertices
            // follows.
            int index = 0;
            foreach (Vertex vertex in this.chain)
            {
                foreach (Segment item in vertex.Incoming)
                {
                    if (item.Source.Rank > item.Target.Rank)
                    {
                        item.SetEnds(item.Target, item.Source);
                    }
                    if (item.Source == vertex)
                    {
                        vertex.Bends.Add(item);
                    }
                    else
                    {
                        vertex.Outgoing.Add(item);
                    }
                }
                this.currentComponent[index] = vertex;
                index++;
            }
        }

        /// <summary>
        /// Counts vertices marked IsDummy, which in this ordering means already taken into some
        /// chain.
        /// </summary>
        private int CountPlaced()
        {
            int count = 0;
            foreach (Vertex vertex in this.currentComponent)
            {
                if (vertex.IsDummy)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the first chain vertex whose every neighbour has a nonzero Rank, meaning the
        /// neighbour is in the chain; returns null if no vertex qualifies.
        /// </summary>
        private Vertex FindCompletedVertex()
        {
            Vertex result = null;
            foreach (Vertex vertex in this.chain)
            {
                bool complete = true;
                foreach (Segment segment in vertex.Incoming)
                {
                    Vertex other = vertex.GetOpposite(segment);
                    if (other.Rank == 0)
                    {
                        complete = false;
                        break;
                    }
                }
                if (complete)
                {
                    result = vertex;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Columns first shift so that minColumn lands on 1. Example: minColumn -2 shifts
        /// everything by 3, so column -2 becomes 1 and column 0 becomes 3.
        /// </summary>
        private void NormalizeComponent()
        {
            int maxX = 0;
            foreach (Vertex vertex in this.currentComponent)
            {
                vertex.Position.X -= this.minColumn - 1;
                maxX = Math.Max(maxX, vertex.Position.X);
                foreach (Segment segment in vertex.Bends)
                {
                    for (int i = 0; i < segment.Gaps.Count; i++)
                    {
                        Point point = (Point)segment.Gaps[i];
                        point.X = point.X - (this.minColumn - 1);
                        segment.Gaps[i] = point;
                        maxX = Math.Max(maxX, point.X);
                    }
                }
            }
            // Rows are then flipped so the first placed vertex ends up at the bottom: a vertex
            // keeps its band of Level rows, and a gap at row -1 from the first segment lands one
            // row past maxY.
            int maxY = 0;
            foreach (Vertex vertex in this.currentComponent)
            {
                if ((vertex.Position.Y + vertex.Level - 1) > maxY)
                {
                    maxY = vertex.Position.Y + vertex.Level - 1;
                }
                foreach (Segment segment in vertex.Bends)
                {
                    for (int i = 0; i < segment.Gaps.Count; i++)
                    {
                        Point point = (Point)segment.Gaps[i];
                        if (point.Y > maxY)
                        {
                            maxY = point.Y;
                        }
                    }
                }
            }
            foreach (Vertex vertex in this.currentComponent)
            {
                vertex.Position.X += this.offsetX;
                vertex.Position.Y = maxY - vertex.Position.Y - vertex.Level + 1;
                foreach (Segment segment in vertex.Bends)
                {
                    for (int i = 0; i < segment.Gaps.Count; i++)
                    {
                        Point point = (Point)segment.Gaps[i];
                        point.X = point.X + this.offsetX;
                        point.Y = maxY - point.Y;
                        segment.Gaps[i] = point;
                    }
                }
            }
            // The next component starts one column past this one's rightmost column, which leaves
            // one empty column between neighbouring components.
            this.offsetX += 1 + maxX;
        }

        /// <summary>
        /// Vertices are placed in chain order, each on its own band of rows that starts where the
        /// previous vertex's Level ended. The first two are joined by a segment that detours
        /// through row -1, and each later vertex sits at the median column of the segments arriving
        /// from earlier vertices.
        /// </summary>
        private void PlaceVertices()
        {
            this.minColumn = 0;
            this.maxColumn = 0;
            int row = 0;
            Vertex first = (Vertex)this.currentComponent[0];
            this.PlaceVertex(first, 0, row);
            row += first.Level;
            if (this.currentComponent.Count <= 1)
            {
                return;
            }
            Vertex second = (Vertex)this.currentComponent[1];
            // The second vertex sits to the right of the first, at least at column 1, with room
            // for both vertices' side columns. Example: 3 and 2 Bends give column 3.
            int column = Math.Max(first.Bends.Count + second.Bends.Count - 2, 1);
            this.PlaceVertex(second, column, row);
            row += second.Level;
            Segment segment = this.FindSegment(first, second);
            // This segment takes column 0; its gaps go from the first vertex to row -1, along that
            // row to the second vertex's column, and into the second vertex. For that reason it is
            // skipped in the first vertex's own routing.
            segment.SortKey = 0;
            segment.Gaps.Add(first.Position);
            segment.Gaps.Add(new Point(first.Position.X, -1));
            segment.Gaps.Add(new Point(second.Position.X, -1));
            segment.Gaps.Add(second.Position);
            this.RouteFirstOutgoing(first, segment);
            this.RouteOutgoing(second);
            // Each later vertex needs at least one segment from an earlier vertex in Outgoing for
            // GetMedianColumn to read, and RouteIncoming must come after it because it relies on
            // the sort done there.
            for (int i = 2; i < this.currentComponent.Count; i++)
            {
                Vertex vertex = (Vertex)this.currentComponent[i];
                this.PlaceVertex(vertex, this.GetMedianColumn(vertex), row);
                row += vertex.Level;
                this.RouteIncoming(vertex);
                this.RouteOutgoing(vertex);
            }
        }

        private int GetMedianColumn(Vertex vertex)
        {
            // Outgoing is sorted with SegmentComparer and the lower median is taken: index 1 with
            // 3 entries and also with 4. Its SortKey is the column the segment was given when its
            // source was routed, and the vertex is placed in that column.
            vertex.Outgoing.Sort(new SegmentComparer());
            int median = (vertex.Outgoing.Count + 1) / 2;
            Segment segment = (Segment)vertex.Outgoing[median - 1];
            return segment.SortKey;
        }

        private void RouteIncoming(Vertex vertex)
        {
            // The median segment arrives straight along its own column, which is the vertex's
            // column. Each other segment turns into the vertex at row Y plus its distance from the
            // median minus one, so entries farther from the median in sorted order turn later.
            // Example: distance 2 turns at row Y + 1.
            int median = (vertex.Outgoing.Count + 1) / 2;
            for (int i = 0; i < vertex.Outgoing.Count; i++)
            {
                Segment segment = (Segment)vertex.Outgoing[i];
                int distance = Math.Abs(median - 1 - i);
                if (distance == 0)
                {
                    segment.Gaps.Add(vertex.Position);
                }
                else
                {
                    segment.Gaps.Add(new Point(segment.SortKey, vertex.Position.Y + distance - 1));
                    segment.Gaps.Add(new Point(vertex.Position.X, vertex.Position.Y + distance - 1));
                }
            }
        }

        /// <summary>
        /// Works like RouteOutgoing but skips the segment to the second vertex, which is already
        /// routed, without using up an index, and takes the middle among the remaining Bends.
        /// Example: 4 Bends including the skipped one give middle 1, so the three others get a new
        /// left column, the vertex's own column and a new right column.
        /// </summary>
        private void RouteFirstOutgoing(Vertex vertex, Segment skip)
        {
            int middle = (vertex.Bends.Count - 1) / 2;
            int index = 0;
            foreach (Segment segment in vertex.Bends)
            {
                if (segment != skip)
                {
                    int distance = Math.Abs(middle - index);
                    if (distance == 0)
                    {
                        segment.Gaps.Add(vertex.Position);
                        this.SetColumn(segment, vertex.Position.X);
                    }
                    else
                    {
                        if (index < middle)
                        {
                            this.SetColumn(segment, this.minColumn - 1);
                        }
                        else
                        {
                            this.SetColumn(segment, this.maxColumn + 1);
                        }
                        segment.Gaps.Add(new Point(vertex.Position.X, vertex.Position.Y + vertex.Level - distance));
                        segment.Gaps.Add(new Point(segment.SortKey, vertex.Position.Y + vertex.Level - distance));
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Segments leaving the vertex spread around the one at index Bends.Count / 2, which leaves
        /// straight along the vertex's own column. Earlier ones each claim a fresh column left of
        /// all columns used so far, later ones a fresh column to the right, and each turns sideways
        /// at row Y + Level - distance. Example: 3 Bends, Y 4, Level 2: indices 0 and 2 turn at row
        /// 5, and index 1 goes straight.
        /// </summary>
        private void RouteOutgoing(Vertex vertex)
        {
            int middle = vertex.Bends.Count / 2;
            int index = 0;
            foreach (Segment segment in vertex.Bends)
            {
                int distance = Math.Abs(middle - index);
                if (distance == 0)
                {
                    segment.Gaps.Add(vertex.Position);
                    this.SetColumn(segment, vertex.Position.X);
                }
                else
                {
                    if (index < middle)
                    {
                        this.SetColumn(segment, this.minColumn - 1);
                    }
                    else
                    {
                        this.SetColumn(segment, this.maxColumn + 1);
                    }
                    segment.Gaps.Add(new Point(vertex.Position.X, vertex.Position.Y + vertex.Level - distance));
                    segment.Gaps.Add(new Point(segment.SortKey, vertex.Position.Y + vertex.Level - distance));
                }
                index++;
            }
        }

        /// <summary>
        /// Records the segment's column and widens the component's column range, so the next left
        /// or right side column lies one beyond it.
        /// </summary>
        private void SetColumn(Segment segment, int column)
        {
            segment.SortKey = column;
            if (column < this.minColumn)
            {
                this.minColumn = column;
            }
            if (column > this.maxColumn)
            {
                this.maxColumn = column;
            }
        }

        /// <summary>
        /// Level is the number of rows the vertex occupies and grows with its segment count, giving
        /// room for side turns: 5 segments give 2, 6 give 3, 8 give 4. A vertex with exactly 4
        /// segments gets 2 only if it is the last in the component. Order, the width in columns, is
        /// 1 here.
        /// </summary>
        private void PlaceVertex(Vertex vertex, int x, int y)
        {
            vertex.Position.X = x;
            vertex.Position.Y = y;
            int level = 1;
            int count = vertex.Incoming.Count;
            if (count > 4)
            {
                level += (count - 2) / 2;
            }
            else if ((count == 4) && (vertex == (Vertex)this.currentComponent[this.currentComponent.Count - 1]))
            {
                level++;
            }
            vertex.Level = level;
            vertex.Order = 1;
        }

        /// <summary>
        /// The walk starts from the segment's target, with the source already visited and the
        /// segment marked so it is not walked again. The chain starts as source then target and
        /// grows through InsertPath. Each vertex that ends up in the chain gets its 1-based
        /// position as Rank and is flagged IsDummy.
        /// </summary>
        private ArrayList BuildChain(Segment segment)
        {
            this.ResetTraversal();
            Vertex source = segment.Source;
            Vertex target = segment.Target;
            segment.IsReversed = true;
            source.Visited = true;
            source.Parent = target;
            source.ActiveSegment = segment;
            this.chain.Clear();
            this.chain.Add(source);
            this.chain.Add(target);
            this.Traverse(target);
            for (int i = 0; i < this.chain.Count; i++)
            {
                Vertex vertex = (Vertex)this.chain[i];
                vertex.Rank = i + 1;
                vertex.IsDummy = true;
            }
            return this.chain;
        }

        /// <summary>
        /// Each unwalked segment is oriented away from the current vertex, and Parent is set to the
        /// neighbour reached. A neighbour that was already visited closes a cycle: the cycle is
        /// recorded on the segment, and if that neighbour's Parent is in the chain, the cycles
        /// recorded against their shared segment are spliced into the chain.
        /// </summary>
        private void Traverse(Vertex vertex)
        {
            vertex.Visited = true;
            foreach (Segment segment in vertex.Incoming)
            {
                if (!segment.IsReversed)
                {
                    segment.IsReversed = true;
                    Vertex next = vertex.GetOpposite(segment);
                    segment.SetEnds(vertex, next);
                    vertex.ActiveSegment = segment;
                    vertex.Parent = next;
                    if (!next.Visited)
                    {
                        this.Traverse(next);
                    }
                    else
                    {
                        Vertex ancestor = next.Parent;
                        this.RecordCycle(vertex, next, ancestor, segment);
                        if (this.chain.Contains(ancestor))
                        {
                            this.InsertPath(next, ancestor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each cycle recorded on the segment between the two vertices, the cycle's vertices
        /// from the last one already in the chain up to the given vertex are inserted beside that
        /// chain vertex. They go before it when the given vertex precedes previous in the chain,
        /// and after it otherwise. Each newly inserted step is then processed the same way, and
        /// clearing Crossings keeps a segment from being spliced twice.
        /// </summary>
        private void InsertPath(Vertex vertex, Vertex previous)
        {
            Segment segment = this.FindSegment(vertex, previous);
            foreach (Segment crossing in segment.Crossings)
            {
                Vertex source = crossing.Source;
                Segment back = this.FindSegment(source, vertex);
                Vertex anchor = this.FindLastInChain(back);
                ArrayList path = this.GetPath(anchor, vertex, back);
                if (this.chain.IndexOf(vertex) < this.chain.IndexOf(previous))
                {
                    path.Reverse();
                    int index = this.chain.IndexOf(anchor);
                    for (int i = 1; i < path.Count - 1; i++)
                    {
                        this.chain.Insert(index + i - 1, path[i]);
                    }
                    path.Reverse();
                }
                else
                {
                    int index = this.chain.IndexOf(anchor);
                    for (int i = 1; i < path.Count - 1; i++)
                    {
                        this.chain.Insert(index + i, path[i]);
                    }
                }
                // Recursion covers the consecutive pairs of the path except the last one, which
                // ends at the vertex already being handled.
                for (int i = 0; i < path.Count - 2; i++)
                {
                    this.InsertPath((Vertex)path[i], (Vertex)path[i + 1]);
                }
            }
            segment.Crossings.Clear();
        }

        /// <summary>
        /// Stores the cycle on the closing segment as next, then ancestor and its Parent links up
        /// to vertex, and files the segment as a crossing of next's active segment, which is where
        /// InsertPath finds it.
        /// </summary>
        private void RecordCycle(Vertex vertex, Vertex next, Vertex ancestor, Segment segment)
        {
            segment.Points.Add(next);
            Vertex current = ancestor;
            while (true)
            {
                segment.Points.Add(current);
                if (current == vertex)
                {
                    break;
                }
                current = current.Parent;
            }
            next.ActiveSegment.Crossings.Add(segment);
        }

        /// <summary>
        /// Direction-blind lookup in the first vertex's Incoming list; returns null when the two
        /// vertices are not joined.
        /// </summary>
        private Segment FindSegment(Vertex first, Vertex second)
        {
            foreach (Segment segment in first.Incoming)
            {
                if (((segment.Source == first) && (segment.Target == second)) || ((segment.Source == second) && (segment.Target == first)))
                {
                    return segment;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the last recorded cycle vertex that is already in the chain, or null if there is
        /// none.
        /// </summary>
        private Vertex FindLastInChain(Segment segment)
        {
            Vertex result = null;
            foreach (Vertex vertex in segment.Points)
            {
                if (this.chain.Contains(vertex))
                {
                    result = vertex;
                }
            }
            return result;
        }

        /// <summary>
        /// Cycle vertices from start to the end of the record, with end appended after them.
        /// </summary>
        private ArrayList GetPath(Vertex start, Vertex end, Segment segment)
        {
            ArrayList path = new ArrayList();
            for (int i = segment.Points.IndexOf(start); i < segment.Points.Count; i++)
            {
                path.Add(segment.Points[i]);
            }
            path.Add(end);
            return path;
        }

        /// <summary>
        /// Clears walk state for the current component only; IsDummy is not reset, and
        /// OrderVertices relies on that to count vertices chained in earlier walks.
        /// </summary>
        private void ResetTraversal()
        {
            foreach (Vertex vertex in this.currentComponent)
            {
                vertex.Visited = false;
                vertex.Rank = 0;
                vertex.Parent = null;
                vertex.ActiveSegment = null;
                foreach (Segment segment in vertex.Incoming)
                {
                    segment.IsReversed = false;
                    segment.Crossings.Clear();
                    segment.Points.Clear();
                }
            }
        }
    }
}
