#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;
using System.Drawing;

#endregion

namespace Norritia.Flow
{
    internal class NodeTextMarginTask : Task
    {
        private Size oldValue;

        private NodeTextMarginTask()
        {
        }  // empeche instanciation par defaut

        internal NodeTextMarginTask(Node node)
        {
            code = Action.TextMargin;
            // element modifie
            item = node;
            // ancienne valeur stockée
            oldValue = node.textMargin;
        }

        public override void Redo()
        {
            Undo();
        }

        public override void Undo()
        {
            Node node = item as Node;
            Size tmp = node.textMargin;
            node.SetTextMarginInt(oldValue);
            oldValue = tmp;
        }
    }
}
