using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.ModelBuilder;

namespace Syrofen.Water.PipeBreak.Application.Import
{
	/// <summary>
	/// Last wizard page. It is the only page where Finish is enabled.
	/// </summary>
	public class PipeBreakImportWizardPage3Model :PipeBreakImportWizardPageModelBase
	{		
        private PipeBreakWizardFormModel m_formModelWizard;

		public PipeBreakImportWizardPage3Model(IApplicationModel aapplicationModel, PipeBreakWizardFormModel wizardFormModel, IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper) 
				: base(aapplicationModel, assignedProject, externalDatabaseLink, arcGisHelper)
		{
            m_formModelWizard = wizardFormModel;
		}

		#region Wizard Page Model

		/// <summary>
		/// Defines if the page is dynamic, meaning it has other dependent steps after it.
		/// </summary>
		/// <returns>bool determining if it is a dynamic page</returns>
		public override bool IsDynamic		
		{
			get{ return false; }
		}

        public override bool IsFinishEnabled
        {
            get { return true; }
        }

        public override bool ShouldBeVisited
        {
            get { return true; }
        }

        /// <summary>
		/// Description for the wizard page.
		/// </summary>
		public override string Description
		{
			get{ return WizardPageControlModel.Description; }
		}


		/// <summary>
		/// Title for the wizard page.
		/// </summary>
		public override string Title
		{
			get{ return WizardPageControlModel.Title; }
		}
        /// <summary>
		/// Called when we need a new wizard panel to display. Allows
		/// dynamic wizards to create the individual panels on the fly 
		/// as the user steps through the wizard.
		/// </summary>
		/// <param name="aparameters">Initialization parameters (if any) for creating the 
		/// new panel.</param>		
		protected override IWizardPageControlModel NewWizardPageControlModel(params object[] aparameters)
		{
			// Passes the shared wizard form model, through which the control model reads and
			// writes TableFormat.
			return new PipeBreakImportWizardPage3ControlModel( this.PipeBreakWizardFormModel, AssignedProject, ExternalDatabaseLink, ArcGISHelper);
		}
		#endregion wizard methods
	
        #region Private Methods

        private PipeBreakWizardFormModel PipeBreakWizardFormModel
        {
            get { return m_formModelWizard;}
        }
		#endregion
	}
} //end of namespace
