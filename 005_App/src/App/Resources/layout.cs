using System;
using System.Collections;
using System.Drawing;

namespace App.Resources
{

    /// <summary>
    /// The series parallel decomposition of one series: Left holds the layer distance, Top the
    /// vertex distance and Size the vertex size. Each path is a link (Low), a series of two paths
    /// (Medium) or paths in parallel (High); Path is the last path made, which is the whole graph
    /// once the reduction has ended.
    /// </summary>
    internal partial class NodeLabel
    {
        /// <summary>
        /// Makes the path of a single link.
        /// </summary>
        internal LinkPath de(LayoutLink link)
        {
            LinkPath path = new LinkPath(this, Level.Low, link);
            link.Route = path;
            Path = path;
            return path;
        }

        /// <summary>
        /// Series: the new link stands for prev then next, which meet at the removed vertex.
        /// </summary>
        internal LinkPath df(LayoutLink prev, LayoutLink next, LayoutLink link)
        {
            LinkPath path = new LinkPath(this, Level.Medium, link);
            path.Append(prev.Route);
            path.Append(next.Route);
            link.Route = path;
            Path = path;
            return path;
        }

        /// <summary>
        /// Parallel: prev then next run beside the existing link, so their series joins the
        /// link's path, which becomes a parallel path if it is not one yet.
        /// </summary>
        internal void dg(LayoutLink prev, LayoutLink next, LayoutLink link)
        {
            LinkPath path = link.Route;
            if (path.Style != Level.High)
            {
                path = new LinkPath(this, Level.High, link);
                path.Append(link.Route);
            }
            path.Append(df(prev, next, link));
            link.Route = path;
            Path = path;
        }

        /// <summary>
        /// Places the vertices: the source on layer 0 and each other vertex on the layer that the
        /// longest path from the source gives it, layers Left apart; parallel paths side by side,
        /// one column of width Top for each link. Every link gets two route points in its column, leaving the bottom of its
        /// source and entering the top of its target; every vertex is as wide as its columns, as
        /// a visibility drawing needs.
        /// </summary>
        internal void dh()
        {
            // A lone vertex makes no path: there is nothing to place.
            if (Path == null)
                return;
            Path.Measure();
            Path.Bounds.Location = PointF.Empty;
            Path.Center(Path.Source, 0);
            Path.Center(Path.Target, Path.Bounds.Height);
            Path.Place();
        }

        private partial class Formatter
        {
            /// <summary>
            /// Writes a link as "source>target", a series as S(..) and a parallel path as P(..);
            /// a path not yet assigned gives the empty string.
            /// </summary>
            internal string Format(LinkPath path)
            {
                if (path == null)
                    return String.Empty;
                if (path.Style == Level.Low)
                    return path.Source + ">" + path.Target;

                text = path.Style == Level.Medium ? "S(" : "P(";
                for (int i = 0; i < path.Bends.Count; i++)
                    text += (i > 0 ? "," : "") + new Formatter().Format((LinkPath)path.Bends[i]);
                return text + ")";
            }
        }
    }

    internal partial class LinkPath
    {
        /// <summary>
        /// The path's link leaves its source: it is in the source's outbound list.
        /// </summary>
        internal bool IsInbound()
        {
            return Source != Target && Source.OutboundList.Contains(Link);
        }

        /// <summary>
        /// The path's link arrives into its target: it is in the target's inbound list.
        /// </summary>
        internal bool IsOutbound()
        {
            return Source != Target && Target.InboundList.Contains(Link);
        }

        internal void Append(LinkPath path)
        {
            path.Parent = this;
            Bends.Add(path);
        }

        /// <summary>
        /// Sets the size of Bounds: a link is one column wide and one layer high; a series is as
        /// wide as its widest part and as high as its parts together; parallel paths the other
        /// way round.
        /// </summary>
        internal void Measure()
        {
            if (Style == Level.Low)
            {
                Bounds.Size = new SizeF(owner.Top, owner.Left);
                return;
            }
            Bounds.Size = SizeF.Empty;
            foreach (LinkPath path in Bends)
            {
                path.Measure();
                if (Style == Level.Medium)
                    Bounds.Size = new SizeF(Math.Max(Bounds.Width, path.Bounds.Width),
                        Bounds.Height + path.Bounds.Height);
                else
                    Bounds.Size = new SizeF(Bounds.Width + path.Bounds.Width,
                        Math.Max(Bounds.Height, path.Bounds.Height));
            }
        }

        /// <summary>
        /// Centers a vertex of this path at the given height, as wide as the columns it spans.
        /// </summary>
        internal void Center(LayoutNode node, float y)
        {
            node.Position = new PointF(Bounds.X + Bounds.Width / 2, y);
            node.NodeSize = new SizeF(Bounds.Width - owner.Top + owner.Size.Width, owner.Size.Height);
        }

        /// <summary>
        /// Bounds.Location must be set, and so must the positions of Source and Target. A series
        /// centers its parts one below the other and places the vertex where they meet; parallel
        /// paths go side by side from the left.
        /// </summary>
        internal void Place()
        {
            float x = Bounds.X, y = Bounds.Y;
            foreach (LinkPath path in Bends)
            {
                if (Style == Level.Medium)
                {
                    path.Bounds.Location = new PointF(Bounds.X + (Bounds.Width - path.Bounds.Width) / 2, y);
                    y += path.Bounds.Height;
                    if (path.Target != Target)
                        Center(path.Target, y);
                }
                else
                {
                    path.Bounds.Location = new PointF(x, Bounds.Y);
                    x += path.Bounds.Width;
                }
                path.Place();
            }

            if (Style == Level.Low)
            {
                x = Bounds.X + Bounds.Width / 2;
                Link.Points.Add(new PointF(x, Source.Position.Y + owner.Size.Height / 2));
                Link.Points.Add(new PointF(x, Target.Position.Y - owner.Size.Height / 2));
            }
        }
    }
}
