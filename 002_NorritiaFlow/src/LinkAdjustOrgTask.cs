#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;
using System.Drawing;

#endregion

namespace Norritia.Flow
{
    internal class LinkAdjustOrgTask : Task
    {
        private PointF pt;
        private bool oldValue;

        private LinkAdjustOrgTask()
        {
        }  // empeche instanciation par defaut

        internal LinkAdjustOrgTask(Link link)
        {
            code = Action.AdjustOrg;
            // element modifie
            item = link;
            // oldValue de la liasion
            oldValue = link.adjustOrg;
            // coordonnée du PointF
            pt =  new PointF(link.aptf[0].X, link.aptf[0].Y);
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            Link link = item as Link;
            bool tmp = link.adjustOrg;
            PointF tmpPt = new PointF(link.aptf[0].X, link.aptf[0].Y);
            link.adjustOrg = oldValue;
            link.aptf[0] = pt;
            link.OnAdjustChanged();
            oldValue = tmp;
            pt = tmpPt;
        }
    }
}
