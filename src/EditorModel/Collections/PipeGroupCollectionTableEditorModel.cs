/*
 * Table editor model over a collection field list in which each row is a pipe break group, showing
 * an IsActive checkbox, a read-only group reference and three per-group result columns. The
 * constructor stores the project and scenario delegate, subscribes to support element change
 * events and then builds field and column definitions; Dispose unsubscribes. When pipe break
 * groups are added, deleted or renamed, UpdatePipeBreakGroupCollection drops rows whose group no
 * longer exists and appends rows for new group IDs. Result columns map a row position to its group
 * ID and read the result for the scenario returned by the scenario delegate, showing the
 * notApplicable text when the value is NaN.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Syrofen.Domain;
using Syrofen.Domain.Collections;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Collections;
using Syrofen.Framework.EditorModel;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;
using Syrofen.Framework.Windows.Forms.XtraReports;

namespace Syrofen.Water.PipeBreak.EditorModel.Collections
{
	public class PipeGroupCollectionTableEditorModel : Syrofen.Framework.Adapting.SelectableCollectionElementTableEditorModelBase
	{
        private IDomainProject m_domainProject;
        /// <summary>
        /// Called on each result read to get the scenario ID, so result columns follow whatever
        /// scenario the delegate reports at that moment.
        /// </summary>
        private ElementIdDelegate m_scenarioIDDelegate;

        public PipeGroupCollectionTableEditorModel(ICollectionFieldListManager aicflm, string stringName, NumericPresentationManager anpm, IDomainProject domainProject, ElementIdDelegate scenarioIDDelegate)
            : base(aicflm, stringName, anpm)
        {
            m_domainProject = domainProject;
            m_scenarioIDDelegate = scenarioIDDelegate;
            // Events are wired before definitions are built; InitializeEvents reads DomainProject,
            // so m_domainProject must be assigned first.
            InitializeEvents();

            InitializeFieldDefinitions();
            InitializeColumnDefinitions();
        }
		public override bool IsSelectable(IFieldDefinition fd)
		{
            // Only the IsActive column is selectable; every other field definition returns false.
            if (fd.Name == "PipeGroupCollection_IsActive")
            {
                return true;
            }
            return false;
		}

        public int GroupElementIdAt(int aposition)
        {
            // The position is a row index in the collection list; the reference field returns the
            // pipe break group element ID stored in that row.
            ReferenceField groupField = new ReferenceField(CollectionFieldListManager.Field("PipeGroupCollection_PipeBreakGroupID") as IEditField);
            return (int)groupField.GetValue(aposition);
        }

        public override void Dispose()
        {
            // Unsubscribes before base disposal so no change event reaches a disposed model.
            DisposeEvents();
            base.Dispose();
        }

		#region Overrides
		public override bool AllowNew
		{
			get
			{
				return false;
			}
		}

		public override bool AllowEdit
		{
			get
			{
				return true;
			}
		}

		public override bool AllowRemove
		{
			get
			{
				return false;
			}
		}

		public override bool SupportsColumnLabelEditing
		{
			get
			{
				return false;
			}
		}

		public override bool SupportsSorting
		{
			get
			{
				return false;
			}
		}
        #endregion

        //==============================================
        // Protected Member Functions
        //==============================================
        protected override void InitializeFieldDefinitions()
        {
            if (this.DomainProject == null)
            {
                return;
            }
            IField field = this.CollectionFieldListManager.Field("PipeGroupCollection_IsActive");

            this.FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, (field as IEditField).DefaultValue));

            // The group column is a pick-only choice list fed by GetGroups, shown by Key and
            // stored by Value, and marked read-only with SetValues disabled.
            field = new ReferenceField(this.CollectionFieldListManager.Field("PipeGroupCollection_PipeBreakGroupID") as IEditField);
            this.FieldDefinitions.Add(new ChoiceDomainFieldDefinition(this, field, field.Name, (field as IEditField).DefaultValue));
            ((ChoiceDomainFieldDefinition)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).PickOnly = true;
            ((ChoiceDomainFieldDefinition)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).ChoiceDisplayMember = "Key";
            ((ChoiceDomainFieldDefinition)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).ChoiceValueMember = "Value";
            ((ChoiceDomainFieldDefinition)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).ChoicesDelegate = GetGroups;
            ((ChoiceDomainFieldDefinition)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).SupportsNoPositionChoicesDelegate = true;
            ((FieldDefinitionBase)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).ReadOnly = true;
            ((DomainFieldDefinition)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).SetSupportsSetValues(false);

            // Each result column uses a GetValueDelegate that converts the row position into a
            // group ID before reading the result.
            field = this.DomainDataSet.FieldManager.ResultField("PipeBreakGroupResults_TotalPipeLength", "PipeBreakNumericalEngine", "PipeBreakGroupResults");
            this.FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (field as IResultNonTimeVariantField), this.DomainDataSet.ScenarioManager, this.NumericPresentationManager[(field as IDomainField).FieldType.NumericFormatterName]));
            ((ResultFieldDefinitionBase)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).GetValueDelegate = GetGroupPipeLengthValue;

            field = this.DomainDataSet.FieldManager.ResultField("PipeBreakGroupResults_TotalNumberOfBreaks", "PipeBreakNumericalEngine", "PipeBreakGroupResults");
            // The break count column has no unit formatter, unlike the length and rate columns.
            this.FieldDefinitions.Add(new NonUnitizedResultNonTimeVariantFieldDefinition(this, (field as IResultNonTimeVariantField), this.DomainDataSet.ScenarioManager));
            ((ResultFieldDefinitionBase)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).GetValueDelegate = GetGroupBreaksValue;

            field = this.DomainDataSet.FieldManager.ResultField("PipeBreakGroupResults_GroupBreakRate", "PipeBreakNumericalEngine", "PipeBreakGroupResults");
            this.FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (field as IResultNonTimeVariantField), this.DomainDataSet.ScenarioManager, this.NumericPresentationManager[(field as IDomainField).FieldType.NumericFormatterName]));
            ((ResultFieldDefinitionBase)this.FieldDefinitions[this.FieldDefinitions.Count - 1]).GetValueDelegate = GetGroupBreakRateValue;
        }

        //----------------------------------------------
        protected override void InitializeColumnDefinitions()
        {
            if (this.DomainProject == null)
            {
                return;
            }
            // Columns are looked up by field name, so InitializeFieldDefinitions must run first,
            // as the constructor does; widths are 10, 40, 40, 40 and 35.
            this.ColumnDefinitions.Add(
                new ColumnDefinition(FieldDefinitionNamed("PipeGroupCollection_IsActive"), 10)
                );
            this.ColumnDefinitions.Add(
                new ColumnDefinition(FieldDefinitionNamed("PipeGroupCollection_PipeBreakGroupID"), 40)
                );
            this.ColumnDefinitions.Add(
                new ColumnDefinition(FieldDefinitionNamed("PipeBreakGroupResults_TotalPipeLength"), 40)
                );
            this.ColumnDefinitions.Add(
                new ColumnDefinition(FieldDefinitionNamed("PipeBreakGroupResults_TotalNumberOfBreaks"), 40)
                );
            this.ColumnDefinitions.Add(
                new ColumnDefinition(FieldDefinitionNamed("PipeBreakGroupResults_GroupBreakRate"), 35)
                );
        }


        private void InitializeEvents()
        {
            this.DomainProject.ProjectManager.ApplicationModel.SupportElementEventChannel.ElementsChanged += new DomainElementsChangeHandler(PipeBreakGroup_ElementsChanged);
        }

        private void DisposeEvents()
        {
            // A new delegate over the same method and target compares equal, so this removes the
            // handler added in InitializeEvents.
            this.DomainProject.ProjectManager.ApplicationModel.SupportElementEventChannel.ElementsChanged -= new DomainElementsChangeHandler(PipeBreakGroup_ElementsChanged);
        }

        private void UpdatePipeBreakGroupCollection(HmIDCollection elementIDs)
        {
            ReferenceField groupField = new ReferenceField(this.CollectionFieldListManager.Field("PipeGroupCollection_PipeBreakGroupID") as IEditField);
            // Maps each row's group ID to a Pair of whether that group still exists and the row
            // position; a group ID repeated in two rows makes Dictionary.Add throw
            // ArgumentException.
            IDictionary<int, Pair> dictionary = new Dictionary<int, Pair>(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                dictionary.Add((int)groupField.GetValue(i), new Pair(this.DomainProject.DomainDataSet.Exists((int)groupField.GetValue(i)), i));
            }
            List<int> positionsToDelete = new List<int>(this.Count);
            foreach (KeyValuePair<int, Pair> kvp in dictionary)
            {
                if (!(bool)kvp.Value.Key)
                {
                    positionsToDelete.Add((int)kvp.Value.Value);
                }
            }
            // Positions are sorted and deleted from highest to lowest so earlier deletions do not
            // shift rows still waiting; deleting rows 1 and 3 removes 3 first, keeping row 1 in
            // place.
            positionsToDelete.Sort();
            for (int i = positionsToDelete.Count - 1; i > -1; i--)
            {
                this.CollectionFieldListManager.Delete(positionsToDelete[i]);
            }
            // The dictionary was built before the deletions, so a deleted group's ID is still a
            // key and is not re-added; with rows {5, 8} and event IDs {8} after deleting group 8,
            // the row for 8 is removed and none is added.
            for (int i = 0; i < elementIDs.Count; i++)
            {
                if (!dictionary.ContainsKey(elementIDs[i]))
                {
                    int rIndex = this.CollectionFieldListManager.Add();
                    groupField.SetValue(rIndex, elementIDs[i]);
                }
            }
            // Element indices are rebuilt after rows change, then listeners are told to refresh.
            this.InitializeElementIndices();
            OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.Refreshed, new ArrayList()));
        }

        private IDomainProject DomainProject
        {
            get
            {
                return m_domainProject;
            }
        }
        private IDomainDataSet DomainDataSet
        {
            get
            {
                return this.DomainProject.DomainDataSet;
            }
        }
        private ElementIdDelegate ScenarioIDDelegate
        {
            get
            {
                return m_scenarioIDDelegate;
            }
        }

        //==============================================
        // Private Member Functions
        //==============================================

        private IList GetGroups(IFieldDefinition fd, int id)
        {
            IList entries = null;
            // With the project closed, the only choice is the localized none entry with value 0.
            if (!this.DomainProject.IsOpen)
            {
                entries = new ArrayList();
                entries.Add(new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0));
            }
            else
            {
                ISupportElementManager manager = DomainDataSet.SupportElementManager("PipeBreakGroup");
                // Choices come from the PipeBreakGroup support element manager, formatted by the
                // project's element identifier format.
                ModelingElementManagerWrapper wrapper = new ModelingElementManagerWrapper(manager, true, this.DomainProject.Options.ElementIdentifierFormat);
                entries = wrapper.AvailableChoices(fd, id);
            }
            return entries;
        }

        private object GetGroupPipeLengthValue(IFieldDefinition fd, int id)
        {
            int groupID = GroupElementIdAt(id);
            IResultNonTimeVariantField field = DomainDataSet.FieldManager.ResultField("PipeBreakGroupResults_TotalPipeLength", "PipeBreakNumericalEngine", "PipeBreakGroupResults") as IResultNonTimeVariantField;
            // The result is cast to double; a NaN result is replaced with the localized
            // notApplicable text, so the cell then holds a string.
            double result = (double)field.GetValue(groupID, ScenarioIDDelegate());
            if (Double.IsNaN(result))
            {
                return TextManager.Current["notApplicable"];
            }
            return result;
        }

        private object GetGroupBreaksValue(IFieldDefinition fd, int id)
        {
            int groupID = GroupElementIdAt(id);
            IResultNonTimeVariantField field = DomainDataSet.FieldManager.ResultField("PipeBreakGroupResults_TotalNumberOfBreaks", "PipeBreakNumericalEngine", "PipeBreakGroupResults") as IResultNonTimeVariantField;
            // The break count is not cast; only a double NaN is replaced, and any other value is
            // returned unchanged.
            object result = field.GetValue(groupID, ScenarioIDDelegate());
            if (result is double && Double.IsNaN((double)result))
            {
                return TextManager.Current["notApplicable"];
            }
            return result;
        }

        private object GetGroupBreakRateValue(IFieldDefinition fd, int id)
        {
            int groupID = GroupElementIdAt(id);
            IResultNonTimeVariantField field = DomainDataSet.FieldManager.ResultField("PipeBreakGroupResults_GroupBreakRate", "PipeBreakNumericalEngine", "PipeBreakGroupResults") as IResultNonTimeVariantField;
            double result = (double)field.GetValue(groupID, ScenarioIDDelegate());
            if (Double.IsNaN(result))
            {
                return TextManager.Current["notApplicable"];
            }
            return result;
        }

        private void PipeBreakGroup_ElementsChanged(object sender, DomainElementsChangedEventArgs e)
        {
            // Only changes to pipe break groups reach this table. Added, deleted and renamed
            // elements rebuild the rows, and a refresh only redraws them.
            if (e.ElementTypeID == (int)ModelingElementType.PipeBreakGroup)
            {
                // Change types other than the four listed are ignored.
                switch (e.ElementChangeType)
                {
                    case ElementChangeType.Added:
                    case ElementChangeType.Deleted:
                    case ElementChangeType.Renamed:
                        UpdatePipeBreakGroupCollection(e.ElementIds);
                        break;
                    case ElementChangeType.Refreshed:
                        OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.Refreshed, new ArrayList()));
                        break;
                }
            }

        }

	}
}
