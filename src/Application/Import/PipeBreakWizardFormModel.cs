/*
 * Builds and runs a pipe-break import wizard that brings data from an external database into a
 * project through a model builder. The wizard model creates a model builder form model bound to a
 * per-user connections file, reuses the first saved connection or makes a default link, and hands
 * that one link to three page models built by the factory methods. ForgeModel then disposes the
 * link's database type, registers the link as a new connection, and switches the active scenario
 * or the PipeBreak alternative. It runs an external-to-project sync behind a progress form, shows
 * a status dialog, restores the scenario state and, on success, resets undo history. Commit saves
 * the connection list, and the abstract page base only holds the collaborators the pages share.
 */
using System.Windows.Forms;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Application;
using Syrofen.Framework.EditorModel;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Forms;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Water.PipeBreak.Support.Import;
using Syrofen.Mapping.Support;
using System.IO;



namespace Syrofen.Water.PipeBreak.Application.Import
{
	#region PipeBreakWizardFormModel Class

	public class PipeBreakWizardFormModel : SyrofenWizardFormModel
	{
		IDomainProject m_assignedProject;
		ISyrofenArcGisHelper m_arcGisHelper;
		PbModelBuilderFormModel m_formModelModelBuilder;
		IExternalDatabaseLink m_externalDatabaseLink;
		/// <summary>
		/// Selects the branch ForgeModel takes: when true, only the current scenario's PipeBreak
		/// alternative is repointed to m_intAlternativeID and the active scenario is left alone.
		/// </summary>
		bool m_boolIsAlternativeImport = false;
		int m_intAlternativeID = 0;
        int m_intTableFormat = 0;        
        IFeatureManager m_featureManager = null;


		public PipeBreakWizardFormModel(IApplicationModel aapplicationmodel, IDomainProject assignedProject, ISyrofenArcGisHelper arcGisHelper, bool isAlternativeImport, int alternativeID, IFeatureManager featureManager)
			: base("PipeBreakWizardFormModel", aapplicationmodel)
		{
			m_assignedProject = assignedProject;
			m_arcGisHelper = arcGisHelper;
			m_boolIsAlternativeImport = isAlternativeImport;
			m_intAlternativeID = alternativeID;
            m_featureManager = featureManager;



			// Must be built before the following lines, which read its connection manager; a null
			// ArcGIS helper makes it a standalone client.
			m_formModelModelBuilder = new PbModelBuilderFormModel(IsStandAloneClient, ArcGISHelper, AssignedProject, GetPipeBreakConnectionsFilename());

			// With no saved connections a new PbExternalDatabaseLink is created; otherwise the
			// first saved connection is reused, so only index 0 is ever picked here.
			if (ModelBuilderFormModel.ExternalDBConnectionManager.Connections.Count == 0)
			{
				m_externalDatabaseLink = CreateDefaultDatabaseLink();
			}
			else
			{
				m_externalDatabaseLink = (IExternalDatabaseLink)ModelBuilderFormModel.ExternalDBConnectionManager.Connections[0];
			}

			// Seeded from the static serializer setting; this instance value is what SyncModel
			// passes to the synchronizer as the table format.
			TableFormat = PbExternalDatabaseSerializer.TableFormat;
		}

		public override void Dispose()
		{
				DisposeExternalDatabaseType();
			
			
			base.Dispose();
		}

		/// <summary>
		/// Disposes only the database type held by the link; the link object itself is kept and
		/// still returned by ExternalDatabaseLink.
		/// </summary>
		public void DisposeExternalDatabaseType()
		{
			m_externalDatabaseLink.ExternalDatabaseType.Dispose();
		}

		
		#region Wizard Page Factory Methods
		
		/// <summary>
		/// Each call builds a new page model, and every page receives the same link instance that
		/// ForgeModel later registers and syncs.
		/// </summary>
		public PipeBreakImportWizardPageModelBase NewPage1Model()
		{
			return new PipeBreakImportWizardPage1Model( DomainApplicationModel, AssignedProject, ExternalDatabaseLink, ArcGISHelper );
		}

		public PipeBreakImportWizardPageModelBase NewPage2Model()
		{
			// Page 2 alone receives the alternative-import flag.
			return new PipeBreakImportWizardPage2Model( DomainApplicationModel, AssignedProject, ExternalDatabaseLink, ArcGISHelper, IsAlternativeImport);
		}

