/*
 * List-view editor model for pipe break analysis elements, showing one Label column and defining
 * the fields edited for each analysis. The field definitions include a pick-only representative
 * scenario choice fed by GetScenarioList. They also include a pipe group collection that reads the
 * chosen scenario through GetRepresentativeScenarioID. The projection period and interest rate
 * fields become read-only whenever the compute-auxiliary-results flag is false. A copied analysis
 * has its representative scenario reset to 0, which keeps the rule in GetScenarioList that no two
 * analyses share a scenario.
 */
using System.Collections;

using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Domain;

using TextManager = Syrofen.Support.Support.TextManager;
using UntitledNameLibrary = Syrofen.Domain.UntitledNameLibrary;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Water.PipeBreak.EditorModel.Collections;

namespace Syrofen.Water.PipeBreak.EditorModel.Components
{
    public class PipeBreakAnalysisListViewEditorModel : DomainElementEditorModelBase, IListViewEditorModel
    {
        private IList m_listColumnDefinitions;

        /// <summary>
        /// The element type is passed as the fixed PipeBreakAnalysis type rather than taken from a
        /// parameter, so this model only ever lists that one type.
        /// </summary>
        public PipeBreakAnalysisListViewEditorModel(IModelingElementManager manager, NumericPresentationManager npm, DomainElementEventChannel channel, UndoManager undomanager, IDomainProject project) : base("PipeBreakAnalysis", (int)ModelingElementType.PipeBreakAnalysis, manager, npm, channel, undomanager, project)
        {
            // InitializeColumnDefinitions looks up the Label field definition by name, so the
            // field definitions must already be in place when this constructor runs.
            InitializeColumnDefinitions();
        }

        #region IListEditorModel Members

        public override bool AllowNew { get { return true; } }
        public override bool AllowEdit { get { return true; } }
        public override bool AllowRemove { get { return true; } }

        #endregion

        #region IListViewEditorModel Members

        public string GetRowLabelAt(int aindex)
        {
            // The row index is used directly as the field position, and the Label definition must
            // implement IPositioningFieldDefinition or the cast throws.
            IPositioningFieldDefinition pfd = (IPositioningFieldDefinition)FieldDefinitionNamed("Label");
            return (string)pfd.GetValueAt(aindex);
        }

        /// <summary>
        /// Check boxes and row images are not supported, so the checked state is always false,
        /// SetCheckedAt reports that nothing was set, and every row uses image index 0.
        /// </summary>
        public bool GetCheckedAt(int aposition)
        {
            return false;
        }

        public int GetIndexOfImageAt(int aposition)
        {
            return 0;
        }

        public bool SetCheckedAt(int aposition, bool aboolchecked)
        {
            return false;
        }

        public bool SetRowLabelAt(int aposition, string alabel)
        {
            IPositioningFieldDefinition pfd = (IPositioningFieldDefinition)FieldDefinitionNamed("Label");
            pfd.SetValueAt(aposition, alabel);
            return true;
        }

        public bool SupportsCheckBoxes { get { return false; } }

        public bool SupportsRowLabelEditing { get { return true; } }

        #endregion

        #region IViewEditorModel Members

        /// <summary>
        /// The list is created on first access and kept afterwards, so every later read returns the
        /// same instance.
        /// </summary>
        public IList ColumnDefinitions
        {
            get
            {
                if (m_listColumnDefinitions == null)
                {
                    m_listColumnDefinitions = new ArrayList();
                }
                return m_listColumnDefinitions;
            }
        }

        public bool SupportsColumnLabelEditing { get { return false; } }

        public bool SupportsColumnReordering { get { return false; } }

        public bool SupportsColumnWidthResizing { get { return true; } }

        public bool SupportsRowHeightResizing { get { return false; } }

        public bool SupportsRowReordering { get { return false; } }

        public bool SupportsSorting { get { return false; } }

        #endregion

        #region Overrides of DomainElementEditorModelBase

        /// <summary>
        /// New analyses get a label built from the localized type name, with the Manager passed to
        /// UntitledNameLibrary.
        /// </summary>
        protected override string NextElementLabel()
        {
            return UntitledNameLibrary.NewElementLabel(TextManager.Current["PipeBreakAnalysis"], Manager);
        }

        #endregion

        #region protected overrides

        protected override void InitializeCopiedElement(int id)
        {
            // Unset the RepresentativeScenario.
            IEditField efRepresentativeScenario = new ReferenceField(Manager.DomainDataSet.FieldManager.SupportElementField("PipeBreakAnalysis_RepresentativeScenarioID", "PipeBreakAnalysis") as IEditField);
            // The value 0 means no scenario, which matches the none entry in GetScenarioList.
            // Without this reset the copy would keep the original's scenario, even though the
            // choice list excludes scenarios that another analysis already uses.
            efRepresentativeScenario.SetValue(id, 0);
            base.InitializeCopiedElement(id);
        }

