// Stand-in host: field definitions, which read and write a field for the element at a position
// of an editor model.
using System;
using System.Collections;
using System.Reflection;
using Syrofen.Domain;
using Syrofen.Domain.Collections;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Support.Units;

namespace Syrofen.Framework.Adapting
{
    public delegate IList ChoicesDelegate(IFieldDefinition fd, int id);
    public delegate bool ReadOnlyDelegate(IFieldDefinition fd, int id);
    public delegate object GetValueDelegate(IFieldDefinition fd, int id);

    public interface IFieldDefinition
    {
        string Name { get; }
        string Label { get; }
        FieldDataType FieldDataType { get; }
        IList ExtraEditCommands { get; }
        object Value { get; set; }
        bool IsReadOnlyAt(int aPosition);
    }

    public interface IPositioningFieldDefinition : IFieldDefinition
    {
        object GetValueAt(int aposition);
        void SetValueAt(int aposition, object avalue);
    }

    public interface IDomainFieldDefinition : IPositioningFieldDefinition
    {
        IField Field { get; }
        object GetValue(int id);
        void SetValue(int id, object value);
    }

    public class ColumnDefinition
    {
        public ColumnDefinition(object aFieldDefinition, int aWidthInCharacters)
        {
            FieldDefinition = (IFieldDefinition)aFieldDefinition;
            WidthInCharacters = aWidthInCharacters;
        }

        public IFieldDefinition FieldDefinition { get; private set; }
        public int WidthInCharacters { get; private set; }
    }

    /// <summary>
    /// A field definition of an editor model: name, label, read-only state and edit commands.
    /// </summary>
    public abstract class FieldDefinitionBase : IPositioningFieldDefinition
    {
        private readonly IElementEditorModel m_editorModel;
        private readonly ArrayList m_extraEditCommands = new ArrayList();

        protected FieldDefinitionBase(IElementEditorModel aeditormodel)
        {
            m_editorModel = aeditormodel;
        }

        public IElementEditorModel EditorModel
        {
            get { return m_editorModel; }
        }

        public abstract string Name { get; }
        public abstract FieldDataType FieldDataType { get; }
        public abstract object GetValueAt(int aposition);
        public abstract void SetValueAt(int aposition, object avalue);

        protected virtual string DefaultLabel
        {
            get { return TextManager.Current[Name]; }
        }

        public string Label
        {
            get { return DefaultLabel; }
        }

        public bool ReadOnly { get; set; }
        public ReadOnlyDelegate ReadOnlyDelegate { get; set; }

        /// <summary>
        /// The value for the editor model's current element.
        /// </summary>
        public virtual object Value
        {
            get { return GetValueAt(EditorModel.Position); }
            set { SetValueAt(EditorModel.Position, value); }
        }

        public IList ExtraEditCommands
        {
            get { return m_extraEditCommands; }
        }

        /// <summary>
        /// Read-only when set so, or when the delegate says so for the element at the position.
        /// </summary>
        public virtual bool IsReadOnlyAt(int aPosition)
        {
            return ReadOnly || (ReadOnlyDelegate != null && ReadOnlyDelegate(this, EditorModel.ElementIdAt(aPosition)));
        }
    }

    /// <summary>
    /// Reads and writes a field for the element at a position; a write is one undo step.
    /// </summary>
    public class DomainFieldDefinition : FieldDefinitionBase, IDomainFieldDefinition
    {
        private readonly IField m_field;
        private readonly string m_name;
        private readonly object m_defaultValue;

        public DomainFieldDefinition(IElementEditorModel aeditormodel, IField anattribute, string aname, object adefaultValue)
            : base(aeditormodel)
        {
            m_field = anattribute;
            m_name = aname;
            m_defaultValue = adefaultValue;
            SupportsSetValues = true;
        }

        public IField Field
        {
            get { return m_field; }
        }

        public override string Name
        {
            get { return m_name; }
        }

        public override FieldDataType FieldDataType
        {
            get { return m_field.FieldDataType; }
        }

        public object DefaultValue
        {
            get { return m_defaultValue; }
        }

        public bool SupportsSetValues { get; private set; }

        public void SetSupportsSetValues(bool aSupportsSetValues)
        {
            SupportsSetValues = aSupportsSetValues;
        }

        public override object GetValueAt(int aposition)
        {
            return GetAttributeValue(EditorModel.ElementIdAt(aposition));
        }

        public override void SetValueAt(int aposition, object avalue)
        {
            SetAttributeValue(EditorModel.ElementIdAt(aposition), avalue);
        }

        public object GetValue(int id)
        {
            return GetAttributeValue(id);
        }

        public void SetValue(int id, object value)
        {
            SetAttributeValue(id, value);
        }

        protected virtual object GetAttributeValue(int aid)
        {
            return m_field.GetValue(aid);
        }

        protected virtual void CacheEditValueOld(int aid)
        {
        }

