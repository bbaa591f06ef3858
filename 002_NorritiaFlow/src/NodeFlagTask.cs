#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;

#endregion

namespace Norritia.Flow
{
    internal class NodeFlagTask : Task
    {
        private bool oldValue;

        private NodeFlagTask()
        {
        }  // empeche instanciation par defaut

        internal NodeFlagTask(Node node, Action code)
        {
            // element modifie
            item = node;
            // drapeau modifie
            this.code = code;
            switch (this.code)
            {
                case Action.LabelEdit:
                    // ancienne valeur stockée
                    oldValue = node.labelEdit;
                    break;
                case Action.Transparent:
                    oldValue = node.transparent;
                    break;
                case Action.Gradient:
                    oldValue = node.gradient;
                    break;
                case Action.XMoveable:
                    oldValue = node.xMoveable;
                    break;
                case Action.YMoveable:
                    oldValue = node.yMoveable;
                    break;
                case Action.XSizeable:
                    oldValue = node.xSizeable;
                    break;
                case Action.YSizeable:
                    oldValue = node.ySizeable;
                    break;
                case Action.InLinkable:
                    oldValue = node.InLinkable;
                    break;
                case Action.OutLinkable:
                    oldValue = node.OutLinkable;
                    break;
                case Action.HighlightChildren:
                    oldValue = node.HighlightChildren;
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
            bool tmp = false;
            Node node = item as Node;
            // restitue anciennes valeurs
            switch (code)
            {
                case Action.LabelEdit:
                    tmp = node.labelEdit;
                    node.labelEdit = oldValue;
                    break;
                case Action.Transparent:
                    tmp = node.transparent;
                    node.transparent = oldValue;
                    node.InvalidateItem();
                    break;
                case Action.Gradient:
                    tmp = node.gradient;
                    node.gradient = oldValue;
                    node.InvalidateItem();
                    break;
                case Action.XMoveable:
                    tmp = node.xMoveable;
                    node.xMoveable = oldValue;
                    break;
                case Action.YMoveable:
                    tmp = node.yMoveable;
                    node.yMoveable = oldValue;
                    break;
                case Action.XSizeable:
                    tmp = node.xSizeable;
                    node.xSizeable = oldValue;
                    // necessaire pour reafficher ou supprimer les poignées
                    node.InvalidateHandles();
                    break;
                case Action.YSizeable:
                    tmp = node.ySizeable;
                    node.ySizeable = oldValue;
                    // necessaire pour reafficher ou supprimer les poignées
                    node.InvalidateHandles();
                    break;
                case Action.InLinkable:
                    tmp = node.InLinkable;
                    node.InLinkable = oldValue;
                    break;
                case Action.OutLinkable:
                    tmp = node.OutLinkable;
                    node.OutLinkable = oldValue;
                    break;
                case Action.HighlightChildren:
                    tmp = node.HighlightChildren;
                    node.HighlightChildren = oldValue;
                    node.InvalidateItem();
                    break;
                default:
                    tmp = false;
                    break;
            }
            oldValue = tmp;
        }
    }
}
