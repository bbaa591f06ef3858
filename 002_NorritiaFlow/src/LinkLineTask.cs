#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;
using System.Drawing;

#endregion

namespace Norritia.Flow
{
    internal class LinkLineTask : Task
    {
        private Line oldLine;
        private PointF[] oldAptf;

        private LinkLineTask()
        {
        }  // empeche instanciation par defaut

        internal LinkLineTask(Link link)
        {
            code = Action.Line;
            // element modifie
            item = link;
            // oldLine
            oldLine =(Line) link.line.Clone();
            // oldAptf
            oldAptf = new PointF[link.aptf.Length];
            link.aptf.CopyTo(oldAptf, 0);
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            Link link = item as Link;
            Line tmpLine = (Line)link.line.Clone();
            PointF[] tmpAptf = new PointF[link.aptf.Length];
            link.aptf.CopyTo(tmpAptf, 0);
            link.SetLineInt(oldLine);
            // On modifie les points seulement si cela est autorise.
            if (link.line.NewPointsAllowed)
            {
                link.aptf = oldAptf;
            }
            link.Invalidate(true);
            oldAptf = tmpAptf;
            oldLine = tmpLine;
        }
    }
}
