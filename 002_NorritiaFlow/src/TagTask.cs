#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;

#endregion

namespace Norritia.Flow
{
    internal class TagTask : Task
    {
        private object oldValue;

        private TagTask()
        {
        }  // empeche instanciation par defaut

        internal TagTask(Item item)
        {
            // action = modification de tag
            code = Action.Tag;
            // element modifie
            this.item = item;
            // ancienne valeur stockée
            oldValue = this.Item.tag;
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            object tmp = this.Item.tag;
            this.Item.tag = oldValue;
            oldValue = tmp;
        }
    }
}
