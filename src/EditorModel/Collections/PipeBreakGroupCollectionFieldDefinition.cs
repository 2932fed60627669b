/*
 * Defines the field for a pipe break group's collection of element IDs, and the ID and label
 * columns of the table that edits that collection. The collection field builds a
 * PipeBreakGroupCollectionTableEditorModel for its value, passing along the data set it received
 * at construction. It forwards additions from a selection set or an ID collection to that table
 * model, then writes the table back as the group's attribute value. The two column definitions
 * read rows from their editor model when it is a PipeBreakGroupCollectionTableEditorModel: one
 * returns the element ID at a row, and the other returns the label looked up for that ID.
 */
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Manager;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Water.PipeBreak.EditorModel.Collections;
using TextManager = Syrofen.Support.Support.TextManager;
using Syrofen.Framework.Support;

namespace Syrofen.Water.PipeBreak.EditorModel.Collections
{
    public class PipeBreakGroupCollectionFieldDefinition : HmIDCollectionDomainFieldDefinition
    {
        private IDomainDataSet m_domainDataSet;

        public PipeBreakGroupCollectionFieldDefinition(IDomainDataSet domainDataSet, System.Type acollectionEditorType, IElementEditorModel aeditormodel, NumericPresentationManager anpm, IField acollectionField, string aname) : base(aname, acollectionEditorType, aeditormodel, anpm, acollectionField, aname)
        {
            m_domainDataSet = domainDataSet;
        }

        /// <summary>
        /// The cast assumes CollectionTableEditorModel was built by NewTableEditorModelFor. The
        /// table model is changed first, and then SetAttributeValue stores it as the value for the
        /// group ID, so the additions reach the group and do not remain only in the table.
        /// </summary>
        public void AddFromSelectionSet(int pipeBreakGroupID, int selectionSetID, IMessageHandler messageHandler)
        {
            ((PipeBreakGroupCollectionTableEditorModel)CollectionTableEditorModel).AddFromSelectionSet(pipeBreakGroupID, selectionSetID, messageHandler);

            SetAttributeValue(pipeBreakGroupID, CollectionTableEditorModel);
        }

        public void AddFromSelectionSet(int pipeBreakGroupID, HmIDCollection ids, IMessageHandler messageHandler)
        {
            ((PipeBreakGroupCollectionTableEditorModel)CollectionTableEditorModel).AddFromSelectionSet(pipeBreakGroupID, ids, messageHandler);

            SetAttributeValue(pipeBreakGroupID, CollectionTableEditorModel);
        }

        /// <summary>
        /// The body is empty, so this field does no caching of an old edit value before an edit.
        /// </summary>
        protected override void CacheEditValueOld(int aid)
        {
        }

        /// <summary>
        /// The collection value must be an HmIDCollection, because any other type fails the cast
        /// with an InvalidCastException.
        /// </summary>
        protected override ITableEditorModel NewTableEditorModelFor(object acollection)
        {
            return new PipeBreakGroupCollectionTableEditorModel(DomainDataSet, (HmIDCollection)acollection, Name);
        }

        private IDomainDataSet DomainDataSet
        {
            get { return m_domainDataSet; }
        }
     }

    public abstract class PipeBreakGroupCollectionFieldDefinitionBase : FieldDefinitionBase
    {
        public PipeBreakGroupCollectionFieldDefinitionBase(IElementEditorModel aeditormodel) : base(aeditormodel) { }

        /// <summary>
        /// Writes through a column are ignored, so the ID and label cells cannot be changed from
        /// here.
        /// </summary>
        public override void SetValueAt(int aposition, object avalue) { }

        protected override string DefaultLabel { get { return TextManager.Current[Name]; } }
        /// <summary>
        /// The as cast gives null when the editor model is of another type, and GetValueAt in the
        /// subclasses would then throw a NullReferenceException.
        /// </summary>
        protected PipeBreakGroupCollectionTableEditorModel PipeGroupTableModel { get { return EditorModel as PipeBreakGroupCollectionTableEditorModel; } }
    }

    public class PipeBreakGroupCollectionIDFieldDefinition : PipeBreakGroupCollectionFieldDefinitionBase
    {
        public PipeBreakGroupCollectionIDFieldDefinition(IElementEditorModel aeditormodel) : base(aeditormodel) { }

        public override object GetValueAt(int aposition)
        {
            return PipeGroupTableModel.ElementIdAt(aposition);
        }

        public override string Name { get { return "ElementID"; } }
        public override FieldDataType FieldDataType { get { return FieldDataType.ElementID; } }
    }

    public class PipeBreakGroupCollectionLabelFieldDefinition : PipeBreakGroupCollectionFieldDefinitionBase
    {
        public PipeBreakGroupCollectionLabelFieldDefinition(IElementEditorModel aeditormodel) : base(aeditormodel) { }

        public override object GetValueAt(int aposition)
        {
            // The label is found in two steps: the row position is first mapped to an element ID,
            // and that ID is then resolved to its label by the table model.
            return PipeGroupTableModel.GetLabelForDomainElementID(PipeGroupTableModel.ElementIdAt(aposition));
        }

        public override string Name { get { return "Label"; } }
        public override FieldDataType FieldDataType { get { return FieldDataType.StringNoEmptyString; } }
    }
}
