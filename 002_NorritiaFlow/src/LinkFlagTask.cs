#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;

#endregion

namespace Norritia.Flow
{
    internal class LinkFlagTask : Task
    {
        private bool oldValue;

        private LinkFlagTask()
        {
        }  // empeche instanciation par defaut

        internal LinkFlagTask(Link link, Action code)
        {
            // element modifie
            item = link;
            // drapeau modifie
            this.code = code;
            switch (this.code)
            {
                case Action.Stretchable:
                    // ancienne valeur stockée
                    oldValue = link.stretchable;
                    break;
                case Action.OrientedText:
                    oldValue = link.orientedText;
                    break;
                case Action.Rigid:
                    oldValue = link.rigid;
                    break;
                case Action.HighlightChildren:
                    oldValue = link.HighlightChildren;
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
            Link link = item as Link;
            // restitue anciennes valeurs
            switch (code)
            {
                case Action.Stretchable:
                    tmp = link.stretchable;
                    link.stretchable = oldValue;
                    break;
                case Action.OrientedText:
                    tmp = link.orientedText;
                    link.SetOrientedTextInt(oldValue);
                    break;
                case Action.Rigid:
                    tmp = link.rigid;
                    link.rigid = oldValue;
                    break;
                case Action.HighlightChildren:
                    tmp = link.HighlightChildren;
                    link.HighlightChildren = oldValue;
                    link.InvalidateItem();
                    break;
                default:
                    tmp = false;
                    break;
            }
            oldValue = tmp;
        }
    }
}
