/*
 * List-view editor model for the pipe break groups tied to one representative ID passed at
 * construction. The constructor stores that ID and then builds the field and column definitions.
 * Both builders do nothing while the ID is -1, which leaves the model with no fields or columns.
 * With a real ID it defines Label, length of history, and a group collection field whose
 * definition adds elements from a selection set or ID list to the current group. Each new group
 * gets its length of history, in feet, from the PipeBreak alternative's system record found
 * through that ID.
 */
using System.Collections;

using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Support.Units;
using Syrofen.Water.PipeBreak.Domain;

using TextManager = Syrofen.Support.Support.TextManager;
using UntitledNameLibrary = Syrofen.Domain.UntitledNameLibrary;
using Syrofen.Water.PipeBreak.EditorModel.Collections;

namespace Syrofen.Water.PipeBreak.EditorModel.Components
{
    public class PipeBreakGroupListViewEditorModel : DomainElementEditorModelBase, IListViewEditorModel
    {
        private IList m_listColumnDefinitions;
        /// <summary>
        /// -1 marks that no ID was given. Any call to the initializers before the constructor sets
        /// the ID is a no-op.
        /// </summary>
        private int m_intRepresentativeScenarioID = -1;

        public PipeBreakGroupListViewEditorModel(int elementTypeID, IModelingElementManager manager, NumericPresentationManager npm, DomainElementEventChannel channel, UndoManager undomanager, IDomainProject project, int representativeScenarioID) 
            : base("PipeBreakGroup", elementTypeID, manager, npm, channel, undomanager, project)
        {
            // This must be set before the two initializers below, because both return early while
            // it is still -1.
            RepresentativeScenarioID = representativeScenarioID;
            InitializeFieldDefinitions();
            InitializeColumnDefinitions();
        }

        #region IListViewEditorModel Members

        /// <summary>
        /// Reads the label straight from the Label field by element ID. The ToString call throws if
        /// that value is null.
        /// </summary>
        public string GetRowLabelAt(int aindex)
        {
            IField fldLabel = Manager.ModelingElementField("Label");
            return fldLabel.GetValue(ElementIdAt(aindex)).ToString();
        }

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

        #region Public Methods

        /// <summary>
        /// Only works when the PipeGroupCollection definition exists, which requires
        /// RepresentativeScenarioID not to be -1, and it adds to the group currently shown
        /// (ElementId).
        /// </summary>
        public void AddFromSelectionSet(int selectionSetID, IMessageHandler messageHandler)
        {
            ((PipeBreakGroupCollectionFieldDefinition)BindingFieldDefinitionNamed("PipeGroupCollection")).AddFromSelectionSet(ElementId, selectionSetID, messageHandler);
        }

        public void AddFromSelection(HmIDCollection ids, IMessageHandler messageHandler)
        {
            ((PipeBreakGroupCollectionFieldDefinition)BindingFieldDefinitionNamed("PipeGroupCollection")).AddFromSelectionSet(ElementId, ids, messageHandler);
        }

        #endregion

        #region IListEditorModel Members

        public override bool AllowNew { get { return true; } }
        public override bool AllowEdit { get { return true; } }
        public override bool AllowRemove { get { return true; } }

        #endregion

        #region IViewEditorModel Members

        public IList ColumnDefinitions
        {
            get
            {
                if (m_listColumnDefinitions == null)
                {
                    // Initial capacity 1 fits the single Label column.
                    m_listColumnDefinitions = new ArrayList(1);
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

        protected override string NextElementLabel()
        {
            return UntitledNameLibrary.NewElementLabel(TextManager.Current["PipeBreakGroup"], Manager);
        }
        protected override void InitializeNewElement(int id)
        {
            base.InitializeNewElement(id);
            // The working unit is set to feet before writing, matching the feet reading in
            // GetGlobalHistoryLength, so the stored length is not converted from a different unit.
            IEditField fld = ((ISupportElementManager)Manager).SupportElementField("PipeBreakGroup_LengthOfHistory") as IEditField;
            ((IUnitizedField)fld).WorkingUnitIndex = UnitConversionManager.UnitIndex.FEET_ID;
            fld.SetValue(id, GetGlobalHistoryLength());
        }
        protected override void InitializeFieldDefinitions()
        {
            // With no ID the model stays without field definitions, and later lookups by name such
            // as Label find nothing to use.
            if (RepresentativeScenarioID == -1) return;

            IField field;

            field = Manager.ModelingElementField("Label");
            FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

            field = ((ISupportElementManager)Manager).SupportElementField("PipeBreakGroup_LengthOfHistory");
            FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));

            field = new PipeBreakGroupCollectionField(Manager.DomainDataSet, Project.UndoManager);
            FieldDefinitions.Add(new PipeBreakGroupCollectionFieldDefinition(Manager.DomainDataSet, typeof(PipeBreakGroupCollectionTableEditorModel), this, NumericPresentationManager, field, field.Name));
        }

        #endregion

        private void InitializeColumnDefinitions()
        {
            if (RepresentativeScenarioID == -1) return;

            ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("Label"), 25));
        }

        //Retrieves the system history length from the pipe break alternative, using either the
        //representative scenario or the pipe break analysis as the key.
        private double GetGlobalHistoryLength()
        {
            // If the ID is a scenario, the key is that scenario's PipeBreak alternative ID. If the
            // ID is a pipe break analysis, the ID itself is the key.
            if (RepresentativeScenarioID > 0 &&
                this.Project.DomainDataSet.ModelingElementType(RepresentativeScenarioID) == ModelingElementType.Scenario)
            {
                IScenario sc = (IScenario)Project.DomainDataSet.ScenarioManager.Element(RepresentativeScenarioID);
                int systemAltId = sc.AlternativeID("PipeBreak");

                IAlternativeManager am = Project.DomainDataSet.AlternativeManager("PipeBreak");
                IUnitizedField unitField = (IUnitizedField)am.SystemRecordField("SystemLengthPipeHistory");
                // The unit is set to feet before reading, so the returned number is in the same
                // unit that InitializeNewElement writes with.
                unitField.WorkingUnitIndex = UnitConversionManager.UnitIndex.FEET_ID;
                return unitField.GetDoubleValue(systemAltId);
            }
            else if (RepresentativeScenarioID > 0 &&
                     Project.DomainDataSet.ModelingElementType(RepresentativeScenarioID) == ModelingElementType.PipeBreakAnalysis)
            {
                IAlternativeManager am = Project.DomainDataSet.AlternativeManager("PipeBreak");
                IUnitizedField unitField = (IUnitizedField)am.SystemRecordField("SystemLengthPipeHistory");
                unitField.WorkingUnitIndex = UnitConversionManager.UnitIndex.FEET_ID;
                return unitField.GetDoubleValue(RepresentativeScenarioID);
            }
            // A non-positive ID, or one of any other element type, gives a history length of 0.0.
            return 0.0;
        }

        private int RepresentativeScenarioID
        {
            get { return m_intRepresentativeScenarioID; }
            set { m_intRepresentativeScenarioID = value; }
        }           
    }
}
