/*
 * Supplies the pipe-break version of the external-database connection manager. Its overrides make
 * the base class build pipe-break links and serializers instead of the generic ones.
 * OpenConnectionManager loads a manager from a settings file: it hands a fresh pipe-break
 * serializer a null manager, lets DeserializeManager create and fill one, and returns the manager
 * the serializer then holds. If the file does not exist, the caller gets a new, empty manager.
 * TableFormat here is a plain per-instance int and is kept apart from the static TableFormat on
 * the serializer.
 */
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Support;

namespace Syrofen.Water.PipeBreak.Support.Import
{
	public class PbExternalDBConnectionManager : HmExternalDBConnectionManager
	{
		public PbExternalDBConnectionManager(IDomainProject project, bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper)
			: base(project, isStandAloneObserving, arcGisHelper)
		{ }

		public PbExternalDBConnectionManager(IDomainDataSet dataSet, string localUserSettingsDirectory, string modelFullPath, 
			bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper,
			SnapshotDiffPreviewOptionsElement snapshotOptions) : 
			base(dataSet, localUserSettingsDirectory, modelFullPath, isStandAloneObserving, arcGisHelper, snapshotOptions)
		{ }

		/// <summary>
		/// The serializer is given no manager because DeserializeManager replaces it with a new one
		/// before reading anything.
		/// </summary>
		public static HmExternalDBConnectionManager OpenConnectionManager(IDomainProject domainProject,
			bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper,
			string filename)
		{
			HmExternalDatabaseSerializer serializer = new PbExternalDatabaseSerializer(null, domainProject, isStandAloneObserving, arcGisHelper);
			serializer.DeserializeManager(filename);

			return serializer.ExternalDBConnectionManager;
		}

		#region properties

		/// <summary>
		/// Stored per instance only; nothing shown reads or writes it, and it is not tied to the
		/// serializer's static TableFormat.
		/// </summary>
		public int TableFormat
		{
			get { return m_intTableFormat; }
			set { m_intTableFormat = value; }
		}
		private int m_intTableFormat;
		#endregion

		/// <summary>
		/// Both link factories return PbExternalDatabaseLink, so links created through either the
		/// project path or the data-set path keep the pipe-break type-name mappings.
		/// </summary>
		protected override HmExternalDatabaseLink NewHmExternalDatabaseLink(IDomainProject m_project, bool m_isStandAloneObserving, 
			ISyrofenArcGisHelper m_ArcGisHelper)
		{
			return new PbExternalDatabaseLink(m_project, m_isStandAloneObserving, m_ArcGisHelper);
		}

		/// <summary>
		/// Any serializer the base creates for this manager is a pipe-break one, so saved files
		/// also carry the pipe-break import settings element.
		/// </summary>
		protected override HmExternalDatabaseSerializer NewHmExternalDatabaseSerializer(
			HmExternalDBConnectionManager dbConnectionManager, IDomainProject m_project, bool isStandAloneObserving, 
			ISyrofenArcGisHelper arcGisHelper)
		{
			return new PbExternalDatabaseSerializer(dbConnectionManager, m_project, isStandAloneObserving, arcGisHelper);
		}

		protected override HmExternalDatabaseLink NewHmExternalDatabaseLink(IDomainDataSet dataSet, string modelFullPath,
			bool m_isStandAloneObserving, ISyrofenArcGisHelper m_ArcGisHelper)
		{
			return new PbExternalDatabaseLink(dataSet, modelFullPath, m_isStandAloneObserving, m_ArcGisHelper);
		}
	}
}
