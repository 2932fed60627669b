/*
 * Backs the second page of the pipe break import wizard. It supplies the GIS ID label for display
 * and exposes the import options. The option properties keep no copy in this object; every read
 * and write goes through to PbExternalDatabaseSerializer, so the values are kept apart from the
 * page model's lifetime. Whether this is an alternative import is fixed when the page model
 * creates this object.
 */
using System;

using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.ModelBuilder;
using Syrofen.Support.Support;
using Syrofen.Support.Library;
using Syrofen.Framework.Security;
using Syrofen.Support.Units;
using Syrofen.Water.PipeBreak.Support.Import;

namespace Syrofen.Water.PipeBreak.Application.Import
{
	public class PipeBreakImportWizardPage2ControlModel :PipeBreakImportWizardControlModelBase
    {
        private bool m_boolIsAlternativeImport;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="assignedProject"></param>
        /// <param name="externalDatabaseLink"></param>
        /// <param name="arcGisHelper"></param>
        /// <param name="isAlternativeImport"></param>
        public PipeBreakImportWizardPage2ControlModel(IDomainProject assignedProject, IExternalDatabaseLink externalDatabaseLink, ISyrofenArcGisHelper arcGisHelper, bool isAlternativeImport) : base(assignedProject, externalDatabaseLink, arcGisHelper) 
		{
            m_boolIsAlternativeImport = isAlternativeImport;
		}
        #region IDisposable Members

        public override void Dispose()
        { }
        #endregion

        #region Public Methods

        public string GetGISIDLabel()
        {
            // The label comes from the junction element type's GIS ID collection field, using its
            // "GISID" sub-field. It is the same lookup Page 3 uses, whatever element types are
            // being imported.
            IFieldType fieldType = this.AssignedProject.DomainDataSet.DomainDataSetType().ModelingElementType(ModelingElementType.Junction).FieldType("HMIModelingElementGISIDs");
            return fieldType.CollectionFieldType("GISID").Label;
        }

		#endregion

		#region Public Properties

        /// <summary>
        /// Description for the wizard page.
        /// </summary>
        public override string Description
        {
            get{ return TextManager.Current["PipeBreakImport_DescriptionPage2"]; }
        }

        /// <summary>
        /// Title for the wizard page.
        /// </summary>
        public override string Title
        {
            get{ return TextManager.Current["PipeBreakImport_TitlePage2"]; }
        }

        public bool IsAlternativeImport
        {
            get { return m_boolIsAlternativeImport; }
        }

        /// <summary>
        /// Setting this writes straight to PbExternalDatabaseSerializer. The page does not buffer
        /// it, so the new value takes effect as soon as it is assigned.
        /// </summary>
        public bool UseNotifications
        {
            get { return PbExternalDatabaseSerializer.UseNotifications; }
            set { PbExternalDatabaseSerializer.UseNotifications = value; }
        }

        public bool ForCustomBreakCount
        {
            get { return PbExternalDatabaseSerializer.ForCustomBreakCount; }
            set { PbExternalDatabaseSerializer.ForCustomBreakCount = value; }
        }

        /// <summary>
        /// Like the flags above, the break count lives on PbExternalDatabaseSerializer, not on this
        /// page.
        /// </summary>
        public int BreakCount
        {
            get { return PbExternalDatabaseSerializer.BreakCount; }
            set { PbExternalDatabaseSerializer.BreakCount = value; }
        }

        public bool ForAllBreaks
        {
            get { return PbExternalDatabaseSerializer.ForAllBreaks; }
            set { PbExternalDatabaseSerializer.ForAllBreaks = value; }
        }
		#endregion
	}
}
