/*
 * Declares the data the layout works on. NodeLabel holds a position and size with an optional
 * LinkPath, which its nested Formatter turns into text. LayoutNode and LayoutLink form the graph;
 * nodes keep growable lists of incoming and outgoing links, and links carry their route and
 * points.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using Norritia.Flow;

namespace App.Resources
{

    internal partial class NodeLabel
    {
        /// <summary>
        /// Null after construction until a path is assigned.
        /// </summary>
        internal LinkPath Path;
        internal float Left, Top;
        internal SizeF Size = SizeF.Empty;

        /// <summary>
        /// face is the label's size.
        /// </summary>
        internal NodeLabel(float x, float y, SizeF face)
        {
            Left = x;
            Top = y;
            Size = face;
            this.Path = null;
        }

        public override string ToString()
        {
            Formatter builder = new Formatter();
            // Passes Path to the Formatter even when it is still null.
            return builder.Format(this.Path);
        }

        private class Grouping
        {
            /// <summary>
            /// Stays zero, with groups left null, until something fills them.
            /// </summary>
            private int count = 0;

            private Group[] groups = null;

            internal Grouping()
            { }

            internal class NameComparer : IComparer
            {
                /// <summary>
                /// Casts both values to string, so a non-string throws InvalidCastException and a
                /// null o1 throws NullReferenceException; CompareTo uses culture-sensitive
                /// ordering.
                /// </summary>
                public int Compare(object o1, object o2)
                {
                    string at = (string)o1;
                    string bt = (string)o2;
                    return at.CompareTo(bt);
                }
            }

            internal class Group
            {
                internal ArrayList Items = new ArrayList();
            }
        }

        private partial class Formatter
        {
            private string text = null;
        }
    }
}
namespace App.Resources
{

    internal class LayoutNode
    {

        /// <summary>
        /// Growable lists; the Inbound and Outbound arrays are separate fields that this code never
        /// fills from them.
        /// </summary>
        internal ArrayList InboundList = new ArrayList(), OutboundList = new ArrayList();

        internal LayoutLink[] Inbound, Outbound;

        internal Node Node = null;
        internal object Tag = null;
        internal bool IsMarked = false;

        internal int Column, Row;

        internal PointF Position = PointF.Empty;
        internal SizeF NodeSize = SizeF.Empty;

        internal bool IsSelected = false;

        internal LayoutNode()
        { }

        /// <summary>
        /// A vertex with one inbound and one outbound link lies in series between its two
        /// neighbours, so the reduction may remove it.
        /// </summary>
        internal bool ej()
        {
            // Reads the list counts, not the arrays.
            return InboundList.Count == 1 && OutboundList.Count == 1;
        }

        public override string ToString()
        {
            // Throws if Node was never set.
            return Node.Text;
        }
    }
}
namespace App.Resources
{

    internal class LayoutLink
    {

        internal Link Link;

        internal LayoutNode Source, Target;

        internal bool IsHidden;

        /// <summary>
        /// Null until a route is assigned.
        /// </summary>
        internal LinkPath Route = null;

        internal ArrayList Points = new ArrayList();

        internal LayoutLink()
        { }

        public override string ToString()
        {
            // Needs both Source and Target, along with their Node fields, to be set.
            return "Link from " + ((Node)this.Source.Node).Text + " to " + ((Node)this.Target.Node).Text + " ";
        }
    }
}
