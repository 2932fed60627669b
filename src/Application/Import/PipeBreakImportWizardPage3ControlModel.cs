/*
 * Backs the third page of the pipe break import wizard, where external fields are mapped to
 * project fields. It answers domain queries against the assigned project: link element types,
 * display units, element managers and supported fields. It tracks the chosen table link and field
 * link, and it builds the list of pipe break fields that can be mapped, based on the table format
 * kept in the shared wizard form model. PostDeactivate resets the external database link's
 * operation settings when the page is left.
 */
using System;
using System.Collections;

using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Domain;
using Syrofen.Support.Support;
using Syrofen.Support.Library;
using Syrofen.Framework.Security;
using Syrofen.Water.PipeBreak.Support.Import;

namespace Syrofen.Water.PipeBreak.Application.Import
{

	public class PipeBreakImportWizardPage3ControlModel :PipeBreakImportWizardControlModelBase
    {
        private IExternalTableLink m_externalTableLink;
        private HmExternalFieldLink m_externalFieldLink;
        private FieldCollection m_fieldsPipeBreak;
        private PipeBreakWizardFormModel m_formModelWizard;

        public PipeBreakImportWizardPage3ControlModel( PipeBreakWizardFormModel wizardFormModel, IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper) : base(assignedProject, externalDatabaseLink, arcGisHelper) 
		{
            m_formModelWizard = wizardFormModel;
		}

        #region IDisposable Members

        public override void Dispose()
        { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns only element types whose domain shape is Link, as decided by the model builder
        /// library for this project.
        /// </summary>
        public ArrayList GetElementTypesForShapeType()
        {
            return HmModelBuilderDomainLibrary.GetElementTypesForShapeType(DomainElementShapeType.Link,this.AssignedProject);
        }

        public bool IsLinkDomainType(int elementType)
        {
            return HmModelBuilderDomainLibrary.IsLinkDomainType(this.AssignedProject.DomainDataSet, elementType);
        }

        /// <summary>
        /// Looks up the numeric formatter by name and returns the unit it displays in. The
        /// formatter name must exist in the project's presentation manager.
        /// </summary>
        public Syrofen.Support.Units.Unit GetDisplayUnit(string formatterName)
        {
            return this.AssignedProject.NumericPresentationManager[formatterName].DisplayUnit;
        }

        public IField ModelingElementField(string fieldName, int elementType)
        {
            IDomainElementManager ideManager = this.AssignedProject.DomainDataSet.DomainElementManager(elementType);
            return ideManager.ModelingElementField(fieldName);
        }

        public string GetGISIDLabel()
        {
            IFieldType fieldType = this.AssignedProject.DomainDataSet.DomainDataSetType().ModelingElementType(ModelingElementType.Junction).FieldType("HMIModelingElementGISIDs");
            return fieldType.CollectionFieldType("GISID").Label;
        }

        /// <summary>
        /// The "as" cast gives null if the manager's supported fields are not a FieldCollection.
        /// </summary>
        public FieldCollection SupportedFieldsFor(int elementType)
        {
            return this.AssignedProject.DomainDataSet.DomainElementManager(elementType).SupportedFields() as FieldCollection;
        }

        public IModelingElementManager ManagerFor(int elementType)
        {
            return this.AssignedProject.DomainDataSet.DomainElementManager(elementType);
        }

		/// <summary>
		/// If the project's application model is not an IDomainApplicationModel, the cast passes
		/// null to the new control model.
		/// </summary>
		public QuickAttributeSelectionUserControlModel NewQuickAttributeSelectionUserControlModel(FieldCollection fields)
		{
			return new QuickAttributeSelectionUserControlModel(this.AssignedProject.ProjectManager.ApplicationModel as IDomainApplicationModel, fields, true, true);
		}

        /// <summary>
        /// Leaves the shared link set for a sync-in run that creates no selection sets for added or
        /// modified elements. Every later use of the same link sees these settings.
        /// </summary>
        public void PostDeactivate()
        {
            ExternalDatabaseLink.ShouldCreateSelectionSetWithAdded = false;
            ExternalDatabaseLink.ShouldCreateSelectionSetWithModified = false;
            ExternalDatabaseLink.ForgeOperation = HmEnumForgeOperation.SyncIn;
        }

		#endregion

		#region Public Properties

        public override string Description
        {
            get{ return TextManager.Current["PipeBreakImport_DescriptionPage3"]; }
        }

        /// <summary>
        /// Title for the wizard page.
        /// </summary>
        public override string Title
        {
            get{ return TextManager.Current["PipeBreakImport_TitlePage3"]; }
        }

        /// <summary>
        /// Choosing a table clears the chosen field link, so a field from the previous table is
        /// never kept alongside a new table. Assigning the same table again still clears it.
        /// </summary>
        public IExternalTableLink ExternalTableLink
        {
            get { return m_externalTableLink; }
            set 
            { 
                m_externalTableLink = value;
                ExternalFieldLink = null;
            }
        }

        public HmExternalFieldLink ExternalFieldLink
        {
            get { return m_externalFieldLink; }
            set 
            { 
                m_externalFieldLink = value;
            }
        }

        /// <summary>
        /// Reads through the chosen table, so a table link must be set before this is used.
        /// </summary>
        public ArrayList ExternalFieldLinks
        {
            get { return ExternalTableLink.ExternalFieldLinks; }
        }

        /// <summary>
        /// Rebuilt on every read, so it always reflects the current TableFormat. Each read also
        /// returns a new collection instance.
        /// </summary>
        public FieldCollection PipeBreakFields
        {
            get { InitializePipeBreakFields(); return m_fieldsPipeBreak; }
        }
        /// <summary>
        /// Kept in the wizard form model rather than in this page, so code holding the same form
        /// model sees the value chosen here.
        /// </summary>
        public int TableFormat
        {
            get { return PipeBreakWizardFormModel.TableFormat; }
            set { PipeBreakWizardFormModel.TableFormat = value; }
        }
		#endregion

        #region Private Methods
        /// <summary>
        /// Fields come from the IdahoPipe manager's PipeBreak group. The Breaks field leads the
        /// list only for the PipeBreakTable format. For example, PipeBreakTable yields five fields
        /// starting with PipeBreak_Breaks, and any other format yields the last four in the same
        /// order.
        /// </summary>
        private void InitializePipeBreakFields()
        {
            IDomainElementManager ideManager = this.AssignedProject.DomainDataSet.DomainElementManager((int)ModelingElementType.IdahoPipe);
            m_fieldsPipeBreak = new FieldCollection();
            if( TableFormat == (int)TableFormatType.PipeBreakTable)
            {
                m_fieldsPipeBreak.Add(ideManager.DomainElementField("PipeBreak_Breaks","PipeBreak"));
            }
            m_fieldsPipeBreak.Add(ideManager.DomainElementField("PipeBreak_UseLocalLengthPipeHistory","PipeBreak"));
            m_fieldsPipeBreak.Add(ideManager.DomainElementField("PipeBreak_LengthPipeHistory","PipeBreak"));
            m_fieldsPipeBreak.Add(ideManager.DomainElementField("PipeBreak_PipeBreakGroupID","PipeBreak"));
            m_fieldsPipeBreak.Add(ideManager.DomainElementField("PipeBreak_CostOfBreak", "PipeBreak"));
        }
		#endregion

        #region Private

        private PipeBreakWizardFormModel PipeBreakWizardFormModel
        {
            get { return m_formModelWizard;}
        }
        #endregion
	}
}
