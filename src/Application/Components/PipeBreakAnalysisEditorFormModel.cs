/*
 * Backs the pipe break analysis editor form for one assigned project. It builds the list model of
 * pipe break analyses and the pipe table model of conduits on first use, and drives the pipe break
 * numerical engine for validation and computation. Validate and Compute follow the same steps:
 * initialize the engine, close earlier results, announce AnalysisStarted, clear the notifications
 * and run. On an engine error they copy its notifications, and they announce AnalysisFinished in
 * every case. Other methods read the selected analysis's representative scenario ID to set the
 * table's scenario, switch the active scenario for a while, or decide whether import is allowed.
 */
using System;
using System.Collections;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Mapping.Support;
using Syrofen.Water.PipeBreak.Calculations;
using Syrofen.Water.PipeBreak.Calculations.Domain;
using Syrofen.Water.PipeBreak.Domain;
using Syrofen.Water.PipeBreak.EditorModel.Components;
using Syrofen.Water.PipeBreak.EditorModel.Domain;
using Syrofen.Water.PipeBreak.Support;
using Syrofen.Water.PipeBreak.Application.Import;

namespace Syrofen.Water.PipeBreak.Application.Components
{
    /// <summary>
    /// Only the two model getters check IsProjectAvailable; the other members read
    /// AssignedProject.DomainDataSet directly.
    /// </summary>
    public class PipeBreakAnalysisEditorFormModel : SyrofenFormModel
    {
        /// <summary>
        /// Analyses are handled through a support element manager, while conduits are handled
        /// through a domain element manager.
        /// </summary>
        private const int PipeBreakAnalysisClassID = (int)ModelingElementType.PipeBreakAnalysis;
        private const int ConduitClassID = (int)ModelingElementType.IdahoPipe;

        private PipeTableEditorModel         m_pipeTableModel;
        private PipeBreakAnalysisListViewEditorModel m_listViewModel;
        /// <summary>
        /// Held as IProject; the AssignedProject property casts it with as, so a project that is
        /// not an IDomainProject reads as null there.
        /// </summary>
        private IProject                m_assignedProject;
        /// <summary>
        /// Handed to the engine's Initialize in both Validate and Compute; it stays null until a
        /// caller sets the property.
        /// </summary>
        private ProgressIndicatorDelegate   m_progressIndicatorDelegate;
        private IParentFormUIModel          m_parentFormUIModel;
        /// <summary>
        /// Only SetActiveScenario writes this, before it switches to the analysis's representative
        /// scenario.
        /// </summary>
        private int                         m_intActiveScenarioID;
        private ISyrofenArcGisHelper m_arcGisHelper;
        private IFeatureManager      m_featureManager; 

        /// <summary>
        /// Raised by RefreshScenarios, which runs in Compute's finally block, so handlers get both
        /// events even when the engine run failed.
        /// </summary>
        public event EventHandler AnimationStarted;
        public event EventHandler AnimationCompleted;

        public override string HelpId
        {
            get
            {
                return "75002"; 
            }
        }

        public IScenarioEventChannel ScenarioEventChannel
        {
            get
            {
                return DomainApplicationModel.ScenarioEventChannel; 
            }
        }

        public IApplicationEventChannel ApplicationEventChannel
        {
            get
            {
                return DomainApplicationModel.ApplicationEventChannel;
            }
        }


        /// <summary>
        /// The project manager is returned as the project event channel, so it must implement that
        /// interface.
        /// </summary>
        public IProjectEventChannel ProjectEventChannel
        {
            get
            {
                return DomainApplicationModel.ProjectManager; 
            }
        }


        /// <summary>
        /// Created on first read over the pipe break analysis support element manager. While the
        /// project is missing or closed it returns null and caches nothing, so a later read after
        /// the project opens builds the model.
        /// </summary>
        public PipeBreakAnalysisListViewEditorModel PipeBreakListViewModel
        {
            get
            {
                if (m_listViewModel == null)
                {
                    if (!IsProjectAvailable())
                    {
                        return null; 
                    }

                    IDomainProject domainProject = AssignedProject; 

                    m_listViewModel = new PipeBreakAnalysisListViewEditorModel(
                        domainProject.DomainDataSet.SupportElementManager(PipeBreakAnalysisClassID), 
                        domainProject.NumericPresentationManager, DomainApplicationModel.SupportElementEventChannel, domainProject.UndoManager, domainProject); 
                }
                return m_listViewModel; 
            }
        }