        protected override void InitializeFieldDefinitions()
        {
            IField field;

            field = Manager.ModelingElementField("ElementID");
            FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

            field = Manager.ModelingElementField("Label");
            FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

            field = Manager.ModelingElementField("Notes");
            FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

            // The representative scenario field is wrapped in a ReferenceField, the same way
            // InitializeCopiedElement and GetRepresentativeScenarioID wrap it.
            field = new ReferenceField(SupportElementField("PipeBreakAnalysis_RepresentativeScenarioID") as IEditField);
            FieldDefinitions.Add(new ChoiceDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));
            ((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).PickOnly = true;
            ((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceDisplayMember = "Key";
            ((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceValueMember = "Value";
            ((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoicesDelegate = GetScenarioList;

            field = SupportElementField("PipeGroupCollection");
            // GetRepresentativeScenarioID is passed as a delegate, so the collection reads the
            // current element's scenario each time it asks, not just once at setup.
            FieldDefinitions.Add(new PipeGroupCollectionFieldDefinition(field.Name, typeof(PipeGroupCollectionTableEditorModel), this, NumericPresentationManager, field, field.Name, ((IEditField)field).DefaultValue, Project, GetRepresentativeScenarioID));

            // The pipe break weight is shown as a unitless percentage with fixed-point formatting
            // to two decimals.
            NumericFormatter percentFormatter = new NumericFormatter(1000, "pipeBreakAnalysisScaleFormatter", Unit.UnitlessPercent, "f", 2, Unit.UnitlessUnit, Unit.UnitlessUnit, true, TextManager.Current["scaleFormatter"]);

            field = SupportElementField("PipeBreakAnalysis_PipeBreakWeight");
            FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, percentFormatter));

            field = SupportElementField("PipeBreakAnalysis_ComputeAuxiliaryResults");
            FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

            field = SupportElementField("PipeBreakAnalysis_ProjectionPeriod");
            FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
            ((FieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).ReadOnlyDelegate = GetAuxiliaryResultsInputReadOnly;
            

            field = SupportElementField("PipeBreakAnalysis_InterestRate");
            FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
            ((FieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).ReadOnlyDelegate = GetAuxiliaryResultsInputReadOnly;
        }

        private IField SupportElementField(string name)
        {
            return ((ISupportElementManager) Manager).SupportElementField(name);
        }

        private void InitializeColumnDefinitions()
        {
            ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("Label"), 20));
        }
        #endregion

        /// <summary>
        /// Builds the scenario choices in order: the none entry with value 0, then the current
        /// selection, then every scenario not already chosen by any analysis. For example, with
        /// scenarios 5, 7 and 9, where this analysis holds 7 and another holds 9, the result is
        /// none, 7 and 5.
        /// </summary>
        IList GetScenarioList(IFieldDefinition fd, int id)
        {
            IList retList = new ArrayList();
            retList.Add(new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0, DictionaryEntryExStringType.None));
            
            IDomainFieldDefinition dfd = (IDomainFieldDefinition)fd;
            int currentID = (int)dfd.GetValue(id);

            IField fldLabel = Manager.DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Scenario, 0);

            // A positive ID that still exists is listed under its own label, so the current choice
            // appears even though the loop below skips it.
            if (currentID > 0 && Manager.DomainDataSet.Exists(currentID))
            {
                retList.Add(new DictionaryEntryEx((string)fldLabel.GetValue(currentID), currentID, DictionaryEntryExStringType.None));
            }
            else if (currentID > 0 && !Manager.DomainDataSet.Exists(currentID))
            {
                retList.Add(new DictionaryEntryEx(TextManager.Current["elementDeleted"], currentID, DictionaryEntryExStringType.None));
            }

            HmIDCollection ids = ((IModelingElementManager)Manager.DomainDataSet.ScenarioManager).ElementIDs();
            IField fldID = Manager.DomainDataSet.FieldManager.SupportElementField("PipeBreakAnalysis_RepresentativeScenarioID", "PipeBreakAnalysis");
            // GetValues returns every analysis's representative scenario ID, and these values are
            // used to exclude scenarios that are already taken.
            HmIDToObjectHashtable hashtableSelectedIDs = (HmIDToObjectHashtable)fldID.GetValues();
            for (int i = 0; i < ids.Count; i++)
            {
                int currentTestedID = ids[i];

                // The current ID is skipped because it was already added above, which prevents a
                // duplicate entry.
                if (hashtableSelectedIDs.ContainsValue(currentTestedID) || currentTestedID == currentID)
                {
                    continue;
                }

                retList.Add(new DictionaryEntryEx((string)fldLabel.GetValue(currentTestedID), currentTestedID, DictionaryEntryExStringType.None));
            }
            return retList;
        }
        /// <summary>
        /// Returns true, meaning read-only, when the ComputeAuxiliaryResults value for element id
        /// is false.
        /// </summary>
        private bool GetAuxiliaryResultsInputReadOnly(IFieldDefinition fd, int id)
        {
            IDomainFieldDefinition dFieldDef = (IDomainFieldDefinition)FieldDefinitionNamed("PipeBreakAnalysis_ComputeAuxiliaryResults");
            return !(bool)dFieldDef.GetValue(id);
        }

        /// <summary>
        /// Reads the scenario of the element currently being edited (ElementId), not of an element
        /// passed in.
        /// </summary>
        private int GetRepresentativeScenarioID()
        {
            IField fldId = new ReferenceField(SupportElementField("PipeBreakAnalysis_RepresentativeScenarioID") as IEditField);

            return (int)fldId.GetValue(ElementId);
        }
    }
}
