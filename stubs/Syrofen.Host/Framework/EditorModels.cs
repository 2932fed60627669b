// Stand-in host: editor models; positions map to element ids, field definitions read and write
// the element at a position.
using System;
using System.Collections;
using Syrofen.Domain;
using Syrofen.Domain.Collections;
using Syrofen.Framework.Application;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;

namespace Syrofen.Framework.Adapting
{
    public enum ItemChangeType
    {
        NewDataSet,
        ItemOrderFilterChanges,
        Refreshed,
        ItemChanged
    }

    public class ItemsChangedEventArgs : EventArgs
    {
        public ItemsChangedEventArgs(ItemChangeType aItemChangeType, IList aItems)
        {
            ItemChangeType = aItemChangeType;
            Items = aItems;
        }

        public ItemChangeType ItemChangeType { get; private set; }
        public IList Items { get; private set; }
    }

    public delegate void ItemsChangedHandler(object sender, ItemsChangedEventArgs e);
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(int aPosition)
        {
            Position = aPosition;
        }

        public int Position { get; private set; }
    }

    public delegate void PositionChangeHandler(object sender, PositionEventArgs e);

    public enum SortOrder
    {
        Ascending,
        Descending
    }

    public class TableEditorSortContext
    {
        public TableEditorSortContext(ColumnDefinition aColumnDefinition, SortOrder aSortOrder)
        {
            ColumnDefinition = aColumnDefinition;
            SortOrder = aSortOrder;
        }

        public ColumnDefinition ColumnDefinition { get; private set; }
        public SortOrder SortOrder { get; private set; }
        public int AlternativeID { get; set; }
    }

    public class TableEditorFilterContext
    {
        public TableEditorFilterContext(ColumnDefinition aColumnDefinition, ComparisonOperator aComparisonOperator, object aValue)
        {
            ColumnDefinition = aColumnDefinition;
            ComparisonOperator = aComparisonOperator;
            Value = aValue;
        }

        public ColumnDefinition ColumnDefinition { get; private set; }
        public ComparisonOperator ComparisonOperator { get; private set; }
        public object Value { get; private set; }
        public int AlternativeID { get; set; }
        public bool IsQueryBased { get; set; }
        public string SQLString { get; set; }
    }

    public interface IEditorModel : IDisposable
    {
        string Name { get; }
    }

    public interface ISelectableTableEditorModel : ITableEditorModel
    {
        TableEditorSortContext[] SortContext { get; set; }
        TableEditorFilterContext[] FilterContext { get; set; }
        void ApplySortFilter();
    }

    public interface IElementEditorModel : IEditorModel
    {
        string Name { get; }
        IList FieldDefinitions { get; }
        int Count { get; }
        int Position { get; set; }
        UndoManager UndoManager { get; }
        int ElementIdAt(int aposition);
        IFieldDefinition FieldDefinitionNamed(string aName);
        void OnFieldValueChanged(IFieldDefinition aFieldDefinition, int aId);
        event ItemsChangedHandler ItemsChanged;
        event PositionChangeHandler PositionChanged;
    }

    public interface ITableEditorModel : IElementEditorModel
    {
        IList ColumnDefinitions { get; }
        bool AllowNew { get; }
        bool AllowEdit { get; }
        bool AllowRemove { get; }
    }

    public interface IListViewEditorModel : ITableEditorModel
    {
        void AddNew();
        void Commit();
        void Delete(int aPosition);
        string GetRowLabelAt(int aindex);
        bool SetRowLabelAt(int aposition, string alabel);
        bool SupportsRowLabelEditing { get; }
    }

    public interface IDomainElementEditorModel
    {
        int ElementId { get; }
        int ElementTypeID { get; }
    }

    /// <summary>
    /// The common part of editor models: the field definitions, the position and the events.
    /// </summary>
    public abstract class ElementEditorModelBase : ITableEditorModel
    {
        private readonly string m_name;
        private readonly ArrayList m_fieldDefinitions = new ArrayList();
        private readonly ArrayList m_columnDefinitions = new ArrayList();
        private int m_position = -1;

        public event ItemsChangedHandler ItemsChanged;
        public event PositionChangeHandler PositionChanged;

        protected ElementEditorModelBase(string aName, NumericPresentationManager anpm)
        {
            m_name = aName;
            NumericPresentationManager = anpm;
        }

        public string Name
        {
            get { return m_name; }
        }

        public NumericPresentationManager NumericPresentationManager { get; private set; }

        public virtual IList FieldDefinitions
        {
            get { return m_fieldDefinitions; }
        }

        public virtual IList ColumnDefinitions
        {
            get { return m_columnDefinitions; }
        }

        public virtual UndoManager UndoManager
        {
            get { return null; }
        }

        public abstract int Count { get; }
        public abstract int ElementIdAt(int aposition);
        protected abstract void InitializeFieldDefinitions();

        public virtual bool AllowNew { get { return false; } }
        public virtual bool AllowEdit { get { return true; } }
        public virtual bool AllowRemove { get { return false; } }
        public virtual bool SupportsColumnLabelEditing { get { return false; } }
        public virtual bool SupportsSorting { get { return false; } }

        public int Position
        {
            get { return m_position; }
            set
            {
                m_position = value;
                OnPositionChanged(value);
            }
        }

        public IFieldDefinition FieldDefinitionNamed(string aName)
        {
            foreach (IFieldDefinition fieldDefinition in FieldDefinitions)
            {
                if (fieldDefinition.Name == aName)
                {
                    return fieldDefinition;
                }
            }
            return null;
        }

        public IFieldDefinition BindingFieldDefinitionNamed(string aName)
        {
            return FieldDefinitionNamed(aName);
        }

        public virtual void OnFieldValueChanged(IFieldDefinition aFieldDefinition, int aId)
        {
            OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.ItemChanged, new ArrayList { aId }));
        }

        protected virtual void OnItemsChanged(ItemsChangedEventArgs aArgs)
        {
            if (ItemsChanged != null)
            {
                ItemsChanged(this, aArgs);
            }
        }

        protected virtual void OnPositionChanged(int aPosition)
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, new PositionEventArgs(aPosition));
            }
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// The elements of one type: new, copy, delete and rename, each told on the event channel.
    /// </summary>
    public abstract class DomainElementEditorModelBase : ElementEditorModelBase, IDomainElementEditorModel
    {
        private readonly int m_elementTypeID;
        private readonly IModelingElementManager m_manager;
        private readonly DomainElementEventChannel m_channel;
        private readonly UndoManager m_undoManager;
        private readonly IDomainProject m_project;

        protected DomainElementEventChannel Channel
        {
            get { return m_channel; }
        }

        protected DomainElementEditorModelBase(string aName, int aElementTypeID, IModelingElementManager aManager, NumericPresentationManager anpm, DomainElementEventChannel aChannel, UndoManager aUndoManager, IDomainProject aProject)
            : base(aName, anpm)
        {
            m_elementTypeID = aElementTypeID;
            m_manager = aManager;
            m_channel = aChannel;
            m_undoManager = aUndoManager;
            m_project = aProject;
            InitializeElementIds();
            InitializeFieldDefinitions();
            Position = Count > 0 ? 0 : -1;
            if (m_channel != null)
            {
                m_channel.ElementsChanged += Channel_ElementsChanged;
            }
        }

        public override void Dispose()
        {
            if (m_channel != null)
            {
                m_channel.ElementsChanged -= Channel_ElementsChanged;
            }
            base.Dispose();
        }

        /// <summary>
        /// Another model's change to elements of this type: added or deleted elements are read
        /// again, other changes shown again.
        /// </summary>
        private void Channel_ElementsChanged(object sender, DomainElementsChangedEventArgs e)
        {
            if (sender == this || e.ElementTypeID != m_elementTypeID)
            {
                return;
            }
            if (e.ElementChangeType == ElementChangeType.Added || e.ElementChangeType == ElementChangeType.Deleted)
            {
                int id = ElementId;
                InitializeElementIds();
                Position = PositionOf(id) >= 0 ? PositionOf(id) : Math.Min(Position, Count - 1);
                OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.NewDataSet, new ArrayList()));
            }
            else
            {
                OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.Refreshed, new ArrayList()));
            }
        }

        public IModelingElementManager Manager
        {
            get { return m_manager; }
        }

        public IDomainProject Project
        {
            get { return m_project; }
        }

        public override UndoManager UndoManager
        {
            get { return m_undoManager; }
        }

        public int ElementTypeID
        {
            get { return m_elementTypeID; }
        }

        protected HmIDCollection ElementIds { get; set; }

        public override int Count
        {
            get { return ElementIds == null ? 0 : ElementIds.Count; }
        }

        public override int ElementIdAt(int aposition)
        {
            return aposition >= 0 && aposition < Count ? ElementIds[aposition] : 0;
        }

        public int PositionOf(int aId)
        {
            return ElementIds.IndexOf(aId);
        }

        /// <summary>
        /// The element at the current position, 0 when there is none.
        /// </summary>
        public int ElementId
        {
            get { return ElementIdAt(Position); }
        }

        protected virtual void InitializeElementIds()
        {
            ElementIds = m_manager.ElementIDs();
        }

        /// <summary>
        /// A result field's name: the designator's record type and its own name, each without
        /// underscores, joined by one.
        /// </summary>
        protected string GetFieldName(Enum aDesignator)
        {
            return aDesignator.GetType().DeclaringType.Name.Replace("_", string.Empty) + "_" + DesignatorName(aDesignator).Replace("_", string.Empty);
        }

        /// <summary>
        /// An input field's name: the alternative type, then the designator's name.
        /// </summary>
        protected string GetFieldNameWithAlternativeTypePostFix(Enum aDesignator, string aAlternativeTypeName)
        {
            return aAlternativeTypeName + "_" + DesignatorName(aDesignator);
        }

        /// <summary>
        /// The designator's Description when it has one, else its name.
        /// </summary>
        private static string DesignatorName(Enum aDesignator)
        {
            System.Reflection.FieldInfo field = aDesignator.GetType().GetField(aDesignator.ToString());
            object[] descriptions = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return descriptions.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)descriptions[0]).Description : aDesignator.ToString();
        }

        protected virtual string NextElementLabel()
        {
            return UntitledNameLibrary.NewElementLabel(Name, m_manager);
        }

        protected virtual void InitializeNewElement(int id)
        {
        }

        protected virtual void InitializeCopiedElement(int id)
        {
        }

        public void Commit()
        {
        }

        public void AddNew()
        {
            New();
        }

        /// <summary>
        /// Adds an element labelled by NextElementLabel and moves to it.
        /// </summary>
        public int New()
        {
            int id = ((ElementManager)m_manager).Add(NextElementLabel());
            InitializeNewElement(id);
            return Added(id);
        }

        /// <summary>
        /// Adds a copy of the element at the position, with its values, and moves to it.
        /// </summary>
        public int Copy(int aPosition)
        {
            DomainDataSet domainDataSet = (DomainDataSet)m_manager.DomainDataSet;
            int source = ElementIdAt(aPosition);
            int id = domainDataSet.CopyElement(source, TextManager.Current["copyOf", domainDataSet.FieldTypeNamed("Label").GetValue(0, source)]);
            InitializeCopiedElement(id);
            return Added(id);
        }

        /// <summary>
        /// Deletes the element at the position as one undo step; its undo brings it back.
        /// </summary>
        public void Delete(int aPosition)
        {
            int id = ElementIdAt(aPosition);
            string label = TextManager.Current["DeleteElement", m_manager.ModelingElementField("Label").GetValue(id)];
            Action restore = ((DomainDataSet)m_manager.DomainDataSet).RemoveElementRestorably(id);
            if (m_undoManager != null)
            {
                m_undoManager.AddAction(new UndoableDoneAction(label, () =>
                {
                    restore();
                    InitializeElementIds();
                    OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.NewDataSet, new ArrayList()));
                    Notify(ElementChangeType.Added, id);
                }));
            }
            InitializeElementIds();
            Position = Math.Min(aPosition, Count - 1);
            Notify(ElementChangeType.Deleted, id);
        }

        public override void OnFieldValueChanged(IFieldDefinition aFieldDefinition, int aId)
        {
            base.OnFieldValueChanged(aFieldDefinition, aId);
            Notify(aFieldDefinition.Name == "Label" ? ElementChangeType.Renamed : ElementChangeType.Modified, aId);
        }

        private int Added(int aId)
        {
            InitializeElementIds();
            OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.NewDataSet, new ArrayList()));
            Position = PositionOf(aId);
            Notify(ElementChangeType.Added, aId);
            return aId;
        }

        private void Notify(ElementChangeType aChangeType, int aId)
        {
            if (m_channel != null)
            {
                m_channel.NotifyElementsChanged(this, m_elementTypeID, aChangeType, m_manager.ElementIDs());
            }
        }
    }

    /// <summary>
    /// A table of elements that sorts and filters on its columns.
    /// </summary>
    public abstract class SelectableDomainElementTableEditorModelBase : DomainElementEditorModelBase, ISelectableTableEditorModel
    {
        protected SelectableDomainElementTableEditorModelBase(string aName, int aElementTypeID, IModelingElementManager aManager, NumericPresentationManager anpm, DomainElementEventChannel aChannel, UndoManager aUndoManager, IDomainProject aProject)
            : base(aName, aElementTypeID, aManager, anpm, aChannel, aUndoManager, aProject)
        {
        }

        public TableEditorSortContext[] SortContext { get; set; }
        public TableEditorFilterContext[] FilterContext { get; set; }

        /// <summary>
        /// Orders and narrows the selected rows (every row when none are selected) by the
        /// contexts' columns.
        /// </summary>
        public virtual void ApplySortFilter()
        {
            SortContextCollection sortContexts = new SortContextCollection();
            foreach (TableEditorSortContext context in SortContext ?? new TableEditorSortContext[0])
            {
                sortContexts.Add(new SortContext(((IDomainFieldDefinition)context.ColumnDefinition.FieldDefinition).Field, context.SortOrder == SortOrder.Descending));
            }
            FilterContextCollection filterContexts = new FilterContextCollection();
            foreach (TableEditorFilterContext context in FilterContext ?? new TableEditorFilterContext[0])
            {
                filterContexts.Add(((IDomainFieldDefinition)context.ColumnDefinition.FieldDefinition).Field, context.ComparisonOperator, context.Value);
            }
            ElementIds = SortContextCollection.Apply(SelectedIds ?? Manager.ElementIDs(), sortContexts, filterContexts);
            OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.ItemOrderFilterChanges, null));
            Position = Count > 0 ? 0 : -1;
        }

        /// <summary>
        /// The rows selected in the table.
        /// </summary>
        public HmIDCollection SelectedIds { get; set; }
    }

    /// <summary>
    /// A read-only table over a list of ids, with sort and filter contexts on its columns.
    /// </summary>
    public abstract class SelectableHmIDCollectionReadOnlyTableEditorModelBase : ElementEditorModelBase, ISelectableTableEditorModel
    {
        protected SelectableHmIDCollectionReadOnlyTableEditorModelBase(HmIDCollection ahmIdCollection, string aname)
            : base(aname, null)
        {
            HmIDCollection = ahmIdCollection ?? new HmIDCollection();
            Position = HmIDCollection.Count > 0 ? 0 : -1;
        }

        public HmIDCollection HmIDCollection { get; protected set; }
        public TableEditorSortContext[] SortContext { get; set; }
        public TableEditorFilterContext[] FilterContext { get; set; }

        public override int Count
        {
            get { return HmIDCollection.Count; }
        }

        public override int ElementIdAt(int aposition)
        {
            return HmIDCollection[aposition];
        }

        protected abstract void InitializeColumnDefinitions();

        public virtual bool IsSelectable(IFieldDefinition fieldDefinition)
        {
            return false;
        }

        public abstract void ApplySortFilter();

        protected void ResetEditorModel(HmIDCollection aIds)
        {
            HmIDCollection = aIds;
            OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.NewDataSet, new ArrayList()));
        }

        protected void OnBeforeSortAndFilter()
        {
        }

        protected void OnAfterSortandFilter()
        {
        }
    }

    /// <summary>
    /// The rows of a collection field of one element; a row's position is its id.
    /// </summary>
    public abstract class SelectableCollectionElementTableEditorModelBase : ElementEditorModelBase
    {
        protected SelectableCollectionElementTableEditorModelBase(ICollectionFieldListManager aicflm, string aname, NumericPresentationManager anpm)
            : base(aname, anpm)
        {
            CollectionFieldListManager = aicflm;
            Position = aicflm.Count > 0 ? 0 : -1;
        }

        public ICollectionFieldListManager CollectionFieldListManager { get; private set; }

        public override int Count
        {
            get { return CollectionFieldListManager.Count; }
        }

        public override int ElementIdAt(int aposition)
        {
            return aposition;
        }

        protected abstract void InitializeColumnDefinitions();

        public virtual bool IsSelectable(IFieldDefinition fd)
        {
            return false;
        }

        protected void InitializeElementIndices()
        {
            if (Position >= Count)
            {
                Position = Count - 1;
            }
        }
    }

    /// <summary>
    /// Edits the properties of one object.
    /// </summary>
    public abstract class SingleElementEditorModelBase : ElementEditorModelBase
    {
        protected SingleElementEditorModelBase(string aName, NumericPresentationManager anpm, object aoElement)
            : base(aName, anpm)
        {
            Element = aoElement;
            InitializeFieldDefinitions();
            Position = 0;
        }

        public object Element { get; private set; }
        protected abstract string[] ElementProperties { get; }

        public override int Count
        {
            get { return 1; }
        }

        public override int ElementIdAt(int aposition)
        {
            return 0;
        }
    }
}
