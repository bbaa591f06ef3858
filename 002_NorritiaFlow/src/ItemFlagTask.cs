#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;

#endregion

namespace Norritia.Flow
{
    internal class ItemFlagTask : Task
    {
        private bool oldValue;

        private ItemFlagTask()
        {
        }  // empeche instanciation par defaut

        internal ItemFlagTask(Item item, Action code)
        {
            // element modifie
            this.item = item;
            // drapeau modifie
            this.code = code;
            switch (this.code)
            {
                case Action.Logical:
                    // ancienne valeur stockée
                    oldValue = this.Item.logical;
                    break;
                case Action.OwnerDraw:
                    oldValue = this.Item.ownerDraw;
                    break;
                case Action.Selectable:
                    oldValue = this.Item.selectable;
                    break;
                case Action.Hidden:
                    oldValue = this.Item.hidden;
                    break;
                case Action.HighlightChildren:
                    oldValue = this.Item.highlightChildren;
                    break;
                case Action.RemoveChildren:
                    oldValue = this.Item.removeChildren;
                    break;
            }
        }

        public override void Redo()
        {
            // identique (bi-directionnel)
            Undo();
        }

        public override void Undo()
        {
            bool tmp;
            switch (code)
            {
                case Action.Logical:
                    tmp = this.Item.logical;
                    this.Item.logical = oldValue;
                    break;
                case Action.OwnerDraw:
                    tmp = this.Item.ownerDraw;
                    this.Item.ownerDraw = oldValue;
                    break;
                case Action.Selectable:
                    tmp = this.Item.selectable;
                    item.SetSelectableInt(oldValue);
                    break;
                case Action.Hidden:
                    tmp = this.Item.hidden;
                    this.Item.hidden = oldValue;
                    // necessaire apres modification de la visibilite
                    item.InvalidateItem();
                    break;
                case Action.HighlightChildren:
                    tmp = this.Item.highlightChildren;
                    this.Item.highlightChildren = oldValue;
                    item.InvalidateItem();
                    break;
                case Action.RemoveChildren:
                    tmp = this.Item.removeChildren;
                    this.Item.removeChildren = oldValue;
                    break;
                default:
                    tmp = false;
                    break;
            }
            oldValue = tmp;
        }
    }
}
