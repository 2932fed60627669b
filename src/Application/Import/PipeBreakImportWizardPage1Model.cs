using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.ModelBuilder;

namespace Syrofen.Water.PipeBreak.Application.Import
{
	/// <summary>
	/// First wizard page. Finish is disabled, so the user must go on to later pages.
	/// </summary>
	public class PipeBreakImportWizardPage1Model :PipeBreakImportWizardPageModelBase
	{		
		public PipeBreakImportWizardPage1Model(IApplicationModel aapplicationModel, IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper) 
				: base(aapplicationModel, assignedProject, externalDatabaseLink, arcGisHelper)
		{     
		}

		#region Wizard Page Model impl.
		/// <summary>
		/// Defines if the page is dynamic, meaning it has other dependent steps after it.
		/// </summary>
		/// <returns>bool determining if it is a dynamic page</returns>
		public override bool IsDynamic		
		{
            get { return false; }
		}

        public override bool IsFinishEnabled
        {
            get { return false; }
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
			// The title and description come from the control model, so the text is defined in one
			// place.
			get{ return WizardPageControlModel.Description; }
		}


		/// <summary>
		/// Title for the wizard page.
		/// </summary>
		public override string Title
		{
			get{ return WizardPageControlModel.Title; }
		}
		#endregion wizard impl.
	
		/// <summary>
		/// Called when we need a new wizard panel to display. Allows
		/// dynamic wizards to create the individual panels on the fly 
		/// as the user steps through the wizard.
		/// </summary>
		/// <param name="aparameters">Initialization parameters (if any) for creating the 
		/// new panel.</param>		
		protected override IWizardPageControlModel NewWizardPageControlModel(params object[] aparameters)
            {
            // Every call builds a new control model from the current link and helper.
            return new PipeBreakImportWizardPage1ControlModel( AssignedProject, ExternalDatabaseLink, ArcGISHelper);
		}
	}
} //end of namespace
