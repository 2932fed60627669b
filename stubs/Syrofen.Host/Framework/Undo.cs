// Stand-in host: the undo manager and the undoable actions that the module records.
using System.Collections.Generic;
using Syrofen.Domain;

namespace Syrofen.Framework.Support
{
    public interface IUndoableAction
    {
        string Label { get; }
        void Undo();
    }

    public interface IUndoableActionManager
    {
        CompositeUndoableAction NewCompositeUndoableAction(string aLabel);
        void AddAction(IUndoableAction aAction);
        bool CanUndo { get; }
        void Undo();
        void Reset();
    }

    /// <summary>
    /// An action done now whose undo puts the old state back.
    /// </summary>
    public abstract class UndoableActionBase : IUndoableAction
    {
        protected UndoableActionBase(string aLabel)
        {
            Label = aLabel;
        }

        public string Label { get; protected set; }

        /// <summary>
        /// Does the action; the owner (a composite or a manager) keeps it for undo.
        /// </summary>
        public void DoAction(object aOwner)
        {
            Do();
        }

        protected abstract void Do();
        public abstract void Undo();
    }

    /// <summary>
    /// Several actions undone together, the last one first.
    /// </summary>
    public class CompositeUndoableAction : IUndoableAction
    {
        private readonly List<IUndoableAction> m_actions = new List<IUndoableAction>();

        public CompositeUndoableAction(string aLabel)
        {
            Label = aLabel;
        }

        public string Label { get; private set; }

        public int Count
        {
            get { return m_actions.Count; }
        }

        public void AddAction(IUndoableAction aAction)
        {
            m_actions.Add(aAction);
        }

        public void Undo()
        {
            for (int i = m_actions.Count - 1; i >= 0; i--)
            {
                m_actions[i].Undo();
            }
        }
    }

    /// <summary>
    /// Keeps the done actions, up to its capacity, and undoes the last one.
    /// </summary>
    public class UndoManager : IUndoableActionManager
    {
        private readonly List<IUndoableAction> m_actions = new List<IUndoableAction>();
        private readonly int m_capacity;

        public UndoManager() : this(int.MaxValue)
        {
        }

        public UndoManager(int aCapacity)
        {
            m_capacity = aCapacity;
        }

        public int Count
        {
            get { return m_actions.Count; }
        }

        public bool CanUndo
        {
            get { return m_actions.Count > 0; }
        }

        public string UndoLabel
        {
            get { return CanUndo ? m_actions[m_actions.Count - 1].Label : string.Empty; }
        }

        public CompositeUndoableAction NewCompositeUndoableAction(string aLabel)
        {
            return new CompositeUndoableAction(aLabel);
        }

        public void AddAction(IUndoableAction aAction)
        {
            m_actions.Add(aAction);
            if (m_actions.Count > m_capacity)
            {
                m_actions.RemoveAt(0);
            }
        }

        public void Undo()
        {
            if (CanUndo)
            {
                IUndoableAction action = m_actions[m_actions.Count - 1];
                m_actions.RemoveAt(m_actions.Count - 1);
                action.Undo();
            }
        }

        public void Reset()
        {
            m_actions.Clear();
        }
    }

    /// <summary>
    /// An action already done whose undo is the given one.
    /// </summary>
    public class UndoableDoneAction : IUndoableAction
    {
        private readonly System.Action m_undo;

        public UndoableDoneAction(string aLabel, System.Action aUndo)
        {
            Label = aLabel;
            m_undo = aUndo;
        }

        public string Label { get; private set; }

        public void Undo()
        {
            m_undo();
        }
    }

    /// <summary>
    /// Writes a value of one element's field; undo writes the old value back.
    /// </summary>
    public class UndoableDomainFieldModifiedAction : UndoableActionBase
    {
        private readonly int m_id;
        private readonly IEditField m_field;
        private readonly object m_newValue;
        private object m_oldValue;

        public UndoableDomainFieldModifiedAction(int aDomainElementTypeID, int aId, IEditField aField, object aNewValue, IDomainDataSet aDomainDataSet)
            : base(aField.Label)
        {
            m_id = aId;
            m_field = aField;
            m_newValue = aNewValue;
        }

        protected override void Do()
        {
            m_oldValue = m_field.GetValue(m_id);
            m_field.SetValue(m_id, m_newValue);
        }

        public override void Undo()
        {
            m_field.SetValue(m_id, m_oldValue);
        }
    }
}
