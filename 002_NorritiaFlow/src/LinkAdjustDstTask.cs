#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;
using System.Drawing;

#endregion

namespace Norritia.Flow
{
    internal class LinkAdjustDstTask : Task
    {
        private PointF pt;
        private bool oldValue;

        private LinkAdjustDstTask()
        {
        }  // empeche instanciation par defaut

        internal LinkAdjustDstTask(Link link)
        {
            code = Action.AdjustDst;
            // element modifie
            item = link;
            // oldValue de la liasion
            oldValue = link.adjustDst;
            // coordonnée du PointF
            int lngth = link.aptf.Length;
            pt = new PointF(link.aptf[lngth - 1].X, link.aptf[lngth - 1].Y);
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            Link link = item as Link;
            int lngth = link.aptf.Length;
            bool tmp = link.adjustDst;
            PointF tmpPt = new PointF(link.aptf[lngth - 1].X, link.aptf[lngth - 1].Y);
            link.adjustDst = oldValue;
            link.aptf[lngth - 1] = pt;
            link.OnAdjustChanged();
            oldValue = tmp;
            pt = tmpPt;
        }
    }
}