        /// <summary>
        /// Built on first read over the conduit domain element manager and the domain element event
        /// channel; null while the project is unavailable, like the list model.
        /// </summary>
        public PipeTableEditorModel PipeTableModel
        {
            get
            {
                if (m_pipeTableModel == null)
                {
                    if (!IsProjectAvailable())
                    {
                        return null; 
                    }

                    IDomainProject domainProject = AssignedProject; 

                    m_pipeTableModel = new PipeTableEditorModel(domainProject.DomainDataSet.DomainElementManager(ConduitClassID), 
                                                                domainProject.NumericPresentationManager, DomainApplicationModel.DomainElementEventChannel, domainProject.UndoManager, domainProject);
                }
                return m_pipeTableModel; 
            }
        }

        /// <summary>
        /// Title text from the text manager, with the project label as its argument; this getter
        /// makes no availability check.
        /// </summary>
        public override string Label
        {
            get
            {
                return TextManager.Current[@"PipeBreakAnalysisTitle", AssignedProject.Label]; 
            }
        }

        public ProgressIndicatorDelegate ProgressIndicatorDelegate
        {
            get
            {
                return m_progressIndicatorDelegate; 
            }
            set
            {
                m_progressIndicatorDelegate = value; 
            }
        }

        /// <summary>
        /// Stores the collaborators only; no model or engine is touched until a property or method
        /// needs it.
        /// </summary>
        public PipeBreakAnalysisEditorFormModel(IApplicationModel aapplicationModel, IProject assignedProject, 
            IParentFormUIModel parentFormUIModel, ISyrofenArcGisHelper arcGISHelper, IFeatureManager featureManager) : base(@"PipeBreakAnalysis", aapplicationModel) 
        {
            this.m_assignedProject = assignedProject; 
            this.m_parentFormUIModel = parentFormUIModel; 
            m_arcGisHelper = arcGISHelper;
            m_featureManager = featureManager;
        }

        
        /// <summary>
        /// Disposes whichever models were created and clears both fields, so a getter read
        /// afterwards would build a new model; the base class is disposed last.
        /// </summary>
        public override void Dispose()
        {
            if (m_listViewModel != null)
            {
                m_listViewModel.Dispose(); 
            }

            m_listViewModel = null; 

            if (m_pipeTableModel != null)
            {
                m_pipeTableModel.Dispose(); 
            }

            m_pipeTableModel = null; 

            base.Dispose();
        }

