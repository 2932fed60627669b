/*
 * Editor model for a single object with one pick-only choice, bound to the object's SelectionSetID
 * property. The field reads and writes the Element through an ObjectAttributeModel. Its choices
 * come from GetSelectionSets, which lists the data set's selection sets by label after a none
 * entry with value 0, so that 0 stands for no selection set.
 */
using System.Collections;

using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Manager;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

using ChoiceValidaterFactory = Syrofen.Framework.Support.ChoiceValidaterFactory;

namespace Syrofen.Water.PipeBreak.EditorModel.Components
{
    public class SelectionSetEditorModel : SingleElementEditorModelBase
    {
        private IDomainDataSet m_domainDataSet;

        public SelectionSetEditorModel(IDomainDataSet domainDataSet, NumericPresentationManager anpm, object aoElement) : base("SelectionSetEditorModel", anpm, aoElement)
        {
            m_domainDataSet = domainDataSet;
        }

        protected override void InitializeFieldDefinitions()
        {
            IAttributeDefinition attributeDefinition;
            IField model;

            // Describes an int attribute with no unit and no validation rules, not tied to any
            // domain field.
            attributeDefinition = new DisconnectedAttributeDefinition("SelectionSetID", typeof(int), string.Empty, Unit.None, ChoiceValidaterFactory.Current.None(), "SelectionSetIDLabel", string.Empty, string.Empty, 0);
            model = new ObjectAttributeModel(attributeDefinition, Element, "SelectionSetID");
            // The object attribute model gets and sets the SelectionSetID member of Element, which
            // is the same name that ElementProperties lists.
            FieldDefinitions.Add(new ChoiceFieldDefinition(this, model, model.Name));
            ((ChoiceFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).PickOnly = true;
            ((ChoiceFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceDisplayMember = "Key";
            ((ChoiceFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceValueMember = "Value";
            ((ChoiceFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoicesDelegate = GetSelectionSets;
        }

        protected override string[] ElementProperties
        {
            get { return new[] { "SelectionSetID" }; }
        }

        private IDomainDataSet DomainDataSet
        {
            get { return m_domainDataSet; }
        }

        private IList GetSelectionSets(IFieldDefinition fd, int id)
        {
            // A new wrapper is built on every call, so the list reflects the selection sets
            // present at that moment, with a localized none entry of value 0 and labels as the
            // display text.
            ModelingElementManagerWrapper mw = new ModelingElementManagerWrapper((IModelingElementManager)DomainDataSet.SelectionSetManager, true, new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0, DictionaryEntryExStringType.None), ElementIdentifierFormat.Label);
            return mw.AvailableChoices(fd, id);
        }
    }
}