		public PipeBreakImportWizardPageModelBase NewPage3Model()
		{
			// Page 3 alone receives this wizard model as well.
			return new PipeBreakImportWizardPage3Model(DomainApplicationModel, this, AssignedProject, ExternalDatabaseLink, ArcGISHelper );
		}

		#endregion

		#region External Interface

		/// <summary>
		/// Returns false if the user answers No to the clear-undo prompt, otherwise the sync
		/// result; a positive pipeBreakAnalysisID makes that analysis's representative scenario the
		/// one synced.
		/// </summary>
		public bool ForgeModel(IWin32Window ownerWindow, HtmlHelp htmlHelp, int pipeBreakAnalysisID, int tableFormat)
		{
			PbExternalDatabaseSerializer.TableFormat = tableFormat;

			// Dispose of external database link so that the database is not 'open'
			DisposeExternalDatabaseType();

			// Create the new external database connection and set the GEMS database name to be used.
			ModelBuilderFormModel.AddNewConnection( ExternalDatabaseLink );
			ExternalDatabaseLink.GEMSDatabaseFilename = AssignedProject.FullPath;

			// Shown after the link is already registered and its project filename set, so
			// declining leaves that connection in the list; the stored response defaults to Yes.
			DialogResult response = MessageBoxLibrary.ShowStoredResponseMessageBox( PromptKey.ClearUndoForModelBuilderImportPrompt, DialogResult.Yes, ownerWindow, TextManager.Current["ClearUndoForModelBuilderImportPrompt"], TextManager.Current["MBName"] );
			if ( response == DialogResult.No ) { return false; }

			// Captured for the status text shown while the sync runs.
			string externalDatabaseFilename = ExternalDatabaseLink.GEMSDatabaseFilename;

			// Make sure model's 'Present' so that the import wizard is closed and any property grids are updated.
			System.Windows.Forms.Application.DoEvents();

			#region Store and Set Alternative Scenario

			int syncScenarioID = 0;
			int originalPipeBreakAlternativeID = 0;
			int originalScenarioID = 0;
			IScenario currentScenario = null;

			// Example: for analysis 7 whose representative scenario is 12 while scenario 3 is
			// active, syncScenarioID is 12 and originalScenarioID is 3, so a non-alternative
			// import activates 12, syncs, then restores 3.
			if ( pipeBreakAnalysisID > 0 )
			{
				// The representative scenario is read from the PipeBreakAnalysis support field and
				// cast to int.
				ReferenceField referenceField = new ReferenceField( AssignedProject.DomainDataSet.FieldManager.SupportElementField( "PipeBreakAnalysis_RepresentativeScenarioID", "PipeBreakAnalysis" ) as IEditField );

				syncScenarioID = (int)referenceField.GetValue( pipeBreakAnalysisID );
				originalScenarioID = AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID;
				currentScenario = AssignedProject.DomainDataSet.ScenarioManager.Element(originalScenarioID) as IScenario;
			}
			else
			{
				currentScenario = AssignedProject.DomainDataSet.ScenarioManager.Element(AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID) as IScenario;
				originalPipeBreakAlternativeID = currentScenario.AlternativeID("PipeBreak");
				// With no analysis ID, the active scenario is synced and then restored.
				originalScenarioID = currentScenario.Id;
				syncScenarioID = originalScenarioID;
			}

			if (!IsAlternativeImport)
			{
				// The representative scenario, or the active one when no analysis is given, is made
				// active here.
				AssignedProject.ScenarioManager.ActiveScenarioID = syncScenarioID;
			}
			else
			{
				// An alternative import points the current scenario's PipeBreak alternative at the
				// target. originalPipeBreakAlternativeID keeps the previous value so the finally
				// block can restore it.
				currentScenario.AlternativeID("PipeBreak", PipeBreakAlternativeID);
			}

			#endregion
			
			bool boolIsSyncSuccessful = false;

			// The outer finally restores the scenario or alternative even when the sync or a
			// dialog throws.
			try
			{
				#region Sync Alternative

				ProgressIndicatorForm progressForm = new ProgressIndicatorForm();
				// The owner is cast to Form, so ownerWindow must be a Form or this throws
				// InvalidCastException.
				progressForm.Owner = (Form)ownerWindow;
				FormLibrary.Show( progressForm, ownerWindow );
				System.Windows.Forms.Application.DoEvents();

				StatusManager statusManager = null;
				
				// The inner finally closes the progress form even when the sync throws; the
				// exception then skips the status dialog.
				try
				{
					string syncInProgressString = TextManager.Current["MBUpdateExisting"];
					string dataSource           = ExternalDatabaseLink.ExternalDataSource;
					string gemsFile             = externalDatabaseFilename;
					string statusManagerStatus  = TextManager.Current["MBStatusText", ((IManagedElement)ExternalDatabaseLink).Label, syncInProgressString, dataSource, gemsFile];

					statusManager = new StatusManager(TextManager.Current["MBName"], statusManagerStatus, progressForm);

                    // Syncs the connection at the model builder's current index; SyncModel returns
                    // false if no connection exists there.
                    boolIsSyncSuccessful = SyncModel(ModelBuilderFormModel.CurrentConnectionLinkIndex, statusManager, ModelBuilder.SyncDirection.ExternalToGems);
				}
				finally
				{
					progressForm.Close();
				}

				// The status dialog is shown modally after the progress form closes, whether the
				// sync succeeded or failed.
				using (StatusManagerForm statusMgrForm = new ModelBuilderStatusManagerForm(statusManager, htmlHelp, ExternalDatabaseLink))
				{
					statusMgrForm.ShowDialog(ownerWindow);
				}

				#endregion
			}
			finally
			{
				#region Reset Original Scenario

				if (!IsAlternativeImport)
				{
					AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID = originalScenarioID;
				}
				else
				{
					currentScenario.AlternativeID("PipeBreak", originalPipeBreakAlternativeID);
				}

				#endregion

				// Undo history is reset only after a successful sync, while views are refreshed
				// only when the assigned project is the current one.
				if (boolIsSyncSuccessful)
				{
					if ( AssignedProject == DomainApplicationModel.ProjectManager.CurrentProject )
					{
						if (!IsAlternativeImport)
						{
							#region Make Scenario Current

							// The action runs on a new UndoManager rather than the project's,
							// whose history is reset just below. Re-selecting the original scenario
							// lets the current project's views pick up the imported data.
							var changeToOriginalScenarioAction =
								new UndoableScenarioMakeCurrentAction(AssignedProject,
																	  DomainApplicationModel.ScenarioEventChannel,
																	  AssignedProject.DomainDataSet.ScenarioManager,
																	  originalScenarioID,
																	  FeatureManager );
							changeToOriginalScenarioAction.DoAction(new UndoManager(1));

							#endregion
						}
						else
						{
							// Alternative imports leave the active scenario unchanged, so two
							// notifications, current-scenario-changed and proposed-change-created,
							// are raised for it instead.
							this.DomainApplicationModel.ScenarioEventChannel.NotifyScenarioChanged(this, ScenarioChangeType.CurrentScenarioChanged, AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID);
							this.DomainApplicationModel.ScenarioEventChannel.NotifyScenarioChanged(this, ScenarioChangeType.ProposedChangeCreated, AssignedProject.DomainDataSet.ScenarioManager.ActiveScenarioID, currentScenario.Id);
						}
					}

					// The feature manager is told about the reset right after it happens.
					AssignedProject.UndoManager.Reset();
					FeatureManager.NotifyUndoManagerReset(AssignedProject);
				}
			}

			return boolIsSyncSuccessful;
		}