        /// <summary>
        /// Used at the domain layer to perform a validation step. 
        /// </summary>
        public void Validate()
        {
            // The engine is looked up by name on every call and initialized before use, and
            // results from earlier runs are closed before this validation starts.
            IPipeBreakAnalysisNumericalEngine engine = (IPipeBreakAnalysisNumericalEngine) AssignedProject.DomainDataSet.NumericalEngine(@"PipeBreakNumericalEngine");
            engine.Initialize(ProgressIndicatorDelegate, true);
            ((IPipeBreakAnalysisResultDataConnection) engine.ResultDataConnection).CloseAllResults();

            // Here the analysis manager is looked up by class name, while the list model is built
            // with the class ID constant.
            ISupportElementManager manager = AssignedProject.DomainDataSet.SupportElementManager(@"PipeBreakAnalysis"); 
            
            try
            {
                // Listeners hear AnalysisStarted before the notification list is cleared and
                // refreshed, so old messages are gone before the engine reports new ones.
                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisStarted);
                ((ICollectionFieldListManager) AssignedProject.UserNotificationManager).Clear();
                AssignedProject.UserNotificationManager.Refresh();
                // Only the analysis selected in the list view is validated.
                engine.Validate(manager.Element(PipeBreakListViewModel.ElementId) );
            }
            catch (Syrofen.Calculations.Support.EngineFatalErrorException exception)
            {
                // Fatal errors and warnings are handled the same way here: the engine's
                // notifications go into the project list, listeners get AnalysisFailed, and the
                // same warning box is shown.
                AssignedProject.UserNotificationManager.AddRange( exception.UserNotifications );
                AssignedProject.UserNotificationManager.Refresh();
                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisFailed);
                MessageBoxLibrary.ShowWarning(TextManager.Current[@"PipeBreakValidationReturnedMessages"], ApplicationModel.Description.Label);
            }
            catch (Syrofen.Calculations.Support.EngineWarningsException exception)
            {
                AssignedProject.UserNotificationManager.AddRange(exception.UserNotifications);
                AssignedProject.UserNotificationManager.Refresh();
                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisFailed);
                MessageBoxLibrary.ShowWarning(TextManager.Current[@"PipeBreakValidationReturnedMessages"], ApplicationModel.Description.Label);
            }
            finally
            {
                // Runs after success and after either handled exception, so AnalysisFinished
                // always follows AnalysisStarted; exceptions of other types still propagate after
                // this runs.
                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisFinished); 
            }
		}

		/// <summary>
		/// Used at the domain layer to perform a computation step. 
		/// </summary>
		public void Compute(bool batch)
		{
            IPipeBreakAnalysisNumericalEngine engine = (IPipeBreakAnalysisNumericalEngine) AssignedProject.DomainDataSet.NumericalEngine(@"PipeBreakNumericalEngine");
            engine.Initialize(ProgressIndicatorDelegate, true);
            ((IPipeBreakAnalysisResultDataConnection) engine.ResultDataConnection).CloseAllResults();

            ISupportElementManager manager = AssignedProject.DomainDataSet.SupportElementManager(@"PipeBreakAnalysis");
            
            ModelingElementCollection elementCollection = new ModelingElementCollection();

            // A single run takes the selected analysis, and a batch run takes every listed
            // analysis in list order. For example, three rows with batch true put three elements
            // into one Run call.
            if (!batch)
            {
                elementCollection.Add( manager.Element( PipeBreakListViewModel.ElementId) ); 
            }
            else
            {
                for (int i = 0; i < PipeBreakListViewModel.Count; i ++)
                {
                    elementCollection.Add(manager.Element( PipeBreakListViewModel.ElementIdAt(i))); 
                }
            }

            try
            {
                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisStarted);
                ((ICollectionFieldListManager)AssignedProject.UserNotificationManager).Clear();
                AssignedProject.UserNotificationManager.Refresh();
                // The engine receives the whole collection in a single call.
                engine.Run(elementCollection); 
            }
            catch(Syrofen.Calculations.Support.EngineFatalErrorException exception )
            {
                AssignedProject.UserNotificationManager.AddRange(exception.UserNotifications);
                AssignedProject.UserNotificationManager.Refresh();                
                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisFailed);
                MessageBoxLibrary.ShowWarning(TextManager.Current[@"PipeBreakFailed"] , ApplicationModel.Description.Label);
            }
            catch(Syrofen.Calculations.Support.EngineWarningsException exception )
            {
                // Warnings differ from fatal errors here only in the message text shown; both
                // report AnalysisFailed.
                AssignedProject.UserNotificationManager.AddRange(exception.UserNotifications);
                AssignedProject.UserNotificationManager.Refresh();

                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisFailed);
                MessageBoxLibrary.ShowWarning(TextManager.Current[@"PipeBreakWarnings"], ApplicationModel.Description.Label);
            }
            finally
            {
                // Scenario notices go out before AnalysisFinished, whether the run succeeded or
                // failed.
                RefreshScenarios( batch ); 
                DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this, ApplicationChangeType.AnalysisFinished);
            }
		}

        /// <summary>
        /// Passes the given ID straight to the pipe table model.
        /// </summary>
        public void SetRepresentativeScenarioID(int scenarioID)
        {
            PipeTableModel.SetRepresentativeScenarioID( scenarioID );
        }

        /// <summary>
        /// Uses 0 when no analysis is selected (ElementId below 0); otherwise it uses the selected
        /// analysis's representative scenario ID. For example, ElementId -1 sends 0 to the table
        /// model.
        /// </summary>
        public void SetRepresentativeScenarioID()
        {
            int scenarioID = 0; 

            if (PipeBreakListViewModel.ElementId > -1)
            {
                ReferenceField field = new ReferenceField(AssignedProject.DomainDataSet.FieldManager.SupportElementField("PipeBreakAnalysis_RepresentativeScenarioID",
                     "PipeBreakAnalysis") as IEditField);

                // The cast requires the field value to be a boxed int.
                scenarioID = (int) field.GetValue(  PipeBreakListViewModel.ElementId ); 
            }                     
            
            PipeTableModel.SetRepresentativeScenarioID( scenarioID );
        }

        /// <summary>
        /// Subscribes to the helper's FormClosed before running the command, so the list and table
        /// are committed when the group form closes. The command receives the owner window, the
        /// helper and the representative scenario ID, which is 0 when there is no valid selection.
        /// </summary>
        public void OpenPipeGroupEditor(object ownerWindow)
        {
            PipeBreakGroupEventHelper helper = new PipeBreakGroupEventHelper(this);
            helper.FormClosed += new EventHandler(PipeBreakGroupForm_Closed);

            ParentFormUIModel.ExecuteCommand(CommandType.PipeBreakGroupForm,
                new object[] {ownerWindow, helper, GetRepresentativeScenarioID(PipeBreakListViewModel.ElementId)});
        }
 
        /// <summary>
        /// Saves the current active scenario ID even when no switch follows. It then switches only
        /// to a representative scenario ID that is positive and exists in the data set.
        /// ResetActiveScenario switches back afterwards.
        /// </summary>
        public void SetActiveScenario()
        {
            m_intActiveScenarioID = AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID; 

            ReferenceField field = new
			    ReferenceField(AssignedProject.DomainDataSet.FieldManager.SupportElementField(@"PipeBreakAnalysis_RepresentativeScenarioID", 
				@"PipeBreakAnalysis") as IEditField);

            int intScenarioID = (int) field.GetValue(PipeBreakListViewModel.ElementId);

            if ((intScenarioID > 0 ) && AssignedProject.DomainDataSet.Exists( intScenarioID )) 
            {
                AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID = intScenarioID;
            }
        }

        /// <summary>
        /// This restores the ID saved by SetActiveScenario. If that method was never called, the
        /// field still holds 0.
        /// </summary>
        public void ResetActiveScenario()
        {
            AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID = m_intActiveScenarioID; 
        }

        public PipeBreakWizardFormModel NewPipeBreakWizardFormModel()
        {
            return new PipeBreakWizardFormModel(DomainApplicationModel, AssignedProject, ArcGISHelper, false, 0, FeatureManager);
        }

        /// <summary>
        /// Reference comparison with the project this form was created for.
        /// </summary>
        public bool IsAssignedProject(IProject project)
        {
            return project == AssignedProject; 
        }

        /// <summary>
        /// Pending list edits are committed first so the field gives the current value; import is
        /// allowed only when the selected analysis has a representative scenario ID above 0.
        /// </summary>
        public bool CanImport()
        {
            PipeBreakListViewModel.Commit();

            ReferenceField field = new
			    ReferenceField(AssignedProject.DomainDataSet.FieldManager.SupportElementField(@"PipeBreakAnalysis_RepresentativeScenarioID", 
				@"PipeBreakAnalysis") as IEditField);

            int intScenarioID = (int) field.GetValue(PipeBreakListViewModel.ElementId);

            return intScenarioID > 0;
        }

        private void OnAnimationStarted()
        {
            if (AnimationStarted != null)
            {
                AnimationStarted(this, EventArgs.Empty);
            }
        }
        
        private void OnAnimationCompleted()
        {
            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tells scenario listeners that data changed. Single mode uses the selected analysis's
        /// representative scenario, and batch mode walks every value the field returns. For
        /// example, values {a→5, b→null, c→99} where only 5 exists send one notice, for scenario 5.
        /// The animation events bracket the work even if a notification throws.
        /// </summary>
        private void RefreshScenarios(bool batch)
        {
            OnAnimationStarted();

            try
            {
                ReferenceField field = new ReferenceField(AssignedProject.DomainDataSet.FieldManager.SupportElementField("PipeBreakAnalysis_RepresentativeScenarioID",
                    "PipeBreakAnalysis") as IEditField);

                if (!batch)
                {
                    int intScenarioID = (int) field.GetValue(PipeBreakListViewModel.ElementId);

                    // No positive check is made here; the ID only has to exist in the data set.
                    if (AssignedProject.DomainDataSet.Exists( intScenarioID ))
                    {
                        DomainApplicationModel.ScenarioEventChannel.NotifyScenarioChanged(this, ScenarioChangeType.ScenarioDataChanged, intScenarioID);
                    }
                }
                else
                {
                    IDictionary values = field.GetValues();

                    IDictionaryEnumerator enumerator = values.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        // Only boxed int values are used; null entries and other types are
                        // skipped.
                        if (enumerator.Value != null && enumerator.Value is int)
                        {
                            int intScenarioID = (int) enumerator.Value;

                            if (AssignedProject.DomainDataSet.Exists(intScenarioID))
                            {
                                DomainApplicationModel.ScenarioEventChannel.NotifyScenarioChanged(this, ScenarioChangeType.ScenarioDataChanged, intScenarioID);
                            }
                        }
                    }   
                }
            }
            finally
            {
                OnAnimationCompleted(); 
            }
        }

        /// <summary>
        /// Returns 0 for a negative ID or one missing from the data set. It reads the assigned
        /// project and commits pending edits before reading.
        /// </summary>
        private object GetRepresentativeScenarioID( int pipeBreakID)
        {
            if (pipeBreakID < 0 )
            {
                return 0; 
            }

            IDomainDataSet dataSet = AssignedProject.DomainDataSet;

            if (!dataSet.Exists( pipeBreakID ))
            {
                return 0; 
            }

            ISupportElementManager manager = dataSet.SupportElementManager(PipeBreakAnalysisClassID); 

            // The commit comes after both early returns, so the field read below sees edits still
            // pending in the list view.
            PipeBreakListViewModel.Commit();

            // This field is taken from the analysis manager, not from the data set's field manager
            // as in the other methods.
            ReferenceField field = new ReferenceField(manager.SupportElementField("PipeBreakAnalysis_RepresentativeScenarioID") as IEditField );
            return (int) field.GetValue( pipeBreakID ); 
        }

        /// <summary>
        /// Null when the stored project is not an IDomainProject; IsProjectAvailable then reports
        /// the project as unavailable.
        /// </summary>
        IDomainProject AssignedProject
        {
            get
            {
                return m_assignedProject as IDomainProject;
            }
        }

        private IParentFormUIModel ParentFormUIModel
        {
            get
            {
                return m_parentFormUIModel;
            }
        }

        private ISyrofenArcGisHelper ArcGISHelper
        {
            get
            {
                return m_arcGisHelper;
            }
        }

        private IFeatureManager FeatureManager
        {
            get
            {
                return m_featureManager;
            }
        }

        /// <summary>
        /// Removes its own handler from the helper, re-enables the application's owner window, then
        /// commits the list and table models.
        /// </summary>
        private void PipeBreakGroupForm_Closed(object sender, EventArgs e)
        {
            ((PipeBreakGroupEventHelper) sender).FormClosed -= new EventHandler(PipeBreakGroupForm_Closed);
            FormLibrary.EnableOwnerWindow( ApplicationModel.UserInterface.OwnerWindow );

            PipeBreakListViewModel.Commit();
            PipeTableModel.Commit(); 
        }

        /// <summary>
        /// Zooms to the element within the project's map view. 
        /// </summary>
        public void ZoomToElement()
        {
            // Acts only when this form's project is the current one, and centers on the conduit
            // selected in the pipe table at the current zoom.
            if (AssignedProject == DomainApplicationModel.ProjectManager.CurrentProject)
            {
			    FeatureManager.CenterOn( AssignedProject, ConduitClassID, PipeTableModel.ElementId, FeatureManager.GetCurrentZoom() );
            }
        }

        /// <summary>
        /// Returns true if the project with which this form is associated is still available and open.
        /// </summary>
        public bool IsProjectAvailable()
        {
            // False when the project is null, is not a domain project, or is closed.
            return (AssignedProject != null) && AssignedProject.IsOpen;    
        }
    }


}
