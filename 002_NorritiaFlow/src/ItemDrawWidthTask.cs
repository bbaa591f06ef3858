#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;

#endregion

namespace Norritia.Flow
{
    internal class ItemDrawWidthTask : Task
    {
        private int oldValue;

        private ItemDrawWidthTask()
        {
        }  // empeche instanciation par defaut

        internal ItemDrawWidthTask(Item item)
        {
            code = Action.DrawWidth;
            // element modifie
            this.item = item;
            // ancienne valeur stockée
            oldValue = this.Item.drawWidth;
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            int tmp = this.Item.drawWidth;
            item.SetDrawWidthInt(oldValue);
            oldValue = tmp;
        }
    }
}
