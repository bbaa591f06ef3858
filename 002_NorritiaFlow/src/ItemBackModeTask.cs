#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;

#endregion

namespace Norritia.Flow
{
    internal class ItemBackModeTask : Task
    {
        private BackMode oldBackMode;

        private ItemBackModeTask()
        {
        }  // empeche instanciation par defaut

        internal ItemBackModeTask(Item item)
        {
            code = Action.BackMode;
            // element modifie
            this.item = item;
            // ancienne valeur stockée
            oldBackMode = this.Item.backMode;
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            BackMode tmp = this.Item.backMode;
            this.Item.backMode = oldBackMode;
            // necessaire apres modification de transparence
            this.Item.InvalidateItem();
            oldBackMode = tmp;
        }
    }
}
