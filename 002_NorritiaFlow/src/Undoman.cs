#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif


using System;
using System.Collections;

#endregion

namespace Norritia.Flow
{
    internal class Undoman
    {
        private Undoman()
        {
        }

        internal Undoman(AddFlow af)
        {
            this.af = af;
        }

        internal bool CanUndoRedo
        {
            set
            {
                canUndoRedo = value;
                if (!canUndoRedo) Clear();
            }
            get
            {
                return canUndoRedo;
            }
        }

        internal bool SkipUndo
        {
            set
            {
                skipUndo = value;
            }
            get
            {
                return skipUndo;
            }
        }

        internal int UndoSize
        {
            set
            {
                undoSize = value;
            }
            get
            {
                return undoSize;
            }
        }

        internal Action UndoCode
        {
            get
            {
                if (CanUndo())
                    return ((Task)(aTask[index])).GetCode();
                else
                    return Action.None;
            }
        }

        internal Action RedoCode
        {
            get
            {
                if (CanRedo())
                    return ((Task)(aTask[index + 1])).GetCode();
                else
                    return Action.None;
            }
        }

        internal Item UndoItem
        {
            get
            {
                if (CanUndo())
                    return ((Task)(aTask[index])).Item;
                else
                    return null;
            }
        }

        internal Item RedoItem
        {
            get
            {
                if (CanRedo())
                    return ((Task)(aTask[index + 1])).Item;
                else
                    return null;
            }
        }

        internal bool CanUndo()
        {
            if (!canUndoRedo) return false;
            return index >= 0;
        }

        internal bool CanRedo()
        {
            if (!canUndoRedo) return false;
            return index < aTask.Count - 1;
        }

        internal void Undo()
        {
            if (!canUndoRedo) return;
            if (CanUndo())
            {
                Task task = (Task)(aTask[index]);
                index--;
                task.Undo();
                af.IncrementChangedFlag(-1);
                int saveGroupIndex = task.GetGroupIndex();
                while (CanUndo())
                {
                    Task utask = (Task)(aTask[index]);
                    // sort de la boucle a partir du premier element qui n'est pas dans le groupe
                    if (utask.GetGroupIndex() != saveGroupIndex) break;
                    index--;
                    utask.Undo();
                }
            }
        }

        internal void Redo()
        {
            if (!canUndoRedo) return;
            if (CanRedo())
            {
                index++;
                Task task = (Task)(aTask[index]);
                task.Redo();
                af.IncrementChangedFlag(1);
                int saveGroupIndex = task.GetGroupIndex();
                while (CanRedo())
                {
                    index++;
                    Task rtask = (Task)(aTask[index]);
                    // sort de la boucle a partir du premier element qui n'est pas
                    // dans le groupe
                    if (rtask.GetGroupIndex() != saveGroupIndex)
                    {
                        // on revient sur le dernier element valide
                        index--;
                        break;
                    }
                    rtask.Redo();
                }
            }
        }


        internal void BeginAction(int code)
        {
            if (code > 0 && code < 1000)
                throw(new System.IndexOutOfRangeException());
            BeginActionExternal((Action)code);
        }

        internal void EndAction()
        {
            EndActionExternal();
        }

        internal void AddToLastAction()
        {
            inActionGroupExternal = true;
        }

        private bool BeginActionExternal(Action code)
        {
            bool tmp = false;
            if (!inActionGroupExternal)
            {
                saveChanged = af.GetChangedFlag();
                inActionGroupExternal = true;
                groupIndex++;
                groupCode = code;
                tmp = true;
            }
            return tmp;
        }

        private void EndActionExternal()
        {
            if (inActionGroupExternal)
            {
                if (af.GetChangedFlag() > saveChanged + 1)
                {
                    af.IncrementChangedFlag(saveChanged + 1 - af.GetChangedFlag());
                }
                inActionGroupExternal = false;
                groupCode = Action.None;
            }
        }

        // Utilisé par les méthodes de la librairie
        internal void BeginActionInternal(Action code)
        {
            if (!inActionGroupExternal)
            {
                saveChanged = af.GetChangedFlag();
                inActionGroupInternal = true;
                groupIndex++;
                groupCode = code;
            }
        }

        // Utilisé par les méthodes de la librairie
        internal void EndActionInternal()
        {
            if (!inActionGroupExternal)
            {
                if (af.GetChangedFlag() > saveChanged + 1)
                {
                    af.IncrementChangedFlag(saveChanged + 1 - af.GetChangedFlag());
                }
                inActionGroupInternal = false;
                groupCode = Action.None;
            }
        }

        internal bool IsCurrentActionGroup()
        {
            return inActionGroupInternal || inActionGroupExternal;
        }

        internal void SubmitTask(Task task)
        {
            while (index + 1 < aTask.Count)
            {
                aTask.RemoveAt(aTask.Count - 1);
            }
            // retire le plus ancien element si la pile est pleine
            if (undoSize > 0)
            {
                int gridx = 0;
                while (index >= undoSize)
                {
                    Task tmp = (Task)(aTask[0]);
                    // pas de retrait si debut d'un nouveau groupe (action complexe)
                    if (groupIndex == tmp.GetGroupIndex()) break;
                    else gridx = tmp.GetGroupIndex();
                    aTask.RemoveAt(0);
                    // decremente l'index de pointage
                    index--;
                }
                // elimine d'eventuels elements en trop correspondant au dernier groupe enleve
                // (action complexe)
                if (gridx != 0)
                {
                    while (index > 0)
                    {
                        Task tmp = (Task)(aTask[0]);
                        if (gridx != tmp.GetGroupIndex()) break;
                        aTask.RemoveAt(0);
                        // decremente l'index de pointage
                        index--;
                    }
                }
            }
            aTask.Add(task);
            index++;
            if (!inActionGroupExternal && !inActionGroupInternal)
            {
                groupIndex++;
            }
            task.SetGroupIndex(groupIndex);
            task.GroupCode = groupCode;
        }

        internal void Clear()
        {
            aTask.Clear();
            index = -1;
            groupIndex = 0;
            inActionGroupExternal = false;
            inActionGroupInternal = false;
        }

        // Champs
        internal AddFlow af;

        private bool canUndoRedo = true;
        private bool skipUndo;

        // historique
        private ArrayList aTask = new ArrayList();

        // index du dernier element enregistre, i.e. = 0 au premier element
        // ce nombre est initialise a -1 et incremente avant l'ajout du nouvel element
        private int index = -1;

        // taille maximale de l'historique (0 = illimitee)
        private int undoSize;

        private int groupIndex;
        private Action groupCode;

        // Indique qu'un groupe set en cours, le groupage se fait alors sur plusieurs appels
        // de BeginAction - EndAction. Mis a jour par l'utilisateur.
        private bool inActionGroupExternal;

        // Indique qu'un groupe set en cours, le groupage se fait alors sur plusieurs appels
        // de BeginActionInternal - EndActionInternal. Mis a jour par la librairie.
        private bool inActionGroupInternal;
        // lors de l'ouverture du groupe, oblige a noter l'etat de changement du diagramme pour savoir
        // s'il y a eu modification
        private int saveChanged;
    }
}