		/// <summary>
		/// Writes every connection, including one added by ForgeModel, to the custom connection
		/// file.
		/// </summary>
		public void Commit()
		{
			ModelBuilderFormModel.ExternalDBConnectionManager.SaveToFile( ModelBuilderFormModel.CustomConnectionFilename );
		}

		public IExternalDatabaseLink ExternalDatabaseLink
		{
			get
			{
				return m_externalDatabaseLink;
			}
		}

        public int TableFormat
        {

            get
            {
                return m_intTableFormat;
            }
            set
            {
                m_intTableFormat = value;
            }

        }

		#endregion

		#region Helper Methods

		private IExternalDatabaseLink CreateDefaultDatabaseLink()
		{
			return new PbExternalDatabaseLink(AssignedProject, IsStandAloneClient, ArcGISHelper);
		}

		string GetPipeBreakConnectionsFilename()
		{
			// Resolves to PipeBreakImport.xml inside the local user settings directory.
			return Path.Combine( ApplicationModel.Description.LocalUserSettingsDirectory, @"PipeBreakImport.xml" );
		}

        /// <summary>
        /// Returns false without syncing when no connection exists at connectionIndex; the
        /// synchronizer for the requested direction must be an IPbDataSynchronizer, or the cast
        /// throws.
        /// </summary>
        private bool SyncModel(int connectionIndex, StatusManager statusMgr, SyncDirection syncDirection)
		{
			if (!ModelBuilderFormModel.ExternalDBConnectionManager.ConnectionExists(connectionIndex))
			{
				return false;
			}

			var externalDatabaseLink = (IExternalDatabaseLink)ModelBuilderFormModel.ExternalDBConnectionManager.Connections[connectionIndex];	
			var synchronizer = (IPbDataSynchronizer)externalDatabaseLink.GetSynchronizer(syncDirection);
            var yesNoToAllForm = new YesNoToAllMessageForm(false, null);
            bool isSynchModelSuccessful;
            try
            {
                // Table format comes from this instance, while notification and break-count
                // options come from the static serializer settings.
                isSynchModelSuccessful = synchronizer.SynchronizeModel(AssignedProject, statusMgr, yesNoToAllForm, new WinFormMessageHandler(), ArcGISHelper, (TableFormatType)TableFormat, PbExternalDatabaseSerializer.UseNotifications, PbExternalDatabaseSerializer.ForCustomBreakCount, PbExternalDatabaseSerializer.BreakCount, PbExternalDatabaseSerializer.ForAllBreaks);
            }
            finally
            {
                // Disposed whether or not SynchronizeModel throws.
                yesNoToAllForm.Dispose();
            }

			// Reached only when SynchronizeModel does not throw; the link's direction is set to
			// ExternalToGems whatever syncDirection was passed.
			externalDatabaseLink.SyncDirection = SyncDirection.ExternalToGems;

			return isSynchModelSuccessful;
		}

