/*
 * Backs the first page of the pipe break import wizard, where an external table of the database
 * link is chosen. It keeps the current table choice, and it can ask the link to fix up its field
 * link attributes against the project's domain data set. Title and description come from localized
 * text keys.
 */
using System;

using Syrofen.Domain;
using Syrofen.Framework.Support;
using Syrofen.ModelBuilder;
using Syrofen.Support.Support;
using Syrofen.Support.Library;
using Syrofen.Framework.Application;
using Syrofen.ModelBuilder.Domain;

namespace Syrofen.Water.PipeBreak.Application.Import
{
	public class PipeBreakImportWizardPage1ControlModel :PipeBreakImportWizardControlModelBase
    {

        private IExternalTableLink m_externalTableLink;    
    
        /// <summary>
        /// The constructor reads the link's selected tables, so the link must not be null when the
        /// page is created.
        /// </summary>
        public PipeBreakImportWizardPage1ControlModel(IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper) : base(assignedProject, externalDatabaseLink, arcGisHelper) 
		{
            // Starts the page on the first selected table. If no table is selected, the choice
            // stays null.
            ExternalTableLink = (ExternalDatabaseLink.ExternalTableLinksSelected.Count > 0) ? (IExternalTableLink)ExternalDatabaseLink.ExternalTableLinksSelected[0] : null;            
		}

        #region IDisposable Members

        /// <summary>
        /// The model owns nothing that needs releasing, so disposal does nothing.
        /// </summary>
        public override void Dispose()
        { }
        #endregion

        #region Public Methods

        /// <summary>
        /// The link does the fix-up against the project's domain data set. When there is no link,
        /// the call quietly does nothing.
        /// </summary>
        public void FixUpFieldLinkAttributes()
        {
            if( ExternalDatabaseLink != null )
            {
                ExternalDatabaseLink.FixUpFieldLinkAttributes(AssignedProject.DomainDataSet);
            }
        }

		#endregion

		#region Public Properties

        public IExternalTableLink ExternalTableLink
        {
            get { return m_externalTableLink; }
            set { m_externalTableLink = value; }
        }

        /// <summary>
        /// Description for the wizard page.
        /// </summary>
        public override string Description
        {
            get{ return TextManager.Current["PipeBreakImport_DescriptionPage1"]; }
        }

        /// <summary>
        /// Title for the wizard page.
        /// </summary>
        public override string Title
        {
            get{ return TextManager.Current["PipeBreakImport_TitlePage1"]; }
        }
        #endregion
	}
}