        /// <summary>
        /// Writes through the editor model's undo manager when it has one, then tells the model.
        /// </summary>
        protected virtual void SetAttributeValue(int aid, object avalue)
        {
            CacheEditValueOld(aid);
            UndoManager undoManager = EditorModel.UndoManager;
            if (undoManager != null && m_field is IEditField)
            {
                UndoableDomainFieldModifiedAction action = new UndoableDomainFieldModifiedAction(0, aid, (IEditField)m_field, avalue, null);
                action.DoAction(undoManager);
                undoManager.AddAction(action);
            }
            else
            {
                ((IEditField)m_field).SetValue(aid, avalue);
            }
            EditorModel.OnFieldValueChanged(this, aid);
        }
    }

    public class UnitizedDomainFieldDefinition : DomainFieldDefinition
    {
        public UnitizedDomainFieldDefinition(IElementEditorModel aeditormodel, IField anattribute, string aname, object adefaultValue, NumericFormatter aformatter)
            : base(aeditormodel, anattribute, aname, adefaultValue)
        {
            Formatter = aformatter;
        }

        public NumericFormatter Formatter { get; private set; }
    }

    /// <summary>
    /// A field whose value is picked from the choices that the delegate lists.
    /// </summary>
    public class ChoiceDomainFieldDefinition : DomainFieldDefinition
    {
        public ChoiceDomainFieldDefinition(IElementEditorModel aeditormodel, IField anattribute, string aname, object adefaultValue)
            : base(aeditormodel, anattribute, aname, adefaultValue)
        {
        }

        public bool PickOnly { get; set; }
        public string ChoiceDisplayMember { get; set; }
        public string ChoiceValueMember { get; set; }
        public ChoicesDelegate ChoicesDelegate { get; set; }
        public bool SupportsNoPositionChoicesDelegate { get; set; }

        public IList ChoicesAt(int aPosition)
        {
            return ChoicesDelegate(this, aPosition < 0 ? -1 : EditorModel.ElementIdAt(aPosition));
        }
    }

    public class ChoiceFieldDefinition : ChoiceDomainFieldDefinition
    {
        public ChoiceFieldDefinition(IElementEditorModel aeditormodel, IField amodel, string aname)
            : base(aeditormodel, amodel, aname, null)
        {
        }
    }

    /// <summary>
    /// A read-only result field; the delegate, when set, gives the value shown.
    /// </summary>
    public abstract class ResultFieldDefinitionBase : DomainFieldDefinition
    {
        protected ResultFieldDefinitionBase(IElementEditorModel aeditormodel, IResultNonTimeVariantField afield, IScenarioManager ascenarioManager)
            : base(aeditormodel, afield, afield.Name, double.NaN)
        {
            ReadOnly = true;
        }

        public GetValueDelegate GetValueDelegate { get; set; }

        protected override object GetAttributeValue(int aid)
        {
            return GetValueDelegate != null ? GetValueDelegate(this, aid) : base.GetAttributeValue(aid);
        }
    }

    public class UnitizedResultNonTimeVariantFieldDefinition : ResultFieldDefinitionBase
    {
        public UnitizedResultNonTimeVariantFieldDefinition(IElementEditorModel aeditormodel, IResultNonTimeVariantField afield, IScenarioManager ascenarioManager, NumericFormatter aformatter)
            : base(aeditormodel, afield, ascenarioManager)
        {
            Formatter = aformatter;
        }

        public NumericFormatter Formatter { get; private set; }
    }

    public class NonUnitizedResultNonTimeVariantFieldDefinition : ResultFieldDefinitionBase
    {
        public NonUnitizedResultNonTimeVariantFieldDefinition(IElementEditorModel aeditormodel, IResultNonTimeVariantField afield, IScenarioManager ascenarioManager)
            : base(aeditormodel, afield, ascenarioManager)
        {
        }
    }

    /// <summary>
    /// A field whose value is a collection edited in a table editor model of its own, one for
    /// the element being edited.
    /// </summary>
    public abstract class CollectionDomainFieldDefinition : DomainFieldDefinition
    {
        private ITableEditorModel m_collectionTableEditorModel;
        private int m_collectionElementID = -1;

        protected CollectionDomainFieldDefinition(string acollectionEditorModelName, Type acollectionEditorType, IElementEditorModel aeditormodel, NumericPresentationManager anpm, IField acollectionField, string aname, object aobjectDefaultValue)
            : base(aeditormodel, acollectionField, aname, aobjectDefaultValue)
        {
            NumericPresentationManager = anpm;
        }

        public NumericPresentationManager NumericPresentationManager { get; private set; }

        protected abstract ITableEditorModel NewTableEditorModelFor(object acollection);

        public override object Value
        {
            get { return CollectionTableEditorModel; }
            set { }
        }

