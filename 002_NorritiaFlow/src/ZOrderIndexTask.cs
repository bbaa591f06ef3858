#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;

#endregion

namespace Norritia.Flow
{
    internal class ZOrderIndexTask : Task
    {
        private int oldIdx;

        private ZOrderIndexTask()
        {
        }  // empeche instanciation par defaut

        internal ZOrderIndexTask(Item item)
        {
            // action = modification du ZOrderIndex
            code = Action.ZOrder;
            // element modifie
            this.item = item;
            // ancienne valeur stockee
            oldIdx = this.Item.GetZOrder();
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            int tmp = item.GetZOrder();
            item.SetZOrderInt(oldIdx);
            oldIdx = tmp;
        }
    }
}
