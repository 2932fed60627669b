using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.ModelBuilder;

namespace Syrofen.Water.PipeBreak.Application.Import
{
	/// <summary>
	/// Second wizard page. It only passes the alternative-import flag on to its control model.
	/// </summary>
	public class PipeBreakImportWizardPage2Model :PipeBreakImportWizardPageModelBase
	{		
        private bool m_boolIsAlternativeImport;

		public PipeBreakImportWizardPage2Model(IApplicationModel aapplicationModel, IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper, bool isAlternativeImport) 
				: base(aapplicationModel, assignedProject, externalDatabaseLink, arcGisHelper)
		{
            m_boolIsAlternativeImport = isAlternativeImport;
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
            // The flag is set when the page is constructed, so it cannot change between calls.
            return new PipeBreakImportWizardPage2ControlModel(AssignedProject, ExternalDatabaseLink, ArcGISHelper, IsAlternativeImport);
		}
		#endregion   

        #region Private Properties
        private bool IsAlternativeImport
        {
            get { return m_boolIsAlternativeImport; }
        }
        #endregion
	}
} //end of namespace