        /// <summary>
        /// The table editor model of the collection of the element being edited.
        /// </summary>
        public ITableEditorModel CollectionTableEditorModel
        {
            get
            {
                int elementID = EditorModel.ElementIdAt(EditorModel.Position);
                if (m_collectionTableEditorModel == null || m_collectionElementID != elementID)
                {
                    if (m_collectionTableEditorModel != null)
                    {
                        m_collectionTableEditorModel.Dispose();
                    }
                    m_collectionTableEditorModel = NewTableEditorModelFor(CollectionFor(elementID));
                    m_collectionElementID = elementID;
                }
                return m_collectionTableEditorModel;
            }
        }

        protected virtual object CollectionFor(int aElementID)
        {
            return Field.GetValue(aElementID);
        }
    }

    /// <summary>
    /// A collection of element ids, edited as a table and written back as one value.
    /// </summary>
    public abstract class HmIDCollectionDomainFieldDefinition : CollectionDomainFieldDefinition
    {
        protected HmIDCollectionDomainFieldDefinition(string acollectionEditorModelName, Type acollectionEditorType, IElementEditorModel aeditormodel, NumericPresentationManager anpm, IField acollectionField, string aname)
            : base(acollectionEditorModelName, acollectionEditorType, aeditormodel, anpm, acollectionField, aname, null)
        {
        }

        /// <summary>
        /// The value may be the collection's table editor model: its ids are written.
        /// </summary>
        protected override void SetAttributeValue(int aid, object avalue)
        {
            SelectableHmIDCollectionReadOnlyTableEditorModelBase table = avalue as SelectableHmIDCollectionReadOnlyTableEditorModelBase;
            CacheEditValueOld(aid);
            ((IEditField)Field).SetValue(aid, table != null ? new HmIDCollection(table.HmIDCollection) : avalue);
            EditorModel.OnFieldValueChanged(this, aid);
        }
    }

    public interface IAttributeDefinition
    {
        string Name { get; }
    }

    /// <summary>
    /// An attribute bound to no field of the data set.
    /// </summary>
    public class DisconnectedAttributeDefinition : IAttributeDefinition
    {
        public DisconnectedAttributeDefinition(string aName, Type aType, string aCategory, Unit aUnit, object aValidator, string aLabelKey, string aNotes, string aFormat, object aDefaultValue)
        {
            Name = aName;
            DefaultValue = aDefaultValue;
        }

        public string Name { get; private set; }
        public object DefaultValue { get; private set; }
    }

    /// <summary>
    /// A field over a property of an object.
    /// </summary>
    public class ObjectAttributeModel : IEditField
    {
        private readonly IAttributeDefinition m_attribute;
        private readonly object m_element;
        private readonly PropertyInfo m_property;

        public ObjectAttributeModel(IAttributeDefinition aAttribute, object aElement, string aPropertyName)
        {
            m_attribute = aAttribute;
            m_element = aElement;
            m_property = aElement.GetType().GetProperty(aPropertyName);
        }

        public int Id { get { return 0; } }
        public string Name { get { return m_attribute.Name; } }
        public string Label { get { return TextManager.Current[Name]; } set { } }
        public string Notes { get { return string.Empty; } set { } }
        public string Category { get { return string.Empty; } set { } }
        public FieldDataType FieldDataType { get { return FieldDataType.Integer; } }
        public object DefaultValue { get { return ((DisconnectedAttributeDefinition)m_attribute).DefaultValue; } }

        public object GetValue(int id)
        {
            return m_property.GetValue(m_element, null);
        }

        public IDictionary GetValues(HmIDCollection ids)
        {
            throw new NotSupportedException();
        }

        public IDictionary GetValues()
        {
            throw new NotSupportedException();
        }

        public void SetValue(int id, object value)
        {
            m_property.SetValue(m_element, value, null);
        }

        public void SetValues(SetValuesOperation operation, object value)
        {
            SetValue(0, value);
        }
    }
}

namespace Syrofen.Framework.Adapting
{
    public static class FieldDefinitionText
    {
        /// <summary>
        /// The value as shown: numbers through the definition's formatter, choices by their label.
        /// </summary>
        public static string Format(IFieldDefinition aFieldDefinition, object aValue)
        {
            NumericFormatter formatter = aFieldDefinition is UnitizedDomainFieldDefinition ? ((UnitizedDomainFieldDefinition)aFieldDefinition).Formatter
                : aFieldDefinition is UnitizedResultNonTimeVariantFieldDefinition ? ((UnitizedResultNonTimeVariantFieldDefinition)aFieldDefinition).Formatter : null;
            if (aValue is double && double.IsNaN((double)aValue))
            {
                return TextManager.Current["notApplicable"];
            }
            if (formatter != null && (aValue is double || aValue is int))
            {
                return formatter.Format(aValue);
            }
            ChoiceDomainFieldDefinition choice = aFieldDefinition as ChoiceDomainFieldDefinition;
            if (choice != null && choice.ChoicesDelegate != null)
            {
                foreach (DictionaryEntryEx entry in choice.ChoicesDelegate(choice, -1))
                {
                    if (Equals(entry.Value, aValue))
                    {
                        return entry.Key;
                    }
                }
            }
            return System.Convert.ToString(aValue, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