		#endregion

		#region Properties

		IDomainProject AssignedProject
		{
			get { return m_assignedProject; }
		}

		ISyrofenArcGisHelper ArcGISHelper
		{
			get { return m_arcGisHelper; }
		}

		bool IsStandAloneClient
		{
			// A project opened without an ArcGIS helper counts as a standalone client.
			get { return ArcGISHelper == null; }
		}

		PbModelBuilderFormModel ModelBuilderFormModel
		{
			get { return m_formModelModelBuilder; }
		}

		bool IsAlternativeImport
		{
			get { return m_boolIsAlternativeImport; }
		}

        IFeatureManager FeatureManager
        {
            get { return m_featureManager; }
        }

        
		/// <summary>
		/// The target alternative applied to the current scenario during alternative imports.
		/// </summary>
		int PipeBreakAlternativeID
		{

			get { return m_intAlternativeID; }
		}

	
		#endregion
	}

	#endregion
	#region PipeBreakImportWizardPageModelBase Class

	/// <summary>
	/// Stores the four collaborators each page needs, set once in the constructor and exposed
	/// read-only to derived pages.
	/// </summary>
	public abstract class PipeBreakImportWizardPageModelBase : WizardPageModel
	{
		IApplicationModel	   m_applicationModel;
		IDomainProject		   m_assignedProject;
		ISyrofenArcGisHelper   m_arcGISHelper;
		IExternalDatabaseLink  m_externalDatabaseLink;

		public PipeBreakImportWizardPageModelBase(IApplicationModel aapplicationModel, IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper)
		{
			m_applicationModel	    = aapplicationModel;
			m_assignedProject		= assignedProject;
			m_arcGISHelper		    = arcGisHelper;
			m_externalDatabaseLink  = externalDatabaseLink;
		}

		protected IApplicationModel ApplicationModel
		{
			get { return m_applicationModel; }
		}

		protected IDomainProject AssignedProject
		{
			get { return m_assignedProject; }
		}

		protected IExternalDatabaseLink ExternalDatabaseLink
		{
			get { return m_externalDatabaseLink; }
		}

		protected ISyrofenArcGisHelper ArcGISHelper
		{
			get { return m_arcGISHelper; }
		}
	}

	#endregion
}
