/*
 * Holds the project, external database link and ArcGIS helper that every pipe break import wizard
 * page control model needs. Each page passes them in once through this constructor.
 */
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.ModelBuilder;
using Syrofen.Support.Support;

namespace Syrofen.Water.PipeBreak.Application.Import
{
	public abstract class PipeBreakImportWizardControlModelBase :WizardPageControlModel
    {
		private IExternalDatabaseLink m_externalDatabaseLink;
		private ISyrofenArcGisHelper m_ArcGisHelper;
		private IDomainProject m_assignedProject;

        public PipeBreakImportWizardControlModelBase(IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper) 
		{
			m_assignedProject = assignedProject;
            m_externalDatabaseLink = externalDatabaseLink;
			m_ArcGisHelper = arcGisHelper;
		}

		public IDomainProject AssignedProject
		{
			get {return m_assignedProject;}
		}

        /// <summary>
        /// Only the link can be replaced after construction. The project and ArcGIS helper stay
        /// fixed for the page's lifetime.
        /// </summary>
        public IExternalDatabaseLink ExternalDatabaseLink
		{
            get { return m_externalDatabaseLink; }
            set { m_externalDatabaseLink = value; }
		}

		public ISyrofenArcGisHelper ArcGISHelper
		{
			get {return m_ArcGisHelper;}
		}
	}
}
