/*
 * Backs the editor form for one pipe-break alternative, identified by the id passed to the
 * constructor along with the parent table form model, a zoom callback, a feature manager and a
 * parent UI model. Two editor models, a system-record model and a table model, are created on
 * first property access and then reused from fields. The table model is built from the current
 * project's domain data set and initialized once. ShowReport merges both models' report sections
 * into one generated report and wraps the work in showing-report and report-finished notifications
 * on the application event channel.
 */
#region Namespaces

using System.Collections.Generic;

using Syrofen.Support.User;
using Syrofen.Support.Support;
using Syrofen.Framework;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.Framework.Windows.Forms.XtraReports.Support;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.XtraReports.EditorModel;
using Syrofen.Framework.Windows.Forms.Forms;


using Syrofen.Domain;

using Syrofen.Water.PipeBreak.EditorModel.Alternatives;
using Syrofen.Water.PipeBreak.EditorModel.Domain;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.Mapping.Support;


#endregion

namespace Syrofen.Water.PipeBreak.Application.Alternatives
{
    public class PipeBreakAlternativeEditorFormModel : SyrofenFormModel
    {

        #region Member Variables

        /// <summary>
        /// The parent table form model; the system editor model, the alternative type name, the
        /// project label and the alternative label are all read through it.
        /// </summary>
        AlternativeRecordTableFormModelBase m_AlternativeRecordTableFormModel;
        PipeBreakAlternativeRecordTableEditorModel m_tableModelPipeBreak;
        PipeBreakSystemAlternativeRecordEditorModel m_editorModelPipeBreakSystemAlternative;

        /// <summary>
        /// Id used to look the alternative up in the current project's pipe-break alternative
        /// manager, and passed on to the wizard and report generators.
        /// </summary>
        int m_intAlternativeId;

        /// <summary>
        /// May be null; ZoomToElement then does nothing and returns false.
        /// </summary>
        ZoomToElementHandler m_zoomToElement;
        IFeatureManager m_featureManager;

        IParentFormUIModel m_parentFormUIModel;

        /// <summary>
        /// Setting OwnerWindow also pushes the value onto the table editor model, which creates and
        /// initializes that model if it does not exist yet.
        /// </summary>
        object m_ownerWindow;

        #endregion

        #region Static Constructor, Constructors, and Destructor

		public PipeBreakAlternativeEditorFormModel(IApplicationModel aapplicationModel, AlternativeRecordTableFormModelBase alternativeRecordTableFormModel, int alternativeID, ZoomToElementHandler zoomToElement, IFeatureManager featureManager, IParentFormUIModel parentFormUIModel)
            :
				base("PipeBreakAlternativeFormModel", aapplicationModel)
		{
            m_featureManager = featureManager;
            m_zoomToElement = zoomToElement;
            m_AlternativeRecordTableFormModel = alternativeRecordTableFormModel;
            m_intAlternativeId = alternativeID;
            m_parentFormUIModel = parentFormUIModel;
        }

        #endregion

        #region Framework Methods
        
        /// <summary>
        /// Returns a new wizard form model on each call, bound to this alternative id and feature
        /// manager; nothing is cached here.
        /// </summary>
        public PipeBreakWizardFormModel NewPipeBreakWizardFormModel() 
        {
            // The "as" cast leaves project null when the current project is not an IDomainProject,
            // and that null goes straight into the wizard model.
            IDomainProject project = DomainApplicationModel.ProjectManager.CurrentProject as IDomainProject;

            PipeBreakWizardFormModel formModel = new PipeBreakWizardFormModel(base.DomainApplicationModel, project , null, true, AlternativeId, FeatureManager);

            return formModel;
        } 


