/*
 * Defines the pipe-break external database link. It rebuilds a link's database type and table
 * links from stored type names and picks a default database type when the link is constructed. All
 * three constructors chain to the data-set constructor. That constructor sets ExternalDatabaseType
 * to the first entry of the available pipe-break types. The two name-based factories cover the
 * same ten type names. An unknown name makes either factory throw InvalidOperationException with
 * that name in the message.
 */
using System;

using Syrofen.Framework.Support;
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.ModelBuilder;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Library.Import;

namespace Syrofen.Water.PipeBreak.Support.Import
{
	public class PbExternalDatabaseLink : HmExternalDatabaseLink
	{
		/// <summary>
		/// Creates a link with no data set and no model path.
		/// </summary>
		public PbExternalDatabaseLink(bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper)
			: this(null, null, isStandAloneObserving, arcGisHelper)
		{ }

		/// <summary>
		/// The project must not be null, because its data set and full path are read before the
		/// base constructor runs.
		/// </summary>
		public PbExternalDatabaseLink(IDomainProject project, bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper)
			: this(project.DomainDataSet, project.FullPath, isStandAloneObserving, arcGisHelper)
		{ }

		public PbExternalDatabaseLink(IDomainDataSet domainDataSet, string modelFullPath, bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper)
			: base(domainDataSet, modelFullPath, isStandAloneObserving, arcGisHelper)
		{
			// Index 0 is taken as the default type, so the available-types list must not be empty.
			ExternalDatabaseType = PbExternalDatabaseLibrary.AvailableExternalDatabaseTypes(arcGisHelper)[0];
		}

		#region HmExternalDatabaseSerializer implementation

		/// <summary>
		/// Each known name gets a new instance built with the default enum value and null settings.
		/// Only the geodatabase and geonetwork types also receive the link's ArcGIS helper, and the
		/// dBase type takes one argument fewer.
		/// </summary>
		protected override IExternalDatabaseType NewExternalDatabaseTypeByName(string name)
		{
			switch(name)
			{
				case "PbOleDBExternalDatabaseType":
					return new PbOleDBExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null, null);

				case "PbOleDBMultifileExternalDatabaseType":
					return new PbOleDBMultifileExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null, null);

				case "PbOleDBUniversalDataLinkExternalDatabaseType":
					return new PbOleDBUniversalDataLinkExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null, null);

				case "PbGeodatabaseExternalDatabaseType":
					return new PbGeodatabaseExternalDatabaseType(default(HmEnumExternalDatabaseTypes), ArcGISHelper, null, null, null);

				case "PbGeonetworkExternalDatabaseType":
					return new PbGeonetworkExternalDatabaseType(default(HmEnumExternalDatabaseTypes), ArcGISHelper, null, null, null);

				case "PbShapeFileExternalDatabaseType":
					return new PbShapeFileExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null, null);

				case "PbAutoCADExternalDatabaseType":
					return new PbAutoCADExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null, null);

				case "PbDBaseExternalDatabaseType":
					return new PbDBaseExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null);

				case "PbDAOExternalDatabaseType":
					return new PbDAOExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null, null);

				case "PbOracleExternalDatabaseType":
					return new PbOracleExternalDatabaseType(default(HmEnumExternalDatabaseTypes), null, null, null);
			}

			throw new InvalidOperationException("Unable to create External Database Type for: " + name);
		}

		/// <summary>
		/// Keep this switch in step with NewExternalDatabaseTypeByName. The OLE DB, multifile,
		/// data-link, dBase and DAO types share the plain table link. AutoCAD has its own link.
		/// Geodatabase, geonetwork and shapefile share the geodatabase table link. Oracle gets an
		/// HmECExternalTableLink.
		/// </summary>
		protected override IExternalTableLink NewExternalTableLinkByName(string name)
		{
			switch(name)
			{
				case "PbOleDBExternalDatabaseType":
				case "PbOleDBMultifileExternalDatabaseType":
				case "PbOleDBUniversalDataLinkExternalDatabaseType":
				case "PbDBaseExternalDatabaseType":
				case "PbDAOExternalDatabaseType":
					return new HmExternalTableLink();

				case "PbAutoCADExternalDatabaseType":
					return new HmAutoCADExternalTableLink();

				case "PbGeodatabaseExternalDatabaseType":
				case "PbGeonetworkExternalDatabaseType":
				case "PbShapeFileExternalDatabaseType":
					return new HmGeodatabaseExternalTableLink();

				case "PbOracleExternalDatabaseType":
					return new HmECExternalTableLink(null, true);
			}

			throw new InvalidOperationException("Unable to create External Table Link for: " + name);
		}

		/// <summary>
		/// Copies made through the base class stay PbExternalDatabaseLink, so they keep the
		/// pipe-break name mappings.
		/// </summary>
		protected override HmExternalDatabaseLink NewExternalDatabaseLink(IDomainDataSet DomainDataSet, string m_modelFullPath, bool p, 
			ISyrofenArcGisHelper m_ArcGisHelper)
		{
			return new PbExternalDatabaseLink(DomainDataSet, m_modelFullPath, p, m_ArcGisHelper);
		}
		#endregion
	}
}