		public void ShowReport(MeasureStringDelegate measureStringDelegate)
		{

			// The order of this array sets the section order of the report: system record sections
			// come before table sections.
			IEditorModel []editorModels=new IEditorModel [] {PipeBreakSystemEditorModel, PipeBreakAlternativeTableModel};


			// The finally below raises ShowReportFinished on every way out of this block,
			// including an exception from the lookup or the report run.
			try
			{
				IDomainDataSet domainDataSet = ((IDomainProject) DomainApplicationModel.ProjectManager.CurrentProject).DomainDataSet;

				// These direct casts throw InvalidCastException if the project is not a domain
				// project or the element is not an alternative.
				IAlternative alternative = (IAlternative) domainDataSet.AlternativeManager(AlternativeManagerType.PipeBreak).Element(AlternativeId);
				//Set alternatvieLabel
				string label = alternative.Label;

				DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.ShowingReport);

				ReportGeneratorCollection reportGeneratorCollection = new ReportGeneratorCollection(editorModels.Length);

				reportGeneratorCollection.Label = TextManager.Current["AlternativeReportDialogTitle", label];
				// A single generator gathers the sections of every editor model, so the user gets
				// one report titled with the alternative label.
				IReportGenerator reportGenerator = new XtraReportGenerator(Name, reportGeneratorCollection.Label, 0, AlternativeId);

				foreach (IEditorModel editorModel in editorModels)
				{
					// The system-record check comes first; any other model must be a table model,
					// and the casts in the next branch assume the pipe-break table type.
					if (editorModel is SystemAlternativeRecordEditorModelBase)
					{
						IReportGenerator systemReportGenerator = ((SystemAlternativeRecordEditorModelBase) editorModel).NewReportGenerator(((SystemAlternativeRecordEditorModelBase) editorModel).ElementId);
						reportGenerator.ReportSections.AddRange(systemReportGenerator.ReportSections);
					}
					else if (editorModel is ITableEditorModel)
					{
						((AlternativeRecordTableEditorModelBase) editorModel).InitializeEditorModel();
						((ISelectableTableEditorModel) editorModel).FilterContext = new TableEditorFilterContext[0];
						((ISelectableTableEditorModel) editorModel).SortContext = new TableEditorSortContext[0];
						((ISelectableTableEditorModel) editorModel).ApplySortFilter();
						// Filter and sort were cleared and reapplied just above, so the table
						// sections cover every row no matter how the user had filtered or sorted
						// the grid.
						IReportGenerator tableReportGenerator = ((PipeBreakAlternativeRecordTableEditorModel) editorModel).NewReportGenerator(AlternativeId);
						reportGenerator.ReportSections.AddRange(tableReportGenerator.ReportSections);
					}
				}

				reportGeneratorCollection.Add(reportGenerator);

				// The using block disposes the report model after the report opens, and also when
				// running it throws.
				using (XtraGenericReportModel xtraReportFormModel = new XtraGenericReportModel(DomainApplicationModel.ProjectManager.CurrentProject, reportGeneratorCollection))
				{
					xtraReportFormModel.MeasureStringDelegate = measureStringDelegate;
					xtraReportFormModel.UsePageBreak = false;

					EyeCandyProgressForm eyeCandy = new EyeCandyProgressForm(xtraReportFormModel, ApplicationModel.UserInterface.OwnerWindow);

					try
					{
						// OpenReport is called only when RunReport returns true.
						if ( xtraReportFormModel.RunReport() )
						{
							xtraReportFormModel.OpenReport();
						}
					}
					finally
					{
						// Closes every form through FormManager whether or not the report ran.
						FormManager.Current.CloseAll();
					}
				}
			}
			finally
			{
				DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.ShowReportFinished);
			}
		}
        /// <summary>
        /// Returns true only when a zoom callback was supplied and has been invoked with the
        /// element id.
        /// </summary>
        public bool ZoomToElement(int elementID)
        {
            if (m_zoomToElement != null)
            {
                m_zoomToElement(elementID);
                return true;
            }

            return false;
        }

        #endregion

        #region Overrides

        public override string HelpId
        {
            get { return "75004"; }
        }

        #endregion

        #region Properties


        /// <summary>
        /// Obtained from the table form model on first access and cached; the cast throws if that
        /// model returns a different system editor type.
        /// </summary>
        public PipeBreakSystemAlternativeRecordEditorModel PipeBreakSystemEditorModel
        {
            get
            {
                if (m_editorModelPipeBreakSystemAlternative == null)
                {
                    m_editorModelPipeBreakSystemAlternative = (PipeBreakSystemAlternativeRecordEditorModel) AlternativeRecordTableFormModel.GetNewSystemRecordEditorModel();
                }

                return m_editorModelPipeBreakSystemAlternative;
            }
        }

        /// <summary>
        /// Holds the model that was used to construct this alternative.
        /// </summary>
        public AlternativeRecordTableFormModelBase AlternativeRecordTableFormModel
        {
            get { return m_AlternativeRecordTableFormModel; }
        }


        /// <summary>
        /// Built and initialized on the first get; later gets return the same initialized instance
        /// without initializing it again.
        /// </summary>
        public PipeBreakAlternativeRecordTableEditorModel PipeBreakAlternativeTableModel
        {
            get
            {
                if (m_tableModelPipeBreak == null)
                {
                    m_tableModelPipeBreak = NewPipeBreakAlternativeTableModel();
                    m_tableModelPipeBreak.InitializeEditorModel();
                }

                return m_tableModelPipeBreak;
            }
        }

        public object OwnerWindow
        {
            get { return m_ownerWindow; }
            set
            {
                m_ownerWindow = value;
                ((PipeAlternativeTableEditorModel)(PipeBreakAlternativeTableModel.TableEditorModel)).OwnerWindow = value;
            }
        }

        public string AlternativeTypeName
        {
            get { return AlternativeRecordTableFormModel.AlternativeTypeName; }
        }

        public string CurrentProjectLabel
        {
            get { return AlternativeRecordTableFormModel.CurrentProjectLabel; }
        }

        #endregion

        #region Methods

        public string AlternativeLabel()
        {
            return AlternativeRecordTableFormModel.AlternativeLabel;
        }

        #endregion

        #region Helper Properties and Methods

        // Helper function to create the table model for this alternative
        private PipeBreakAlternativeRecordTableEditorModel NewPipeBreakAlternativeTableModel()
        {
            // Builds a PipeAlternativeTableEditorModel over the pipe-break alternative element
            // manager, then wraps it in the record table editor model. Both share the numeric
            // presentation manager, the undo manager, the element event channel and the project.
            IDomainDataSet domainDataSet = ((IDomainProject) DomainApplicationModel.ProjectManager.CurrentProject).DomainDataSet;

            IAlternative alternative = (IAlternative) domainDataSet.AlternativeManager(AlternativeManagerType.PipeBreak).Element(AlternativeId);

            //Get the base Alternate Table 
            IDomainElementType alternativeBaseElementType = domainDataSet.DomainDataSetType().DomainElementType(DomainElementType.PipeBreakAlternative);
            IDomainElementManager alternativeManager = domainDataSet.DomainElementManager(DomainElementType.PipeBreakAlternative);

            PipeAlternativeTableEditorModel alternativeModel = new PipeAlternativeTableEditorModel(alternativeManager, 
                                                                                                        CurrentNumericPresentationManager, 
                                                                                                        DomainApplicationModel.DomainElementEventChannel, 
                                                                                                        DomainApplicationModel.ProjectManager.CurrentProject.UndoManager,
                                                                                                        DomainApplicationModel.ProjectManager.CurrentProject as IDomainProject,
                                                                                                        alternative, m_parentFormUIModel);

            PipeBreakAlternativeRecordTableEditorModel alternativeEditorModel = new PipeBreakAlternativeRecordTableEditorModel(
																			alternativeModel,
																			alternative,
																			alternativeBaseElementType,
																			alternativeManager,
																			CurrentNumericPresentationManager,
																			DomainApplicationModel.ProjectManager.CurrentProject.UndoManager,
																			DomainApplicationModel.DomainElementEventChannel,
                                                                            DomainApplicationModel.ProjectManager.CurrentProject as IDomainProject);

            return alternativeEditorModel;
        }

        #endregion

        #region Properties

        private int AlternativeId
        {
            get
            {
                return m_intAlternativeId;
            }
        }

        IFeatureManager FeatureManager 
        {
            get { return m_featureManager; }
        }

        

        #endregion
    }

}
